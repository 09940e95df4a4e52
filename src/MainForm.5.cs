/*
 * Handles the main form's menu and toolbar clicks, and builds the employee groups dropdown from
 * the database. BuildGroupsMenu runs when the groups dialog closes, when a quick group is created,
 * and on each tick of mGroupTimer. It stops that timer while it works and starts it again when
 * done. Group windows already in mTrackedWindows are brought forward instead of being opened a
 * second time. Most other handlers check a permission on mConnMgr, then open a modal dialog or a
 * report, or call ShowWindow and create the window through WindowOpened when ShowWindow returns
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Threading.Tasks;

using HQ.Accounting;
using HQ.App;
using HQ.Badging;
using HQ.CallCenter;
using HQ.CriteriaSys;
using HQ.EntryControl;
using HQ.HR;
using HQ.Scheduling;
using HQ.Sales;
using HQ.Reports;

namespace HQ
{
	/// <summary>
	/// Provides the main form of the program.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region main form

		/// <summary>
		/// ShowDialog blocks until the definition dialog closes, so the menu rebuild that follows
		/// picks up any groups added, renamed or removed in it.
		/// </summary>
		public async Task HandleDefineGroupsMenu()
		{
			DefEmpGroups dlg = new DefEmpGroups(mConnMgr);
			dlg.ShowDialog(this);
			await BuildGroupsMenu(mConnMgr, mi_EmpGroups);
		}

		private async void mi_DefEmpGroups_Click(object sender, System.EventArgs e)
		{
			await HandleDefineGroupsMenu();
		}

		/// <summary>
		/// Scans the tracked windows for a ManageGroup whose GroupKey equals the key and returns it
		/// in front. Otherwise it creates one, registers it with WindowOpened and returns it, so
		/// each group key has at most one window opened through here.
		/// </summary>
		public ManageGroup ShowGroup(PrimaryKey inGroupKey)
		{
			foreach (Form frm in mTrackedWindows)
				if (frm is ManageGroup grpFrm)
					if (grpFrm.GroupKey == inGroupKey)
					{
						grpFrm.BringToFront();
						return (grpFrm);
					}
			ManageGroup dlg = new ManageGroup(mConnMgr, inGroupKey,this);
			WindowOpened(dlg,null);
			return (dlg);
		}

		/// <summary>
		/// Same reuse rule as ShowGroup, applied to QuickGroup windows matched on QuickGroupKey.
		/// Nothing is returned.
		/// </summary>
		public void ShowQuickGroup(PrimaryKey inGroupKey)
		{
			foreach (Form frm in mTrackedWindows)
				if (frm is QuickGroup grpFrm)
					if (grpFrm.QuickGroupKey == inGroupKey)
					{
						grpFrm.BringToFront();
						return;
					}
			QuickGroup dlg = new QuickGroup(mConnMgr, this, inGroupKey);
			WindowOpened(dlg, null);
		}

		/// <summary>
		/// The group items created in BuildGroupsMenu carry the group key in NORDADEXMenuItem.Key
		/// and use this handler. The cast relies on the sender being one of those items.
		/// </summary>
		private void HandleGroupMenuItem(object sender, System.EventArgs e)
		{
			NORDADEXMenuItem mi=(NORDADEXMenuItem)sender;
			ShowGroup(mi.Key);
		}

		/// <summary>
		/// Wired to the quick group items that BuildGroupsMenu creates from the empgroupsquick
		/// rows.
		/// </summary>
		private void HandleQuickGroupMenuItem(object sender, System.EventArgs e)
		{
			NORDADEXMenuItem mi=(NORDADEXMenuItem)sender;
			ShowQuickGroup(mi.Key);
		}
	
		/// <summary>
		/// BuildGroupsMenu stops this timer before its first await and restarts it at the end, so a
		/// tick cannot start a second rebuild while one is waiting on its queries.
		/// </summary>
		private async void mGroupTimer_Tick(object sender, System.EventArgs e)
		{
			await BuildGroupsMenu(mConnMgr, mi_EmpGroups);
		}

		public async Task UpdateGroupsMenu()
		{
			await BuildGroupsMenu(mConnMgr, mi_EmpGroups);
		}

		/// <summary>
		/// Rebuilds the dropdown in this order: the fixed define item, a separator, the new quick
		/// group item, the user's quick groups, another separator, category folders kept
		/// alphabetical, then shared groups placed inside their folders or at the top level.
		/// Without kAccessGroups it returns before touching the timer, so the timer's state is left
		/// as it was.
		/// </summary>
		private async Task BuildGroupsMenu(ConnMgr inConnMgr, System.Windows.Forms.ToolStripMenuItem inMenu)
		{
			if (!mConnMgr.Allows(Permissions.kAccessGroups))
				return;
			// Awaits below hand the UI thread back to the message loop, so the timer is stopped
			// first.
			mGroupTimer.Stop();
			try
			{
				// Empties the dropdown one item at a time from the front and disposes each removed
				// item before the fixed items are added back.
				while (inMenu.DropDown.Items.Count > 0)
				{
					ToolStripItem mi = inMenu.DropDown.Items[0];
					inMenu.DropDown.Items.RemoveAt(0);
					mi.Dispose();
				}
				inMenu.DropDown.Items.Add(mi_DefEmpGroups);

				ToolStripSeparator sep = new ToolStripSeparator();
				inMenu.DropDown.Items.Add(sep);
				inMenu.DropDown.Items.Add(mi_NewQuickGroup);

				// Start by ading the quick groups, since these are in the same order no matter what else happens.

				string cmd="SELECT PK_Index,Name FROM empgroupsquick WHERE FK_Users=@FK_Users";
				Query qry = new Query(mConnMgr, cmd, "empgroupsquick", false);
				qry.AddInputParameter("@FK_Users", mConnMgr.UserKey);
				DataTable qRes = await qry.RunAsync();
				// Holds the quick group items added so far, so a key returned in more than one row
				// is listed only once. The check is a linear scan of this list.
				ArrayList	quickAddedMenuItems = new ArrayList(qRes.Rows.Count);
				foreach (DataRow dr in qRes.Rows)
				{
					bool	addGroup = true;
					// The key is built from the whole row with an unknown owner.
					PrimaryKey pk = new PrimaryKey(dr,PrimaryKey.EOwner.eUnknown);
					string nm = dr["Name"] as string;
					foreach (object o in quickAddedMenuItems)
						if (((NORDADEXMenuItem)o).Key == pk)
							addGroup = false;
					if (addGroup)
					{
						NORDADEXMenuItem miChild = new NORDADEXMenuItem(pk, nm, new EventHandler(HandleQuickGroupMenuItem));
						inMenu.DropDown.Items.Add(miChild);
						quickAddedMenuItems.Add(miChild);
					}
				}

				inMenu.DropDown.Items.Add(new System.Windows.Forms.ToolStripSeparator());

				// Now do the groups, which may need "subcategory folders" added inbetween.
				cmd = "SELECT DISTINCT empgroups.PK_Index, empgroups.Name, PermFlags, empgroups.Category, empgroups.Comments FROM empgroupperms INNER JOIN empgroups ON empgroupperms.FK_Groups=empgroups.PK_Index WHERE Deprecated=0 AND (FK_Users=@FK_Users OR FK_Divisions=@FK_Divisions  OR (FK_GroupPerm IS NOT NULL AND (SELECT COUNT(*) FROM empgroupmems WHERE empgroupmems.FK_Groups=FK_GroupPerm AND empgroupmems.FK_Employees=@FK_Employees) > 0)) ORDER BY empgroups.Name";

				// Reuses the same Query object, so the parameters are added again after Reset. The
				// query returns non-deprecated groups reached through a permission row that names
				// the user, the user's division, or a group that holds the user's linked employee.
				// Because PermFlags is among the DISTINCT columns, one group can come back once
				// for each different PermFlags value. Rows are ordered by name, so groups go into
				// each folder alphabetically.
				qry.Reset(cmd);
				qry.AddInputParameter("@FK_Users", mConnMgr.UserKey);
				qry.AddInputParameter("@FK_Divisions", mConnMgr.GetDivision());
				qry.AddInputParameter("@FK_Employees", mConnMgr.GetLinkedEmployeeKeyForUser());
				DataTable res=await qry.RunAsync();
				qry.Close();
				ArrayList	addedMenuItems = new ArrayList(res.Rows.Count);

				// The return skips the Start at the end of the method, so the timer is restarted
				// here before leaving with only the placeholder item.
				if (res.Rows.Count == 0)
				{
					inMenu.DropDown.Items.Add(mi_NoGroupsDef);
					mGroupTimer.Start();
					return;
				}

				// Go through, adding the category menu items.
				List<System.Windows.Forms.ToolStripMenuItem> categories = new List<System.Windows.Forms.ToolStripMenuItem>();
				// First pass: creates one folder per distinct category name. A Category value can
				// hold several names split on commas or semicolons and trimmed. For example,
				// "Night, Patrol;" gives "Night" and "Patrol", and the empty piece after the
				// semicolon is skipped.
				foreach (DataRow dr in res.Rows)
				{
					if (dr.IsNull("Category"))
						continue;
					string cat = dr["Category"] as string;
					if (cat.Length == 0)
						continue;

					char[] commaAndEmp = new char[] { ',',';'};
					string[] subCats = cat.Split(commaAndEmp);

					foreach (string subCat in subCats)
					{
						string trimCat = subCat.Trim();
						if (trimCat.Length == 0)
							continue;

						// See if this is already a menu item.
						bool alreadyInMenu = false;
						// CompareTo is culture-sensitive and case-sensitive, so "patrol" and
						// "Patrol" become separate folders.
						foreach (System.Windows.Forms.ToolStripMenuItem catMI in categories)
							if (catMI.Text.CompareTo(trimCat) == 0)
							{
								alreadyInMenu = true;
								break;
							}

						// If not in submenu, find where this folder should be inserted.
						if (!alreadyInMenu)
						{
							// Folders always form the last categories.Count entries of the
							// dropdown, after the second separator, so only that tail is scanned.
							// The new folder goes before the first folder whose text sorts at or
							// after it, or at the end if none does. For example, with "A" and "C"
							// present, "B" stops at "C" and is inserted at C's index, giving A, B,
							// C. The cast at the next line holds because that tail contains only
							// folder items.
							int	insertInd = inMenu.DropDown.Items.Count;
							for (int i = inMenu.DropDown.Items.Count - categories.Count; i < inMenu.DropDown.Items.Count; i++)
							{
								System.Windows.Forms.ToolStripMenuItem curItem = (System.Windows.Forms.ToolStripMenuItem)inMenu.DropDown.Items[i];
								if (trimCat.CompareTo(curItem.Text) <= 0)
								{
									insertInd = i;
									break;
								}
							}

							// Insert into the inMenu list at the appropriate spot, and add to our list.
							NORDADEXMenuItem catMenu = new NORDADEXMenuItem(trimCat);
							inMenu.DropDown.Items.Insert(insertInd, catMenu);
							addedMenuItems.Add(catMenu);
							categories.Add(catMenu);
						}
					}
				}
				// The list held folders during the first pass. Clearing it leaves the duplicate
				// check below comparing against group items only.
				addedMenuItems.Clear();

				// Now go through and add each group into proper spot in the tree.
				foreach (DataRow dr in res.Rows)
				{
					// Do not add this one if it is already in the list.
					bool	addGroup = true;
					// The duplicate key check runs before the view test on the lowest bit of
					// PermFlags. A group returned in several rows is therefore added from the
					// first row whose PermFlags has that bit set, and later rows for it are
					// skipped.
					PrimaryKey pk = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
					foreach (object o in addedMenuItems)
						if (((NORDADEXMenuItem)o).Key == pk)
							addGroup = false;
					if (!addGroup)
						continue;

					// only work with groups with view permissions
					if (((int)dr["PermFlags"] & 1) == 0)
						continue;

					// See if this is within a category folder, or if it's top level.
					System.Windows.Forms.ToolStripMenuItem whereToInsert = inMenu;
					// A group is added once to each folder named in its Category, so it can appear
					// under several folders. Setting whereToInsert to null keeps it off the top
					// level. Every name here already has a folder from the first pass.
					if (!dr.IsNull("Category") && (dr["Category"] as string).Length > 0)
					{
						string cat = dr["Category"] as string;
						if (cat.Length == 0)
							continue;
						char[] commaAndEmp = new char[] { ',', ';'};
						string[] subCats = cat.Split(commaAndEmp);
						foreach (string subCat in subCats)
						{
							string trimCat = subCat.Trim();
							if (trimCat.Length == 0)
								continue;
							foreach (System.Windows.Forms.ToolStripMenuItem catMI in categories)
							{
								if (catMI.Text.CompareTo(trimCat) == 0)
								{
									NORDADEXMenuItem childMI = new NORDADEXMenuItem(pk, dr["Name"] as string, new EventHandler(HandleGroupMenuItem));
									childMI.ToolTipText = dr["Comments"] as string;
									catMI.DropDown.Items.Add(childMI);
									addedMenuItems.Add(childMI);
									whereToInsert = null;
									break;
								}
							}
						}
					}
					// If not a child of a category, add to main menu.
					if (whereToInsert != null)
					{
						NORDADEXMenuItem childMI = new NORDADEXMenuItem(pk, dr["Name"] as string, new EventHandler(HandleGroupMenuItem));
						childMI.ToolTipText = dr["Comments"] as string;
						whereToInsert.DropDown.Items.Add(childMI);
						addedMenuItems.Add(childMI);
					}
				}
			}

			catch (Exception ex)
			{
				Logger.Error("BuildGroupsMenu: " + ex.Message);
				SendErrorEmail("HQ - Groups Error", "Exception caught while building groups list:", ex);

			}


			mGroupTimer.Start();
		}

		/// <summary>
		/// Asks for a date range that defaults to one month ago through today. It lists counseling
		/// statements for active employees of employee classification that are still open (Closed
		/// false) or whose incident date or report date falls in the range. Rows are ordered by
		/// employee ID, then incident date. The query runs synchronously on the UI thread.
		/// </summary>
		private void mi_RptCounselings_Click(object sender, System.EventArgs e)
		{
			GetTwoDates dlg = new GetTwoDates(HQ.Properties.Resources.s_CSGetDates, HQ.Properties.Resources.s_ExportStartDate + ":", DateTime.Today.AddMonths(-1), HQ.Properties.Resources.s_ExportEndDate + ":", DateTime.Today);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			uint emp_Active = (uint)Employee.EStatus.eActive;
			uint emp_Employee = (uint)Employee.EClassification.eEmployee;
			string cmd = "SELECT counselstmts.Summary, counselstmts.Closed, counselstmts.Served, counselstmts.IncidentDate, counselstmts.ReportDate, employees.LastName AS EmpLastName, employees.FirstName AS EmpFirstName, employees.EmployeeID AS EmpEmployeeID FROM counselstmts INNER JOIN employees ON counselstmts.FK_Employees=employees.PK_Index WHERE employees.Status=@Status AND employees.Classification=@Classification   AND (Closed=@Closed   OR (IncidentDate>=@StartDate AND IncidentDate<=@EndDate)   OR (ReportDate>=@StartDate AND ReportDate<=@EndDate)) ORDER BY employees.EmployeeID,counselstmts.IncidentDate";

			Query qry=new Query(mConnMgr, cmd, "counselstmts", false);
			qry.AddInputParameter("@Status", emp_Active);
			qry.AddInputParameter("@Classification", emp_Employee);
			// Matches open statements whatever their dates are.
			qry.AddInputParameter("@Closed", false);
			qry.AddInputParameter("@StartDate", dlg.Date1);
			qry.AddInputParameter("@EndDate", dlg.Date2);
			DataTable qRes=qry.Run();
			qry.Close();
			ReportProxy reportProxy = new ReportProxy("HQ.Reports.CounselingStatementList", qRes, mConnMgr, true, null, null);
			reportProxy.DisplayReport(HQ.Properties.Resources.s_CSList);
		}

		private void mi_VehMaintEntry_Click(object sender, System.EventArgs e)
		{
			// Without the vehicle maintenance permission the click does nothing; no message is
			// shown.
			if (!mConnMgr.Allows(Permissions.kEquipment_VehMaint))
				return;

			VehicleEntry dlg=new VehicleEntry(mConnMgr);
			dlg.ShowDialog(this);
		}

		private void mi_VehFuelEntry_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEquipment_VehFuel))
				return;

			FuelEntry dlg=new FuelEntry(mConnMgr);
			dlg.ShowDialog(this);
		}

		private void mi_EqVehList_Click(object sender, System.EventArgs e)
		{
			Equipment.PrintMasterVehicleList(mConnMgr);
		}

		private void mi_EqVehMaint_Click(object sender, System.EventArgs e)
		{
			Equipment.PrintVehicleMaintenanceReport(mConnMgr);
		}

		private void mi_EqVehPM_Click(object sender, System.EventArgs e)
		{
			Equipment.PrintVehiclePMReport(mConnMgr);
		}

		private void mi_Communications_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Turns a badging person into an applicant. The picker only offers badging classification,
		/// and the confirmation box defaults to No. The update sets classification to applicant and
		/// status to setup.
		/// </summary>
		private void mi_ChangeToApplicant_Click(object sender, System.EventArgs e)
		{
			PickEmployee diaPick = new PickEmployee(mConnMgr, true, (PrimaryKey)null);
			diaPick.ForceClassification(Employee.EClassification.eBadgingPerson);
			if (diaPick.ShowDialog(this) == DialogResult.Cancel)
				return;
			if (MessageBox.Show(this, HQ.Properties.Resources.s_ConfChange + " " + diaPick.SelectionName + " " + HQ.Properties.Resources.s_ConfChangeApp + "?", HQ.Properties.Resources.s_ChangeToAppTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			// PrimaryKey.WhereClause supplies the key condition, and AddWhereParms on the
			// selection fills in its parameters before the two new values are added.
			string cmd = "UPDATE employees SET Classification=@Classification, Status=@Status WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, cmd);
			diaPick.Selection.AddWhereParms(nq);
			nq.AddInputParameter("@Classification", (uint)Employee.EClassification.eApplicant);
			nq.AddInputParameter("@Status", (uint)Employee.EStatus.eSetup);
			nq.Run();
			nq.Close();

			// GetWindow gives null when no employee list is open. Only an open list is told to
			// refresh that employee.
			EmployeeList empLType = (EmployeeList)GetWindow(typeof(EmployeeList));
			if (empLType != null)
				empLType.UpdateEmployee(diaPick.Selection);
		}

		private void mi_EditCharges_Click(object sender, System.EventArgs e)
		{
			EditCharges dlg = new EditCharges(mConnMgr);
			dlg.ShowDialog(this);
		}

		private void b_Badging_Click(object sender, System.EventArgs e)
		{
			ShowBadgingWindow();
		}

		private void b_Polygraphs_Click(object sender, System.EventArgs e)
		{
			ShowPolygraphWindow();
		}

		private void b_Guardsman_Click(object sender, System.EventArgs e)
		{
			ShowGuardsmanWindow();
		}

		private void b_CallCenter_Click(object sender, System.EventArgs e)
		{
			ShowCCSiteStatusWindow();
		}

		private void b_Scheduling_Click(object sender, System.EventArgs e)
		{
			ShowSchedulingWindow();
		}

		private void b_Proposals_Click(object sender, System.EventArgs e)
		{
		}

		private void mi_VerifyDL_Click(object sender, System.EventArgs e)
		{
			new VerifyDL().ShowDialog();
		}


		private void mi_VerifyEmployee_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_View))
				return;
			// When ShowWindow finds no open VerifyEmployee it returns false, and a new one is
			// created and registered. Most of the tracked windows below use this same pattern.
			if (!ShowWindow(typeof(VerifyEmployee)))
				WindowOpened(new VerifyEmployee(mConnMgr, this), null);
		}

		private void mi_ShowCountsByZip_Click(object sender, System.EventArgs e)
		{
			Employee.ShowCountsByZipcode(mConnMgr);
		}

		private void mi_CalcHUBZoneStats_Click(object sender, System.EventArgs e)
		{
			Employee.ShowHUBZoneStats(mConnMgr);
		}

		private void b_VerifyEmployee_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_View))
				return;
			if (!ShowWindow(typeof(VerifyEmployee)))
				WindowOpened(new VerifyEmployee(mConnMgr, this), null);
		}

		private void b_VerifyDL_Click(object sender, System.EventArgs e)
		{
			new VerifyDL().ShowDialog();
		}

		private void mi_SearchEmployees_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_View)) return;
			if (!ShowWindow(typeof(PositionSearch)))
				WindowOpened(new PositionSearch(mConnMgr,this),null);
		}

		private void mi_DocQuickList_Click(object sender, System.EventArgs e)
		{
			if (!ShowWindow(typeof(DocumentsQuickList)))
				WindowOpened(new DocumentsQuickList(mConnMgr), null);
		}

		public void ShowManageInventoryScreen()
		{
			if (!ShowWindow(typeof(Inventory)))
				WindowOpened(new Inventory(mConnMgr), null);
		}

		private void mi_ManageInventory_Click(object sender, System.EventArgs e)
		{
			ShowManageInventoryScreen();
		}

		private void mi_NACHAManager_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_NACHA))
				return;
			NACHAManager dlg = new NACHAManager(mConnMgr);
			dlg.ShowDialog(this);
		}

		private void mi_VerifySSN_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_View))
				return;
			Employee.VerifySSNs(mConnMgr);
		}

		private void mi_RptPickupItems_Click(object sender, System.EventArgs e)
		{
			Employee.PrintPickupReport(mConnMgr);
		}

		private void mi_FuelUsageReport_Click(object sender, System.EventArgs e)
		{
			Equipment.FuelUsageReport(mConnMgr);
		}

		private void mi_Academy_Click(object sender, System.EventArgs e)
		{
			ShowAcademyWindow();
		}

		private void b_Academy_Click(object sender, System.EventArgs e)
		{
			ShowAcademyWindow();
		}

		private void mi_ReportBug_Click(object sender, System.EventArgs e)
		{
			DevSupport.NewBug dlg = new DevSupport.NewBug(mConnMgr, null);
			dlg.ShowDialog(this);
		}

		private void mi_BugTracker_Click(object sender, System.EventArgs e)
		{
			ShowBugTrackerWindow();
		}

		private void b_BugTracker_Click(object sender, System.EventArgs e)
		{
			ShowBugTrackerWindow();
		}

		private void mi_Backups_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start(@"C:\Program Files\CrashPlan\CrashPlanDesktop.exe");
		}

		/// <summary>
		/// CreateNewQuickGroup returns null when no group was created. The menu is rebuilt before
		/// the window opens, so the new group is already listed.
		/// </summary>
		private async void mi_NewQuickGroup_Click(object sender, System.EventArgs e)
		{
			PrimaryKey newGroup = QuickGroup.CreateNewQuickGroup(mConnMgr, null);
			if (newGroup == null)
				return;
			await UpdateGroupsMenu();
			QuickGroup dlg = new QuickGroup(mConnMgr, this, newGroup);
			dlg.Show();
			WindowOpened(dlg, null);
		}

		/// <summary>
		/// Opens a person editor preset to applicant classification and setup status. The menu item
		/// and the toolbar button both call it.
		/// </summary>
		private void DoQuickApplicant()
		{
			EditPerson dlg = new EditPerson(mConnMgr, Employee.EClassification.eApplicant, Employee.EStatus.eSetup);
			dlg.ShowDialog(this);
		}


		private void mi_QuickApplicant_Click(object sender, System.EventArgs e)
		{
			DoQuickApplicant();
		}

		private void b_QuickApplicant_Click(object sender, System.EventArgs e)
		{
			DoQuickApplicant();
		}

		private void mi_DefRandomTests_Click(object sender, System.EventArgs e)
		{
			RandomTestTypes dlg = new RandomTestTypes(this, mConnMgr);
			dlg.ShowDialog(this);
		}


		private void mi_Guardsman_Click(object sender, System.EventArgs e)
		{
			ShowGuardsmanWindow();
		}

		private void mi_PhoneList_Click(object sender, System.EventArgs e)
		{
			Equipment.MasterPhoneList(mConnMgr, PrimaryKey.EOwner.eUnknown, null);
		}

		private void mi_MapWindow_Click(object sender, System.EventArgs e)
		{
			GetMap(mConnMgr);
		}

		private void mi_QualityControl_Click(object sender, System.EventArgs e)
		{
			QC.QualityControl    dlg = new QC.QualityControl(mConnMgr);
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// With the server settings permission and Shift not held, this opens the server log
		/// viewer. Without the permission, or with Shift held, it toggles the window logger
		/// instead. A visible one is replaced by the default logger and the user is told; otherwise
		/// the window logger is turned on.
		/// </summary>
		private void mi_ViewLogs_Click(object sender, System.EventArgs e)
		{
			if (mConnMgr.Allows(Permissions.kManageServerSettings) && !Utilities.IsShiftKeyDown())
			{
				ViewLogs dlg = new ViewLogs(mConnMgr);
				dlg.ShowDialog(this);
			}
			else
			{
				if (sWindowLogger != null && sWindowLogger.IsVisible)
				{
					UseDefaultLogger();
					MessageBox.Show(this, HQ.Properties.Resources.s_LoggerDisabled, HQ.Properties.Resources.s_Logger);
				}
				else
					UseWindowLogger();
			}
		}

		private void mi_Underutilization_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_View))
				return;
			if (!ShowWindow(typeof(Underutilization)))
				WindowOpened(new Underutilization(mConnMgr, this), null);
		}

		/// <summary>
		/// Turns a pasted list of addresses into one .vcf file with a minimal vCard 3.0 entry per
		/// address.
		/// </summary>
		private void mi_EmailsToVCard_Click(object sender, System.EventArgs e)
		{
			GetComment dlg = new GetComment(GetComment.EButtonStyle.eOKCancel, HQ.Properties.Resources.s_VCardConvert,	HQ.Properties.Resources.s_VCardConvertMsg, null, null);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			char[] delimiters = new char[] { ';', ',', '\t', '\n' };
			string[] eMails = dlg.Comment.Split(delimiters);

			if (eMails.Length == 0)
				return;

			SaveFileDialog	saveDlg = new SaveFileDialog();
			saveDlg.FileName = "Group VCard.vcf";
			saveDlg.DefaultExt = ".vcf";
			saveDlg.RestoreDirectory = true;
			saveDlg.Title = HQ.Properties.Resources.s_VCardSave;
			if (saveDlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			// The writer wraps the stream returned by OpenFile, so closing the writer also closes
			// the file.
			StreamWriter strmToSave = new StreamWriter(saveDlg.OpenFile());
			foreach (string email in eMails)
			{
				string cleanEMail = email.Trim();
				if (cleanEMail.Length == 0)
					continue;
				// Each card holds only the version and a single preferred work EMAIL line. Lines
				// end with a bare newline.
				string vCard = string.Format("BEGIN:VCARD\nVERSION:3.0\nEMAIL;type=INTERNET;type=WORK;type=pref:{0}\nEND:VCARD\n", cleanEMail);
				strmToSave.Write(vCard);
			}
			strmToSave.Close();
		}
		#endregion



		#region Menu Items


		private void mi_ProcTimeCards_Click(object sender, System.EventArgs e)
		{
			ProcTimeCards dlg = new ProcTimeCards(mConnMgr);
			dlg.ShowDialog(this);
		}

		private void mi_ARPRAnalysis_Click(object sender, System.EventArgs e)
		{
			GeneralAcct.ARPRReport(mConnMgr);
		}

		private void b_AppManager_Click(object sender, System.EventArgs e)
		{
			// Unlike most windows here, the form itself is passed as the second argument to
			// WindowOpened.
			if (!mConnMgr.Allows(Permissions.kApplicants_View)) return;
			if (!ShowWindow(typeof(AppProgress)))
				WindowOpened(new AppProgress(mConnMgr,this),this);
		}

		private void mi_OTVerifier_Click(object sender, System.EventArgs e)
		{
			// Opened modeless without a ShowWindow check, so each click opens another copy.
			new OvertimeVerifier(mConnMgr).Show(this);
		}
		private void mi_EditPropGlobals_Click(object sender, System.EventArgs e)
		{
			EditGlobals dlg = new EditGlobals(mConnMgr);
			dlg.ShowDialog(this);
		}

		private void mi_EditPropSets_Click(object sender, System.EventArgs e)
		{
			EditDefaultSets dlg = new EditDefaultSets(mConnMgr);
			dlg.ShowDialog(this);
		}

		private void mi_ProcessTWCFile_Click(object sender, System.EventArgs e)
		{
			Payroll.PrepareTWCSubmission(mConnMgr);
		}

		private void mi_PasswordManager_Click(object sender, System.EventArgs e)
		{
			PasswordMgr.PasswordManager dlg = new HQ.PasswordMgr.PasswordManager(mConnMgr);
			dlg.ShowDialog(this);
		}

		private void mi_PrintSignInSheets_Click(object sender, System.EventArgs e)
		{
			PrintSignInSheets dlg = new PrintSignInSheets(mConnMgr);
			dlg.Show(this);
		}

		private void mi_RptReceivedItems_Click(object sender, System.EventArgs e)
		{
			Employee.PrintReceivedReport(mConnMgr);
		}

		private void mi_DefCriteria_Click(object sender, System.EventArgs e)
		{
			// Opens the criteria editor under the fixed name "GLOBAL".
			GlobalCriteria dlg = new GlobalCriteria(mConnMgr, "GLOBAL", false);
			dlg.ShowDialog(this);
		}

		private void mi_EventActions_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kManageEvents))
				return;
			if (!ShowWindow(typeof(HQ.ActionSys.ManageActions)))
				WindowOpened(new HQ.ActionSys.ManageActions(mConnMgr), this);
		}

		private void mi_LicenseManager_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_Edit))
				return;
			if (!ShowWindow(typeof(LicenseManager)))
				WindowOpened(new LicenseManager(mConnMgr,this), null);
		}

		private void mi_DefineECP_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kManageDoors))
				return;
			DefineEntryControlPoints dlg = new DefineEntryControlPoints(mConnMgr);
			dlg.ShowDialog();
		}

		private void mi_SDNSearch_Click(object sender, System.EventArgs e)
		{
			SDNAnalysis dlg = new HQ.Badging.SDNAnalysis(mConnMgr);
			dlg.ShowDialog(this);
		}

		private void mi_ServerManager_Click(object sender, System.EventArgs e)
		{
			ServerManager.ManageServers(mConnMgr);
		}

		private void mi_AppDataAnalysis_Click(object sender, System.EventArgs e)
		{
			if (!ShowWindow(typeof(AppHistoryAnal)))
				WindowOpened(new AppHistoryAnal(mConnMgr,this),null);
		}

		private void mi_CurEmpStats_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEmployee_View))
				return;
			Employee.ShowCurrentEmployeeStats(mConnMgr);
		}

		private void salesManagerToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (!ShowWindow(typeof(Sales.SalesManager)))
				WindowOpened(new Sales.SalesManager(mConnMgr,this), null);
		}

		private void notePadToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Opens a note pad owned by the current user with full control.
			Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eUser, mConnMgr.UserKey, Sales.Notes.EPerms.eFullControl, true);
		}

		private void globalMessagesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Uses the call center owner with a null key, so the note pad is not tied to one user.
			Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eCallCenter, null, Sales.Notes.EPerms.eFullControl, true);
		}

		private void b_SalesManager_Click(object sender, System.EventArgs e)
		{
			if (!ShowWindow(typeof(Sales.SalesManager)))
				WindowOpened(new Sales.SalesManager(mConnMgr,this), null);
		}

		private void payrollStatisticsReportToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			SchedulingReports.SchedulingStatisticsReport(mConnMgr);
		}

		private void mi_ARPRAnalyzer_Click(object sender, System.EventArgs e)
		{
			if (!ShowWindow(typeof(ARPRAnalysis)))
				WindowOpened(new ARPRAnalysis(mConnMgr), null);
		}

		private void vehicleManagerToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEquipment_VehMaint))
				return;
			// Same permission as the vehicle maintenance entry, with one tracked manager window
			// reused across clicks.
			if (!ShowWindow(typeof(VehicleMgr)))
				WindowOpened(new VehicleMgr(mConnMgr,this), this);
		}

		private void b_VehicleMgr_Click(object sender, System.EventArgs e)
		{
			if (!mConnMgr.Allows(Permissions.kEquipment_VehMaint))
				return;
			if (!ShowWindow(typeof(VehicleMgr)))
				WindowOpened(new VehicleMgr(mConnMgr,this), this);
		}

		private void mi_DefineFringe_Click(object sender, System.EventArgs e)
		{
			// Opens fringe definitions for the universal fringe system with no owner key.
			DefineFringe dlg = new DefineFringe(mConnMgr, null, EmpFringe.EFringeSystem.eUniversal);
			dlg.ShowDialog(this);
		}

		private void mi_VideoRecorder_Click(object sender, System.EventArgs e)
		{
			// Starts a video recording labeled "General".
			CameraForm.CreateVideo(mConnMgr, "General");
		}
		#endregion
	}
}
