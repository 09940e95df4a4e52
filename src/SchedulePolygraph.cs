/*
 * Runs a dialog for scheduling several polygraph tests in one batch and saving them together. The
 * async factory builds the form and fills its lookup combo boxes from the database through Query
 * and ConnMgr. After that, each pick cascades into the lists below it: a client choice reloads
 * test types and locations, a test type choice reloads locations and examiners, and a date or
 * language change reloads examiners. Each schedule is created or edited in a ScheduleOnePolygraph
 * dialog and kept as an item in lv_Schedules. Save writes every item that is not marked deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

using HQ;

using HQ.Polygraphs;

namespace HQ
{
	public class SchedulePolygraph : Form
	{
		/// <summary>
		/// The constructor is private, so instances come only from here. Prepare is awaited before
		/// the form is returned, so its combo boxes are filled before it is shown.
		/// </summary>
		public static async Task<SchedulePolygraph> CreateSchedulePolygraph(ConnMgr inConnMgr)
		{
			SchedulePolygraph s = new SchedulePolygraph(inConnMgr);
			await s.Prepare();
			return s;
		}

		private SchedulePolygraph(ConnMgr inConnMgr)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			// The default appointment time is one hour from now.
			dt_Date.Value = DateTime.Now.AddHours(1);
		}

		/// <summary>
		/// The order matters: assignments must be loaded before LoadClients builds its filter. At
		/// this point no client is selected yet, so LoadTestTypes disables its box, LoadLocations
		/// returns early and LoadExaminers disables its box. Those lists fill later through the
		/// selection handlers.
		/// </summary>
		private async Task Prepare()
		{
			LoadLanguages();

			await LoadAssignments();
			await LoadTestTypes();
			await LoadClients();
			await LoadLocations();
			await LoadExaminers();
		}

		/// <summary>
		/// If no languages come back, the designer's two resource items stay in place. Setting
		/// SelectedItem to the default language fires cb_Language_SelectedIndexChanged.
		/// </summary>
		private void LoadLanguages()
		{
			List<LangItem> langs = LangItem.GetLanguages(mConnMgr);
			if ((langs == null) || (langs.Count == 0)) return;

			cb_Language.Items.Clear();
			foreach (LangItem li in langs)
			{
				cb_Language.Items.Add(li);
				if (li.Lang == CLang.Default)
				{
					cb_Language.SelectedItem = li;
				}
			}
		}

		/// <summary>
		/// Turns the user's poly_assignments rows into parenthesised, comma-separated key lists
		/// that are pasted directly into an SQL IN clause. For example, rows for division 4, client
		/// 7 and client 9 produce "(4)" and "(7,9)". Owner values outside the four cases are
		/// ignored, and a list with no rows stays null.
		/// </summary>
		private async Task LoadAssignments()
		{
			string sql = "SELECT Owner, OwnerKey FROM poly_assignments WHERE FK_User=@FK_User";
			Query q = new(mConnMgr, sql, "poly_assignments", false);
			q.AddInputParameter("@FK_User", mConnMgr.UserKey);
			DataTable dt = await q.RunAsync();
			q.Close();

			if (dt.Rows.Count == 0) return;		// No limitations to this user's clients

			StringBuilder divs = new StringBuilder();
			StringBuilder clients = new StringBuilder();
			StringBuilder contracts = new StringBuilder();
			StringBuilder sites = new StringBuilder();
			foreach (DataRow row in dt.Rows)
			{
				PrimaryKey.EOwner owner = (PrimaryKey.EOwner)(int)row["Owner"];
				PrimaryKey key = new PrimaryKey(row, "OwnerKey", PrimaryKey.EOwner.eUnknown);
				switch (owner)
				{
					case PrimaryKey.EOwner.eDivision:
						if (divs.Length > 0) divs.Append(',');
						divs.Append(key.Index);
						break;

					case PrimaryKey.EOwner.eClient:
						if (clients.Length > 0) clients.Append(',');
						clients.Append(key.Index);
						break;

					case PrimaryKey.EOwner.eContract:
						if (contracts.Length > 0) contracts.Append(',');
						contracts.Append(key.Index);
						break;

					case PrimaryKey.EOwner.eSite:
						if (sites.Length > 0) sites.Append(',');
						sites.Append(key.Index);
						break;
				}	// switch
			}	// foreach
			if (divs.Length > 0)        mAssignments_Divisions = "(" + divs.ToString() + ")";
			if (clients.Length > 0)     mAssignments_Clients = "(" + clients.ToString() + ")";
			if (contracts.Length > 0)   mAssignments_Contracts = "(" + contracts.ToString() + ")";
			if (sites.Length > 0)       mAssignments_Sites = "(" + sites.ToString() + ")";
		}

		/// <summary>
		/// Asks PolyScheduler for the examiners that fit the chosen date, test type and poly_auth
		/// key. The box is enabled only when at least one examiner comes back.
		/// </summary>
		private async Task LoadExaminers()
		{
			cb_Examiner.Items.Clear();
			if (cb_TestType.SelectedItem == null)
			{
				cb_Examiner.Enabled = false;
				return;
			}
			PKListItem<PrimaryKey> test = (PKListItem<PrimaryKey>)cb_TestType.SelectedItem;
			PrimaryKey scheduleKey = test.Key;

			PolyScheduler ps = new PolyScheduler(mConnMgr);
			List<SchExaminer> examiners = await ps.Examiners(dt_Date.Value, scheduleKey, test.Data, null, null, null, PolyScheduler.EOptions.eNone);

			int selExaminer = -1;
			foreach (SchExaminer schex in examiners)
			{
				PKListItem pkli = new PKListItem(schex.ExaminerKey, schex.FullName);
				cb_Examiner.Items.Add(pkli);
			}
			if (selExaminer != -1)
			{
				cb_Examiner.SelectedIndex = selExaminer;
			}
			cb_Examiner.Enabled = cb_Examiner.Items.Count > 0;
		}

		/// <summary>
		/// Adds the active user-owned sites flagged as home that are scheduled on the selected
		/// date, meaning Start is on or before the date and End is null or not earlier. Names are
		/// wrapped in angle brackets, so "Main" is shown as "&lt;Main&gt;". An entry whose key
		/// equals inLocationKey becomes the selection. This method runs synchronously and does not
		/// clear the box itself.
		/// </summary>
		private void LoadHomeLocations(PrimaryKey inLocationKey)
		{
			string sql =
				"SELECT DISTINCT sites.Name, sites.PK_Index " +
				"FROM loc_scheduled " +
				"INNER JOIN sites ON sites.PK_Index=loc_scheduled.FK_Location " +
								"AND loc_scheduled.FO_Location=@LocOwner " +
				"WHERE DATE(Start)<=@SelDate AND (End IS NULL OR End>=@SelDate) " +
				"AND sites.Status=@Status " +
				"AND (loc_scheduled.Options & @Home)<>0 " +
				"ORDER BY sites.Name ";
			Query q = new(mConnMgr, sql, "sites", false);
			q.AddInputParameter("@SelDate", dt_Date.Value.Date);
			q.AddInputParameter("@Home", (int)ExaminerLocation.LocationInfo.EOptions.eHome);
			q.AddInputParameter("@LocOwner", (int)PrimaryKey.EOwner.eUser);
			q.AddInputParameter("@Status", (int)HQ.Site.EStatus.eActive);
			DataTable dt = q.Run();
			q.Close();

			int selLoc = -1;
			foreach (DataRow row in dt.Rows)
			{
				string name = row["Name"] as string;
				if (string.IsNullOrEmpty(name)) continue;

				name = "<" + name + ">";
				PKListItem pkli = new PKListItem(row, name);
				cb_Location.Items.Add(pkli);
				if (pkli.Key == inLocationKey)
				{
					selLoc = cb_Location.Items.Count - 1;
				}
			}
			cb_Location.Enabled = cb_Location.Items.Count > 1;
			if (selLoc >= 0)
			{
				cb_Location.SelectedIndex = selLoc;
			}
		}

		/// <summary>
		/// Home locations are listed first, followed by the active sites under the contract of the
		/// selected poly_auth (test.Data).
		/// </summary>
		private async Task LoadLocations(PrimaryKey? inLocationKey = null)
		{
			cb_Location.Items.Clear();
			cb_Location.Enabled = false;

			// Need to ask what contract these sites are tied to
			PKListItem<PrimaryKey> test = (PKListItem<PrimaryKey>)cb_TestType.SelectedItem;
			if (test == null) return;

			PKListItem? selPKLI = null;
			LoadHomeLocations(inLocationKey);

			string sql =
				"SELECT sites.Name, sites.PK_Index " +
				"FROM poly_auths " +
				"INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
				"INNER JOIN sites ON sites.FK_Contracts=contracts.PK_Index " +
				"WHERE poly_auths.PK_Index=@PolyAuthKey AND sites.Status=@Status " +
				"ORDER BY sites.Name ";
			Query q = new(mConnMgr, sql, "sites", false);
			q.AddInputParameter("@PolyAuthKey", test.Data);
			q.AddInputParameter("@Status", (int)HQ.Site.EStatus.eActive);
			DataTable dt = await q.RunAsync();
			q.Close();

			foreach (DataRow row in dt.Rows)
			{
				string name = row["Name"] as string;
				if (string.IsNullOrEmpty(name)) continue;

				selPKLI = new PKListItem(row, name);
				selPKLI.Tag = name;
				cb_Location.Items.Add(selPKLI);
			}
			cb_Location.Enabled = cb_Location.Items.Count > 1;
			// With two or more items, index 0 is selected, which replaces any home selection made
			// above. With a single item, the box stays disabled and nothing is selected here, so
			// b_Add_Click then passes a null location key.
			if (cb_Location.Items.Count > 1)
			{
				cb_Location.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Lists clients that have a polygrapher contract whose status is at or below
		/// eIndefinite. When assignments exist, the client must match at least one of them.
		/// </summary>
		protected async Task LoadClients()
		{
			string sql =
				"SELECT DISTINCT clients.Name, clients.PK_Index, ReportLang," +
								"divisions.Prefix, divisions.Name AS DivName, divisions.Subcontractor " +
				"FROM contracts " +
				"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
				"INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index " +
				"WHERE contracts.Status<=@ConStatus AND clients.Status=@Status " +
				"   AND contracts.ContractType=@ContractType";
			// Builds one OR group from the assignment lists. With divisions "(4)" and clients
			// "(7,9)" it appends " AND ((clients.FK_Divisions IN (4) OR contracts.FK_Divisions IN
			// (4)) OR clients.PK_Index IN (7,9))". The count check places " OR " only between
			// terms. When no list is set, clients are not limited at all.
			if ((mAssignments_Divisions != null) || (mAssignments_Clients != null) || (mAssignments_Contracts != null))
			{
				string cond = " OR ";
				int count = 0;
				sql += " AND (";
				if (mAssignments_Divisions != null)
				{
					count++;
					sql += $"(clients.FK_Divisions IN {mAssignments_Divisions} " +
						  $"OR contracts.FK_Divisions IN {mAssignments_Divisions})";
				}
				if (mAssignments_Clients != null)
				{
					if (++count > 1) sql += cond;
					sql += "clients.PK_Index IN " + mAssignments_Clients;
				}
				if (mAssignments_Contracts != null)
				{
					if (++count > 1) sql += cond;
					sql += "contracts.PK_Index IN " + mAssignments_Contracts;
				}
				sql += ")";
			}
			sql += " ORDER BY Name";

			Query q = new Query(mConnMgr, sql, "clients", false);
			q.AddInputParameter("@ConStatus", (int)Contract.EStatus.eIndefinite);
			q.AddInputParameter("@Status", (int)Client.EStatus.eActive);
			q.AddInputParameter("@ContractType", (int)Contract.EContractType.ePolygraph);
			DataTable dt = await q.RunAsync();
			q.Close();

			foreach (DataRow row in dt.Rows)
			{
				string name = row["Name"] as string;
				// Clients of a subcontractor division get that division's name appended, for
				// example "Acme    [North]".
				if (Query.ExtractBool(row, "Subcontractor", false))
				{
					name = $"{name}    [{row["DivName"]}]";
				}
				PKListItem<ClientData> pkli = new PKListItem<ClientData>(row, name);
				pkli.Data = new ClientData(row);
				cb_Client.Items.Add(pkli);
			}
		}

		/// <summary>
		/// Test types come from the selected client's active poly_auths on contracts at or below
		/// eIndefinite. Each item's Key is the test type and its Data is the poly_auth key,
		/// which later drives locations and examiners.
		/// </summary>
		protected async Task LoadTestTypes()
		{
			cb_TestType.Items.Clear();
			if (cb_Client.SelectedItem == null)
			{
				cb_TestType.Enabled = false;
				return;
			}
			string sql =
				"SELECT testtypes.Name, testtypes.PK_Index, poly_auths.PK_Index AS PolyAuthKey, Version " +
				"FROM poly_auths " +
				"LEFT JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index " +
				"INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
				"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
				"WHERE clients.PK_Index=@FK_Clients " +
				"AND poly_auths.Status=@Status " +
				"AND contracts.Status<=@ContractStatus " +
				"AND testtypes.Deprecated=@Deprecated " +
				"ORDER BY Name, Version";
			Query q = new(mConnMgr, sql, "testtypes", false);
			q.AddInputParameter("@FK_Clients", ((PKListItem<ClientData>)cb_Client.SelectedItem).Key);
			q.AddInputParameter("@Status", true);
			q.AddInputParameter("@ContractStatus", (int)Contract.EStatus.eIndefinite);
			q.AddInputParameter("@Deprecated", false);
			DataTable dt = await q.RunAsync();
			q.Close();

			foreach (DataRow row in dt.Rows)
			{
				// Shown as name plus version, for example "Standard (v2)".
				string name = $"{row["Name"]} (v{row["Version"]})";
				PKListItem<PrimaryKey> pkli = new PKListItem<PrimaryKey>(row, name);
				pkli.Data = new PrimaryKey(row, "PolyAuthKey", PrimaryKey.EOwner.eUnknown);
				cb_TestType.Items.Add(pkli);
			}
			// Selecting the only entry fires cb_TestType_SelectedIndexChanged, which loads
			// locations and examiners. The box is enabled even when it is empty.
			if (cb_TestType.Items.Count == 1)
			{
				cb_TestType.SelectedIndex = 0;
			}
			cb_TestType.Enabled = true;
		}

		/// <summary>
		/// A client must be selected, because its Key is read through a cast. mTestKey and
		/// mPolyAuthKey come from the last test type selection. When the language box has no
		/// LangItem selected, CLang.Default is used. Cancel leaves the list unchanged; otherwise
		/// the new schedule item is added.
		/// </summary>
		private void b_Add_Click(object sender, EventArgs e)
		{
			CLang lang = (cb_Language.SelectedItem as LangItem)?.Lang ?? CLang.Default;
			PrimaryKey clientKey = ((PKListItem<ClientData>)cb_Client.SelectedItem).Key;
			ScheduleOnePolygraph sop = new ScheduleOnePolygraph(mConnMgr, dt_Date.Value, mTestKey, clientKey, mPolyAuthKey, lang, ((PKListItem)cb_Location.SelectedItem)?.Key, (PKListItem)cb_Examiner.SelectedItem, null);
			if (sop.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			lv_Schedules.Items.Add(sop.Poly);
		}

		/// <summary>
		/// Only the first selected item is edited. The dialog works on that same item object, so
		/// its result is not checked.
		/// </summary>
		private void DoEdit()
		{
			if (lv_Schedules.SelectedItems.Count == 0) return;
			ScheduledPolygraph sp = (ScheduledPolygraph)lv_Schedules.SelectedItems[0];
			ScheduleOnePolygraph sop = new ScheduleOnePolygraph(mConnMgr, sp);
			sop.ShowDialog(this);
		}

		private void b_Edit_Click(object sender, EventArgs e)
		{
			DoEdit();
		}

		private void lv_Schedules_DoubleClick(object sender, EventArgs e)
		{
			DoEdit();
		}

		/// <summary>
		/// The item is flagged Deleted as well as being removed, so the flag remains on the object.
		/// </summary>
		private void b_Remove_Click(object sender, EventArgs e)
		{
			if (lv_Schedules.SelectedItems.Count == 0) return;
			ScheduledPolygraph sp = (ScheduledPolygraph)lv_Schedules.SelectedItems[0];
			sp.Deleted = true;
			lv_Schedules.Items.Remove(sp);
		}

		/// <summary>
		/// Saves each remaining item one at a time through the static ScheduleOnePolygraph.DoSave.
		/// Items flagged Deleted are skipped.
		/// </summary>
		private void DoSave()
		{
			foreach (ScheduledPolygraph sp in lv_Schedules.Items)
			{
				if (sp.Deleted) continue;
				ScheduleOnePolygraph.DoSave(mConnMgr, sp);
			}
		}

		/// <summary>
		/// Save sets DialogResult to OK only after DoSave returns.
		/// </summary>
		private void b_Save_Click(object sender, EventArgs e)
		{
			DoSave();
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Both keys are cleared first, so a deselected test type never leaves the previous keys
		/// behind for b_Add_Click. Locations are reloaded before examiners.
		/// </summary>
		private async void cb_TestType_SelectedIndexChanged(object sender, EventArgs e)
		{
			mTestKey = null;
			mPolyAuthKey = null;
			if (cb_TestType.SelectedItem != null)
			{
				PKListItem<PrimaryKey> subItem = (PKListItem<PrimaryKey>)cb_TestType.SelectedItem;
				mTestKey = subItem.Key;
				mPolyAuthKey = subItem.Data;
			}

			// Tell Locations to reload
			await LoadLocations();

			// Tell Examiners to reload
			await LoadExaminers();
		}

		/// <summary>
		/// The cast to int treats the client's ELang value as an index into cb_Language, so the
		/// order of the language items must match that enum. Changing the index fires the language
		/// handler, which reloads examiners.
		/// </summary>
		private async void cb_Client_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The language of the client will be the default language of the examination.
			cb_Language.SelectedIndex = (int)((PKListItem<ClientData>)cb_Client.SelectedItem).Data.Lang.Lang;

			await LoadTestTypes();
			// Tell Locations to reload
			await LoadLocations();
		}

		private async void dt_Date_ValueChanged(object sender, EventArgs e)
		{
			// No need to load locations to just get rid of "unavailable" Locs

			// Tell Examiners to reload
			await LoadExaminers();
		}

		private async void cb_Language_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Tell Examiners to reload
			await LoadExaminers();
		}

		/// <summary>
		/// Holds a client row's name and its report language, which is resolved from the integer
		/// ReportLang column.
		/// </summary>
		private class ClientData
		{
			public ClientData(DataRow row)
			{
				Name = row["Name"] as string;
				CLang.ELang lang = (CLang.ELang)(int)row["ReportLang"];
				Lang = CLang.GetLanguage(lang);
			}
			public string Name { get; set; }
			public CLang Lang { get; set; }
		}

		#region Member Vars
		/// <summary>
		/// Connection used for every query and passed on to the child dialogs.
		/// </summary>
		private ConnMgr mConnMgr;
		/// <summary>
		/// Test type key and poly_auth key of the current test type selection, or null when none is
		/// chosen.
		/// </summary>
		private PrimaryKey mTestKey;
		private PrimaryKey mPolyAuthKey;
		/// <summary>
		/// Parenthesised IN lists from LoadAssignments. Null means that owner kind places no limit.
		/// </summary>
		private string mAssignments_Divisions;
		private string mAssignments_Clients;
		private string mAssignments_Contracts;
		private string mAssignments_Sites;
		#endregion

		#region Designer Code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container is disposed only on an explicit dispose, and only when it
			// exists.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SchedulePolygraph));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.cb_TestType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lv_Schedules = new System.Windows.Forms.ListView();
            this.ch_LastName = new System.Windows.Forms.ColumnHeader();
            this.ch_FirstName = new System.Windows.Forms.ColumnHeader();
            this.ch_Phone = new System.Windows.Forms.ColumnHeader();
            this.ch_Time = new System.Windows.Forms.ColumnHeader();
            this.ch_Examiner = new System.Windows.Forms.ColumnHeader();
            this.ch_TestType = new System.Windows.Forms.ColumnHeader();
            this.ch_Client = new System.Windows.Forms.ColumnHeader();
            this.ch_Language = new System.Windows.Forms.ColumnHeader();
            this.ch_Location = new System.Windows.Forms.ColumnHeader();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Remove = new System.Windows.Forms.Button();
            this.dt_Date = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cb_Client = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cb_Language = new System.Windows.Forms.ComboBox();
            this.cb_Location = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cb_Examiner = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // cb_TestType
            // 
            resources.ApplyResources(this.cb_TestType, "cb_TestType");
            this.cb_TestType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_TestType.FormattingEnabled = true;
            this.cb_TestType.Name = "cb_TestType";
            this.cb_TestType.SelectedIndexChanged += new System.EventHandler(this.cb_TestType_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lv_Schedules
            // 
            resources.ApplyResources(this.lv_Schedules, "lv_Schedules");
            this.lv_Schedules.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_LastName,
            this.ch_FirstName,
            this.ch_Phone,
            this.ch_Time,
            this.ch_Examiner,
            this.ch_TestType,
            this.ch_Client,
            this.ch_Language,
            this.ch_Location});
            this.lv_Schedules.FullRowSelect = true;
            this.lv_Schedules.GridLines = true;
            this.lv_Schedules.Name = "lv_Schedules";
            this.lv_Schedules.UseCompatibleStateImageBehavior = false;
            this.lv_Schedules.View = System.Windows.Forms.View.Details;
            this.lv_Schedules.DoubleClick += new System.EventHandler(this.lv_Schedules_DoubleClick);
            // 
            // ch_LastName
            // 
            resources.ApplyResources(this.ch_LastName, "ch_LastName");
            // 
            // ch_FirstName
            // 
            resources.ApplyResources(this.ch_FirstName, "ch_FirstName");
            // 
            // ch_Phone
            // 
            resources.ApplyResources(this.ch_Phone, "ch_Phone");
            // 
            // ch_Time
            // 
            resources.ApplyResources(this.ch_Time, "ch_Time");
            // 
            // ch_Examiner
            // 
            resources.ApplyResources(this.ch_Examiner, "ch_Examiner");
            // 
            // ch_TestType
            // 
            resources.ApplyResources(this.ch_TestType, "ch_TestType");
            // 
            // ch_Client
            // 
            resources.ApplyResources(this.ch_Client, "ch_Client");
            // 
            // ch_Language
            // 
            resources.ApplyResources(this.ch_Language, "ch_Language");
            // 
            // ch_Location
            // 
            resources.ApplyResources(this.ch_Location, "ch_Location");
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // b_Remove
            // 
            resources.ApplyResources(this.b_Remove, "b_Remove");
            this.b_Remove.Name = "b_Remove";
            this.b_Remove.UseVisualStyleBackColor = true;
            this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
            // 
            // dt_Date
            // 
            resources.ApplyResources(this.dt_Date, "dt_Date");
            this.dt_Date.Name = "dt_Date";
            this.dt_Date.ValueChanged += new System.EventHandler(this.dt_Date_ValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cb_Client
            // 
            resources.ApplyResources(this.cb_Client, "cb_Client");
            this.cb_Client.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Client.FormattingEnabled = true;
            this.cb_Client.Name = "cb_Client";
            this.cb_Client.SelectedIndexChanged += new System.EventHandler(this.cb_Client_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cb_Language
            // 
            resources.ApplyResources(this.cb_Language, "cb_Language");
            this.cb_Language.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Language.FormattingEnabled = true;
            this.cb_Language.Items.AddRange(new object[] {
            resources.GetString("cb_Language.Items"),
            resources.GetString("cb_Language.Items1")});
            this.cb_Language.Name = "cb_Language";
            this.cb_Language.SelectedIndexChanged += new System.EventHandler(this.cb_Language_SelectedIndexChanged);
            // 
            // cb_Location
            // 
            resources.ApplyResources(this.cb_Location, "cb_Location");
            this.cb_Location.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Location.FormattingEnabled = true;
            this.cb_Location.Items.AddRange(new object[] {
            resources.GetString("cb_Location.Items"),
            resources.GetString("cb_Location.Items1")});
            this.cb_Location.Name = "cb_Location";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cb_Examiner
            // 
            resources.ApplyResources(this.cb_Examiner, "cb_Examiner");
            this.cb_Examiner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Examiner.FormattingEnabled = true;
            this.cb_Examiner.Name = "cb_Examiner";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // SchedulePolygraph
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.cb_Examiner);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cb_Location);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cb_Language);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cb_Client);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dt_Date);
            this.Controls.Add(this.b_Remove);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.lv_Schedules);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cb_TestType);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SchedulePolygraph";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// The designer seeds cb_Language and cb_Location with two resource strings each.
		/// LoadLanguages clears these when it receives any languages, and LoadLocations clears them
		/// on every call.
		/// </summary>
		private Button b_Save;
		private Button b_Cancel;
		private ComboBox cb_TestType;
		private Label label1;
		private ListView lv_Schedules;
		private ColumnHeader ch_LastName;
		private ColumnHeader ch_FirstName;
		private ColumnHeader ch_Phone;
		private ColumnHeader ch_Time;
		private ColumnHeader ch_Examiner;
		private Button b_Add;
		private Button b_Edit;
		private Button b_Remove;
		private DateTimePicker dt_Date;
		private Label label2;
		private ColumnHeader ch_TestType;
		private ColumnHeader ch_Client;
		private Label label3;
		private ComboBox cb_Client;
		private Label label4;
		private ComboBox cb_Language;
		private ColumnHeader ch_Language;
		private ColumnHeader ch_Location;
		private ComboBox cb_Location;
		private Label label5;
		private ComboBox cb_Examiner;
		private Label label6;
	}
}
