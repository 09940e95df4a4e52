/*
 * Models one dated occurrence of a shift: its scheduled and actual start and end times, a bit-flag
 * status, the assigned employee and how each end was clocked. An instance is built either from a
 * Shift template plus a day, or from a database row through LoadFromRow, and the static
 * LoadAllShifts methods fetch those rows from sch_actualshifts. Property setters mark the object
 * changed, and Save writes an INSERT or UPDATE only when something changed and NotCounted is
 * false, then records an event. Assign, Cancel, Restore, Confirm, Clear and Transfer change state,
 * save, and write a row to sch_shifthistory. Most of them also adjust the previous employee's
 * rating, while HoursWorked and Split cut times at period boundaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using HQ.ActionSys;
using HQ.Scheduling;

namespace HQ
{
  public class ActualShift
  {
    /// <summary>
    /// Bit combination of EStatus values; LoadFromRow reads it as a byte and Save writes it with
    /// eBypassedAssignment and eDuplicatePA masked off.
    /// </summary>
    private EStatus mStatus;
    /// <summary>
    /// Set by every setter and state-changing method; Save does nothing while it is false and
    /// resets it to false after a successful write.
    /// </summary>
    private bool mChanged;
    /// <summary>
    /// When true, Save returns true without touching the database; the DataRow-and-Employee
    /// constructor sets it.
    /// </summary>
    private bool mNotCounted;
    public bool mHoursHaveBeenAdded;
    /// <summary>
    /// Null until the row has been inserted; Save uses null to choose INSERT over UPDATE and stores
    /// the key it gets back.
    /// </summary>
    private PrimaryKey mKey;
    /// <summary>
    /// Only read by IsVirtualShift and the VirtualShiftKey property.
    /// </summary>
    private PrimaryKey mVirtualShiftKey;
    private string? mComments;
    /// <summary>
    /// Kept in step with the employee's own list: Assign calls Remove on the old employee and Add
    /// on the new one.
    /// </summary>
    private Employee? mEmployee;
    private Shift? mShift;
    private Assignment? mAssignment;
    /// <summary>
    /// A constructed shift always has mScheduledEnd after mScheduledStart, because the constructor
    /// rolls an end at or before the start to the next day.
    /// </summary>
    private DateTime mScheduledStart;
    private DateTime mScheduledEnd;
    private EClockType mClockType_Start;
    private EClockType mClockType_End;
    /// <summary>
    /// Null means no earlier start was recorded; the ScheduledStart setter fills it with the first
    /// prior value, and the OrigStart getter falls back to mScheduledStart.
    /// </summary>
    private DateTime? mOrigStart;
    private int? mAccumBreak;
    /// <summary>
    /// DateTime cannot be null, so this flag says whether mActualStart holds a real value; Save
    /// writes NULL when it is false.
    /// </summary>
    private bool mHasActualStart;
    private DateTime mActualStart;
    /// <summary>
    /// Same role for mActualEnd as mHasActualStart has for mActualStart.
    /// </summary>
    private bool mHasActualEnd;
    private DateTime mActualEnd;

    /// <summary>
    /// How a start or end time was recorded, stored per end in ClockType_Start and ClockType_End.
    /// </summary>
    public enum EClockType
    {
      eNone = 0,
      eScheduled = 1,
      eManual = 2, // Manual scheduler
      eCallCenter = 3, // CCTC/Telephone Clock
      eGuardsman = 4, // HW/Guardsman
      /// <summary>
      /// Set by Split on the cut edges of both pieces.
      /// </summary>
      eSplit = 5, // internal only
      eTimeCard = 6, // punched in using id and password
    };

    /// <summary>
    /// True only for the three punch-device types; eNone, eScheduled, eManual and eSplit return
    /// false.
    /// </summary>
    public static bool IsTimeClock(EClockType inType)
    {
      return inType == EClockType.eCallCenter ||
             inType == EClockType.eGuardsman ||
             inType == EClockType.eTimeCard;
    }

    /// <summary>
    /// Flags combine, so one status can be for example assigned and tentative at once; eNotAssigned
    /// is zero, meaning no flag is set.
    /// </summary>
    [Flags]
    public enum EStatus
    {
      eNotAssigned = 0,
      eAssigned = 1,
      eTentative = 2,
      eCancelled = 4,
      eBillOnly = 8,
      eBillOT = 16,
      eNoBill = 32,
      eCleared = 64,
      eLocked = 128,
      eBypassedAssignment = 256,
      eDuplicatePA = 512,
      /// <summary>
      /// Equals 256 | 512 = 768, the exact mask Save strips before writing Status.
      /// </summary>
      eUnsavedFlags=eBypassedAssignment|eDuplicatePA
    };

    /// <summary>
    /// Written as an int into the ReasonCode column of sch_shifthistory and mapped by
    /// GetRatingDelta, GetReasonDescription and ReasonRequiresCS.
    /// </summary>
    public enum EReasonCode
    {
      eComment = 0,
      eOther = 1,
      eInitialAssignment = 2,
      eCancelled = 3,   
      eRestored = 4,
      eNoChange = 5,
      eSchedulingReq = 10,
      ePermanentAssignment = 11,
      eAssignmentChangedHR = 12,  // removed from the shift by HR (termination)
      // Values to be entered when a tentative assignment is cancelled/unfilled and it derives from the following circumstances
      eEmployeeTerminated = 100,  // AKA Terminated
      eEmployeeSick_Valid = 101,
      eEmployeeSick_Invalid = 102,
      eEmployeeAbsent = 103,        // AKA Absent
      eEmployeeVacation = 104,
      eEmployeeCallOff_Valid = 105,
      eEmployeeCallOff_Invalid = 106,
      eEmployeeArrivedLate = 107,
      eEmployeeEarlyDeparture = 108,
      eConfirmation = 200,

      // The following are to be used when a cancelled/unfilled shift is confirmed by an employee
      eNoConfirmation = 201, // AKA NC
      eEmployeeRefused_Valid = 202,       // AKA NC And Refused
      eEmployeeRefused_Invalid = 203,

      // This is used for any wrong PIN input
      eEmployeeError_WrongPIN = 210,
      eCustomerRequest = 300, // AKA CS
      eCustomChg_OTRefused = 301,
      eCustomChg_OTAccepted = 302,
      eOpenShiftNotification = 1000,
    }

    /// <summary>
    /// Builds an unsaved occurrence of inShift on the day inStartDate. mKey stays null and mChanged
    /// stays false, so a later Save inserts only after some property has been set.
    /// </summary>
    public ActualShift( Shift inShift, Assignment inAssignment, DateTime inStartDate )
    {
      mShift = inShift;
      mAssignment = inAssignment;
      mStatus = EStatus.eNotAssigned;
      mScheduledStart = inStartDate.Add( inShift.StartTime );
      mScheduledEnd = inStartDate.Add( inShift.EndTime );
      // Overnight roll-over: StartTime 22:00 and EndTime 06:00 on day D give D 22:00 to D+1 06:00;
      // equal times give a 24-hour shift.
      if( inShift.EndTime <= inShift.StartTime )
      {
        mScheduledEnd = mScheduledEnd.AddDays( 1 );
      }
      mClockType_Start = EClockType.eNone;
      mClockType_End = EClockType.eNone;
    }

    /// <summary>
    /// No shift is set here, so LoadFromRow cannot resolve the assignment, the employee is not told
    /// of this shift, and NotCounted makes Save a no-op.
    /// </summary>
    public ActualShift( DataRow inRow, Employee? inEmployee )
    {
      LoadFromRow( inRow );
      mEmployee = inEmployee;
      NotCounted = true;
    }

    /// <summary>
    /// mShift is set before LoadFromRow so the FK_Assignments column can be resolved through the
    /// shift.
    /// </summary>
    public ActualShift( ConnMgr inConnMgr, DataRow inRow, Shift? inShift, ArrayList inEmployees )
    {
      mShift = inShift;
      LoadFromRow( inRow );
      mEmployee = null;
      // A row without an employee leaves mEmployee null.
      if( inRow.IsNull( "FK_Employees" ) )
      {
        return;
      }

      PrimaryKey employeeKey = new PrimaryKey( inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown );
      // Reuses an employee already in inEmployees so every shift of one person shares one Employee
      // object, and registers this shift with it.
      foreach( Employee emp in inEmployees )
      {
        if( employeeKey == emp.Key )
        {
          mEmployee = emp;
          mEmployee.Add( this );
          return;
        }
      }
      // Employee wasn't in the collection. Add it.
      mEmployee = Employee.Load( inConnMgr, employeeKey );
      if( mEmployee != null )
      {
        inEmployees.Add( mEmployee );
        mEmployee.Add( this );
      }
    }

    /// <summary>
    /// Delegates to the shift's own ancestor lookup; returns null when the occurrence has no shift.
    /// </summary>
    public T? GetAncestor<T>() where T : SchedulingElement
    {
      if( mShift == null )
      {
        return null;
      }
      return mShift.GetAncestor<T>();
    }

    // The inRow passed is a DataRow with elements from a join of sch_actualshifts, sch_assignments and sch_shiftdefaults
    public void Update( DataRow inRow, ArrayList inEmployees )
    {
      // Unlike the ConnMgr constructor, only employees already in inEmployees are matched; no
      // database load happens, and the employee's own list is not touched, so mEmployee ends null
      // when the key is not in the list.
      LoadFromRow( inRow );
      PrimaryKey? employeeKey = null;
      mEmployee = null;
      if( !inRow.IsNull( "FK_Employees" ) )
      {
        employeeKey = new PrimaryKey( inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown );
        foreach( Employee emp in inEmployees )
        {
          if( emp.Key == employeeKey )
          {
            mEmployee = emp;
            return;
          }
        }
      }
    }

    /// <summary>
    /// Reads one sch_actualshifts row into the fields. The unboxing casts require Status to be a
    /// byte, the clock types ints and AccumBreak a long, otherwise an InvalidCastException is
    /// thrown. For Comments, OrigStart, AccumBreak and FK_Assignments, a null column leaves the
    /// field's previous value in place.
    /// </summary>
    protected void LoadFromRow( DataRow inRow )
    {
      mKey = new PrimaryKey( inRow, PrimaryKey.EOwner.eUnknown );
      mStatus = (EStatus)(byte)inRow["Status"];
      // The assignment can only be looked up through a known shift; without mShift it is left as
      // it was.
      if( !inRow.IsNull( "FK_Assignments" ) && mShift != null)
      {
        mAssignment = mShift.FindAssignment( new PrimaryKey( inRow, "FK_Assignments", PrimaryKey.EOwner.eUnknown ) );
      }
      if( !inRow.IsNull( "Comments" ) )
      {
        mComments = inRow["Comments"] as string;
      }
      mScheduledStart = (DateTime)inRow["ScheduledStart"];
      mScheduledEnd = (DateTime)inRow["ScheduledEnd"];
      mClockType_Start = (EClockType)(int)inRow["ClockType_Start"];
      mClockType_End = (EClockType)(int)inRow["ClockType_End"];
      if( !inRow.IsNull( "OrigStart" ) )
      {
        mOrigStart = (DateTime)inRow["OrigStart"];
      }
      if( inRow.IsNull( "AccumBreak" )==false )
      {
        mAccumBreak = (int)(long)inRow["AccumBreak"];
      }
      // Null actual times only clear the Has flags; mActualStart and mActualEnd keep whatever
      // value they held.
      mHasActualStart = !inRow.IsNull( "ActualStart" );
      if( mHasActualStart )
      {
        mActualStart = (DateTime)inRow["ActualStart"];
      }
      mHasActualEnd = !inRow.IsNull( "ActualEnd" );
      if( mHasActualEnd )
      {
        mActualEnd = (DateTime)inRow["ActualEnd"];
      }
    }

    /// <summary>
    /// Returns null, not an empty table, when no shifts are given. The filter is an overlap test on
    /// midnight-truncated dates: for a period from D to D+1, a shift from D-1 22:00 to D 06:00 is
    /// included because its end is after D.
    /// </summary>
    public static DataTable? LoadAllShifts( ConnMgr inConnMgr, DataTable? inShiftsDT, DateTime inStartDate, DateTime inEndDate )
    // Loads all actual shifts of the specified shifts within the period
    {
      if( inShiftsDT == null || inShiftsDT.Rows.Count == 0 )
      {
        return null;
      }
      // The FK_Shifts list comes from the PK_Index column of inShiftsDT through
      // PrimaryKey.BuildList.
      string sqlText = "SELECT * FROM sch_actualshifts WHERE ScheduledEnd>@StartDate AND ScheduledStart<@EndDate" +
                       "   AND FK_Shifts IN " + PrimaryKey.BuildList( "PK_Index", inShiftsDT );
      Query query = new Query( inConnMgr, sqlText, "sch_actualshifts", false );
      query.AddInputParameter( "@StartDate", inStartDate.Date );
      query.AddInputParameter( "@EndDate", inEndDate.Date );
      DataTable ret = query.Run();
      query.Close();
      return ret;
    }

    /// <summary>
    /// Same overlap test as the other overload, plus PK_Modified at or after inLastMod, so callers
    /// can fetch only rows changed since a previous load.
    /// </summary>
    public static DataTable? LoadAllShifts( ConnMgr inConnMgr, List<Shift> inShifts,
                                            DateTime inStartDate, DateTime inEndDate, DateTime inLastMod )
    // Loads all actual shifts of the specified shifts within the period and modified since inLastMod
    {
      if( inShifts == null || inShifts.Count == 0 )
      {
        return null;
      }
      string sqlText = "SELECT * FROM sch_actualshifts WHERE ScheduledEnd>@StartDate AND ScheduledStart<@EndDate" +
                       "   AND PK_Modified>=@PK_Modified" +
                       "   AND (";
      // The flag places " OR " only between terms; shifts with keys 5 and 9 give "(FK_Shifts=5 OR
      // FK_Shifts=9)".
      bool first = true;
      foreach( Shift shift in inShifts )
      {
        if( first == false )
        {
          sqlText += " OR ";
        }
        else
        {
          first = false;
        }
        sqlText = sqlText + "FK_Shifts=" + shift.Key.Index.ToString();
      }
      sqlText += ")";
      Query query = new Query( inConnMgr, sqlText, "sch_actualshifts", false );
      query.AddInputParameter( "@PK_Modified", inLastMod );
      query.AddInputParameter( "@StartDate", inStartDate.Date );
      query.AddInputParameter( "@EndDate", inEndDate.Date );
      DataTable ret = query.Run();
      query.Close();
      return ret;
    }

    public EStatus Status
    {
      get { return mStatus; }
    }
    public bool Assigned
    {
      get { return ( mStatus & EStatus.eAssigned ) != 0; }
    }
    public bool Cancelled
    {
      get { return ( mStatus & EStatus.eCancelled ) != 0; }
      // Each flag setter sets or clears only its own bit, leaving the others, and marks the shift
      // changed even when the bit already had that value.
      set
      {
        mChanged = true;
        mStatus = value ? ( mStatus | EStatus.eCancelled ) : ( mStatus & ~EStatus.eCancelled );
      }
    }
    public bool Cleared
    {
      get { return ( mStatus & EStatus.eCleared ) != 0; }
      set
      {
        mChanged = true;
        mStatus = value ? ( mStatus | EStatus.eCleared ) : ( mStatus & ~EStatus.eCleared );
      }
    }
    public bool BillOnly
    {
      get { return ( mStatus & EStatus.eBillOnly ) != 0; }
      set
      {
        mChanged = true;
        mStatus = value ? ( mStatus | EStatus.eBillOnly ) : ( mStatus & ~EStatus.eBillOnly );
      }
    }
    public bool BillOT
    {
      get { return ( mStatus & EStatus.eBillOT ) != 0; }
      set
      {
        mChanged = true;
        mStatus = value ? ( mStatus | EStatus.eBillOT ) : ( mStatus & ~EStatus.eBillOT );
      }
    }
    public bool NoBill
    {
      get { return ( mStatus & EStatus.eNoBill ) != 0; }
      set
      {
        mChanged = true;
        mStatus = value ? ( mStatus | EStatus.eNoBill ) : ( mStatus & ~EStatus.eNoBill );
      }
    }
    public bool Tentative
    {
      get { return ( mStatus & EStatus.eTentative ) != 0; }
      set
      {
        mChanged = true;
        mStatus = value ? ( mStatus | EStatus.eTentative ) : ( mStatus & ~EStatus.eTentative );
      }
    }
    public bool BypassedAssignment
    {
      get { return ( mStatus & EStatus.eBypassedAssignment ) != 0; }
      set
      {
        mChanged = true;
        mStatus = value ? ( mStatus | EStatus.eBypassedAssignment ) : ( mStatus & ~EStatus.eBypassedAssignment );
      }
    }
    public bool DuplicatePA
    {
      get { return ( mStatus & EStatus.eDuplicatePA ) != 0; }
      set {
        mChanged = true;
        mStatus = value ? ( mStatus | EStatus.eDuplicatePA ) : ( mStatus & ~EStatus.eDuplicatePA );
      }
    }

    /// <summary>
    /// Not a persisted field: changing it does not set mChanged.
    /// </summary>
    public bool NotCounted
    {
      get { return mNotCounted; }
      set { mNotCounted = value; }
    }

    /// <summary>
    /// Copies only the employee reference and the full status, including the unsaved flags. It
    /// neither calls Employee.Add nor marks this object changed.
    /// </summary>
    public void CloneStatus( ActualShift inShift )
    {
      mEmployee = inShift.mEmployee;
      mStatus = inShift.mStatus;
    }

    public PrimaryKey Key
    {
      get { return mKey; }
    }
    public string? Comments
    {
      get { return mComments; }
      set
      {
        mChanged = true;
        mComments = value;
      }
    }
    public Assignment? Assignment
    {
      get { return mAssignment; }
    }
    public Shift? Shift
    {
      get { return mShift; }
    }

    public Employee? Employee
    {
      get { return mEmployee; }
    }

    /// <summary>
    /// Returns null for a shift without both actual times. Otherwise it may cut this shift at
    /// inStartDate and then at inEndDate, saving both pieces when inSave is true. The piece created
    /// last is returned, and a piece made by the first cut is reachable only through the database.
    /// Shifts whose scheduled end is exactly midnight are never cut.
    /// </summary>
    public ActualShift? Split( ConnMgr inConnMgr, DateTime inStartDate, DateTime inEndDate, bool inSave )
    /*
                   --|===||3|==||2|========||1|============|===|--
                     A       B            C               D   E
                             * |--------------------------------|
        1) The shift started before the period in question and ended after the beginning of the period. 
              Split this shift at the beginning of the period, creating a new shift at A.
                   --|==========A|============|===|--
                   --|===|B|=====|============|===|--
           After the split, this ActualShift should be checked again for Case 2.
        2) The shift starts during the period and ends after the end of the period.
                            --B|============|===|--
                   --|D|======|============|===|--
           After the split, this ActualShift should be checked to see if the end can now be truncated.
    */
    {
      if( !HasActualStart || !HasActualEnd )
      {
        // This shift has not occurred yet.
        return null;
      }
      ActualShift? ret = null;
      // Example: a shift D-1 22:00 to D 06:00 with inStartDate D matches, since D-1 is before D
      // and 06:00 is not midnight. The new piece runs from D 00:00 to D 06:00, and this one is cut
      // back to D-1 22:00 to D 00:00, with eSplit on the joined edges.
      if( ScheduledStart.Date < inStartDate && ScheduledEndTime != TimeSpan.Zero )
      {
        // The new piece has no key, so its Save inserts it.
        ret = new ActualShift( Shift, Assignment, inStartDate );
        ret.CloneStatus( this );
        ret.ScheduledStart = inStartDate;
        ret.ScheduledEnd = ScheduledEnd;
        ret.ActualStart = inStartDate;
        ret.ActualEnd = ActualEnd;
        ret.ClockType_Start = EClockType.eSplit;
        ret.ClockType_End = ClockType_End;
        // Must follow the ScheduledStart assignment above, because that setter records the
        // constructor's start as OrigStart; this line replaces it with the original start of the
        // shift being cut.
        ret.OrigStart = OrigStart;
        if(inSave)
        {
          ret.Save( inConnMgr );
        }
        ScheduledEnd = inStartDate;
        ActualEnd = inStartDate;
        ClockType_End = EClockType.eSplit;
        if(inSave)
        {
          Save( inConnMgr );
        }
      }
      // Tested after the first cut, against the possibly shortened end. It splits off the part
      // from inEndDate onward in the same way.
      if( ScheduledEnd.Date >= inEndDate && ScheduledStart < inEndDate && ScheduledEndTime != TimeSpan.Zero )
      {
        ret = new ActualShift( Shift, Assignment, inEndDate );
        ret.CloneStatus( this );
        ret.ScheduledStart = inEndDate;
        ret.ScheduledEnd = ScheduledEnd;
        ret.ActualStart = inEndDate;
        ret.ActualEnd = ActualEnd;
        ret.ClockType_Start = EClockType.eSplit;
        ret.ClockType_End = ClockType_End;
        ret.OrigStart = OrigStart;
        if(inSave)
        {
          ret.Save( inConnMgr );
        }
        ScheduledEnd = inEndDate;
        ActualEnd = inEndDate;
        ClockType_End = EClockType.eSplit;
        if(inSave)
        {
          Save( inConnMgr );
        }
      }
      return ret;
    }

    /// <summary>
    /// Returns the first scheduled start before any rescheduling, or the current scheduled start
    /// when none was recorded.
    /// </summary>
    public DateTime OrigStart
    {
      get
      {
        if( mOrigStart == null )
        {
          // No original time was saved
          return mScheduledStart;
        }
        return (DateTime)mOrigStart!;
      }
      set
      {
        mOrigStart = value;
        mChanged = true;
      }
    }

    public int? AccumBreak
    {
      get { return mAccumBreak; }
      set
      {
        mAccumBreak = value;
        mChanged = true;
      }
    }

    public DateTime StartDate
    {
      get { return mScheduledStart; }
    }

    /// <summary>
    /// Only the first change is remembered: moving 08:00 to 09:00 and then to 10:00 leaves
    /// OrigStart at 08:00.
    /// </summary>
    public DateTime ScheduledStart
    {
      get { return mScheduledStart; }
      set
      {
        if( mOrigStart == null && mScheduledStart != value )
        {
          mOrigStart = mScheduledStart;
        }
        mChanged = true;
        mScheduledStart = value;
      }
    }
    /// <summary>
    /// Keeps the date and replaces the time of day. It neither records OrigStart nor adjusts the
    /// end.
    /// </summary>
    public TimeSpan ScheduledStartTime
    {
      get { return mScheduledStart.TimeOfDay; }
      set
      {
        mScheduledStart = mScheduledStart.Date.Add( value );
        mChanged = true;
      }
    }
    public DateTime ScheduledEnd
    {
      get { return mScheduledEnd; }
      set
      {
        mChanged = true;
        mScheduledEnd = value;
      }
    }
    /// <summary>
    /// The end is rebuilt on the start's date and rolled a day forward when it is not after the
    /// start time. With a start of 22:00, setting 06:00 gives 06:00 on the next day.
    /// </summary>
    public TimeSpan ScheduledEndTime
    {
      get { return mScheduledEnd.TimeOfDay; }
      set
      {
        mScheduledEnd = mScheduledStart.Date.Add( value );
        if( ScheduledEndTime <= ScheduledStartTime )
        {
          mScheduledEnd = mScheduledEnd.AddDays( 1 );
        }
        mChanged = true;
      }
    }
    /// <summary>
    /// Clips a start-to-end interval to a period and returns hours, never negative.
    /// </summary>
    protected static decimal HoursWorked( DateTime inStartDate, DateTime inEndDate,
                                          DateTime inRealStart, DateTime inRealEnd )
    // We don't want to double count hours if a shift happens to span midnight.
    // So, e.g., if a shift goes from Wednesday at 22:00 to Thursday at 02:00, then
    // for Wednesday, this function should return 2 hours, and 0 for Thursday.
    {
      decimal hoursWorked;
      hoursWorked=0;
      // A start before the period counts from inStartDate to the real end.
      if( inRealStart < inStartDate )
      {
        hoursWorked = (decimal)( inRealEnd.Subtract( inStartDate ) ).TotalHours;
      }
      else if( inRealStart.Date >= inEndDate )
      {
        hoursWorked = (decimal)( 0 );
      }
      else if( inRealEnd.Date >= inEndDate )
      {
        hoursWorked = (decimal)( inRealEnd.Subtract( inRealStart ).TotalHours - inRealEnd.TimeOfDay.TotalHours );
      }
      else
      {
        hoursWorked = (decimal)( inRealEnd.Subtract( inRealStart ).TotalHours );
      }
      if( hoursWorked < 0 )
      {
        hoursWorked = 0;
      }
      return hoursWorked;
    }
    /// <summary>
    /// Scheduled hours within the period, or zero for a cancelled shift.
    /// </summary>
    public decimal ScheduledHours( DateTime inStartDate, DateTime inEndDate )
    {
      if( Cancelled )
      {
        return 0m;
      }
      return HoursWorked( inStartDate, inEndDate, ScheduledStart, ScheduledEnd );
    }
    public EClockType ClockType_Start
    {
      get { return mClockType_Start; }
      set
      {
        mChanged = true;
        mClockType_Start = value;
      }
    }
    public EClockType ClockType_End
    {
      get { return mClockType_End; }
      set
      {
        mChanged = true;
        mClockType_End = value;
      }
    }
    public bool HasActualStart
    {
      get { return mHasActualStart; }
      set
      {
        mChanged = true;
        mHasActualStart = value;
      }
    }
    public DateTime ActualStart
    {
      get { return mActualStart; }
      set
      {
        mChanged = true;
        mActualStart = value;
        mHasActualStart = true;
      }
    }
    /// <summary>
    /// Seconds are dropped, so 07:59:45 becomes 07:59. The date comes from the scheduled start, and
    /// the time is marked as present.
    /// </summary>
    public TimeSpan ActualStartTime
    {
      get { return mActualStart.TimeOfDay; }
      set
      {
        if( value.Seconds != 0 )
        {
          value = new TimeSpan( value.Hours, value.Minutes, 0 );
        }
        mActualStart = mScheduledStart.Date.Add( value );
        mHasActualStart = true;
        mChanged = true;
      }
    }
    public bool HasActualEnd
    {
      get { return mHasActualEnd; }
      set
      {
        mChanged = true;
        mHasActualEnd = value;
      }
    }
    public DateTime ActualEnd
    {
      get { return ( mActualEnd ); }
      set
      {
        mChanged = true;
        mActualEnd = value;
        mHasActualEnd = true;
      }
    }
    /// <summary>
    /// Built on the scheduled end's date and rolled forward a day when it is not after the actual
    /// start. Setting ActualStart first makes that comparison meaningful.
    /// </summary>
    public TimeSpan ActualEndTime
    {
      get { return ( mActualEnd.TimeOfDay ); }
      set
      {
        if( value.Seconds != 0 )
        {
          value = new TimeSpan( value.Hours, value.Minutes, 0 );
        }
        mActualEnd = mScheduledEnd.Date.Add( value );
        // Example: actual start D 08:00 and scheduled end on D; setting 07:30 gives D 07:30, which
        // is not after the start, so the end becomes D+1 07:30.
        if( mActualEnd <= mActualStart )
        {
          mActualEnd = mActualEnd.AddDays( 1 );
        }
        mHasActualEnd = true;
        mChanged = true;
      }
    }
    /// <summary>
    /// Zero unless both actual times exist and the shift is not cancelled; otherwise the actual
    /// interval is clipped by HoursWorked.
    /// </summary>
    public decimal ActualHours( DateTime inStartDate, DateTime inEndDate )
    {
      if( !mHasActualStart || !mHasActualEnd )
      {
        return 0m;
      }
      if( Cancelled )
      {
        return 0m;
      }
      return HoursWorked( inStartDate, inEndDate, ActualStart, ActualEnd );
    }
    /// <summary>
    /// Cancelled wins over assigned. An assigned shift shows the assignment name followed by the
    /// employee, or the employee alone when there is no assignment.
    /// </summary>
    public override string ToString()
    {
      string desc = "<unassigned>";
      if( Cancelled )
      {
        desc = "<cancelled>";
      }
      else if( Assigned )
      {
        if( mAssignment != null )
        {
          desc = mAssignment.Name;
          if( mEmployee != null )
          {
            desc += ": " + mEmployee.NameLF;
          }
        }
        else if( mEmployee != null )
        {
          desc = mEmployee.NameLF;
        }
      }
      return desc;
    }

    /// <summary>
    /// Codes without a case, such as eOther or eOpenShiftNotification, give 0. Only eNoConfirmation
    /// (-0.1), the invalid-notice and invalid-refusal codes (-0.5) and eEmployeeAbsent (-1.0) are
    /// negative.
    /// </summary>
    public static float GetRatingDelta( EReasonCode inCode )
    {
      float change = 0;
      switch( inCode )
      {
        case EReasonCode.eComment:
          change = 0.0f;
          break;
        case EReasonCode.eInitialAssignment:
          change = 0.0f;
          break;
        case EReasonCode.eCancelled:
          change = 0.0f;
          break;
        case EReasonCode.eRestored:
          change = 0.0f;
          break;
        case EReasonCode.eConfirmation:
          change = 0.0f;
          break;
        case EReasonCode.eNoConfirmation:
          change = -0.1f;
          break;
        case EReasonCode.eSchedulingReq:
          change = 0.0f;
          break;
        case EReasonCode.eEmployeeTerminated:
          change = 0.0f;
          break;
        case EReasonCode.eEmployeeSick_Valid:
          change = 0.0f;
          break;
        case EReasonCode.eEmployeeSick_Invalid:
          change = -0.5f;
          break;
        case EReasonCode.eEmployeeAbsent:
          change = -1.0f;
          break;
        case EReasonCode.eEmployeeVacation:
          change = 0.0f;
          break;
        case EReasonCode.eEmployeeCallOff_Valid:
          change = 0.0f;
          break;
        case EReasonCode.eEmployeeCallOff_Invalid:
          change = -0.5f;
          break;
        case EReasonCode.eEmployeeRefused_Valid:
          change = 0.0f;
          break;
        case EReasonCode.eEmployeeRefused_Invalid:
          change = -0.5f;
          break;
        case EReasonCode.eEmployeeError_WrongPIN:
          change =0.0f;
          break;
        case EReasonCode.eCustomerRequest:
          change = 0.0f;
          break;
      }
      return change;
    }
    /// <summary>
    /// Any int outside the listed values falls to the default text.
    /// </summary>
    public static string GetReasonDescription( EReasonCode inCode )
    {
      switch( inCode )
      {
        case EReasonCode.eComment:                      return "Comment";
        case EReasonCode.eOther:                        return "Unspecified reason";
        case EReasonCode.eNoChange:                     return "No change";
        case EReasonCode.eInitialAssignment:            return "Initial Assignment";
        case EReasonCode.ePermanentAssignment:          return "Permanent Assignment";
        case EReasonCode.eAssignmentChangedHR:          return "Assignment changed by HR";
        case EReasonCode.eCancelled:                    return "Cancelled";
        case EReasonCode.eRestored:                     return "Restored";
        case EReasonCode.eConfirmation:                 return "Tentative Assignment Confirmed";
        case EReasonCode.eNoConfirmation:               return "Tentative Assignment Not Confirmed";
        case EReasonCode.eSchedulingReq:                return "Scheduling error/requirement";
        case EReasonCode.eEmployeeTerminated:           return "Employee terminated";
        case EReasonCode.eEmployeeSick_Valid:           return "Employee sick (acceptable notice)";
        case EReasonCode.eEmployeeSick_Invalid:         return "Employee sick (unacceptable notice)";
        case EReasonCode.eEmployeeAbsent:               return "Employee absent (no call, no show)";
        case EReasonCode.eEmployeeVacation:             return "Employee vacation/time-off";
        case EReasonCode.eEmployeeCallOff_Valid:        return "Employee call-off (acceptable notice)";
        case EReasonCode.eEmployeeCallOff_Invalid:      return "Employee call-off (unacceptable notice)";
        case EReasonCode.eEmployeeArrivedLate:          return "Employee arrived late";
        case EReasonCode.eEmployeeEarlyDeparture:       return "Employee left early";
        case EReasonCode.eEmployeeRefused_Valid:        return "Employee refused assignment (valid reason)";
        case EReasonCode.eEmployeeRefused_Invalid:      return "Employee refused assignment (invalid reason)";
        case EReasonCode.eEmployeeError_WrongPIN:       return "Employee error (wrong PIN)";
        case EReasonCode.eCustomerRequest:              return "Customer Request";
        case EReasonCode.eCustomChg_OTRefused:          return "Customer change (overtime refused)";
        case EReasonCode.eCustomChg_OTAccepted:         return "Customer change (overtime accepted)";
        case EReasonCode.eOpenShiftNotification:        return "Open Shift Notification";
        default:                                        return "unknown reason code";
      }
    }
    /// <summary>
    /// True only for the six listed codes.
    /// </summary>
    public static bool ReasonRequiresCS( EReasonCode inCode)
    {
      switch (inCode)
      {
        case EReasonCode.eEmployeeSick_Invalid:
        case EReasonCode.eEmployeeAbsent:
        case EReasonCode.eEmployeeCallOff_Invalid:
        case EReasonCode.eEmployeeRefused_Invalid:
        case EReasonCode.eEmployeeError_WrongPIN:
        case EReasonCode.eCustomerRequest:
          return true;
      }
      return false;
    }
    public static string GetClockTypeDescription( EClockType inType )
    {
      switch( inType )
      {
        case EClockType.eNone:              return "None";
        case EClockType.eScheduled:         return "Scheduled";
        case EClockType.eManual:            return "Manual";
        case EClockType.eCallCenter:        return "CallCenter";
        case EClockType.eGuardsman:         return "Guardsman";
        case EClockType.eSplit:             return "Split";
        case EClockType.eTimeCard :         return "TimeCard";
        default:                            return "Unknown ClockType";
      }
    }
    /// <summary>
    /// Checks run in precedence order, so eAssigned | eTentative (3) gives "Tentative" and any
    /// cancelled status gives "Cancelled". A status holding only eBillOT, eNoBill or eCleared gives
    /// "&lt;Unknown&gt;".
    /// </summary>
    public static string StatusString( EStatus inCode )
    {
      if( inCode == EStatus.eNotAssigned ) return "Open";
      if( ( inCode & EStatus.eCancelled ) != 0 ) return "Cancelled";
      if( ( inCode & EStatus.eTentative ) != 0 ) return "Tentative";
      if( ( inCode & EStatus.eAssigned ) != 0 ) return "Assigned";
      if( ( inCode & EStatus.eBillOnly ) != 0 ) return "Bill Only";
      if( ( inCode & EStatus.eLocked ) != 0 ) return "Locked";
      return "<Unknown>";
    }

    /// <summary>
    /// Reassigns the shift, then logs the reason and adjusts the rating of the employee who held it
    /// before, which may be null.
    /// </summary>
    public void Assign( ConnMgr inConnMgr, Employee inEmployee, EReasonCode inReason, string? inComments )
    {
      Employee oldEmployee = mEmployee!;
      Assign( inEmployee );
      // A shift not stored yet (an open one shown from its schedule) is saved first, so the
      // history entry has the shift's key.
      if( mKey == null )
      {
        Save( inConnMgr );
      }
      AddHistoryEntry( inConnMgr, inReason, oldEmployee, inComments );
      if( oldEmployee != null )
      {
        oldEmployee.AlterRating( inConnMgr, inReason );
      }
    }

    /// <summary>
    /// Passing null unassigns the shift. Removes it from the old employee's list, adds it to the
    /// new one, clears Cleared when someone is assigned, and sets or clears the eAssigned bit to
    /// match.
    /// </summary>
    public void Assign( Employee? inEmployee )
    {
      if( mEmployee != null )
      {
        mEmployee.Remove( this );
      }
      mEmployee = inEmployee;
      if( mEmployee != null )
      {
        mEmployee.Add( this );
        Cleared = false;
      }
      mStatus = mEmployee == null ? ( mStatus & ~EStatus.eAssigned ) : ( mStatus | EStatus.eAssigned );
      mChanged = true;
    }

    /// <summary>
    /// No-op unless cancelled. Clears both Cancelled and Cleared, saves, and logs eRestored against
    /// the current employee.
    /// </summary>
    public void Restore( ConnMgr inConnMgr )
    {
      if( !Cancelled )
      {
        return;
      }
      Employee oldEmployee = mEmployee!;
      Cancelled = false;
      Cleared = false;
      mChanged = true;
      Save( inConnMgr );
      AddHistoryEntry( inConnMgr, EReasonCode.eRestored, oldEmployee, null );
      if( oldEmployee != null )
      {
        oldEmployee.AlterRating( inConnMgr, EReasonCode.eRestored );
      }
    }

    /// <summary>
    /// No-op when already cancelled. The employee stays attached; only the flag changes before
    /// save, history and rating.
    /// </summary>
    public void Cancel( ConnMgr inConnMgr )
    {
      if( Cancelled )
      {
        return;
      }
      Employee oldEmployee = mEmployee!;
      Cancelled = true;
      mChanged = true;
      Save( inConnMgr );
      AddHistoryEntry( inConnMgr, EReasonCode.eCancelled, oldEmployee, null );
      if( oldEmployee != null )
      {
        oldEmployee.AlterRating( inConnMgr, EReasonCode.eCancelled );
      }
    }

    /// <summary>
    /// No-op unless tentative. Clearing the flag is saved and logged as eConfirmation.
    /// </summary>
    public void Confirm( ConnMgr inConnMgr)
    {
      if( !Tentative )
      {
        return;
      }
      Employee oldEmployee = mEmployee!;
      Tentative = false;
      mChanged = true;
      Save( inConnMgr );
      AddHistoryEntry( inConnMgr, EReasonCode.eConfirmation, oldEmployee, null );
      if( oldEmployee != null )
      {
        oldEmployee.AlterRating( inConnMgr, EReasonCode.eConfirmation );
      }
    }

    /// <summary>
    /// No-op when not assigned. The shift is unassigned first, then marked Cleared, so the history
    /// row and rating change go to the employee who was removed.
    /// </summary>
    public void Clear( ConnMgr inConnMgr, EReasonCode inReason, string? inComment )
    {
      if( !Assigned )
      {
        return;
      }
      Employee? oldEmployee = mEmployee;
      Assign((Employee?)null );
      Cleared = true;
      mChanged = true;
      Save( inConnMgr );
      AddHistoryEntry( inConnMgr, inReason, oldEmployee!, inComment );
      if( oldEmployee != null )
      {
        oldEmployee.AlterRating( inConnMgr, inReason );
      }
    }

    /// <summary>
    /// Moves the employee, status and actual times to inDestination and saves it before this shift
    /// is cancelled and saved. The status is therefore copied while it still lacks this
    /// cancellation. Neither history row names an employee, the destination must have an Assignment
    /// for the comment, and the employee's own shift list is not updated.
    /// </summary>
    public void Transfer( ConnMgr inConnMgr, ActualShift inDestination )
    {
      inDestination.mEmployee = mEmployee;
      inDestination.mStatus = mStatus;
      inDestination.mHasActualStart = mHasActualStart;
      inDestination.mActualStart = mActualStart;
      inDestination.mHasActualEnd = mHasActualEnd;
      inDestination.mActualEnd = mActualEnd;
      inDestination.mClockType_Start = mClockType_Start;
      inDestination.mClockType_End = mClockType_End;
      inDestination.Cleared = false;
      inDestination.mChanged = true;
      inDestination.Save( inConnMgr );
      Cancelled = true;
      mChanged = true;
      Save( inConnMgr );
      inDestination.AddHistoryEntry( inConnMgr, EReasonCode.eSchedulingReq, null, "Transferred from other assignment" );
      AddHistoryEntry( inConnMgr, EReasonCode.eCancelled, null, "Transferred to " + inDestination.Assignment!.Name );
    }

    /// <summary>
    /// Writes one sch_shifthistory row; an empty or null comment is stored as NULL, and the
    /// employee key may be null.
    /// </summary>
    public static void AddHistoryEntry( ConnMgr inConnMgr, PrimaryKey inActualShiftKey, EReasonCode inReason, PrimaryKey? inEmployeeKey, string? inComment )
    {
      string sqlText = "INSERT INTO sch_shifthistory SET " +
                       "FK_ActualShifts=@FK_ActualShifts," +
                       "FK_Employees=@FK_Employees, " +
                       "ReasonCode=@ReasonCode, " +
                       "Comment=@Comment";

      NonQuery query = new NonQuery( inConnMgr, sqlText );
      query.AddInputParameter( "@FK_ActualShifts", inActualShiftKey );
      query.AddInputParameter( "@FK_Employees", inEmployeeKey );
      query.AddInputParameter( "@ReasonCode", (int)inReason );
      query.AddInputParameter( "@Comment", ( inComment == null || inComment.Length == 0 ) ? null : inComment );
      query.Run();
      query.Close();
    }

    /// <summary>
    /// Uses this shift's Key, so the shift must already have been saved.
    /// </summary>
    public void AddHistoryEntry( ConnMgr inConnMgr, EReasonCode inReason, Employee? inEmployee, string? inComment )
    {
      AddHistoryEntry( inConnMgr, Key, inReason, ( inEmployee == null ) ? null : inEmployee.Key, inComment );
    }

    /// <summary>
    /// Writes only when changed and counted, and every shown path returns true.
    /// </summary>
    public bool Save( ConnMgr inConnMgr )
    {
      if( !mChanged )
      {
        return ( true );
      }
      if( NotCounted )
      {
        return true;
      }
      // mEmployee may be null here; the null checks below handle it.
      Employee employee = mEmployee!;
      bool isNew = mKey == null;
      string sqlText = isNew ? "INSERT INTO " : "UPDATE ";
      sqlText = sqlText + "sch_actualshifts SET FK_Shifts=@FK_Shifts, FK_Assignments=@FK_Assignments," +
                          "Comments=@Comments, ScheduledStart=@ScheduledStart, ScheduledEnd=@ScheduledEnd," +
                          "Status=@Status, ActualStart=@ActualStart, ActualEnd=@ActualEnd, " +
                          "AccumBreak=@AccumBreak,ClockType_Start=@ClockType_Start, ClockType_End=@ClockType_End, OrigStart=@OrigStart";
      // FK_Employees is set only when an employee is present; otherwise the statement leaves that
      // column out.
      if( employee != null )
      {
        sqlText += ",FK_Employees=@FK_Employees";
      }
      // Only updates target an existing row; the key supplies both the WHERE text and its
      // parameters.
      if( mKey != null )
      {
        sqlText = sqlText + " WHERE " + PrimaryKey.WhereClause;
      }

      NonQuery query = new NonQuery( inConnMgr, sqlText );
      if( mKey != null )
      {
        mKey.AddWhereParms( query );
      }
      if( employee != null )
      {
        query.AddInputParameter( "@FK_Employees", employee.Key );
      }
      // A shift is required here; an instance built without one throws at this line.
      query.AddInputParameter( "@FK_Shifts", mShift!.Key );
      query.AddInputParameter( "@FK_Assignments", mAssignment == null ? null : mAssignment.Key );
      query.AddInputParameter( "@Comments", ( mComments == null || mComments.Length == 0 ) ? null : mComments );
      query.AddInputParameter( "@ScheduledStart", ScheduledStart );
      query.AddInputParameter( "@ScheduledEnd", mScheduledEnd );
      query.AddInputParameter( "@Status", (int)mStatus & ~768 ); // 512 and 256 are not to be saved!
      query.AddInputParameter( "@ClockType_Start", (int)mClockType_Start );
      query.AddInputParameter( "@ClockType_End", (int)mClockType_End );
      if( mOrigStart == null )
      {
        query.AddInputParameter( "@OrigStart", null );
      }
      else
      {
        query.AddInputParameter( "@OrigStart", mOrigStart.Value );
      }
      query.AddInputParameter( "@AccumBreak", mAccumBreak );
      if( HasActualStart )
      {
        query.AddInputParameter( "@ActualStart", mActualStart );
      }
      else
      {
        query.AddInputParameter( "@ActualStart", null );
      }
      if( HasActualEnd )
      {
        query.AddInputParameter( "@ActualEnd", mActualEnd );
      }
      else
      {
        query.AddInputParameter( "@ActualEnd", null );
      }
      // For inserts, Run returns the new row's key, which later history entries and the event
      // below need.
      if( isNew )
      {
        mKey = query.Run( "sch_actualshifts" );
      }
      else
      {
        query.Run();
      }
      query.Close();
      // Raised after the write so the event carries the key, including a newly assigned one.
      Event shiftEvent = new Event( // Notification of display object
                          isNew ? ESchedulingEvents.eActualShiftAdded : ESchedulingEvents.eActualShiftUpdated,
                          mKey, PrimaryKey.EOwner.eActualShift );
      shiftEvent.Save( inConnMgr );
      mChanged = false;
      return true;
    }

    /// <summary>
    /// True for an occurrence that has never been stored but carries a key set through
    /// VirtualShiftKey.
    /// </summary>
    public bool IsVirtualShift => mKey == null && mVirtualShiftKey != null;

    public PrimaryKey? VirtualShiftKey
    {
      get { return mVirtualShiftKey; }
      set { mVirtualShiftKey = value; }
    }
  }
}
