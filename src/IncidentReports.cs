/*
 * Lists the incident reports of one owner (employee, contract or vehicle), filtered by the current
 * user's access rights, and acts on the selected report. LoadData builds one joined query, fetches
 * permissions for every returned key, and adds only listable rows, greying those the user cannot
 * view or edit. Add and edit open the EditIncidentReport dialog. On OK they build a list item from
 * the dialog's values with the key-based CreateLVI overload. Access list changes, re-opening and
 * the DAR checkbox reload the whole list instead.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace HQ
{
	public class IncidentReports : Form
	{
		private ConnMgr						mConnMgr;
		private PrimaryKey.EOwner			mOwner;
		private PrimaryKey					mOwnerKey;
		private System.Windows.Forms.ListView lv_Reports;
		private System.Windows.Forms.ColumnHeader ch_Title;
		private System.Windows.Forms.ColumnHeader ch_Who;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.ColumnHeader ch_Where;
		private System.Windows.Forms.ColumnHeader ch_Date;
		private System.Windows.Forms.Button b_Print;
		private System.Windows.Forms.Button b_ACL;
		private System.Windows.Forms.ColumnHeader ch_Status;
		private System.Windows.Forms.Button b_ReOpen;
		private System.Windows.Forms.CheckBox c_ShowDARs;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container			components;

		public IncidentReports(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;

			new StringSorter(lv_Reports, -1, true);
			// The sorter objects are not stored here. DateSorter is given column 3, which is where
			// both CreateLVI overloads put the date string.
			new DateSorter(lv_Reports, -1, new int[] {3});
			LoadData();
		}

		/// <summary>
		/// Builds a list row from values returned by the edit dialog, running one lookup query for
		/// each non-null key. Who becomes "Last, First" plus a newline. Where joins the contract,
		/// site and address names in that order, each followed by a space and newline, so a report
		/// with a contract and a site gets two lines. A null key, or one with no matching row,
		/// leaves its part empty.
		/// </summary>
		protected PKListItem CreateLVI (
			PrimaryKey						inKey,
			string							inSummary,
			string							inStatus,
			PrimaryKey						inEmployeeKey,
			PrimaryKey						inContractKey,
			PrimaryKey						inSiteKey,
			PrimaryKey						inAddressKey,
			DateTime						inDate)
		{
			string							lEmployee = "";
			string							lWhere = "";

			if(inEmployeeKey != null)
			{
				string						lSql = "SELECT LastName, FirstName FROM employees WHERE "
													+ PrimaryKey.WhereClause;
				Query						lQuery = new Query(mConnMgr, lSql, "employees");
			
				inEmployeeKey.AddWhereParms(lQuery);
				DataTable					lTable = lQuery.Run();
			
				lQuery.Close();

				if(lTable.Rows.Count > 0)
				{
					lEmployee = (lTable.Rows[0]["LastName"] as string) + ", "
										+ (lTable.Rows[0]["FirstName"] as string) + "\n";
				}
			}

			if(inContractKey != null)
			{
				string						lSql = "SELECT Name FROM contracts WHERE "
													+ PrimaryKey.WhereClause;
				Query						lQuery = new Query(mConnMgr, lSql, "contracts");
			
				inContractKey.AddWhereParms(lQuery);
				DataTable					lTable = lQuery.Run();
			
				lQuery.Close();

				if(lTable.Rows.Count > 0)
				{
					lWhere += (lTable.Rows[0]["Name"] as string) + " \n";
				}
			}

			if(inSiteKey != null)
			{
				string						lSql = "SELECT Name FROM sites WHERE "
													+ PrimaryKey.WhereClause;
				Query						lQuery = new Query(mConnMgr, lSql, "sites");
			
				inSiteKey.AddWhereParms(lQuery);
				DataTable					lTable = lQuery.Run();
			
				lQuery.Close();

				if(lTable.Rows.Count > 0)
				{
					lWhere += (lTable.Rows[0]["Name"] as string) + " \n";
				}
			}

			if(inAddressKey != null)
			{
				string						lSql = "SELECT Descr FROM addresses WHERE "
													+ PrimaryKey.WhereClause;
				Query						lQuery = new Query(mConnMgr, lSql, "addresses");
			
				inAddressKey.AddWhereParms(lQuery);
				DataTable					lTable = lQuery.Run();
			
				lQuery.Close();

				if(lTable.Rows.Count > 0)
				{
					lWhere += (lTable.Rows[0]["Descr"] as string) + " \n";
				}
			}

			
			// The order must match the column headers: title, who, where, date, status.
			string[] lArray = {inSummary, lEmployee, lWhere, inDate.ToShortDateString(), inStatus};

			return new PKListItem(inKey, lArray);
		}

		/// <summary>
		/// Builds a list row from a LoadData result row. Status is "Open" unless Query.ExtractBool
		/// reports Closed as true. Because string.Format renders DBNull as empty, a report with no
		/// employee shows ", ". Where shows only the joined site name, and a null IncidentDate
		/// gives an empty date cell.
		/// </summary>
		protected PKListItem CreateLVI(System.Data.DataRow inRow)
		{
			string						lStatus = "Open";

			if(Query.ExtractBool(inRow, "Closed", false))
			{
				lStatus = "Closed";
			}

			string[] lArray =
			{
			 	inRow["Summary"] as string,
				string.Format("{0}, {1}", inRow["LastName"], inRow["FirstName"]),				
				inRow["SiteName"] as string,
				inRow.IsNull("IncidentDate") ? "" : ((DateTime)inRow["IncidentDate"]).ToShortDateString(),
				lStatus
			};

			return new PKListItem(inRow, lArray);
		}

		/// <summary>
		/// Rebuilds the list from scratch. The SQL ends in "WHERE " and the steps below append the
		/// conditions. When the DAR box is unchecked, summaries starting with "Daily Activity
		/// Report" are excluded and AND joins the owner condition. Rows come newest first.
		/// </summary>
		protected void LoadData()
		{
			lv_Reports.Items.Clear();

			string						lSql = "SELECT incidents.PK_Index, Summary, Closed, IncidentDate, "
											+ "incidents.FK_Employees, incidents.FK_Contracts, incidents.FK_Sites, incidents.FK_Addresses,"
											+ "LastName, FirstName, contracts.Name AS ContractName, sites.Name AS SiteName, "
											+ "addresses.Descr AS AddrName "
											+ "FROM incidents "
											+ "LEFT JOIN employees ON incidents.FK_Employees=employees.PK_Index "
											+ "LEFT JOIN contracts ON incidents.FK_Contracts=contracts.PK_Index "
											+ "LEFT JOIN sites ON incidents.FK_Sites=sites.PK_Index "
											+ "LEFT JOIN addresses ON incidents.FK_Addresses=addresses.PK_Index "
											+ "WHERE ";
			if(!c_ShowDARs.Checked)
			{
				lSql += "Summary NOT LIKE 'Daily Activity Report%' AND ";
			}

			switch(mOwner)
			{
				case PrimaryKey.EOwner.eEmployee:
				{
					lSql += "incidents.FK_Employees=@Owner";
					break;
				}

				case PrimaryKey.EOwner.eContract:
				{
					lSql += "incidents.FK_Contracts=@Owner";
					break;
				}

				case PrimaryKey.EOwner.eVehicle:
				{
					lSql += "incidents.FK_EqVehicles=@Owner";
					break;
				}
			}

			lSql += " ORDER BY IncidentDate DESC";

			Query						lQuery = new Query(mConnMgr, lSql, "incidents");

			// The owner key is bound once as @Owner, whichever foreign key column the switch
			// chose.
			lQuery.AddInputParameter("@Owner", mOwnerKey);

			DataTable					lTable = lQuery.Run();
			
			lQuery.Close();
			
			//	Now get the ACLs for all of the rows in the list
			List<PrimaryKey>	lKeys = PrimaryKey.BuildKeyList(lTable);
			// Permissions for all keys come from one call. lPerms is then read with the same index
			// as lTable.Rows, so entry i is taken as the permissions for row i.
			AccessControl.EACLPerms[]	lPerms = AccessControl.GetPerms(mConnMgr.UserKey, lKeys,
													PrimaryKey.EOwner.eIncidentReport,
													AccessControl.EACLPerms.eAllPermsMask);

			for(int lii = 0;lii < lTable.Rows.Count;lii++)
			{
				// Rows without eList are left out. Listed rows without eView are gray, and
				// viewable rows without eEdit are light gray, so eList plus eView alone gives
				// light gray.
				if((lPerms[lii] & AccessControl.EACLPerms.eList) == AccessControl.EACLPerms.eList)
				{
					DataRow				lRow = lTable.Rows[lii];

					PKListItem			lItem = CreateLVI(lRow);

					lv_Reports.Items.Add(lItem);
				
					if((lPerms[lii] & AccessControl.EACLPerms.eView) != AccessControl.EACLPerms.eView)
					{
						lItem.ForeColor = Color.Gray;
					}
					else if((lPerms[lii] & AccessControl.EACLPerms.eEdit)
											!= AccessControl.EACLPerms.eEdit)
					{
						lItem.ForeColor = Color.LightGray;
					}
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IncidentReports));
			this.lv_Reports = new System.Windows.Forms.ListView();
			this.ch_Title = new System.Windows.Forms.ColumnHeader();
			this.ch_Who = new System.Windows.Forms.ColumnHeader();
			this.ch_Where = new System.Windows.Forms.ColumnHeader();
			this.ch_Date = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Print = new System.Windows.Forms.Button();
			this.b_ACL = new System.Windows.Forms.Button();
			this.b_ReOpen = new System.Windows.Forms.Button();
			this.c_ShowDARs = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lv_Reports
			// 
			resources.ApplyResources(this.lv_Reports, "lv_Reports");
			this.lv_Reports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Title,
            this.ch_Who,
            this.ch_Where,
            this.ch_Date,
            this.ch_Status});
			this.lv_Reports.FullRowSelect = true;
			this.lv_Reports.Name = "lv_Reports";
			this.lv_Reports.UseCompatibleStateImageBehavior = false;
			this.lv_Reports.View = System.Windows.Forms.View.Details;
			this.lv_Reports.DoubleClick += new System.EventHandler(this.lv_Reports_DoubleClick);
			// 
			// ch_Title
			// 
			resources.ApplyResources(this.ch_Title, "ch_Title");
			// 
			// ch_Who
			// 
			resources.ApplyResources(this.ch_Who, "ch_Who");
			// 
			// ch_Where
			// 
			resources.ApplyResources(this.ch_Where, "ch_Where");
			// 
			// ch_Date
			// 
			resources.ApplyResources(this.ch_Date, "ch_Date");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// b_Print
			// 
			resources.ApplyResources(this.b_Print, "b_Print");
			this.b_Print.Name = "b_Print";
			this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
			// 
			// b_ACL
			// 
			resources.ApplyResources(this.b_ACL, "b_ACL");
			this.b_ACL.Name = "b_ACL";
			this.b_ACL.Click += new System.EventHandler(this.b_ACL_Click);
			// 
			// b_ReOpen
			// 
			resources.ApplyResources(this.b_ReOpen, "b_ReOpen");
			this.b_ReOpen.Name = "b_ReOpen";
			this.b_ReOpen.Click += new System.EventHandler(this.b_ReOpen_Click);
			// 
			// c_ShowDARs
			// 
			resources.ApplyResources(this.c_ShowDARs, "c_ShowDARs");
			this.c_ShowDARs.Name = "c_ShowDARs";
			this.c_ShowDARs.UseVisualStyleBackColor = true;
			this.c_ShowDARs.CheckedChanged += new System.EventHandler(this.c_ShowDARs_CheckedChanged);
			// 
			// IncidentReports
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.c_ShowDARs);
			this.Controls.Add(this.b_ReOpen);
			this.Controls.Add(this.b_ACL);
			this.Controls.Add(this.b_Print);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Reports);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IncidentReports";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Opens the first selected report for editing; double-click and the Edit button both use
		/// it. It does nothing with no selection, without view permission, or when the dialog is
		/// cancelled. On OK the old item is removed and a rebuilt one is appended, with no full
		/// reload.
		/// </summary>
		protected void DoEdit()
		{
			if(lv_Reports.SelectedItems.Count == 0)
			{
				return;
			}

			PKListItem					lItem = lv_Reports.SelectedItems[0] as PKListItem;

			if(!AccessControl.Allow(lItem.Key, PrimaryKey.EOwner.eIncidentReport,
										AccessControl.EACLPerms.eView))
			{
				return;
			}

			EditIncidentReport			lEdit = new EditIncidentReport(mConnMgr,
														lItem.Key, mOwner, mOwnerKey);

			if(lEdit.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			string						lStatus = "Open";

			if(lEdit.Closed)
			{
				lStatus = "Closed";
			}

			lv_Reports.Items.Remove(lItem);
			// Uses the key-based overload because the dialog returns keys, not a joined row.
			lItem = CreateLVI(lEdit.Key,
							lEdit.Summary,
							lStatus,
							lEdit.Employee,
							lEdit.Contract,
							lEdit.SiteKey,
							lEdit.Address,
							lEdit.IncidentDate);
			lv_Reports.Items.Add(lItem);
		}

		private void lv_Reports_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			// A null key asks the dialog to create a new report for this form's owner.
			EditIncidentReport			lEdit = new EditIncidentReport(mConnMgr,
													null, mOwner, mOwnerKey);

			if(lEdit.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			string						lStatus = "Open";
	
			if(lEdit.Closed)
			{
				lStatus = "Closed";
			}

			PKListItem					lItem = CreateLVI(lEdit.Key,
														lEdit.Summary,
														lStatus,
														lEdit.Employee,
														lEdit.Contract,
														lEdit.SiteKey,
														lEdit.Address,
														lEdit.IncidentDate);
		
			lv_Reports.Items.Add(lItem);
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		/// <summary>
		/// Prints the selected report if the user may view it. One query joins the incident with
		/// the employee, supervisor (a second alias of employees), contract, site, address,
		/// location and offense names. The resulting table goes to a ReportProxy for the incident
		/// report type.
		/// </summary>
		private void b_Print_Click(object sender, System.EventArgs e)
		{
			if(lv_Reports.SelectedItems.Count == 0)
			{
				return;
			}

			PKListItem					lItem = lv_Reports.SelectedItems[0] as PKListItem;

			if(!AccessControl.Allow(lItem.Key, PrimaryKey.EOwner.eIncidentReport,
										AccessControl.EACLPerms.eView))
			{
				return;
			}

			string sql			=
				"SELECT incidents.*,employees.LastName, employees.FirstName,"
				+ "supervisors.LastName AS SupLName, supervisors.FirstName AS SupFName,"
				+ "sites.Name AS SiteName, contracts.Name AS ContractName,"
				+ "addresses.Descr AS AddressName, addresses.Address, addresses.City, addresses.State, addresses.Zip,"
				+ "ir_locations.Descr AS IRLoc, ir_offenses.Descr AS IROffense "
				+ "FROM incidents LEFT JOIN employees ON incidents.FK_Employees=employees.PK_Index "
				+ "LEFT JOIN employees AS supervisors ON incidents.Supervisor=supervisors.PK_Index "
				+ "LEFT JOIN contracts ON incidents.FK_Contracts=contracts.PK_Index "
				+ "LEFT JOIN sites ON incidents.FK_Sites=sites.PK_Index "
				+ "LEFT JOIN addresses ON incidents.FK_Addresses=addresses.PK_Index "
				+ "LEFT JOIN ir_locations ON incidents.FK_IRLoc=ir_locations.PK_Index "
				+ "LEFT JOIN ir_offenses ON incidents.FK_IROffense=ir_offenses.PK_Index "
				+ "WHERE incidents.PK_Index=@PK_Index";
			Query query			= new Query(mConnMgr, sql, "incidents");
			query.AddInputParameter("@PK_Index", lItem.Key);
			DataTable table		= query.Run();
			query.Close();

			Reports.ReportProxy rp = new Reports.ReportProxy("HQ.Reports.IncidentRpt", table, mConnMgr);
			rp.DisplayReport("Incident Report");
		}

		/// <summary>
		/// Edits the selected report's access list over all permission bits. On OK the list is
		/// reloaded, since changed permissions can hide, show or recolour rows.
		/// </summary>
		private void b_ACL_Click(object sender, System.EventArgs e)
		{
			if(lv_Reports.SelectedItems.Count == 0)
			{
				return;
			}

			PKListItem					lItem = lv_Reports.SelectedItems[0] as PKListItem;

			List<AccessControl.ACLMap>			lMap = AccessControl.CreateMap(
														AccessControl.EACLPerms.eAllPermsMask,
														"Incident Report");
			ACL.EditACLs					lEdit = new ACL.EditACLs(mConnMgr, lItem.Key,
														PrimaryKey.EOwner.eIncidentReport, lMap);

			if(lEdit.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			LoadData();
		}

		private void b_ReOpen_Click(object sender, System.EventArgs e)
		{
			if(lv_Reports.SelectedItems.Count == 0)
			{
				return;
			}

			PKListItem					lItem = lv_Reports.SelectedItems[0] as PKListItem;

			if(!AccessControl.Allow(lItem.Key, PrimaryKey.EOwner.eIncidentReport,
										AccessControl.EACLPerms.eView))
			{
				return;
			}

			// Button2 is the default, so pressing Enter answers No and leaves the report closed.
			if(MessageBox.Show(this, "Are you sure that you want to re-open this Incident Report?",
							"Re-Open Incident Report?", MessageBoxButtons.YesNo,
							MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
						== DialogResult.No)
			{
				return;
			}

			// Clears the Closed flag on the selected report only; its key supplies the WHERE
			// parameters.
			string						lSql = "UPDATE incidents SET Closed=@Closed WHERE "
													+ PrimaryKey.WhereClause;
			NonQuery					lQuery = new NonQuery(mConnMgr, lSql);
			
			lItem.Key.AddWhereParms(lQuery);
			lQuery.AddInputParameter("@Closed", false);
			lQuery.Run();
			lQuery.Close();
		
			// The reload shows the report's status as Open again.
			LoadData();
		}

		/// <summary>
		/// LoadData reads c_ShowDARs to decide whether daily activity reports are filtered out, so
		/// a toggle reruns it.
		/// </summary>
		private void c_ShowDARs_CheckedChanged(object sender, EventArgs e)
		{
			LoadData();
		}
	}
}
