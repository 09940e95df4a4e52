/*
 * Edits one scheduled location row (loc_scheduled) for an examiner, or a global reservation when
 * no examiner is given, inside a modal dialog. The constructors pick the mode: load an existing
 * row by key, fill defaults for a new entry, or switch to home-location mode.
 * LoadPreviousLocations fills both split-button dropdowns from loc_previous. Picking from a
 * dropdown or from the PickContractSite dialog sets mLocEntry or mAliasEntry. Save runs its checks
 * in order, writes loc_scheduled, loc_previous and loc_alias, logs an Employee event and closes
 * with OK, while Delete closes with Ignore. The caller then reads Entry, Start, End and
 * LocationInfo from the control values.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using HQ.ActionSys;
using HQ.App;
using HQ.ExaminerLocation;
using HQ.Polygraphs;

namespace HQ.ExaminerLocation;

public partial class EditLocationEntry : Form
{
	/// <summary>
	/// Every query and statement in the dialog runs through this connection manager.
	/// </summary>
	private ConnMgr				mConnMgr;
	/// <summary>
	/// Null means global-reservation mode: home and no-lunch controls are hidden, queries match
	/// FK_Examiner IS NULL, and Entry reports eReservation.
	/// </summary>
	private Examiner?			mExaminer;
	/// <summary>
	/// Null means the row does not exist yet, so Save inserts; Save replaces it with the result of
	/// the write, and GetCurrentHomeLocation can adopt an existing home row's key.
	/// </summary>
	private PrimaryKey?			mEntryKey;
	/// <summary>
	/// Home mode uses whole dates without times, skips the overlap and reservation checks, and
	/// saves the eHome option bit.
	/// </summary>
	private bool				mIsHome = false;
	/// <summary>
	/// Tracks cb_Home index 1 except in home mode; saved as the eOffice option bit.
	/// </summary>
	private bool				mIsOffice = false;
	/// <summary>
	/// Must be set before saving; LocationInfo, Entry and the delete event all dereference it.
	/// </summary>
	private LocationEntry?		mLocEntry;
	private LocationEntry?		mAliasEntry;
	/// <summary>
	/// Key of the loc_alias row; when non-null, Save updates or deletes that row instead of
	/// inserting one.
	/// </summary>
	private PrimaryKey?			mEntryAliasKey;

	/// <summary>
	/// Carried in each dropdown item's Tag. PrevEntryKey is set only for items built from
	/// loc_previous, which lets Save skip re-recording them there.
	/// </summary>
	private class LocationEntry
	{
		public PrimaryKey PrevEntryKey	{ get; set; }
		public string Name				{ get; set; }
		public PrimaryKey Key			{ get; set; }
		public PrimaryKey ClientKey		{ get; set; }
		public PrimaryKey ContractKey	{ get; set; }
		public Contract.EContractType ContractType	{ get; set; }
	}

	/// <summary>
	/// A null examiner gives the reservation mode; a null key prepares a new entry, otherwise the
	/// row is loaded.
	/// </summary>
	public EditLocationEntry(ConnMgr inConnMgr, PrimaryKey inEntryKey)
	{
		InitializeComponent();

		mEntryKey = inEntryKey;
		Setup(inConnMgr, null);

		if (inEntryKey != null)
			LoadData();
		else
			PrepareForNew();
	}

	/// <summary>
	/// LoadData is always called here and uses mEntryKey directly, so this constructor expects a
	/// non-null key.
	/// </summary>
	public EditLocationEntry(ConnMgr inConnMgr, Examiner inExaminer, PrimaryKey inEntryKey)
	{
		InitializeComponent();

		mEntryKey = inEntryKey;
		Setup(inConnMgr, inExaminer);

		LoadData();
	}

	/// <summary>
	/// New entry for an examiner. With inHome the alias option is disabled and the form switches to
	/// home mode.
	/// </summary>
	public EditLocationEntry(ConnMgr inConnMgr, Examiner inExaminer, bool inHome)
	{
		InitializeComponent();

		mIsHome = inHome;
		c_Alias.Enabled = !mIsHome;
		Setup(inConnMgr, inExaminer);

		if (mIsHome)
			SetupForHome(true, false);
		else
			PrepareForNew();
	}

	/// <summary>
	/// Callers set mEntryKey first because the Delete button's visibility is decided from it here.
	/// </summary>
	private void Setup(ConnMgr inConnMgr, Examiner inExaminer)
	{
		mConnMgr		= inConnMgr;
		mExaminer		= inExaminer;

		b_Delete.Visible = mEntryKey != null;

		if (mExaminer == null)
		{
			cb_Home.Visible = false;
			c_NoLunch.Visible = false;
			pb_Reservation.Visible = true;

			Text = "Edit Global Reservation";
			BackColor = Color.Pink;
		}

		LoadPreviousLocations();
	}

	/// <summary>
	/// Built fresh on each read from the current control values, so it reflects whatever was on
	/// screen when the dialog closed.
	/// </summary>
	public LocationWeek.Entry Entry
	{
		get
		{
			return new LocationWeek.Entry()
			{
				EntryKey	= mEntryKey,
				EntryType	= mExaminer == null ? LocationWeek.Entry.EEntryType.eReservation : LocationWeek.Entry.EEntryType.eNormal,
				StartDate	= Start,
				EndDate		= End,
				Comments	= t_Comments.Text,
				Location	= LocationInfo,
			};
		}
	}

	/// <summary>
	/// Requires mLocEntry to be set; the owner comes from the location key itself.
	/// </summary>
	public LocationInfo LocationInfo	                { get { return new LocationInfo(mLocEntry.Key, mLocEntry.Key.Owner, mLocEntry.Name); } }
	/// <summary>
	/// Home mode takes only the calendar day. Otherwise it adds the picker's time of day, so a
	/// selected day with 08:30 on the picker gives that day at 08:30.
	/// </summary>
	public DateTime Start								=> mIsHome ? dt_StartDate.SelectionStart.Date : dt_StartDate.SelectionStart.Date.Add(dt_StartTime.Value.TimeOfDay);
	public DateTime End									=> mIsHome ? dt_EndDate.SelectionStart.Date : dt_EndDate.SelectionStart.Date.Add(dt_EndTime.Value.TimeOfDay);

	/// <summary>
	/// Lists past locations for this examiner, or the reservation rows when there is no examiner,
	/// limited to active sites on contracts whose status is below eCompleted, sorted by site name.
	/// </summary>
	private void LoadPreviousLocations()
	{
		string	where = mExaminer == null ? "FK_Examiner IS NULL" : "FK_Examiner=@FK_Examiner";

		string s = "SELECT loc_previous.PK_Index AS PrevEntryKey, FK_Location, FO_Location, sites.Name AS SiteName, clients.Name AS ClientName, ContractType,"
					   + "clients.FK_Divisions, divisions.Subcontractor, divisions.Prefix, divisions.Name AS DivName,clients.PK_Index AS ClientKey, contracts.PK_Index AS ContractKey "
					   + "FROM loc_previous "
					   + "INNER JOIN sites ON sites.PK_Index=loc_previous.FK_Location "
					   + "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "
					   + "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index "
					   + "LEFT JOIN divisions ON clients.FK_Divisions=divisions.PK_Index "
					   + "WHERE " + where + " AND sites.Status=@SiteStatus AND contracts.Status<@ContractStatus "
					   + "ORDER BY sites.Name";

		Query q = new Query(mConnMgr, s, "loc_previous", false);

		if (mExaminer != null)
			q.AddInputParameter("@FK_Examiner", mExaminer.ExaminerKey);

		q.AddInputParameter("@SiteStatus", (byte) HQ.Site.EStatus.eActive);
		q.AddInputParameter("@ContractStatus", (byte) Contract.EStatus.eCompleted);

		DataTable dt = q.Run();
		q.Close();

		foreach (DataRow dr in dt.Rows)
		{
			// ContractType is read from the row as a byte before the enum cast.
			Contract.EContractType ct = (Contract.EContractType) (byte) dr["ContractType"];

			string text;
			// The division name is appended only for a subcontractor division, giving for example
			// "Site (Client) [Div]".
			if (!dr.IsNull("FK_Divisions") && Query.ExtractBool(dr, "Subcontractor", false))
				text = $"{dr["SiteName"]} ({dr["ClientName"]}) [{dr["DivName"]}]";
			else
				text = $"{dr["SiteName"]} ({dr["ClientName"]})";

			// Each row gets two separate items with separate LocationEntry objects, one per split
			// button, since a ToolStripItem can belong to only one strip at a time.
			toolstripitem item = new()
			{
				Text				= text,
				Tag					= new LocationEntry()
				{
					PrevEntryKey	= new PrimaryKey(dr, "PrevEntryKey"),
					ContractType	= ct,
					Name			= dr["SiteName"] as string,
					Key				= new PrimaryKey(dr, "FK_Location", (PrimaryKey.EOwner) (int) dr["FO_Location"]),
					ClientKey		= new PrimaryKey(dr, "ClientKey"),
					ContractKey		= new PrimaryKey(dr, "ContractKey")
				}
			};

			b_Location.DropDownItems.Add(item);

			item = new()
			{
				Text				= text,
				Tag					= new LocationEntry()
				{
					PrevEntryKey	= new PrimaryKey(dr, "PrevEntryKey"),
					ContractType	= ct,
					Name			= dr["SiteName"] as string,
					Key				= new PrimaryKey(dr, "FK_Location", (PrimaryKey.EOwner) (int) dr["FO_Location"]),
					ClientKey		= new PrimaryKey(dr, "ClientKey"),
					ContractKey		= new PrimaryKey(dr, "ContractKey")
				}
			};

			b_Alias.DropDownItems.Add(item);
		}
	}

	/// <summary>
	/// Choosing an office-type contract selects cb_Home index 1, whose change handler then sets
	/// mIsOffice unless the form is in home mode.
	/// </summary>
	private void B_Location_DropDowItemClicked(object sender, ToolStripItemClickedEventArgs e)
	{
		mLocEntry = (LocationEntry) e.ClickedItem.Tag;
		l_Location.Text = mLocEntry.Name;

		if (mLocEntry.ContractType == Contract.EContractType.eOffice)
			cb_Home.SelectedIndex = 1;
	}

	/// <summary>
	/// Looks for the examiner's home entry that is current today: the eHome bit is set, Start is on
	/// or before today, and End is null or later than today. Only exactly one match is used; zero
	/// or several rows return (false, false) and change nothing.
	/// </summary>
	private (bool Home, bool HasEndDate) GetCurrentHomeLocation()
	{
		string s = "SELECT loc_scheduled.PK_Index, Start, End, Name FROM loc_scheduled INNER JOIN sites ON sites.PK_Index=FK_Location "
					+ "WHERE FK_Examiner=@FK_Examiner AND (Options & @Home) <> 0 "
					 + "   AND Start<=@Today AND (End IS NULL OR End>@Today)";

		Query q = new Query(mConnMgr, s, "loc_scheduled", false);

		if (mExaminer != null)
			mExaminer.ExaminerKey.AddWhereParms(q, "@FK_Examiner");
		else
			q.AddInputParameter("@FK_Examiner", DBNull.Value);

		q.AddInputParameter("@Today", DateTime.Today);
		q.AddInputParameter("@Home", (int) LocationInfo.EOptions.eHome);
		DataTable dt = q.Run();
		q.Close();

		if (dt.Rows.Count != 1)
			return (false, false);

		DataRow dr = dt.Rows[0];
		// Adopting the found row's key makes the following Save an update of that home row instead
		// of a new insert.
		mEntryKey = new PrimaryKey(dr);

		dt_StartDate.SetDate((DateTime) dr["Start"]);
		l_Location.Text = dr["Name"] as string;

		// A null End means an open-ended home entry, reported as no end date.
		if (dr.IsNull("End"))
			return (true, false);

		dt_EndDate.SetDate((DateTime) dr["End"]);
		return (true, true);
	}

	/// <summary>
	/// setDates resets both calendars to today, overwriting any dates the lookup loaded; without it
	/// they are still reset when no current home row was found.
	/// </summary>
	private void SetupForHome(bool setDates, bool hasEndDate)
	{
		Text = "Edit Home Location";
		b_Location.Text = "Select Home Location...";
		cb_Home.Visible = false;

		bool result = true;

		if (mEntryKey == null)
			(result, hasEndDate) = GetCurrentHomeLocation();

		if (setDates || !result)
		{
			DateTime dt = DateTime.Today;

			dt_StartDate.SetDate(dt);
			dt_EndDate.SetDate(dt);
		}

		// Times are hidden because Start and End ignore them in home mode; the end date is
		// optional and driven by hasEndDate.
		c_EndDate.Visible = true;
		c_EndDate.Checked = hasEndDate;
		dt_EndDate.Enabled = hasEndDate;

		gb_Time.Visible = false;
		b_Availability.Visible = true;

		// Recomputed because GetCurrentHomeLocation may have just set mEntryKey.
		b_Delete.Visible = mEntryKey != null;
	}

	private void SetupForOffice()
	{
		// cb_Home index 1 means office and index 0 normal; the change handler keeps mIsOffice in
		// step.
		cb_Home.SelectedIndex = 1;
	}

	private void SetupForNormal()
	{
		cb_Home.SelectedIndex = 0;
	}

	/// <summary>
	/// Defaults a new entry to tomorrow from 08:00 to 17:00.
	/// </summary>
	private void PrepareForNew()
	{
		DateTime today = DateTime.Today;
		DateTime tomorrow = today.AddDays(1);

		dt_StartDate.SetDate(tomorrow);
		dt_EndDate.SetDate(tomorrow);
		// Setting the picker to midnight tomorrow and then adding hours gives it a value of
		// tomorrow at that hour; only the time of day is used later.
		dt_StartTime.Value = tomorrow;
		dt_StartTime.Value = dt_StartTime.Value.AddHours(8.0);
		dt_EndTime.Value = tomorrow;
		dt_EndTime.Value = dt_EndTime.Value.AddHours(17.0);

		// Keeps past days out of both calendars for new entries.
		dt_StartDate.MinDate = today;
		dt_EndDate.MinDate = today;

		SetupForNormal();
	}

	/// <summary>
	/// Loads the row for mEntryKey. If the query does not return exactly one row, it returns and
	/// the controls keep their designer defaults.
	/// </summary>
	private void LoadData()
	{
		string s = "SELECT Start, End, loc_scheduled.Comments, FK_Location, FO_Location, Options, sites.Name,clients.FK_Divisions, Subcontractor, divisions.Name AS DivName,"
					+ "clients.PK_Index AS ClientKey, contracts.PK_Index AS ContractKey, contracts.ContractType,"
					+ "(SELECT COUNT(*) FROM loc_alias WHERE loc_alias.FK_Location=loc_scheduled.PK_Index) AS Aliases FROM loc_scheduled "
					+ "INNER JOIN sites ON sites.PK_Index=loc_scheduled.FK_Location "
					+ "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "
					+ "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index "
					+ "INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index "
					+ "WHERE " + PrimaryKey.WhereClauseForTable("loc_scheduled");

		Query q = new Query(mConnMgr, s, "loc_scheduled", false);
		mEntryKey.AddWhereParms(q);
		DataTable dt = q.Run();
		q.Close();

		if (dt.Rows.Count != 1)
			return;

		DataRow dr = dt.Rows[0];

		t_Comments.Text = dr["Comments"] as string;

		DateTime dtt = (DateTime) dr["Start"];
		dt_StartDate.SetDate(dtt);
		dt_StartTime.Value = dtt;

		// The end calendar and picker are filled only when End is not null.
		bool endDate = !dr.IsNull("End");

		if (endDate)
		{
			dtt = (DateTime) dr["End"];
			dt_EndDate.SetDate(dtt);
			dt_EndTime.Value = dtt;
		}

		l_Location.Text = Query.ExtractBool(dr, "Subcontractor", false)
			                  ? (string?) $"{dr["Name"]} [{dr["DivName"]}]"
			                  : dr["Name"] as string;

		// Rebuilt without PrevEntryKey, so saving a loaded entry always refreshes loc_previous.
		mLocEntry = new LocationEntry()
		{
			Name = l_Location.Text,
			Key = new PrimaryKey(dr, "FK_Location", (PrimaryKey.EOwner) (int) dr["FO_Location"]),
			ClientKey = new PrimaryKey(dr, "ClientKey"),
			ContractKey = new PrimaryKey(dr, "ContractKey"),
			ContractType = (Contract.EContractType) (byte) dr["ContractType"]
		};

		// Options is a bit set. Home wins over office, and neither bit means a normal entry.
		LocationInfo.EOptions options = (LocationInfo.EOptions) (int) dr["Options"];

		c_NoLunch.Checked = (options & LocationInfo.EOptions.eIgnoreLunch) != 0;
		mIsHome = (options & LocationInfo.EOptions.eHome) != 0;
		mIsOffice = (options & LocationInfo.EOptions.eOffice) != 0;

		if (mIsHome)
			SetupForHome(false, endDate);
		else if (mIsOffice)
			SetupForOffice();
		else
			SetupForNormal();

		// Only the first alias row found is shown and edited.
		if (Query.ExtractBool(dr, "Aliases", false))
		{
			s = "SELECT loc_alias.PK_Index, FK_AliasLoc, FO_AliasLoc, sites.Name,clients.FK_Divisions, Subcontractor, divisions.Name AS DivName,"
				 + "clients.PK_Index AS ClientKey, contracts.PK_Index AS ContractKey, contracts.ContractType "
				 + "FROM loc_alias "
				 + "INNER JOIN sites ON sites.PK_Index=loc_alias.FK_AliasLoc "
				 + "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "
				 + "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index "
				 + "INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index "
				 + "WHERE FK_Location=@FK_Location";

			q = new Query(mConnMgr, s, "loc_scheduled", false);
			mEntryKey.AddWhereParms(q, "@FK_Location");
			dt = q.Run();
			q.Close();

			if (dt.Rows.Count > 0)
			{
				dr = dt.Rows[0];

				l_Alias.Text = Query.ExtractBool(dr, "Subcontractor", false)
					               ? (string?) $"{dr["Name"]} [{dr["DivName"]}]"
					               : dr["Name"] as string;

				mAliasEntry = new LocationEntry
				{
					Name = l_Alias.Text,
					Key = new PrimaryKey(dr, "FK_AliasLoc", (PrimaryKey.EOwner)(int)dr["FO_AliasLoc"]),
					ClientKey = new PrimaryKey(dr, "ClientKey"),
					ContractKey = new PrimaryKey(dr, "ContractKey"),
					ContractType = (Contract.EContractType)(byte)dr["ContractType"]
				};
				mEntryAliasKey = new PrimaryKey(dr);
				// Checking the box fires c_Alias_CheckedChanged, which enables the alias button
				// and shows its label.
				c_Alias.Checked = true;
			}
		}
	}

	private void b_SelectLocation_Click(object sender, EventArgs e)
	{
		// Home mode or a held Shift key opens the picker unfiltered (eUnknown); otherwise only
		// polygraph contracts are listed. The stored ContractType is this filter value, not one
		// read from the chosen site.
		Contract.EContractType ct = mIsHome || Utilities.IsShiftKeyDown() ? Contract.EContractType.eUnknown : Contract.EContractType.ePolygraph;
		PickContractSite picker = new(mConnMgr, ct, PrimaryKey.EOwner.eSite, false);

		if (picker.ShowDialog(this) == DialogResult.Cancel)
			return;

		(PrimaryKey.EOwner owner, PrimaryKey key, string name, _) = picker.Selection;

		// The picker can return other owner types; only sites are accepted.
		if (owner != PrimaryKey.EOwner.eSite)
		{
			MessageBox.Show(this, "You must select a site.", "Invalid Selection",
				            MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		mLocEntry = new LocationEntry()
		{
			Name			= name,
			Key				= new PrimaryKey(key.Index, owner),
			ClientKey		= picker.ClientKey,
			ContractKey		= picker.ContractKey,
			ContractType	= ct
		};

		l_Location.Text = name;
	}

	/// <summary>
	/// Checks run in order: location chosen, alias valid, client restriction, overlap, reservation
	/// conflict. Any failure shows a message and returns with the dialog still open.
	/// </summary>
	private void B_Save_Click(object sender, EventArgs e)
	{
		if (mLocEntry?.Key == null)
		{
			MessageBox.Show(this, "Please select a location before saving.", "Error Saving",
				            MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		if (c_Alias.Checked)
		{
			if (mAliasEntry?.Key == null)
			{
				MessageBox.Show(this, "Please select an alias before saving.", "Error Saving",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Rejects an alias that points at the primary location.
			if (mAliasEntry?.Key == mLocEntry?.Key)
			{
				MessageBox.Show(this, "The alias location may not be the same as the primary location. Either turn off the alias option or select an appropriate location.", "Error Saving",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		if (CheckForClientRestriction())
		{
			MessageBox.Show(this, "This examiner is restricted from conducting examinations for the selected client, contract, or location.", "Error Saving",
				            MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		if (!CheckForOverlap())
		{
			MessageBox.Show(this, "This entry overlaps with another entry. Please update this entry to remove the overlap or Cancel and update/delete the conflicting entry.", "Error Saving",
				MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		// A reservation conflict is allowed only with a trimmed comment of at least 10 characters;
		// "  too soon " trims to 8 and is refused.
		if (CheckForReservationConflict() && t_Comments.Text.Trim().Length < 10)
		{
			MessageBox.Show(this, "This entry conflicts with a global reservation. You must enter a reason for overriding the reservation.", "Error Saving",
				MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		DateTime start = Start;
		DateTime end = End;

		// For example, an office entry with no lunch saves eOffice | eIgnoreLunch.
		LocationInfo.EOptions options = mIsHome ? LocationInfo.EOptions.eHome : 0;

		if (mIsOffice)
			options |= LocationInfo.EOptions.eOffice;

		if (c_NoLunch.Checked)
			options |= LocationInfo.EOptions.eIgnoreLunch;

		bool create = mEntryKey == null;

		// Insert and update share the SET list; only the update gets a WHERE on the entry key.
		string s = create ? "INSERT" : "UPDATE";
		s += " loc_scheduled SET Options=@Options,FK_Examiner=@FK_Examiner, Start=@Start, End=@End, Comments=@Comments,FK_Location=@FK_Location, FO_Location=@FO_Location";

		if (!create)
			s += " WHERE " + PrimaryKey.WhereClause;

		NonQuery q = new NonQuery(mConnMgr, s);

		if (!create)
			mEntryKey.AddWhereParms(q);

		q.AddInputParameter("@Options", (int) options);
		q.AddInputParameter("@FK_Examiner", mExaminer?.ExaminerKey);
		q.AddInputParameter("@Start", start);
		// An unchecked end-date box stores a null End, meaning open-ended.
		q.AddInputParameter("@End", c_EndDate.Checked ? end : null);
		q.AddInputParameter("@Comments", t_Comments.Text);
		q.AddInputParameter("@FK_Location", mLocEntry.Key);
		q.AddInputParameter("@FO_Location", (int) mLocEntry.Key.Owner);

		// The result of Run replaces mEntryKey, and the alias statements and the event below use
		// it as the entry's key.
		mEntryKey = q.Run(mEntryKey);

		// Locations picked from the previous list already have a loc_previous row, so only newly
		// picked ones are recorded.
		if (mLocEntry.PrevEntryKey == null)
		{
			s = "REPLACE loc_previous SET FK_Examiner=@FK_Examiner, FK_Location=@FK_Location, FO_Location=@FO_Location";
			q.Reset(s);
			q.AddInputParameter("@FK_Examiner", mExaminer?.ExaminerKey);
			q.AddInputParameter("@FK_Location", mLocEntry.Key);
			q.AddInputParameter("@FO_Location", (int) mLocEntry.Key.Owner);
			q.Run();
		}

		// Alias sync: checked with no alias row inserts, checked with a row updates, and unchecked
		// with a row deletes it.
		if (c_Alias.Checked)
		{
			if (mEntryAliasKey == null)
			{
				s = "INSERT loc_alias SET FK_Location=@FK_Location, FK_AliasLoc=@FK_AliasLoc, FO_AliasLoc=@FO_AliasLoc";
				q.Reset(s);
				q.AddInputParameter("@FK_Location", mEntryKey);
				q.AddInputParameter("@FK_AliasLoc", mAliasEntry.Key);
				q.AddInputParameter("@FO_AliasLoc", (int) mAliasEntry.Key.Owner);
				mEntryAliasKey = q.Run(mEntryAliasKey);
			}
			else
			{
				s = "UPDATE loc_alias SET FK_Location=@FK_Location, FK_AliasLoc=@FK_AliasLoc, FO_AliasLoc=@FO_AliasLoc WHERE " + PrimaryKey.WhereClause;
				q.Reset(s);
				mEntryAliasKey.AddWhereParms(q);
				q.AddInputParameter("@FK_Location", mEntryKey);
				q.AddInputParameter("@FK_AliasLoc", mAliasEntry.Key);
				q.AddInputParameter("@FO_AliasLoc", (int) mAliasEntry.Key.Owner);
				q.Run();
			}
		}
		else if (mEntryAliasKey != null)
		{
			s = "DELETE FROM loc_alias WHERE " + PrimaryKey.WhereClause;
			q.Reset(s);
			mEntryAliasKey.AddWhereParms(q);
			q.Run();
		}

		q.Close();

		Employee.EEvents ee;

		// The event goes to the examiner's employee key, or for reservations to the employee
		// linked to the current user.
		if (create)
			ee = Employee.EEvents.eExaminerLocationAdded;
		else
			ee = Employee.EEvents.eExaminerLocationChanged;

		Event ev = new(ee, mExaminer?.EmployeeKey ?? mConnMgr.GetLinkedEmployeeKeyForUser())
		{
			Comments = $"Home={mIsHome};Office={mIsOffice};Examiner={mExaminer?.ExaminerKey};Start={Start};End={End};ExaminerName={mExaminer?.FullName};Location={LocationInfo.Name};Comments={t_Comments.Text}"
		};
		ev.SetForeignKey(mEntryKey, PrimaryKey.EOwner.eLocationEntry);
		ev.Save(mConnMgr);

		DialogResult = DialogResult.OK;
		Close();
	}

	/// <summary>
	/// Returns true when any day in the period has a restriction for this examiner on the chosen
	/// client, contract or location. Reservations, with no examiner, are never restricted.
	/// </summary>
	private bool CheckForClientRestriction()
	{
		if (mExaminer?.ExaminerKey == null)
			return false;

		// Steps one day at a time while before End: Mon 08:00 to Wed 17:00 checks Mon, Tue and Wed
		// at 08:00. When Start equals End, no day is checked.
		for (DateTime dt = Start; dt < End; dt = dt.AddDays(1.0))
		{
			if (Restriction.GetRestriction(mConnMgr, dt, mExaminer.UserKey, mExaminer.ExaminerKey,
					mLocEntry.ClientKey, mLocEntry.ContractKey, null, mLocEntry.Key) != null)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true when there is no overlap. Home entries are always accepted.
	/// </summary>
	private bool CheckForOverlap()
	{
		if (mIsHome)
			return true;

		string s = "SELECT PK_Index FROM loc_scheduled WHERE FK_Examiner=@FK_Examiner "
		           + "   AND ((Start<@End AND End>@Start) OR (Start=@Start AND End=@End))";

		// When editing, the entry's own row is excluded so it cannot clash with itself.
		if (mEntryKey != null)
			s += " AND PK_Index<>@PK_Index";

		Query q = new Query(mConnMgr, s, "loc_scheduled", false);

		if (mEntryKey != null)
			mEntryKey.AddWhereParms(q, "@PK_Index");

		q.AddInputParameter("@FK_Examiner", mExaminer?.ExaminerKey);
		q.AddInputParameter("@Start", Start);
		q.AddInputParameter("@End", End);
		DataTable dt = q.Run();
		q.Close();

		return dt.Rows.Count == 0;
	}

	/// <summary>
	/// Returns true when a global reservation overlaps this period at a location whose key and
	/// owner both differ from the chosen one. Reservations and home entries never conflict.
	/// </summary>
	private bool CheckForReservationConflict()
	{
		if (mExaminer == null || mIsHome)
			return false;

		string s = "SELECT PK_Index FROM loc_scheduled WHERE FK_Examiner IS NULL AND FK_Location <> @FK_Location AND FO_Location <> @FO_Location "
		         + "   AND ((Start<@End AND End>@Start) OR (Start=@Start AND End=@End))";

		if (mEntryKey != null)
			s += " AND PK_Index<>@PK_Index";

		Query q = new Query(mConnMgr, s, "loc_scheduled", false);

		if (mEntryKey != null)
			mEntryKey.AddWhereParms(q, "@PK_Index");

		q.AddInputParameter("@FK_Examiner", mExaminer.ExaminerKey);
		q.AddInputParameter("@Start", Start);
		q.AddInputParameter("@End", End);
		q.AddInputParameter("@FK_Location", mLocEntry.Key);
		q.AddInputParameter("@FO_Location", (int) mLocEntry.Key.Owner);
		DataTable dt = q.Run();
		q.Close();

		return dt.Rows.Count != 0;
	}

	private void Dt_StartDate_DateChanged(object sender, DateRangeEventArgs e)
	{
		// Keeps the end calendar from going before the start date.
		dt_EndDate.MinDate = dt_StartDate.SelectionStart;
	}

	private void B_Availability_Click(object sender, EventArgs e)
	{
		Availability a = new Availability(mConnMgr, mExaminer.EmployeeKey);
		a.ShowDialog(this);
	}

	private void C_EndDate_CheckedChanged(object sender, EventArgs e)
	{
		dt_EndDate.Enabled = c_EndDate.Checked;
	}

	/// <summary>
	/// Asks for confirmation with No as the default, deletes the entry and its alias rows, logs the
	/// deletion, and closes with Ignore so the caller can tell a delete from a save.
	/// </summary>
	private void B_Delete_Click(object sender, EventArgs e)
	{
		if (mEntryKey == null)
			return;

		if (MessageBox.Show(this, "Are you sure that you want to delete this location entry?", "Delete Entry?",
			                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			return;

		string s = "DELETE FROM loc_scheduled WHERE " + PrimaryKey.WhereClause;
		NonQuery q = new NonQuery(mConnMgr, s);
		mEntryKey.AddWhereParms(q);
		q.Run();

		if (mEntryAliasKey != null)
		{
			s = "DELETE FROM loc_alias WHERE FK_Location=@FK_Location";
			q.Reset(s);
			q.AddInputParameter("@FK_Location", mEntryKey);
			q.Run();
		}

		q.Close();

		Event ev = new(Employee.EEvents.eExaminerLocationDeleted, mExaminer?.EmployeeKey ?? mConnMgr.GetLinkedEmployeeKeyForUser())
		{
			Comments = $"Home={mIsHome};Office={mIsOffice};Examiner={mExaminer?.ExaminerKey};Start={Start};End={End};ExaminerName={mExaminer?.FullName};Location={LocationInfo.Name};Comments={t_Comments.Text}"
		};
		// Reads mLocEntry, so it relies on LoadData having built it for the loaded row.
		ev.SetForeignKey(mLocEntry.Key, mLocEntry.Key.Owner);
		ev.Save(mConnMgr);

		DialogResult = DialogResult.Ignore;
		Close();
	}

	private void cb_Home_SelectedIndexChanged(object sender, EventArgs e)
	{
		// In home mode the office choice is ignored.
		if (mIsHome)
			return;

		mIsOffice = cb_Home.SelectedIndex == 1;
	}

	private void c_Alias_CheckedChanged(object sender, EventArgs e)
	{
		b_Alias.Enabled = c_Alias.Checked;
		l_Alias.Visible = c_Alias.Checked;
	}

	/// <summary>
	/// Same picker rules as the location button, but it fills the alias entry.
	/// </summary>
	private void b_Alias_Click(object sender, EventArgs e)
	{
		Contract.EContractType ct = mIsHome || Utilities.IsShiftKeyDown() ? Contract.EContractType.eUnknown : Contract.EContractType.ePolygraph;
		PickContractSite picker = new(mConnMgr, ct, PrimaryKey.EOwner.eSite, false);

		if (picker.ShowDialog(this) == DialogResult.Cancel)
			return;

		(PrimaryKey.EOwner owner, PrimaryKey key, string name, _) = picker.Selection;

		if (owner != PrimaryKey.EOwner.eSite)
		{
			MessageBox.Show(this, "You must select a site.", "Invalid Selection",
				MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		mAliasEntry = new LocationEntry()
		{
			Name			= name,
			Key				= new PrimaryKey(key.Index, owner),
			ClientKey		= picker.ClientKey,
			ContractKey		= picker.ContractKey,
			ContractType	= ct
		};

		l_Alias.Text = name;
	}
	/// <summary>
	/// Uses the alias copy of the previous-location item, which includes its PrevEntryKey.
	/// </summary>
	private void b_Alias_DropDowItemClicked(object sender, ToolStripItemClickedEventArgs e)
	{
		mAliasEntry = (LocationEntry) e.ClickedItem.Tag;
		l_Alias.Text = mAliasEntry.Name;
	}
}
