/*
 * Names the permissions the application checks: each static string is the key passed to a check
 * such as mConnMgr.Allows, while the field name is only how code refers to it. A flags enum gives
 * the permission kind and another enum separates employee and client event classes. SPerm pairs a
 * name and kind with a user key and expires five minutes after it is created. The strings are
 * grouped by area: administration, definitions, incident reports, counsel statements, employees,
 * applicants, contractors, clients, contracts, proposals, equipment, scheduling, tests, polygraph
 * roles and accounting.
 */
using System;

namespace HQ
{
	/// <summary>
	/// The class holds only static strings and nested types; it keeps no instance state.
	/// </summary>
	public class Permissions
	{
		/// <summary>
		/// [Flags] allows combinations, but with only eNone (0) and eAllow (1) defined, a value
		/// either includes eAllow or is eNone.
		/// </summary>
		[Flags]
		public enum EPermType
		{
			eNone		= 0x00000000,
			eAllow		= 0x00000001,
		}

		public enum EEventClass
		{
			eEmployee,
			eClient
		};

		/// <summary>
		/// N is the type of the name and T the permission kind. Each instance stamps its own
		/// expiry, so entries made at different times expire independently.
		/// </summary>
		public class SPerm<T, N>
		{
			public SPerm(N inName, T inType, PrimaryKey inUserKey)
			{
				mName = inName;
				mType = inType;
				// The expiry is fixed at construction, five minutes ahead on the local clock, and
				// nothing here extends it.
				mExpires = DateTime.Now.AddMinutes(5);
				UserKey = inUserKey;
			}

			public  N   Name         { get { return mName; }    }
			public  T   Type         { get { return mType; }    }
			/// <summary>
			/// Becomes true once the clock reaches the expiry; an entry built at 10:00:00 reads as
			/// expired from 10:05:00 on.
			/// </summary>
			public bool Expired      { get { return mExpires <= DateTime.Now; } }
			public PrimaryKey UserKey { get; set; }

			protected N mName;
			protected T mType;
			protected DateTime mExpires;
		}

		/// <summary>
		/// These are static fields, not const or readonly, so they can be reassigned at run time;
		/// every check compares the string value, not the field.
		/// </summary>
		public static string kSuperuser				= "SUPERUSER";
		public static string kLogin					= "LOGIN";
		public static string kPassword				= "PASSWORD";
		public static string kManageUsers			= "MANAGE USERS";
		public static string kManageDoors			= "MANAGE DOORS";
		public static string kManageNotifications	= "MANAGE NOTIFICATIONS";
		public static string kManageEvents			= "MANAGE EVENTS";
		public static string kReceiveEvents			= "RECEIVE EVENTS";
		public static string kManageServerSettings	= "MANAGE SERVER SETTINGS";


		/// <summary>
		/// A stored string does not always repeat its field name: kDefine_EmpReceivables holds
		/// "DEFINE RECEIVABLES", so search by the string, not the identifier.
		/// </summary>
		public static string kDefine_Divisions		= "DEFINE DIVISIONS";
		public static string kDefine_TestSuites		= "DEFINE TEST SUITES";
		public static string kDefine_Licenses		= "DEFINE LICENSES";
		public static string kDefine_Skills			= "DEFINE SKILLS";
		public static string kDefine_AddrTypes		= "DEFINE ADDRTYPES";
		public static string kDefine_EmpReceivables	= "DEFINE RECEIVABLES";
		public static string kDefine_Firearms		= "DEFINE FIREARMS";
		public static string kDefine_CheckList		= "DEFINE CHECKLIST";
		public static string kDefine_Authorizations	= "DEFINE AUTHORIZATIONS";
		public static string kDefine_Offenses		= "DEFINE OFFENSES";

		/// <summary>
		/// The three incident-report actions each have their own string, so one can be granted
		/// without the others.
		/// </summary>
		public static string kViewIncidentReports	= "VIEW INCIDENT REPORTS";
		public static string kCreateIncidentReports	= "CREATE INCIDENT REPORTS";
		public static string kCloseIncidentReports	= "CLOSE INCIDENT REPORTS";

		/// <summary>
		/// The counsel statement actions are six separate strings, from viewing through reopening,
		/// each checked on its own.
		/// </summary>
		public static string kViewCounselStmts		= "VIEW COUNSEL STATEMENTS";
		public static string kCreateCounselStmts	= "CREATE COUNSEL STATEMENTS";
		public static string kServeCounselStmts		= "SERVE COUNSEL STATEMENTS";
		public static string kCloseCounselStmts		= "CLOSE COUNSEL STATEMENTS";
		public static string kHideCounselStmts		= "HIDE COUNSEL STATEMENTS";
		public static string kReopenCounselStmts	= "REOPEN COUNSEL STATEMENTS";

		public static string kEmployee_View			= "VIEW EMPLOYEES";
		public static string kEmployee_Create		= "CREATE EMPLOYEES";
		public static string kEmployee_Edit			= "EDIT EMPLOYEES";
		public static string kEmployee_Status		= "STATUS EMPLOYEES";
		public static string kEmployee_ForceRehire	= "FORCE REHIRE";
		public static string kEmployee_SetRank		= "SET RANK";
		public static string kEmployee_SetTitle     = "SET TITLE";
		/// <summary>
		/// kEmployee_Transfer holds "SET DIVISION", which shares no word with the field name.
		/// </summary>
		public static string kEmployee_Transfer		= "SET DIVISION";
		public static string kEmployee_EEOC         = "VIEW EEOC/AAP DATA";
		public static string kEmployee_NACHA        = "PROCESS NACHA DATA";
		public static string kEmployee_RandomTests	= "SCHEDULE RANDOM TESTS";
		public static string kEmployee_Restrictions = "EDIT EMP RESTRICTIONS";

		public static string kApplicants_View		= "VIEW APPLICANTS";
		public static string kApplicants_Create		= "CREATE APPLICANTS";
		public static string kApplicants_Edit		= "EDIT APPLICANTS";
		public static string kApplicants_Status		= "STATUS APPLICANTS";

		public static string kContractors_View		= "VIEW CONTRACTORS";
		public static string kContractors_Create	= "CREATE CONTRACTORS";
		public static string kContractors_Edit		= "EDIT CONTRACTORS";
		public static string kContractors_Status	= "STATUS CONTRACTORS";

		public static string kClient_View			= "VIEW CLIENTS";
		public static string kClient_Create			= "CREATE CLIENTS";
		public static string kClient_Edit			= "EDIT CLIENTS";

		public static string kContract_View			= "VIEW CONTRACTS";
		public static string kContract_Create		= "CREATE CONTRACTS";
		public static string kContract_Edit			= "EDIT CONTRACTS";

		public static string kProposal_View			= "VIEW PROPOSALS";
		public static string kProposal_Create		= "CREATE PROPOSALS";
		public static string kProposal_Edit			= "EDIT PROPOSALS";

		public static string kEquipment_View		= "VIEW EQUIPMENT";
		public static string kEquipment_Create		= "CREATE EQUIPMENT";
		public static string kEquipment_Edit		= "EDIT EQUIPMENT";
		public static string kEquipment_CheckIn		= "CHECKIN EQUIPMENT";
		public static string kEquipment_CheckOut	= "CHECKOUT EQUIPMENT";
		public static string kEquipment_Dispose		= "DISPOSE EQUIPMENT";
		public static string kEquipment_Receive		= "RECEIVE EQUIPMENT";
		public static string kEquipment_VehMaint	= "RECORD VEH MAINTENANCE";
		public static string kEquipment_VehFuel		= "RECORD VEH FUEL";

		public static string kGuardsman				= "VIEW GUARDSMAN";

		/// <summary>
		/// The scheduling string also gates the turnover analysis window in the main form.
		/// </summary>
		public static string kScheduling			= "VIEW SCHEDULING";
		public static string kPayrates				= "EDIT PAYRATES";

		public static string kTests_ViewCharges     = "VIEW CHARGES";
		public static string kTests_UnlockTest      = "UNLOCK TESTS";
		public static string kTests_AllowPassAll    = "TESTS ALLOW PASSALL";


		public static string kBackgroundChecks		= "VIEW BACKGROUNDS";
		public static string kPolygraphs			= "VIEW POLYGRAPHS";
		public static string kPolygraphExaminer		= "POLYGRAPH EXAMINER";
		public static string kEyeDetectClerk		= "EYEDETECT CLERK";
        /// <summary>
        /// kVerifEyeClerk and kEyeDetectClerk are separate strings, so each clerk role is granted
        /// independently.
        /// </summary>
        public static string kVerifEyeClerk         = "VERIFEYE CLERK";
        public static string kPolygraphClerk		= "POLYGRAPH CLERK";
		public static string kPolygraphReviewer		= "POLYGRAPH REVIEWER";
		public static string kPolygraphEnglish		= "POLYGRAPH ENGLISH";
		public static string kPolygraphSpanish 		= "POLYGRAPH SPANISH";
		/// <summary>
		/// kPolygraphAssignedExams and kPolygraphAssignedSchd share the prefix "POLYGRAPH ASSIGNED"
		/// and differ only in the final word, "ONLY" versus "SCH".
		/// </summary>
		public static string kPolygraphAssignedExams= "POLYGRAPH ASSIGNED ONLY";
		public static string kPolygraphAssignedSchd	= "POLYGRAPH ASSIGNED SCH";
		public static string kCallCenter			= "VIEW CALLCENTER";
		public static string kAcademy				= "VIEW ACADEMY";
		public static string kBugTracker			= "VIEW BUGTRACKER";


		public static string kAccounting			= "ACCOUNTING";
		public static string kDocs_General			= "DOCUMENTS GENERAL";
		/// <summary>
		/// kAccessGroups is stored as the bare word "GROUPS".
		/// </summary>
		public static string kAccessGroups			= "GROUPS";
		public static string kAccessExaminerAsst	= "EXAMINER ASSISTANT";

		/// <summary>
		/// The bypass and void strings sit outside the polygraph group, so each must be granted
		/// separately.
		/// </summary>
		public static string kBypassPaymentReq		= "BYPASS PAYMENT REQ";
		public static string kBypassCheckIn			= "BYPASS CHECKIN";
		public static string kVoidExams				= "VOID EXAMS";
	}
}
