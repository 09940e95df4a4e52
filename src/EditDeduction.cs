/*
 * A Windows Forms dialog that creates or edits one employee's row in empdeductions. The
 * constructor fills the type list from non-deprecated deduction types and the division list from
 * the employee's alternate divisions. It then either sets defaults for a new row or loads the
 * existing one. Each edit handler sets a dirty flag. Save runs DoSave, which confirms unusual
 * dates, parses the amounts, writes the row with one shared SET list and records history, then
 * closes the dialog with OK. A status other than active leaves most inputs and Save disabled.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	public class EditDeduction : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null means a new row; after a save it holds the key returned by the write.
		/// </summary>
		private PrimaryKey mDeductionKey;
		private PrimaryKey mEmployeeKey;
		/// <summary>
		/// Read from the loaded row; SetupUI and the completion check in DoSave both depend on it.
		/// </summary>
		private Employee.EDedStatus mStatus;
		/// <summary>
		/// Cleared only at the end of LoadData; when it is false, DoSave reports success without
		/// writing.
		/// </summary>
		private bool mDirty; //changed
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_Type;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_Descr;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.MonthCalendar dt_Start;
		private System.Windows.Forms.TextBox t_Balance;
		private System.Windows.Forms.TextBox t_Payment;
		private System.Windows.Forms.ComboBox cb_PayType;
		private System.Windows.Forms.CheckBox c_NoBalance;
		private System.Windows.Forms.CheckBox c_OnHold;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox t_Comments;
		private System.ComponentModel.Container components = null;

		public EditDeduction(ConnMgr inConnMgr, PrimaryKey inDeductionKey, PrimaryKey inEmployeeKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;
			mDeductionKey = inDeductionKey;
			mEmployeeKey = inEmployeeKey;
	
			// Both lists must be filled before LoadData, which selects entries in them by value
			// and index.
			LoadTypes();
			LoadDivisions();
	
			if (mDeductionKey == null)
			{
				PrepareForNew();
			}
			else
			{
				LoadData();
			}
		}

		/// <summary>
		/// Rows are appended after the designer's single entry, so index 0 is never a division;
		/// LoadData and DoSave rely on index 0 meaning no division.
		/// </summary>
		private void LoadDivisions()
		{
			string lSQL = @"SELECT divisions.Name, divisions.PK_Index FROM altdivisions INNER JOIN divisions ON altdivisions.FK_Divisions=divisions.PK_Index WHERE altdivisions.FK_Employees=@FK_Employees ORDER BY Name";
			Query lDivisionQuery = new Query(mConnMgr, lSQL, "altdivisions", false);
			lDivisionQuery.AddInputParameter("@FK_Employees", mEmployeeKey);
			DataTable lAltDivsTable = lDivisionQuery.Run();
			lDivisionQuery.Close();

			foreach (DataRow lDivision in lAltDivsTable.Rows)
			{
				PKListItem lItem = new PKListItem(lDivision, lDivision["Name"] as string);
				cb_Division.Items.Add(lItem);
			}
		}

		/// <summary>
		/// Indexes the bound table by the combo's SelectedIndex, so a type must be selected and the
		/// list order must match the table rows.
		/// </summary>
		protected bool IsDeduction
		{
			get
			{
				DataTable lTable = (DataTable) cb_Type.DataSource;
				DataRow lRow = lTable.Rows[cb_Type.SelectedIndex];
				return Query.ExtractBool(lRow, "Deduction", false);
			}
		}

		protected void LoadTypes()
		{
			const string lSQL = "SELECT * FROM deductiontypes WHERE Deprecated=@Deprecated";
			
			Query lQuery = new Query(mConnMgr, lSQL, "deductiontypes", false);
			lQuery.AddInputParameter("@Deprecated", false);
			DataTable lTable = lQuery.Run();
			lQuery.Close();

			// PK_Index as ValueMember lets LoadData select a type by assigning FK_DeductionTypes
			// to SelectedValue.
			cb_Type.DataSource = lTable;
			cb_Type.DisplayMember = "Name";
			cb_Type.ValueMember = "PK_Index";

		}

		/// <summary>
		/// Only disables controls and never re-enables them; comments and division stay editable
		/// even on a non-active row.
		/// </summary>
		protected void SetupUI()
		{
			if (mStatus != Employee.EDedStatus.eActive)
			{
				cb_Type.Enabled = false;
				t_Descr.Enabled = false;
				t_Payment.Enabled = false;
				t_Balance.Enabled = false;
				cb_PayType.Enabled = false;
				c_NoBalance.Enabled = false;
				dt_Start.Enabled = false;
				b_Save.Enabled = false;
				c_OnHold.Enabled = false;
	
			}
		}
		protected void PrepareForNew()
		{
			cb_Division.SelectedItem = 0;
			// Defaults to the second of the three designer pay-type entries.
			cb_PayType.SelectedIndex = 1;
			mStatus = Employee.EDedStatus.eActive;
			SetupUI();
		}

		protected void LoadData()
		{
			
			string lSQL = @"SELECT * FROM empdeductions WHERE " + PrimaryKey.WhereClause;
			Query lQuery = new Query(mConnMgr, lSQL,"empdeductions", false);
			// The key supplies the parameters for the WHERE clause built from
			// PrimaryKey.WhereClause.
			mDeductionKey.AddWhereParms(lQuery);
			DataTable lTable = lQuery.Run();
			lQuery.Close();

			// No matching row leaves the controls at their defaults, and SetupUI is not called.
			if (lTable.Rows.Count == 0)
				return ;

			DataRow lRow = lTable.Rows[0];


			cb_Type.SelectedValue = (long) lRow["FK_DeductionTypes"];
			t_Descr.Text = lRow["Descr"] as string;
			dt_Start.SelectionStart = dt_Start.SelectionEnd = (DateTime) lRow["StartDate"];
			// Two-decimal text, e.g. a stored 12.5 shows as "12.50".
			t_Balance.Text = $"{lRow["Balance"]:F2}";
			t_Payment.Text = $"{lRow["PaymentRate"]:F2}";
			// The stored integer is the combo index itself; DoSave writes SelectedIndex back
			// unchanged.
			cb_PayType.SelectedIndex = (int)lRow["PaymentType"];
			c_NoBalance.Checked	= Query.ExtractBool(lRow, "NoBalance", false);
			c_OnHold.Checked = Query.ExtractBool(lRow, "OnHold", false);
			t_Comments.Text = lRow["Comments"] as string;
			mStatus = (Employee.EDedStatus) (int)lRow["Status"];
			
			// A null division maps to the designer entry at index 0.
			if (lRow.IsNull("FK_Divisions"))
			{
				cb_Division.SelectedIndex = 0;
			}
			else
			{
				// Starts unselected, then searches from index 1; if no division key matches,
				// nothing stays selected.
				cb_Division.SelectedIndex = -1;
				PrimaryKey lDivKey = new PrimaryKey(lRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown);

				for (int i = 1; i < cb_Division.Items.Count; i++)
				{
					if (((PKListItem)cb_Division.Items[i] ).Key == lDivKey)
					{
						cb_Division.SelectedIndex = i;
						break;
					}
				}
			}

			// Must follow every assignment above, because each one can fire a change handler that
			// sets mDirty.
			mDirty = false;
			SetupUI();
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDeduction));
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_Type = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.t_Descr = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.t_Balance = new System.Windows.Forms.TextBox();
			this.t_Payment = new System.Windows.Forms.TextBox();
			this.cb_PayType = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.dt_Start = new System.Windows.Forms.MonthCalendar();
			this.c_NoBalance = new System.Windows.Forms.CheckBox();
			this.c_OnHold = new System.Windows.Forms.CheckBox();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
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
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_Type
			// 
			resources.ApplyResources(this.cb_Type, "cb_Type");
			this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Type.Name = "cb_Type";
			this.cb_Type.SelectedIndexChanged += new System.EventHandler(this.cb_Type_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// t_Descr
			// 
			resources.ApplyResources(this.t_Descr, "t_Descr");
			this.t_Descr.Name = "t_Descr";

			this.t_Descr.TextChanged += new System.EventHandler(this.t_Descr_TextChanged);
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
			// t_Balance
			// 
			resources.ApplyResources(this.t_Balance, "t_Balance");
			this.t_Balance.Name = "t_Balance";

			this.t_Balance.TextChanged += new System.EventHandler(this.t_Balance_TextChanged);
			// 
			// t_Payment
			// 
			resources.ApplyResources(this.t_Payment, "t_Payment");
			this.t_Payment.Name = "t_Payment";

			this.t_Payment.TextChanged += new System.EventHandler(this.t_Payment_TextChanged);
			// 
			// cb_PayType
			// 
			resources.ApplyResources(this.cb_PayType, "cb_PayType");
			this.cb_PayType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_PayType.Items.AddRange(new object[] {
            resources.GetString("cb_PayType.Items"),
            resources.GetString("cb_PayType.Items1"),
            resources.GetString("cb_PayType.Items2")});
			this.cb_PayType.Name = "cb_PayType";
			this.cb_PayType.SelectedIndexChanged += new System.EventHandler(this.cb_PayType_SelectedIndexChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// dt_Start
			// 
			resources.ApplyResources(this.dt_Start, "dt_Start");
			this.dt_Start.Name = "dt_Start";
			this.dt_Start.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dt_Start_DateChanged);
			// 
			// c_NoBalance
			// 
			resources.ApplyResources(this.c_NoBalance, "c_NoBalance");
			this.c_NoBalance.Name = "c_NoBalance";
			this.c_NoBalance.CheckedChanged += new System.EventHandler(this.c_NoBalance_CheckedChanged);
			// 
			// c_OnHold
			// 
			resources.ApplyResources(this.c_OnHold, "c_OnHold");
			this.c_OnHold.Name = "c_OnHold";
			this.c_OnHold.CheckedChanged += new System.EventHandler(this.c_OnHold_CheckedChanged);
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.Items.AddRange(new object[] {
            resources.GetString("cb_Division.Items")});
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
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
			// t_Comments
			// 
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
			// 
			// EditDeduction
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.t_Comments);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.c_OnHold);
			this.Controls.Add(this.c_NoBalance);
			this.Controls.Add(this.dt_Start);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cb_PayType);
			this.Controls.Add(this.t_Payment);
			this.Controls.Add(this.t_Balance);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.t_Descr);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_Type);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditDeduction";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// With no balance tracked, the balance box is disabled and DoSave ignores its text.
		/// </summary>
		private void c_NoBalance_CheckedChanged(object sender, System.EventArgs e)
		{
			mDirty = true;
			t_Balance.Enabled = !c_NoBalance.Checked;
	
		}

		protected bool DoSave()
		{
			if (!mDirty)
				return true;
			
	
			// Dates more than 14 days ahead or before today need a Yes; answering No aborts
			// without saving.
			if ((dt_Start.SelectionStart > DateTime.Today.AddDays(14)) &&
				(MessageBox.Show(this,"The start date is more than 2 weeks away.  Is this correct?","Save Deduction?",MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No))
				{
				return false;
				
				}
	
	
			if ((dt_Start.SelectionStart < DateTime.Today) &&
				(MessageBox.Show(this,"The start date is before today.  Is this correct?","Save Deduction?",MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No))
				{
				return false;
				
				}
	
	
			// The balance to write. It stays 0 when no balance is tracked, or when parsing fails
			// for a type whose Deduction flag is false.
			decimal Failsafe = 0;

			if (!c_NoBalance.Checked)
			{
			try 
			{
				Failsafe = decimal.Parse(t_Balance.Text);
			}
			catch
			{
				if (IsDeduction)
				{
					MessageBox.Show(this, "Invalid balance.  Please re-enter.");
					return false;
				}
			}
		}
			
			// A zero balance on an active, balance-tracked row marks it complete, e.g. "0.00"
			// prompts and then writes the complete status. SetupUI then locks the form the next
			// time that row is loaded.
			bool lComplete = ((Failsafe == 0M) && (mStatus == Employee.EDedStatus.eActive) && (!c_NoBalance.Checked));
	
			if (lComplete && (MessageBox.Show(this,"The balance is set to $0.00 and status will be set to complete.  Once saved, this cannot be changed.  Do you want to continue?","Save Deduction?",MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No))
				return false;
			
			decimal lPayment = 0;

			try 
			{
				lPayment = decimal.Parse(t_Payment.Text);
			}
			catch
			{
				MessageBox.Show(this, "Invalid payment amount.  Please re-enter.");
				return false;
			}

			int lType = cb_PayType.SelectedIndex;
			PrimaryKey lDivKey = null;

			// Index 0 (the designer entry) or -1 both save a null division.
			if (cb_Division.SelectedIndex >= 1)
				lDivKey = ((PKListItem) cb_Division.SelectedItem).Key;

			bool is_new = (mDeductionKey == null);
		

			// INSERT and UPDATE share the same SET list; a new row adds the employee key, and an
			// existing one adds the key's WHERE clause.
			string lSQL = is_new ? "INSERT INTO " : "UPDATE ";
			lSQL += "empdeductions SET Balance=@Balance, NoBalance=@NoBalance, FK_Divisions=@FK_Divisions,PaymentRate=@PaymentRate, PaymentType=@PaymentType, Descr=@Descr, Comments=@Comments,FK_DeductionTypes=@FK_DeductionTypes, StartDate=@StartDate, OnHold=@OnHold";
			if (lComplete)
				lSQL += ",Status=@Status";
			
			if (mDeductionKey != null)
				lSQL += " WHERE " + PrimaryKey.WhereClause;
			else
				lSQL += ",FK_Employees=@FK_Employees";

			NonQuery lUpdate = new NonQuery(mConnMgr, lSQL);

			if (mDeductionKey != null)
				mDeductionKey.AddWhereParms(lUpdate);
			else
				lUpdate.AddInputParameter("@FK_Employees", mEmployeeKey);

			if (lComplete)
				lUpdate.AddInputParameter("@Status", (int)Employee.EDedStatus.eComplete);

			lUpdate.AddInputParameter("@StartDate", dt_Start.SelectionStart);
			lUpdate.AddInputParameter("@Balance", Failsafe);
			lUpdate.AddInputParameter("@NoBalance", c_NoBalance.Checked);
			lUpdate.AddInputParameter("@OnHold", c_OnHold.Checked);

			lUpdate.AddInputParameter("@PaymentRate", lPayment);
			lUpdate.AddInputParameter("@PaymentType", lType);
			lUpdate.AddInputParameter("@Descr", t_Descr.Text);
			lUpdate.AddInputParameter("@Comments", (t_Comments.Text.Length == 0 ? null : t_Comments.Text));
			lUpdate.AddInputParameter("@FK_DeductionTypes", cb_Type.SelectedValue);
			lUpdate.AddInputParameter("@FK_Divisions", lDivKey);

			
			
			// The returned key replaces mDeductionKey, so a new row's key is available to the
			// event and history calls below.
			mDeductionKey = lUpdate.Run(mDeductionKey);
			lUpdate.Close();

			// Only new rows get an employee history entry and an action event, labelled by the
			// selected type's Deduction flag.
			if (is_new)
			{
				string lCat = IsDeduction ? "deduction" : "adjustment";
				string lComments = "Added payroll " + lCat + " - " + cb_Type.Text;

				Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eDeductionAdded, lComments, t_Descr.Text);

				HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event(Employee.EEvents.eDeductionAdded, mEmployeeKey);
				lEvent.Comments = lComments;
				lEvent.SetForeignKey(mDeductionKey, PrimaryKey.EOwner.eDeduction);
				lEvent.Save(mConnMgr);
			}

			// Every write, new or updated, records a deduction history line, with the balance
			// shown as "none" when no balance is tracked.
			string lHistoryComments = string.Format("{0} deduction entry.  Balance={1}, StartDate={2}, Payment Type={3}, Payments={4:C2}, Description={5}, Deduction Type={6}",
				is_new ? "Added" : "Updated",
				c_NoBalance.Checked ? "none" : Failsafe.ToString("C2"),
				dt_Start.SelectionStart.ToShortDateString(), cb_PayType.Text, lPayment, t_Descr.Text, cb_Type.Text);
			
			Employee.RecordDeductionHistory(mConnMgr, mDeductionKey, DateTime.Now, lHistoryComments);
				
			return true;
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// A false result keeps the dialog open so the user can correct input; an unchanged
			// form still closes with OK.
			if (!DoSave())
				return;
			
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Also reapplies the status-based disabling.
		/// </summary>
		private void cb_Type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			mDirty = true;
			SetupUI();
		}

		private void t_Descr_TextChanged(object sender, System.EventArgs e)
		{
			mDirty = true;
		}

		private void t_Balance_TextChanged(object sender, System.EventArgs e)
		{
			mDirty = true;
		}

		private void t_Payment_TextChanged(object sender, System.EventArgs e)
		{
			mDirty = true;
		}

		private void cb_PayType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			mDirty = true;
		}

		private void dt_Start_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			mDirty = true;
		}

		private void cb_Division_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			mDirty = true;
		}

		private void c_OnHold_CheckedChanged(object sender, System.EventArgs e)
		{
			mDirty = true;
		}
	}
}
