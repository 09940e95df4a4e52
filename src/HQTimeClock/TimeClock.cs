/*
 * Records time-clock punches against scheduled shifts in the database, and supplies a base logger
 * whose methods do nothing. The public RecordActualShiftStart and RecordActualShiftEnd overloads
 * all go through RecordActualShift. It takes the punch time from the caller or from
 * GetSiteLocalTime, then asks FindCandidateShifts which shift occurrences lie around that time. It
 * then tries three outcomes in turn: update an existing actual shift, create one from a permanent
 * assignment, or create one for the closest candidate. The EDOW weekday masks, checked with
 * Includes, decide which days a shift or assignment applies to.
 */
using System;
using System.Data;
using System.Collections;

using HQ;

namespace HQTimeClock
{
    /// <summary>
    /// Holds only static members; the protected constructor leaves nothing here for callers to
    /// construct directly.
    /// </summary>
    public class TCScheduling 
    {
        /// <summary>
        /// One concrete occurrence of a sch_shifts row, pinned to real dates. Its Start and End are
        /// the dates picked for today, yesterday or tomorrow. RecordActualShift later matches on
        /// ShiftKey and Start.
        /// </summary>
        public class CandidateShift
        {
            private PrimaryKey mShiftKey;
            private string mPostName;

            private DateTime mStart;
            private DateTime mEnd;

            /// <summary>
            /// All fields are set here and never changed, so a candidate does not change once it is
            /// built.
            /// </summary>
            public CandidateShift(PrimaryKey inShiftKey, string inPostName, DateTime inStart, DateTime inEnd)
            {
                mShiftKey = inShiftKey;
                mPostName = inPostName;

                mStart = inStart;
                mEnd = inEnd;
            }

            public PrimaryKey ShiftKey
            {
                get { return mShiftKey; }
            }

            public DateTime Start
            {
                get { return mStart; }
            }

            public DateTime End
            {
                get { return mEnd; }
            }
        }

        /// <summary>
        /// One bit per weekday, matching DayOfWeek order from Sunday. A single stored value can
        /// therefore name any set of days, for example eWeekDays = 0x3E.
        /// </summary>
        [Flags]
        public enum EDOW
        {
		    eNone       = 0x00,
		    eSunday     = 0x01,
		    eMonday     = 0x02,
		    eTuesday    = 0x04,
		    eWednesday  = 0x08,
		    eThursday   = 0x10,
		    eFriday     = 0x20,
		    eSaturday   = 0x40,

		    /// <summary>
		    /// The composite values are plain ORs of the day bits; eEveryday = 0x7F.
		    /// </summary>
		    eWeekDays   = (eMonday|eTuesday|eWednesday|eThursday|eFriday),
		    eWeekends   = (eSunday|eSaturday),
		    eEveryday   = (eWeekDays|eWeekends)
	    }

        /// <summary>
        /// Stored as a byte in sch_actualshifts.Status; RecordActualShift casts through byte before
        /// testing the bits.
        /// </summary>
        [Flags]
        public enum EStatus
        {
            /// <summary>
            /// Zero, so it cannot be tested with a bitwise AND; it only means no other bit is set.
            /// </summary>
            eNotAssigned    = 0x00,
            eAssigned       = 0x01,
            eTentative      = 0x02,
            eCancelled		= 0x04,
            eLocked         = 0x80
        }

        #region Construction

        protected TCScheduling()
        {
        }

        #endregion
        #region Static Methods

        /// <summary>
        /// True when the mask has the bit for that weekday. For example, eWeekDays with Saturday
        /// gives false. A DayOfWeek value outside Sunday..Saturday falls through to false.
        /// </summary>
        public static bool Includes(EDOW inSDOW, DayOfWeek inDOW)
        {
            switch (inDOW)
            {
                case DayOfWeek.Sunday:      return (inSDOW & EDOW.eSunday) != 0;
				case DayOfWeek.Monday:      return (inSDOW & EDOW.eMonday) != 0;
				case DayOfWeek.Tuesday:     return (inSDOW & EDOW.eTuesday) != 0;
				case DayOfWeek.Wednesday:   return (inSDOW & EDOW.eWednesday) != 0;
				case DayOfWeek.Thursday:    return (inSDOW & EDOW.eThursday) != 0;
				case DayOfWeek.Friday:      return (inSDOW & EDOW.eFriday) != 0;
				case DayOfWeek.Saturday:    return (inSDOW & EDOW.eSaturday) != 0;
            }

            return false;
        }

        /// <summary>
        /// Maps a DayOfWeek to its single-bit mask; any value outside the seven days gives eNone.
        /// </summary>
        public static EDOW Convert(DayOfWeek inDOW)
        {
            switch (inDOW)
            {
                case DayOfWeek.Sunday:      return EDOW.eSunday;
				case DayOfWeek.Monday:      return EDOW.eMonday;
				case DayOfWeek.Tuesday:     return EDOW.eTuesday;
				case DayOfWeek.Wednesday:   return EDOW.eWednesday;
				case DayOfWeek.Thursday:    return EDOW.eThursday;
				case DayOfWeek.Friday:      return EDOW.eFriday;
				case DayOfWeek.Saturday:    return EDOW.eSaturday;
            }

            return EDOW.eNone;
        }

        /// <summary>
        /// Stamps the start or end side of an existing actual shift, chosen by inClockIn. Only the
        /// three columns on that side are written, so the other side's recorded punch is left as it
        /// was.
        /// </summary>
        static void UpdateActualShift(ConnMgr inConnMgr, ActualShift.EClockType inClockType, bool inClockIn,
                                      DateTime inDT, PrimaryKey inTCKey, PrimaryKey inActualShiftKey, ILogger inLogger)
        {
	        string sql = "UPDATE sch_actualshifts SET ";

	        if (inClockIn)
            {
		        sql += "ActualStart=@DT, ClockType_Start=@ClockType, FK_TimeClock_Start=@TCKey";
            }
	        else
            {
		        sql += "ActualEnd=@DT, ClockType_End=@ClockType, FK_TimeClock_End=@TCKey";
            }

            sql += " WHERE PK_Index=@PK_Index";

	        // All values go in as named parameters and not into the SQL text. Only the column list
	        // varies, and it comes from the fixed branches above.
	        NonQuery q = new NonQuery(inConnMgr, sql);
	        q.AddInputParameter("@PK_Index", inActualShiftKey);
	        q.AddInputParameter("@DT", inDT);
	        q.AddInputParameter("@ClockType", (int) inClockType);
	        q.AddInputParameter("@TCKey", inTCKey);

	        q.Run();
	        q.Close();
        }

        /// <summary>
        /// Inserts a new actual shift for inCS, always with Status eAssigned. Only the side
        /// selected by inClockIn gets the time, clock type and clock key. The other side gets NULL
        /// keys or a zero clock type. inAssignmentKey may be null when no assignment applies.
        /// </summary>
        static void CreateActualShift(ConnMgr inConnMgr, ActualShift.EClockType inClockType, bool inClockIn,
                                      DateTime inDT, PrimaryKey inTCKey, CandidateShift inCS, PrimaryKey inAssignmentKey, PrimaryKey inEmployeeKey, ILogger inLogger)
        {
	        // Uses the INSERT ... SET form. Every column named here must get a parameter below, in
	        // both branches.
	        string sql = "INSERT INTO sch_actualshifts SET " +
                         "FK_Shifts=@FK_Shifts, FK_Employees=@FK_Employees,FK_Assignments=@FK_Assignments, Status=@Status," +
                         "ScheduledStart=@ScheduledStart, ScheduledEnd=@ScheduledEnd," +
                         "ActualStart=@ActualStart, ActualEnd=@ActualEnd," +
                         "ClockType_Start=@ClockType_Start, ClockType_End=@ClockType_End," +
                         "FK_TimeClock_Start=@FK_TimeClock_Start, FK_TimeClock_End=@FK_TimeClock_End";

	        NonQuery q = new NonQuery(inConnMgr, sql);
	        q.AddInputParameter("@FK_Shifts", inCS.ShiftKey);
	        q.AddInputParameter("@FK_Employees", inEmployeeKey);
	        q.AddInputParameter("@FK_Assignments", inAssignmentKey);
	        q.AddInputParameter("@Status", (int) EStatus.eAssigned);
	        q.AddInputParameter("@ScheduledStart", inCS.Start);
	        q.AddInputParameter("@ScheduledEnd", inCS.End);

	        if (inClockIn)
	        {
		        q.AddInputParameter("@ActualStart", inDT);
		        ((QueryBase) q).AddInputParameter("@ActualEnd", (PrimaryKey) null);
		        q.AddInputParameter("@ClockType_Start", (int) inClockType);
		        q.AddInputParameter("@ClockType_End", 0);
		        q.AddInputParameter("@FK_TimeClock_Start", inTCKey);
		        ((QueryBase) q).AddInputParameter("@FK_TimeClock_End", (PrimaryKey) null);
	        }
	        else
	        {
		        ((QueryBase) q).AddInputParameter("@ActualStart", (PrimaryKey) null);
         		q.AddInputParameter("@ActualEnd", inDT);
		        q.AddInputParameter("@ClockType_Start", 0);
		        q.AddInputParameter("@ClockType_End", (int) inClockType);
		        ((QueryBase) q).AddInputParameter("@FK_TimeClock_Start", (PrimaryKey) null);
		        q.AddInputParameter("@FK_TimeClock_End", inTCKey);
	        }

	        q.Run();
	        q.Close();
         }

        /// <summary>
        /// Returns a list of CandidateShift, at most one per active shift row, for the given time
        /// and punch direction. A clock-in matches from one hour before a shift's start until its
        /// end. A clock-out matches from the start until one hour after the end. Each shift is
        /// tried on today's, tomorrow's and yesterday's date, so overnight shifts are found from
        /// either side of midnight.
        /// </summary>
        public static ArrayList FindCandidateShifts(ConnMgr inConnMgr, DateTime inDate, bool inClockIn,
                                                    PrimaryKey inSiteKey, PrimaryKey inPostKey, ILogger inLogger)
        {
	        ArrayList ret = new ArrayList();

            // If we're doing an in, we're dealing with an actual shift that:
            //     - StartTime is a given hour prior to the start of the scheduled shift
            // If we're doing an out, we're dealing with an actual shift that
            //     - StartTime is anytime during the scheduled shift
	        // Also, I should handle the case of a shift that starts before
	        // midnight and ends the next day

	        DateTime dt = inDate;
	        // edt starts one day ahead because it is bound as @EndDate. After that, sdt and edt
	        // are reused as each matched row's scheduled start and end.
	        DateTime sdt = dt.AddDays(-1);
	        DateTime edt = dt.AddDays(1);

	        // A shift and its post are kept only if they started on or before dt. Their EndDate
	        // must also be null or no earlier than dt plus one day.
	        string sql = "SELECT sch_shifts.PK_Index,sch_shifts.StartTime,sch_shifts.EndTime, sch_shifts.DOW, posts.Name AS PostName " +
                         "FROM sch_shifts INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
				         "WHERE sch_shifts.StartDate<=@StartDate AND (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>=@EndDate) AND " +
                         "posts.StartDate<=@StartDate AND (posts.EndDate IS NULL OR posts.EndDate>=@EndDate)";

	        // A given post overrides the site, so inSiteKey is ignored whenever inPostKey is set.
	        if (inPostKey != null)
            {
		        sql += " AND sch_shifts.FK_Posts=@FK_Posts";
            }
	        else
            {
		        sql += " AND posts.FK_Sites=@FK_Sites";
            }

	        Query q = new Query(inConnMgr, sql, "sch_shifts", false);
	        if (inPostKey != null)
            {
		        q.AddInputParameter("@FK_Posts", inPostKey);
            }
	        else
            {
		        q.AddInputParameter("@FK_Sites", inSiteKey);
            }
	        q.AddInputParameter("@StartDate", dt);
	        q.AddInputParameter("@EndDate", edt);

	        DataTable dtbl = q.Run();
	        q.Close();

            // A connection error is only logged; the rows returned, if any, are still processed.
            if (q.GetConnection().Error != null && q.GetConnection().Error.Length > 0 && inLogger != null)
                inLogger.Log(Logger.ELevel.eCritical, "Connection Error - " + q.GetConnection().Error);

	        foreach (DataRow row in dtbl.Rows)
	        {
		        // DOW is the weekday mask for this shift; it is checked against the weekday on
		        // which the chosen occurrence starts.
		        EDOW weekday = (EDOW) row["DOW"];
		        TimeSpan t1 = (TimeSpan) row["StartTime"];
		        TimeSpan t2 = (TimeSpan) row["EndTime"];
		        string postName = row["PostName"] as string;

                // st1/et1 are today's occurrence, sst1/et2 yesterday's, sst2/et3 tomorrow's. An
                // end time at or before the start time means the shift ends on the following day.
                DateTime st1, et1, sst1, et2, sst2, et3;
                st1 = dt.Date.Add(t1);            // Start of this trading day
                if (t2<= t1)                    // '=' should never really happen due to CHECK statement
                    et1 = dt.AddDays(1).Date.Add(t2);         // End of this trading day
                else
                    et1 = dt.Date.Add(t2);           // Same day    
		
		        // So, we'll check this date, yesterday and tomorrow
		        sst1 = st1.AddDays(-1);
		        et2 = et1.AddDays(-1);
		        sst2 = st1.AddDays(1);
		        et3 = et1.AddDays(1);

		        // The windows are tried in the order today, tomorrow, yesterday, and the first
		        // that contains dt wins. For example, a 22:00–06:00 shift with a clock-in at Tue
		        // 21:30 matches today's window, which opens at Tue 21:00. The candidate is Tue
		        // 22:00 to Wed 06:00, provided Tuesday is in DOW.
		        if (inClockIn)
		        {
			        if (dt>= st1.AddHours(-1) && dt < et1)
			        {
				        // Today
				        if (!Includes(weekday, st1.DayOfWeek))
					        continue;
				        // A window that matches but whose weekday is not in the mask skips the row
				        // without trying the later windows.
				        sdt = st1;
				        edt = et1;
			        }
			        else if (dt >= sst2.AddHours(-1) && dt < et3)
			        {
				        // Tomorrow
				        if (!Includes(weekday, sst2.DayOfWeek))
					        continue;
				        sdt = sst2;
				        edt = et3;
			        }
			        else if (dt >= sst1.AddHours(-1) && dt < et2)
			        {
				        // Yesterday
				        if (!Includes(weekday, sst1.DayOfWeek))
					        continue;
				        sdt = sst1;
				        edt = et2;
			        }
			        else
			        {
				        if (inLogger != null)
                            inLogger.Log(Logger.ELevel.eInfo, "FindCandidateShifts - No date match for post " + postName);
				        continue;
			        }
		        }
		        else
		        {
			        // For a clock-out at Wed 05:00 on the same 22:00–06:00 shift, today's window
			        // starts at Wed 22:00 and tomorrow's at Thu 22:00, so both miss. Yesterday's
			        // window, Tue 22:00 up to Wed 07:00, matches, and the mask must contain
			        // Tuesday.
			        if (dt >= st1 && dt < et1.AddHours(1))
			        {
				        // Today
				        if (!Includes(weekday, st1.DayOfWeek))
					        continue;
				        sdt = st1;
				        edt = et1;
			        }
			        else if (dt >= sst2 && dt < et3.AddHours(1))
			        {
				        // Tomorrow
				        if (!Includes(weekday, sst2.DayOfWeek))
					        continue;
				        sdt = sst2;
				        edt = et3;
			        }
			        else if (dt >= sst1 && dt < et2.AddHours(1))
			        {
				        // Yesterday
				        if (!Includes(weekday, sst1.DayOfWeek))
					        continue;
				        sdt = sst1;
				        edt = et2;
			        }
			        else
			        {
                        if (inLogger != null)
                            inLogger.Log(Logger.ELevel.eInfo, "FindCandidateShifts - No date match for post " + postName);
				        continue;
			        }	
		        }

                // The key is read from the shift row's primary key column; postName is carried
                // along for logging.
                CandidateShift cs = new CandidateShift(new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), postName, sdt, edt);
		        ret.Add(cs);

                if (inLogger != null)
                    inLogger.Log(Logger.ELevel.eInfo, "FindCandidateShifts - Found candidate for post " + postName + ": " + sdt.ToString());
	        }

	        return ret;
        }

        /// <summary>
        /// Returns the current server time converted to the site's time zone. The first non-null ID
        /// found wins, in this order: site, site's division, contract, contract's division, client,
        /// client's division. If the site row is missing or no ID is set, the unconverted server
        /// time is returned.
        /// </summary>
        static public DateTime GetSiteLocalTime(ConnMgr inConnMgr, PrimaryKey inSite, ILogger inLogger)
        {
	        DateTime curr = System.DateTime.Now;

	        // The site and contract divisions are LEFT JOINs because those links may be null. The
	        // contract, client and client division must all exist, or no row comes back.
	        string sql = "SELECT divisions.TimeZoneID AS DivTZ,clients.TimeZoneID AS ClientTZ, " +
            "contracts.TimeZoneID AS ContractTZ,sites.TimeZoneID AS SiteTZ,SiteDiv.TimeZoneID AS SiteDivTZ, ContractDiv.TimeZoneID AS ContractDivTZ " +
		    "FROM sites " + 
		    "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " + 
		    "INNER JOIN clients ON contracts.FK_clients=clients.PK_Index " + 
		    "INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index " + 
            "LEFT JOIN divisions AS SiteDiv ON sites.FK_Divisions=SiteDiv.PK_Index " +
            "LEFT JOIN divisions AS ContractDiv ON contracts.FK_Divisions=ContractDiv.PK_Index " +
		    "WHERE sites.PK_Index=@Site";

	        Query q = new Query(inConnMgr, sql, "sites", false);
	        q.AddInputParameter("@Site", inSite);

	        DataTable dtbl = q.Run();
	        q.Close();

	        // No row means the site is missing or a required contract, client or division link is
	        // broken.
	        if (dtbl.Rows.Count == 0)
	        {
                if (inLogger != null)
                    inLogger.Log(Logger.ELevel.eDebug, "GetSiteLocalTime - no TZ data found");
		        return curr;
	        }

            DataRow row = dtbl.Rows[0];
	        // Stays null if every zone column is null or its value is not a string; either way the
	        // server time is used.
	        string tzid =null;

	        // Find first one that's set
            if (!row.IsNull("SiteTZ"))
            {
                tzid = row["SiteTZ"] as string;
            }
            else if (!row.IsNull("SiteDivTZ"))
            {
                tzid = row["SiteDivTZ"] as string;
            }
            else if (!row.IsNull("ContractTZ"))
            {
                tzid = row["ContractTZ"] as string;
            }
            else if (!row.IsNull("ContractDivTZ"))
            {
                tzid = row["ContractDivTZ"] as string;
            }
            else if (!row.IsNull("ClientTZ"))
            {
                tzid = row["ClientTZ"] as string;
            }
            else if (!row.IsNull("DivTZ"))
            {
                tzid = row["DivTZ"] as string;
            }

            if (tzid == null)
	        {
                if (inLogger != null)
                    inLogger.Log(Logger.ELevel.eDebug, "GetSiteLocalTime - no TZ specified");
		        return curr;
	        }

            if (inLogger != null)
                inLogger.Log(Logger.ELevel.eDebug, "GetSiteLocalTime - using TZ '" + tzid + "'");

            // The ID is looked up among the time zones known to the system. An ID it does not know
            // makes this call throw, and nothing in this method catches the exception.
            DateTime ret = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(curr, tzid);
            if (inLogger != null)
                inLogger.Log(Logger.ELevel.eDebug, "GetSiteLocalTime - converted '" + curr.ToString() + "' to '" + ret.ToString() + "'");
	        return ret;
        }

        #endregion
        #region Public Methods

        // Try to find the matching sch_shifts and sch_shift_assignments entries and build
	    // sch_actualshift.associated with them
	    // Also, if this guy isn't scheduled, we'll want to create an unassigned one and
	    // attach him to that.
        protected static void RecordActualShift(ConnMgr inConnMgr,ActualShift.EClockType inClockType,
                                                PrimaryKey inTCKey,
                                                bool inClockIn,
                                                PrimaryKey inSiteKey,
                                                PrimaryKey inPostKey,
                                                PrimaryKey inEmployeeKey,
                                                ILogger inLogger,
                                                DateTime? inDateTime)
        {
	        // Each missing required input is logged and ends the call without touching the
	        // database. inTCKey and inPostKey may be null.
	        if (inConnMgr == null)
	        {
                if (inLogger != null)
                    inLogger.Log(Logger.ELevel.eCritical, "Scheduling - No ConnMgr defined");
		        return;
	        }

	        if (inSiteKey == null)
	        {
                if (inLogger != null)
                    inLogger.Log(Logger.ELevel.eError, "Scheduling - No site");
		        return;
	        }

	        if (inEmployeeKey == null)
	        {
                if (inLogger != null)
                    inLogger.Log(Logger.ELevel.eError, "Scheduling - No employee");
		        return;
	        }

            if (inLogger != null)
                inLogger.Log(Logger.ELevel.eDebug, inClockIn ? "Scheduling - Processing Clock-In" : "Scheduling - Processing Clock-Out");

	        // Get the local site time
	        DateTime now;
            // An explicit time skips the time-zone lookup completely, so replayed or test punches
            // use exactly the value given.
            if (inDateTime != null)
                now = inDateTime.Value;
            else
	            now = GetSiteLocalTime(inConnMgr, inSiteKey, inLogger);

	        // Find candidies
	        ArrayList cs = FindCandidateShifts(inConnMgr, now, inClockIn, inSiteKey, inPostKey, inLogger);
    
	        if (cs.Count == 0)
	        {
                if (inLogger != null)
                    inLogger.Log(Logger.ELevel.eInfo, "Could not find any candidate shifts");
		        return;
	        }

	        // Finds actual shifts already recorded for this shift, employee and scheduled start.
	        // The match uses the exact Start of the candidate.
	        string sql = "SELECT PK_Index,Status,ActualStart,ActualEnd,FK_Employees " +
					        "FROM sch_actualshifts WHERE FK_Shifts=@FK_Shifts AND FK_Employees=@FK_Employees AND " +
					        "ScheduledStart=@ScheduledStart";

            // Both queries are built once and reset for each candidate, then closed after the
            // loop.
            Query q = new Query(inConnMgr, sql, "sch_actualshifts", false);

	        string sql2 = "SELECT PK_Index,StartTime,EndTime,FK_Assignments,DOW " +
				          "FROM sch_permassignments WHERE FK_Shifts=@FK_Shifts AND FK_Employees=@FK_Employees AND " +
				          "StartDate<=@StartDate AND (EndDate IS NULL OR EndDate>=@EndDate)";

	        Query q2 = new Query(inConnMgr, sql2, "sch_permassignments", false);

	        // Becomes true as soon as any step has dealt with the punch. Once it is true, no
	        // further candidate is examined, and the fallback below is skipped.
	        bool ok = false;

	        // Candidates are tried in the order FindCandidateShifts produced them, which is the
	        // row order of its query.
	        foreach (CandidateShift c in cs)
	        {
		        q.Reset(sql);
		        q.AddInputParameter("@FK_Shifts", c.ShiftKey);
		        q.AddInputParameter("@FK_Employees", inEmployeeKey);
		        q.AddInputParameter("@ScheduledStart", c.Start);
        		
		        DataTable dtbl = q.Run();

		        foreach (DataRow row in dtbl.Rows)
		        {
			        // Rows without eAssigned, or with eCancelled set, are passed over. Later steps
			        // may then still create another row for the same shift.
			        EStatus stat = (EStatus) ((byte) row["Status"]);

			        if ((stat & EStatus.eAssigned)!=0 && (stat & EStatus.eCancelled)==0)
			        {
				        // A clock-in on a row that already has a start or end punch is treated as
				        // handled and writes nothing. This means a repeated clock-in does not move
				        // the recorded start.
				        if (inClockIn)
				        {
					        // Make sure he hasn't clocked in yet
					        if (!row.IsNull("ActualStart"))
					        {
						        ok = true; // We're done - don't want to clock him in again!!!!
						        break;
					        }

					        if (!row.IsNull("ActualEnd"))
					        {
						        ok = true;
						        break;
					        }
				        }
                	
				        // Reached for every clock-out on a matching row, and for clock-ins on
				        // untouched rows. A clock-out therefore overwrites any end punch already
				        // stored.
				        UpdateActualShift(inConnMgr, inClockType, inClockIn, now, inTCKey,
							  new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), inLogger);

                        if (inLogger != null)
                            inLogger.Log(Logger.ELevel.eInfo, "Clocking employee in/out of predefined actual shift");

				        ok = true;
				        break;
			        }
		        }

		        if (ok)
			        break;
        		
		        // Ok, here we are, we're going to find out if there is a permanent assignment here. In which case
		        // we use it as the schedule.  If there isn't, we just use the sch_shifts thing and
		        // set sch_actualshift.FK_ShiftAssignment to NULL...
		        q2.Reset(sql2);
		        // Looks for a permanent assignment of this employee to this shift that covers the
		        // candidate's scheduled start.
		        q2.AddInputParameter("@FK_Shifts", c.ShiftKey);
		        q2.AddInputParameter("@FK_Employees", inEmployeeKey);
		        q2.AddInputParameter("@StartDate", c.Start);
		        // Both date bounds take c.Start, so the assignment must start on or before it and
		        // must not end before it.
		        q2.AddInputParameter("@EndDate", c.Start);
        		
		        dtbl = q2.Run();

		        foreach (DataRow row in dtbl.Rows)
		        {
			        // D'oh - Check that the shift is valid this day
			        EDOW weekday = (EDOW) (int) row["DOW"];
			        // The assignment has its own weekday mask, separate from the shift's mask
			        // already checked in FindCandidateShifts.
			        if (!Includes(weekday, c.Start.DayOfWeek))
				        continue;

			        // The new row records the assignment key taken from FK_Assignments, linking
			        // the actual shift to that assignment.
			        CreateActualShift(inConnMgr, inClockType, inClockIn, now, inTCKey,
							  c, new PrimaryKey(row, "FK_Assignments", PrimaryKey.EOwner.eUnknown), inEmployeeKey, inLogger);

			        if (inLogger != null)
                        inLogger.Log(Logger.ELevel.eInfo, "Clocking employee in/out of permanent shift");

			        ok = true;
			        break;
		        }

		        if (ok)
			        break;
	        }

	        q.Close();
	        q2.Close();

	        // Reached only when no existing row and no permanent assignment applied to any
	        // candidate.
	        if (ok)
		        return;

	        // OMG - No pre-arranged assignments (planned or temporary). Find the closest and create a new one
	        CandidateShift best = null;
            // Picks one candidate as the closest; on ties the earlier one in the list stays.
            foreach (CandidateShift c in cs)
	        {
		        if (best == null)
		        {
			        best = c;
			        continue;
		        }

		        // The signed hours from the candidate's start to now are compared, and the smaller
		        // value wins. That is the latest start, even one still in the future. For example,
		        // at 07:30, a start at 08:00 gives -0.5 and beats a start at 00:00, which gives
		        // 7.5.
		        if (inClockIn)
		        {
			        // Work out which candidate's closest
			        double hellifIknow = now.Subtract(best.Start).TotalHours;
			        double hellno = now.Subtract(c.Start).TotalHours;

			        if (hellifIknow > hellno)
				        best = c;
		        }
		        else
		        {
			        // For a clock-out the same comparison uses the candidate's end, so the latest
			        // end wins.
			        double hellifIknow = now.Subtract(best.End).TotalHours;
			        double hellno = now.Subtract(c.End).TotalHours;

			        if (hellifIknow > hellno)
				        best = c;
		        }

	        }

	        if (best != null)
	        {	// It should be...
                // The assignment key is null, so the created row is linked to the shift and
                // employee only.
                CreateActualShift(inConnMgr, inClockType, true, now, inTCKey, best, null, inEmployeeKey, inLogger);
                if (inLogger != null)
                    inLogger.Log(Logger.ELevel.eInfo, "Created new actual shift for employee");
	        }
        }
 
	    // This guy is called on an IN or an OUT
	    //
	    //
	    // The structure of the shifts table is a bit confussing - basically it's one
	    // entry per post. There's only one of each sort of weekday (e.g. if you need a night, day and afternoon on
	    // Monday, you need three entries it would seem).  Means that you'd have to have three overlapping shifts
	    // for the Monday (as in may be three of these).  
	    // The INs & OUTs have to then be disambiguated on the basis of the start time
    	
	    // IN ANY CASE, Matching sch_shifts is still useful because it allows us to
	    // we know which sch_shift_assignment 
         
        public static void RecordActualShiftStart(ConnMgr inConnMgr, ActualShift.EClockType inClockType,
                                                   PrimaryKey inTCKey,
                                                   PrimaryKey inSiteKey,
                                                   PrimaryKey inPostKey,
                                                   PrimaryKey inEmployeeKey,
                                                   ILogger inLogger)
        {
	        // Uses the site's local time, looked up at the moment of the call.
	        RecordActualShift(inConnMgr, inClockType, inTCKey, true, inSiteKey, inPostKey, inEmployeeKey, inLogger, null);
        }

        /// <summary>
        /// Records a clock-in at the given time, in whatever zone the caller supplies; no
        /// conversion is applied.
        /// </summary>
        public static void RecordActualShiftStart(ConnMgr inConnMgr, ActualShift.EClockType inClockType,
                                                    PrimaryKey inTCKey,
                                                    PrimaryKey inSiteKey,
                                                    PrimaryKey inPostKey,
                                                    PrimaryKey inEmployeeKey,
                                                    ILogger inLogger,
                                                    DateTime inDateTime)
        {
	        RecordActualShift(inConnMgr, inClockType, inTCKey, true, inSiteKey, inPostKey, inEmployeeKey, inLogger, inDateTime);
        }

        /// <summary>
        /// Clock-out counterpart of RecordActualShiftStart; the punch time comes from the site's
        /// time zone.
        /// </summary>
        public static void RecordActualShiftEnd(ConnMgr inConnMgr, ActualShift.EClockType inClockType,
                                                  PrimaryKey inTCKey,
                                                  PrimaryKey inSiteKey,
                                                  PrimaryKey inPostKey,
                                                  PrimaryKey inEmployeeKey,
                                                  ILogger inLogger)
        {
	        RecordActualShift(inConnMgr, inClockType, inTCKey, false, inSiteKey, inPostKey, inEmployeeKey, inLogger, null);
        }
	
        /// <summary>
        /// Clock-out at a caller-supplied time, with no time-zone lookup.
        /// </summary>
        public static void RecordActualShiftEnd(ConnMgr inConnMgr, ActualShift.EClockType inClockType,
                                                  PrimaryKey inTCKey,
                                                  PrimaryKey inSiteKey,
                                                  PrimaryKey inPostKey,
                                                  PrimaryKey inEmployeeKey,
                                                  ILogger inLogger,
                                                  DateTime inDateTime)
        {
	        RecordActualShift(inConnMgr, inClockType, inTCKey, false, inSiteKey, inPostKey, inEmployeeKey, inLogger, inDateTime);
        }
	
        #endregion
    }

    /// <summary>
    /// Both Log methods are empty virtuals, so an instance of this class discards everything.
    /// Subclasses override them to send messages somewhere.
    /// </summary>
    public class Logger : ILogger
    {
        #region Enumeration

        /// <summary>
        /// Levels are in ascending order of severity, from eDebug at 0 to eCritical at 4.
        /// </summary>
        public enum ELevel
        {
            eDebug,
            eInfo,
            eWarning,
            eError,
            eCritical
        }

        #endregion
        #region Public Methods	

        /// <summary>
        /// Receives every message sent by TCScheduling; callers check the logger for null before
        /// calling.
        /// </summary>
        public virtual void Log(ELevel inLevel, string inMessage)
        {
            
        }

        /// <summary>
        /// Overload for reporting an exception; the base version ignores it.
        /// </summary>
        public virtual void Log(ELevel inLevel, Exception inErr)
        {
           
        }

        #endregion
    }
}
