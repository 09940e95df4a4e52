/*
 * Gives display text for action-system enum values and declares the enums for triggers, actions,
 * conditions, events, internal reports, document events and message options. Each text method is a
 * switch that returns a string from ActionSysLocalization, a few hard-coded literals, or a
 * fallback when no case matches. The UsesTimer overloads say whether an event kind runs on a
 * timer, and two of them take invoice and payroll event types brought in through the HQ.Accounting
 * imports. No state is kept, since every method is static and depends only on its argument.
 */
using System;
using HQ.Accounting;
using static HQ.Accounting.NewPayroll;

namespace HQ.ActionSys
{
	public class ActionSys
	{
		/// <summary>
		/// eUnknown (-1) gets localized text, but an integer cast to an undeclared value such as 7
		/// skips every case and gets the unlocalized fallback below.
		/// </summary>
		public static string TriggerStatus(ETriggerStatus inStatus)
		{
			switch (inStatus)
			{
				case ETriggerStatus.eUnknown:
					return ActionSysLocalization.s_Unknown;

				case ETriggerStatus.eInactive:
					return ActionSysLocalization.s_Inactive;

				case ETriggerStatus.eActive:
					return ActionSysLocalization.s_Active;

				case ETriggerStatus.eSuspended:
					return ActionSysLocalization.s_Suspended;
			}

			return "<Unknown>";
		}

		/// <summary>
		/// All fourteen declared actions have a case. Because the values are grouped by tens, a
		/// cast gap value such as 13 or 25 reaches the "&lt;Unknown&gt;" fallback.
		/// </summary>
		public static string Action(eActions inAction)
		{
			switch (inAction)
			{
				case eActions.eNone:
					return ActionSysLocalization.s_NoAction;

				case eActions.eNotification:
					return ActionSysLocalization.s_NotifyOnly;

				case eActions.eNotificationSMS:
					return ActionSysLocalization.s_NotifyOnlySMS;

				case eActions.eUpdateChecklist:
					return ActionSysLocalization.s_UpdateChecklist;

				case eActions.eDenyApplication:
					return ActionSysLocalization.s_DenyApp;

				case eActions.eOpenApplication:
					return ActionSysLocalization.s_OpenApp;

				case eActions.eAddToGroup:
					return ActionSysLocalization.s_AddToGroup;

				case eActions.eRemoveFromGroup:
					return ActionSysLocalization.s_RemoveFromGroup;

				case eActions.eUpdateGroup:
					return ActionSysLocalization.s_UpdateGroupField;

				case eActions.eDenyAuthorization:
					return ActionSysLocalization.s_DenyAuth;

				case eActions.eSuspendAuthorization:
					return ActionSysLocalization.s_SuspAuth;

				case eActions.eGrantAuthorization:
					return ActionSysLocalization.s_GrantAuth;

				case eActions.eAddToLicenseManager:
					return ActionSysLocalization.s_AddToLM;

				case eActions.eCreateDeduction:
					return ActionSysLocalization.s_CreateDed;
			}

			return "<Unknown>";
		}

		/// <summary>
		/// Only the two declared statuses have cases, so any other cast value returns
		/// "&lt;Unknown&gt;".
		/// </summary>
		public static string ActionStatus(EActionStatus inStatus)
		{

			switch (inStatus)
			{
				case EActionStatus.eInactive:
					return ActionSysLocalization.s_Inactive;

				case EActionStatus.eActive:
					return ActionSysLocalization.s_Active;

			}

			return "<Unknown>";
		}

		/// <summary>
		/// Values are implicit, running from eNone = 0 to eRandom = 18. Inserting a member anywhere
		/// but the end shifts the value of every member after it.
		/// </summary>
		public enum ECategories
		{
			eNone, eGeneral, eEmployee, eApplicant,  eWorker, eClient, eContract, eSite, ePost,
			eInternalReports,
			eBugReporting,
			eAcademy, ePolygraph, eBadging, eAccounting,
			eScheduling,
			eUsers,
			eDoors,
			eRandom
		};

		public enum EActionStatus
		{
			eInactive,
			eActive,
		};


		/// <summary>
		/// Because eUnknown is -1, the members that follow count on from it: eInactive = 0, eActive
		/// = 1 and eSuspended = 2. The first two match the values of EActionStatus.
		/// </summary>
		public enum ETriggerStatus
		{
			eUnknown = -1,
			eInactive,
			eActive,
			eSuspended,
		};

		/// <summary>
		/// These are single bits 10 and 11, and the same 1024 bit is used by
		/// EEventACLPerms.eDelete.
		/// </summary>
		public enum ETriggerACLPerms
		{
			eDelete = 1024,
			eActivate = 2048,
		};

		[Flags]
		public enum ETriggerOptions
		{
			eNone = 0,
			eSendEmptyReports = 1,
			// IDs of the report period options (TriggerConditions.GetDefTriggerOptions)
			ePeriod = 0,
			eExtent = 1,
			ePeriods = 2,
			eTestExport = 2,
		};

		/// <summary>
		/// Actions are grouped by tens, and implicit members count on from the last explicit one.
		/// For example, eDenyApplication is 11, eRemoveFromGroup is 21 and eGrantAuthorization is
		/// 32.
		/// </summary>
		public enum eActions
		{
			eNone,
			eNotification,
			eNotificationSMS,
			eUpdateChecklist = 10,
			eDenyApplication,
			eOpenApplication,
			eAddToGroup = 20,
			eRemoveFromGroup,
			eUpdateGroup,
			eDenyAuthorization = 30,
			eSuspendAuthorization,
			eGrantAuthorization,
			eAddToLicenseManager = 40,
			eCreateDeduction = 50,
		};

		public enum eConditions
		{
			eNone,
			eTypeKey,
			eTimerExp,
		};

		//----------------------------------------

		public enum EEventStatus
		{
			eReady
		}

		public enum EEventACLPerms
		{
			eDelete = 0x00000400,
		}

		/// <summary>
		/// Each option is its own bit, so values combine. For example, 0x5 means eDebug together
		/// with eHasParms.
		/// </summary>
		[Flags]
		// these are used to check the current setting of the options. it is a way to
		// move checks out of the server and into the client.
		public enum EEventOptions
		{
			eNone = 0x0,
			eDebug = 0x1,
			eDontProcess = 0x2,
			eHasParms = 0x4,
		}


		/// <summary>
		/// eTempPasswordRequest is 2 and 3 is unused. Members after an explicit value count on from
		/// it, so ePhantomRemovedFromGroup is 5, eReceivedGM is 11 and eDeliveredGM is 12.
		/// </summary>
		public enum EGeneralEvents
		{
			eNone,
			ePasswordResetRequest,
			eTempPasswordRequest,
			ePhantomAddedToGroup = 4,
			ePhantomRemovedFromGroup,
			eArchiveGM = 10,
			eReceivedGM,
			eDeliveredGM,
			ePPTNewMessage = 20
		};

		/// <summary>
		/// Numbering does not follow declaration order. After eAuthorizationExp (17), eDocumentExp
		/// restarts the count at 18, so eSkillChecks is 22 and eProcessCompletedDeductions is 26.
		/// eLicenseChecksWOEmpNotify fills 27 and eAuthorizationExpFuture fills 30, and 11 and
		/// 36–39 are unused.
		/// </summary>
		public enum EInternalReports
		{
			eSimpleReport,
			eTexasNewHires,
			eRandomTestSelection,
			eUpdateSDNDatabase,
			eCurrentScheduleAnalysis = 10,
			eActualShiftDeleted = 12,
			ePermAssignmentDeleted,
			eVerifyClients,
			eQCEmailer,
			eBadgeCheckPickups,
			eAuthorizationExp,
			/// <summary>
			/// If a member without a value were added right after eAuthorizationExp, it would take
			/// 18 and collide with eDocumentExp. Explicit values are needed where the sequence
			/// jumps.
			/// </summary>
			eAuthorizationExpFuture = 30,
			eDocumentExp = 18,
			eApplicantExpiration,
			eOverdueInventory,
			eLicenseChecks,
			eLicenseChecksWOEmpNotify = 27,
			eSkillChecks = 22,
			eIndefinteLeaveReport,
			ePhotoProcessor,
			eProcessHUBZoneChecks,
			eProcessCompletedDeductions,
			eLeaveValidation = 28,
			eOTAnalysis,
			eOpenCSReport = 31,
			eOpenIRReport,
			eTurnoverReport,
			eOpenPostsNotification,
			eTWCReport,
			eTestExport = 40,
			ePolyContractSummary = 41,
			eUserDefinedSQL = 100
		}
		
		public enum EDocumentEvents
		{
			eNone = 0,
			eExpired,
			eWillExpire,
			eAdded,
			eRemoved,
			eUpdated,
			eMadeCurrent,
			eMadePending,
			eScanned,
		}

		/// <summary>
		/// The default here is true, the reverse of the other overloads. Every report except these
		/// two counts as timer-driven, and so does an undeclared cast value.
		/// </summary>
		public static bool UsesTimer(EInternalReports inEvent)
		{
			if (inEvent == EInternalReports.eRandomTestSelection
				|| inEvent == EInternalReports.eQCEmailer)
				return false;

			return true;
		}

		/// <summary>
		/// Only eProcessDelayedInvoices is timer-driven, and every other invoice event returns
		/// false.
		/// </summary>
		public static bool UsesTimer(EInvoiceEvents inEvent)
		{
			if (inEvent == EInvoiceEvents.eProcessDelayedInvoices)
				return true;

			return false;
		}

		/// <summary>
		/// Only these two payroll events are timer-driven.
		/// </summary>
		public static bool UsesTimer(EPayrollEvents inEvent)
		{
			if (inEvent == EPayrollEvents.eProcessNachaReports || inEvent == EPayrollEvents.eProcessCompleteButHeldPayrolls)
				return true;

			return false;
		}

		/// <summary>
		/// Of the GM events, only eArchiveGM is timer-driven, so eReceivedGM and eDeliveredGM
		/// return false.
		/// </summary>
		public static bool UsesTimer(EGeneralEvents inEvent)
		{
			if (inEvent == EGeneralEvents.eArchiveGM)
				return true;

			return false;
		}

		/// <summary>
		/// Every declared report has a case. The default returns "Unknown" without angle brackets,
		/// unlike the "&lt;Unknown&gt;" fallback of the other text methods.
		/// </summary>
		public static string Event(EInternalReports inEvent)
		{
			switch (inEvent)
			{
				case EInternalReports.eSimpleReport:
					return ActionSysLocalization.s_SimpleReport;

				case EInternalReports.eTexasNewHires:
					return ActionSysLocalization.s_TXNewHires;

				case EInternalReports.eRandomTestSelection:
					return ActionSysLocalization.s_RandTestSel;

				case EInternalReports.eUpdateSDNDatabase:
					return ActionSysLocalization.s_UpdateSDNDB;

				case EInternalReports.eCurrentScheduleAnalysis:
					return ActionSysLocalization.s_SchAnalysis;

				case EInternalReports.eActualShiftDeleted:
					return ActionSysLocalization.s_ActShiftDel;

				case EInternalReports.ePermAssignmentDeleted:
					return ActionSysLocalization.s_PermAssignmentDel;

				case EInternalReports.eVerifyClients:
					return ActionSysLocalization.s_VerifyClients;

				case EInternalReports.eQCEmailer:
					return ActionSysLocalization.s_QCEmailer;

				case EInternalReports.eBadgeCheckPickups:
					return ActionSysLocalization.s_ChkBadgePickup;

				case EInternalReports.eAuthorizationExp:
					return ActionSysLocalization.s_AuthsExped;
				case EInternalReports.eAuthorizationExpFuture:
					return ActionSysLocalization.s_AuthsExping;

				case EInternalReports.eDocumentExp:
					return ActionSysLocalization.s_DocExp;

				case EInternalReports.eApplicantExpiration:
					return ActionSysLocalization.s_AppExp;

				case EInternalReports.eOverdueInventory:
					return ActionSysLocalization.s_OverdueInv;

				case EInternalReports.eLicenseChecks:
					return ActionSysLocalization.s_LicChecksEmp;
				case EInternalReports.eLicenseChecksWOEmpNotify:
					return ActionSysLocalization.s_LicCheck;

				case EInternalReports.eSkillChecks:
					return ActionSysLocalization.s_CheckSkills;

				case EInternalReports.eIndefinteLeaveReport:
					return ActionSysLocalization.s_IndefLeave;

				case EInternalReports.ePhotoProcessor:
					return ActionSysLocalization.s_PhotoProc;

				case EInternalReports.eProcessHUBZoneChecks:
					return ActionSysLocalization.s_HUBZoneChecks;

				case EInternalReports.eProcessCompletedDeductions:
					return ActionSysLocalization.s_ProcCompDed;

				case EInternalReports.eLeaveValidation:
					return ActionSysLocalization.s_ValidateLeaves;

				case EInternalReports.eOTAnalysis:
					return ActionSysLocalization.s_OTAnalysis;

				case EInternalReports.eOpenCSReport:
					return ActionSysLocalization.s_OpenCSRpt;

				case EInternalReports.eOpenIRReport:
					return ActionSysLocalization.s_OpenIRRpt;

				case EInternalReports.eTurnoverReport:
					return ActionSysLocalization.s_TurnoverRpt;

				case EInternalReports.eOpenPostsNotification:
					return ActionSysLocalization.s_OpenPosts;

				case EInternalReports.eTWCReport:
					return ActionSysLocalization.s_TWCRpt;

				case EInternalReports.eTestExport:
					return ActionSysLocalization.s_TestExport;

				case EInternalReports.ePolyContractSummary:
					return ActionSysLocalization.s_PolySummary;

				case EInternalReports.eUserDefinedSQL:
					return ActionSysLocalization.s_UserDefSQL;

				default:
					return "Unknown";
			}

		}

		/// <summary>
		/// eReceivedGM and eDeliveredGM have no case, so they return "Unknown".
		/// </summary>
		public static string Event(EGeneralEvents inEvent)
		{
			switch (inEvent)
			{
				case EGeneralEvents.eNone:
					return ActionSysLocalization.s_None;

				case EGeneralEvents.ePasswordResetRequest:
					return ActionSysLocalization.s_PwdResetReq;

				case EGeneralEvents.eTempPasswordRequest:
					// This case and the ePPTNewMessage case return fixed English text instead of a
					// localized string.
					return "Temporary Password Request";

				case EGeneralEvents.ePhantomAddedToGroup:
					return ActionSysLocalization.s_PhantomAdded;

				case EGeneralEvents.ePhantomRemovedFromGroup:
					return ActionSysLocalization.s_PhantomRemoved;

				case EGeneralEvents.eArchiveGM:
					return ActionSysLocalization.s_ArchiveGMData;

				case EGeneralEvents.ePPTNewMessage:
					return "PPT New Message";

				default:
					return "Unknown";

			}
		}


		/// <summary>
		/// Only six of the nine members have text. eMadeCurrent, eMadePending and eScanned fall to
		/// "&lt;Unknown&gt;".
		/// </summary>
		public static string EventMessage(EDocumentEvents inEvent)
		{
			switch (inEvent)
			{
				case EDocumentEvents.eNone:
					return ActionSysLocalization.s_None;

				case EDocumentEvents.eAdded:
					return ActionSysLocalization.s_DocAdded;

				case EDocumentEvents.eRemoved:
					return ActionSysLocalization.s_DocRem;

				case EDocumentEvents.eUpdated:
					return ActionSysLocalization.s_DocUpd;

				case EDocumentEvents.eExpired:
					return ActionSysLocalization.s_DocExpired;

				case EDocumentEvents.eWillExpire:
					return ActionSysLocalization.s_DocWillExpire;

				default:
					return "<Unknown>";
			}
		}


		// ----------------------------------------

		#region eMail Message
		[Flags]
		public enum EAccountOptions
		{
			/// <summary>
			/// Setting no bits means messages are not forwarded.
			/// </summary>
			None = 0,

			ForwardMessages = 1,

			/// <summary>
			/// This value is 3 and includes the ForwardMessages bit, so masking with
			/// ForwardMessages is true for both options. Telling them apart needs a full comparison
			/// against OnlyForwardMessages.
			/// </summary>
			OnlyForwardMessages = 2 | ForwardMessages,
		}

		/// <summary>
		/// This is a bit field constant that define the status.
		/// </summary>
		[Flags]
		public enum EStatus_APIMessage
		{
			/// Messages newly added
			New = 0,
			/// does not have a state
			None = 0,
			/// Recipient has read it
			Read = 1,
			/// Sender has sent the message
			Sent = 2,
			/// <summary>
			/// Read, Sent and RepliedTo use bits 0–2, and Deleted (1024), Recalled (2048) and Draft
			/// (4096) use bits 10–12. New and None are both 0, so neither can be tested by masking.
			/// </summary>
			RepliedTo = 4,
			/// The message has in some way been deleted.
			Deleted = 1 << 10,
			/// The message has been recalled.
			Recalled = 1 << 11,
			/// Draft for an email
			Draft = 1 << 12,
		};

		/// <summary>
		/// DoNotSendEmail is bit 0, and None means no recipient option is set.
		/// </summary>
		[Flags]
		public enum ERecipOptions
		{
			None = 0,
			/// Email will not be sent to the recipient, even if their messaging preferences are set to do so.
			DoNotSendEmail = 1 << 0,
		};

		/// <summary>
		/// Defines the type of message folder.
		/// </summary>
		public enum EFolderType
		{
			/// This is the in box folder.
			Inbox = 0,

			/// This is the sent items folder
			Sent = 1,

			/// This is the drafts folder
			Drafts = 2,

			/// This is the archive folder
			Archive = 3,

			/// Custom defined folder
			Custom = 4,

			/// <summary>
			/// SubFolder has the next value after Custom.
			/// </summary>
			SubFolder = 5,

			/// <summary>
			/// Limbo is set apart at 99, leaving 6 to 98 unused.
			/// </summary>
			Limbo = 99,
		}
		#endregion
	};
}
