/*
 * Models a recurring shift for a post, defined by a day-of-week bitmask, an optional date range
 * and daily start and end times, and builds its list of concrete ActualShift objects for a date
 * window. LoadActualShifts narrows the window by the shift, post, site and contract dates and
 * loads the shift's assignments. It then adds stored actual shifts, then shifts generated from
 * permanent-assignment rows, then unsaved shifts from the recurrence for any assignment/day still
 * uncovered, and finally sorts the list. That order matters, because each later step skips days
 * already present in mActualShifts. The static loaders fetch shift, holiday and
 * permanent-assignment rows for many shifts at once, and each Shift filters them by its own key.
 */
using System;
using System.Data;
using System.Collections;

namespace HQ
{
	public class Shift : Scheduling.SchedulingElement
	{
		/// <summary>
		/// One bit per day, from Sunday = 1 to Saturday = 64. eWeekDays is 62 (Monday through
		/// Friday, 2+4+8+16+32), eWeekends is 65 (Sunday plus Saturday) and eEveryday is 127 (all
		/// seven bits).
		/// </summary>
		[Flags]
		public enum EDOW: int
		{
			eNone		= 0
			, eSunday	= 1
			, eMonday	= 2
			, eTuesday	= 4
			, eWednesday= 8
			, eThursday = 16
			, eFriday	= 32
			, eSaturday	= 64
			, eWeekDays	= 62
			, eWeekends	= 65
			, eEveryday	= 127
		}
		/// <summary>
		/// Counts the set bits by testing the low bit and shifting right until nothing is left. For
		/// example, eWeekends (65, binary 1000001) gives 2, and eNone gives 0.
		/// </summary>
		public static int CountDays(EDOW inDOW)
		{
			int count = 0;
			for(int day = (int)inDOW; day != 0; day >>= 1)
			{
				if((day & 1) != 0)
				{
					count += 1;
				}
			}
			return count;
		}
		/// <summary>
		/// Tests whether the bit for one System.DayOfWeek is set in the mask. A DayOfWeek value
		/// outside the seven named days returns false.
		/// </summary>
		public static bool Includes(EDOW inSDOW, DayOfWeek inDOW)
		{
			switch(inDOW)
			{
			case DayOfWeek.Sunday:		return (inSDOW & EDOW.eSunday)		!= 0;
			case DayOfWeek.Monday:		return (inSDOW & EDOW.eMonday)		!= 0;
			case DayOfWeek.Tuesday:		return (inSDOW & EDOW.eTuesday)		!= 0;
			case DayOfWeek.Wednesday:	return (inSDOW & EDOW.eWednesday)	!= 0;
			case DayOfWeek.Thursday:	return (inSDOW & EDOW.eThursday)	!= 0;
			case DayOfWeek.Friday:		return (inSDOW & EDOW.eFriday)		!= 0;
			case DayOfWeek.Saturday:	return (inSDOW & EDOW.eSaturday)	!= 0;
			default:					return false;
			}
		}
		/// <summary>
		/// Maps a single DayOfWeek to its bit. Values outside the seven days give eNone.
		/// </summary>
		public static EDOW Convert(DayOfWeek inDOW)
		{
			switch(inDOW)
			{
			case DayOfWeek.Sunday:		return EDOW.eSunday;
			case DayOfWeek.Monday:		return EDOW.eMonday;
			case DayOfWeek.Tuesday:		return EDOW.eTuesday;
			case DayOfWeek.Wednesday:	return EDOW.eWednesday;
			case DayOfWeek.Thursday:	return EDOW.eThursday;
			case DayOfWeek.Friday:		return EDOW.eFriday;
			case DayOfWeek.Saturday:	return EDOW.eSaturday;
			default:					return EDOW.eNone;
			}
		}
		/// <summary>
		/// Only single-day values map. eNone, and combinations such as eWeekends, fall to the
		/// default and come back as Sunday.
		/// </summary>
		public static DayOfWeek Convert(EDOW inDOW)
		{
			switch(inDOW)
			{
			case EDOW.eSunday:		return DayOfWeek.Sunday;
			case EDOW.eMonday:		return DayOfWeek.Monday;
			case EDOW.eTuesday:		return DayOfWeek.Tuesday;
			case EDOW.eWednesday:	return DayOfWeek.Wednesday;
			case EDOW.eThursday:	return DayOfWeek.Thursday;
			case EDOW.eFriday:		return DayOfWeek.Friday;
			case EDOW.eSaturday:	return DayOfWeek.Saturday;
			default:				return DayOfWeek.Sunday;
			}
		}
		/// <summary>
		/// Steps back one day and wraps Sunday to Saturday. Input that is not exactly one day gives
		/// eSunday.
		/// </summary>
		public static EDOW PrevDOW(EDOW inDOW)
		{
			switch(inDOW)
			{
			case EDOW.eSunday:		return EDOW.eSaturday;
			case EDOW.eMonday:		return EDOW.eSunday;
			case EDOW.eTuesday:		return EDOW.eMonday;
			case EDOW.eWednesday:	return EDOW.eTuesday;
			case EDOW.eThursday:	return EDOW.eWednesday;
			case EDOW.eFriday:		return EDOW.eThursday;
			case EDOW.eSaturday:	return EDOW.eFriday;
			default:				return EDOW.eSunday;
			}
		}
		/// <summary>
		/// Same wrap as the EDOW overload: Sunday goes to Saturday, and an unknown value gives
		/// Sunday.
		/// </summary>
		public static DayOfWeek PrevDOW(DayOfWeek inDOW)
		{
			switch(inDOW)
			{
			case DayOfWeek.Sunday:		return DayOfWeek.Saturday;
			case DayOfWeek.Monday:		return DayOfWeek.Sunday;
			case DayOfWeek.Tuesday:		return DayOfWeek.Monday;
			case DayOfWeek.Wednesday:	return DayOfWeek.Tuesday;
			case DayOfWeek.Thursday:	return DayOfWeek.Wednesday;
			case DayOfWeek.Friday:		return DayOfWeek.Thursday;
			case DayOfWeek.Saturday:	return DayOfWeek.Friday;
			default:					return DayOfWeek.Sunday;
			}
		}
		public enum EAbbrevType: int
		{
			eNormal
			, eShort
			, eFirstInitial
		}
		/// <summary>
		/// Each style has its own inner switch. A day that matches no case breaks out and falls
		/// through to the empty string. In eFirstInitial, Tuesday and Thursday share "T", and
		/// Saturday and Sunday share "S".
		/// </summary>
		public static string DOWAbbr(DayOfWeek inDOW, EAbbrevType inType)
		{
			switch(inType)
			{
			case EAbbrevType.eNormal:
				switch(inDOW)
				{
				case DayOfWeek.Sunday:	return "Sun";
				case DayOfWeek.Monday:	return "Mon";
				case DayOfWeek.Tuesday:	return "Tue";
				case DayOfWeek.Wednesday:	return "Wed";
				case DayOfWeek.Thursday:	return "Thur";
				case DayOfWeek.Friday:		return "Fri";
				case DayOfWeek.Saturday:	return "Sat";
				}
				break;
			case EAbbrevType.eShort:
				switch(inDOW)
				{
				case DayOfWeek.Sunday:	return "Su";
				case DayOfWeek.Monday:	return "M";
				case DayOfWeek.Tuesday:	return "Tu";
				case DayOfWeek.Wednesday:	return "W";
				case DayOfWeek.Thursday:	return "Tr";
				case DayOfWeek.Friday:		return "F";
				case DayOfWeek.Saturday:	return "St";
				}
				break;
			case EAbbrevType.eFirstInitial:
				switch(inDOW)
				{
				case DayOfWeek.Sunday:		return "S";
				case DayOfWeek.Monday:		return "M";
				case DayOfWeek.Tuesday:		return "T";
				case DayOfWeek.Wednesday:	return "W";
				case DayOfWeek.Thursday:	return "T";
				case DayOfWeek.Friday:		return "F";
				case DayOfWeek.Saturday:	return "S";
				}
				break;
			}
			return "";
		}
		/// <summary>
		/// Joins short codes in Sunday-first order with no separator. eWeekDays gives "MTWTrF",
		/// eWeekends gives "SuSa" and eNone gives "".
		/// </summary>
		public static string DOWString(EDOW inDow)
		{
			string result = "";
			if((inDow & EDOW.eSunday) != 0) result += "Su";
			if((inDow & EDOW.eMonday) != 0) result += "M";
			if((inDow & EDOW.eTuesday) != 0) result += "T";
			if((inDow & EDOW.eWednesday) != 0) result += "W";
			if((inDow & EDOW.eThursday) != 0) result += "Tr";
			if((inDow & EDOW.eFriday) != 0) result += "F";
			if((inDow & EDOW.eSaturday) != 0) result += "Sa";
			return result;
		}
		/// <summary>
		/// first stops a separator from going before the first name that is output. eWeekends gives
		/// "Sunday, Saturday", and eNone gives "".
		/// </summary>
		public static string DOWFullString(EDOW inDow)
		{
			string result = "";
			bool first = true;
			if((inDow & EDOW.eSunday) != 0) {result += "Sunday"; first = false;}
			if((inDow & EDOW.eMonday) != 0) {if(!first) result += ", "; result += "Monday"; first = false;}
			if((inDow & EDOW.eTuesday) != 0) {if(!first) result += ", "; result += "Tuesday"; first = false;}
			if((inDow & EDOW.eWednesday) != 0) {if(!first) result += ", "; result += "Wednesday"; first = false;}
			if((inDow & EDOW.eThursday) != 0) {if(!first) result += ", "; result += "Thursday"; first = false;}
			if((inDow & EDOW.eFriday) != 0) {if(!first) result += ", "; result += "Friday"; first = false;}
			if((inDow & EDOW.eSaturday) != 0) {if(!first) result += ", "; result += "Saturday"; first = false;}
			return result;
		}
		/// <summary>
		/// Text read from the Comment column. It is null when the column is null or is not a
		/// string.
		/// </summary>
		private string mComment;
		/// <summary>
		/// Bitmask of the days on which the shift recurs. CreateVirtualShifts reads it through DOW.
		/// </summary>
		private EDOW mDOW;
		private DateTime mStartDate;
		private bool mHasEndDate;
		/// <summary>
		/// Only meaningful when mHasEndDate is true; otherwise it keeps DateTime's default value.
		/// </summary>
		private DateTime mEndDate;
		private TimeSpan mStartTime;
		/// <summary>
		/// When this is earlier than mStartTime, the shift crosses midnight. CreateVirtualShifts
		/// uses that to start its day walk one day early and to decide whether the end date itself
		/// still gets a shift.
		/// </summary>
		private TimeSpan mEndTime;
		/// <summary>
		/// Null until LoadActualShifts or LoadActualShift creates it. ScheduledHours and
		/// CreatePermanentShifts enumerate it without a null check.
		/// </summary>
		private ArrayList mActualShifts;
		public string Comment
		{
			get{return this.mComment;}
		}
		public EDOW DOW
		{
			get{return this.mDOW;}
		}
		public DateTime StartDate
		{
			get{return this.mStartDate;}
		}
		public bool HasEndDate
		{
			get{return this.mHasEndDate;}
		}
		public DateTime EndDate
		{
			get{return this.mEndDate;}
		}
		public TimeSpan StartTime
		{
			get{return this.mStartTime;}
		}
		public TimeSpan EndTime
		{
			get{return this.mEndTime;}
		}
		public ArrayList ActualShifts
		{
			get{return this.mActualShifts;}
		}
		/// <summary>
		/// Sums the hours of non-cancelled actual shifts whose OrigStart falls on the day of
		/// inStartDate. Each one is asked for its hours within that day's midnight-to-midnight
		/// window, so the time part of inStartDate is ignored.
		/// </summary>
		public decimal ScheduledHours(DateTime inStartDate)
		{
			//Only count actual shifts that start when inStartDate starts
			DateTime startDate = inStartDate.Date;
			DateTime endDate = inStartDate.Date.AddDays(1);
			decimal hours;
			hours = 0;
			foreach(ActualShift actuals in this.mActualShifts)
			{
				if(!actuals.Cancelled)
				{
					if(actuals.OrigStart.Date == startDate)
					{
						hours += actuals.ScheduledHours(startDate, endDate);
					}
				}
			}
			return hours;
		}
		/// <summary>
		/// The base constructor gets the row, the name column and the owner. The remaining columns
		/// fill the fields, with a null EndDate recorded as mHasEndDate = false. The new shift adds
		/// itself to the owning post.
		/// </summary>
		public Shift(DataRow inRow, Post inOwner): base(inRow, "Name", inOwner)
		{
			this.mHasEndDate = !inRow.IsNull("EndDate");
			if(this.mHasEndDate)
			{
				this.mEndDate = (DateTime)inRow["EndDate"];
			}
			this.mStartDate = (DateTime)inRow["StartDate"];
			this.mEndTime = (TimeSpan)inRow["EndTime"];
			this.mStartTime = (TimeSpan)inRow["StartTime"];
			// DOW is stored as an integer column and cast straight to the flags enum, so any bits
			// it holds are kept.
			this.mDOW = (EDOW)(int)inRow["DOW"];
			this.mComment = (inRow["Comment"] as System.String);
			
			inOwner.Add(this);
		}
		/// <summary>
		/// Requirements for shifts are linked through the FK_Shifts column. This overload and the
		/// instance one below pass that name to the shared loader.
		/// </summary>
		public static DataTable LoadAllRequirements(ConnMgr inConnMgr)
		{
			return LoadAllRequirements(inConnMgr, "FK_Shifts");
		}
		public void LoadRequirements(DataTable inDT)
		{
			this.LoadRequirements(inDT, "FK_Shifts");
		}
		/// <summary>
		/// Public entry point that fills mActualShifts for the window from inStartDate up to
		/// inEndDate. All the DataTables are preloaded for many shifts and filtered by this shift's
		/// key inside the helpers. Holidays are loaded against the caller's inStartDate, before the
		/// window is narrowed.
		/// </summary>
		public void LoadActualShifts(DataTable inDT, ConnMgr inConnMgr, DateTime inStartDate, DateTime inEndDate, ArrayList inEmployees, DataTable inReqsDT, DataTable inPermShiftsDT, DataTable inAssignmentsDT, DataTable inHolidaysDT, ArrayList inPerms)
		{
			this.LoadRequirements(inReqsDT, "FK_Shifts");
			ArrayList holidays = this.LoadHolidays(inHolidaysDT, inStartDate);

			DateTime startDate = inStartDate;
			DateTime endDate = inEndDate;
			// The window start is raised to the latest start of the shift, post, site and
			// contract. The end is lowered to the earliest end plus one day, because those end
			// dates are inclusive and the window end is exclusive. For example, with inEndDate 31
			// Jan and a shift ending 20 Jan, endDate becomes 21 Jan.
			if(this.mStartDate > startDate) startDate = this.mStartDate;
			if(this.HasEndDate && this.mEndDate < endDate) endDate = this.mEndDate.AddDays(1);
			Post post = (Post)this.Owner;
			if(post.StartDate > startDate) startDate = post.StartDate;
			if(post.HasEndDate && post.EndDate < endDate) endDate = post.EndDate.AddDays(1);
			Site site = (Site)post.Owner;
			if(site.StartDate != null && site.StartDate > startDate) startDate = (DateTime)site.StartDate;
			if(site.EndDate != null && site.EndDate < endDate) endDate = ((DateTime)site.EndDate).AddDays(1);
			Contract contract = (Contract)site.Owner;
			if(contract.StartDate != null && contract.StartDate > startDate) startDate = (DateTime)contract.StartDate;
			if(contract.EndDate != null && contract.EndDate < endDate) endDate = ((DateTime)contract.EndDate).AddDays(1);
			// Assignments must be in Elements before the next steps, because CreatePermanentShifts
			// looks them up with FindAssignment and CreateVirtualShifts iterates them.
			this.Elements = Assignment.Load(inAssignmentsDT, inConnMgr, this);
			// Stored shifts go in first, so that permanent and recurrence-generated shifts can
			// detect days that already have one and skip them.
			this.LoadActualShifts(inConnMgr, inDT, inEmployees, startDate, endDate);
			this.CreatePermanentShifts(inConnMgr, inPermShiftsDT, inEmployees, startDate, endDate, holidays, inPerms, null);
			this.CreateVirtualShifts(startDate, endDate, holidays);

			// Sorting happens last, because the generators append shifts in loading order.
			this.mActualShifts.Sort(new ShiftComparer());
		}
		public static DataTable LoadAllShifts(ConnMgr inConnMgr, DataTable inPostsDT, DateTime inStartDate, DateTime inEndDate)
		{
			if(inPostsDT.Rows.Count == 0)
			{
				return null;
			}
			// Keeps shifts that overlap the window: they start before its end, and they have no
			// end date or end on or after its start.
			string theQuery = "SELECT PK_Index,Name,StartDate,EndDate,StartTime,EndTime,DOW,Comment,FK_Posts FROM sch_shifts WHERE FK_Posts IS NOT NULL" +
				" AND StartDate<@EndDate" +
				"    AND (EndDate IS NULL OR EndDate>=@StartDate)" +
				" AND (";
			int i = 0;
			for(i=0;i<inPostsDT.Rows.Count;i++)
			{
				if(i>0) theQuery += " OR ";
				theQuery += "FK_Posts=@FK_Posts" + i;
			}
			theQuery += ") ORDER BY Name";
			Query query = new Query(inConnMgr, theQuery, "sch_shifts");
			query.AddInputParameter("@StartDate", inStartDate);
			query.AddInputParameter("@EndDate", inEndDate);
			// The counter restarts so the parameter numbers follow the same row order that built
			// the query text.
			i = 0;
			foreach(DataRow post in inPostsDT.Rows)
			{
				query.AddInputParameter("@FK_Posts" + i, post["PK_Index"]);
				i++;
			}
			DataTable result = query.Run();
			query.Close();
			return result;
		}
		/// <summary>
		/// Loads every holiday linked to any shift, with FK_Shifts included, so that each Shift can
		/// pick out its own rows through LoadHolidays(DataTable, DateTime).
		/// </summary>
		public static DataTable LoadAllHolidays(ConnMgr inConnMgr)
		{
			string theQuery = "SELECT sch_holidays.FK_Shifts, holidays.* FROM sch_holidays INNER JOIN holidays ON" +
				" sch_holidays.FK_Holidays=holidays.PK_Index" +
				" WHERE FK_Shifts IS NOT NULL";
			Query query = new Query(inConnMgr, theQuery, "sch_holidays");
			DataTable result = query.Run();
			query.Close();
			return result;
		}
		/// <summary>
		/// Returns the holidays whose FK_Shifts equals this shift's key. It skips null keys and
		/// returns an empty list, not null, when nothing matches.
		/// </summary>
		public ArrayList LoadHolidays(DataTable inDT, DateTime inStartDate)
		{
			ArrayList holidays = new ArrayList(inDT.Rows.Count);
			foreach(DataRow row in inDT.Rows)
			{
				if(row.IsNull("FK_Shifts"))
				{
					continue;
				}
				if(this.Key != (long)row["FK_Shifts"])
				{
					continue;
				}
				Holiday holiday = new Holiday(row, inStartDate);
				holidays.Add(holiday);
			}
			return holidays;
		}
		/// <summary>
		/// Per-shift query variant. Unlike the DataTable overload, it returns null when no holidays
		/// are linked, and CheckHolidays treats that null as having no holidays.
		/// </summary>
		protected ArrayList LoadHolidays(ConnMgr inConnMgr, DateTime inStartDate)
		{
			string theQuery = "SELECT holidays.* FROM sch_holidays INNER JOIN holidays ON" +
				" sch_holidays.FK_Holidays=holidays.PK_Index" +
				" WHERE sch_holidays.FK_Shifts=@FK_Shifts";
			Query query = new Query(inConnMgr, theQuery, "sch_holidays");
			query.AddInputParameter("@FK_Shifts", Key);
			DataTable result = query.Run();
			query.Close();
			if(result.Rows.Count == 0)
			{
				return null;
			}
			ArrayList holidays = new ArrayList(result.Rows.Count);
			foreach(DataRow row in result.Rows)
			{
				Holiday holiday = new Holiday(row, inStartDate);
				holidays.Add(holiday);
			}
			return holidays;
		}
		/// <summary>
		/// Replaces any earlier list, so a reload drops previously generated shifts. Rows for other
		/// shifts are rejected inside LoadActualShift.
		/// </summary>
		protected void LoadActualShifts(ConnMgr inConnMgr, DataTable inDT, ArrayList inEmployees, DateTime inStartDate, DateTime inEndDate)
		{
			this.mActualShifts = new ArrayList();
			foreach(DataRow row in inDT.Rows)
			{
				this.LoadActualShift(inConnMgr, row, inEmployees, inStartDate, inEndDate);
			}
		}
		/// <summary>
		/// Skips rows that have no shift key, that belong to another shift, that end before the
		/// window start or that start after the window end. Even a built shift is only kept when
		/// its ScheduledEnd is strictly after inStartDate, so the returned object may not be in
		/// mActualShifts. The list is created lazily so this method can be called on its own.
		/// </summary>
		public ActualShift LoadActualShift(ConnMgr inConnMgr, DataRow row, ArrayList inEmployees, DateTime inStartDate, DateTime inEndDate)
		{
			if(this.mActualShifts == null)
			{
				this.mActualShifts = new ArrayList();
			}
			if(row.IsNull("FK_Shifts"))
			{
				return null;
			}
			if((long)row["FK_Shifts"] != this.Key.Index)
			{
				return null;
			}
			DateTime start = (DateTime)row["ScheduledStart"];
			if((DateTime)row["ScheduledEnd"] < inStartDate)
			{
				return null;
			}
			if(start > inEndDate)
			{
				return null;
			}
			ActualShift actual;
			actual = new ActualShift(inConnMgr, row, this, inEmployees);
			if(actual.ScheduledEnd > inStartDate)
			{
				this.mActualShifts.Add(actual);
			}
			return actual;
		}
		/// <summary>
		/// Uses exact DateTime equality with each holiday's NextDate, so a date carrying a time of
		/// day never matches a midnight holiday.
		/// </summary>
		protected bool CheckHolidays(DateTime inDate, ArrayList inHolidays)
		{
			if(inHolidays == null)
			{
				return false;
			}
			foreach(Holiday holiday in inHolidays)
			{
				if(holiday.NextDate == inDate)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// DateTime.MinValue as the modification cutoff lets rows through regardless of
		/// PK_Modified.
		/// </summary>
		public static DataTable LoadAllPermanentShifts(ConnMgr inConnMgr, DateTime inStartDate, DateTime inEndDate, DataTable inShiftsDT)
		{
			return LoadAllPermanentShifts(inConnMgr, inStartDate, inEndDate, inShiftsDT, DateTime.MinValue);
		}
		public static DataTable LoadAllPermanentShifts(ConnMgr inConnMgr, DateTime inStartDate, DateTime inEndDate, DataTable inShiftsDT, DateTime inModDate)
		{
			string theQuery = "SELECT * FROM sch_permassignments WHERE StartDate<=@StartDate" +
				"   AND (EndDate IS NULL OR EndDate>=@EndDate)" +
				"   AND PK_Modified>@PK_Modified";
			Query query = new Query(inConnMgr, theQuery, "sch_permassignments");
			query.AddInputParameter("@StartDate", inEndDate);
			query.AddInputParameter("@EndDate", inStartDate);
			query.AddInputParameter("@PK_Modified", inModDate);
			DataTable result = query.Run();
			query.Close();
			return result;
		}
		/// <summary>
		/// Generates shifts from permanent-assignment rows for this shift and returns true if any
		/// new shift was created. If the window ends before today, nothing is generated, but
		/// outNewShifts is still cleared. Rows whose assignment is not among Elements, or whose
		/// employee is not in inEmployees, are skipped.
		/// </summary>
		public bool CreatePermanentShifts(ConnMgr inConnMgr, DataTable inDT, ArrayList inEmployees, DateTime inStartDate, DateTime inEndDate, ArrayList inHolidays, ArrayList inPerms, ArrayList outNewShifts)
		{
			if(outNewShifts != null)
			{
				outNewShifts.Clear();
			}
			if(inEndDate < DateTime.Today)
			{
				return false;
			}
			bool virtualsCreated = false;
			DateTime realStartDate = inStartDate;
			// Saving to the database is only considered when today falls inside the window.
			bool isInRange = realStartDate <= DateTime.Today && inEndDate >= DateTime.Today;
			foreach(DataRow row in inDT.Rows)
			{
				long shiftKey = (long)row["FK_Shifts"];
				if(this.Key.Index != shiftKey)
				{
					continue;
				}
				EDOW dow = (EDOW)(int)row["DOW"];
				PrimaryKey assignmentKey = new PrimaryKey(row, "FK_Assignments");
				
				Assignment assignment = this.FindAssignment(assignmentKey);
				if(assignment == null)
				{
					continue;
				}

				Employee employee = null;
				PrimaryKey employeeKey = new PrimaryKey(row, "FK_Employees");
				foreach(Employee candidate in inEmployees)
				{
					if(candidate.Key == employeeKey)
					{
						employee = candidate;
						break;
					}
				}
				if(employee == null)
				{
					continue;
				}
				// The row's own EndDate, when present, stops generation for that row. The walk
				// itself still runs up to inEndDate.
				DateTime endDate = inEndDate;
				if(!row.IsNull("EndDate"))
				{
					endDate = (DateTime)row["EndDate"];
				}
				// The walk starts one day before the window, or on the row's start date if that is
				// later. The extra leading day is never saved because of the shiftDate >=
				// realStartDate test below.
				DateTime shiftDate = realStartDate.AddDays(-1);
				DateTime assignStartDate = (DateTime)row["StartDate"];
				if(assignStartDate > shiftDate) shiftDate = assignStartDate;
				while(shiftDate < inEndDate)
				{
					if(!Includes(dow, shiftDate.DayOfWeek))
					{
						shiftDate = shiftDate.AddDays(1);
						continue;
					}
					if(shiftDate > endDate)
					{
						shiftDate = shiftDate.AddDays(1);
						continue;
					}
					// Start and end times in the row override the shift's default times for
					// availability checking.
					TimeSpan shiftStart = this.StartTime;
					if(!row.IsNull("StartTime"))
					{
						shiftStart = (TimeSpan)row["StartTime"];
					}
					TimeSpan shiftEnd = this.EndTime;
					if(!row.IsNull("EndTime"))
					{
						shiftEnd = (TimeSpan)row["EndTime"];
					}
					// An unavailable employee does not stop the shift from being created. The
					// shift is created unassigned and marked BypassedAssignment.
					bool bypassedAssign = false;
					if(!employee.IsAvailable(shiftDate, shiftStart, shiftEnd))
					{
						bypassedAssign = true;
					}
					// An existing shift for the same assignment on the same day counts as a
					// duplicate. If it is assigned to a different employee, it is flagged
					// DuplicatePA. If it is unassigned and not cancelled, not cleared and the
					// employee is available, the employee is assigned to it. Either way, no new
					// shift is made for that day.
					bool dupe = false;
					foreach(ActualShift actShift in this.ActualShifts)
					{
						if(actShift.OrigStart.Date == shiftDate.Date
							&& actShift.Assignment != null
							&& actShift.Assignment.Key == assignment.Key)
						{
							dupe = true;
							if(actShift.Assigned)
							{
								if(actShift.Employee.Key != employee.Key)
								{
									actShift.DuplicatePA = true;
								}
							}
							else
							{
								if(!(actShift.Cancelled || actShift.Cleared || bypassedAssign))
								{
									actShift.Assign(employee);
								}
							}
							break;
						}
					}
					if(dupe)
					{
						shiftDate = shiftDate.AddDays(1);
						continue;
					}
					if (CheckHolidays(shiftDate, inHolidays))
					{
						shiftDate = shiftDate.AddDays(1);
						continue;
					}
					ActualShift newShift = new ActualShift(this, assignment, shiftDate);
					// Links the generated shift back to the permanent-assignment row it came from.
					newShift.VirtualShiftKey = new PrimaryKey(row["PK_Index"]);
					this.ActualShifts.Add(newShift);
					if(bypassedAssign)
					{
						newShift.BypassedAssignment = true;
					}
					else
					{
						newShift.Assign(employee);
					}
					
					// Applies the row's time overrides to the new shift. When the override start
					// is at or after the default end, and the shift ends on shiftDate, the
					// scheduled start is moved back one day before the start time is replaced.
					// When the override end is earlier than the start time, the end moves to the
					// next day. For example, with a 22:00 start, an override end of 06:00 pushes
					// ScheduledEnd one day later.
					TimeSpan calcStart = newShift.ScheduledStartTime;
					TimeSpan calcEnd = newShift.ScheduledEndTime;
					if(!row.IsNull("StartTime"))
					{
						calcStart = (TimeSpan)row["StartTime"];
					}
					if(!row.IsNull("EndTime"))
					{
						calcEnd = (TimeSpan)row["EndTime"];
					}
					if(newShift.ScheduledStartTime != calcStart)
					{
						if(calcStart >= newShift.ScheduledEndTime)
						{
							if(newShift.ScheduledEnd.Date == shiftDate)
							{
								newShift.OrigStart = shiftDate;
								newShift.ScheduledStart = newShift.ScheduledStart.AddDays(-1);
							}
						}
						newShift.ScheduledStartTime = calcStart;
					}
					if(newShift.ScheduledEndTime != calcEnd)
					{
						if(calcEnd < newShift.ScheduledStartTime)
						{
							newShift.ScheduledEnd = newShift.ScheduledEnd.AddDays(1);
						}
						newShift.ScheduledEndTime = calcEnd;
					}
					// The shift is saved only if today falls inside the window, the day is not the
					// extra leading day, and the eSaveASFromPA permission is granted for the
					// assignment's owner's owner at post level. Otherwise it exists only in
					// memory.
					if(isInRange && shiftDate >= realStartDate)
					{
						if(Scheduling.Permission.CheckPermission(Scheduling.Permission.EPermissions.eSaveASFromPA, inPerms, assignment.Owner.Owner, PrimaryKey.EOwner.ePost, null))
						{
							newShift.Save(inConnMgr);
						}
					}
					if(outNewShifts != null)
					{
						outNewShifts.Add(newShift);
					}
					virtualsCreated = true;
					shiftDate = shiftDate.AddDays(1);
				}
			}
			
			return virtualsCreated;
		}
		/// <summary>
		/// For each assignment and each recurrence day with no existing actual shift, adds an
		/// in-memory ActualShift that is not saved here. It returns without adding anything when
		/// the post is locked at inStartDate, or when the site or contract has no start date.
		/// postStart becomes the latest post, site or contract start plus the post's start time.
		/// postEnd is the post's end date and time, or the day after the site or contract end date
		/// if that is earlier.
		/// </summary>
		protected void CreateVirtualShifts(DateTime inStartDate, DateTime inEndDate, ArrayList inHolidays)
		{
			Post post = this.GetAncestor<Post>();
			if(post != null)
			{
				if (post.Locked(inStartDate))
				{
					return;
				}
			}
			DateTime postEnd = DateTime.MaxValue;
			if(post.HasEndDate)
			{
				postEnd = post.EndDate.Add(post.EndTime);
			}
			DateTime postStart = post.StartDate;
			Site site = this.GetAncestor<Site>();
			if(site.EndDate != null && ((DateTime)site.EndDate).AddDays(1) < postEnd)
			{
				postEnd = ((DateTime)site.EndDate).AddDays(1);
			}
			if(site.StartDate == null)
			{
				return;
			}
			if(site.StartDate > postStart)
			{
				postStart = (DateTime)site.StartDate;
			}

			Contract contract = this.GetAncestor<Contract>();
            if (contract.EndDate != null && ((DateTime)contract.EndDate).AddDays(1) < postEnd)
			{
				postEnd = ((DateTime)contract.EndDate).AddDays(1);
			}
			if(contract.StartDate == null)
			{
				return;
			}
			if(contract.StartDate > postStart)
			{
				postStart = (DateTime)contract.StartDate;
			}
			postStart = postStart.Add(post.StartTime);
			ArrayList newShifts = new ArrayList();
			foreach(Assignment assignment in this.Elements)
			{
				// For a shift that crosses midnight, the walk starts one day early so that the
				// shift which began the evening before the window is considered.
				DateTime date = inStartDate;
				if(this.mEndTime < this.mStartTime)
				{
					date = date.AddDays(-1);
				}
				while(date < inEndDate)
				{
					if(date < postStart.Date)
					{
						date = date.AddDays(1);
						continue;
					}
					
					if(date < this.mStartDate)
					{
						date = date.AddDays(1);
						continue;
					}
					if(!Includes(this.DOW, date.DayOfWeek))
					{
						date = date.AddDays(1);
						continue;
					}
					// Days after the shift's end date are skipped. The end date itself is kept
					// only when the shift finishes the same day; an overnight shift gets no
					// occurrence on its end date.
					if(this.HasEndDate && date >= this.mEndDate)
					{
						bool keepGoing = true;
						if(date == this.mEndDate && this.mEndTime > this.mStartTime)
						{
							keepGoing = false;
						}
						if(keepGoing)
						{
							date = date.AddDays(1);
							continue;
						}

					}
					if(date >= postEnd)
					{
						date = date.AddDays(1);
						continue;
					}

					// Matches on assignment and the calendar day of OrigStart. Stored and
					// permanent shifts loaded earlier therefore block a generated duplicate.
					bool found = false;
					foreach(ActualShift actual in this.mActualShifts)
					{
						found = (actual.Assignment == assignment && actual.OrigStart.Date == date.Date);
						if(found)
						{
							break;
						}
					}
					if(!found)
					{
						if (CheckHolidays(date, inHolidays))
						{
							date = date.AddDays(1);
							continue;
						}

						ActualShift shift = new ActualShift(this, assignment, date);
						// Only shifts ending after the window start are kept. Because && binds
						// tighter than ||, a shift is dropped if it starts before the window while
						// the post is locked at that start, or if it starts after postEnd. Shifts
						// ending before postStart are also dropped, and those overlapping it are
						// clamped to start at postStart.
						if(shift.ScheduledEnd > inStartDate)
						{
							if(shift.ScheduledStart < inStartDate && post.Locked(shift.ScheduledStart) || shift.ScheduledStart > postEnd)
							{
								date = date.AddDays(1);
								continue;
							}
							if(shift.ScheduledEnd < postStart)
							{
								date = date.AddDays(1);
								continue;
							}
							if(shift.ScheduledStart < postStart)
							{
								shift.ScheduledStart = postStart;
							}
							newShifts.Add(shift);
						}
					}
					date = date.AddDays(1);
				}
			}
			// New shifts are collected separately and appended once every assignment has been
			// processed.
			if(newShifts.Count > 0)
			{
				this.mActualShifts.AddRange(newShifts);
			}
		}
		/// <summary>
		/// Linear search of Elements by key. It returns null when the key is absent, and
		/// CreatePermanentShifts then skips the row.
		/// </summary>
		public Assignment FindAssignment(PrimaryKey inAssignmentKey)
		{
			foreach(Assignment assignment in this.Elements)
			{
				if(assignment.Key == inAssignmentKey)
				{
					return assignment;
				}
			}
			return null;
		}
		/// <summary>
		/// Orders actual shifts so that those with an assignment come before those without.
		/// Supervisor assignments come first among assigned shifts, then earlier ScheduledStart,
		/// then assignment name, then assignment key index. Shifts without an assignment are
		/// ordered only by ScheduledStart, and the same object compares equal to itself at once.
		/// </summary>
		private class ShiftComparer: IComparer
		{
			#region IComparer Members

			public int Compare(object in1, object in2)
			{
				if(in1 == in2)
					return 0;
				ActualShift item1 = (ActualShift)in1;
				ActualShift item2 = (ActualShift)in2;
				if(item1.Assignment == null && item2.Assignment == null)
				{
					if(item1.ScheduledStart < item2.ScheduledStart)
					{
						return -1;
					}
					if(item1.ScheduledStart > item2.ScheduledStart)
					{
						return 1;
					}
					return 0;
				}
				if(item1.Assignment != null && item2.Assignment == null)
				{
					return -1;
				}
				else if(item1.Assignment == null && item2.Assignment != null)
				{
					return 1;
				}
				if(item1.Assignment.Supervisor && !item2.Assignment.Supervisor)
				{
					return -1;
				}
				else if(item2.Assignment.Supervisor && !item1.Assignment.Supervisor)
				{
					return 1;
				}
				if(item1.ScheduledStart < item2.ScheduledStart)
				{
					return -1;
				}
				if(item1.ScheduledStart > item2.ScheduledStart)
				{
					return 1;
				}
				int nameResult = item1.Assignment.Name.CompareTo(item2.Assignment.Name);
				if(nameResult != 0)
				{
					return nameResult;
				}
				if(item1.Assignment.Key.Index < item2.Assignment.Key.Index)
				{
					return -1;
				}
				if(item1.Assignment.Key.Index > item2.Assignment.Key.Index)
				{
					return 1;
				}
				return 0;
			}

			#endregion
		}
	}
}
