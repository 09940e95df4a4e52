/*
 * A dialog that records a vacancy for one assignment at a site, or edits an existing vacancy. In
 * add mode the post, shift and assignment lists load in a cascade, each filtered by its parent's
 * selection and, for posts and shifts, by the chosen dates. Each load selects a requested key or
 * else the first entry, then loads the next list. In edit mode mVacancyKey is set first, so the
 * cascade loaders return at once and the three lists hold only the stored names, disabled. Saving
 * first checks other vacancies on the same assignment for overlapping dates and days, then inserts
 * or updates the row and closes with OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.HR
{
	public class AddVacancy : Form
	{
		/// <summary>
		/// Shared by every query the form runs.
		/// </summary>
		private ConnMgr			mConnMgr		= null;
		/// <summary>
		/// Set only by the add constructor and read only by LoadPosts; in edit mode it stays null,
		/// which is never reached because LoadPosts returns early.
		/// </summary>
		private PrimaryKey		mSiteKey		= null;
		/// <summary>
		/// Null means add mode. A non-null value makes LoadPosts, LoadShifts and LoadAssignments
		/// return early and makes b_Add_Click update instead of insert. In add mode it receives the
		/// new key after a successful save.
		/// </summary>
		private PrimaryKey		mVacancyKey		= null;

		#region Form Stuff
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cb_Assignment;
		private System.Windows.Forms.Label l_Site;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button b_Weekends;
		private System.Windows.Forms.Button b_Weekdays;
		private System.Windows.Forms.Button b_AllDays;
		private System.Windows.Forms.CheckBox c_Saturday;
		private System.Windows.Forms.CheckBox c_Sunday;
		private System.Windows.Forms.CheckBox c_Friday;
		private System.Windows.Forms.CheckBox c_Thursday;
		private System.Windows.Forms.CheckBox c_Wednesday;
		private System.Windows.Forms.CheckBox c_Tuesday;
		private System.Windows.Forms.CheckBox c_Monday;
		private System.Windows.Forms.MonthCalendar dt_Start;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.MonthCalendar dt_End;
		private System.Windows.Forms.CheckBox c_EndDate;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.ComboBox cb_Post;
		private System.Windows.Forms.ComboBox cb_Shift;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		/// <summary>
		/// Add mode: the given post, shift and assignment keys, any of which may be null, are the
		/// preferred selections once the lists load.
		/// </summary>
		public AddVacancy(ConnMgr inConnMgr, PrimaryKey inSiteKey, PrimaryKey inPostKey,
							PrimaryKey inShiftKey, PrimaryKey inAssignmentKey, DateTime inStartDate)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			// Must be set before the date calendars change, because a date change reloads posts
			// filtered on this site.
			mSiteKey = inSiteKey;

			// Set the days of week
			if (inStartDate < DateTime.Today)
				inStartDate = DateTime.Today;
			else
			switch (inStartDate.DayOfWeek)
			{
				case DayOfWeek.Sunday:		c_Sunday.Checked	= true; break;
				case DayOfWeek.Monday:		c_Monday.Checked	= true; break;
				case DayOfWeek.Tuesday:		c_Tuesday.Checked	= true; break;
				case DayOfWeek.Wednesday:	c_Wednesday.Checked	= true; break;
				case DayOfWeek.Thursday:	c_Thursday.Checked	= true; break;
				case DayOfWeek.Friday:		c_Friday.Checked	= true; break;
				case DayOfWeek.Saturday:	c_Saturday.Checked	= true; break;
			}
			
			// Both calendars start on the same single day, so the end filter equals the start
			// until the user picks an end date.
			dt_Start.SelectionStart = dt_Start.SelectionEnd = inStartDate;
			dt_End.SelectionStart = dt_End.SelectionEnd = inStartDate;

			LoadSite();
			// Passes the caller's keys so the cascade can select them; LoadData only substitutes
			// current selections for keys that are null.
			LoadData(inPostKey, inShiftKey, inAssignmentKey);
		}
		
		/// <summary>
		/// Make this form behave as an edit form
		/// </summary>
		public AddVacancy(ConnMgr inConnMgr, PrimaryKey inVacancyKey)
		{
			// Edit mode: mSiteKey stays null and only the stored vacancy is shown.
			InitializeComponent();

			Text = "Edit Vacancy";
			b_Add.Text = "Save";

			mConnMgr = inConnMgr;
			// Set before LoadVacancy so that any reload triggered by filling the lists or
			// calendars stops at the early returns instead of replacing the stored values.
			mVacancyKey = inVacancyKey;
			LoadVacancy();
		}

		/// <summary>
		/// After an OK result in add mode this holds the key returned for the new row; in edit mode
		/// it is the key passed in.
		/// </summary>
		public PrimaryKey VacanyKey
		{
			get { return mVacancyKey; }
		}

		private void LoadVacancy()
		{
			// {0} receives PrimaryKey.WhereClause and AddWhereParms supplies its values. The LEFT
			// JOINs keep the vacancy row even when a linked assignment, shift, post or site is
			// missing; the name columns are then null.
			string sql = @"
SELECT sch_vacancies.*, 
	sch_assignments.Name AS AssignmentName,
	posts.Name AS PostName,
	sch_shifts.Name AS ShiftName,
	sites.Name AS SiteName
FROM sch_vacancies
LEFT JOIN sch_assignments ON sch_vacancies.FK_Assignments=sch_assignments.PK_Index
LEFT JOIN sch_shifts ON sch_assignments.FK_Shifts=sch_shifts.PK_Index
LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index
LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index
WHERE sch_vacancies.{0}";
			Query q = new Query(mConnMgr, 
				String.Format(sql, PrimaryKey.WhereClause), "sch_vacancies", false);
			mVacancyKey.AddWhereParms(q);
			DataTable dt = q.Run();
			q.Close();
			// With no matching row the form keeps its designer defaults.
			if (dt.Rows.Count == 0)
				return;

			DataRow m = dt.Rows[0];
			
			t_Comments.Text = m["Comments"] as string;
			l_Site.Text = m["SiteName"] as string;
			// Each list gets one name-only item, selected and disabled, so post, shift and
			// assignment cannot be changed while editing.
			cb_Post.Items.Add(new PKListItem(m["PostName"] as string));
			cb_Post.SelectedIndex = 0;
			cb_Post.Enabled = false;
			cb_Shift.Items.Add(new PKListItem<Shift.EDOW>(m["ShiftName"] as string));
			cb_Shift.SelectedIndex = 0;
			cb_Shift.Enabled = false;
			cb_Assignment.Items.Add(new PKListItem(m["AssignmentName"] as string));
			cb_Assignment.SelectedIndex = 0;
			cb_Assignment.Enabled = false;
			dt_Start.SelectionStart = dt_Start.SelectionEnd = (DateTime)m["StartDate"];
			if (!m.IsNull("EndDate"))
				dt_End.SelectionStart = dt_End.SelectionEnd = (DateTime)m["EndDate"];

			// DOW is stored as an int bit mask; each box is checked when its day's bit is set.
			Shift.EDOW dow = (Shift.EDOW)(int)m["DOW"];
			c_Sunday.Checked    = ( (Shift.EDOW.eSunday & dow) != 0);
			c_Monday.Checked    = ( (Shift.EDOW.eMonday & dow) != 0);
			c_Tuesday.Checked   = ( (Shift.EDOW.eTuesday & dow) != 0);
			c_Wednesday.Checked = ( (Shift.EDOW.eWednesday & dow) != 0);
			c_Thursday.Checked  = ( (Shift.EDOW.eThursday & dow) != 0);
			c_Friday.Checked    = ( (Shift.EDOW.eFriday & dow) != 0);
			c_Saturday.Checked  = ( (Shift.EDOW.eSaturday & dow) != 0);
		}

		private void LoadSite()
		{
			string sql = "SELECT Name FROM sites WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, sql, "sites", false);
			mSiteKey.AddWhereParms(q);
			DataTable dt = q.Run();
			q.Close();
			// Anything other than exactly one row leaves the site label unchanged.
			if (dt.Rows.Count != 1)
				return;

			l_Site.Text = dt.Rows[0]["Name"] as string;
		}

		/// <summary>
		/// Called by the date handlers with null keys; reusing the current selections keeps the
		/// user's choices when the lists are rebuilt, provided those items still pass the new date
		/// filter.
		/// </summary>
		private void LoadData(PrimaryKey inPostKey, PrimaryKey inShiftKey, PrimaryKey inAssignmentKey)
		{
			if (inPostKey == null && cb_Post.SelectedItem != null)
				inPostKey = ((PKListItem)cb_Post.SelectedItem).Key;
			if (inShiftKey == null && cb_Shift.SelectedItem != null)
				inShiftKey = ((PKListItem)cb_Shift.SelectedItem).Key;
			if (inAssignmentKey == null && cb_Assignment.SelectedItem != null)
				inAssignmentKey = ((PKListItem)cb_Assignment.SelectedItem).Key;
			LoadPosts(inPostKey, inShiftKey, inAssignmentKey);
		}

		private void LoadPosts(PrimaryKey inPostKey, PrimaryKey inShiftKey, PrimaryKey inAssignmentKey)
		{
			if (mVacancyKey != null) return;

			//
			// Fill the posts drop down list
			//
			cb_Post.Items.Clear();

			// A post qualifies when its active range overlaps the chosen range. Without an end
			// date both parameters are the start day, so a post starting on day 10 and ending on
			// day 10 is excluded for start day 10 (EndDate must be later), while one ending on day
			// 11 is included.
			string sql = @"
SELECT PK_Index, Name FROM posts 
WHERE FK_Sites=@FK_Sites 
  AND StartDate<=@EndDate 
  AND (EndDate IS NULL OR EndDate>@StartDate)
ORDER BY Name";
			Query q = new Query(mConnMgr, sql, "posts", false);
			q.AddInputParameter("@FK_Sites", mSiteKey);

			q.AddInputParameter("@StartDate", dt_Start.SelectionStart);
			if (c_EndDate.Checked)
				q.AddInputParameter("@EndDate", dt_End.SelectionStart);
			else
				q.AddInputParameter("@EndDate", dt_Start.SelectionStart);

			DataTable dt = q.Run();
			q.Close();

			PKListItem item = null;
			foreach (DataRow row in dt.Rows)
			{
				PKListItem i = new PKListItem(row, row["Name"] as string);
				cb_Post.Items.Add(i);
				// Remembers the row whose key equals the requested key; with none requested or
				// none matching, the first entry is selected below.
				if (i.Key == inPostKey)
					item = i;
			}

			if (item != null)
				cb_Post.SelectedItem = item;

			if (cb_Post.SelectedItem == null && cb_Post.Items.Count > 0)
				cb_Post.SelectedIndex = 0;	// select something

			// Selecting a post above also fires cb_Post_SelectedIndexChanged, which reloads shifts
			// with no preference. This call loads them again with the requested shift and
			// assignment keys so those end up selected.
			LoadShifts(inShiftKey, inAssignmentKey);
		}

		private void LoadShifts(PrimaryKey inShiftKey, PrimaryKey inAssignmentKey)
		{
			if (mVacancyKey != null) return;

			//
			// Fill the shifts drop down list
			//
			cb_Shift.Items.Clear();
			// No post means the shift and assignment lists stay empty.
			if (cb_Post.SelectedItem == null)
				return;

			// Uses the same date-overlap filter as the posts query.
			string sql = @"
SELECT PK_Index, Name, DOW FROM sch_shifts 
WHERE FK_Posts=@FK_Posts
  AND StartDate<=@EndDate 
  AND (EndDate IS NULL OR EndDate>@StartDate)
ORDER BY Name";
			Query q = new Query(mConnMgr, sql, "sch_shifts", false);
			q.AddInputParameter("@FK_Posts", ((PKListItem)cb_Post.SelectedItem).Key);

			q.AddInputParameter("@StartDate", dt_Start.SelectionStart);
			if (c_EndDate.Checked)
				q.AddInputParameter("@EndDate", dt_End.SelectionStart);
			else
				q.AddInputParameter("@EndDate", dt_Start.SelectionStart);
			
			DataTable dt = q.Run();
			q.Close();

			PKListItem item = null;
			foreach (DataRow row in dt.Rows)
			{
				PKListItem<Shift.EDOW> i = new PKListItem<Shift.EDOW>(row, row["Name"] as string);
				// The shift's day mask is kept on the item so cb_Shift_SelectedIndexChanged can
				// enable only the days the shift runs.
				i.Data = (Shift.EDOW)(int)row["DOW"];
				cb_Shift.Items.Add(i);
				if (i.Key == inShiftKey)
					item = i;
			}

			if (item != null)
				cb_Shift.SelectedItem = item;

			if (cb_Shift.SelectedItem == null && cb_Shift.Items.Count > 0)
				cb_Shift.SelectedIndex = 0;	// select something

			// As in LoadPosts, this repeats the load done by the selection-change handler, this
			// time with the requested assignment key.
			LoadAssignments(inAssignmentKey);
		}

		private void LoadAssignments(PrimaryKey inAssignmentKey)
		{
			if (mVacancyKey != null) return;

			//
			// Fill the assignments drop down list
			//
			cb_Assignment.Items.Clear();
			if (cb_Shift.SelectedItem == null)
				return;

			// Assignments are not filtered by date; every assignment of the selected shift is
			// listed.
			string sql = @"
SELECT PK_Index, Name FROM sch_assignments 
WHERE FK_Shifts=@FK_Shifts
ORDER BY Name";
			Query q = new Query(mConnMgr, sql, "sch_assignments", false);
			q.AddInputParameter("@FK_Shifts", ((PKListItem)cb_Shift.SelectedItem).Key);
			DataTable dt = q.Run();
			q.Close();

			PKListItem item = null;
			foreach (DataRow row in dt.Rows)
			{
				PKListItem i = new PKListItem(row, row["Name"] as string);
				cb_Assignment.Items.Add(i);
				if (i.Key == inAssignmentKey)
					item = i;
			}

			if (item != null)
				cb_Assignment.SelectedItem = item;

			if (cb_Assignment.SelectedItem == null && cb_Assignment.Items.Count > 0)
				cb_Assignment.SelectedIndex = 0;	// select something
		}

		private void b_AllDays_Click(object sender, EventArgs e)
		{
			// Checked follows Enabled, so days the selected shift does not run stay unchecked.
			c_Monday.Checked	= c_Monday.Enabled;
			c_Tuesday.Checked	= c_Tuesday.Enabled;
			c_Wednesday.Checked	= c_Wednesday.Enabled;
			c_Thursday.Checked	= c_Thursday.Enabled;
			c_Friday.Checked	= c_Friday.Enabled;
			c_Saturday.Checked	= c_Saturday.Enabled;
			c_Sunday.Checked	= c_Sunday.Enabled;
			CheckUI();
		}

		private void b_Weekdays_Click(object sender, EventArgs e)
		{
			c_Monday.Checked	= c_Monday.Enabled;
			c_Tuesday.Checked	= c_Tuesday.Enabled;
			c_Wednesday.Checked	= c_Wednesday.Enabled;
			c_Thursday.Checked	= c_Thursday.Enabled;
			c_Friday.Checked	= c_Friday.Enabled;
			c_Saturday.Checked	= false;
			c_Sunday.Checked	= false;
			CheckUI();
		}

		private void b_Weekends_Click(object sender, EventArgs e)
		{
			c_Monday.Checked	= false;
			c_Tuesday.Checked	= false;
			c_Wednesday.Checked	= false;
			c_Thursday.Checked	= false;
			c_Friday.Checked	= false;
			c_Saturday.Checked	= c_Saturday.Enabled;
			c_Sunday.Checked	= c_Sunday.Enabled;
			CheckUI();
		}

		private void cb_Post_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Changing the post discards the preferred shift and assignment; each list falls back
			// to its first entry.
			LoadShifts(null, null);
		}

		private void cb_Shift_SelectedIndexChanged(object sender, EventArgs e)
		{
			PKListItem<Shift.EDOW> item = (PKListItem<Shift.EDOW>)cb_Shift.SelectedItem;
			// Items without a key are skipped, leaving the day boxes and assignment list as they
			// are.
			if (item.Key == null)
				return;
			Shift.EDOW dow = item.Data;
			// Enables each day box only when that day is in the shift's mask and clears disabled
			// boxes. For a mask of Monday and Wednesday only those two boxes stay usable.
			c_Monday.Enabled	= (dow & Shift.EDOW.eMonday)      != 0;
			if (!c_Monday.Enabled)      c_Monday.Checked    = false;
			c_Tuesday.Enabled	= (dow & Shift.EDOW.eTuesday)     != 0;
			if (!c_Tuesday.Enabled)     c_Tuesday.Checked   = false;

			c_Wednesday.Enabled	= (dow & Shift.EDOW.eWednesday)   != 0;
			if (!c_Wednesday.Enabled)   c_Wednesday.Checked = false;
			c_Thursday.Enabled	= (dow & Shift.EDOW.eThursday)    != 0;
			if (!c_Thursday.Enabled)    c_Thursday.Checked  = false;

			c_Friday.Enabled	= (dow & Shift.EDOW.eFriday)      != 0;
			if (!c_Friday.Enabled)      c_Friday.Checked    = false;
			c_Saturday.Enabled	= (dow & Shift.EDOW.eSaturday)    != 0;
			if (!c_Saturday.Enabled)    c_Saturday.Checked  = false;

			c_Sunday.Enabled	= (dow & Shift.EDOW.eSunday)      != 0;
			if (!c_Sunday.Enabled)      c_Sunday.Checked    = false;

			LoadAssignments(null);
		}

		private void cb_Assignment_SelectedIndexChanged(object sender, EventArgs e)
		{
			CheckUI();
		}

		/// <summary>
		/// Returns true when saving may go ahead. All vacancies on the selected assignment are
		/// compared with the chosen dates and days; a match with the same day mask blocks the save,
		/// and a partial overlap clears the overlapping days and returns false so the user can
		/// review the change and click Add again.
		/// </summary>
		private bool CheckForDuplicates()
		{
			PrimaryKey FK_Assignments = ((PKListItem)cb_Assignment.SelectedItem).Key;
			string sql = @"
SELECT * FROM sch_vacancies
WHERE FK_Assignments=@FK_Assignments";

			Query q = new Query(mConnMgr, sql, "sch_vacancies", false);
			q.AddInputParameter("@FK_Assignments", FK_Assignments);
			DataTable dt = q.Run();
			q.Close();
			if (dt.Rows.Count == 0)
				return true;

			bool update = false;
			Shift.EDOW dow = this.DOW;

			foreach (DataRow row in dt.Rows)
			{
				// A row whose end date is on or before the chosen start does not overlap and is
				// skipped.
				if (!row.IsNull("EndDate"))
				{
					DateTime endDate = (DateTime)row["EndDate"];
					if (endDate.Date <= dt_Start.SelectionStart.Date)
						continue;
				}

				// Without an end date the new range is open ended, so a row starting later still
				// counts as overlapping.
				if (c_EndDate.Checked)
				{
					if (((DateTime)row["StartDate"]).Date > dt_End.SelectionStart.Date)
						continue;
				}
				
				Shift.EDOW uidow = (Shift.EDOW)(int)row["DOW"];
				if (uidow == dow)
				{
					MessageBox.Show(this, "This vacancy has already been reported.", "Duplicate Vacancy");
					return false;
				}
				
				// Each test keeps a day's bit only when both masks contain it. Example: an
				// existing Mon|Tue and a new Mon|Wed clear Monday, leaving Wednesday, which passes
				// on the next click.
				if ((uidow & dow) != 0)
				{
					update = true;
					if (( uidow & Shift.EDOW.eSunday    & dow & Shift.EDOW.eSunday   ) != 0) c_Sunday.Checked = false;
					if (( uidow & Shift.EDOW.eMonday    & dow & Shift.EDOW.eMonday   ) != 0) c_Monday.Checked = false;
					if (( uidow & Shift.EDOW.eTuesday   & dow & Shift.EDOW.eTuesday  ) != 0) c_Tuesday.Checked = false;
					if (( uidow & Shift.EDOW.eWednesday & dow & Shift.EDOW.eWednesday) != 0) c_Wednesday.Checked = false;
					if (( uidow & Shift.EDOW.eThursday  & dow & Shift.EDOW.eThursday ) != 0) c_Thursday.Checked = false;
					if (( uidow & Shift.EDOW.eFriday    & dow & Shift.EDOW.eFriday   ) != 0) c_Friday.Checked = false;
					if (( uidow & Shift.EDOW.eSaturday  & dow & Shift.EDOW.eSaturday ) != 0) c_Saturday.Checked = false;
				}
			}
			
			if (update)
			{
				MessageBox.Show(this, "Parts of this vacancy have already been reported.  The duplicate days have been turned off.  If this is correct, click Add again. If not, check the other options (dates, post, shift, assignment, etc.) and try again.", "Duplicate Vacancy");
				return false;
			}
			return true;
		}

		private void b_Add_Click(object sender, EventArgs e)
		{
			// Nothing is saved without an assignment; CheckUI normally keeps the button disabled
			// in that case.
			if (cb_Assignment.SelectedIndex < 0)
				return;

			if (!CheckForDuplicates())
				return;

			if (mVacancyKey == null)
			{
				PrimaryKey FK_Assignments = ((PKListItem)cb_Assignment.SelectedItem).Key;
				// The end date is stored only when its box is checked; otherwise null is passed.
				DateTime? endDate = c_EndDate.Checked ? (DateTime?)dt_End.SelectionStart : null;
				mVacancyKey = Vacancies.AddVacancy(mConnMgr, FK_Assignments,
					dt_Start.SelectionStart, endDate, DOW, t_Comments.Text);
			}
			else
			{
                // Only dates, comments and days are updated; the assignment link is not changed.
                string sql = "UPDATE sch_vacancies SET StartDate=@StartDate, EndDate=@EndDate, Comments=@Comments, DOW=@DOW WHERE " + PrimaryKey.WhereClause;
			    NonQuery nq = new NonQuery(mConnMgr, sql);
			    mVacancyKey.AddWhereParms(nq);
			    nq.AddInputParameter("@StartDate", dt_Start.SelectionStart);
			    nq.AddInputParameter("@EndDate", dt_End.SelectionStart);
			    nq.AddInputParameter("@Comments", t_Comments.Text);
			    nq.AddInputParameter("@DOW", (int)DOW);
			    nq.Run();
			    nq.Close();

			    PrimaryKey FK_Assignments = ((PKListItem)cb_Assignment.SelectedItem).Key;
                // Records an edit event keyed by the vacancy, with the assignment as its foreign
                // key.
                HQ.ActionSys.Event evt = new HQ.ActionSys.Event(HQ.Scheduling.ESchedulingEvents.eVacancyEdited, mVacancyKey, PrimaryKey.EOwner.eSchVacancy);
			    evt.SetForeignKey(FK_Assignments, PrimaryKey.EOwner.eAssignment);
			    evt.Save(mConnMgr);
			}

			// The caller reads VacanyKey after this OK result.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void dt_Start_DateChanged(object sender, DateRangeEventArgs e)
		{
			// A new start date changes which posts and shifts qualify, so the whole cascade is
			// rebuilt.
			LoadData(null, null, null);
		}

		private void c_EndDate_CheckedChanged(object sender, EventArgs e)
		{
			// The end calendar is usable only while an end date applies, and the date filter of
			// the lists changes with it.
			dt_End.Enabled = c_EndDate.Checked;
			LoadData(null, null, null);
		}

		private void dt_End_DateChanged(object sender, DateRangeEventArgs e)
		{
			LoadData(null, null, null);
		}

		/// <summary>
		/// Combines the checked boxes into one mask; eNone when no day is checked.
		/// </summary>
		private HQ.Shift.EDOW DOW
		{
			get
			{
				HQ.Shift.EDOW dow = Shift.EDOW.eNone;
				if (c_Monday.Checked)		
					dow |= Shift.EDOW.eMonday;
				if (c_Tuesday.Checked)		
					dow |= Shift.EDOW.eTuesday;
				if (c_Wednesday.Checked)	
					dow |= Shift.EDOW.eWednesday;
				if (c_Thursday.Checked)		
					dow |= Shift.EDOW.eThursday;
				if (c_Friday.Checked)		
					dow |= Shift.EDOW.eFriday;
				if (c_Saturday.Checked)		
					dow |= Shift.EDOW.eSaturday;
				if (c_Sunday.Checked)		
					dow |= Shift.EDOW.eSunday;
				return dow;
			}
		}

		/// <summary>
		/// Add is enabled only when an assignment is selected and at least one day is checked.
		/// </summary>
		private void CheckUI()
		{
			bool enabled = true;
			if (cb_Assignment.SelectedIndex < 0)
				enabled = false;
			if (DOW == Shift.EDOW.eNone)
				enabled = false;
			b_Add.Enabled = enabled;
		}

		private void c_Monday_CheckedChanged(object sender, EventArgs e)
		{
			CheckUI();
		}

		private void c_Tuesday_CheckedChanged(object sender, EventArgs e)
		{
			CheckUI();
		}

		private void c_Wednesday_CheckedChanged(object sender, EventArgs e)
		{
			CheckUI();
		}

		private void c_Thursday_CheckedChanged(object sender, EventArgs e)
		{
			CheckUI();
		}

		private void c_Friday_CheckedChanged(object sender, EventArgs e)
		{
			CheckUI();
		}

		private void c_Sunday_CheckedChanged(object sender, EventArgs e)
		{
			CheckUI();
		}

		private void c_Saturday_CheckedChanged(object sender, EventArgs e)
		{
			CheckUI();
		}

		#region Generated Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only on an explicit Dispose call, not during
			// finalization.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddVacancy));
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.cb_Assignment = new System.Windows.Forms.ComboBox();
			this.l_Site = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.b_Weekends = new System.Windows.Forms.Button();
			this.b_Weekdays = new System.Windows.Forms.Button();
			this.b_AllDays = new System.Windows.Forms.Button();
			this.c_Saturday = new System.Windows.Forms.CheckBox();
			this.c_Sunday = new System.Windows.Forms.CheckBox();
			this.c_Friday = new System.Windows.Forms.CheckBox();
			this.c_Thursday = new System.Windows.Forms.CheckBox();
			this.c_Wednesday = new System.Windows.Forms.CheckBox();
			this.c_Tuesday = new System.Windows.Forms.CheckBox();
			this.c_Monday = new System.Windows.Forms.CheckBox();
			this.dt_Start = new System.Windows.Forms.MonthCalendar();
			this.label4 = new System.Windows.Forms.Label();
			this.dt_End = new System.Windows.Forms.MonthCalendar();
			this.c_EndDate = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.cb_Post = new System.Windows.Forms.ComboBox();
			this.cb_Shift = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.UseVisualStyleBackColor = true;
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// cb_Assignment
			// 
			resources.ApplyResources(this.cb_Assignment, "cb_Assignment");
			this.cb_Assignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Assignment.FormattingEnabled = true;
			this.cb_Assignment.Name = "cb_Assignment";
			this.cb_Assignment.SelectedIndexChanged += new System.EventHandler(this.cb_Assignment_SelectedIndexChanged);
			// 
			// l_Site
			// 
			resources.ApplyResources(this.l_Site, "l_Site");
			this.l_Site.Name = "l_Site";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.b_Weekends);
			this.groupBox1.Controls.Add(this.b_Weekdays);
			this.groupBox1.Controls.Add(this.b_AllDays);
			this.groupBox1.Controls.Add(this.c_Saturday);
			this.groupBox1.Controls.Add(this.c_Sunday);
			this.groupBox1.Controls.Add(this.c_Friday);
			this.groupBox1.Controls.Add(this.c_Thursday);
			this.groupBox1.Controls.Add(this.c_Wednesday);
			this.groupBox1.Controls.Add(this.c_Tuesday);
			this.groupBox1.Controls.Add(this.c_Monday);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// b_Weekends
			// 
			resources.ApplyResources(this.b_Weekends, "b_Weekends");
			this.b_Weekends.Name = "b_Weekends";
			this.b_Weekends.Click += new System.EventHandler(this.b_Weekends_Click);
			// 
			// b_Weekdays
			// 
			resources.ApplyResources(this.b_Weekdays, "b_Weekdays");
			this.b_Weekdays.Name = "b_Weekdays";
			this.b_Weekdays.Click += new System.EventHandler(this.b_Weekdays_Click);
			// 
			// b_AllDays
			// 
			resources.ApplyResources(this.b_AllDays, "b_AllDays");
			this.b_AllDays.Name = "b_AllDays";
			this.b_AllDays.Click += new System.EventHandler(this.b_AllDays_Click);
			// 
			// c_Saturday
			// 
			resources.ApplyResources(this.c_Saturday, "c_Saturday");
			this.c_Saturday.Name = "c_Saturday";
			this.c_Saturday.CheckedChanged += new System.EventHandler(this.c_Saturday_CheckedChanged);
			// 
			// c_Sunday
			// 
			resources.ApplyResources(this.c_Sunday, "c_Sunday");
			this.c_Sunday.Name = "c_Sunday";
			this.c_Sunday.CheckedChanged += new System.EventHandler(this.c_Sunday_CheckedChanged);
			// 
			// c_Friday
			// 
			resources.ApplyResources(this.c_Friday, "c_Friday");
			this.c_Friday.Name = "c_Friday";
			this.c_Friday.CheckedChanged += new System.EventHandler(this.c_Friday_CheckedChanged);
			// 
			// c_Thursday
			// 
			resources.ApplyResources(this.c_Thursday, "c_Thursday");
			this.c_Thursday.Name = "c_Thursday";
			this.c_Thursday.CheckedChanged += new System.EventHandler(this.c_Thursday_CheckedChanged);
			// 
			// c_Wednesday
			// 
			resources.ApplyResources(this.c_Wednesday, "c_Wednesday");
			this.c_Wednesday.Name = "c_Wednesday";
			this.c_Wednesday.CheckedChanged += new System.EventHandler(this.c_Wednesday_CheckedChanged);
			// 
			// c_Tuesday
			// 
			resources.ApplyResources(this.c_Tuesday, "c_Tuesday");
			this.c_Tuesday.Name = "c_Tuesday";
			this.c_Tuesday.CheckedChanged += new System.EventHandler(this.c_Tuesday_CheckedChanged);
			// 
			// c_Monday
			// 
			resources.ApplyResources(this.c_Monday, "c_Monday");
			this.c_Monday.Name = "c_Monday";
			this.c_Monday.CheckedChanged += new System.EventHandler(this.c_Monday_CheckedChanged);
			// 
			// dt_Start
			// 
			resources.ApplyResources(this.dt_Start, "dt_Start");
			this.dt_Start.Name = "dt_Start";
			this.dt_Start.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dt_Start_DateChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// dt_End
			// 
			resources.ApplyResources(this.dt_End, "dt_End");
			this.dt_End.Name = "dt_End";
			this.dt_End.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dt_End_DateChanged);
			// 
			// c_EndDate
			// 
			resources.ApplyResources(this.c_EndDate, "c_EndDate");
			this.c_EndDate.Name = "c_EndDate";
			this.c_EndDate.UseVisualStyleBackColor = true;
			this.c_EndDate.CheckedChanged += new System.EventHandler(this.c_EndDate_CheckedChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// t_Comments
			// 
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
			// 
			// cb_Post
			// 
			resources.ApplyResources(this.cb_Post, "cb_Post");
			this.cb_Post.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Post.FormattingEnabled = true;
			this.cb_Post.Name = "cb_Post";
			this.cb_Post.SelectedIndexChanged += new System.EventHandler(this.cb_Post_SelectedIndexChanged);
			// 
			// cb_Shift
			// 
			resources.ApplyResources(this.cb_Shift, "cb_Shift");
			this.cb_Shift.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Shift.FormattingEnabled = true;
			this.cb_Shift.Name = "cb_Shift";
			this.cb_Shift.SelectedIndexChanged += new System.EventHandler(this.cb_Shift_SelectedIndexChanged);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// AddVacancy
			// 
			this.AcceptButton = this.b_Add;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.cb_Shift);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.cb_Post);
			this.Controls.Add(this.t_Comments);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.c_EndDate);
			this.Controls.Add(this.dt_End);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.dt_Start);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.l_Site);
			this.Controls.Add(this.cb_Assignment);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Add);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "AddVacancy";
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion
	}
}
