/*
 * Turns employee, deduction, payroll and event enum values into display strings, and holds an
 * employee record loaded from a database row. It records deduction history rows and changes
 * employee ratings with SQL commands sent through ConnMgr. The object compares and hashes by
 * primary key. A record's home division and its added alternate divisions decide the CheckDivision
 * answer. Most collection fields start out null and are filled elsewhere in the class. Dispose
 * empties the lists but leaves the fields set.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using HQ.Scheduling;

namespace HQ {
	public partial class Employee : IDisposable {
		
		


		/// <summary>
		/// Maps an AAP category to its localized label. The default label is stacked onto the
		/// eUnknown case, so any value not listed falls through to the same "unknown" text instead
		/// of throwing.
		/// </summary>
		public static string AAPType(EAAPType inType) {
			switch(inType) {
				case EAAPType.eDisability:
					return EmployeeLocalization.s_AAPDisability;
				case EAAPType.eVeteran:
					return EmployeeLocalization.s_AAPVeteran;
				case EAAPType.eRace:
					return EmployeeLocalization.s_AAPEthnicity;
				default:
				case EAAPType.eUnknown:
					return EmployeeLocalization.s_AAPUnknown;
			}
		}
		/// <summary>
		/// Returns the localized name of a deduction's payment schedule. Values outside the three
		/// listed ones return the unlocalized literal "unknown".
		/// </summary>
		public static string PaymentTypeName(EDedPaymentType inType){
			switch(inType){
				case EDedPaymentType.eBiWeekly:
					return EmployeeLocalization.s_BiWeekly;
				case EDedPaymentType.eWeekly:
					return EmployeeLocalization.s_Weekly;
				case EDedPaymentType.eMonthly:
					return EmployeeLocalization.s_Monthly;
			}
			return "unknown";
		}
		/// <summary>
		/// Same pattern for a deduction's status: three localized labels, and the literal "unknown"
		/// for anything else.
		/// </summary>
		public static string StatusString(EDedStatus inStatus){
			switch(inStatus){
				case EDedStatus.eActive:
					return EmployeeLocalization.s_Active;
				case EDedStatus.eComplete:
					return EmployeeLocalization.s_Complete;
				case EDedStatus.eCancelled:
					return EmployeeLocalization.s_Cancelled;
			}
			return "unknown";
		}

		/// <summary>
		/// One row of a deduction's history (empdedhist), shown by PayrollDetails' History.
		/// </summary>
		public static void RecordDeductionHistory(ConnMgr inConnMgr, PrimaryKey inDeductionKey, DateTime inDate, string inComment) {
			// Convenience overload for entries that carry only a comment. It passes a null
			// payment, so the Payment parameter is bound to null.
			RecordDeductionHistory(inConnMgr, inDeductionKey, null, inDate, inComment);
		}

		/// <summary>
		/// Inserts one history row per call using the column-assignment form of INSERT. Nothing
		/// checks for an existing row, so calling twice with the same arguments stores two rows.
		/// The command is closed right after it runs.
		/// </summary>
		public static void RecordDeductionHistory(ConnMgr inConnMgr, PrimaryKey inDeductionKey, decimal? inPayment, DateTime inDate, string inComment) {
			NonQuery insert = new NonQuery(inConnMgr, "INSERT empdedhist SET FK_EmpDeductions=@FK_EmpDeductions, Payment=@Payment, PayDate=@PayDate, Comment=@Comment");
			insert.AddInputParameter("@FK_EmpDeductions", inDeductionKey);
			insert.AddInputParameter("@Payment", inPayment);
			insert.AddInputParameter("@PayDate", inDate);
			insert.AddInputParameter("@Comment", inComment);
			insert.Run();
			insert.Close();
		}



		/// <summary>
		/// Identity of the employee. Equality, hashing and every key-based SQL call in this class
		/// go through it.
		/// </summary>
		protected PrimaryKey mKey;
		protected string mFirstName;
		protected string mLastName;
		protected string mMiddleName;
		protected string mPIN;
		/// <summary>
		/// Stays default(DateTime) when the row's DOB is null, because the row constructor only
		/// assigns it for non-null values.
		/// </summary>
		protected DateTime mDOB;
		/// <summary>
		/// Only the first character of the row's Gender string is kept. Male and Female compare it
		/// against 'M' and 'F'.
		/// </summary>
		protected char mGender;
		/// <summary>
		/// Changed in place by AlterRating, and only when the database update was actually issued.
		/// </summary>
		protected float mRating;    // permanent rating of employees experience
		protected bool mCanSchedule;
        protected EEmpType mEmpType;
		/// <summary>
		/// Stays 0 when the row's MaxHours is null.
		/// </summary>
		protected int mMaxHours;
		protected Bitmap mPhoto = null;
		protected Bitmap mThumbnail = null;
		protected DateTime mPhotoDate;
		protected EClassification mClassification;
		protected EStatus mStatus;
		protected DateTime mHireDate;
        /// <summary>
        /// Nullable so "no termination" can be told apart from a date. The row constructor may
        /// clear it again (see there).
        /// </summary>
        protected DateTime? mTermDate;
		protected EScheduleOptions mSchOptions;
		/// <summary>
		/// May be null, as with the key-only constructor. CheckDivision tolerates that, but
		/// HomeDivisionKey dereferences it.
		/// </summary>
		protected Division mDivision;
		/// <summary>
		/// Alternate divisions appended by Add. It is created on first use and consulted by
		/// CheckDivision only when asked.
		/// </summary>
		protected System.Collections.Generic.List<Division> mAltDivisions;
		/// <summary>
		/// These lists start null and are exposed directly through the Get properties. Callers must
		/// handle null until something loads them.
		/// </summary>
		protected ArrayList mAuthorizations = null;
		protected ArrayList mLicenses;
		protected ArrayList mSkills;
		protected ArrayList mGroups;
		protected ArrayList mAvailability;
		protected ArrayList mLeaves;
		/// <summary>
		/// ReqTested entries appended by AddReqTested, one per call, in call order.
		/// </summary>
		protected ArrayList mReqsTested;
		protected ArrayList mErrorList;
		protected bool mErrorNotification;
		protected int mPermCount; // number of permanent shifts assigned
		protected ArrayList mActualShifts = null;


		/// <summary>
		/// Picks a label by classification first and then by status, because the same status reads
		/// differently per group. For applicants, eSetup is "Applying", ePending is "Ready",
		/// eActive is "In Review" and eInactive is "Denied". For employees, contractors and
		/// contacts, eHolding reads as "On Leave". For employees, contractors, contacts, badging
		/// persons and anonymous records, eExpired returns the literal "???". Any combination that
		/// no inner case matches breaks out and ends at "Error".
		/// </summary>
		public static string Status(EClassification inClass, EStatus inStatus){
			
			switch(inClass){
				case EClassification.eUnknown:
					switch(inStatus){
						case EStatus.eSetup:
							return EmployeeLocalization.s_Setup;
						case EStatus.ePending:
							return EmployeeLocalization.s_Pending;
						case EStatus.eActive:
							return EmployeeLocalization.s_Active;
						case EStatus.eHolding:
							return EmployeeLocalization.s_Holding;
						case EStatus.eExpired:
							return EmployeeLocalization.s_Expired;
						case EStatus.eInactive:
							return EmployeeLocalization.s_Inactive;
					}

					// A status not listed under eUnknown breaks out of the outer switch, so the
					// method returns "Error".
					break;
				case EClassification.eApplicant: {
					switch(inStatus) {
						case EStatus.eSetup:
							return EmployeeLocalization.s_Applying;
						case EStatus.ePending:
							return EmployeeLocalization.s_Ready;
						case EStatus.eActive:
							return EmployeeLocalization.s_InReview;
						case EStatus.eHolding:
							return EmployeeLocalization.s_Holding;
						case EStatus.eExpired:
							return EmployeeLocalization.s_Expired;
						case EStatus.eInactive:
							return EmployeeLocalization.s_Denied;
					}
					break;
				}
				case EClassification.eEmployee:
				case EClassification.eContractor:
				case EClassification.eContact:
					switch(inStatus) {
						case EStatus.eSetup:
							return EmployeeLocalization.s_Setup;
						case EStatus.ePending:
							return EmployeeLocalization.s_Pending;
						case EStatus.eActive:
							return EmployeeLocalization.s_Active;
						case EStatus.eHolding:
							return EmployeeLocalization.s_OnLeave;
						case EStatus.eExpired:
							// A literal, not a localized string, so it shows the same in every
							// language.
							return "???";
						case EStatus.eInactive:
							return EmployeeLocalization.s_Inactive;
					}
					
					break;
				case EClassification.eBadgingPerson:
                case EClassification.eAnonymous:
					switch(inStatus){
						case EStatus.eSetup:
							return EmployeeLocalization.s_Setup;
						case EStatus.ePending:
							return EmployeeLocalization.s_Pending;
						case EStatus.eActive:
							return EmployeeLocalization.s_Active;
						case EStatus.eHolding:
							return EmployeeLocalization.s_Holding;
						case EStatus.eExpired:
							return "???";
						case EStatus.eInactive:
							return EmployeeLocalization.s_Inactive;
					}
					break;
				// Uses the same six labels as the eUnknown branch.
				case EClassification.eSchedulingStandIn:
					switch(inStatus){
						case EStatus.eSetup:
							return EmployeeLocalization.s_Setup;
						case EStatus.ePending:
							return EmployeeLocalization.s_Pending;
						case EStatus.eActive:
							return EmployeeLocalization.s_Active;
						case EStatus.eHolding:
							return EmployeeLocalization.s_Holding;
						case EStatus.eExpired:
							return EmployeeLocalization.s_Expired;
						case EStatus.eInactive:
							return EmployeeLocalization.s_Inactive;
					}
					break;
			}
			// Reached for classifications not listed above, and for any status no inner switch
			// handled.
			return "Error";
		}

		/// <summary>
		/// Display name of a classification. eBadgingPerson is shown with the "Examinee" label.
		/// Unlisted values give the literal "Error".
		/// </summary>
		public static string Classification(EClassification inClass){
			switch(inClass){
				case EClassification.eUnknown:
					return EmployeeLocalization.s_Unknown;
				case EClassification.eApplicant:
					return EmployeeLocalization.s_Applicant;
				case EClassification.eEmployee:
					return EmployeeLocalization.s_Employee;
				case EClassification.eContractor:
					return EmployeeLocalization.s_Contractor;
				case EClassification.eContact:
					return EmployeeLocalization.s_Contact;
				case EClassification.eBadgingPerson:
					return EmployeeLocalization.s_Examinee;
                case EClassification.eAnonymous:
                    return EmployeeLocalization.s_Anonymous;
				case EClassification.eSchedulingStandIn:
					return EmployeeLocalization.s_Standin;
			}
			return "Error";
		}

		/// <summary>
		/// Localized text for a logged employee event. Each listed enum value has its own string,
		/// and a value without a case, such as one added to EEvents later, returns the literal
		/// "Unknown event".
		/// </summary>
		public static string EventMessage(EEvents inEvent){

			switch(inEvent){
				case EEvents.eOther:
					return EmployeeLocalization.s_Other;
				case EEvents.eComment:
					return EmployeeLocalization.s_Comment;
				case EEvents.eNotification:
					return EmployeeLocalization.s_Notification;
                case EEvents.eAppReady:
                    return EmployeeLocalization.s_AppReady;
                case EEvents.eAppDeleted:
                    return EmployeeLocalization.s_AppDeleted;
                case EEvents.eAppReopened:
                    return EmployeeLocalization.s_AppReopened;
				case EEvents.eAppSchool:
					return EmployeeLocalization.s_AppSchool;
				case EEvents.eInterview:
					return EmployeeLocalization.s_AppInterview;
                case EEvents.eHireRequest:
                    return EmployeeLocalization.s_AppHireRequest;
                case EEvents.eAppHeld:
                    return EmployeeLocalization.s_AppHeld;
                case EEvents.eAppExpired:
                    return EmployeeLocalization.s_AppExpired;
                case EEvents.eAppDenied:
                    return EmployeeLocalization.s_AppDenied;
                case EEvents.ePendingHired:
                    return EmployeeLocalization.s_PendingHire;
                case EEvents.eHired:
                    return EmployeeLocalization.s_Hired;
                case EEvents.eAssignedDivision:
                    return EmployeeLocalization.s_AssignedDivision;
                case EEvents.eAssignedHomeDivision:
                    return EmployeeLocalization.s_AssignedHomeDivision;
                case EEvents.eLeaveScheduled:
                    return EmployeeLocalization.s_LeaveSch;
                case EEvents.eLeaveUpdated:
                    return EmployeeLocalization.s_LeaveUpdated;
                case EEvents.eLeaveStarted:
                    return EmployeeLocalization.s_LeaveStarted;
                case EEvents.eLeavePayRequest:
                    return EmployeeLocalization.s_LeavePayRequest;
                case EEvents.eLeavePayRequestUpdate:
                    return EmployeeLocalization.s_LeavePayRequestUpdate;
                case EEvents.eLeaveEnded:
                    return EmployeeLocalization.s_LeaveEnded;
                case EEvents.eLeaveCancelled:
                    return EmployeeLocalization.s_LeaveCancelled;
                case EEvents.ePendingTermination:
                    return EmployeeLocalization.s_EmpPendingTerm;
                case EEvents.eTerminated:
                    return EmployeeLocalization.s_EmpTerm;
                case EEvents.eUnassignedDivision:
                    return EmployeeLocalization.s_UnassignedDiv;
                case EEvents.eTerminationCancelled:
                    return EmployeeLocalization.s_EmpTermCancelled;
                case EEvents.eReceivedItem:
                    return EmployeeLocalization.s_RecItem;
                case EEvents.ePickedUpItem:
                    return EmployeeLocalization.s_Pickup;
                case EEvents.eCheckedOutEquipment:
                    return EmployeeLocalization.s_CheckedOut;
                case EEvents.eBadgePrinted:
                    return EmployeeLocalization.s_BadgePrinted;
                case EEvents.eCheckedInEquipment:
                    return EmployeeLocalization.s_CheckIn;
                case EEvents.eProblemReport:
                    return EmployeeLocalization.s_ProblemRpt;
                case EEvents.eAuthorizationGranted:
                    return EmployeeLocalization.s_AuthGranted;
                case EEvents.eAuthorizationDenied:
                    return EmployeeLocalization.s_AuthDenied;
                case EEvents.eAuthorizationSuspended:
                    return EmployeeLocalization.s_AuthSuspended;
				case EEvents.eAuthorizationAutoSuspended:
					return EmployeeLocalization.s_AuthSuspendedAuto;
                case EEvents.eAuthorizationRemoved:
                    return EmployeeLocalization.s_AuthRemoved;
				case EEvents.eAuthorizationExpiration:
					return EmployeeLocalization.s_AuthExpChanged;
				case EEvents.eAuthorizationExpired:
                    return EmployeeLocalization.s_AuthExp;
                case EEvents.eChangeRank:
                    return EmployeeLocalization.s_ChangeRank;
                case EEvents.eChangeTitle:
                    return EmployeeLocalization.s_ChangeTitle;
                case EEvents.eChangeEmployeeType:
                    return EmployeeLocalization.s_ChangeEmpType;
                case EEvents.eChangePayrollType:
                    return EmployeeLocalization.s_ChangePayType;
                case EEvents.eDeductionAdded:
                    return EmployeeLocalization.s_AddedDed;
                case EEvents.ePayrollReleased:
                    return EmployeeLocalization.s_PayReleased;
                case EEvents.ePayrollReleaseErr:
                    return EmployeeLocalization.s_PayReleasedErr;
                case EEvents.eItemChanged:
                    return EmployeeLocalization.s_ItemChangedGen;
                case EEvents.eAddressChanged:
                    return EmployeeLocalization.s_AddrChanged;
                case EEvents.eEmailChanged:
                    return EmployeeLocalization.s_EmailChanged;
                case EEvents.ePhoneNumberChanged:
                    return EmployeeLocalization.s_PhoneChanged;
                case EEvents.ePhotoUpdated:
                    return EmployeeLocalization.s_PhotoUpdated;
                case EEvents.eNameChanged:
                    return EmployeeLocalization.s_NameChanged;
                case EEvents.eCounselingStatement:
                    return EmployeeLocalization.s_CSRec;
                case EEvents.eCounselingAppointment:
                    return EmployeeLocalization.s_CSApptSch;
				case EEvents.eCSCreated:
					return EmployeeLocalization.s_CSCreated;
				case EEvents.eCSServed:
					return EmployeeLocalization.s_CSServed;
				case EEvents.eCSClosed:
					return EmployeeLocalization.s_CSClosed;
				case EEvents.eCSHidden:
					return EmployeeLocalization.s_CSHidden;
				case EEvents.eCSReopened:
					return EmployeeLocalization.s_CSOpened;
				case EEvents.eCSUpdated:
					return EmployeeLocalization.s_CSUpdated;
				case EEvents.eCSFileAdded:
					return EmployeeLocalization.s_CSFileAdded;
				case EEvents.eIncidentReport:
					return EmployeeLocalization.s_IRCreated;
				case EEvents.eIRFileAdded:
					return EmployeeLocalization.s_IRFileAdded;
				case EEvents.eDAREntryCritical:
					return EmployeeLocalization.s_DARCrit;
				case EEvents.eDAREntryWarning:
					return EmployeeLocalization.s_DARWarn;
				case EEvents.eDAREnryTimeMissed:
					return EmployeeLocalization.s_DARMissed;
				case EEvents.eDARCreated:
					return EmployeeLocalization.s_DARCreated;
				case EEvents.eDARClosed:
					return EmployeeLocalization.s_DARClosed;
				case EEvents.eLicenseExpiration:
					return EmployeeLocalization.s_LicExp;
				case EEvents.eSkillExpiration:
					return EmployeeLocalization.s_SkillExp;
				case EEvents.eAvailabilityChanged:
					return EmployeeLocalization.s_AvailChanged;
				case EEvents.eAccomodationRequest:
					return EmployeeLocalization.s_AccomReq;
				case EEvents.ePermanentAssignmentDel:
					return EmployeeLocalization.s_PermAssignDel;
				case EEvents.eActualShiftDel:
					return EmployeeLocalization.s_ASDeleted;
				case EEvents.eExaminerLocationAdded:
					return EmployeeLocalization.s_ELAdded;
				case EEvents.eExaminerLocationChanged:
					return EmployeeLocalization.s_ELUpdated;
				case EEvents.eExaminerLocationDeleted:
					return EmployeeLocalization.s_ELDeleted;
				case EEvents.eEEOCReport:
					return EmployeeLocalization.s_EEOC;
				case EEvents.eArrestRecordCheck:
					return EmployeeLocalization.s_ArrestCheck;
				case EEvents.eRandomTestSelection:
					return EmployeeLocalization.s_RandTestSel;
				case EEvents.eClassPassed:
					return EmployeeLocalization.s_ClassPassed;
				case EEvents.eClassFailed:
					return EmployeeLocalization.s_ClassFailed;
				case EEvents.eClassDropped:
					return EmployeeLocalization.s_ClassDropped;
				case EEvents.ePhoneCall:
					return EmployeeLocalization.s_PhoneCall;
				case EEvents.eDocumentAdded:
					return EmployeeLocalization.s_DocAdded;
				case EEvents.eDocumentUpdated:
					return EmployeeLocalization.s_DocUpd;
				case EEvents.eArchivedGroupEntry:
					return EmployeeLocalization.s_GrpArch;
				case EEvents.eTestPassed:
					return EmployeeLocalization.s_TestPassed;
				case EEvents.eTestFailed:
					return EmployeeLocalization.s_TestFailed;
				case EEvents.eTestUnlocked:
					return EmployeeLocalization.s_TestUnlocked;
				case EEvents.eTestCBSVComplete:
					return EmployeeLocalization.s_CBSVComplete;
				case EEvents.eTestCancelled:
					return EmployeeLocalization.s_TestCancelled;
				case EEvents.eTestOpened:
					return EmployeeLocalization.s_TestOpened;
				case EEvents.eSDNCheckFailed:
					return EmployeeLocalization.s_SDNFail;
				case EEvents.eSDNCheckPassed:
					return EmployeeLocalization.s_SDNPass;
				case EEvents.eGroupAddedTo:
					return EmployeeLocalization.s_AddToGroup;
				case EEvents.eGroupRemovedFrom:
					return EmployeeLocalization.s_RemoFromGroup;
				case EEvents.eLMCheckRequest:
					return EmployeeLocalization.s_LMCheckReq;
				case EEvents.eLMEmployeeAdded:
					return EmployeeLocalization.s_LMEmpAdded;
				case EEvents.eLMEmployeeRemoved:
					return EmployeeLocalization.s_LMEmpRem;
				case EEvents.ePSB50Prepared_Comm:
					return EmployeeLocalization.s_PSB50Com;
				case EEvents.ePSB50Prepared_NonComm:
					return EmployeeLocalization.s_PSB50NonCom;
				case EEvents.eBadgeIssued:
					return EmployeeLocalization.s_BadgeIssued;
				case EEvents.eBadgePreIssued:
					return EmployeeLocalization.s_BadgePreIssued;
				case EEvents.eBadgeRenewed:
					return EmployeeLocalization.s_BadgeRenew;
				case EEvents.eBadgeReissued:
					return EmployeeLocalization.s_BadgeReIssued;
				case EEvents.eBadgeOpened:
					return EmployeeLocalization.s_BadgeOpen;
				case EEvents.eBadgeDenied:
					return EmployeeLocalization.s_BadgeDenied;
				case EEvents.eBadgeSuspended:
					return EmployeeLocalization.s_BadgeSusp;
				case EEvents.eBadgeReactivated:
					return EmployeeLocalization.s_BadgeReactive;
				case EEvents.eBadgeCancelled:
					return EmployeeLocalization.s_BadgeCancelled;
				case EEvents.eBadgeError:
					return EmployeeLocalization.s_BadgeError;
                case EEvents.eBadgeDestroyed:
                    return EmployeeLocalization.s_BadgeDestroyed;
				case EEvents.eBadgeVoided:
					return EmployeeLocalization.s_BadgeVoid;
				case EEvents.eBadgeReturned:
					return EmployeeLocalization.s_BadgeRet;
				case EEvents.eBadgeCreated:
					return EmployeeLocalization.s_BadgeCreated;
				case EEvents.eBadgeDeniedAfterPreIssue:
					return EmployeeLocalization.s_BadgeDeniedPI;
				case EEvents.ePolygraphOpenedTest:
					return EmployeeLocalization.s_PolyOpen;
				case EEvents.ePolygraphCheckedIn:
					return EmployeeLocalization.s_PolyCheckIn;
				case EEvents.ePolygraphCompleted:
					return EmployeeLocalization.s_PolyComp;
				case EEvents.ePolygraphCancelled:
					return EmployeeLocalization.s_PolyCanc;
				case EEvents.ePolygraphVoided:
					return EmployeeLocalization.s_PolyVoid;
				case EEvents.ePolygraphReviewed:
					return EmployeeLocalization.s_PolyReview;
				case EEvents.ePolygraphScheduled:
					return EmployeeLocalization.s_PolySch;
				case EEvents.eRegisteredFirearm:
					return EmployeeLocalization.s_FirearmReg;
				case EEvents.eUnRegisteredFirearm:
					return EmployeeLocalization.s_FirearmUnreg;
                case EEvents.eUpdatedFirearm:
                    return EmployeeLocalization.s_FirearmUpd;
                case EEvents.eChangedToContractor:
                    return EmployeeLocalization.s_ChangedToContractor;
                case EEvents.ePendingContractor:
                    return EmployeeLocalization.s_ChangedToContractorPending;

            }
			return "Unknown event";
		}

		/// <summary>
		/// Full name of the employment type, with the literal "Unknown" for unlisted values.
		/// EmpTypeAbbr gives the short form for the same values.
		/// </summary>
		public static string EmployeeType(EEmpType inEmpType){
			switch(inEmpType) {
				case EEmpType.eFullTime:
					return EmployeeLocalization.s_FullTime;
				case EEmpType.ePartTime:
					return EmployeeLocalization.s_PartTime;
				case EEmpType.eOnCall:
					return EmployeeLocalization.s_OnCall;
			}
			return "Unknown";
		}

		/// <summary>
		/// eSalary is labelled as salaried exempt, and eSalaryNonExempt as salaried non-exempt.
		/// Unlisted values give "Unknown".
		/// </summary>
		public static string PayrollType(EPayrollType inPayrollType){
			switch (inPayrollType) {
				case EPayrollType.eHourly:
					return EmployeeLocalization.s_Hourly;
				case EPayrollType.eHourlyExempt:
					return EmployeeLocalization.s_HourlyEx;
				case EPayrollType.eSalary:
					return EmployeeLocalization.s_SalaryEx;
				case EPayrollType.eSalaryNonExempt:
					return EmployeeLocalization.s_SalaryNonEx;
			}
			return "Unknown";
		}
		
		/// <summary>
		/// Shifts a raw rating up by a fixed 5, so a raw -2.5 becomes 2.5 and a raw 0 becomes 5.
		/// </summary>
		public static float ConvertRawRating(float inRawRating)
		{
            return inRawRating + 5.0f;
		}

        /// <summary>
        /// This minimal constructor is used for Anonymous examinees where only the primarykey
        /// is known. Nothing else is relevant or known.
        /// </summary>
        /// <param name="inKey"></param>
        public Employee(PrimaryKey inKey) {
            // Every other field keeps its default. Name properties then give only separators
            // (NameLF is ", "), Rating is 0 and mDivision is null.
            mKey = inKey;
        }
		
		/// <summary>
		/// Builds the record from an employees row whose key columns PrimaryKey reads itself. The
		/// casts fix the column types: Classification, Status and MaxHours must box as long, while
		/// EmployeeType and SchOptions must box as int, or an InvalidCastException is thrown.
		/// Gender must be a non-empty string, because its first character is read.
		/// </summary>
		protected Employee(DataRow inRow, ConnMgr inConnMgr, Division inDivision) {
			mKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
			mFirstName = inRow["FirstName"] as string;
			mLastName = inRow["LastName"] as string;
			mMiddleName = inRow["MiddleName"] as string;
			mPIN = inRow["PIN"] as string;
            if (!inRow.IsNull("DOB")) {
                mDOB = (DateTime)inRow["DOB"];
            }
			mDivision = inDivision;
			// A null Gender makes the indexer throw a NullReferenceException, and an empty string
			// throws IndexOutOfRangeException.
			mGender = (inRow["Gender"] as string)[0];
			mRating = (float)inRow["Rating"];
            mClassification = (EClassification)(long)inRow["Classification"];
            mStatus = (EStatus)(long)inRow["Status"];
			if(!inRow.IsNull("HireDate")){
				mHireDate = (DateTime)inRow["HireDate"];
			}
            // A stored term date is dropped only when the status is no longer inactive and the
            // date is on or before the hire date. Example: a person with an eActive status whose
            // term date falls a day before the hire date loads with no term date. An inactive
            // person keeps the term date whatever its order. With a null HireDate, mHireDate is
            // DateTime.MinValue, so any term date is kept.
            if (!inRow.IsNull("TermDate")) {
                mTermDate = (DateTime)inRow["TermDate"];
                if (mStatus != EStatus.eInactive) {
                    // ignore the term date as they changed back to their previous status
                    if (mTermDate.Value <= mHireDate) {
                        // ignore the term date because the hire date is after the term date
                        mTermDate = null;
                    }
                }
            }
            // Falls back to false when the column cannot be read as a bool, per the default passed
            // to Query.ExtractBool.
            mCanSchedule = Query.ExtractBool(inRow, "CanSchedule", false);
            mEmpType = (EEmpType)(int)inRow["EmployeeType"];
			if (!inRow.IsNull(("MaxHours")))
			{
				mMaxHours = (int)(long)inRow["MaxHours"];
			}
			// Stored as an int and cast straight to the flags type, so no value is checked against
			// the enum's defined members.
			mSchOptions = (EScheduleOptions)(int)inRow["SchOptions"];
		}

        /// <summary>
        /// For clearing large arraylists that are sometimes loaded. This does not dispose
        /// all child objects. Primarily created to support Examiner-DTO's Event Verification.
        /// </summary>
        public void Dispose() {
            // get rid of managed resources
            if (mAuthorizations != null) {
                // Lists are cleared but not set to null, so the Get properties afterward return
                // empty lists rather than null. mAltDivisions and the photo bitmaps are left as
                // they are.
                mAuthorizations.Clear();
            }
            if (mLicenses != null) {
                mLicenses.Clear();
            }
            if (mSkills != null) {
                mSkills.Clear();
            }
            if (mGroups != null) {
                mGroups.Clear();
            }
            if (mAvailability != null) {
                mAvailability.Clear();
            }
            if (mLeaves != null) {
                mLeaves.Clear();
            }
            if (mReqsTested != null) {
                mReqsTested.Clear();
            }
            if (mErrorList != null)
            {
                mErrorList.Clear();
            }
            if (mActualShifts != null)
            {
                mActualShifts.Clear();
            }
        }

		
		public float Rating {get {return mRating;} }


		/// <summary>
		/// Returns the same list object as GetActualShifts.
		/// </summary>
		public ArrayList Shifts {get {return mActualShifts;} }

		/// <summary>
		/// ToString uses the last-first-middle form, so lists and combo boxes show "Last, First
		/// Middle".
		/// </summary>
		public override string ToString() {return NameLFM;}

		public PrimaryKey Key {get {return mKey;} }
		public string NameLF {get {return LastName + ", " + FirstName ;} }
		/// <summary>
		/// A null middle name adds nothing but still leaves the trailing space, giving "Last, First
		/// ".
		/// </summary>
		public string NameLFM {get {return LastName + ", " + FirstName + " " + MiddleName;} }
		/// <summary>
		/// use NameFL when you want to know someone's legal name
		/// </summary>
		public string NameFL {get {return mFirstName + " " + mLastName;} }
		/// <summary>
		/// With no middle name this yields two spaces between first and last name.
		/// </summary>
		public string NameFLM {get {return mFirstName + " " + MiddleName + " " + mLastName;} }
		public string FirstName {get {return mFirstName;} }
		public string LastName {get {return mLastName;} }
		public string MiddleName {get {return mMiddleName;} }
		public string PIN {get {return mPIN;} }
		public DateTime DOB {get {return mDOB;} }

		public bool CanSchedule {get {return mCanSchedule; } }

        public EEmpType EmpType {get {return mEmpType; } }
		public int MaxHours {get {return mMaxHours;} }

		public EScheduleOptions ScheduleOptions {get {return mSchOptions;} }

		public char Gender {get {return mGender;} }
		public bool Male {get {return mGender == 'M';} }
		public bool Female {get {return mGender == 'F';} }

		public DateTime HireDate {get {return mHireDate;} }
        /// <summary>
        /// Reflects the term date as adjusted by the row constructor, not necessarily the raw
        /// column.
        /// </summary>
        public bool HasTermDate {get {return mTermDate.HasValue;} }
        public DateTime? TermDate {get {return mTermDate;} }

		public EClassification GetClassification {get {return mClassification;} }
		public EStatus CurStatus {get {return mStatus;} }
		public bool IsStandIn {get {return mClassification == EClassification.eSchedulingStandIn;}}

		public ArrayList GetActualShifts {get {return mActualShifts;} }
		public ArrayList GetAuthorizations {get {return mAuthorizations;} }
		public ArrayList GetLicenses {get {return mLicenses;} }
		public ArrayList GetSkills {get {return mSkills;} }
		public ArrayList GetGroups {get {return mGroups;} }
		public ArrayList GetReqsTested {get {return mReqsTested;} }

		/// <summary>
		/// Creates the list on first use. The same requirement may be added more than once, each
		/// call adding another entry.
		/// </summary>
		public void AddReqTested(HQ.Scheduling.Requirement inReq, bool inPassed){
			if(mReqsTested == null){
				mReqsTested = new ArrayList();
			}
			ReqTested r = new ReqTested();
			r.mPassed = inPassed;
			r.mReq = inReq;
			mReqsTested.Add(r);
		}

		/// <summary>
		/// Throws when no home division is set, as after the key-only constructor.
		/// </summary>
		public virtual PrimaryKey HomeDivisionKey {get {return mDivision.Key;} }

		public string EmpTypeAbbr
        {
			get {
				switch (mEmpType) {
					case EEmpType.eFullTime:
						return EmployeeLocalization.s_AbbrFullTime;
					case EEmpType.ePartTime:
						return EmployeeLocalization.s_AbbrPartTime;
					case EEmpType.eOnCall:
						return EmployeeLocalization.s_AbbrOnCall;
				}
				// Fallback abbreviation for types without a localized one.
				return "U";
            }
        }

		public static bool operator != (Employee x, Employee y) {
			return !(x == y);
		}

		/// <summary>
		/// Compares by Key rather than by reference, so two objects loaded separately for the same
		/// employee are equal. The casts to object avoid recursing into this operator when checking
		/// for null.
		/// </summary>
		public static bool operator == (Employee x, Employee y) {
			if ((object)x == null && (object)y == null) {
				return true;
			}
			if ((object)x == null || (object)y == null) {
				return false;
			}
			return x.Key == y.Key;
		}

		/// <summary>
		/// Non-Employee objects, including null, are never equal. Otherwise it defers to the key
		/// comparison in ==.
		/// </summary>
		public override bool Equals(object obj) {
			if (!(obj is Employee)) {
				return false;
			}
			return this == (Employee )obj;
		}

		/// <summary>
		/// Hashes the key's Index truncated to int. This stays consistent with == only while keys
		/// that compare equal share the same Index.
		/// </summary>
		public override int GetHashCode() {
			return (int)mKey.Index;
		}

		public Division HomeDivision {get {return mDivision;} }

		/// <summary>
		/// A null division is treated as no match rather than an error.
		/// </summary>
		public bool CheckDivision(Division inDivision, bool inCheckAltDivs, bool inIgnoreSubcontractors) {
			if (inDivision == null) {
				return false;
			}
			return CheckDivision(inDivision.Key, inCheckAltDivs, inIgnoreSubcontractors);
		}

		/// <summary>
		/// The home division matches whether or not it is a subcontractor. An alternate division
		/// counts only when inCheckAltDivs is true, and a subcontractor alternate counts only when
		/// inIgnoreSubcontractors is also true. Example: with only a subcontractor alternate
		/// matching, passing (key, true, false) returns false and passing (key, true, true) returns
		/// true.
		/// </summary>
		public bool CheckDivision(PrimaryKey inDivKey, bool inCheckAltDivs, bool inIgnoreSubcontractors) {
			if (inDivKey == (PrimaryKey) null) {
				return false;
			}
			if (mDivision != null && mDivision.Key == inDivKey) {
				return true;
			}
			if (inCheckAltDivs && mAltDivisions != null) {
				foreach (Division iDivision in mAltDivisions) {
					if (iDivision.Key == inDivKey) {
						if (inIgnoreSubcontractors || !iDivision.IsSubcontractor) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Appends without checking for duplicates or for the home division. A repeated division is
		/// harmless to CheckDivision, which stops at the first match.
		/// </summary>
		public void Add(Division inDivision) {
			if (mAltDivisions == null) {
				mAltDivisions = new System.Collections.Generic.List<Division>();
			}
			mAltDivisions.Add(inDivision);
		}

        /// <summary>
        /// Updates the cached rating only when the static overload reports that it sent the update.
        /// The value returned is the in-memory rating, which is not read back from the database.
        /// </summary>
        public float AlterRating(ConnMgr inConnMgr, float inDelta) {
            if (Employee.AlterRating(inConnMgr, mKey, inDelta)) {
                mRating += inDelta;
            }
            return mRating;
        }

        /// <summary>
        /// Deltas within ±0.001 count as zero: no SQL runs and false is returned, so 0.0005 leaves
        /// both database and object unchanged. Otherwise the column is raised or lowered relative
        /// to its stored value, and true is returned without checking how many rows matched.
        /// </summary>
        public static bool AlterRating(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, float inDelta)
        {
            if (inDelta > -0.001 && inDelta < 0.001) {
                return false;
            }
            string query = (@"UPDATE employees SET Rating=Rating+@Delta WHERE " + PrimaryKey.WhereClause);
            NonQuery nq = new NonQuery(inConnMgr, query);
            nq.AddInputParameter("@Delta", inDelta);
            inEmployeeKey.AddWhereParms(nq);
            nq.Run();
            nq.Close();
            return true;
        }

        /// <summary>
        /// Goes through the static path, so the database changes but this object's mRating does
        /// not, unlike the float overload.
        /// </summary>
        public void AlterRating(ConnMgr inConnMgr, ActualShift.EReasonCode inReason)
        {
            AlterRating(inConnMgr, this.Key, inReason);
		}

        /// <summary>
        /// Turns a shift reason code into a delta through ActualShift.GetRatingDelta. The bool
        /// result is discarded, so a near-zero delta silently does nothing.
        /// </summary>
        public static void AlterRating(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, ActualShift.EReasonCode inReason) 
		{
            float delta = ActualShift.GetRatingDelta(inReason);
            AlterRating(inConnMgr, inEmployeeKey, delta);
		}

		/// <summary>
		/// Reads at most one address row for this employee. Having none gives an empty string.
		/// </summary>
		public string GetAddress(ConnMgr inConnMgr) {
			const string sQuery = "SELECT * FROM addresses WHERE FK_Employees=@FK_Employees LIMIT 1";
			Query query = new Query(inConnMgr, sQuery, "addresses", false);
			query.AddInputParameter("@FK_Employees", Key);
			DataTable table = query.Run();
			query.Close();
			if (table.Rows.Count == 0) {
				return string.Empty;
			}
			DataRow row = table.Rows[0];
			// Formats as street, a CRLF, then "City, State Zip". Null columns become empty through
			// the as-casts, so a missing city still leaves ", State Zip" on the second line.
			return string.Format("{0}\r\n{1}, {2} {3}", row["Address"] as string, row["City"] as string, row["State"] as string, row["Zip"] as string);
		}

		/// <summary>
		/// True only while a photo bitmap is held in mPhoto.
		/// </summary>
		public bool HasPhoto {get {return mPhoto != null;} }
	}
}
