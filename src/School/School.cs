using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.School
{
	/// <summary>
	/// Supplies static methods that resolve academy events, statuses and plans to their descriptions.
	/// </summary>
	public class School
	{
		/// <summary>
		/// Events for a student activity record.
		/// </summary>
		public enum EStudentEvents
		{
			/// <summary>
			/// No event
			/// </summary>
			eNone = 0,
			/// <summary>
			/// Student enrolled.
			/// </summary>
			eStudentEnrolled = 1,
			/// <summary>
			/// Student dropped.
			/// </summary>
			eStudentDropped = 2,
			/// <summary>
			/// Student passed.
			/// </summary>
			eStudentPassed = 3,
			/// <summary>
			/// Student failed.
			/// </summary>
			eStudentFailed = 4,
			/// <summary>
			/// Student activated.
			/// </summary>
			eStudentActivated = 5,
			/// <summary>
			/// Comment on the student.
			/// </summary>
			eStudentComment = 6,
			eAttended = 7,
			eNoShow = 8,
			eGraded = 9,
			eCertified = 10,
			eRegistered = eStudentEnrolled,
			eRemoved = eStudentDropped,
		}
		/// <summary>
		/// Events for a class activity record.
		/// </summary>
		public enum EAcademyEvents
		{
			/// <summary>
			/// No events
			/// </summary>
			eNone = 0,
			/// <summary>
			/// Class scheduled
			/// </summary>
			eClassScheduled = 10,
			/// <summary>
			/// Class enrollement closed.
			/// </summary>
			eClassClosed = 11,
			/// <summary>
			/// Class marked in progress
			/// </summary>
			eClassInProgress = 12,
			/// <summary>
			/// Class marked completed
			/// </summary>
			eClassCompleted = 13,
			/// <summary>
			/// Class marked Cancelled.
			/// </summary>
			eClassCancelled = 14,
			/// <summary>
			/// Class enrollment was opened.
			/// </summary>
			eClassOpened = 15,
			/// <summary>
			/// Commented the class.
			/// </summary>
			eClassComment = 16,
			/// <summary>
			/// Printed the class roster.
			/// </summary>
			eRosterPrinted = 20,
			eClassPretestsComplete = 21,
			eClassMidTestsComplete = 22,
			eClassPostTestsComplete = 23,
			eAllTestsComplete = 24,
			eClassInstructorAssigned = 25,
			eClassEnrollerAssigned = 26,
			ePostCompleted = eClassCompleted,
		}
		/// <summary>
		/// Automation options. 
		/// </summary>
		public enum EAutomationOptions
		{
			/// <summary>
			/// No automation.
			/// </summary>
			eNone = 0,
			/// <summary>
			/// Email everyone when marked passed.
			/// </summary>
			ePassEmail = 1,
			/// <summary>
			/// Email everyone when marked failed.
			/// </summary>
			eFailEmail = 2,
			/// <summary>
			/// Email everyone when marked dropped.
			/// </summary>
			eDropEmail = 4,
			/// <summary>
			/// Deny pass when required action not completed.
			/// </summary>
			ePassDeny = 8,
			/// <summary>
			/// Deny fail when required action not completed.
			/// </summary>
			eFailDeny = 16,
			/// <summary>
			/// Deny dropped when required action not completed.
			/// </summary>
			eDropDeny = 32,
		}
		/// <summary>
		/// Status of a class in the academy.
		/// </summary>
		public enum EClassStatus
		{
			/// <summary>
			/// Enrollment is open.
			/// </summary>
			eOpen = 0,
			/// <summary>
			/// Enrollment is closed.
			/// </summary>
			eEnrollmentClosed = 10,
			/// <summary>
			/// The numeric order of these statuses matters. PrintClassEnrollment selects classes by
			/// the range from eOpen to eInProgress.
			/// </summary>
			eInProgress = 20,
			eCompleted = 50,
			eCancelled = 99,
			eScheduled = eOpen,
			eClosed = eEnrollmentClosed,
			eStarted = eInProgress,
		}
		/// <summary>
		/// Status of the student in the academy.
		/// </summary>
		public enum EStudentStatus
		{
			/// <summary>
			/// The student is active.
			/// </summary>
			eActive = 0,
			/// <summary>
			/// The student passed.
			/// </summary>
			ePassed = 10,
			/// <summary>
			/// The student failed.
			/// </summary>
			eFailed = 15,
			/// <summary>
			/// The student dropped.
			/// </summary>
			eDropped = 20,
		}

		/// <summary>
		/// The plan under which is the student is registered.
		/// </summary>
		public enum EStudentPaymentPlan
		{
			/// <summary>
			/// Prepaid plan.
			/// </summary>
			ePrepaidPlan = 0,
			/// <summary>
			/// Applicant plan.
			/// </summary>
			eApplicantPlan = 10,
			/// <summary>
			/// Employee plan.
			/// </summary>
			eEmployeePlan = 20,
			/// <summary>
			/// Paid employee plan.
			/// </summary>
			ePaidEmployeePlan = 21,
			/// <summary>
			/// Non-charged employee plan.
			/// </summary>
			eNonchargedEmployeePlan = 22,
			/// <summary>
			/// Client plan.
			/// </summary>
			eClientPlan = 30,
		}

		/// <summary>
		/// Resolves a student event to its string representation.
		/// </summary>
		/// <param name="inEvent">The event to resolve.</param>
		/// <returns>The string representation (description).</returns>
		public static string EventMessage(EStudentEvents inEvent)
		{
			switch (inEvent)
			{
			case EStudentEvents.eNone:
				return SchoolLocalization.s_None;
			case EStudentEvents.eStudentEnrolled:
				return SchoolLocalization.s_StudentEnrolled;
			case EStudentEvents.eStudentDropped:
				return SchoolLocalization.s_StudentDropped;
			case EStudentEvents.eStudentPassed:
				return SchoolLocalization.s_StudentPassed;
			case EStudentEvents.eStudentFailed:
				return SchoolLocalization.s_StudentFailed;
			case EStudentEvents.eStudentActivated:
				return SchoolLocalization.s_StudentActivated;
			case EStudentEvents.eStudentComment:
				return SchoolLocalization.s_StudentComment;
			}
			// Values with no case fall through to this text. Unlike the other resolvers, it is not
			// localized.
			return "<Unknown>";
		}
		/// <summary>
		/// Resolves a class event to its string representation.
		/// </summary>
		/// <param name="inEvent">The event to resolve.</param>
		/// <returns>The string representation (description).</returns>
		public static string EventMessage(EAcademyEvents inEvent)
		{
			switch (inEvent)
			{
			case EAcademyEvents.eNone:
				return SchoolLocalization.s_None;
			case EAcademyEvents.eClassScheduled:
				return SchoolLocalization.s_ClassScheduled;
			case EAcademyEvents.eClassClosed:
				return SchoolLocalization.s_ClassClosed;
			case EAcademyEvents.eClassInProgress:
				return SchoolLocalization.s_ClassInProgress;
			case EAcademyEvents.eClassCompleted:
				return SchoolLocalization.s_ClassCompleted;
			case EAcademyEvents.eClassCancelled:
				return SchoolLocalization.s_ClassCancelled;
			case EAcademyEvents.eClassOpened:
				return SchoolLocalization.s_ClassOpened;
			case EAcademyEvents.eClassComment:
				return SchoolLocalization.s_ClassComment;
			case EAcademyEvents.eRosterPrinted:
				return SchoolLocalization.s_ClassRosterPrinted;
			}
			return "<Unknown>";
		}

		/// <summary>
		/// Resolves a class status to its string representation.
		/// </summary>
		/// <param name="inStatus">The status to resolve.</param>
		/// <returns>The string representation (description).</returns>
		public static string Status(EClassStatus inStatus)
		{
			switch (inStatus)
			{
			case EClassStatus.eOpen:
				return SchoolLocalization.s_Open;
			case EClassStatus.eEnrollmentClosed:
				return SchoolLocalization.s_Closed;
			case EClassStatus.eInProgress:
				return SchoolLocalization.s_InProgress;
			case EClassStatus.eCompleted:
				return SchoolLocalization.s_Completed;
			case EClassStatus.eCancelled:
				return SchoolLocalization.s_Cancelled;
			}
			// Values not listed in EClassStatus, such as a raw integer read from the database,
			// fall through to an unlocalized "Unknown".
			return "Unknown";

		}

		/// <summary>
		/// Resolves a student status to its string representation.
		/// </summary>
		/// <param name="inStatus">The status to resolve.</param>
		/// <returns>The string representation (description).</returns>
		public static string Status(EStudentStatus inStatus)
		{
			switch (inStatus)
			{
			case EStudentStatus.eActive:
				return SchoolLocalization.s_Active;
			case EStudentStatus.eDropped:
				return SchoolLocalization.s_Dropped;
			case EStudentStatus.eFailed:
				return SchoolLocalization.s_Failed;
			case EStudentStatus.ePassed:
				return SchoolLocalization.s_Passed;
			}
			return "Unknown";

		}

		/// <summary>
		/// Obtains the local strings for student status.
		/// </summary>
		/// <param name="inStatus">Student status to obtain the abbreviation for.</param>
		/// <returns>Abbreviated string representation for the student status in the local language.</returns>
		public static string Abbrev(EStudentStatus inStatus)
		{
			switch (inStatus)
			{
			case EStudentStatus.eActive:
				return SchoolLocalization.s_ActiveAbbr;
			case EStudentStatus.eDropped:
				return SchoolLocalization.s_DroppedAbbr;
			case EStudentStatus.eFailed:
				return SchoolLocalization.s_FailedAbbr;
			case EStudentStatus.ePassed:
				return SchoolLocalization.s_PassedAbbr;
			}
			return "Unknown";

		}

		/// <summary>
		/// Obtains the Plan under which student is enrolled for the academy class.
		/// </summary>
		/// <param name="inPlan">The student payment plan.</param>
		/// <returns>String representation for the specified plan.</returns>
		public static string Plan(EStudentPaymentPlan inPlan)
		{
			switch (inPlan)
			{
			case EStudentPaymentPlan.ePrepaidPlan:
				return SchoolLocalization.s_PrePaid;
			case EStudentPaymentPlan.eApplicantPlan:
				return SchoolLocalization.s_Applicant;
			case EStudentPaymentPlan.eEmployeePlan:
				return SchoolLocalization.s_Employee;
			case EStudentPaymentPlan.ePaidEmployeePlan:
				return SchoolLocalization.s_PaidEmployee;
			case EStudentPaymentPlan.eNonchargedEmployeePlan:
				return SchoolLocalization.s_NCEmployee;
			case EStudentPaymentPlan.eClientPlan:
				return SchoolLocalization.s_Client;
			}
			return "Unknown";
		}

		/// <summary>
		/// Prints the employee's active class enrollments on the printer set up for the class enrollment form and records it in the employee's history.
		/// </summary>
		/// <param name="inConnMgr">Database connection manager.</param>
		/// <param name="inEmployeeKey">Key of the employee.</param>
		public static void PrintClassEnrollment(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			// A null printer means no printer is available for the enrollment form. The method
			// then returns without querying, printing or writing history.
			Printer lPrinter = Printer.GetPrinter("ClassEnrollmentForm",SchoolLocalization.s_PrinterEnrollForm);
			if(lPrinter == null)
				return;
			// Only active students in classes whose status lies in the range from open to in
			// progress are selected. That range covers open (0), enrollment closed (10) and in
			// progress (20), and it excludes completed (50) and cancelled (99). The range check
			// therefore relies on the numeric order of EClassStatus, so a new status value must be
			// placed with that order in mind.
			string lCmdStr = @"SELECT students.FirstName, students.LastName, aca_classtypes.Name,instructors.FirstName AS InsFName, instructors.LastName AS InsLName,aca_classes.StartDate, aca_classes.EndDate, aca_classes.StartTime, aca_classes.EndTime,aca_classes.Name AS ClassName FROM aca_students INNER JOIN aca_classes ON aca_students.FK_Classes=aca_classes.PK_Index INNER JOIN aca_classtypes ON aca_classes.FK_ClassTypes=aca_classtypes.PK_Index LEFT JOIN aca_instructors ON aca_classes.FK_Instructors=aca_instructors.PK_Index LEFT JOIN employees AS instructors ON aca_instructors.FK_Employees=instructors.PK_Index INNER JOIN employees AS students ON aca_students.FK_Employees=students.PK_Index WHERE aca_students.FK_Employees=@FK_Employees AND aca_students.Status=@StudentStatus   AND aca_classes.Status>=@ClassStatus1 AND aca_classes.Status<=@ClassStatus2";
			Query lQuery = new Query(inConnMgr, lCmdStr,  "aca_students", false);
			lQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
			lQuery.AddInputParameter("@StudentStatus", (int)HQ.School.School.EStudentStatus.eActive);
			lQuery.AddInputParameter("@ClassStatus1", (int)HQ.School.School.EClassStatus.eOpen);
			lQuery.AddInputParameter("@ClassStatus2", (int)HQ.School.School.EClassStatus.eInProgress);
			DataTable lTable = lQuery.Run();
			// The query is closed as soon as the table is read, and the report works from the
			// detached DataTable from then on.
			lQuery.Close();
			// The report is built even when the employee has no active enrollments, so an empty
			// table still prints a form and still logs history.
			HQ.Reports.ReportProxy lReportProxy = new HQ.Reports.ReportProxy("Enrollment", lTable, inConnMgr, true, (CLang)null, (PrimaryKey)null);
			// PrepareToPrint can return null, which ends the method before the report is set up.
			// Nothing is printed in that case and no history entry is written.
			lPrinter = lPrinter.PrepareToPrint("ClassEnrollmentForm", SchoolLocalization.s_EnrollmentForm,SchoolLocalization.s_EnrollmentForm);
			if (lPrinter == null)
				return;
			lPrinter.SetupReport(lReportProxy);
			// The arguments ask for one copy, collated, with pages from 1 to 100.
			lReportProxy.PrintToPrinter(1, true, 1, 100);
			lReportProxy.Close();
			lReportProxy.Dispose();
			// The history entry is written only after PrintToPrinter returns. An exception during
			// printing therefore leaves no record, and an early return leaves none either.
			Employee.AddHistoryEntry(inEmployeeKey, inConnMgr, Employee.EEvents.eComment, SchoolLocalization.s_Academy, SchoolLocalization.s_PrintedEnrollmentForm);
		}
	}

	class SStudentInfo
	{
		public PrimaryKey EmployeeKey { get; set; }
		public PrimaryKey StudentKey { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Comments { get; set; }
		public Employee.EClassification Classification { get; set; }
		public Employee.EStatus Status { get; set; }
		public School.EStudentStatus StudentStatus { get; set; }
		public DateTime? DroppedDate { get; set; }

		/// <summary>
		/// ClassInfo is not set by the constructor and remains null until the caller assigns it.
		/// </summary>
		public SClassInfo ClassInfo { get; set; }

		public SStudentInfo(DataRow inRow)
		{
			// The employee and student keys are read from the aliased columns EmpKey and
			// StudentKey, so the source query must supply those names.
			EmployeeKey = new PrimaryKey(inRow, "EmpKey", PrimaryKey.EOwner.eUnknown);
			StudentKey = new PrimaryKey(inRow, "StudentKey", PrimaryKey.EOwner.eUnknown);
			FirstName = inRow["FirstName"] as string;
			LastName = inRow["LastName"] as string;
			Comments = inRow["Comments"] as string;
			// Each integer column is unboxed as long before the cast to its enum, so the column
			// must actually hold Int64; any other type throws InvalidCastException. Null values in
			// these columns also throw.
			Classification = (Employee.EClassification)(long)inRow["Classification"];
			Status = (Employee.EStatus)(long)inRow["Status"];
			StudentStatus = (School.EStudentStatus)(long)inRow["StudentStatus"];
			// DroppedDate stays null when the column is DBNull.
			if (inRow.IsNull("DroppedDate") == false)
				DroppedDate = (DateTime)inRow["DroppedDate"];
		}
	}

	class SClassInfo
	{
		public PrimaryKey ClassKey { get; set; }
		public string Name { get; set; }
		public string Abbrev { get; set; }
		public string OffAbbrev { get; set; }
		public string Notes { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public TimeSpan StartTime { get; set; }
		public TimeSpan EndTime { get; set; }
		public Shift.EDOW DOW { get; set; }
		public double BreakDur { get; set; }
		public PrimaryKey InstructorKey { get; set; }
		public HQ.School.School.EClassStatus Status { get; set; }
		public int MinEnrollment { get; set; }
		public int? MaxEnrollment { get; set; }
		public Color UIBackColor { get; set; }
		public ListView ListView { get; set; }
		public TabPage TabPage { get; set; }

		/// <summary>
		/// The list is created only by the DataRow constructor.
		/// </summary>
		public List<SStudentInfo> mSudents;

		public SClassInfo(DataRow inRow)
		{
			// The key is built from the row without naming a column. Class columns such as Status
			// are unboxed as long, while DOW, MinEnrollment and UIBackColor are unboxed as int, so
			// each column type must match exactly.
			ClassKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
			Name = inRow["Name"] as string;
			Abbrev = inRow["Abbrev"] as string;
			OffAbbrev = inRow["OfferingAbbrev"] as string;
			Notes = inRow["Notes"] as string;
			StartDate = (DateTime)inRow["StartDate"];
			EndDate = (DateTime)inRow["EndDate"];
			StartTime = (TimeSpan)inRow["StartTime"];
			EndTime = (TimeSpan)inRow["EndTime"];
			DOW = (Shift.EDOW)(int)inRow["DOW"];
			BreakDur = (double)inRow["BreakDur"];
			// A class with no instructor gets a null InstructorKey rather than a key built from
			// DBNull.
			InstructorKey = inRow.IsNull("FK_Instructors") ? null : new PrimaryKey(inRow, "FK_Instructors", PrimaryKey.EOwner.eUnknown);
			Status = (School.EClassStatus)(long)inRow["Status"];
			MinEnrollment = (int)inRow["MinEnrollment"];
			// MaxEnrollment stays null when the column is DBNull. MinEnrollment is read without a
			// null check and throws on DBNull.
			if (inRow.IsNull("MaxEnrollment") == false)
				MaxEnrollment = (int)inRow["MaxEnrollment"];
			// The stored integer is read as a packed ARGB value, so the alpha byte comes from the
			// stored value as well.
			UIBackColor = Color.FromArgb((int)inRow["UIBackColor"]);
			mSudents = new List<SStudentInfo>();
		}

		/// <summary>
		/// This constructor sets only the key and name. mSudents remains null and the other members
		/// keep their defaults, so callers must not add students through this instance without
		/// creating the list first.
		/// </summary>
		public SClassInfo(PrimaryKey inKey, string inName)
		{
			ClassKey = inKey;
			Name = inName;
		}
	}
}
