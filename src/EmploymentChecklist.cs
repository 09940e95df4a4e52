/*
 * Shows a checklist window for one employee. Open keeps at most one window per employee key in a
 * static list. The constructor builds a CheckListControl for each non-deprecated item, then fills
 * in that employee's saved values. Save writes every control back, keeps the employee's
 * Chk_Complete flag in step with whether any item is still incomplete, and calls
 * RequestHire.MakeRequest when none is. Closing the window removes it from the static list, so
 * Open can create a fresh one later.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace HQ
{
	/// <summary>
	/// The Checklist window....
	/// </summary>
	public class EmploymentChecklist : System.Windows.Forms.Form
	{
		/// <summary>
		/// Open windows, created lazily by Open; entries are removed in the FormClosed handler.
		/// </summary>
		private static List<EmploymentChecklist>	sWindows;

		private ConnMgr			mConnMgr;
		private PrimaryKey		mEmployeeKey;
		/// <summary>
		/// Chk_Complete as read from the employees row in LoadData; Save compares it with the new
		/// state to decide whether an UPDATE is needed.
		/// </summary>
		private bool			mComplete;

		private System.Windows.Forms.Panel p_Items;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public static EmploymentChecklist Open(
			ConnMgr			inConnMgr,
			PrimaryKey		inEmployeeKey)
		{
			if (sWindows == null)
			{
				sWindows = new List<EmploymentChecklist>();
			}
			// An existing window whose key matches by == is brought forward and returned, instead
			// of opening a second window for the same employee.
			foreach (EmploymentChecklist oldWindow in sWindows)
			{
				if (oldWindow.mEmployeeKey == inEmployeeKey)
				{
					oldWindow.BringToFront();
					return oldWindow;
				}
			}

			EmploymentChecklist New = new EmploymentChecklist(inConnMgr, inEmployeeKey);
			sWindows.Add(New);
			New.Show();
			return New;
		}

		private EmploymentChecklist(
			ConnMgr			inConnMgr,
			PrimaryKey		inEmployeeKey)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;

			// The controls must exist before LoadData runs, because LoadData places saved values
			// only into controls already in p_Items.
			BuildChecklist();
			LoadData();
		}

		protected void BuildChecklist()
		{
			string				theStatement = "SELECT * FROM chk_items WHERE Deprecated=@Deprecated ORDER BY Title";
			Query				theQuery = new Query(mConnMgr, theStatement, "chk_items");
			theQuery.AddInputParameter("@Deprecated", false);
			DataTable			itemTable = theQuery.Run();
			theQuery.Close();
			foreach (DataRow row in itemTable.Rows)
			{
				// Keeps only rows whose Deprecated byte is 0, on top of the query's own filter.
				if ((byte)row["Deprecated"] == 0)
				{
					CheckListControl	theControl = new CheckListControl(row, mConnMgr);
					PanelHelper.InsertNewControl(theControl, p_Items, false, true);
				}
			}
		}

		protected void LoadData()
		{
			string				theStatement = "SELECT * FROM chk_values WHERE FK_Employees=@FK_Employees";
			Query				theQuery = new Query(mConnMgr, theStatement, "chk_values");
			mEmployeeKey.AddWhereParms(theQuery, "@FK_Employees");
			DataTable			theTable = theQuery.Run();
			foreach (DataRow row in theTable.Rows)
			{
				// Each saved value is matched to its control by item key; a value whose item has
				// no control is skipped.
				PrimaryKey			theItemKey = new PrimaryKey(row, "FK_ChkItems");
				foreach (CheckListControl control in p_Items.Controls)
				{
					if (theItemKey == control.Key)
					{
						control.SetupValues(row);
						break;
					}
				}
			}

			theStatement = "SELECT FirstName, LastName, Chk_Complete FROM employees WHERE " + PrimaryKey.WhereClause;
			theQuery.Reset(theStatement);
			mEmployeeKey.AddWhereParms(theQuery);
			theTable = theQuery.Run();
			theQuery.Close();

			// Expects the employees query to return a row for the key, since Rows[0] is read
			// directly.
			Text = string.Format("Checklist for {0} {1}", theTable.Rows[0]["FirstName"], theTable.Rows[0]["LastName"]);
			mComplete = Query.ExtractBool(theTable.Rows[0], "Chk_Complete", false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmploymentChecklist));
			this.p_Items = new System.Windows.Forms.Panel();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// p_Items
			// 
			resources.ApplyResources(this.p_Items, "p_Items");
			this.p_Items.Name = "p_Items";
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
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// EmploymentChecklist
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.p_Items);
			this.Name = "EmploymentChecklist";
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EmploymentChecklist_FormClosed);
			this.ResumeLayout(false);

		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Stays true only if no control reports eIncomplete. A control whose Save returns
			// false stops the loop and leaves the window open, and the controls before it have
			// already saved.
			bool			completed = true;
			foreach (CheckListControl control in p_Items.Controls)
			{
				if (!control.Save(mConnMgr, mEmployeeKey))
				{
					return;
				}
				if (control.Value == CheckListControl.EValue.eIncomplete)
				{
					completed = false;
				}
			}
			// True when completed differs from mComplete. For example, mComplete false with every
			// item done gives an UPDATE that sets Chk_Complete to true; when nothing changed,
			// nothing is written.
			if ((completed && !mComplete) || (!completed && mComplete))
			{
				string			theStatement = "UPDATE employees SET Chk_Complete=@Chk_Complete WHERE " + PrimaryKey.WhereClause;
				NonQuery		theQuery = new NonQuery(mConnMgr, theStatement);
				mEmployeeKey.AddWhereParms(theQuery);
				theQuery.AddInputParameter("@Chk_Complete", completed);
				theQuery.Run();
				theQuery.Close();
			}

			// Runs on every save where all items are complete, even when the flag was already set.
			if (completed)
			{
				RequestHire.MakeRequest(mConnMgr, mEmployeeKey);
			}


			DialogResult = DialogResult.OK;
			Close();
		}

		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void EmploymentChecklist_FormClosed(object sender, FormClosedEventArgs e)
		{
			sWindows.Remove(this);
		}
	}
}
