/*
 * Builds and prints a dispatch log for a chosen scope and date range. The user scopes the log
 * either by their own edit permissions or by a division, client, contract, site or post. The combo
 * boxes cascade, so each selection reloads the list below it, filtered by division and by the
 * dates on the calendars at that moment. Select gathers matching shift keys into mShifts and
 * expands each assignment of those shifts into one DLData per working day in mData. It then merges
 * actual shift records into those items and fills in employees from permanent assignments, then
 * phone numbers. Finally the items are sorted by time, filtered by the option checkboxes and
 * passed to the report as a DataTable.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

namespace HQ.Scheduling
{
	public partial class PrintDispatchLog : Form
	{
		/// <summary>
		/// One row of the dispatch log, either projected from an assignment's weekly pattern or
		/// taken from an actual shift record; ASKey stays null until an actual shift is attached,
		/// and AssKey is null for items created straight from an actual shift that matched no
		/// projection.
		/// </summary>
		private class DLData
		{
			public PrimaryKey	EmpKey {get; set;}
			public PrimaryKey	ASKey {get; set;}
			public PrimaryKey	AssKey {get; set;}
			public PrimaryKey	ShiftKey {get; set;}
			public PrimaryKey	PostKey {get; set;}
			public PrimaryKey	SiteKey {get; set;}
			public PrimaryKey	ContractKey {get; set;}
			public PrimaryKey	ClientKey {get; set;}
			public string		FirstName {get; set;}
			public string		LastName {get; set;}
			public string		EmployeeID {get; set;}
			/// <summary>
			/// Null means the phone lookup has not run for this item yet; an empty string means it
			/// ran and found no numbers.
			/// </summary>
			public string		PhoneNums {get; set;}
			public string		Client {get; set;}
			public string		Contract {get; set;}
			public string		Site {get; set;}
			public string		SitePIN {get; set;}
			public string		Post {get; set;}
			public string		PostPIN {get; set;}
			public string		Shift {get; set;}
			public string		Assignment {get; set;}
			/// <summary>
			/// Left at the enum's default (zero) for projected items until an actual shift or
			/// permanent assignment sets it; PrintReport shows a zero status as an open shift.
			/// </summary>
			public ActualShift.EStatus Status {get; set;}
			public DateTime		Start {get; set;}
			public DateTime		End {get; set;}
			/// <summary>
			/// Actual start and end times, null when the actual shift record has none or when no
			/// actual shift was found for the item.
			/// </summary>
			public DateTime?	AStart {get; set;}
			public DateTime?	AEnd {get; set;}
		}
		/// <summary>
		/// Orders items by start time, then by end time, so the report lists shifts
		/// chronologically; items equal on both compare as 0, and because List.Sort is not stable
		/// their relative order is not preserved.
		/// </summary>
		private class DLDataComp : IComparer<DLData>
		{
			public int Compare(DLData x, DLData y)
			{
				if (x.Start > y.Start)
					return 1;
				else if (x.Start < y.Start)
					return -1;
				else if (x.End > y.End)
					return 1;
				else if (x.End < y.End)
					return -1;
				else
					return 0;
			}
		}
		/// <summary>
		/// mPerms is loaded once in the constructor and read both by division loading and by
		/// permission-scoped selection; mShifts and mData are rebuilt on every Select click.
		/// </summary>
		private ConnMgr							mConnMgr;
		private ArrayList						mPerms;
		private List<PrimaryKey>				mShifts;
		private List<DLData>					mData;
		public PrintDispatchLog(ConnMgr inConnMgr)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;

			// The default window runs from today through tomorrow; both calendars allow only one
			// selected day, so SelectionStart is the picked day.
			dt_Start.SelectionStart = dt_Start.SelectionEnd = DateTime.Today;
			dt_End.SelectionStart = dt_End.SelectionEnd = DateTime.Today.AddDays(1);
			// LoadPerms must run before LoadDivisions, which reads mPerms to build its division
			// filter.
			LoadPerms();
			LoadDivisions();
			// Falls back to division scope when the permissions option is disabled.
			if (!rb_Perms.Enabled)
				rb_Division.Checked = true;
		}

		private DateTime StartDate
		{
			get {return dt_Start.SelectionStart;}
		}
		private DateTime EndDate
		{
			get {return dt_End.SelectionStart;}
		}
		/// <summary>
		/// Enables the permissions scope option as soon as one permission carries the edit flag;
		/// this method never disables it.
		/// </summary>
		private void LoadPerms()
		{
			mPerms = Permission.LoadPermsForCurrentUser(mConnMgr);
			foreach (Permission p in mPerms)
				if ((p.Perms & Permission.EPermissions.eEdit) != 0)
				{
					rb_Perms.Enabled = true;
					break;
				}
		}
		/// <summary>
		/// Fills the division list with divisions the user may edit. It builds an " AND (PK_Index=…
		/// OR …)" filter from edit permissions, drops the filter entirely when any edit permission
		/// covers all divisions, and otherwise also ORs in every division the connection manager
		/// lists for the current user. For example, edit permissions on divisions 3 and 7 plus user
		/// division 7 give " AND (PK_Index=3 OR PK_Index=7 OR PK_Index=7)".
		/// </summary>
		private void LoadDivisions()
		{
			cb_Division.Items.Clear();

			string	sql = " AND (";
			bool	empty = true;
			foreach (Permission p in mPerms)
				if ((p.Perms & Permission.EPermissions.eEdit) != 0)
				{
					// One all-divisions permission overrides the rest: the filter is cleared and
					// the loop stops, so every active division is listed.
					if (p.AllDivisions)
					{
						sql = "";
						empty = false;
						break;
					}
					if (empty)
						sql += "PK_Index=" + p.Division.Index;
					else
						sql += " OR PK_Index=" + p.Division.Index;
					empty = false;
				}
			// A non-empty filter here means no all-divisions permission was found, so the user's
			// own divisions are added and the parenthesis closed.
			if (sql.Length > 0)
			{
				foreach (PrimaryKey key in mConnMgr.GetAllDivisionsForCurrentUser())
				{
					if (empty)
						sql += "PK_Index=" + key.Index;
					else
						sql += " OR PK_Index=" + key.Index;
					empty = false;
				}
				sql += ")";
			}

			// empty is still true only when neither permissions nor the user's own divisions
			// produced a key; the query is skipped in that case.
			if (empty)
			{
				cb_Division.Enabled = false;
				rb_Division.Enabled = false;
				rb_Division.Enabled = true;
				return;
			}

			string	cmd = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active" + sql + " ORDER BY Name";

			Query				q = new Query(mConnMgr, cmd, "divisions", false);

			q.AddInputParameter("@Active", true);
			DataTable			dt = q.Run();
			q.Close();

			foreach (DataRow dr in dt.Rows)
			{
				PKListItem		item = new PKListItem(dr, dr["Name"] as string);
				cb_Division.Items.Add(item);
			}
			if (cb_Division.Items.Count > 0)
			{
				cb_Division.Enabled = true;
				// Selecting the first item raises SelectedIndexChanged, which loads clients and
				// cascades down through contracts, sites and posts.
				cb_Division.SelectedIndex = 0;
				rb_Division.Enabled = true;
			}
			else
			{
				cb_Division.Enabled = false;
				rb_Division.Enabled = false;
				rb_Division.Enabled = true;
			}
		}
		/// <summary>
		/// Lists active clients classified as clients that own a security contract whose status
		/// lies strictly between pending and completed, that has at least one site, and that is
		/// tied to the selected division at client, contract or site level; DISTINCT collapses the
		/// repeats the joins produce.
		/// </summary>
		private void LoadClients()
		{
			RadioButton		rb = rb_Client;
			ComboBox		cb = cb_Client;

			cb.Items.Clear();
			PKListItem		item1 = cb_Division.SelectedItem as PKListItem;
			// With no division selected the client list stays empty and disabled, and since no
			// index is set the cascade below stops here.
			if (item1 == null)
			{
				cb.Enabled = false;
				return;
			}

			string	cmd = "SELECT DISTINCT clients.PK_Index, clients.Name " +
							"FROM clients " +
							"INNER JOIN contracts ON contracts.FK_Clients=clients.PK_Index " +
							"INNER JOIN sites ON sites.FK_Contracts=contracts.PK_Index " +
							"WHERE clients.Status=@Status AND clients.Classification=@Classification " +
								"  AND contracts.ContractType=@ContractType " +
								"AND contracts.Status>@Pending AND contracts.Status<@ConStatus " +
								"  AND (clients.FK_Divisions=@FK_Divisions " +
										"OR contracts.FK_Divisions=@FK_Divisions " +
										"OR sites.FK_Divisions=@FK_Divisions) " +
							"ORDER BY Name";

			Query				q = new Query(mConnMgr, cmd, "clients", false);

			q.AddInputParameter("@Status", (int)Client.EStatus.eActive);			// Active
			q.AddInputParameter("@Pending", (int)Contract.EStatus.ePending);			// Contract Pending
			q.AddInputParameter("@ConStatus", (int)Contract.EStatus.eCompleted);			// Contract Closed
			q.AddInputParameter("@Classification", (int)Client.EClassification.eClient);
			item1.Key.AddWhereParms(q, "@FK_Divisions");
			q.AddInputParameter("@ContractType", (int)Contract.EContractType.eSecurity);

			DataTable			dt = q.Run();
			q.Close();

			foreach (DataRow dr in dt.Rows)
			{
				PKListItem		item = new PKListItem(dr, dr["Name"] as string);
				cb.Items.Add(item);
			}
			if (cb.Items.Count > 0)
			{
				cb.Enabled = true;
				// Setting the index raises SelectedIndexChanged, which loads the next level down.
				cb.SelectedIndex = 0;
				cb.Enabled = true;
				rb.Enabled = true;
			}
			else
			{
				cb.Enabled = false;
				cb.Enabled = false;
				rb.Enabled = false;
			}
		}
		/// <summary>
		/// Lists the selected client's security contracts in the same status range that overlap the
		/// report window (start on or before EndDate, and no end or an end on or after StartDate).
		/// A contract belongs to the division directly, through one of its sites, or through its
		/// client when the contract has no division of its own. The calendars are read now, so the
		/// list reflects the dates set when the client selection last changed.
		/// </summary>
		private void LoadContracts()
		{
			RadioButton		rb = rb_Contract;
			ComboBox		cb = cb_Contract;

			cb.Items.Clear();
			PKListItem		item1 = cb_Division.SelectedItem as PKListItem;
			PKListItem		item2 = cb_Client.SelectedItem as PKListItem;
			if (item1 == null || item2 == null)
			{
				cb.Enabled = false;
				return;
			}

			string	cmd = "SELECT DISTINCT contracts.PK_Index, contracts.Name " +
							"FROM contracts " +
							"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
							"INNER JOIN sites ON sites.FK_Contracts=contracts.PK_Index " +
							"WHERE contracts.FK_Clients=@FK_Clients AND contracts.Status>@Pending AND contracts.Status<@Status " +
								"AND contracts.ContractType=@ContractType " +
								"  AND ((clients.FK_Divisions=@FK_Divisions AND contracts.FK_Divisions IS NULL) " +
										"OR contracts.FK_Divisions=@FK_Divisions " +
										"OR sites.FK_Divisions=@FK_Divisions) " +
								"  AND contracts.StartDate<=@End AND (contracts.EndDate IS NULL OR contracts.EndDate>=@Start) " +
							"ORDER BY Name";

			Query				q = new Query(mConnMgr, cmd, "contracts", false);

			q.AddInputParameter("@FK_Clients", item2.Key);
			q.AddInputParameter("@Pending", (int)Contract.EStatus.ePending);		// Contract Pending
			q.AddInputParameter("@Status", (int)Contract.EStatus.eCompleted);			// Contract Closed
			item1.Key.AddWhereParms(q, "@FK_Divisions");
			q.AddInputParameter("@ContractType", (int)Contract.EContractType.eSecurity);
			q.AddInputParameter("@Start", StartDate);
			q.AddInputParameter("@End", EndDate);

			DataTable			dt = q.Run();
			q.Close();

			foreach (DataRow dr in dt.Rows)
			{
				PKListItem		item = new PKListItem(dr, dr["Name"] as string);
				cb.Items.Add(item);
			}
			if (cb.Items.Count > 0)
			{
				cb.Enabled = true;
				cb.SelectedIndex = 0;
				cb.Enabled = true;
				rb.Enabled = true;
			}
			else
			{
				cb.Enabled = false;
				cb.Enabled = false;
				rb.Enabled = false;
			}
		}
		/// <summary>
		/// Lists active sites of the selected contract where both site and contract overlap the
		/// report window. The division match follows precedence: the site's own division, else the
		/// contract's when the site has none, else the client's when neither has one.
		/// </summary>
		private void LoadSites()
		{
			RadioButton		rb = rb_Site;
			ComboBox		cb = cb_Site;

			cb.Items.Clear();
			PKListItem		item1 = cb_Division.SelectedItem as PKListItem;
			PKListItem		item2 = cb_Contract.SelectedItem as PKListItem;
			if (item1 == null || item2 == null)
			{
				cb.Enabled = false;
				return;
			}

			string	cmd = "SELECT DISTINCT sites.PK_Index, sites.Name " +
							"FROM sites " +
							"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
							"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
							"WHERE sites.FK_Contracts=@FK_Contracts AND sites.Status=@Status " +
							"  AND sites.StartDate_<=@End AND (sites.EndDate_ IS NULL OR sites.EndDate_>=@Start) " +
							"  AND contracts.StartDate<=@End AND (contracts.EndDate IS NULL OR contracts.EndDate>=@Start) " +
							"  AND ((contracts.FK_Divisions=@FK_Divisions AND sites.FK_Divisions IS NULL) " +
							"       OR (clients.FK_Divisions=@FK_Divisions AND contracts.FK_Divisions IS NULL AND sites.FK_Divisions IS NULL) " +
							"       OR sites.FK_Divisions=@FK_Divisions) " +
							"ORDER BY Name";

			Query				q = new Query(mConnMgr, cmd, "sites", false);

			q.AddInputParameter("@FK_Contracts", item2.Key);
			q.AddInputParameter("@Status", true);					// Active
			item1.Key.AddWhereParms(q, "@FK_Divisions");
			q.AddInputParameter("@Start", StartDate);
			q.AddInputParameter("@End", EndDate);

			DataTable			dt = q.Run();
			q.Close();

			foreach (DataRow dr in dt.Rows)
			{
				PKListItem		item = new PKListItem(dr, dr["Name"] as string);
				cb.Items.Add(item);
			}
			if (cb.Items.Count > 0)
			{
				cb.Enabled = true;
				cb.SelectedIndex = 0;
				cb.Enabled = true;
				rb.Enabled = true;
			}
			else
			{
				cb.Enabled = false;
				cb.Enabled = false;
				rb.Enabled = false;
			}
		}
		/// <summary>
		/// Lists the selected site's posts whose date range overlaps the window; the division
		/// selection is only checked for being non-null and is not used in the query.
		/// </summary>
		private void LoadPosts()
		{
			RadioButton		rb = rb_Post;
			ComboBox		cb = cb_Post;

			cb.Items.Clear();
			PKListItem		item1 = cb_Division.SelectedItem as PKListItem;
			PKListItem		item2 = cb_Site.SelectedItem as PKListItem;
			if (item1 == null || item2 == null)
			{
				cb.Enabled = false;
				return;
			}

			string	cmd = "SELECT DISTINCT posts.PK_Index, posts.Name " +
							"FROM posts " +
							"WHERE posts.FK_Sites=@FK_Sites AND posts.StartDate<=@End   " +
							" AND (posts.EndDate IS NULL OR posts.EndDate>=@Start) " +
							"ORDER BY Name";

			Query				q = new Query(mConnMgr, cmd, "posts", false);

			q.AddInputParameter("@FK_Sites", item2.Key);
			q.AddInputParameter("@Start", StartDate);
			q.AddInputParameter("@End", EndDate);

			DataTable			dt = q.Run();
			q.Close();

			foreach (DataRow dr in dt.Rows)
			{
				PKListItem		item = new PKListItem(dr, dr["Name"] as string);
				cb.Items.Add(item);
			}
			if (cb.Items.Count > 0)
			{
				cb.Enabled = true;
				cb.SelectedIndex = 0;
				cb.Enabled = true;
				rb.Enabled = true;
			}
			else
			{
				cb.Enabled = false;
				cb.Enabled = false;
				rb.Enabled = false;
			}
		}
		/// <summary>
		/// Each handler loads the next level before checking its own radio button, so when a
		/// selection cascades downward the outermost handler, the level the user changed, checks
		/// its button last and that one stays checked, since radio buttons in one container are
		/// mutually exclusive.
		/// </summary>
		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadClients();
			rb_Division.Checked = true;
		}
		private void cb_Client_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadContracts();
			rb_Client.Checked = true;
		}
		private void cb_Contract_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadSites();
			rb_Contract.Checked = true;
		}
		private void cb_Site_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadPosts();
			rb_Site.Checked = true;
		}
		private void cb_Post_SelectedIndexChanged(object sender, EventArgs e)
		{
			rb_Post.Checked = true;
		}
		private void RemoveDuplicates()
		{
		}
		/// <summary>
		/// Scopes selection to the user's edit permissions. If any of them spans all divisions,
		/// every division in the combo list is selected and the method returns without looking at
		/// narrower permissions.
		/// </summary>
		private void DoSelectByPerms()
		{
			foreach (Permission p in mPerms)
			{
				if ((p.Perms & Permission.EPermissions.eEdit) != 0 && p.AllDivisions)
				{
					foreach (PKListItem item in cb_Division.Items)
					{
						DoSelectByDivision(item.Key);
					}
					RemoveDuplicates();
					return;
				}
			}

			// Otherwise each edit permission contributes at its narrowest level: post first, then
			// site, contract, client and finally division. Overlapping permissions can add the
			// same shift key to mShifts more than once.
			foreach (Permission p in mPerms)
			{
				if ((p.Perms & Permission.EPermissions.eEdit) != 0)
				{
					if (p.Post != null)
						DoSelectByPost(p.Post);
					else if (p.Site != null)
						DoSelectBySite(p.Site);
					else if (p.Contract != null)
						DoSelectByContract(p.Contract);
					else if (p.Client != null)
						DoSelectByClient(p.Client);
					else if (p.Division != null)
						DoSelectByDivision(p.Division);
				}
			}
			RemoveDuplicates();
		}
		/// <summary>
		/// Appends to mShifts every shift on the given post whose date range overlaps
		/// StartDate..EndDate; mShifts must already exist, as GetShifts ensures.
		/// </summary>
		private void DoSelectByPost(PrimaryKey inKey)
		{
			string				cmd = "SELECT DISTINCT sch_shifts.PK_Index FROM sch_shifts " +
								     "WHERE sch_shifts.FK_Posts=@PrimaryKey " +
									 "  AND sch_shifts.StartDate<=@End AND (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>=@Start)";
			Query				q = new Query(mConnMgr, cmd, "sch_actualshifts", false);

			q.AddInputParameter("@PrimaryKey", inKey);
			q.AddInputParameter("@Start", StartDate);
			q.AddInputParameter("@End", EndDate);

			foreach (DataRow row in q.Run().Rows)
			{
				PrimaryKey		pk = new PrimaryKey(row, "PK_Index", PrimaryKey.EOwner.eUnknown);

				mShifts.Add(pk);
			}
		}
		/// <summary>
		/// Like DoSelectByPost but covers all posts of a site, and each post must also overlap the
		/// window.
		/// </summary>
		private void DoSelectBySite(PrimaryKey inKey)
		{
			string				cmd = "SELECT DISTINCT sch_shifts.PK_Index " +
									    "FROM sch_shifts " +
									    "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
								        "WHERE posts.FK_Sites=@PrimaryKey " +
								        "  AND sch_shifts.StartDate<=@End AND (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>=@Start) " +
								        "  AND posts.StartDate<=@End AND (posts.EndDate IS NULL OR posts.EndDate>=@Start)";
			Query				q = new Query(mConnMgr, cmd, "sch_actualshifts", false);

			q.AddInputParameter("@PrimaryKey", inKey);
			q.AddInputParameter("@Start", StartDate);
			q.AddInputParameter("@End", EndDate);

			foreach (DataRow row in q.Run().Rows)
			{
				PrimaryKey		pk = new PrimaryKey(row, "PK_Index", PrimaryKey.EOwner.eUnknown);

				mShifts.Add(pk);
			}
		}
		/// <summary>
		/// Walks the posts and sites of the contract; shift, post and site must each overlap the
		/// window.
		/// </summary>
		private void DoSelectByContract(PrimaryKey inKey)
		{
			string				cmd = "SELECT DISTINCT sch_shifts.PK_Index " +
										"FROM sch_shifts " +
										"INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
										"INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
										"WHERE sites.FK_Contracts=@PrimaryKey " +
										"  AND sch_shifts.StartDate<=@End AND (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>=@Start) " +
										"  AND posts.StartDate<=@End AND (posts.EndDate IS NULL OR posts.EndDate>=@Start) " +
										"  AND sites.StartDate_<=@End AND (sites.EndDate_ IS NULL OR sites.EndDate_>=@Start)";
			Query				q = new Query(mConnMgr, cmd, "sch_actualshifts", false);

			q.AddInputParameter("@PrimaryKey", inKey);
			q.AddInputParameter("@Start", StartDate);
			q.AddInputParameter("@End", EndDate);

			foreach (DataRow row in q.Run().Rows)
			{
				PrimaryKey		pk = new PrimaryKey(row, "PK_Index", PrimaryKey.EOwner.eUnknown);

				mShifts.Add(pk);
			}
		}
		/// <summary>
		/// Adds the contract level to the chain: shift, post, site and contract must all overlap
		/// the window.
		/// </summary>
		private void DoSelectByClient(PrimaryKey inKey)
		{
			string				cmd = "SELECT DISTINCT sch_shifts.PK_Index " +
									    "FROM sch_shifts " +
									    "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
									    "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
									    "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
								        "WHERE contracts.FK_Clients=@PrimaryKey " +
								          "  AND sch_shifts.StartDate<=@End AND (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>=@Start) " +
								          "  AND posts.StartDate<=@End AND (posts.EndDate IS NULL OR posts.EndDate>=@Start) " +
								          "  AND sites.StartDate_<=@End AND (sites.EndDate_ IS NULL OR sites.EndDate_>=@Start) " +
								          "  AND contracts.StartDate<=@End AND (contracts.EndDate IS NULL OR contracts.EndDate>=@Start)";
			Query				q = new Query(mConnMgr, cmd, "sch_actualshifts", false);

			q.AddInputParameter("@PrimaryKey", inKey);
			q.AddInputParameter("@Start", StartDate);
			q.AddInputParameter("@End", EndDate);

			foreach (DataRow row in q.Run().Rows)
			{
				PrimaryKey		pk = new PrimaryKey(row, "PK_Index", PrimaryKey.EOwner.eUnknown);

				mShifts.Add(pk);
			}
		}
		/// <summary>
		/// Matches a shift when its client, contract or site is assigned to the division, with
		/// every level from shift up to contract overlapping the window.
		/// </summary>
		private void DoSelectByDivision(PrimaryKey inKey)
		{
			string				cmd = "SELECT DISTINCT sch_shifts.PK_Index " +
									    "FROM sch_shifts " +
									    "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
									    "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
									    "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
										"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
										"WHERE        sch_shifts.StartDate<=@End AND (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>=@Start) " +
										"  AND posts.StartDate<=@End AND (posts.EndDate IS NULL OR posts.EndDate>=@Start) " +
										"  AND sites.StartDate_<=@End AND (sites.EndDate_ IS NULL OR sites.EndDate_>=@Start) " +
										"  AND contracts.StartDate<=@End AND (contracts.EndDate IS NULL OR contracts.EndDate>=@Start) " +
										"  AND (clients.FK_Divisions=@FK_Divisions OR contracts.FK_Divisions=@FK_Divisions OR sites.FK_Divisions=@FK_Divisions)";

			Query				q = new Query(mConnMgr, cmd, "sch_actualshifts", false);

			q.AddInputParameter("@FK_Divisions", inKey);
			q.AddInputParameter("@Start", StartDate);
			q.AddInputParameter("@End", EndDate);

			foreach (DataRow row in q.Run().Rows)
			{
				PrimaryKey		pk = new PrimaryKey(row, "PK_Index", PrimaryKey.EOwner.eUnknown);

				mShifts.Add(pk);
			}
		}

		/// <summary>
		/// Rebuilds mShifts from whichever scope radio button is checked; with none checked the
		/// list stays empty and b_Select_Click reports that no shifts matched.
		/// </summary>
		private void GetShifts()
		{
			mShifts = new List<PrimaryKey>();
			if (rb_Perms.Checked)
				DoSelectByPerms();
			else if (rb_Division.Checked)
				DoSelectByDivision((cb_Division.SelectedItem as PKListItem).Key);
			else if (rb_Client.Checked)
				DoSelectByClient((cb_Client.SelectedItem as PKListItem).Key);
			else if (rb_Contract.Checked)
				DoSelectByContract((cb_Contract.SelectedItem as PKListItem).Key);
			else if (rb_Site.Checked)
				DoSelectBySite((cb_Site.SelectedItem as PKListItem).Key);
			else if (rb_Post.Checked)
				DoSelectByPost((cb_Post.SelectedItem as PKListItem).Key);
		}
		/// <summary>
		/// The steps run in a fixed order because each reads what the previous one left in mData:
		/// projected items, then actual shifts merged in, then permanent-assignment employees, then
		/// phone numbers for employees now known, and finally sorting, filtering and printing.
		/// </summary>
		private void b_Select_Click(object sender, EventArgs e)
		{
			mData = new List<DLData>();

			GetShifts();
			// Stopping on an empty list also keeps the FK_Shifts OR lists built in GetAssignments
			// and GetActualShifts from being empty.
			if (mShifts == null || mShifts.Count == 0)
			{
				MessageBox.Show(this, SchedulingLocalization.s_NoShiftsCriteria, SchedulingLocalization.s_DispatchLog);
				return;
			}

			GetAssignments();
			GetActualShifts();
			GetPermanentAssignments();
			GetPhoneNumbers();
			PrintReport();
		}
		/// <summary>
		/// Loads actual shift records for the selected shifts and either merges each into a
		/// projected item or adds it as a new item.
		/// </summary>
		private void GetActualShifts()
		{
			string	cmd = "SELECT sch_actualshifts.FK_Assignments AS ASSKey, sch_actualshifts.Status," +
							"sch_actualshifts.PK_Index AS ASKey, sch_actualshifts.FK_Employees," +
							"sch_actualshifts.ScheduledStart, sch_actualshifts.ScheduledEnd, sch_actualshifts.OrigStart," +
							"sch_actualshifts.ActualStart, sch_actualshifts.ActualEnd," +
							"employees.PK_Index AS EmpKey, employees.FirstName, employees.LastName, employees.EmployeeID " +
							"FROM sch_actualshifts " +
							  "LEFT JOIN employees ON sch_actualshifts.FK_Employees=employees.PK_Index " +
							"WHERE ScheduledStart>=@Start AND ScheduledEnd<=@End AND (";
			bool				empty = true;
			foreach (PrimaryKey pk in mShifts)
			{
				if (empty)
					cmd += "FK_Shifts=" + pk.Index;
				else
					cmd += " OR FK_Shifts=" + pk.Index;
				empty = false;
			}
			cmd += ")";

			Query		q = new Query(mConnMgr, cmd, "sch_actualshifts", false);

			q.AddInputParameter("@Start", StartDate);
			// The upper bound is two days past EndDate, so a shift scheduled on EndDate that runs
			// past midnight still qualifies; with StartDate June 3 and EndDate June 4 the bound is
			// June 6.
			q.AddInputParameter("@End", EndDate.AddDays(2));

			// Get all ASSs occurring on the day we're interested in.
			DataTable	dt = q.Run();
			q.Close();
			foreach (DataRow dr in dt.Rows)
			{
				//Check if ASS is assigned.
				DateTime	start = (DateTime)dr["ScheduledStart"];
				DateTime	end = (DateTime)dr["ScheduledEnd"];
				// A moved shift keeps its original start in OrigStart; matching on that date lets
				// a rescheduled shift replace the projection for the day it originally belonged
				// to.
				DateTime	orig = dr.IsNull("OrigStart") ? start : (DateTime)dr["OrigStart"];
				ActualShift.EStatus status = (ActualShift.EStatus)(byte)dr["Status"];
				bool		addShift = true;

				// See if one of the dlData items contains this shift.
				if (!dr.IsNull("ASSKey"))
				{
					PrimaryKey	assKey = new PrimaryKey(dr, "ASSKey", PrimaryKey.EOwner.eUnknown);

					// Claims the first projected item with the same assignment and the same
					// original date that has no actual shift yet; the ASKey null test keeps two
					// actual records from landing on one projection, and the projected times are
					// replaced by the scheduled ones.
					foreach (DLData item in mData)
						if (assKey == item.AssKey)
							if (item.Start.Date == orig.Date)
								if (item.ASKey == null)
								{
									item.ASKey = new PrimaryKey(dr, "ASKey", PrimaryKey.EOwner.eUnknown);
									if (!dr.IsNull("EmpKey"))
									{
										item.EmpKey = new PrimaryKey(dr, "EmpKey", PrimaryKey.EOwner.eUnknown);
										item.EmployeeID = dr["EmployeeID"] as string; 
										item.FirstName = dr["FirstName"] as string; 
										item.LastName = dr["LastName"] as string;
									}
									item.Status = status;
									item.Start = (DateTime)dr["ScheduledStart"];
									item.End = (DateTime)dr["ScheduledEnd"];
									if (!dr.IsNull("ActualStart"))
										item.AStart = (DateTime)dr["ActualStart"];
									if (!dr.IsNull("ActualEnd"))
										item.AEnd = (DateTime)dr["ActualEnd"];
									addShift = false;
									break;									
								}
				}

				// Reached when the row has no assignment or no projection was free; the new item
				// gets no AssKey, so GetPermanentAssignments leaves it alone, and "<temp>" fills
				// the assignment column.
				if (addShift)
				{
					DLData	item = new DLData();

					// Add shift since no dlData item had this assignment on this date.
					item.ASKey = new PrimaryKey(dr, "ASKey", PrimaryKey.EOwner.eUnknown);
					item.Assignment = "<temp>";		// only used for sorting.
					item.AssKey = null;
					if (!dr.IsNull("EmpKey"))
						item.EmpKey = new PrimaryKey(dr, "EmpKey", PrimaryKey.EOwner.eUnknown);
					item.EmployeeID = dr["EmployeeID"] as string; 
					item.FirstName = dr["FirstName"] as string; 
					item.LastName = dr["LastName"] as string;
					item.Status = status;
					item.Start = start;
					item.End = end;
					if (!dr.IsNull("ActualStart"))
						item.AStart = (DateTime)dr["ActualStart"];
					if (!dr.IsNull("ActualEnd"))
						item.AEnd = (DateTime)dr["ActualEnd"];

					// Fetches names and keys of the shift's post, site, contract and client with
					// one query per such row; PINs are not selected, so SitePIN and PostPIN stay
					// null for these items.
					string	cmd2 = "SELECT sch_shifts.Name AS Shift, sch_shifts.PK_Index AS ShiftKey, sch_shifts.DOW," +
											"sch_shifts.StartDate, sch_shifts.StartTime, sch_shifts.EndDate, sch_shifts.EndTime," +
										"posts.Name AS Post, posts.PK_Index AS PostKey," +
										"sites.Name AS Site, sites.PK_Index AS SiteKey," +
										"contracts.Name AS Contract, contracts.PK_Index AS ContractKey," +
										"clients.Name AS Client, clients.PK_Index AS ClientKey " +
									 "FROM sch_actualshifts " +
									 "INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
									 "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
									 "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
									 "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
									 "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
								     "WHERE sch_actualshifts.PK_Index=@PK_Index";
					Query		q2 = new Query(mConnMgr, cmd2, "sch_actualshifts", false);

					q2.AddInputParameter("@PK_Index", item.ASKey);
					DataTable	dt2 = q2.Run();
					q2.Close();
					DataRow		row = dt2.Rows[0];
					item.Client = row["Client"] as string;
					item.ClientKey = new PrimaryKey(row, "ClientKey", PrimaryKey.EOwner.eUnknown);
					item.Contract = row["Contract"] as string;
					item.ContractKey = new PrimaryKey(row, "ContractKey", PrimaryKey.EOwner.eUnknown);
					item.Site = row["Site"] as string;
					item.SiteKey = new PrimaryKey(row, "SiteKey", PrimaryKey.EOwner.eUnknown);
					item.Post = row["Post"] as string;
					item.PostKey = new PrimaryKey(row, "PostKey", PrimaryKey.EOwner.eUnknown);
					item.Shift = row["Shift"] as string;
					item.ShiftKey = new PrimaryKey(row, "ShiftKey", PrimaryKey.EOwner.eUnknown);

					mData.Add(item);
				}
			}
		}
		/// <summary>
		/// Fills in the employee for projected items that still have no actual shift and are not
		/// cancelled, using active permanent assignments that overlap StartDate through the day
		/// after EndDate.
		/// </summary>
		private void GetPermanentAssignments()
		{
			string	cmd = "SELECT sch_permassignments.FK_Employees, sch_permassignments.DOW," +
							"sch_permassignments.StartDate, sch_permassignments.EndDate,sch_permassignments.FK_Assignments, " +
							"sch_assignments.FK_Shifts," +
							"employees.FirstName, employees.LastName, employees.EmployeeID, employees.PK_Index AS EmpKey " +
							"FROM sch_permassignments " +
							"INNER JOIN sch_assignments ON sch_permassignments.FK_Assignments=sch_assignments.PK_Index " +
							"LEFT JOIN employees ON sch_permassignments.FK_Employees=employees.PK_Index " +
							"WHERE sch_permassignments.Active=@Active AND StartDate<=@EndDate " +
							"  AND (EndDate IS NULL OR EndDate>=@StartDate)";

			Query		q = new Query(mConnMgr, cmd, "sch_permassignments", false);

			q.AddInputParameter("@Active", true);
			q.AddInputParameter("@StartDate", StartDate);
			q.AddInputParameter("@EndDate", EndDate.AddDays(1));

			DataTable	dt = q.Run();
			q.Close();

			foreach (DLData item in mData)
			{
				// Projected items still carry status zero here, so the cancelled test passes for
				// all of them; the first permanent assignment matching assignment, weekday and
				// date range wins and the inner loop breaks.
				if (item.ASKey == null && (item.Status & ActualShift.EStatus.eCancelled) == 0)	// Don't fiddle with real shifts or cancelled shifts
					foreach (DataRow dr in dt.Rows)
					{
						if (item.AssKey == (long)dr["FK_Assignments"])
						{
							if (Shift.Includes((Shift.EDOW)(int)dr["DOW"], item.Start.DayOfWeek))
							{
								DateTime	start = (DateTime)dr["StartDate"];
								// A permanent assignment with no end date is treated as ending the
								// day after EndDate, which is later than the start of every
								// projected item.
								DateTime	end = dr.IsNull("EndDate") ? EndDate.AddDays(1) : (DateTime)dr["EndDate"];

								if (item.Start <= end && item.Start >= start)
								{
									item.Status = ActualShift.EStatus.eAssigned;
									item.EmpKey = new PrimaryKey(dr, "EmpKey", PrimaryKey.EOwner.eUnknown);
									item.EmployeeID = dr["EmployeeID"] as string;
									item.FirstName = dr["FirstName"] as string;
									item.LastName = dr["LastName"] as string;
									break;
								}
							}
						}
					}
			}
		}
		/// <summary>
		/// Expands each assignment of the selected shifts into one item per matching weekday in the
		/// report window. The dates used are the shift's StartDate and EndDate, with a missing end
		/// taken as EndDate, clipped to StartDate..EndDate.
		/// </summary>
		private void GetAssignments()
		{
			string	cmd = "SELECT sch_assignments.PK_Index, sch_assignments.Name AS Assignment," +
							"sch_shifts.Name AS Shift, sch_shifts.PK_Index AS ShiftKey, sch_shifts.DOW," +
								"sch_shifts.StartDate, sch_shifts.StartTime, sch_shifts.EndDate, sch_shifts.EndTime," +
							"posts.Name AS Post, posts.PK_Index AS PostKey, posts.PIN AS PostPIN," +
							"sites.Name AS Site, sites.PK_Index AS SiteKey, sites.PIN AS SitePIN," +
							"contracts.Name AS Contract, contracts.PK_Index AS ContractKey," +
							"clients.Name AS Client, clients.PK_Index AS ClientKey " +
						  "FROM sch_assignments " +
						  "INNER JOIN sch_shifts ON sch_assignments.FK_Shifts=sch_shifts.PK_Index " +
						  "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
						  "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
						  "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
						  "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
						  "WHERE ";
			// The WHERE clause holds only this OR list, so any condition appended after it would
			// need parentheses around the list.
			bool		empty = true;
			foreach (PrimaryKey pk in mShifts)
			{
				if (empty)
					cmd += "FK_Shifts=" + pk.Index;
				else
					cmd += " OR FK_Shifts=" + pk.Index;
				empty = false;
			}

			Query		q3 = new Query(mConnMgr, cmd, "sch_assignments", false);

			DataTable	dt = q3.Run();
			q3.Close();
			foreach (DataRow dr in dt.Rows)
			{
				DateTime	assStart = (DateTime)dr["StartDate"];
				DateTime	assEnd = dr.IsNull("EndDate") ? EndDate : (DateTime)dr["EndDate"];

				// Skips shifts whose date range does not touch the window at all.
				if (assEnd >= StartDate && assStart <= EndDate)
				{
					Shift.EDOW	dow = (Shift.EDOW)(int)dr["DOW"];
					DateTime	start = assStart > StartDate ? assStart : StartDate;
					DateTime	end = assEnd < EndDate ? assEnd : EndDate;

					// Both branches advance one day, so the loop runs once per day from start to
					// end inclusive; for a window of June 3 to June 4 and a shift active
					// throughout, it visits June 3 and June 4 and adds an item for each day in the
					// weekday mask.
					while (start <= end)
					{
						if (!Shift.Includes(dow, start.DayOfWeek))
							start = start.AddDays(1);
						else
						{
							DLData	item = new DLData();

							item.Assignment = dr["Assignment"] as string;
							item.AssKey = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
							item.Client = dr["Client"] as string;
							item.ClientKey = new PrimaryKey(dr, "ClientKey", PrimaryKey.EOwner.eUnknown);
							item.Contract = dr["Contract"] as string;
							item.ContractKey = new PrimaryKey(dr, "ContractKey", PrimaryKey.EOwner.eUnknown);
							item.Site = dr["Site"] as string;
							item.SitePIN = dr["SitePIN"] as string;
							item.SiteKey = new PrimaryKey(dr, "SiteKey", PrimaryKey.EOwner.eUnknown);
							item.Post = dr["Post"] as string;
							item.PostPIN = dr["PostPIN"] as string;
							item.PostKey = new PrimaryKey(dr, "PostKey", PrimaryKey.EOwner.eUnknown);
							item.Shift = dr["Shift"] as string;
							item.ShiftKey = new PrimaryKey(dr, "ShiftKey", PrimaryKey.EOwner.eUnknown);
							// Times are added to the day value; when the end is not after the
							// start the shift crosses midnight and ends the next day, so StartTime
							// 22:00 and EndTime 06:00 on June 3 give June 3 22:00 to June 4 06:00,
							// and equal times give a 24-hour shift.
							item.Start = start.Add((TimeSpan)dr["StartTime"]);
							item.End = start.Add((TimeSpan)dr["EndTime"]);
							if (item.End <= item.Start)		// Shifts shouldn't ever change days.
								item.End = item.End.AddDays(1);

							mData.Add(item);
							start = start.AddDays(1);
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds each employee's phone list once and copies it to every item whose EmpKey compares
		/// equal, so later items for the same employee skip the query.
		/// </summary>
		private void GetPhoneNumbers()
		{
			string		cmd = "SELECT Number, Descr FROM phonenums WHERE FK_Employees=@FK_Employees ORDER BY Descr, Number";
			Query		q = new Query(mConnMgr, cmd, "phonenums", false);

			foreach (DLData dl in mData)
			{
				if (dl.EmpKey != null && dl.PhoneNums == null)
				{
					// One Query object is reset with the same command for each employee and closed
					// once after the loop.
					q.Reset(cmd);
					q.AddInputParameter("@FK_Employees", dl.EmpKey);
					DataTable	dt = q.Run();
					string		value = "";
					bool		first = true;

					foreach (DataRow dr in dt.Rows)
					{
						// Lines take the form "Descr: number" separated by newlines, ordered by
						// description then number; an employee with no numbers gets an empty
						// string, which is not null and so stops the item being queried again.
						if (first)
							value = string.Format("{0}: {1}", dr["Descr"], PhoneNumFilter.Format(dr["Number"] as string));
						else
							value += string.Format("\n{0}: {1}", dr["Descr"], PhoneNumFilter.Format(dr["Number"] as string));
						first = false;
					}

					dl.PhoneNums = value;

					foreach (DLData item in mData)
					{
						if (item.PhoneNums == null && item.EmpKey == dl.EmpKey)
							item.PhoneNums = value;
					}
				}
			}
			q.Close();
		}
		/// <summary>
		/// Sorts the items, copies those passing the checkbox filters into a "logs" table, and
		/// hands it to the DispatchLog report.
		/// </summary>
		private void PrintReport()
		{
			mData.Sort(new DLDataComp());

			DataTable	t = new DataTable("logs");
			
			t.Columns.Add("FirstName");
			t.Columns.Add("LastName");
			t.Columns.Add("EmployeeID");
			t.Columns.Add("PhoneNums");
			t.Columns.Add("Client");
			t.Columns.Add("Contract");
			t.Columns.Add("Site");
			t.Columns.Add("SitePIN");
			t.Columns.Add("Post");
			t.Columns.Add("PostPIN");
			t.Columns.Add("Shift");
			t.Columns.Add("Assignment");
			t.Columns.Add("Start", typeof (DateTime));
			t.Columns.Add("End", typeof (DateTime));
			t.Columns.Add("AStart", typeof (DateTime));
			t.Columns.Add("AEnd", typeof (DateTime));

			foreach (DLData item in mData)
			{
				// Cancelled items are dropped unless requested; the two ignore options drop items
				// that started, or ended, before the current moment.
				if (c_IncludeCancels.Checked || (item.Status & ActualShift.EStatus.eCancelled) == 0)
					if (!c_IgnoreStart.Checked || item.Start >= DateTime.Now)
						if (!c_IgnoreEnd.Checked || item.End >= DateTime.Now)
						{
							DataRow		dr = t.NewRow();

							// Only assigned items show the employee; others get blank name columns
							// and a status note in the phone column, where a zero status, a
							// projection nobody claimed, shows as an open shift.
							if ((item.Status & ActualShift.EStatus.eAssigned) != 0)
							{
								dr["FirstName"] = item.FirstName;
								dr["LastName"] = item.LastName;
								dr["EmployeeID"] = item.EmployeeID;
								if (c_UsePhones.Checked)
									dr["PhoneNums"] = item.PhoneNums;
							}
							else
							{
								dr["FirstName"] = "";
								dr["LastName"] = "";
								dr["EmployeeID"] = "";
								if ((item.Status & ActualShift.EStatus.eCleared) != 0 || item.Status == 0)
									dr["PhoneNums"] = "<open shift>";
								else if ((item.Status & ActualShift.EStatus.eCancelled) != 0)
									dr["PhoneNums"] = "<cancelled>";
								else
									dr["PhoneNums"] = "<unknown shift status>";
							}

							dr["Client"] = item.Client;
							dr["Contract"] = item.Contract;
							dr["Site"] = item.Site;
							dr["SitePIN"] = item.SitePIN;
							// The Post column is left blank unless grouping by post is checked.
							if (c_GroupPost.Checked)
								dr["Post"] = item.Post;
							dr["PostPIN"] = item.PostPIN;
							dr["Shift"] = item.Shift;
							dr["Assignment"] = item.Assignment;
							dr["Start"] = item.Start;
							dr["End"] = item.End;
							// Actual times are written only when requested and only where the
							// record had them; otherwise the cells stay empty.
							if (c_IncludeActualTimes.Checked)
							{
								if (item.AStart != null)
									dr["AStart"] = item.AStart.Value;
								if (item.AEnd != null)
									dr["AEnd"] = item.AEnd.Value;
							}

							t.Rows.Add(dr);
						}
			}

			Reports.ReportProxy	report = new Reports.ReportProxy("DispatchLog", t, mConnMgr, true, null, null);

			// A page break before each group header starts every group on a new page.
			if (c_BreakAtPost.Checked)
				report.Sections["GroupHeaderSection1"].SectionFormat.EnableNewPageBefore = true;

			report.DisplayReport(SchedulingLocalization.s_DispatchLog);
		}
	}
}
