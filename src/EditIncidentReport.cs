/*
 * Shows a dialog that creates or edits one incident report row and its attached files, using
 * ConnMgr-backed Query and NonQuery calls. The constructor picks PrepareForNew or LoadData, and
 * both end in LoadOffenses, LoadLocations and SetupUI, which fill the pick lists and then enable
 * controls by the closed and access state. The picker buttons keep the chosen keys in the m*Key
 * fields, and SaveGeneral writes those keys with the control values. Save runs SaveGeneral before
 * SaveFiles, because file rows need the incident key that the first save yields. Files added in
 * the dialog wait in memory until Save; stored files can be exported or opened from a temp copy.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Diagnostics;

namespace HQ
{
	public class EditIncidentReport : System.Windows.Forms.Form
	{
		/// <summary>
		/// Connection passed to every Query, NonQuery and picker dialog this form opens.
		/// </summary>
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null while the report is new; SaveGeneral replaces it with the key returned by the
		/// insert or update.
		/// </summary>
		private PrimaryKey mIncidentKey;
		/// <summary>
		/// Files chosen with Add but not yet stored; it stays null until the first file is
		/// accepted, and SaveFiles treats null as nothing to store.
		/// </summary>
		private ArrayList mNewFiles;
		/// <summary>
		/// Key of the client contact; it is set only by the contact picker and written as
		/// FK_Contacts.
		/// </summary>
		private PrimaryKey mContactKey;
		private PrimaryKey mEmployeeKey;
		private PrimaryKey mSupervisorKey;
		private PrimaryKey mContractKey;
		private PrimaryKey mSiteKey;
		private PrimaryKey mAddressKey;
		private PrimaryKey mVehicleKey;
		/// <summary>
		/// True once the report is closed; it disables most editing in SetupUI and enables the
		/// comment button instead.
		/// </summary>
		private bool mClosed;
		/// <summary>
		/// Narrative as loaded from the database; b_Comment_Click always builds the new narrative
		/// from this text, so at most one comment is appended per session.
		/// </summary>
		private string mOrigNarrative;
		/// <summary>
		/// Last comment text entered, offered again when the comment dialog reopens so it can be
		/// edited rather than appended twice.
		/// </summary>
		private string mNewComment;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tp_Narrative;
		private System.Windows.Forms.TabPage tp_Police;
		private System.Windows.Forms.TextBox t_Narrative;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TabPage tp_Files;
		private System.Windows.Forms.ColumnHeader ch_Descr;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_SaveFile;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox t_CaseNum;
		private System.Windows.Forms.TextBox t_Police;
		private System.Windows.Forms.CheckBox cb_PoliceNoti;
		private System.Windows.Forms.ListView lv_Files;
		private System.Windows.Forms.Button b_Comment;
		private System.Windows.Forms.TabPage tp_General;
		private System.Windows.Forms.DateTimePicker dt_Incident;
		private System.Windows.Forms.DateTimePicker dt_Report;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Button b_SelSupervisor;
		private System.Windows.Forms.Label l_Supervisor;
		private System.Windows.Forms.Button b_SelEmp;
		private System.Windows.Forms.Label l_Employee;
		private System.Windows.Forms.Button b_SelContact;
		private System.Windows.Forms.TextBox t_ClientContact;
		private System.Windows.Forms.Button b_SelSite;
		private System.Windows.Forms.Label l_Site;
		private System.Windows.Forms.CheckBox cb_ClientNoti;
		private System.Windows.Forms.CheckBox cb_NotiByClient;
		private System.Windows.Forms.TextBox t_Summary;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.OpenFileDialog selectFile;
		private System.Windows.Forms.SaveFileDialog saveFile;
		private System.Windows.Forms.TabPage tb_Victims;
		private System.Windows.Forms.TabPage tb_Witnesses;
		private System.Windows.Forms.TabPage tb_Suspects;
		private System.Windows.Forms.TextBox t_Victims;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox t_Witnesses;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox t_Suspects;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.ComboBox cb_Offense;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.ComboBox cb_Location;
		private System.Windows.Forms.ColumnHeader ch_Filename;
		private System.Windows.Forms.ColumnHeader ch_FileDate;
		private System.Windows.Forms.Button b_NotePad;
		private System.Windows.Forms.Button b_SelVehicle;
		private System.Windows.Forms.Label l_Vehicle;
		private System.ComponentModel.Container components;

		#region Constructors

		/// <summary>
		/// inOwnerKey seeds only the contract, employee or vehicle key that matches inOwner; any
		/// other owner kind seeds nothing. A null incident key means a new report, otherwise the
		/// existing row is loaded.
		/// </summary>
		public EditIncidentReport(ConnMgr inConnMgr, PrimaryKey inIncidentKey, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mIncidentKey = inIncidentKey;

			if(inOwner == PrimaryKey.EOwner.eContract)
				mContractKey = inOwnerKey;
			else if(inOwner == PrimaryKey.EOwner.eEmployee)
				mEmployeeKey = inOwnerKey;
			else if(inOwner == PrimaryKey.EOwner.eVehicle)
				mVehicleKey = inOwnerKey;

			if(mIncidentKey == null)
				PrepareForNew();
			else
				LoadData();
		}

		#endregion

		#region Properties

		/// <summary>
		/// After a save this returns the key SaveGeneral stored, so a report created here exposes
		/// its new key.
		/// </summary>
		public PrimaryKey Key
		{
			get { return mIncidentKey; }
		}

		public PrimaryKey Employee
		{
			get { return mEmployeeKey; }
		}

		public PrimaryKey Contract
		{
			get { return mContractKey; }
		}

		public PrimaryKey Vehicle
		{
			get { return mVehicleKey; }
		}

		public PrimaryKey SiteKey
		{
			get { return mSiteKey; }
		}

		public PrimaryKey Address
		{
			get { return mAddressKey; }
		}

		public PrimaryKey Contact
		{
			get { return mContactKey; }
		}

		public string Summary
		{
			get { return t_Summary.Text; }
		}

		public bool Closed
		{
			get { return mClosed; }
		}

		public DateTime IncidentDate
		{
			get { return dt_Incident.Value; }
		}

		#endregion

		/// <summary>
		/// Shows the name of an employee or contract given by the constructor, so a new report
		/// opened from that record starts with it filled in.
		/// </summary>
		protected void PrepareForNew()
		{
			if(mEmployeeKey != null)
			{
				string sql = "SELECT LastName,FirstName FROM employees WHERE " + PrimaryKey.WhereClause;
				Query q = new Query(mConnMgr,sql,"employees");
				mEmployeeKey.AddWhereParms(q);
				DataTable table = q.Run();
				q.Close();
				// Name is shown as "Last, First"; with no matching row the label keeps its
				// designer text.
				if(table.Rows.Count > 0)
					l_Employee.Text = (table.Rows[0]["LastName"] as string) + ", " + (table.Rows[0]["FirstName"] as string);
			}

			if(mContractKey != null)
			{
				string sql = "SELECT Name FROM contracts WHERE " + PrimaryKey.WhereClause;
				Query q = new Query(mConnMgr,sql,"contracts");
				mContractKey.AddWhereParms(q);
				DataTable table = q.Run();
				q.Close();
				if(table.Rows.Count > 0)
					l_Site.Text = (table.Rows[0]["Name"] as string);
			}

			LoadOffenses();
			LoadLocations();
			SetupUI();
		}

		/// <summary>
		/// Reads the incident row and copies its columns into the controls, then looks up display
		/// names for each linked key. Rows[0] is read directly, so the key must match an existing
		/// incident.
		/// </summary>
		protected void LoadData()
		{
			string sql = "SELECT * FROM incidents WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr,sql,"incidents");
			mIncidentKey.AddWhereParms(q);
			DataTable table = q.Run();
			q.Close();
			DataRow info = table.Rows[0];

			mOrigNarrative = info["Narrative"] as string;
			t_Summary.Text = info["Summary"] as string;
			t_Narrative.Text = mOrigNarrative;
			t_CaseNum.Text = info["CaseNumber"] as string;
			t_Police.Text = info["PoliceOfficers"] as string;
			t_Witnesses.Text = info["Witnesses"] as string;
			t_Suspects.Text = info["Suspects"] as string;
			t_Victims.Text = info["Victims"] as string;

			if(!info.IsNull("IncidentDate"))
				dt_Incident.Value = (DateTime)info["IncidentDate"];

			if(!info.IsNull("ReportDate"))
				dt_Report.Value = (DateTime)info["ReportDate"];

			// Missing or null flags read as false through ExtractBool's default.
			mClosed = Query.ExtractBool(info,"Closed",false);
			cb_NotiByClient.Checked = Query.ExtractBool(info,"NotifiedByClient",false);
			cb_ClientNoti.Checked = Query.ExtractBool(info,"NotifiedClient",false);
			cb_PoliceNoti.Checked = Query.ExtractBool(info,"NotifiedPolice",false);
			t_ClientContact.Text = info["ClientContact"] as string;

			if(!info.IsNull("FK_Contracts"))
				mContractKey = new PrimaryKey(info,"FK_Contracts");

			if(!info.IsNull("FK_EqVehicles"))
				mVehicleKey = new PrimaryKey(info,"FK_EqVehicles");

			// One query object serves both the employee and supervisor lookups; Reset clears it
			// between the two key lookups.
			sql = "SELECT LastName,FirstName FROM employees WHERE " + PrimaryKey.WhereClause;
			q = new Query(mConnMgr,sql,"employees");

			if(!info.IsNull("FK_Employees"))
			{
				mEmployeeKey = new PrimaryKey(info,"FK_Employees");
				mEmployeeKey.AddWhereParms(q);
				table = q.Run();
				if(table.Rows.Count > 0)
					l_Employee.Text = table.Rows[0]["LastName"] + ", " + table.Rows[0]["FirstName"];
			}

			if(!info.IsNull("Supervisor"))
			{
				mSupervisorKey = new PrimaryKey(info,"Supervisor");
				q.Reset(sql);
				mSupervisorKey.AddWhereParms(q);
				table = q.Run();
				if(table.Rows.Count > 0)
					l_Supervisor.Text = table.Rows[0]["LastName"] + ", " + table.Rows[0]["FirstName"];
			}

			q.Close();

			// The site label is built from up to three lines: contract name, site name and address
			// description, each only when its key and row exist.
			if(!info.IsNull("FK_Contracts"))
			{
				string siteinfo = "";

				mContractKey = new PrimaryKey(info,"FK_Contracts");
				sql = "SELECT Name FROM contracts WHERE " + PrimaryKey.WhereClause;
				q = new Query(mConnMgr,sql,"contracts");
				mContractKey.AddWhereParms(q);
				table = q.Run();
				q.Close();
				if(table.Rows.Count > 0)
					siteinfo = table.Rows[0]["Name"] + "\n";

				if(!info.IsNull("FK_Sites"))
				{
					mSiteKey = new PrimaryKey(info,"FK_Sites");
					sql = "SELECT Name FROM sites WHERE " + PrimaryKey.WhereClause;
					q = new Query(mConnMgr,sql,"sites");
					mSiteKey.AddWhereParms(q);
					table = q.Run();
					q.Close();
					if(table.Rows.Count > 0)
						siteinfo = siteinfo + table.Rows[0]["Name"] + "\n";
				}

				if(!info.IsNull("FK_Addresses"))
				{
					mAddressKey = new PrimaryKey(info,"FK_Addresses");
					sql = "SELECT Descr FROM addresses WHERE " + PrimaryKey.WhereClause;
					q = new Query(mConnMgr,sql,"addresses");
					mAddressKey.AddWhereParms(q);
					table = q.Run();
					q.Close();
					if(table.Rows.Count > 0)
						siteinfo = siteinfo + table.Rows[0]["Descr"];
				}

				l_Site.Text = siteinfo;
			}

			if(mVehicleKey != null)
			{
				// Joins the vehicle to its serial number and equipment record so the label can
				// read as "Descr (UnitID)", the same format b_SelVehicle_Click uses.
				sql = "SELECT UnitID, equipment.Descr FROM eq_vehicles INNER JOIN serialnumbers ON eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index INNER JOIN equipment ON equipment.PK_Index=serialnumbers.FK_Equipment WHERE eq_vehicles." + PrimaryKey.WhereClause;
				q = new Query(mConnMgr,sql,"eq_vehicles");
				mVehicleKey.AddWhereParms(q);
				table = q.Run();
				q.Close();
				if(table.Rows.Count > 0)
				{
					l_Vehicle.Text = String.Format("{0} ({1})",table.Rows[0]["Descr"],table.Rows[0]["UnitID"]);
				}
			}

			// Lists the stored files by key, description, name and date without their Data column;
			// the bytes are fetched only when a file is exported or opened.
			sql = "SELECT " + PrimaryKey.KeyFields + ",Descr,Filename,FileDate FROM incidentfiles WHERE FK_Incidents=@FK_Incidents";
			q = new Query(mConnMgr,sql,"incidentfiles");
			q.AddInputParameter("@FK_Incidents",mIncidentKey);
			table = q.Run();
			q.Close();

			foreach(DataRow row in table.Rows)
			{
				// Items built from a row carry a key and no FileInfo; this is how b_SaveFile_Click
				// and DoOpen tell stored files from unsaved ones.
				FileListItem lvi = new FileListItem(row,row["Descr"] as string);
				lv_Files.Items.Add(lvi);
			}

			// The lists are loaded after mSiteKey is set, so site-specific offenses and locations
			// are included before the stored choice is matched.
			LoadOffenses();

			if(!info.IsNull("FK_IROffense"))
			{
				foreach(PKListItem pki in cb_Offense.Items)
				{
					// Selects the list item whose key matches the stored foreign key; with no
					// match the combo stays unselected and saves as null.
					if(pki.Key == (long)info["FK_IROffense"])
					{
						cb_Offense.SelectedItem = pki;
						break;
					}
				}
			}

			LoadLocations();

			if(!info.IsNull("FK_IRLoc"))
			{
				foreach(PKListItem pki in cb_Location.Items)
				{
					if(pki.Key == (long)info["FK_IRLoc"])
					{
						cb_Location.SelectedItem = pki;
						break;
					}
				}
			}

			SetupUI();
		}

		/// <summary>
		/// Edit rights are checked only for an existing report; a new one is never denied. For
		/// example, a closed report with rights leaves only the comment button enabled among these
		/// controls.
		/// </summary>
		protected void SetupUI()
		{
			bool denied = false;
			if(mIncidentKey != null)
				denied = AccessControl.Deny(mIncidentKey,PrimaryKey.EOwner.eIncidentReport,AccessControl.EACLPerms.eEdit);

			dt_Incident.Enabled = !mClosed && !denied;
			dt_Report.Enabled = !mClosed && !denied;
			t_Summary.Enabled = !mClosed && !denied;
			t_Narrative.Enabled = !mClosed && !denied;
			b_Comment.Enabled = mClosed && !denied;
			cb_Location.Enabled = !mClosed && !denied;
			cb_Offense.Enabled = !mClosed && !denied;
			cb_NotiByClient.Enabled = !mClosed && !denied;
			cb_ClientNoti.Enabled = !mClosed && !denied;
			cb_PoliceNoti.Enabled = !mClosed && !denied;
			// Contact fields need the report open and either client-notification box checked.
			t_ClientContact.Enabled = !mClosed && (cb_NotiByClient.Checked || cb_ClientNoti.Checked) && !denied;
			b_SelContact.Enabled = !mClosed && (cb_NotiByClient.Checked || cb_ClientNoti.Checked) && !denied;
			b_SelEmp.Enabled = !mClosed && !denied;
			b_SelSupervisor.Enabled = !mClosed && !denied;
			b_SelVehicle.Enabled = !mClosed && !denied;
			b_SelSite.Enabled = !mClosed && !denied;
			// Case number and officers are editable only while police notification is checked.
			t_CaseNum.Enabled = !mClosed && cb_PoliceNoti.Checked && !denied;
			t_Police.Enabled = !mClosed && cb_PoliceNoti.Checked && !denied;
			t_Witnesses.Enabled = !mClosed && !denied;
			t_Suspects.Enabled = !mClosed && !denied;
			t_Victims.Enabled = !mClosed && !denied;
		}

		/// <summary>
		/// Rebuilds the offense list and keeps the current choice. The query takes non-deprecated
		/// general offenses, plus non-deprecated ones for the chosen site if any. It also adds the
		/// currently selected row by key even when it is deprecated, so changing the site does not
		/// drop an existing choice.
		/// </summary>
		private void LoadOffenses()
		{
			PrimaryKey key = cb_Offense.SelectedItem != null ? ((PKListItem)cb_Offense.SelectedItem).Key : null;
			cb_Offense.Items.Clear();
			string sql = "SELECT PK_Index, Descr FROM ir_offenses WHERE (Deprecated=@Deprecated AND FK_Sites IS NULL)";
			if(mSiteKey != null)
				sql += " OR (Deprecated=@Deprecated AND FK_Sites=@FK_Sites)";
			if(key != null)
				sql += " OR PK_Index=@Sel";
			sql += " ORDER BY Descr";
			Query q = new Query(mConnMgr,sql,"ir_offenses");
			q.AddInputParameter("@Deprecated",false);
			if(mSiteKey != null)
				q.AddInputParameter("@FK_Sites",mSiteKey);
			if(key != null)
				q.AddInputParameter("@Sel",key);
			DataTable table = q.Run();
			q.Close();
			foreach(DataRow row in table.Rows)
			{
				PKListItem item = new PKListItem(row,row["Descr"] as string);
				// Marks the item that matches the choice held before the list was cleared.
				if(key != null && key.Index == (long)row["PK_Index"])
					item.Selected = true;
				cb_Offense.Items.Add(item);
			}
		}

		/// <summary>
		/// Works like LoadOffenses but labels general locations. ORDER BY "FK_Sites IS NULL" sorts
		/// false before true, so site-specific locations come first, then general ones shown as
		/// "General - " plus the description. For example, a site location "Lobby" precedes
		/// "General - Parking".
		/// </summary>
		private void LoadLocations()
		{
			PrimaryKey key = cb_Location.SelectedItem != null ? ((PKListItem)cb_Location.SelectedItem).Key : null;
			cb_Location.Items.Clear();
			string sql = "SELECT PK_Index, Descr, FK_Sites FROM ir_locations WHERE (Deprecated=@Deprecated AND FK_Sites IS NULL)";
			if(mSiteKey != null)
				sql += " OR (Deprecated=@Deprecated AND FK_Sites=@FK_Sites)";
			if(key != null)
				sql += " OR PK_Index=@Sel";
			sql += " ORDER BY FK_Sites IS NULL, Descr";
			Query q = new Query(mConnMgr,sql,"ir_locations");
			q.AddInputParameter("@Deprecated",false);
			if(mSiteKey != null)
				q.AddInputParameter("@FK_Sites",mSiteKey);
			if(key != null)
				q.AddInputParameter("@Sel",key);
			DataTable table = q.Run();
			q.Close();
			foreach(DataRow row in table.Rows)
			{
				string text = row["Descr"] as string;
				if(row.IsNull("FK_Sites"))
					text = "General - " + text;
				PKListItem item = new PKListItem(row,text);
				if(key != null && key.Index == (long)row["PK_Index"])
					item.Selected = true;
				cb_Location.Items.Add(item);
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

		/// <summary>
		/// Shares the contact enabling rule with cb_NotiByClient_CheckedChanged: enabled while
		/// either box is checked and the report is open.
		/// </summary>
		private void cb_ClientNoti_CheckedChanged(object sender, System.EventArgs e)
		{
			t_ClientContact.Enabled = (cb_ClientNoti.Checked || cb_NotiByClient.Checked) && !mClosed;
			b_SelContact.Enabled = (cb_ClientNoti.Checked || cb_NotiByClient.Checked) && !mClosed;
		}

		private void cb_PoliceNoti_CheckedChanged(object sender, System.EventArgs e)
		{
			t_CaseNum.Enabled = cb_PoliceNoti.Checked;
			t_Police.Enabled = cb_PoliceNoti.Checked;
		}

		/// <summary>
		/// Contacts are listed by contract, so a contract must be picked through the site button
		/// first.
		/// </summary>
		private void b_SelContact_Click(object sender, System.EventArgs e)
		{
			if(mContractKey == null)
			{
				MessageBox.Show(this,"Please select the site before selecting the contact.");
				return;
			}
			string sql = "SELECT " + PrimaryKey.KeyFields + ",FName,LName,Title FROM contacts WHERE FK_Contracts=@FK_Contracts";
			Query q = new Query(mConnMgr,sql,"contracts");
			mContractKey.AddWhereParms(q,"@FK_Contracts");
			DataTable table = q.Run();
			q.Close();

			string[] columns = new string[3];
			columns[0] = "LName";
			columns[1] = "FName";
			columns[2] = "Title";

			// Rows are shown with the format "{0}, {1}  {2}" over LName, FName and Title, for
			// example "Smith, Ann  Manager".
			PickSimple p = new PickSimple(mConnMgr,"Select Contact","Select the client's representative who was first contacted regarding this incident","contacts",columns,"{0}, {1}  {2}","Contact",false,table);
			if(p.ShowDialog(this)==DialogResult.Cancel)
				return;

			mContactKey = p.Selection;
			t_ClientContact.Text = p.SelectionName;
		}

		private void b_SelEmp_Click(object sender, System.EventArgs e)
		{
			// The picker gets the current employee key so it can start at the present choice;
			// Cancel leaves key and label unchanged.
			PickEmployee p = new PickEmployee(mConnMgr,true,mEmployeeKey);
			if(p.ShowDialog(this) == DialogResult.Cancel)
				return;

			mEmployeeKey = p.Selection;
			l_Employee.Text = p.SelectionName;
		}

		/// <summary>
		/// The picker starts from the current contract, site and address keys; its results replace
		/// all three, including nulls.
		/// </summary>
		private void b_SelSite_Click(object sender, System.EventArgs e)
		{
			PickContractSite p = new PickContractSite(mConnMgr,null,mContractKey,mSiteKey,mAddressKey,HQ.Contract.EContractType.eSecurity,PrimaryKey.EOwner.eUnknown,false);
			if(p.ShowDialog(this) == DialogResult.Cancel)
				return;

			mContractKey = p.ContractKey;
			mSiteKey = p.SiteKey;
			mAddressKey = p.AddressKey;

			string text = "";
			if(mContractKey != null)
				text = text + p.ContractName + "\n";
			if(mSiteKey != null)
				text = text + p.SiteName + "\n";
			if(mAddressKey != null)
				text = text + p.AddressName + "\n";
			// Each present part adds a line, mirroring the label LoadData builds.
			l_Site.Text = text;
			// The site filter changed, so both lists are rebuilt; each keeps its current choice
			// through the @Sel clause.
			LoadOffenses();
			LoadLocations();
		}

		private void b_SelSupervisor_Click(object sender, System.EventArgs e)
		{
			PickEmployee p = new PickEmployee(mConnMgr,true,mSupervisorKey);
			if(p.ShowDialog(this) == DialogResult.Cancel)
				return;

			mSupervisorKey = p.Selection;
			l_Supervisor.Text = p.SelectionName;
		}

		/// <summary>
		/// One SET list serves both the insert and the update; only the update adds the key WHERE
		/// clause and its parameters. Null key fields pass through as null parameters.
		/// </summary>
		protected void SaveGeneral()
		{
			string cmd = mIncidentKey == null ? "INSERT" : "UPDATE";
			cmd += " incidents SET FK_Employees=@FK_Employees,FK_Contracts=@FK_Contracts,FK_Sites=@FK_Sites,FK_Addresses=@FK_Addresses,FK_Contacts=@FK_Contacts,Summary=@Summary,Narrative=@Narrative,ReportDate=@ReportDate,IncidentDate=@IncidentDate,Supervisor=@Supervisor,CaseNumber=@CaseNumber,PoliceOfficers=@PoliceOfficers,Witnesses=@Witnesses,NotifiedPolice=@NotifiedPolice,NotifiedClient=@NotifiedClient,NotifiedByClient=@NotifiedByClient,ClientContact=@ClientContact,Closed=@Closed,FK_IROffense=@FK_IROffense, FK_IRLoc=@FK_IRLoc, Suspects=@Suspects, Victims=@Victims, FK_EqVehicles=@FK_EqVehicles";
			if(mIncidentKey != null)
				cmd += " WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr,cmd);
			if(mIncidentKey != null)
				mIncidentKey.AddWhereParms(nq);
			nq.AddInputParameter("@FK_Employees",mEmployeeKey);
			nq.AddInputParameter("@FK_Contracts",mContractKey);
			nq.AddInputParameter("@FK_Sites",mSiteKey);
			nq.AddInputParameter("@FK_Addresses",mAddressKey);
			nq.AddInputParameter("@FK_Contacts",mContactKey);
			nq.AddInputParameter("@Summary",t_Summary.Text);
			nq.AddInputParameter("@Narrative",t_Narrative.Text);
			nq.AddInputParameter("@ReportDate",dt_Report.Value);
			nq.AddInputParameter("@IncidentDate",dt_Incident.Value);
			nq.AddInputParameter("@Supervisor",mSupervisorKey);
			nq.AddInputParameter("@CaseNumber",t_CaseNum.Text);
			nq.AddInputParameter("@PoliceOfficers",t_Police.Text);
			nq.AddInputParameter("@Witnesses",t_Witnesses.Text);
			nq.AddInputParameter("@NotifiedPolice",cb_PoliceNoti.Checked);
			nq.AddInputParameter("@NotifiedClient",cb_ClientNoti.Checked);
			nq.AddInputParameter("@NotifiedByClient",cb_NotiByClient.Checked);
			nq.AddInputParameter("@ClientContact",t_ClientContact.Text);
			nq.AddInputParameter("@Closed",mClosed);
			nq.AddInputParameter("@Suspects",t_Suspects.Text);
			nq.AddInputParameter("@Victims",t_Victims.Text);
			nq.AddInputParameter("@FK_EqVehicles",mVehicleKey);

			// An unselected combo has SelectedIndex -1 and stores a null foreign key.
			if(cb_Offense.SelectedIndex < 0)
				nq.AddInputParameter("@FK_IROffense",(PrimaryKey)null);
			else
				nq.AddInputParameter("@FK_IROffense",((PKListItem)cb_Offense.SelectedItem).Key);

			if(cb_Location.SelectedIndex < 0)
				nq.AddInputParameter("@FK_IRLoc",(PrimaryKey)null);
			else
				nq.AddInputParameter("@FK_IRLoc",((PKListItem)cb_Location.SelectedItem).Key);

			// Captured before Run, because Run replaces mIncidentKey and newness could no longer
			// be told afterwards.
			bool isnew = mIncidentKey == null;
			mIncidentKey = nq.Run(mIncidentKey);
			nq.Close();

			// The employee event and history entry are written only on the first save of a report
			// linked to an employee.
			if(isnew && mEmployeeKey != null)
			{
				HQ.Employee.RecordEvent(mEmployeeKey,mConnMgr,HQ.Employee.EEvents.eIncidentReport,t_Summary.Text,mIncidentKey,PrimaryKey.EOwner.eIncidentReport);
				HQ.Employee.AddHistoryEntry(mEmployeeKey,mConnMgr,HQ.Employee.EEvents.eIncidentReport,"Created Incident Report",t_Summary.Text);
			}
		}

		/// <summary>
		/// Stores each pending file as a row under the incident. It returns false only when the
		/// user cancels after a read error, and files before that point are already stored. The
		/// incident key must exist, which DoSave ensures by calling SaveGeneral first.
		/// </summary>
		protected bool SaveFiles()
		{
			if(mIncidentKey == null)
				return true;

			if(mNewFiles == null)
				return true;

			string sql = "INSERT incidentfiles SET FK_Incidents=@FK_Incidents,Data=@Data,Filename=@Filename,Descr=@Descr,FileDate=@FileDate";
			NonQuery q = new NonQuery(mConnMgr);

			foreach(FileListItem lvi in mNewFiles)
			{
				byte[] data;
				bool skip = false;

				// Retries the read until it succeeds or the user chooses otherwise: Yes tries
				// again, No skips this file, Cancel stops the whole save.
				while(true)
				{
					data = null;
					try
					{
						BinaryReader br = new BinaryReader(lvi.FileInfo.Open(FileMode.Open,FileAccess.Read));
						// The length is cast to int; Add refuses files over 16777216 bytes (16
						// MiB), so pending files fit.
						data = br.ReadBytes((int)lvi.FileInfo.Length);
						br.Close();
						break;
					}
					catch(Exception ex)
					{
						DialogResult dr = MessageBox.Show(this,"An error occurred while saving the file " + lvi.FileInfo.Name + ".  The file may be open in another application and should be closed before trying to save the file again.  Do you want to try saving the file again?\n\r\n\rError: " + ex.Message,"Error Saving File",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Error);
						if(dr == DialogResult.Cancel)
							return false;
						else if(dr == DialogResult.No)
						{
							skip = true;
							break;
						}
					}
				}

				if(skip)
					continue;

				// The same NonQuery is reused for each file; Reset restores the insert text and
				// clears earlier parameters.
				q.Reset(sql);
				q.AddInputParameter("@FK_Incidents",mIncidentKey);
				q.AddInputParameter("@Data",data);
				q.AddInputParameter("@Filename",lvi.FileInfo.Name);
				q.AddInputParameter("@Descr",lvi.Text);
				q.AddInputParameter("@FileDate",lvi.FileInfo.LastWriteTimeUtc);
				q.Run();

				if(mEmployeeKey != null)
					HQ.Employee.RecordEvent(mEmployeeKey,mConnMgr,HQ.Employee.EEvents.eIRFileAdded,String.Format("{0}\r\n{1}",t_Summary.Text,lvi.Text),mIncidentKey,PrimaryKey.EOwner.eIncidentReport);
			}

			q.Close();
			return true;
		}

		/// <summary>
		/// Order matters: SaveGeneral yields the incident key that SaveFiles needs. A false result
		/// keeps the dialog open.
		/// </summary>
		protected bool DoSave()
		{
			SaveGeneral();
			return SaveFiles();
		}

		#region Designer Stuff

		/// <summary>
		/// Designer layout for the tabs and buttons. It also wires the event handlers, sets Cancel
		/// as the cancel button and turns on multiselect in the open-file dialog that b_Add_Click
		/// loops over.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditIncidentReport));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tp_General = new System.Windows.Forms.TabPage();
			this.b_SelVehicle = new System.Windows.Forms.Button();
			this.l_Vehicle = new System.Windows.Forms.Label();
			this.cb_Offense = new System.Windows.Forms.ComboBox();
			this.label16 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.cb_Location = new System.Windows.Forms.ComboBox();
			this.t_Summary = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.b_SelContact = new System.Windows.Forms.Button();
			this.t_ClientContact = new System.Windows.Forms.TextBox();
			this.b_SelSite = new System.Windows.Forms.Button();
			this.l_Site = new System.Windows.Forms.Label();
			this.cb_ClientNoti = new System.Windows.Forms.CheckBox();
			this.cb_NotiByClient = new System.Windows.Forms.CheckBox();
			this.b_SelSupervisor = new System.Windows.Forms.Button();
			this.l_Supervisor = new System.Windows.Forms.Label();
			this.b_SelEmp = new System.Windows.Forms.Button();
			this.l_Employee = new System.Windows.Forms.Label();
			this.dt_Incident = new System.Windows.Forms.DateTimePicker();
			this.dt_Report = new System.Windows.Forms.DateTimePicker();
			this.label14 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.tp_Narrative = new System.Windows.Forms.TabPage();
			this.b_Comment = new System.Windows.Forms.Button();
			this.t_Narrative = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.tb_Victims = new System.Windows.Forms.TabPage();
			this.t_Victims = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.tb_Witnesses = new System.Windows.Forms.TabPage();
			this.t_Witnesses = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.tb_Suspects = new System.Windows.Forms.TabPage();
			this.t_Suspects = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.tp_Police = new System.Windows.Forms.TabPage();
			this.t_CaseNum = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.cb_PoliceNoti = new System.Windows.Forms.CheckBox();
			this.t_Police = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.tp_Files = new System.Windows.Forms.TabPage();
			this.b_SaveFile = new System.Windows.Forms.Button();
			this.b_Add = new System.Windows.Forms.Button();
			this.lv_Files = new System.Windows.Forms.ListView();
			this.ch_Descr = new System.Windows.Forms.ColumnHeader();
			this.ch_Filename = new System.Windows.Forms.ColumnHeader();
			this.ch_FileDate = new System.Windows.Forms.ColumnHeader();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.selectFile = new System.Windows.Forms.OpenFileDialog();
			this.saveFile = new System.Windows.Forms.SaveFileDialog();
			this.b_NotePad = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tp_General.SuspendLayout();
			this.tp_Narrative.SuspendLayout();
			this.tb_Victims.SuspendLayout();
			this.tb_Witnesses.SuspendLayout();
			this.tb_Suspects.SuspendLayout();
			this.tp_Police.SuspendLayout();
			this.tp_Files.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tp_General);
			this.tabControl1.Controls.Add(this.tp_Narrative);
			this.tabControl1.Controls.Add(this.tb_Victims);
			this.tabControl1.Controls.Add(this.tb_Witnesses);
			this.tabControl1.Controls.Add(this.tb_Suspects);
			this.tabControl1.Controls.Add(this.tp_Police);
			this.tabControl1.Controls.Add(this.tp_Files);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tp_General
			// 
			this.tp_General.Controls.Add(this.b_SelVehicle);
			this.tp_General.Controls.Add(this.l_Vehicle);
			this.tp_General.Controls.Add(this.cb_Offense);
			this.tp_General.Controls.Add(this.label16);
			this.tp_General.Controls.Add(this.label15);
			this.tp_General.Controls.Add(this.cb_Location);
			this.tp_General.Controls.Add(this.t_Summary);
			this.tp_General.Controls.Add(this.label2);
			this.tp_General.Controls.Add(this.label1);
			this.tp_General.Controls.Add(this.b_SelContact);
			this.tp_General.Controls.Add(this.t_ClientContact);
			this.tp_General.Controls.Add(this.b_SelSite);
			this.tp_General.Controls.Add(this.l_Site);
			this.tp_General.Controls.Add(this.cb_ClientNoti);
			this.tp_General.Controls.Add(this.cb_NotiByClient);
			this.tp_General.Controls.Add(this.b_SelSupervisor);
			this.tp_General.Controls.Add(this.l_Supervisor);
			this.tp_General.Controls.Add(this.b_SelEmp);
			this.tp_General.Controls.Add(this.l_Employee);
			this.tp_General.Controls.Add(this.dt_Incident);
			this.tp_General.Controls.Add(this.dt_Report);
			this.tp_General.Controls.Add(this.label14);
			this.tp_General.Controls.Add(this.label11);
			resources.ApplyResources(this.tp_General, "tp_General");
			this.tp_General.Name = "tp_General";
			this.tp_General.UseVisualStyleBackColor = true;
			// 
			// b_SelVehicle
			// 
			resources.ApplyResources(this.b_SelVehicle, "b_SelVehicle");
			this.b_SelVehicle.Name = "b_SelVehicle";
			this.b_SelVehicle.Click += new System.EventHandler(this.b_SelVehicle_Click);
			// 
			// l_Vehicle
			// 
			resources.ApplyResources(this.l_Vehicle, "l_Vehicle");
			this.l_Vehicle.Name = "l_Vehicle";
			// 
			// cb_Offense
			// 
			this.cb_Offense.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Offense.FormattingEnabled = true;
			resources.ApplyResources(this.cb_Offense, "cb_Offense");
			this.cb_Offense.Name = "cb_Offense";
			// 
			// label16
			// 
			resources.ApplyResources(this.label16, "label16");
			this.label16.Name = "label16";
			// 
			// label15
			// 
			resources.ApplyResources(this.label15, "label15");
			this.label15.Name = "label15";
			// 
			// cb_Location
			// 
			this.cb_Location.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Location.FormattingEnabled = true;
			resources.ApplyResources(this.cb_Location, "cb_Location");
			this.cb_Location.Name = "cb_Location";
			// 
			// t_Summary
			// 
			resources.ApplyResources(this.t_Summary, "t_Summary");
			this.t_Summary.Name = "t_Summary";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// b_SelContact
			// 
			resources.ApplyResources(this.b_SelContact, "b_SelContact");
			this.b_SelContact.Name = "b_SelContact";
			this.b_SelContact.Click += new System.EventHandler(this.b_SelContact_Click);
			// 
			// t_ClientContact
			// 
			resources.ApplyResources(this.t_ClientContact, "t_ClientContact");
			this.t_ClientContact.Name = "t_ClientContact";
			// 
			// b_SelSite
			// 
			resources.ApplyResources(this.b_SelSite, "b_SelSite");
			this.b_SelSite.Name = "b_SelSite";
			this.b_SelSite.Click += new System.EventHandler(this.b_SelSite_Click);
			// 
			// l_Site
			// 
			resources.ApplyResources(this.l_Site, "l_Site");
			this.l_Site.Name = "l_Site";
			// 
			// cb_ClientNoti
			// 
			resources.ApplyResources(this.cb_ClientNoti, "cb_ClientNoti");
			this.cb_ClientNoti.Name = "cb_ClientNoti";
			this.cb_ClientNoti.CheckedChanged += new System.EventHandler(this.cb_ClientNoti_CheckedChanged);
			// 
			// cb_NotiByClient
			// 
			resources.ApplyResources(this.cb_NotiByClient, "cb_NotiByClient");
			this.cb_NotiByClient.Name = "cb_NotiByClient";
			this.cb_NotiByClient.CheckedChanged += new System.EventHandler(this.cb_NotiByClient_CheckedChanged);
			// 
			// b_SelSupervisor
			// 
			resources.ApplyResources(this.b_SelSupervisor, "b_SelSupervisor");
			this.b_SelSupervisor.Name = "b_SelSupervisor";
			this.b_SelSupervisor.Click += new System.EventHandler(this.b_SelSupervisor_Click);
			// 
			// l_Supervisor
			// 
			resources.ApplyResources(this.l_Supervisor, "l_Supervisor");
			this.l_Supervisor.Name = "l_Supervisor";
			// 
			// b_SelEmp
			// 
			resources.ApplyResources(this.b_SelEmp, "b_SelEmp");
			this.b_SelEmp.Name = "b_SelEmp";
			this.b_SelEmp.Click += new System.EventHandler(this.b_SelEmp_Click);
			// 
			// l_Employee
			// 
			resources.ApplyResources(this.l_Employee, "l_Employee");
			this.l_Employee.Name = "l_Employee";
			// 
			// dt_Incident
			// 
			resources.ApplyResources(this.dt_Incident, "dt_Incident");
			this.dt_Incident.Name = "dt_Incident";
			// 
			// dt_Report
			// 
			resources.ApplyResources(this.dt_Report, "dt_Report");
			this.dt_Report.Name = "dt_Report";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// tp_Narrative
			// 
			this.tp_Narrative.Controls.Add(this.b_Comment);
			this.tp_Narrative.Controls.Add(this.t_Narrative);
			this.tp_Narrative.Controls.Add(this.label3);
			this.tp_Narrative.Controls.Add(this.label4);
			resources.ApplyResources(this.tp_Narrative, "tp_Narrative");
			this.tp_Narrative.Name = "tp_Narrative";
			this.tp_Narrative.UseVisualStyleBackColor = true;
			// 
			// b_Comment
			// 
			resources.ApplyResources(this.b_Comment, "b_Comment");
			this.b_Comment.Name = "b_Comment";
			this.b_Comment.Click += new System.EventHandler(this.b_Comment_Click);
			// 
			// t_Narrative
			// 
			this.t_Narrative.AcceptsReturn = true;
			this.t_Narrative.AcceptsTab = true;
			resources.ApplyResources(this.t_Narrative, "t_Narrative");
			this.t_Narrative.Name = "t_Narrative";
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
			// tb_Victims
			// 
			this.tb_Victims.Controls.Add(this.t_Victims);
			this.tb_Victims.Controls.Add(this.label6);
			this.tb_Victims.Controls.Add(this.label9);
			resources.ApplyResources(this.tb_Victims, "tb_Victims");
			this.tb_Victims.Name = "tb_Victims";
			this.tb_Victims.UseVisualStyleBackColor = true;
			// 
			// t_Victims
			// 
			this.t_Victims.AcceptsReturn = true;
			resources.ApplyResources(this.t_Victims, "t_Victims");
			this.t_Victims.Name = "t_Victims";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// tb_Witnesses
			// 
			this.tb_Witnesses.Controls.Add(this.t_Witnesses);
			this.tb_Witnesses.Controls.Add(this.label7);
			this.tb_Witnesses.Controls.Add(this.label8);
			resources.ApplyResources(this.tb_Witnesses, "tb_Witnesses");
			this.tb_Witnesses.Name = "tb_Witnesses";
			this.tb_Witnesses.UseVisualStyleBackColor = true;
			// 
			// t_Witnesses
			// 
			this.t_Witnesses.AcceptsReturn = true;
			resources.ApplyResources(this.t_Witnesses, "t_Witnesses");
			this.t_Witnesses.Name = "t_Witnesses";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// tb_Suspects
			// 
			this.tb_Suspects.Controls.Add(this.t_Suspects);
			this.tb_Suspects.Controls.Add(this.label10);
			this.tb_Suspects.Controls.Add(this.label12);
			resources.ApplyResources(this.tb_Suspects, "tb_Suspects");
			this.tb_Suspects.Name = "tb_Suspects";
			this.tb_Suspects.UseVisualStyleBackColor = true;
			// 
			// t_Suspects
			// 
			this.t_Suspects.AcceptsReturn = true;
			resources.ApplyResources(this.t_Suspects, "t_Suspects");
			this.t_Suspects.Name = "t_Suspects";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// tp_Police
			// 
			this.tp_Police.Controls.Add(this.t_CaseNum);
			this.tp_Police.Controls.Add(this.label13);
			this.tp_Police.Controls.Add(this.cb_PoliceNoti);
			this.tp_Police.Controls.Add(this.t_Police);
			this.tp_Police.Controls.Add(this.label5);
			resources.ApplyResources(this.tp_Police, "tp_Police");
			this.tp_Police.Name = "tp_Police";
			this.tp_Police.UseVisualStyleBackColor = true;
			// 
			// t_CaseNum
			// 
			resources.ApplyResources(this.t_CaseNum, "t_CaseNum");
			this.t_CaseNum.Name = "t_CaseNum";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// cb_PoliceNoti
			// 
			resources.ApplyResources(this.cb_PoliceNoti, "cb_PoliceNoti");
			this.cb_PoliceNoti.Name = "cb_PoliceNoti";
			this.cb_PoliceNoti.CheckedChanged += new System.EventHandler(this.cb_PoliceNoti_CheckedChanged);
			// 
			// t_Police
			// 
			this.t_Police.AcceptsReturn = true;
			resources.ApplyResources(this.t_Police, "t_Police");
			this.t_Police.Name = "t_Police";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// tp_Files
			// 
			this.tp_Files.Controls.Add(this.b_SaveFile);
			this.tp_Files.Controls.Add(this.b_Add);
			this.tp_Files.Controls.Add(this.lv_Files);
			resources.ApplyResources(this.tp_Files, "tp_Files");
			this.tp_Files.Name = "tp_Files";
			this.tp_Files.UseVisualStyleBackColor = true;
			// 
			// b_SaveFile
			// 
			resources.ApplyResources(this.b_SaveFile, "b_SaveFile");
			this.b_SaveFile.Name = "b_SaveFile";
			this.b_SaveFile.Click += new System.EventHandler(this.b_SaveFile_Click);
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// lv_Files
			// 
			this.lv_Files.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Descr,
            this.ch_Filename,
            this.ch_FileDate});
			this.lv_Files.FullRowSelect = true;
			resources.ApplyResources(this.lv_Files, "lv_Files");
			this.lv_Files.Name = "lv_Files";
			this.lv_Files.UseCompatibleStateImageBehavior = false;
			this.lv_Files.View = System.Windows.Forms.View.Details;
			this.lv_Files.DoubleClick += new System.EventHandler(this.lv_Files_DoubleClick);
			// 
			// ch_Descr
			// 
			resources.ApplyResources(this.ch_Descr, "ch_Descr");
			// 
			// ch_Filename
			// 
			resources.ApplyResources(this.ch_Filename, "ch_Filename");
			// 
			// ch_FileDate
			// 
			resources.ApplyResources(this.ch_FileDate, "ch_FileDate");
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
			// selectFile
			// 
			this.selectFile.Multiselect = true;
			// 
			// b_NotePad
			// 
			resources.ApplyResources(this.b_NotePad, "b_NotePad");
			this.b_NotePad.Name = "b_NotePad";
			this.b_NotePad.Click += new System.EventHandler(this.b_NotePad_Click);
			// 
			// EditIncidentReport
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_NotePad);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditIncidentReport";
			this.ShowInTaskbar = false;
			this.tabControl1.ResumeLayout(false);
			this.tp_General.ResumeLayout(false);
			this.tp_General.PerformLayout();
			this.tp_Narrative.ResumeLayout(false);
			this.tp_Narrative.PerformLayout();
			this.tb_Victims.ResumeLayout(false);
			this.tb_Victims.PerformLayout();
			this.tb_Witnesses.ResumeLayout(false);
			this.tb_Witnesses.PerformLayout();
			this.tb_Suspects.ResumeLayout(false);
			this.tb_Suspects.PerformLayout();
			this.tp_Police.ResumeLayout(false);
			this.tp_Police.PerformLayout();
			this.tp_Files.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// An open report prompts Yes (close and save), No (save still open, the default button) or
		/// Cancel (do nothing). A report already closed saves without asking.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if(!mClosed)
			{
				DialogResult result = MessageBox.Show(this,"Do you want to close this incident report?  If it is closed, no further changes may be made. (Comments and Files may be added at anytime)","Close Incident?",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
				if(result == DialogResult.Cancel)
					return;

				mClosed = result == DialogResult.Yes;

				// The history entry is added only when the report is closed and linked to an
				// employee.
				if(mClosed && mEmployeeKey != null)
					HQ.Employee.AddHistoryEntry(mEmployeeKey,mConnMgr,HQ.Employee.EEvents.eIncidentReport,"New incident report",t_Summary.Text);
			}

			// A false result means a file save was cancelled; the dialog stays open with the
			// report fields already written.
			if(!DoSave())
				return;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void b_Comment_Click(object sender, System.EventArgs e)
		{
			GetComment gc = new GetComment(GetComment.EButtonStyle.eOKCancel,"Add a comment","Please enter your comment below:",mNewComment,null);
			if(gc.ShowDialog(this) == DialogResult.Cancel)
				return;

			mNewComment = gc.Comment;
			// Appends a stamped block to the original narrative. For example, narrative "A" plus
			// comment "B" gives "A", a blank line, the date, time and user name, a dashed line,
			// then "B". Commenting again replaces this block rather than adding a second one.
			t_Narrative.Text = mOrigNarrative + "\r\n\r\n" + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString() + " - " + mConnMgr.UserName + "\r\n--------------------\r\n" + mNewComment;
		}

		private void cb_NotiByClient_CheckedChanged(object sender, System.EventArgs e)
		{
			t_ClientContact.Enabled = (cb_ClientNoti.Checked || cb_NotiByClient.Checked) && !mClosed;
			b_SelContact.Enabled = (cb_ClientNoti.Checked || cb_NotiByClient.Checked) && !mClosed;
		}

		/// <summary>
		/// For each picked file it asks for a description. Cancel stops processing the remaining
		/// files but keeps those already added, and an empty description falls back to the file
		/// name.
		/// </summary>
		private void b_Add_Click(object sender, System.EventArgs e)
		{
			if(selectFile.ShowDialog(this) == DialogResult.Cancel)
				return;

			foreach(string file in selectFile.FileNames)
			{
				GetComment gc = new GetComment(GetComment.EButtonStyle.eOKCancel,"File Description","Please provide a short description for file '" + file + "'",null,null);
				if(gc.ShowDialog(this) == DialogResult.Cancel)
					return;

				if(mNewFiles == null)
					mNewFiles = new ArrayList();

				string descr = gc.Comment;
				if(descr.Length == 0)
					descr = new FileInfo(file).Name;

				FileListItem lvi = new FileListItem(descr,new FileInfo(file));
				// The limit is 16777216 bytes, which is 16 MiB; larger files are reported and left
				// out of both the pending list and the view.
				if(lvi.FileInfo.Length > 16777216L)
				{
					MessageBox.Show(this,"This file is too large to be saved as part of the incident report.  You may be able to compress the file or create multiple files.","File Error");
				}
				else
				{
					mNewFiles.Add(lvi);
					lv_Files.Items.Add(lvi);
				}
			}
		}

		/// <summary>
		/// Exports the selected stored file; unsaved items have no key and are ignored.
		/// </summary>
		private void b_SaveFile_Click(object sender, System.EventArgs e)
		{
			if(lv_Files.SelectedItems.Count == 0)
				return;

			FileListItem lvi = (FileListItem)lv_Files.SelectedItems[0];
			if(lvi.Key == null)
				return;

			string sql = "SELECT Data,Filename FROM incidentfiles WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr,sql,"incidentfiles");
			lvi.Key.AddWhereParms(q);
			DataTable table = q.Run();
			q.Close();

			foreach(DataRow row in table.Rows)
			{
				if(!row.IsNull("Data"))
				{
					bool redo;
					byte[] data = (byte[])row["Data"];
					string filename = row["Filename"] as string;
					// For "scan.pdf" the filter becomes ".pdf Files|*.pdf|All Files|*.*" with
					// ".pdf" as the default extension.
					string filter = String.Format("{0} Files|*{0}|All Files|*.*",Path.GetExtension(filename));
					saveFile.DefaultExt = Path.GetExtension(filename);
					saveFile.Filter = filter;
					do
					{
						redo = false;
						saveFile.FileName = filename;
						if(saveFile.ShowDialog(this) == DialogResult.Cancel)
							return;

						try
						{
							// CreateNew throws if the target exists. That path leads to the error
							// prompt, where Retry reopens the save dialog, Ignore gives up on this
							// file and Abort returns.
							FileStream fs = new FileStream(saveFile.FileName,FileMode.CreateNew);
							fs.Write(data,0,data.Length);
							fs.Seek(0,SeekOrigin.Begin);
							fs.Close();
						}
						catch(Exception ex)
						{
							switch(MessageBox.Show(this,"Error saving file.  Do you want to try saving this file again?\r\n\r\n" + ex.Message,"Error",MessageBoxButtons.AbortRetryIgnore,MessageBoxIcon.Error))
							{
								case DialogResult.Abort:
									return;
								case DialogResult.Retry:
									redo = true;
									break;
								case DialogResult.Ignore:
									redo = false;
									break;
							}
						}
					} while(redo);
				}
			}
		}

		/// <summary>
		/// Writes the selected stored file to the temp directory and opens it with its associated
		/// program. Any exception is swallowed, so failures end silently.
		/// </summary>
		protected void DoOpen()
		{
			if(lv_Files.SelectedItems.Count == 0)
				return;

			FileListItem lvi = (FileListItem)lv_Files.SelectedItems[0];
			if(lvi.Key == null)
				return;

			try
			{
				string sql = "SELECT Data,Filename FROM incidentfiles WHERE " + PrimaryKey.WhereClause;
				Query q = new Query(mConnMgr,sql,"incidentfiles");
				lvi.Key.AddWhereParms(q);
				DataTable table = q.Run();
				q.Close();

				if(table.Rows.Count != 1)
					return;

				DataRow row = table.Rows[0];
				if(row.IsNull("Data"))
					return;

				byte[] data = (byte[])row["Data"];
				// GetFileName drops any directory parts from the stored name, so only a bare name
				// is joined to the temp path.
				string filename = System.IO.Path.GetFileName(row["Filename"] as string);
				if(String.IsNullOrEmpty(filename))
					return;

				string tempPath = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath());
				string newFilename = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempPath,filename));
				// Returns without writing when the resolved path does not stay inside the temp
				// directory.
				if(!newFilename.StartsWith(tempPath,StringComparison.OrdinalIgnoreCase))
					return;
				FileInfo fi = new FileInfo(newFilename);
				// A copy left from an earlier open is read-only; clearing its attributes lets
				// FileMode.Create overwrite it.
				if(fi.Exists)
					fi.Attributes = FileAttributes.Normal;

				FileStream fs = new FileStream(newFilename,FileMode.Create);
				fs.Write(data,0,data.Length);
				fs.Seek(0,SeekOrigin.Begin);
				fs.Close();
				// The temp copy is marked read-only, signalling that edits to it are not stored
				// back.
				fi.Attributes = FileAttributes.ReadOnly;
				Process.Start(new ProcessStartInfo(fi.FullName) { UseShellExecute = true });
			}
			catch
			{
			}
		}

		private void lv_Files_DoubleClick(object sender, System.EventArgs e)
		{
			DoOpen();
		}

		/// <summary>
		/// Opens the notes attached to this report's key; for an unsaved report that key is null.
		/// </summary>
		private void b_NotePad_Click(object sender, System.EventArgs e)
		{
			HQ.Sales.NotePad.GetNotePad(mConnMgr,PrimaryKey.EOwner.eIncidentReport,mIncidentKey,HQ.Sales.Notes.EPerms.eNone,true);
		}

		private void b_SelVehicle_Click(object sender, System.EventArgs e)
		{
			// Vehicles out of service are left out of the choice list.
			string sql = "SELECT eq_vehicles.PK_Index, UnitID, equipment.Descr FROM eq_vehicles INNER JOIN serialnumbers ON eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index INNER JOIN equipment ON equipment.PK_Index=serialnumbers.FK_Equipment WHERE eq_vehicles.Status<>@Status";
			Query q = new Query(mConnMgr,sql,"eq_vehicles");
			q.AddInputParameter("@Status",(int)Equipment.EVehStatus.eOutOfService);
			DataTable table = q.Run();
			q.Close();

			PKListDialog diag = new PKListDialog("Select Vehicle","Select the vehicle that was involved in this incident",false);
			diag.AddColumn("Description",200);
			diag.AddColumn("Unit",100);

			foreach(DataRow row in table.Rows)
			{
				string[] items = new string[2];
				items[0] = row["Descr"] as string;
				items[1] = row["UnitID"] as string;
				diag.AddRow(row,items);
			}

			if(diag.ShowDialog(this) == DialogResult.Cancel)
				return;

			// SubItems[1] is the Unit column added above, so the label reads like "Pickup (U12)".
			PKListItem pki = diag.LVI;
			mVehicleKey = pki.Key;
			l_Vehicle.Text = String.Format("{0} ({1})",pki.Text,pki.SubItems[1].Text);
		}

		/// <summary>
		/// List row for an incident file. It is built either from a local file picked in Add
		/// (FileInfo set, no stored key) or from a stored row (FileInfo null).
		/// </summary>
		private class FileListItem:PKListItem
		{
			private FileInfo mInfo;
			private string mDescr;
			private string mFilename;
			private DateTime mFiledate;

			public FileListItem(string inDescr, FileInfo inInfo):base(inDescr)
			{
				mInfo = inInfo;
				mDescr = inDescr;
				mFilename = mInfo.Name;
				// Local files show their local last-write time; SaveFiles stores the UTC time
				// instead.
				mFiledate = mInfo.LastWriteTime;
				UpdateItems();
			}

			public FileListItem(DataRow inRow, string inDescr):base(inRow,inDescr)
			{
				mInfo = null;
				mDescr = inRow["Descr"] as string;
				mFilename = inRow["Filename"] as string;
				// Stored rows must carry a non-null file date, since the value is cast directly.
				mFiledate = (DateTime)inRow["Filedate"];
				UpdateItems();
			}

			/// <summary>
			/// Fills the three list columns in the order description, file name, short date.
			/// </summary>
			public override void UpdateItems()
			{
				string[] items = new string[3];
				items[0] = mDescr;
				items[1] = mFilename;
				items[2] = mFiledate.ToShortDateString();
				SetItems(items);
			}

			public FileInfo FileInfo
			{
				get { return mInfo; }
			}
		}
	}
}
