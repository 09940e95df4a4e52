/*
 * Holds the nested enums and helper types of Employee: supervisor lists and their print order,
 * per-shift print data, row-backed records for authorizations, skills, groups and licenses, a
 * background photo loader, and availability and leave checks. It also holds an export. In it,
 * LoadTimeFile folds tab-separated time reports into one InTimePersonData per employee ID.
 * ZZZ_ComputeAAPEmployeeData then marks each ID by its valid licenses, joins each ID with its
 * employee row, and writes one tab-separated line per person to comp_data.txt. The time files must
 * be loaded first, since both queries loop over the accumulated list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace HQ
{
	/// <summary>
	/// Summary description for Employee.
	/// </summary>
	public partial class Employee : IDisposable
	{
		/// <summary>
		/// delegate to be called when photos are loaded
		/// </summary>
		public delegate void PhotoLoadedCallback(bool inThumbnail, Employee inEmployee);

		//beware:	these values are stored in the database
		public enum EClassification { eUnknown = 0, eApplicant = 100, eEmployee = 200, eContractor = 300, eContact = 400, eBadgingPerson = 500, eAnonymous = 600, eSchedulingStandIn = 1000,
			// other names the code uses for the same values
			eStandIn = eSchedulingStandIn, eWorker = eEmployee }

		public enum EAAPType { eUnknown = 0, eVeteran = 1, eDisability = 2, eRace = 99 }

		public enum EACLPerms { eViewSSN = 1027, eViewDOB = 2051, eViewAddress = 4099, eViewPhoneNums = 8195, eViewPayRate = 16387 }

		public enum EDedPaymentType { eWeekly = 0, eBiWeekly = 1, eMonthly = 2 }

		public enum EDedStatus { eActive = 0, eComplete = 1, eCancelled = 2 }

		/// <summary>
		/// Values above eNone are distinct powers of two, so several options can be held in one
		/// value by bitwise OR and tested with AND.
		/// </summary>
		public enum EDefDAREntryOptions { eNone = 0, eDeprecated = 1, eWarning = 2, eCritical = 4, eDetailReq = 8 }

		public enum EEmpType { eFullTime = 0, ePartTime = 1, eOnCall = 2 }

		public enum EEvents
		{
			eUnknown = 0,
			eOther = 1,
			eComment = 2,
			eNotification = 3,
			eAppReady = 100,
			eAppDeleted = 110,
			eAppReopened = 150,
			eAppSchool = 175,
			eInterview = 176,
			eHireRequest = 177,
			eAppHeld = 180,
			eAppExpired = 181,
			eAppDenied = 195,
			ePendingHired = 199,
			eHired = 200,
			eAssignedDivision = 201,
			eAssignedHomeDivision = 202,
			// The event server records these two as new hires and the checklists react to eNews,
			// eAction and the two badge events; nothing in this program raises them.
			eRehired = 203,
			eReinstated = 204,
			eLeaveScheduled = 250,
			eLeaveUpdated = 256,
			eLeaveStarted = 251,
			eLeavePayRequest = 252,
			eLeavePayRequestUpdate = 257,
			eLeaveEnded = 254,
			eLeaveCancelled = 255,
			ePendingTermination = 289,
			eTerminated = 290,
			eUnassignedDivision = 291,
			eTerminationCancelled = 292,
			eReceivedItem = 300,
			ePickedUpItem = 301,
			eRegisteredFirearm = 302,
			eUpdatedFirearm = 303,
			eUnRegisteredFirearm = 304,
			eCheckedOutEquipment = 350,
			eBadgePrinted = 351,
			eCheckedInEquipment = 360,
			eProblemReport = 370,
			eNotifyViaMail = 400,
			eNotifyViaEmail = 401,
			eNotifyViaPhone = 402,
			eAuthorizationGranted = 500,
			eAuthorizationDenied = 501,
			eAuthorizationSuspended = 502,
			eAuthorizationRemoved = 503,
			eAuthorizationAutoSuspended = 504,
			eAuthorizationExpiration = 505,
			eAuthorizationExpired = 506,
			eChangeRank = 510,
			eChangeTitle = 511,
			eChangeEmployeeType = 512,
			eChangePayrollType = 513,
			eDeductionAdded = 514,
			ePayrollReleased = 515,
			ePayrollReleaseErr = 516,
			eItemChanged = 520,
			eAddressChanged = 521,
			ePhoneNumberChanged = 522,
			eEmailChanged = 523,
			ePhotoUpdated = 524,
			eNameChanged = 525,
			eCounselingStatement = 550,
			eCounselingAppointment = 551,
			eCSCreated = 552,
			eCSServed = 553,
			eCSClosed = 554,
			eCSHidden = 555,
			eCSReopened = 556,
			eCSUpdated = 557,
			eCSFileAdded = 558,
			eIncidentReport = 560,
			eIRFileAdded = 561,
			eDARCreated = 562,
			eDARClosed = 563,
			eDAREntryCritical = 564,
			eDAREntryWarning = 565,
			eDAREnryTimeMissed = 566,
			eLicenseExpiration = 570,
			eSkillExpiration = 580,
			eAvailabilityChanged = 590,
			eAccomodationRequest = 591,
			ePermanentAssignmentDel = 592,
			eActualShiftDel = 593,
			eExaminerLocationAdded = 595,
			eExaminerLocationChanged = 596,
			eExaminerLocationDeleted = 597,
			eEEOCReport = 610,
			eArrestRecordCheck = 700,
			eRandomTestSelection = 701,
			ePendingContractor = 800,
			eChangedToContractor = 801,
			eClassPassed = 910,
			eClassFailed = 911,
			eClassDropped = 912,
			ePhoneCall = 1000,
			eDocumentAdded = 1001,
			eDocumentUpdated = 1002,
			eArchivedGroupEntry = 1003,
			eTestPassed = 1010,
			eTestFailed = 1011,
			eTestUnlocked = 1012,
			eTestCBSVComplete = 1013,
			eTestCancelled = 1014,
			eTestOpened = 1015,
			eSDNCheckPassed = 1016,
			eSDNCheckFailed = 1017,
			eNews = 1020,
			eAction = 1021,
			eGroupAddedTo = 1050,
			eGroupRemovedFrom = 1051,
			eLMCheckRequest = 1100,
			eLMEmployeeAdded = 1101,
			eLMEmployeeRemoved = 1102,
			ePSB50Prepared_Comm = 1110,
			ePSB50Prepared_NonComm = 1120,
			eBadgeIssued = 2000,
			eBadgeRenewed = 2001,
			eBadgeReissued = 2002,
			eBadgeOpened = 2003,
			eBadgePreIssued = 2004,
			eBadgeDenied = 2010,
			eBadgeSuspended = 2011,
			eBadgeReactivated = 2012,
			eBadgeCancelled = 2013,
			eBadgeError = 2014,
			eBadgeDestroyed = 2015,
			eBadgeVoided = 2016,
			eBadgeReturned = 2017,
			eBadgeCreated = 2018,
			eBadgeDeniedAfterPreIssue = 2019,
			eGotTestBadge = 2020,
			eGotVisitorBadge = 2021,
			ePolygraphOpenedTest = 2100,
			ePolygraphCheckedIn = 2101,
			ePolygraphCompleted = 2102,
			ePolygraphCancelled = 2103,
			ePolygraphVoided = 2104,
			ePolygraphReviewed = 2105,
			ePolygraphScheduled = 2106,
			ePolygraphNoShow = 2107,
			ePolygraphReScheduled = 2108,
			eTestExported = 2110,
			eTestCancelledExport = 2111,
			eTestImported = 2112
		}

		/// <summary>
		/// Each member's underlying value is the character code of its letter, so (EGender)'M' is
		/// eMale.
		/// </summary>
		public enum EGender { eMale = 'M', eFemale = 'F', eUnknown = '?' }

		public enum EJobHistoryOptions { eNone = 0, eReqClearance = 1, eMayContact = 2 }

		public enum EPayrollType { eHourly = 0, eSalary = 1, eHourlyExempt = 10, eSalaryNonExempt = 11 }

		/// <summary>
		/// Values above eNone are distinct powers of two, so several options can be combined with
		/// OR and tested one bit at a time.
		/// </summary>
		public enum EPrintScheduleOptions { eNone = 0, eSuppressContactInfo = 1, eEmailSchedules = 2, eExportSchedules = 4, ePrintAlso = 8, eUseDuplex = 16, eShowOnScreen = 32 }

		public enum ESalaryType { eHourly = 0, eAnnual = 10 }

		public enum EScheduleOptions { eNone = 0, eAlwaysFilterByContract = 1, eNeverFilterByContract = 2 }

		/// <summary>
		/// eUnknown is what ZZZ_ComputeAAPEmployeeData uses when the Status column is null; its
		/// value of -1 puts it below eSetup in any numeric comparison.
		/// </summary>
		public enum EStatus { eUnknown = -1, eSetup = 0, ePending = 100, eActive = 200, eHolding = 250, eExpired = 260, eInactive = 300,
			// other names the code uses for the same values: eHolding reads "on leave" for staff and
			// Terminate sets eInactive
			eOnLeave = eHolding, eTerminated = eInactive,
			// people are deleted outright (DeleteApplicant), so no row has it: Status<eDeleted is everyone
			eDeleted = 1000 }

		/// <summary>
		/// Static, so one list is shared by every Employee instance and by every thread that
		/// touches it; entries are typed by a permission enum and a primary key.
		/// </summary>
		private static List<Permissions.SPerm<Authorizations.EPermission, PrimaryKey>> sPermCache = new List<Permissions.SPerm<Authorizations.EPermission, PrimaryKey>>();

		/// <summary>
		/// Supervisor object
		/// </summary>
		public class Supervisor
		{
			/// <summary>
			/// The numeric order matters: SupervisorComparer sorts by Type first, so eActualShift
			/// entries come before eAssignment entries and eContact entries come last.
			/// </summary>
			public enum EType
			{
				eUnknown = 0,
				eActualShift = 1,
				eAssignment = 2,
				eShift = 3,
				ePost = 4,
				eSite = 5,
				eContract = 6,
				eClient = 7,
				eDivision = 8,
				eDivisonal =10,	//for EEO reports only
				eManagement = 20,
				eContact = 30
			}
			public string Name { 
				get; 
				set; 
			}
			public string Title { 
				get; 
				set; 
			}
			public int EEOWeight { 
				get; 
				set; 
			}
			public string Rank { 
				get; 
				set; 
			}
			public EType Type { 
				get; 
				set; 
			}
			public PrimaryKey EmployeeKey { 
				get; 
				set; 
			}
			public string PhoneNumber { 
				get; 
				set; 
			}
			public string PrivateNumber { 
				get; 
				set; 
			}
			public string EmailAddr { 
				get; 
				set; 
			}
			public PrimaryKey SiteKey { 
				get; 
				set; 
			}
			/// <summary>
			/// EEOWeight starts at 9999. SupervisorComparer puts a higher weight first among titled
			/// entries, so an entry whose weight is never set sorts ahead of those given smaller
			/// weights.
			/// </summary>
			public Supervisor()
			{
				EEOWeight = 9999;
			}
			public override string ToString()
			{
				// A null Title yields the name followed by empty parentheses.
				return $"{Name} ({Title})";
			}
            /// <summary>
            /// remove duplicates from sorted list, and remove the key employee
            /// </summary>
            public static List<Supervisor> RemoveDuplicates(List<Supervisor> inList, PrimaryKey inEmployeeKey)
			{
				if (inList == null || inList.Count == 0)
				{
					return inList;
				}
				// Keeps the first entry seen for each EmployeeKey and drops every entry for
				// inEmployeeKey. The input need not actually be sorted, since each candidate is
				// checked against all kept entries; this costs time quadratic in the list length.
				List<Supervisor> new_list = new List<Supervisor>(inList.Count);
				foreach (Supervisor sup in inList)
				{
					// A null inEmployeeKey excludes nobody.
					if (inEmployeeKey != (PrimaryKey)null && 
						sup.EmployeeKey == inEmployeeKey)
					{
						continue;
					}
					bool is_dup = false;
					foreach (Supervisor sup2 in new_list)
					{
						if (sup2.EmployeeKey == sup.EmployeeKey)
						{
							is_dup = true;
							break;
						}
					}
					if (!is_dup)
					{
						new_list.Add(sup);
					}
				}
				// The caller gets the original list object when nothing was dropped and a new list
				// otherwise, so callers must use the return value. Example: keys A, B, A with
				// inEmployeeKey B gives a new list holding only the first A.
				if (new_list.Count != inList.Count)
				{
					return new_list;
				}
				return inList;
			}
			/// <summary>
			/// remove all the supervisors with a specific type
			/// </summary>
			public static void Remove(List<Supervisor> inList, EType inType)
			{
				if (inList == null)
				{
					return;
				}
				// Matches are collected first and removed afterwards, because removing from inList
				// inside its own foreach would make the enumerator throw
				// InvalidOperationException. The helper list is created only when something
				// matches.
				List<Supervisor> removables = null;
				foreach (Supervisor sup in inList)
				{
					if (sup.Type == inType)
					{
						if (removables == null)
						{
							removables = new List<Supervisor>();
						}
						removables.Add(sup);
					}
				}
				if (removables == null)
				{
					return;
				}
				foreach (Supervisor removable in removables)
				{
					// Supervisor as shown does not override Equals, so this removes that exact
					// object by reference.
					inList.Remove(removable);
				}
			}
			/// <summary>
			/// comparer class to sort the supervisors for DAR printouts
			/// </summary>
			public class SupervisorComparer : Comparer<Supervisor>
			{
				/// <summary>
				/// Sorts ascending by Type. Within a type, an entry with a Title comes after one
				/// without; two titled entries put the higher EEOWeight first; then an entry with a
				/// Rank comes after one without. Example: same Type, both titled, weights 5 and 9:
				/// the weight 9 entry sorts first. Remaining ties return 0, and List.Sort is
				/// unstable, so equal entries may be reordered.
				/// </summary>
				public override int Compare(Supervisor x, Supervisor y)
				{
					//order by type first
					if (x.Type != y.Type)
					{
						if (x.Type > y.Type)
						{
							return 1;
						}
						return -1;
					}
					//then, deal with EEO reporting people
					if (x.Title != null || y.Title != null)
					{
						if (x.Title != null && y.Title == null)
						{
							return 1;
						}
						if (x.Title == null && y.Title != null)
						{
							return -1;
						}
						if (x.EEOWeight < y.EEOWeight)
						{
							return 1;
						}
						if (x.EEOWeight > y.EEOWeight)
						{
							return -1;
						}
					}
					//deal with other supervisors
					if (x.Rank != null || y.Rank != null)
					{
						if (x.Rank != null && y.Rank == null)
						{
							return 1;
						}
						if (x.Rank == null && y.Rank != null)
						{
							return -1;
						}
					}
					return 0;
				}
			}
		}
		/// <summary>
		/// print shift data
		/// </summary>
		public class SPrintShiftData
		{
			public PrimaryKey AssignmentKey
			{
				get;
				set;
			}
			public ActualShift.EStatus Status {
				get; 
				set; 
			}
			public DateTime Start
			{
				get;
				set;
			}
			public DateTime End
			{
				get;
				set;
			}
			public string ClientName {
				get; 
				set; 
			}
			public string ContractName {
				get; 
				set; 
			}
			public string SiteName {
				get; 
				set; 
			}
			public string PostName {
				get; 
				set; 
			}
			public string ShiftName {
				get; 
				set; 
			}
			public string AssignmentName {
				get; 
				set; 
			}
			public string Address {
				get; 
				set; 
			}
			public string City {
				get; 
				set; 
			}
			public string State {
				get; 
				set; 
			}
			public string Zip {
				get; 
				set; 
			}
			public string AssignmentComments {
				get; 
				set; 
			}
			public string ShiftComments {
				get; 
				set; 
			}
			public string PostComments {
				get; 
				set; 
			}
			public string SiteComments {
				get; 
				set; 
			}
			public string ContractComments {
				get; 
				set; 
			}
			public string ClientComments {
				get; 
				set; 
			}
			public string AssignmentUniforms {
				get; 
				set; 
			}
			public string ShiftUniforms {
				get; 
				set; 
			}
			public string PostLocation {
				get; 
				set; 
			}
			public string SitePIN {
				get; 
				set; 
			}
			public string PostPIN {
				get; 
				set; 
			}
			public string LeaveStatus {
				get;
				set;
			}
			public string Supervisors {
				get;
				set;
			}

			/// <summary>
			/// Joins pieces with CRLF, adding a separator only once the builder already holds text,
			/// and skips null or empty pieces. Example: appending A, then an empty string, then B
			/// to an empty builder yields A, CRLF, B.
			/// </summary>
			public static void AddComment(System.Text.StringBuilder inComment, string inNew)
			{
				if (inNew == null || inNew.Length == 0)
				{
					return;
				}
				if (inComment.Length > 0)
				{
					inComment.Append("\r\n");
				}
				inComment.Append(inNew);
			}
		}
		/// <summary>
		/// comparer class to sort the shifts correctly for DAR printouts
		/// </summary>
		class SPrintShiftDataComparer : IComparer<SPrintShiftData>
		{
			/// <summary>
			/// Orders by Start and then by End, both ascending; shifts with equal Start and End
			/// compare equal whatever their other fields.
			/// </summary>
			public int Compare(SPrintShiftData x, SPrintShiftData y)
			{
				if (x.Start < y.Start)
				{
					return -1;
				}
				if (x.Start > y.Start)
				{
					return 1;
				}
				if (x.End < y.End)
				{
					return -1;
				}
				if (x.End > y.End)
				{
					return 1;
				}
				return 0;
			}
		}

		#region As of Jul 2010 

		#region AAP

		/// <summary>
		/// Running totals for one employee ID, built by LoadTimeFile: hours and pay (rate times
		/// hours), plus the same two sums restricted to three fixed post names.
		/// </summary>
		class InTimePersonData
		{
			string mEmployeeID;
			double mHours;
			double mTotal;
			double mFedHours;
			double mFedTotal;
			/// <summary>
			/// The initial blank reads as false through Comm; the setter only ever writes C or N.
			/// </summary>
			char mComm = ' ';

			public InTimePersonData(string inEmployeeID) 
			{ 
				mEmployeeID = inEmployeeID; 
				mHours = 0;
				mTotal = 0;
			}
			public void Add(double inRate, double inHours, string inPost)
			{
				mHours += inHours;
				// Example: rate 12.5 for 8 hours adds 8 to Hours and 100 to Total.
				mTotal += inRate * inHours;
				// string.Compare here is case-sensitive, so post names must match exactly,
				// including case and spacing.
				if (string.Compare(inPost, "FAA - ARTCC  501") == 0 || 
					string.Compare(inPost, "Internal Revenue Service 101") == 0 || 
					string.Compare(inPost, "BOP") == 0)
				{
					mFedHours += inHours;
					mFedTotal += inRate * inHours;
				}
			}
			public string ID { get { return mEmployeeID; } }
			public double Hours { get { return mHours; } }
			public double Total { get { return mTotal; } }
			public double FedHours { get { return mFedHours; } }
			public double FedTotal { get { return mFedTotal; } }
			/// <summary>
			/// Total divided by Hours; an ID with no hours gives NaN, and the export skips
			/// zero-hour entries before reading it.
			/// </summary>
			public double AvgRate { get { return mTotal / mHours; } }
			public bool Comm 
			{ 
				get 
				{
					return mComm == 'C';
				}
				set 
				{
					mComm = value ? 'C' : 'N';
				}
			}
		}

		/// <summary>
		/// Adds the hours of a Cougar time report (tab-separated: employee ID, post, rate, hours;
		/// lines that do not parse, such as headings, are skipped) to the person data.
		/// </summary>
		static void LoadCougarData(List<InTimePersonData> ioData, string inFileName)
		{
			// An empty prefix leaves every ID as read, since any string starts with the empty
			// string.
			LoadTimeFile(ioData, inFileName, "");
		}

		/// <summary>
		/// Adds the hours of an InTime export (inReportName.txt, laid out as the Cougar report) to
		/// the person data. InTime numbers staff without the division prefix, so inPrefix is put in
		/// front of each ID; inDivisionKey names the division the export came from.
		/// </summary>
		static void LoadInTimeData(List<InTimePersonData> ioData, string inReportName, string inPrefix, int inDivisionKey)
		{
			LoadTimeFile(ioData, inReportName + ".txt", inPrefix);
		}

		static void LoadTimeFile(List<InTimePersonData> ioData, string inFileName, string inPrefix)
		{
			foreach (string line in File.ReadAllLines(inFileName))
			{
				string[] fields = line.Split('\t');
				double rate, hours;
				// double.TryParse without a culture argument uses the current culture's number
				// format.
				if (fields.Length < 4 || !double.TryParse(fields[2], out rate) || !double.TryParse(fields[3], out hours))
					continue;
				string id = fields[0].Trim();
				// IDs that already carry the prefix are not prefixed twice.
				if (!id.StartsWith(inPrefix))
					id = inPrefix + id;
				// Linear search for each line, so loading time grows quadratically with the number
				// of distinct IDs.
				InTimePersonData person = ioData.Find(p => p.ID == id);
				if (person == null)
				{
					person = new InTimePersonData(id);
					ioData.Add(person);
				}
				person.Add(rate, hours, fields[1].Trim());
			}
		}

		/// <summary>
		/// load certain types of licenses and create an export report for AAP reporting
		/// </summary>
		/// <param name="inConnMgr"></param>
		public static void ZZZ_ComputeAAPEmployeeData(ConnMgr	inConnMgr)
		{
			//first load hours and results from cougar reports
			List<InTimePersonData> person_data = new List<InTimePersonData>();
			// All three files add into the same list, so an ID present in more than one file gets
			// its hours summed.
			LoadCougarData(person_data, "REPORT_FTW.txt");

			//then load from intime reports
			LoadInTimeData(person_data, "PersonActualTimesExportDAL", "DAL", 35);
			LoadInTimeData(person_data, "PersonActualTimesExportELP", "ELP", 34);

			// The WHERE condition on licenses.Valid removes the rows the LEFT JOIN would keep for
			// employees without licenses, so such IDs return no rows and stay non-comm.
			string license_sql = "SELECT DISTINCT licenses.FK_LicenseTypes FROM employees LEFT JOIN licenses ON licenses.FK_Employees=employees.PK_Index WHERE EmployeeID=@EmployeeID AND licenses.Valid=@Valid";
			Query comm_query = new Query(inConnMgr, license_sql, "employees", false);
			foreach (InTimePersonData intime in person_data)
			{
				// One Query object is reused: Reset restores the SQL before each ID's parameters
				// are added, and Close is called once after the loop.
				comm_query.Reset(license_sql);
				comm_query.AddInputParameter("@EmployeeID", intime.ID);
				comm_query.AddInputParameter("@Valid", true);
				DataTable stats = comm_query.Run();
				// Comm is reset to false, then turns true when any valid license row carries
				// license type key 20. Rows with a null type are ignored, and the cast to long
				// requires the column to come back as a 64-bit integer.
				intime.Comm = false;
				foreach (DataRow row in stats.Rows)
				{
					if (row.IsNull("FK_LicenseTypes") == false && (long)row["FK_LicenseTypes"] == 20)
					{
						intime.Comm = true;
					}
				}
			}
			comm_query.Close();

			//now, take this intime data and export it with employee data

			StreamWriter writer = new StreamWriter("comp_data.txt");
			// The header columns follow the same order as the per-person writes below; the Status
			// column receives the exempt or non-exempt text.
			writer.Write("EmployeeID"); writer.Write('\t');
			writer.Write("Gender"); writer.Write('\t');
			writer.Write("Race"); writer.Write('\t');
			writer.Write("Time w/Company"); writer.Write('\t');
			writer.Write("Time in Position"); writer.Write('\t');
			writer.Write("DOB"); writer.Write('\t');
			writer.Write("Rate"); writer.Write('\t');
			writer.Write("PT/FT"); writer.Write('\t');
			writer.Write("Status"); writer.Write('\t');
			writer.Write("Title"); writer.Write('\t');
			writer.Write("Grade"); writer.Write('\t');
			writer.Write("Comm/Noncomm"); writer.Write('\t');
			writer.Write("Location"); writer.Write('\t');
			writer.Write("Hire"); writer.Write('\t');
			writer.Write("Term"); writer.Write('\t');
			writer.Write("Hours"); writer.Write('\t');
			writer.Write("FTHours"); writer.Write('\t');
			writer.Write("Days"); writer.Write('\t');
			writer.Write("Name"); writer.Write('\t');
			writer.Write("Fed Hours"); writer.Write('\t');
			writer.Write("Fed Total"); writer.Write('\t');
			writer.WriteLine();

			const char TAB = '\t';	//for use in printing out to Excel

			// This is the report window: hire and term dates are clamped to it, and the Days and
			// FTHours columns count only days inside it.
			DateTime lowdate = new DateTime(2008, 4, 27);
			DateTime highdate = new DateTime(2008, 5, 10);

			string employee_sql = "SELECT DISTINCT LastName, FirstName, HireDate, TermDate, DOB, Status, Gender,divisions.Name AS Division, race.Descr AS Race, titles.Descr AS Title FROM employees INNER JOIN " +
				"divisions ON employees.FK_Divisions=divisions.PK_Index INNER JOIN " +
				"race ON employees.Race=race.PK_Index INNER JOIN " +
				"titles ON employees.FK_Titles=titles.PK_Index " +
				"WHERE EmployeeID=@EmployeeID";
			comm_query = new Query(inConnMgr, employee_sql, "employees", false);
			foreach (InTimePersonData intime in person_data)
			{
				// Zero-hour IDs are skipped, so AvgRate never divides by zero here.
				if (intime.Hours == 0)
				{
					continue;
				}
				string se_id = intime.ID;

				comm_query.Reset(employee_sql);
				comm_query.AddInputParameter("@EmployeeID", se_id);

				DataTable stats = comm_query.Run();
				// IDs from the time files that have no matching employee row are left out of the
				// export.
				if (stats.Rows.Count == 0)
				{
					continue;
				}

				DataRow row = stats.Rows[0];	//there can only be one for this EmployeeID

				//skip people in the Carrizal division
				if (string.Compare("Carrizal", row["Division"] as string) == 0)
				{
					continue;
				}

				//compute hours, etc.

				EStatus status = row.IsNull("Status") ? EStatus.eUnknown : (EStatus)(long)row["Status"];

				string title = row["Title"] as string;

				bool is_security_officer = string.Compare(title, "Security Officer") == 0;

				// Missing dates default to the window edges. Active staff always get the window
				// end as their term date, and any later term date is pulled back to it.
				DateTime hire_date = row.IsNull("HireDate") ? lowdate : (DateTime)row["HireDate"];
				DateTime term_date = row.IsNull("TermDate") ? highdate : (DateTime)row["TermDate"];
				if (status == EStatus.eActive)
				{
					term_date = highdate;
				}
				if (term_date > highdate)	//make sure the report date is before the term date
				{
					term_date = highdate;
				}
				// If the hire date still falls after the term date, it is derived from the ID.
				// Characters 3 and 4 are read as a two-digit year: 90 to 99 mean the 1900s and the
				// rest the 2000s, and the hire date becomes day 1 of month 7. Example: DAL95 gives
				// 1995. An ID shorter than five characters, or without digits there, makes
				// Substring or int.Parse throw.
				if (hire_date > term_date)
				{
					//derive the hire year from the employee number
					int year = int.Parse(se_id.Substring(3, 2));

					if (year >= 90)
					{
						year += 1900;
					}
					else
					{
						year += 2000;
					}
					hire_date = new DateTime(year, 7, 1);
				}
				TimeSpan span = term_date - hire_date;
				// A negative span is cut to zero so tenure is never negative.
				if (span.TotalDays <= 0)
				{
					span = TimeSpan.Zero;
				}

				// Tenure in years of 365 days, formatted to two significant digits: 500 days gives
				// 1.4 and 730 days gives 2.
				string time_with = string.Format("{0:G2}", span.TotalDays / 365);

				// From here on, span covers only the part of employment inside the window and
				// feeds FTHours and Days; time_with above still uses full tenure.
				if (hire_date < lowdate)
				{
					span = term_date - lowdate;
				}

				string dob = row.IsNull("DOB") ? "" : ((DateTime)row["DOB"]).ToShortDateString();

				const double HQ_FULLTIME_HOURS_PER_DAY = 5.0;
				// Expected hours for the window at 5 per day. Example: 14 days gives 70, so
				// someone with the compared title and 60 hours is marked Part-time.
				double ft_hours = span.TotalDays * HQ_FULLTIME_HOURS_PER_DAY;

				//exempt status
				string exempt_status = is_security_officer ? "Non-Exempt" : "Exempt";
				//FT/PT status
				string ft_status = is_security_officer && intime != null && intime.Hours < ft_hours ? "Part-time" : "Full-time";

				string s_avg_rate = "";
				if (intime != null)
				{
					// Currency format with two decimals, using the current culture's symbol.
					s_avg_rate = string.Format("{0:C2}", intime.AvgRate);
				}
				writer.Write(se_id);
				writer.Write(TAB);
				writer.Write(row["Gender"]);
				writer.Write(TAB);
				writer.Write(row["Race"]);
				writer.Write(TAB);
				writer.Write(time_with);	//"Time with"
				writer.Write(TAB);
				writer.Write(time_with);	//"Time in position" -- same thing right now
				writer.Write(TAB);
				writer.Write(dob);
				writer.Write(TAB);
				writer.Write(s_avg_rate);	//rate
				writer.Write(TAB);
				writer.Write(ft_status);	//PT/FT
				writer.Write(TAB);
				writer.Write(exempt_status);	//classification
				writer.Write(TAB);
				writer.Write(row["Title"]);
				writer.Write(TAB);
				writer.Write("n/a");	//Grade
				writer.Write(TAB);
				writer.Write((intime != null && intime.Comm) ? 'C' : 'N');	//Comm/Noncomm
				writer.Write(TAB);
				writer.Write(row["Division"]);
				writer.Write(TAB);
				writer.Write(hire_date.ToShortDateString());
				writer.Write(TAB);
				writer.Write(term_date.ToShortDateString());
				writer.Write(TAB);
				writer.Write(intime == null ? "not found" : string.Format("{0:F2}", intime.Hours));	//Hours
				writer.Write(TAB);
				writer.Write(ft_hours);	//FT hours
				writer.Write(TAB);
				writer.Write(span.TotalDays);	//"Days with"
				writer.Write(TAB);
				writer.Write((row["LastName"] as string) + ", " + (row["FirstName"] as string));	//"Last nm"
				writer.Write(TAB);
				writer.Write(string.Format("{0:F2}", intime.FedHours));	//Fed Hours
				writer.Write(TAB);
				writer.Write(string.Format("{0:F2}", intime.FedTotal));	//Fed Total
				writer.Write(TAB);
				writer.WriteLine();
			}
			comm_query.Close();
			// Closing the writer flushes its buffered rows into comp_data.txt.
			writer.Close();
		}
		#endregion

		#region EEO-1 report
		/// <summary>
		/// Read-only snapshot of one authorization row. A null BadgeCode reads as 0 and a null Date
		/// as DateTime.MinValue, while a null Exp stays null. Permission must unbox as a byte, or
		/// the cast throws.
		/// </summary>
		public class EmpAuth
		{
			Authorizations.EPermission mPerm;
			PrimaryKey mAuthTypeKey;
			int mBadgeCode;
			DateTime mDate;
			DateTime? mExp;
			string mComment;

			public EmpAuth(DataRow inRow)
			{
				mPerm = (Authorizations.EPermission)(byte)inRow["Permission"];
				mAuthTypeKey = new PrimaryKey(inRow, "FK_AuthTypes");
				if (inRow.IsNull("BadgeCode") == false)
				{
					mBadgeCode = (int)Query.ExtractInt64(inRow, "BadgeCode");
				}
				if (inRow.IsNull("Date") == false)
				{
					mDate = (DateTime)inRow["Date"];
				}
				if (inRow.IsNull("Exp") == false)
				{
					mExp = (DateTime)inRow["Exp"];
				}
				mComment = inRow["Comment"] as string;
			}
			public Authorizations.EPermission Perm { get { return mPerm; } }
			public PrimaryKey AuthTypeKey { get { return mAuthTypeKey; } }
			public int BadgeCode { get { return mBadgeCode; } }
			public DateTime Date { get { return mDate; } }
			public DateTime? Exp { get { return mExp; } }
			public string Comment { get { return mComment; } }
		}
		/// <summary>
		/// Snapshot of one skill row. Exp holds a real value only when HasExp is true and is
		/// DateTime.MinValue otherwise; a null BadgeCode reads as 0.
		/// </summary>
		public class EmpSkill
		{
			bool mHasExp;
			DateTime mExp;
			bool mValid;
			PrimaryKey mSkillTypeKey;
			int mBadgeCode;
			string mComments;

			public EmpSkill(DataRow inRow)
			{
				mHasExp = !inRow.IsNull("Exp");
				if (mHasExp)
				{
					mExp = (DateTime)inRow["Exp"];
				}
				mValid = Query.ExtractBool(inRow, "Valid", false);
				mSkillTypeKey = new PrimaryKey(inRow, "FK_SkillTypes");
				if (inRow.IsNull("BadgeCode") == false)
				{
					mBadgeCode = (int)Query.ExtractInt64(inRow, "BadgeCode");
				}
				mComments = inRow["Comments"] as string;
			}
			public bool Valid { get { return mValid; } }
			public bool HasExp { get { return mHasExp; } }
			public DateTime Exp { get { return mExp; } }
			public PrimaryKey SkillTypeKey { get { return mSkillTypeKey; } }
			public int BadgeCode { get { return mBadgeCode; } }
			public string Comments { get { return mComments; } }
		}
		public class EmpGroup
		{
			PrimaryKey mGroupKey;

			public EmpGroup(DataRow inRow)
			{
				mGroupKey = new PrimaryKey(inRow, "FK_Groups");
			}
			public PrimaryKey GroupKey { get { return mGroupKey; } }
		}
		/// <summary>
		/// Same layout as EmpSkill, but for a license row, plus two text number columns; Num1 and
		/// Num2 are null when the column is null or not a string.
		/// </summary>
		public class EmpLicense
		{
			bool mHasExp;
			DateTime mExp;
			bool mValid;
			PrimaryKey mLicenseTypeKey;
			int mBadgeCode;
			string mNum1, mNum2;

			public EmpLicense(DataRow inRow)
			{
				mHasExp = !inRow.IsNull("Exp");
				if (mHasExp)
				{
					mExp = (DateTime)inRow["Exp"];
				}
				mValid = Query.ExtractBool(inRow, "Valid", false);
				mLicenseTypeKey = new PrimaryKey(inRow, "FK_LicenseTypes");
				if (inRow.IsNull("BadgeCode") == false)
				{
					mBadgeCode = (int)Query.ExtractInt64(inRow, "BadgeCode");
				}
				mNum1 = inRow["Num1"] as string;
				mNum2 = inRow["Num2"] as string;
			}
			public bool Valid { get { return mValid; } }
			public bool HasExp { get { return mHasExp; } }
			public DateTime Exp { get { return mExp; } }
			public PrimaryKey LicenseTypeKey { get { return mLicenseTypeKey; } }
			public int BadgeCode { get { return mBadgeCode; } }
			public string Num1 { get { return mNum1; } }
			public string Num2 { get { return mNum2; } }
		}
		/// <summary>
		/// Pairs a scheduling requirement with whether it was passed; both fields are public and
		/// set directly.
		/// </summary>
		public class ReqTested
		{
			public bool mPassed;
			public HQ.Scheduling.Requirement mReq;
		}
		#endregion

		#endregion
		#region Photo loading
		/// <summary>
		/// Carries what one background photo load needs: the connection, the target employee, which
		/// image to load, and the callback.
		/// </summary>
		class PhotoLoader
		{
			ConnMgr mConnMgr;
			Employee mEmployee;
			bool mThumbnail;
			PhotoLoadedCallback mCallback;

			public PhotoLoader(bool inThumbnail,
				ConnMgr inConnMgr, Employee inEmployee, PhotoLoadedCallback inCallBack)
			{
				mConnMgr = inConnMgr;
				mEmployee = inEmployee;
				mThumbnail = inThumbnail;
				mCallback = inCallBack;
			}
			/// <summary>
			/// Starts a VALMEMEXThread that runs LoadIt, and returns without waiting for it.
			/// </summary>
			public void Run()
			{
				VALMEMEXThread thread = new VALMEMEXThread(LoadIt, "Photo Loader", mConnMgr);
				thread.Start();
			}
			/// <summary>
			/// Fills the employee's thumbnail or full photo through GetThumbnail or GetPhoto, then
			/// calls the callback with the same flag. Any exception, whether from loading or from
			/// the callback, is swallowed, so a failed load produces no callback.
			/// </summary>
			void LoadIt(object sender)
			{
				try
				{
					if (mThumbnail)
					{
						mEmployee.GetThumbnail(mConnMgr);
					}
					else
					{
						mEmployee.GetPhoto(mConnMgr);
					}
					mCallback(mThumbnail, mEmployee);
				}
				catch
				{
					//nothing to really do
				}
			}
		}
		#endregion

		#region Employee Availability class
		/// <summary>
		/// One availability row keyed by a date whose weekday it applies to, with up to two time
		/// windows stored as fractional hours.
		/// </summary>
		protected class EmpAvail
		{
			DateTime mStartDate;
			bool mHasTime1;
			TimeSpan mStartTime1;
			TimeSpan mEndTime1;
			bool mHasTime2;
			TimeSpan mStartTime2;
			TimeSpan mEndTime2;

			public EmpAvail(DataRow inRow)
			{
				mStartDate = (DateTime)inRow["Date"];
				mHasTime1 = !inRow.IsNull("Start1");
				if (mHasTime1)
				{
					float f_start = (float)inRow["Start1"];
					float f_end = (float)inRow["End1"];
					mStartTime1 = Convert(f_start);
					mEndTime1 = Convert(f_end);
				}
				mHasTime2 = !inRow.IsNull("Start2");
				if (mHasTime2)
				{
					float f_start = (float)inRow["Start2"];
					float f_end = (float)inRow["End2"];
					mStartTime2 = Convert(f_start);
					mEndTime2 = Convert(f_end);
				}
			}

			public DayOfWeek DOW { get { return mStartDate.DayOfWeek; } }

			/// <summary>
			/// Converts fractional hours to a TimeSpan, truncating to whole minutes: 8.5 gives 8:30
			/// and 13.25 gives 13:15. Float rounding shows through, so 8.3333 gives 8:19.
			/// </summary>
			protected TimeSpan Convert(float inHours)
			{
				int int_hours = (int)inHours;
				int mins = (int)((inHours - int_hours) * (float)60.0);
				return new TimeSpan(int_hours, mins, 0);
			}
			/// <summary>
			/// True when inDate falls on the row's weekday and not before the row's date. Example:
			/// a Monday row covers that Monday and every later Monday. The comparison uses full
			/// DateTime values, so a time part on either side counts.
			/// </summary>
			public bool CoversDate(DateTime inDate)
			{
				if (mStartDate.DayOfWeek != inDate.DayOfWeek)
				{
					return false;
				}
				//but if the StartDate is after the inDate
				if (mStartDate > inDate) { return false; }
				return true;
			}
			/// <summary>
			/// Each window blocks the person: any overlap with the requested range returns false,
			/// while a range that only touches a window edge is allowed. Example: window 9:00 to
			/// 17:00 rejects 16:00 to 18:00 but accepts 17:00 to 19:00. With no windows the answer
			/// is true.
			/// </summary>
			public bool IsAvailable(TimeSpan inStartTime, TimeSpan inEndTime)
			{
				if (mHasTime1 && !(inStartTime >= mEndTime1 || inEndTime <= mStartTime1))
				{
					return false;
				}
				if (mHasTime2 && !(inStartTime >= mEndTime2 || inEndTime <= mStartTime2))
				{
					return false;
				}
				return true;
			}
		}
		
		/// <summary>
		/// A leave starting at StartDate; a null EndDate means it has no end.
		/// </summary>
		protected class EmpLeave
		{
			DateTime mStart;
			DateTime? mEnd;
			public EmpLeave(DataRow inRow)
			{
				mStart = (DateTime)inRow["StartDate"];
				if (inRow.IsNull("EndDate") == false)
				{
					mEnd = (DateTime?)inRow["EndDate"];
				}
			}
			public bool IsAvailable(DateTime inDate)
			{
				// Only inDate is cut to midnight; mStart and mEnd are compared as stored.
				DateTime date = inDate.Date;    //get all the numbers!
												// if mEnd is null, the person has been terminated, and
												// is not available if the date is after the termination date

				if (mEnd == null)
				{
					// With no end date, only dates up to and including the start date count as
					// available.
					return date <= mStart;
				}
				// if we get here, the person has a defined leave end date

				// if we havent reached our date to come back yet
				if (date >= mStart && date <= (DateTime)mEnd)
				{
					// Inside the inclusive range the person is away. Example: start day 10 and end
					// day 12, both at midnight: day 12 is unavailable and day 13 is available.
					return false;
				}

				//if we fall through to here, then the person doesnt conform to the condition, and is available
				return true;
			}
		}
		#endregion
	}
}
