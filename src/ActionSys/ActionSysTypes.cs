using System;

namespace HQ.ActionSys
{
	/// <summary>
	/// Values of the report period option (option 0) of the turnover report, in the order
	/// TriggerConditions.GetDefTriggerOptions lists them.
	/// </summary>
	public enum ETurnoverPeriod
	{
		eDays,
		eWeeks,
		eMonths,
		eYears,
		eCurrentYear,
		ePreviousYear,
	}

	/// <summary>
	/// Option IDs of a user defined SQL report: the description, then for section n (1..3) its
	/// name, CSV flag, SQL and substitutions at n*10 + 0..3.
	/// </summary>
	public class USQLOptions
	{
		public enum USQLOptionIDs
		{
			eDescription = 0,
			eSection1 = 10,
			eSection1CSV,
			eSection1SQL,
			eSection1Subs,
			eSection2 = 20,
			eSection2CSV,
			eSection2SQL,
			eSection2Subs,
			eSection3 = 30,
			eSection3CSV,
			eSection3SQL,
			eSection3Subs,
		}
	}

	/// <summary>
	/// The same option IDs as ActionProcessor reads them: the common ones, and a section's
	/// index that is added to the section's base (10, 20, 30).
	/// </summary>
	public class UserDefinedSQLOptions
	{
		public enum ECommonOptions
		{
			eReportName = (int)USQLOptions.USQLOptionIDs.eDescription,
		}

		public enum UserDefinedSQLIndex
		{
			eSectionName = 0,
			eCreateAttachment = 1,
			eSQL = 2,
			eSubstitutions = 3,
		}
	}

	public static class TableNames
	{
		public const string SCH_POLYGRAPH = "sch_polygraph";
		public const string SCH_POLYGRAPH_NOTIFICATIONS = "sch_polygraph_notifications";
		public const string CONTACTS = "contacts";
	}

	/// <summary>
	/// Document type and owner of the attachments EmailManager keeps with its message cache.
	/// </summary>
	public class DocType
	{
		public enum EOwners
		{
			eGeneric = 0,
			eMsgCache = (int)PrimaryKey.EOwner.eMailMessage,
		}
	}

	/// <summary>
	/// Parameter codes of a test event (Event.AddParm/GetParm).
	/// </summary>
	public enum ETestEventParms
	{
		eReportUserKeyStart = 1,
	}

	/// <summary>
	/// addresses.Options bit of a site address that is the shipping address (the bits below it are
	/// AddressSup.EOptions).
	/// </summary>
	public class SchedulingLocation
	{
		[Flags]
		public enum EOptions
		{
			Shipping = 0x0008,
		}
	}

	/// <summary>
	/// Options of a PPT recipient (ppt recipients' Options column).
	/// </summary>
	[Flags]
	public enum EPPTRecipOptions
	{
		None = 0,
		OnlyForwardMessages = 1,
	}
}
