/*
 * Shows an employee's outstanding pickups and marks the checked ones complete. LoadData lists each
 * pickup for the employee whose Complete flag is false, labelled with its receivable's
 * description. Save updates each checked pickup, records both an event and a history entry for it,
 * then closes with OK. Cancel closes through the designer-set DialogResult without writing
 * anything.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
	public class PickUp : Form
	{
		private ConnMgr					mConnMgr;
		private PrimaryKey				mEmployeeKey;
		private Label label1;
		private CheckedListBox cb_Items;
		private Button b_Save;
		private Button b_Cancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container			components;

		public PickUp(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;

			LoadData();
		}
	
		protected void LoadData()
		{
			// The inner join leaves out pickups whose receivable row is missing.
			string						lSql = "SELECT pickups.*,receivables.Descr "
												+ "FROM pickups "
												+ "INNER JOIN receivables ON pickups.FK_Receivables=receivables.PK_Index "
												+ "WHERE FK_Employees=@FK_Employees AND Complete=@Complete";
			Query						lQuery = new Query(mConnMgr, lSql, "pickups");

			// The employee key is bound under the @FK_Employees name used in the SQL, not the
			// default where parameters.
			mEmployeeKey.AddWhereParms(lQuery, "@FK_Employees");
			lQuery.AddInputParameter("@Complete", false);
			
			System.Data.DataTable			lTable = lQuery.Run();
			lQuery.Close();

			foreach(System.Data.DataRow lRow in lTable.Rows)
			{
				PKListItem				lItem = new PKListItem(lRow, lRow["Descr"] as string);
				cb_Items.Items.Add(lItem, CheckState.Unchecked);
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickUp));
			this.label1 = new System.Windows.Forms.Label();
			this.cb_Items = new System.Windows.Forms.CheckedListBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_Items
			// 
			resources.ApplyResources(this.cb_Items, "cb_Items");
			this.cb_Items.Name = "cb_Items";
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
			// PickUp
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.cb_Items);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "PickUp";
			this.ResumeLayout(false);
		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			string						lSql = "UPDATE pickups SET Complete=@Complete WHERE "
												+ PrimaryKey.WhereClause;
			// One NonQuery serves every item, and Reset is called with the SQL before each item's
			// parameters are added.
			NonQuery					lQuery = new NonQuery(mConnMgr);

			foreach(PKListItem lItem in cb_Items.CheckedItems)
			{
				lQuery.Reset(lSql);
				lQuery.AddInputParameter("@Complete", true);
				lItem.Key.AddWhereParms(lQuery);
				lQuery.Run();

				// Each picked-up item produces both an event record and a history entry with the
				// same "Picked-up" text.
				Employee.RecordEvent(mEmployeeKey, mConnMgr,
										Employee.EEvents.ePickedUpItem,
										"Picked-up " + lItem.Text);
				Employee.AddHistoryEntry(mEmployeeKey, mConnMgr,
										Employee.EEvents.ePickedUpItem,
										"Picked-up " + lItem.Text, null);
			}

			lQuery.Close();
			// OK is returned even when nothing was checked, in which case no rows change.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
