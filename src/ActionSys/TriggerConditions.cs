/*
 * Builds the choice lists that an action trigger's condition pickers offer, builds the typed
 * option sets that internal reports and general events take, and decides at run time whether a
 * fired event meets a trigger's stored conditions. GetConditions passes control by owner to a
 * per-owner builder. Most builders query a lookup table and wrap each row in a TCMap holding an
 * owner, a key and a display name. The overload taking inCond1 builds a second-level list narrowed
 * by the first choice. GetTriggerOptions builds default CTriggerOptions and can overlay saved
 * values from actions_trigopts, matched by option ID. The MeetsConditions overloads, chosen by the
 * event enum's type, read the record behind the event's foreign key and compare it with condition
 * 1 and, when set, condition 2.
 */
using System;
using System.Collections.Generic;
using System.Data;

using HQ.CriteriaSys;
using static HQ.DevSupport.Bugs;
using HQ.EntryControl;
using HQ.Scheduling;
using HQ.School;
using HQ.Users;
using static HQ.ActionSys.ActionSys;

namespace HQ.ActionSys
{
  //---------------------------------------------------------------------
  // class TriggerConditions - builds and checks trigger conditions
  //---------------------------------------------------------------------
  public class TriggerConditions
  {
    /// <summary>
    /// One entry in a condition choice list. Key is the value that becomes a condition, Name is the
    /// display text, and Owner is the kind of key that the MeetsConditions overloads test
    /// inCond1Owner or inCond2Owner against. Fixed lists, such as employee or payroll types, use
    /// owner eUnknown with a small integer key instead of a table row.
    /// </summary>
    public class TCMap
		{
			public PrimaryKey.EOwner	Owner	{ get; set; }
			public PrimaryKey					Key		{ get; set; }
			public string							Name	{ get; set; }
			public TCMap(PrimaryKey.EOwner inOwner, PrimaryKey inKey, string inName)
			{
				Owner = inOwner;
				Key		= inKey;
				Name	= inName;
			}
		}
    /// <summary>
    /// One typed setting of a trigger, identified by ID within its list. LoadTriggerOptionValues
    /// matches the OptionID column against ID, and GetTriggerOptionValue searches by it, so IDs
    /// must be unique within one list. Key, inherited from PKItem, is set to the saved row's key
    /// when a stored value is found.
    /// </summary>
    public class CTriggerOptions : PKItem
		{
			public int									ID				{ get; private set; }
			public string								Name			{ get; private set; }
			public TestValue.EValueTypes ValueType	{ get; private set; }
			/// <summary>
			/// Once loaded, this holds a boxed bool, DateTime, int, decimal or string, depending on
			/// ValueType. It stays null until a default or a saved row sets it. Enum options built
			/// by GetDefTriggerOptions usually start at boxed int 0.
			/// </summary>
			public object								Value			{ get; set; }
			// Only used for ValueType = eEnum
			public List<CEnum>					Enums			{ get; private set; }
			//-----------------------------------------------------------------
			// class CEnum
			//-----------------------------------------------------------------
			public class CEnum
			{
				/// <summary>
				/// The number stored in the option's Value when this choice is selected. For lists
				/// read from a table, it is the row's PK_Index narrowed from long to int.
				/// </summary>
				public int		ID		{ get; private set; }
				public string Name	{ get; private set; }
				public CEnum(int inID, string inName)
				{
					ID		= inID;
					Name	= inName;
				}
			}
			//-----------------------------------------------------------------
			// CTriggerOptions.CTriggerOptions()
			//-----------------------------------------------------------------
			public CTriggerOptions(int inID, string inName, TestValue.EValueTypes inValueType)
			{
				// Enums is left null here and is created by Add on first use, so an option that
				// never gets a choice, such as a numeric or string one, reports null instead of an
				// empty list.
				ID					= inID;
				Name				= inName;
				ValueType		= inValueType;
			}
			//-----------------------------------------------------------------
			// CTriggerOptions.Add()
			//-----------------------------------------------------------------
			public void Add(CEnum inEnum)
			{
				// The list is made on first use. Choices keep the order in which they are added,
				// which is the order the builders below list them in.
				if (Enums == null) Enums = new List<CEnum>();
				Enums.Add(inEnum);
			}
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetConditions()
		//-------------------------------------------------------------------
		public static List<TCMap>	GetConditions(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			// Each listed owner maps to one builder that receives the same arguments. An owner
			// with no case, such as eEventReport, falls out of the switch and yields null, so
			// callers get no list rather than an empty one.
			switch (inOwner)
			{
				case PrimaryKey.EOwner.eEmployee:			return GetEmployeeConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eClass:				return GetClassConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eStudent:			return GetStudentConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eGroupMember:	return GetGroupMemberConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eBugReport:		return GetBugReportConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eBugProject:		return GetBugProjectConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eBugModule:		return GetBugModuleConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eDocument:			return GetDocumentConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eDocumentType:	return GetDocumentTypeConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eTestSeries:		return GetTestSeriesConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
				case PrimaryKey.EOwner.eUnknown:			return GetGeneralConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner);
			}
			return null;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetConditions()
		//-------------------------------------------------------------------
		public static List<TCMap>	GetConditions(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner, TCMap inCond1)
		{
			// A second-level list is narrowed by the first choice, so without one there is nothing
			// to narrow and null is returned before any dispatch.
			if (inCond1 == null)return null;
			// Only employee, class and student owners are dispatched here. Every other owner,
			// including those handled by the first overload, gets null.
			switch (inOwner)
			{
				case PrimaryKey.EOwner.eEmployee:			return GetEmployeeConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner, inCond1);
				case PrimaryKey.EOwner.eClass:				return GetClassConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner, inCond1);
				case PrimaryKey.EOwner.eStudent:			return GetStudentConditions(inConnMgr, inEvent, inCategory, inCurValue, inCurValueOwner, inCond1);
			}
			return null;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetTriggerOptions()
		//-------------------------------------------------------------------
		public static List<CTriggerOptions>	GetTriggerOptions(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, uint inEvent, ECategories inCategory, PrimaryKey inTriggerKey, bool inLoadValues)
		{
			// Stays null for any owner other than eUnknown and eEventReport. In that case the load
			// step below is skipped and null is returned.
			List<CTriggerOptions> options = null;
			switch (inOwner)
			{
				// The same uint event is reinterpreted as a different enum depending on the owner,
				// so the caller must pass a value of EGeneralEvents for eUnknown and of
				// EInternalReports for eEventReport.
				case PrimaryKey.EOwner.eUnknown:		options = GetDefTriggerOptions(inConnMgr, (EGeneralEvents)inEvent, inCategory);		break;
				case PrimaryKey.EOwner.eEventReport:	options = GetDefTriggerOptions(inConnMgr, (EInternalReports)inEvent, inCategory);	break;
			}
			// Loading is skipped when the caller only wants defaults, when no option set exists
			// for this event, or when the set is empty, so no query runs in those cases and the
			// defaults are returned as built.
			if (inLoadValues && options != null && options.Count > 0)
			{ // {Bug #4036} Load previous options for this trigger
				LoadTriggerOptionValues(inConnMgr, inTriggerKey, options);
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetTriggerOptionValue()
		//-------------------------------------------------------------------
		public static object	GetTriggerOptionValue(List<CTriggerOptions> inOptions, int inTargetID)
		{
			// Searches linearly and returns the first option whose ID matches. A null list, an
			// unknown ID and an option whose Value was never set all give null, so a caller cannot
			// tell these apart. Example: for the eBadgeCheckPickups set, ID 1 returns the
			// delay-from-last-notice value as a boxed decimal once loaded, and null before that,
			// since that option has no default.
			if (inOptions == null)return null;
			foreach (CTriggerOptions option in inOptions)
			{
				if (option.ID == inTargetID)return option.Value;
			}
			return null;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.LoadTriggerOptionValues()
		//-------------------------------------------------------------------
		protected static void	LoadTriggerOptionValues(ConnMgr inConnMgr, PrimaryKey inTriggerKey, List<CTriggerOptions> inOptions)
		{
			// All saved rows of this trigger are read in one query, and the query is closed before
			// the rows are walked. Each row updates the first option with the same ID. Rows whose
			// OptionID matches no option are ignored, and options with no row keep their defaults.
			string sqlStmt = "SELECT * FROM actions_trigopts WHERE FK_Triggers=@FK_Triggers";
			Query sqlQuery = new Query(inConnMgr, sqlStmt, "actions_trigopts", false);
			sqlQuery.AddInputParameter("@FK_Triggers", inTriggerKey);
			DataTable dt = sqlQuery.Run();
			sqlQuery.Close();
			foreach (DataRow row in dt.Rows)
			{
				// OptionID is unboxed as int, so the column must hold a 32-bit integer, or the
				// cast throws InvalidCastException.
				int optionID = (int)row["OptionID"];
				foreach (CTriggerOptions option in inOptions)
				{
					if (option.ID == optionID)
					{
						// The option remembers which actions_trigopts row its value came from.
						option.Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
						// The column read depends on the option's ValueType. In every case a NULL
						// column leaves the current Value, such as a default of 0, unchanged
						// instead of clearing it.
						switch (option.ValueType)
						{
							// Bool options share the Value_Enum column with enum options. Any
							// nonzero int reads as true: 2 gives true and 0 gives false.
							case TestValue.EValueTypes.eBool:
								if (!row.IsNull("Value_Enum"))option.Value = ((int)row["Value_Enum"]) != 0;
								break;
							// Date and DateTime options both read Value_Date, so both come back as
							// a boxed DateTime.
							case TestValue.EValueTypes.eDate:
								if (!row.IsNull("Value_Date"))option.Value = (DateTime)row["Value_Date"];
								break;
							case TestValue.EValueTypes.eDateTime:
								if (!row.IsNull("Value_Date"))option.Value = (DateTime)row["Value_Date"];
								break;
							case TestValue.EValueTypes.eEnum:
								if (!row.IsNull("Value_Enum"))option.Value = (int)row["Value_Enum"];
								break;
							case TestValue.EValueTypes.eNumeric:
								// The column is unboxed as float and then converted to decimal, so
								// it must hold a single-precision value. The boxed decimal is what
								// GetTriggerOptionValue returns for numeric options.
								if (!row.IsNull("Value_Numeric"))option.Value = (decimal)(float)row["Value_Numeric"];
								break;
							case TestValue.EValueTypes.eString:
								if (!row.IsNull("Value_String"))option.Value = row["Value_String"] as string;
								break;
						}
						// Stops at the first option with this ID. If a list held the same ID
						// twice, only its first occurrence would ever receive a saved value.
						break;
					}
				}
			}
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetReportTypeConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetReportTypeConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			return null;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetDocumentConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetDocumentConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
      // Without a current document there is nothing to describe, so null is returned before any
      // query.
      if (inCurValue == null) return null;
			EDocumentEvents		evt			= (EDocumentEvents)inEvent;
			List<TCMap>				options	= null;
			string						sqlStmt	= null;
			Query			            sqlQuery=null;
			// Only the added, made-current, made-pending and scanned events build a list. Any
			// other event, such as eRemoved, returns null.
			switch (evt)
			{
			case EDocumentEvents.eAdded:
			case EDocumentEvents.eMadeCurrent:
			case EDocumentEvents.eMadePending:
			case EDocumentEvents.eScanned:
				// PrimaryKey.WhereClause, with parameters filled by AddWhereParms from inCurValue,
				// restricts the query to the current document. The list therefore holds only rows
				// matching that one key, not a choice among all documents.
				sqlStmt = "SELECT PK_Index, Filename, Descr FROM documents WHERE " + PrimaryKey.WhereClause;
				sqlQuery = new Query(inConnMgr, sqlStmt, "documents", false);
				inCurValue.AddWhereParms(sqlQuery);
				DataTable dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					string	docTypeName	= string.Format("{0} - {1}", row["Filename"], row["Descr"]);
					// Every entry keeps inCurValue as its key and takes its text from Filename and
					// Descr. For example, Filename "a.pdf" and Descr "Offer" give "a.pdf - Offer".
					TCMap	option		= new TCMap(PrimaryKey.EOwner.eDocument, inCurValue, docTypeName);
					options.Add(option);
				}
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetDocumentTypeConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetDocumentTypeConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			EDocumentEvents		evt			= (EDocumentEvents)inEvent;
			List<TCMap>				options	= null;
			string						sqlStmt	= null;
			DataTable					dt		= null;
			// Unlike the document list, the removed event is included here, so a trigger on
			// removal can still be narrowed by type.
			switch (evt)
			{
			case EDocumentEvents.eMadeCurrent:
			case EDocumentEvents.eMadePending:
			case EDocumentEvents.eAdded:
			case EDocumentEvents.eScanned:
			case EDocumentEvents.eRemoved:
				// Get all document types that are not deprecated or are the current value
				PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
				// Maps the trigger category to the owner value stored in doctypes.Category.
				// Applicant, employee and worker categories all share the employee owner. A
				// category with no case stays eUnknown, the same value eGeneral gets.
				switch (inCategory)
				{
					case ECategories.eGeneral:		owner = PrimaryKey.EOwner.eUnknown;	break;
					case ECategories.eApplicant:	owner = PrimaryKey.EOwner.eEmployee;	break;
					case ECategories.eEmployee:		owner = PrimaryKey.EOwner.eEmployee;	break;
					case ECategories.eWorker:			owner = PrimaryKey.EOwner.eEmployee;	break;
          case ECategories.eClient:			    owner = PrimaryKey.EOwner.eClient;    break;
          case ECategories.eContract:			  owner = PrimaryKey.EOwner.eContract;	break;
          case ECategories.eSite:				    owner = PrimaryKey.EOwner.eSite;	break;
					case ECategories.ePost:			    owner = PrimaryKey.EOwner.ePost;		break;
				}
				// Lists types that are not deprecated, plus the current value, so a choice already
				// saved still appears after its type is deprecated. The parentheses keep the
				// category filter applying to both halves. Without them, AND would bind first, and
				// every non-deprecated type of any category would be listed.
				sqlStmt = "SELECT PK_Index, Descr FROM doctypes WHERE (Deprecated=@Deprecated OR PK_Index=@CurValue) AND Category=@Category ORDER BY Descr";
				Query sqlQuery = new Query(inConnMgr, sqlStmt, "doctypes", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				sqlQuery.AddInputParameter("@CurValue", inCurValue);
				// The owner enum is passed as its int value, the form in which the Category column
				// is compared.
				sqlQuery.AddInputParameter("@Category", (int)owner);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					// Entries carry owner eDocumentType, the owner the type branch of the document
					// MeetsConditions tests for.
					TCMap option = new TCMap(PrimaryKey.EOwner.eDocumentType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Descr"] as string);
					options.Add(option);
				}
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, EDocumentEvents inEvent, PrimaryKey inDocKey, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			// This check comes before the event is examined, so with no condition even an event
			// outside the switch below matches.
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case EDocumentEvents.eMadeCurrent:
			case EDocumentEvents.eMadePending:
			case EDocumentEvents.eAdded:
			case EDocumentEvents.eScanned:
			case EDocumentEvents.eRemoved:
				// Only condition 1 and the document key are used for document events. What is
				// compared depends on whether condition 1 names one document or a document type.
				if (inCond1Owner == PrimaryKey.EOwner.eDocument)
				{ // Condition 1 is document
					// Matches only when condition 1 is the very document the event is about,
					// compared with PrimaryKey's == operator.
					if (inDocKey == inCond1Key)return true;
				}
				else if (inCond1Owner == PrimaryKey.EOwner.eDocumentType)
				{ // Condition 1 is document type
					// Check document type
					PrimaryKey typeKey = Query.QuickQuery(inConnMgr, inDocKey, "documents", "FK_DocTypes", (PrimaryKey)null);
					// The document's FK_DocTypes is read at check time. The match therefore
					// follows the type the document has now, not the type it had when the trigger
					// was set.
					if (inCond1Key == typeKey)return true;
				}
				break;
			}
			return false;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetGroupMemberConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetGroupMemberConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			List<TCMap>				options	= null;
			string						sqlStmt	= null;
			DataTable			dt		= null;
			// Only the bulk-entry event builds a list. The uint event is compared with the enum
			// member cast to uint, so no conversion of inEvent is needed.
			switch (inEvent)
			{
			case (uint)Groups.EGroupEvents.eBulkEntered:
				// Every group is read, with no SQL filter. View permission is applied below, row
				// by row.
				sqlStmt = "SELECT PK_Index, Name FROM empgroups ORDER BY Name";
				Query sqlQuery = new Query(inConnMgr, sqlStmt, "empgroupmems", false);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				// The keys of all rows are gathered first, so that permissions for every group
				// come from a single CachePerms call. GetPerms then looks each group up in that
				// cached list.
				List<PrimaryKey> keys			= PrimaryKey.BuildKeyList(dt);
				List<Groups.PermCache>	permList	= Groups.CachePerms(inConnMgr, keys);
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					PrimaryKey	groupKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
					Groups.EPermFlags permFlags = Groups.GetPerms(permList, groupKey);
					// Groups without the eView flag are left out, so the list can end up shorter
					// than the row count used for its starting capacity.
					if ((permFlags & Groups.EPermFlags.eView) != 0)
					{
						// Entries carry owner eGroup, which the group checks in MeetsConditions
						// require of condition 1.
						TCMap	option	= new TCMap(PrimaryKey.EOwner.eGroup, groupKey, row["Name"] as string);
						options.Add(option);
					}
				}
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetClassConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetClassConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			School.School.EAcademyEvents	evt			= (School.School.EAcademyEvents)inEvent;
			List<TCMap>						options	= null;
			string							sqlStmt	= null;
			DataTable						dt		= null;
			// The listed academy events offer class types as condition 1. Any other academy event
			// returns null.
			switch (evt)
			{
			case School.School.EAcademyEvents.eAllTestsComplete:
			case School.School.EAcademyEvents.eClassCancelled:
			case School.School.EAcademyEvents.eClassCompleted:
			case School.School.EAcademyEvents.eClassEnrollerAssigned:
			case School.School.EAcademyEvents.eClassInstructorAssigned:
			case School.School.EAcademyEvents.eClassMidTestsComplete:
			case School.School.EAcademyEvents.eClassPostTestsComplete:
			case School.School.EAcademyEvents.eRosterPrinted:
				// Class types that are not deprecated, plus the current value, so a saved choice
				// stays listed after deprecation.
				sqlStmt = "SELECT PK_Index, Name FROM aca_classtypes WHERE Deprecated=@Deprecated OR PK_Index=@CurValue ORDER BY Name";
				Query sqlQuery = new Query(inConnMgr, sqlStmt, "aca_classtypes", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				sqlQuery.AddInputParameter("@CurValue", inCurValue);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eClassType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Name"] as string);
					options.Add(option);
				}
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetClassConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetClassConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner, TCMap inCond1)
		{
			School.School.EAcademyEvents	evt			= (School.School.EAcademyEvents)inEvent;
			List<TCMap>						options	= null;
			switch (evt)
			{
			case School.School.EAcademyEvents.eAllTestsComplete:
			case School.School.EAcademyEvents.eClassCancelled:
			case School.School.EAcademyEvents.eClassCompleted:
			case School.School.EAcademyEvents.eClassEnrollerAssigned:
			case School.School.EAcademyEvents.eClassInstructorAssigned:
			case School.School.EAcademyEvents.eClassMidTestsComplete:
			case School.School.EAcademyEvents.eClassPostTestsComplete:
			case School.School.EAcademyEvents.eClassPretestsComplete:
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetStudentConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetStudentConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			School.School.EStudentEvents	evt			= (School.School.EStudentEvents)inEvent;
			List<TCMap>						options	= null;
			string							sqlStmt	= null;
			DataTable						dt		= null;
			// Student events choose among the same class types as academy events, with the same
			// deprecated-or-current filter.
			switch (evt)
			{
			case School.School.EStudentEvents.eRegistered:
			case School.School.EStudentEvents.eRemoved:
			case School.School.EStudentEvents.eAttended:
			case School.School.EStudentEvents.eNoShow:
			case School.School.EStudentEvents.eGraded:
			case School.School.EStudentEvents.eCertified:
				sqlStmt = "SELECT PK_Index, Name FROM aca_classtypes WHERE Deprecated=@Deprecated OR PK_Index=@CurValue ORDER BY Name";
				Query sqlQuery = new Query(inConnMgr, sqlStmt, "aca_classtypes", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				sqlQuery.AddInputParameter("@CurValue", inCurValue);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eClassType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Name"] as string);
					options.Add(option);
				}
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetStudentConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetStudentConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner, TCMap inCond1)
		{
			School.School.EStudentEvents	evt			= (School.School.EStudentEvents)inEvent;
			List<TCMap>						options	= null;
			switch (evt)
			{
			case School.School.EStudentEvents.eRegistered:
				break;
			case School.School.EStudentEvents.eRemoved:
				break;
			case School.School.EStudentEvents.eAttended:
				break;
			case School.School.EStudentEvents.eNoShow:
				break;
			case School.School.EStudentEvents.eGraded:
				break;
			case School.School.EStudentEvents.eCertified:
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, School.School.EStudentEvents inEvent, PrimaryKey inStudent, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case School.School.EStudentEvents.eRegistered:
			case School.School.EStudentEvents.eRemoved:
			case School.School.EStudentEvents.eAttended:
			case School.School.EStudentEvents.eNoShow:
			case School.School.EStudentEvents.eGraded:
			case School.School.EStudentEvents.eCertified:
				// Only an event whose foreign key is a class is checked. With any other foreign
				// owner the switch falls through, and the result is false.
				if (inForeignOwner == PrimaryKey.EOwner.eClass)
				{
					// Check class type
					string sqlStmt = "SELECT FK_ClassTypes, FK_Offerings FROM aca_classes WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "aca_classes", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					// A class key with no matching row cannot match any condition.
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					// When condition 2 is set, it decides alone: condition 1 is not compared, and
					// condition 2 must be a class offering. Example: a condition 2 of offering 40
					// matches a class whose FK_Offerings is 40, whatever its class type.
					if (inCond2Key != null)
					{ // Condition 2 is a specific class offering instance
						if (inCond2Owner != PrimaryKey.EOwner.eClassOffering)return false;
						if (inCond2Key == (long)row["FK_Offerings"])return true;
					}
					else
					{ // Condition 1 is a specific class type
						// With no condition 2, condition 1 must be a class type. FK_ClassTypes is
						// unboxed as long, so the column must be non-null for the comparison to
						// run.
						if (inCond1Owner != PrimaryKey.EOwner.eClassType)return false;
						if (inCond1Key == (long)row["FK_ClassTypes"])return true;
					}
				}
				break;
			}
			return false;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, School.School.EAcademyEvents inEvent, PrimaryKey inClassKey, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case School.School.EAcademyEvents.eAllTestsComplete:
			case School.School.EAcademyEvents.eClassCancelled:
			case School.School.EAcademyEvents.eClassCompleted:
			case School.School.EAcademyEvents.eClassEnrollerAssigned:
			case School.School.EAcademyEvents.eClassInstructorAssigned:
			case School.School.EAcademyEvents.eClassMidTestsComplete:
			case School.School.EAcademyEvents.eClassPostTestsComplete:
			case School.School.EAcademyEvents.eRosterPrinted:
				// Same rules as the student overload. The class row behind inForeignKey is read,
				// and condition 2, when set, is compared with the offering instead of condition 1
				// being compared with the class type.
				if (inForeignOwner == PrimaryKey.EOwner.eClass)
				{
					// Check class type
					string sqlStmt = "SELECT FK_ClassTypes, FK_Offerings FROM aca_classes WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "aca_classes", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					if (inCond2Key != null)
					{ // Condition 2 is a specific class offering instance
						if (inCond2Owner != PrimaryKey.EOwner.eClassOffering)return false;
						if (inCond2Key == (long)row["FK_Offerings"])return true;
					}
					else
					{ // Condition 1 is a specific class type
						if (inCond1Owner != PrimaryKey.EOwner.eClassType)return false;
						if (inCond1Key == (long)row["FK_ClassTypes"])return true;
					}
				}
				break;
			}
			return false;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetBugReportConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetBugReportConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			EBugReportEvents	evt			= (EBugReportEvents)inEvent;
			List<TCMap>			options		= null;
			string				sqlStmt		= null;
			DataTable			dt			= null;
			switch (evt)
			{
			case EBugReportEvents.eAssignedProject:
			case EBugReportEvents.eAssignedModule:
			case EBugReportEvents.eAssignedDeveloperBy:
			case EBugReportEvents.eAssignedDeveloperTo:
			case EBugReportEvents.eReprioritized:
			case EBugReportEvents.eClosed:
				// Projects that are active, plus the current value, sorted by name.
				sqlStmt = "SELECT PK_Index, Name FROM bugprojects WHERE Active=@Active OR PK_Index=@CurValue ORDER BY Name";
				Query sqlQuery = new Query(inConnMgr, sqlStmt, "badge_clientauth", false);
				sqlQuery.AddInputParameter("@Active", true);
				sqlQuery.AddInputParameter("@CurValue", inCurValue);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					// Entries carry owner eBugProject, which the bug-report MeetsConditions
					// requires of condition 1.
					TCMap option = new TCMap(PrimaryKey.EOwner.eBugProject, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Name"] as string);
					options.Add(option);
				}
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetBugProjectConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetBugProjectConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			EBugProjectEvents	evt			= (EBugProjectEvents)inEvent;
			List<TCMap>			options		= null;
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetBugModuleConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetBugModuleConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			EBugModuleEvents	evt			= (EBugModuleEvents)inEvent;
			List<TCMap>			options		= null;
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, EBugReportEvents inEvent, PrimaryKey inStudent, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case EBugReportEvents.eAssignedProject:
			case EBugReportEvents.eAssignedModule:
			case EBugReportEvents.eAssignedDeveloperBy:
			case EBugReportEvents.eAssignedDeveloperTo:
			case EBugReportEvents.eReprioritized:
			case EBugReportEvents.eClosed:
				// The foreign key must be the bug report itself. Its project and module are read
				// together in one query.
				if (inForeignOwner == PrimaryKey.EOwner.eBugReport)
				{
					// Check project and module
					string sqlStmt = "SELECT FK_Projects, FK_Modules FROM bugreports WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "bugreports", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					// A set condition 2 must be a module and is compared with FK_Modules.
					// Otherwise condition 1 must be a project and is compared with FK_Projects.
					// Example: condition 1 project 7 with no condition 2 matches any report whose
					// FK_Projects is 7, whatever its module.
					if (inCond2Key != null)
					{ // Condition 2 is a specific bug module
						if (inCond2Owner != PrimaryKey.EOwner.eBugModule)return false;
						if (inCond2Key == (long)row["FK_Modules"])return true;
					}
					else
					{ // Condition 1 is a specific bug project
						if (inCond1Owner != PrimaryKey.EOwner.eBugProject)return false;
						if (inCond1Key == (long)row["FK_Projects"])return true;
					}
				}
				break;
			}
			return false;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, EBugProjectEvents inEvent, PrimaryKey inStudent, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			// When a condition is set, only the created event matches, and the condition keys are
			// never compared with anything.
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case EBugProjectEvents.eCreated:
				return true;
			}
			return false;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, EBugModuleEvents inEvent, PrimaryKey inStudent, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			// Same rule as for projects: with a condition set, only module creation matches,
			// without comparing keys.
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case EBugModuleEvents.eCreated:
				return true;
			}
			return false;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, ESchedulingEvents inEvent, PrimaryKey inStudent, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			// With a condition set, the listed appointment events match without comparing any key.
			// Any other scheduling event gives false.
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case ESchedulingEvents.eAppointmentBooked:
			case ESchedulingEvents.eAppointmentCancelled:
			case ESchedulingEvents.eAppointmentReminder:
			case ESchedulingEvents.eAppointmentReschedule:
			case ESchedulingEvents.eAppointmentRequested:
				return true;
			}
			return false;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, User.EUserEvents inEvent, PrimaryKey inStudent, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			// With a condition set, the listed account events match without comparing keys, and
			// other user events give false.
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case User.EUserEvents.eLockedOut:
			case User.EUserEvents.ePasswordExpired:
			case User.EUserEvents.ePasswordNeedsReset:
			case User.EUserEvents.eSuspended:
				return true;
			}
			return false;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, Client.EEvents inEvent, PrimaryKey inClient, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
      // Client events match whatever conditions are stored.
      return true;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, EntryControlPoint.EDoorEvents inEvent, PrimaryKey inClient, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
      // Door events likewise match whatever conditions are stored.
      return true;
		}
    //-------------------------------------------------------------------
    // TriggerConditions.GetDefTriggerOptions()
    //-------------------------------------------------------------------
    public static List<CTriggerOptions>	GetDefTriggerOptions(ConnMgr inConnMgr, EInternalReports inEvent, ECategories inCategory)
		{
			// Builds the option set of one internal report. A report with no case returns null,
			// and GetTriggerOptions then loads nothing. Option IDs are the keys under which values
			// are saved in actions_trigopts, so renumbering an option would attach an old saved
			// value to whichever option now has that ID.
			List<CTriggerOptions> options = null;
			switch (inEvent)
			{
			case EInternalReports.eCurrentScheduleAnalysis:
				options = new List<CTriggerOptions>();
				// Period choice: its enum IDs 0, 1 and 2 are what is stored as Value for this
				// option.
				CTriggerOptions option = new CTriggerOptions(0, ActionSysLocalization.s_ReportPeriod, TestValue.EValueTypes.eEnum);
				options.Add(option);
				option.Add(new CTriggerOptions.CEnum(0, ActionSysLocalization.s_CurrentWeek));
				// The default selection is choice 0, set as a boxed int to match what
				// LoadTriggerOptionValues stores for enum options. Setting it between the Add
				// calls does not affect the choice list.
				option.Value = 0;
				option.Add(new CTriggerOptions.CEnum(1, ActionSysLocalization.s_FutureWeek));
				option.Add(new CTriggerOptions.CEnum(2, ActionSysLocalization.s_PastWeek));
				// The numeric week index has no default, so its Value stays null until a saved row
				// supplies one.
				option = new CTriggerOptions(1, ActionSysLocalization.s_WeekIndex, TestValue.EValueTypes.eNumeric);
				options.Add(option);
				break;
			// A single numeric setting with ID 0 and no default.
			case EInternalReports.eApplicantExpiration:
				options = new List<CTriggerOptions>();
				option = new CTriggerOptions(0, ActionSysLocalization.s_ExpPeriod, TestValue.EValueTypes.eNumeric);
				options.Add(option);
				break;
			// Two numeric delays with IDs 0 and 1, neither with a default.
			case EInternalReports.eBadgeCheckPickups:
				options = new List<CTriggerOptions>();
				option = new CTriggerOptions(0, ActionSysLocalization.s_DelayFromIssue, TestValue.EValueTypes.eNumeric);
				options.Add(option);
				option = new CTriggerOptions(1, ActionSysLocalization.s_DelayFromLastNotice, TestValue.EValueTypes.eNumeric);
				options.Add(option);
				break;
			case EInternalReports.ePolyContractSummary:
				// Trigger options:
				options = new List<CTriggerOptions>();
				// Period		(Enum ReportPeriod)
				option = new CTriggerOptions(0, ActionSysLocalization.s_ReportPeriod, TestValue.EValueTypes.eEnum);
				options.Add(option);
				// Period choices 0 to 5 run from days through previous year, with days as the
				// default.
				option.Add(new CTriggerOptions.CEnum(0, ActionSysLocalization.s_Days));
				option.Value = 0;
				option.Add(new CTriggerOptions.CEnum(1, ActionSysLocalization.s_Weeks));
				option.Add(new CTriggerOptions.CEnum(2, ActionSysLocalization.s_Months));
				option.Add(new CTriggerOptions.CEnum(3, ActionSysLocalization.s_Years));
				option.Add(new CTriggerOptions.CEnum(4, ActionSysLocalization.s_YearToDate));
				option.Add(new CTriggerOptions.CEnum(5, ActionSysLocalization.s_PreviousYear));
				// Previous Days/Weeks/Months/Years
				option = new CTriggerOptions(1, ActionSysLocalization.s_PeriodQty, TestValue.EValueTypes.eNumeric);
				options.Add(option);
				// Contract
				string	sqlStmt	= "SELECT contracts.PK_Index, contracts.Name, clients.Name AS ClientName FROM contracts LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE contracts.Status<@Status AND contracts.ContractType=@ContractType AND clients.Status<@ClientStatus ORDER BY ClientName, Name";
				Query sqlQuery = new Query(inConnMgr, sqlStmt, "doctypes", false);
        sqlQuery.AddInputParameter("@ClientStatus", (int)Client.EStatus.eInactive);
				sqlQuery.AddInputParameter("@Status", (int)Contract.EStatus.eCompleted);
				sqlQuery.AddInputParameter("@ContractType", (int)Contract.EContractType.ePolygraph);
				DataTable dt = sqlQuery.Run();
				sqlQuery.Close();
				option = new CTriggerOptions(2, ActionSysLocalization.s_Contract, TestValue.EValueTypes.eEnum);
				options.Add(option);
				foreach (DataRow row in dt.Rows)
				{
					// PK_Index is unboxed as long and narrowed to int for the choice ID. The label
					// joins the client and contract names: client "North" with contract "Main"
					// gives "North - Main".
					option.Add(new CTriggerOptions.CEnum((int)(long)row["PK_Index"], $"{row["ClientName"]} - {row["Name"]}"));
				}
				// License
				sqlStmt		= "SELECT PK_Index, Descr FROM licensetypes WHERE Deprecated=@Deprecated ORDER BY Descr";
				sqlQuery	= new Query(inConnMgr, sqlStmt, "licensetypes", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				// License and certification are two options over the same non-deprecated
				// licensetypes rows. Both get identical choices with identical IDs, and only their
				// option IDs, 3 and 4, keep their saved values apart.
				option = new CTriggerOptions(3, ActionSysLocalization.s_License, TestValue.EValueTypes.eEnum);
				options.Add(option);
				CTriggerOptions option2 = new CTriggerOptions(4, ActionSysLocalization.s_Certification, TestValue.EValueTypes.eEnum);
				options.Add(option2);
				foreach (DataRow row in dt.Rows)
				{ // Add license & certification options
					option.Add(new CTriggerOptions.CEnum((int)(long)row["PK_Index"], $"{row["Descr"]}"));
					option2.Add(new CTriggerOptions.CEnum((int)(long)row["PK_Index"], $"{row["Descr"]}"));
				}
				// MonthStartOnly
				option = new CTriggerOptions(5, ActionSysLocalization.s_MonthStart, TestValue.EValueTypes.eBool);
				options.Add(option);
				break;
			case EInternalReports.eTestExport:
				// Trigger options:
				options = new List<CTriggerOptions>();
				// Period		(Enum ReportPeriod)
				option = new CTriggerOptions(0, ActionSysLocalization.s_ReportPeriod, TestValue.EValueTypes.eEnum);
				options.Add(option);
				option.Add(new CTriggerOptions.CEnum(0, ActionSysLocalization.s_Days));
				option.Value = 0;
				option.Add(new CTriggerOptions.CEnum(1, ActionSysLocalization.s_Weeks));
				option.Add(new CTriggerOptions.CEnum(2, ActionSysLocalization.s_Months));
				option.Add(new CTriggerOptions.CEnum(3, ActionSysLocalization.s_Years));
				option.Add(new CTriggerOptions.CEnum(4, ActionSysLocalization.s_YearToDate));
				option.Add(new CTriggerOptions.CEnum(5, ActionSysLocalization.s_PreviousYear));
				// Previous Days/Weeks/Months/Years
				option = new CTriggerOptions(1, ActionSysLocalization.s_PeriodQty, TestValue.EValueTypes.eNumeric);
				options.Add(option);
				// Testexport
				PrimaryKey.EOwner testBasis = PrimaryKey.EOwner.eUnknown;
				// The category decides which test basis the exports are listed for. Any other
				// category returns null for the whole set, discarding the period options already
				// built.
				switch (inCategory)
				{
				case ECategories.eRandom:		testBasis = PrimaryKey.EOwner.eRandomTestType;	break;
				case ECategories.ePolygraph:	testBasis = PrimaryKey.EOwner.ePolygraph;		break;
				case ECategories.eBadging:		testBasis = PrimaryKey.EOwner.eBadge;			break;
				default:						return null;	// Unknown test basis
				}
				// Only active exports of this basis that are tied to a client are offered, sorted
				// by name.
				sqlStmt		= "SELECT PK_Index, Name FROM testexports WHERE Active=@Active AND TestBasis=@TestBasis AND FK_Clients IS NOT NULL ORDER BY Name";
				sqlQuery	= new Query(inConnMgr, sqlStmt, "doctypes", false);
				sqlQuery.AddInputParameter("@Active", true);
				sqlQuery.AddInputParameter("@TestBasis", (int)testBasis);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				option = new CTriggerOptions(2, ActionSysLocalization.s_Export, TestValue.EValueTypes.eEnum);
				options.Add(option);
				foreach (DataRow row in dt.Rows)
				{ // Add export options
					option.Add(new CTriggerOptions.CEnum((int)(long)row["PK_Index"], row["Name"] as string));
				}
				break;
			case EInternalReports.eTurnoverReport:
				// Trigger options:
				options = new List<CTriggerOptions>();
				// Period		(Enum ReportPeriod)
				option = new CTriggerOptions(0, ActionSysLocalization.s_ReportPeriod, TestValue.EValueTypes.eEnum);
				options.Add(option);
				option.Add(new CTriggerOptions.CEnum(0, ActionSysLocalization.s_Days));
				option.Value = 0;
				option.Add(new CTriggerOptions.CEnum(1, ActionSysLocalization.s_Weeks));
				option.Add(new CTriggerOptions.CEnum(2, ActionSysLocalization.s_Months));
				option.Add(new CTriggerOptions.CEnum(3, ActionSysLocalization.s_Years));
				option.Add(new CTriggerOptions.CEnum(4, ActionSysLocalization.s_YearToDate));
				option.Add(new CTriggerOptions.CEnum(5, ActionSysLocalization.s_PreviousYear));
				// Previous Days/Weeks/Months/Years
				option = new CTriggerOptions(1, ActionSysLocalization.s_PeriodQty, TestValue.EValueTypes.eNumeric);
				options.Add(option);
				// ReportThreshold
				option = new CTriggerOptions(2, ActionSysLocalization.s_Threshold, TestValue.EValueTypes.eNumeric);
				options.Add(option);
				break;
			case EInternalReports.eUserDefinedSQL:
				// Trigger options:
				options = new List<CTriggerOptions>();

				// IDs come from USQLOptions.USQLOptionIDs instead of literals, so code reading
				// these values by ID uses the same enum members. Each of the three sections gets a
				// title, a CSV flag, an SQL text and a Subs string.
				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eDescription, ActionSysLocalization.s_Description, TestValue.EValueTypes.eString);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection1, ActionSysLocalization.s_Section1, TestValue.EValueTypes.eString);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection1CSV, ActionSysLocalization.s_Section1CSV, TestValue.EValueTypes.eBool);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection1SQL, ActionSysLocalization.s_Section1SQL, TestValue.EValueTypes.eString);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection1Subs, ActionSysLocalization.s_Section1Subs, TestValue.EValueTypes.eString);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection2, ActionSysLocalization.s_Section2, TestValue.EValueTypes.eString);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection2CSV, ActionSysLocalization.s_Section2CSV, TestValue.EValueTypes.eBool);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection2SQL, ActionSysLocalization.s_Section2SQL, TestValue.EValueTypes.eString);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection2Subs, ActionSysLocalization.s_Section2Subs, TestValue.EValueTypes.eString);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection3, ActionSysLocalization.s_Section3, TestValue.EValueTypes.eString);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection3CSV, ActionSysLocalization.s_Section3CSV, TestValue.EValueTypes.eBool);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection3SQL, ActionSysLocalization.s_Section3SQL, TestValue.EValueTypes.eString);
				options.Add(option);

				option = new CTriggerOptions((int)USQLOptions.USQLOptionIDs.eSection3Subs, ActionSysLocalization.s_Section3Subs, TestValue.EValueTypes.eString);
				options.Add(option);

				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetTestSeriesConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetTestSeriesConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			Tests.ETestEvents	evt			= (Tests.ETestEvents)inEvent;
			List<TCMap>			options		= null;
			string				sqlStmt		= null;
			DataTable			dt			= null;
			switch (evt)
			{
			// The listed polygraph events offer test types as condition 1. Other test events
			// return null.
			case Tests.ETestEvents.ePolygraphCheckedIn:
			case Tests.ETestEvents.ePolygraphCompleted:
			case Tests.ETestEvents.ePolygraphOpenedTest:
			case Tests.ETestEvents.ePolygraphScheduled:
			case Tests.ETestEvents.ePolygraphReScheduled:
			case Tests.ETestEvents.ePolygraphReviewed:
			case Tests.ETestEvents.ePolygraphVoided:
			case Tests.ETestEvents.ePolygraphNoShow:
			case Tests.ETestEvents.ePolygraphCancelled:
				// Test types that are not deprecated, plus the current value, sorted by name.
				sqlStmt = "SELECT PK_Index, Name FROM testtypes WHERE Deprecated=@Deprecated OR PK_Index=@CurValue ORDER BY Name";
				Query sqlQuery = new Query(inConnMgr, sqlStmt, "testtypes", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				sqlQuery.AddInputParameter("@CurValue", inCurValue);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eTestType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Name"] as string);
					options.Add(option);
				}
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetTestSeriesConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetTestSeriesConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner, TCMap inCond1)
		{
			Tests.ETestEvents	evt			= (Tests.ETestEvents)inEvent;
			List<TCMap>			options		= null;
			switch (evt)
			{
			case Tests.ETestEvents.ePolygraphCheckedIn:
			case Tests.ETestEvents.ePolygraphCompleted:
			case Tests.ETestEvents.ePolygraphOpenedTest:
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, Tests.ETestEvents inEvent, PrimaryKey inTestKey, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			// For these events inTestKey is a testseries key. The series is joined to its root
			// result row, the one with ParentTest IS NULL, to find its test type.
			case Tests.ETestEvents.ePolygraphOpenedTest:
			case Tests.ETestEvents.ePolygraphCheckedIn:
			case Tests.ETestEvents.ePolygraphCompleted:
			case Tests.ETestEvents.ePolygraphCancelled:
			case Tests.ETestEvents.ePolygraphVoided:
			case Tests.ETestEvents.ePolygraphReviewed:
			case Tests.ETestEvents.ePolygraphNoShow:
				string sqlStmt = "SELECT FK_TestTypes FROM testseries LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index WHERE testseries.PK_Index=@PK_Index AND testresults.ParentTest IS NULL";
				Query sqlQuery = new Query(inConnMgr, sqlStmt, "testseries", false);
				sqlQuery.AddInputParameter("@PK_Index", inTestKey);
				DataTable dt = sqlQuery.Run();
				sqlQuery.Close();
				// A series with no root result row cannot match.
				if (dt.Rows.Count == 0)return false;
				// If several root rows come back, only the first is used.
				PrimaryKey	testTypeKey	= new PrimaryKey(dt.Rows[0], "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
				if (inCond1Key == testTypeKey) return true;
				break;

			// Scheduled and rescheduled events read the test type from sch_polygraph by inTestKey
			// instead, so for them the key refers to that table's row.
			case Tests.ETestEvents.ePolygraphScheduled:
			case Tests.ETestEvents.ePolygraphReScheduled:
				PrimaryKey schTestTypeKey = Query.QuickQuery(inConnMgr, inTestKey, "sch_polygraph", "FK_TestTypes", (PrimaryKey)null);
				if (inCond1Key == schTestTypeKey) return true;
				break;
			}
			return false;
		}
		//-------------------------------------------------------------------
    // TriggerConditions.GetDefTriggerOptions()
    //-------------------------------------------------------------------
    public static List<CTriggerOptions>	GetDefTriggerOptions(ConnMgr inConnMgr, EGeneralEvents inEvent, ECategories inCategory)
		{
			List<CTriggerOptions> options = null;
			switch (inEvent)
			{
			// Archiving takes three options: a numeric period in weeks (ID 0), a string store path
			// (ID 1) and a bool compress flag (ID 2), none with a default.
			case EGeneralEvents.eArchiveGM:
				options = new List<CTriggerOptions>();
				CTriggerOptions option = new CTriggerOptions(0, ActionSysLocalization.s_ActivePrdWeeks, TestValue.EValueTypes.eNumeric);
				options.Add(option);
				option = new CTriggerOptions(1, ActionSysLocalization.s_StorePath, TestValue.EValueTypes.eString);
				options.Add(option);
				option = new CTriggerOptions(2, ActionSysLocalization.s_Compress, TestValue.EValueTypes.eBool);
				options.Add(option);
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetGeneralConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetGeneralConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			EGeneralEvents		evt			= (EGeneralEvents)inEvent;
			List<TCMap>			options		= null;
			switch (evt)
			{
			case EGeneralEvents.eReceivedGM:
			case EGeneralEvents.eDeliveredGM:
				// Owner 1	= Group
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetGeneralConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>	GetGeneralConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner, TCMap inCond1)
		{
			EGeneralEvents		evt			= (EGeneralEvents)inEvent;
			List<TCMap>			options		= null;
			switch (evt)
			{
			case EGeneralEvents.eReceivedGM:
			case EGeneralEvents.eDeliveredGM:
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, EGeneralEvents inEvent, PrimaryKey inStudent, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case EGeneralEvents.eReceivedGM:
			case EGeneralEvents.eDeliveredGM:
				// Received and delivered events need a group as condition 1 and a group foreign
				// key, and they match only when the two keys are equal.
				if (inCond1Owner != PrimaryKey.EOwner.eGroup) return false;
				if (inForeignOwner == PrimaryKey.EOwner.eGroup)
				{
					if (inCond1Key == inForeignKey) return true;
				}
				break;
			case EGeneralEvents.eArchiveGM:
				// Archive triggers match only when condition 1 has owner eUnknown. Its key is not
				// compared.
				if (inCond1Owner != PrimaryKey.EOwner.eUnknown) return false;
				return true;
			}
			return false;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetEmployeeConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>  GetEmployeeConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner)
		{
			Employee.EEvents		evt			= (Employee.EEvents)inEvent;
      List<TCMap>         options = null;
			string							sqlStmt	= null;
			DataTable						dt		= null;
			// The event decides which lookup list condition 1 offers. Each branch sets options or
			// leaves it null, and the list is returned unchanged after the switch.
			switch (evt)
			{
			case Employee.EEvents.eArchivedGroupEntry:
			case Employee.EEvents.eGroupAddedTo:
			case Employee.EEvents.eGroupRemovedFrom:
				// Groups
				sqlStmt = "SELECT PK_Index, Name FROM empgroups ORDER BY Name";
				Query sqlQuery = new Query(inConnMgr, sqlStmt, "empgroups", false);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				// As in the group-member list, all keys are gathered first so that permissions
				// come from a single CachePerms call before view filtering.
				List<PrimaryKey> keys				= PrimaryKey.BuildKeyList(dt);
				List<Groups.PermCache>	permList	= Groups.CachePerms(inConnMgr, keys);
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					PrimaryKey				groupKey	= new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
					Groups.EPermFlags	permFlags	= Groups.GetPerms(permList, groupKey);
					// Groups that fail the view check are skipped, so the list can be shorter than
					// the row count.
					if ((permFlags & Groups.EPermFlags.eView) != 0)
					{
						TCMap option = new TCMap(PrimaryKey.EOwner.eGroup, groupKey, row["Name"] as string);
						options.Add(option);
					}
				}
				break;
			case Employee.EEvents.eAssignedDivision:
			case Employee.EEvents.eUnassignedDivision:
				// Division
				sqlStmt = "SELECT PK_Index, Name FROM divisions ORDER BY Name";
				sqlQuery = new Query(inConnMgr, sqlStmt, "divisions", false);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eDivision, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Name"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eAuthorizationGranted:
			case Employee.EEvents.eAuthorizationDenied:
			case Employee.EEvents.eAuthorizationSuspended:
			case Employee.EEvents.eAuthorizationRemoved:
			case Employee.EEvents.eAuthorizationAutoSuspended:
			case Employee.EEvents.eAuthorizationExpiration:
			case Employee.EEvents.eAuthorizationExpired:
				// Authorization
				sqlStmt = "SELECT PK_Index, Descr FROM authtypes WHERE Deprecated=@Deprecated OR PK_Index=@CurValue ORDER BY Descr";
				sqlQuery = new Query(inConnMgr, sqlStmt, "divisions", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				sqlQuery.AddInputParameter("@CurValue", inCurValue);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eAuthorization, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Descr"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eBadgePrinted:
			case Employee.EEvents.eBadgeIssued:
			case Employee.EEvents.eBadgeRenewed:
			case Employee.EEvents.eBadgeReissued:
			case Employee.EEvents.eBadgeOpened:
			case Employee.EEvents.eBadgeDenied:
			case Employee.EEvents.eBadgeSuspended:
			case Employee.EEvents.eBadgeReactivated:
			case Employee.EEvents.eBadgeCancelled:
				// Client
				sqlStmt = "SELECT DISTINCT clients.PK_Index, Name FROM badge_clientauth INNER JOIN clients ON badge_clientauth.FK_Clients=clients.PK_Index WHERE clients.Status=@Status OR clients.PK_Index=@CurValue ORDER BY Name";
				Query badgeBadgeType = new Query(inConnMgr, sqlStmt, "badge_clientauth", false);
				badgeBadgeType.AddInputParameter("@Status", (int)Client.EStatus.eActive);
				badgeBadgeType.AddInputParameter("@CurValue", inCurValue);
				dt = badgeBadgeType.Run();
				badgeBadgeType.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eClient, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Name"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eChangeEmployeeType:
				// Fixed choices with keys 0, 1 and 2 and owner eUnknown. The employee-type branch
				// of MeetsConditions compares numbers of this kind with the EmployeeType column.
				options = new List<TCMap>(3);
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(0, PrimaryKey.EOwner.eUnknown), "Full Time"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(1, PrimaryKey.EOwner.eUnknown), "Part Time"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(2, PrimaryKey.EOwner.eUnknown), "On Call"));
				break;
			case Employee.EEvents.eChangePayrollType:
				// Fixed choices 0 and 1, which MeetsConditions compares with the employee's Salary
				// column.
				options = new List<TCMap>(2);
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(0, PrimaryKey.EOwner.eUnknown), "Hourly"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(1, PrimaryKey.EOwner.eUnknown), "Salary"));
				break;
			case Employee.EEvents.eChangeRank:
				// All ranks, sorted by description, with owner eRank as the rank branch of
				// MeetsConditions requires.
				sqlStmt = "SELECT PK_Index, Descr FROM ranks ORDER BY Descr";
				sqlQuery = new Query(inConnMgr, sqlStmt, "ranks", false);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eRank, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Descr"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eChangeTitle:
				// All titles, with owner eTitle as the title branch of MeetsConditions requires.
				sqlStmt = "SELECT PK_Index, Descr FROM titles ORDER BY Descr";
				sqlQuery = new Query(inConnMgr, sqlStmt, "ranks", false);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eTitle, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Descr"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eCheckedInEquipment:
			case Employee.EEvents.eCheckedOutEquipment:
				// Keys are Equipment.EBaseTypes values cast to int. The equipment branches of
				// MeetsConditions compare them with the equipment row's BaseType.
				options = new List<TCMap>(7);
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Equipment.EBaseTypes.eBadgeMedia, PrimaryKey.EOwner.eUnknown), "Badge Media"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Equipment.EBaseTypes.eCellPhone, PrimaryKey.EOwner.eUnknown), "Cellphone"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Equipment.EBaseTypes.eFirearm, PrimaryKey.EOwner.eUnknown), "Firearm"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Equipment.EBaseTypes.eGeneral, PrimaryKey.EOwner.eUnknown), "General"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Equipment.EBaseTypes.eRadio, PrimaryKey.EOwner.eUnknown), "Radio"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Equipment.EBaseTypes.eUniform, PrimaryKey.EOwner.eUnknown), "Uniform"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Equipment.EBaseTypes.eVehicle, PrimaryKey.EOwner.eUnknown), "Vehicle"));
				break;
			case Employee.EEvents.eDeductionAdded:
				// Deduction types that are not deprecated, plus the current value.
				sqlStmt = "SELECT PK_Index, Name FROM deductiontypes WHERE Deprecated=@Deprecated OR PK_Index=@CurValue ORDER BY Name";
				sqlQuery = new Query(inConnMgr, sqlStmt, "deductiontypes", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				sqlQuery.AddInputParameter("@CurValue", inCurValue);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eDeductionType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Name"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eLeaveCancelled:
			case Employee.EEvents.eLeaveEnded:
			case Employee.EEvents.eLeaveScheduled:
			case Employee.EEvents.eLeaveStarted:
				// Leave choices are Leave.EType numbers, compared with the leaves.Type
				// column when a trigger is checked.
				options = new List<TCMap>(7);
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Leave.EType.eJuryDuty, PrimaryKey.EOwner.eUnknown), "Jury Duty"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Leave.EType.eMilitaryLeave, PrimaryKey.EOwner.eUnknown), "Military Leave"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Leave.EType.ePersonalLeave, PrimaryKey.EOwner.eUnknown), "Personal Leave"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Leave.EType.eSickLeave, PrimaryKey.EOwner.eUnknown), "Sick Leave"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Leave.EType.eSuspension, PrimaryKey.EOwner.eUnknown), "Suspension"));
				options.Add(new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)Leave.EType.eVacation, PrimaryKey.EOwner.eUnknown), "Vacation"));
				break;
			case Employee.EEvents.eLicenseExpiration:
				// License types that are not deprecated, plus the current value, with owner
				// eLicenseType, which the license check requires.
				sqlStmt = "SELECT PK_Index, Descr FROM licensetypes WHERE Deprecated=@Deprecated OR PK_Index=@CurValue ORDER BY Descr";
				sqlQuery = new Query(inConnMgr, sqlStmt, "licensetypes", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				sqlQuery.AddInputParameter("@CurValue", inCurValue);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eLicenseType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Descr"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.ePickedUpItem:
			case Employee.EEvents.eReceivedItem:
				// Picked-up and received events share one list of receivables, which is
				// deprecated-filtered but keeps the current value.
				sqlStmt = "SELECT PK_Index, Descr FROM receivables WHERE Deprecated=@Deprecated OR PK_Index=@CurValue ORDER BY Descr";
				sqlQuery = new Query(inConnMgr, sqlStmt, "receivables", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				sqlQuery.AddInputParameter("@CurValue", inCurValue);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eReceivable, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Descr"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.ePhoneCall:
				// Only non-deprecated call note types are listed. Unlike most lists here, there is
				// no current-value exception, so a saved type that has been deprecated no longer
				// appears.
				sqlStmt = "SELECT * FROM callnotes_types WHERE Deprecated=@Deprecated ORDER BY Descr";
				sqlQuery = new Query(inConnMgr, sqlStmt, "callnotes_types", false);
				sqlQuery.AddInputParameter("@Deprecated", false);
				dt = sqlQuery.Run();
				sqlQuery.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eCallNoteType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Descr"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.ePolygraphCancelled:
			case Employee.EEvents.ePolygraphCheckedIn:
			case Employee.EEvents.ePolygraphCompleted:
			case Employee.EEvents.ePolygraphOpenedTest:
			case Employee.EEvents.ePolygraphScheduled:
			case Employee.EEvents.ePolygraphReScheduled:
			case Employee.EEvents.ePolygraphReviewed:
			case Employee.EEvents.ePolygraphVoided:
				// Contract
				sqlStmt = "SELECT contracts.PK_Index, contracts.Name, clients.Name AS ClientName FROM poly_auths INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE clients.Active=@Active OR contracts.Status=@Status OR contracts.PK_Index=@CurValue ORDER BY Name";
				Query polyBadgeType = new Query(inConnMgr, sqlStmt, "badge_clientauth", false);
				polyBadgeType.AddInputParameter("@Active", (int)Client.EStatus.eActive);
				polyBadgeType.AddInputParameter("@Status", (int)Contract.EStatus.eCompleted);
				polyBadgeType.AddInputParameter("@CurValue", inCurValue);
				dt = polyBadgeType.Run();
				polyBadgeType.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					// The label puts the contract in parentheses after the client, e.g. "North
					// (Main)".
					string	name	= string.Format("{0} ({1})", row["ClientName"], row["Name"]);
					TCMap	option	= new TCMap(PrimaryKey.EOwner.eContract, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), name);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eRandomTestSelection:
				// Active random test types, plus the current value. SELECT * supplies every column
				// to ComputePoolName, and with no ORDER BY the order is whatever the database
				// returns.
				sqlStmt = "SELECT * FROM testrandtypes WHERE Active=@Active OR PK_Index=@CurValue";
				Query randTypes = new Query(inConnMgr, sqlStmt, "testrandtypes", false);
				randTypes.AddInputParameter("@Active", true);
				randTypes.AddInputParameter("@CurValue", inCurValue);
				dt = randTypes.Run();
				randTypes.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					string	name	= RandomTests.ComputePoolName(row);
					TCMap	option	= new TCMap(PrimaryKey.EOwner.eRandomTestType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), name);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eSkillExpiration:
				// Skill types that are not deprecated, plus the current value, with owner eSkill.
				sqlStmt = "SELECT PK_Index, Name FROM skilltypes WHERE Deprecated=@Deprecated OR PK_Index=@CurValue ORDER BY Name";
				Query skills = new Query(inConnMgr, sqlStmt, "skilltypes", false);
				skills.AddInputParameter("@Deprecated", false);
				skills.AddInputParameter("@CurValue", inCurValue);
				dt = skills.Run();
				skills.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eSkill, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Name"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eTestCancelled:
			case Employee.EEvents.eTestCBSVComplete:
			case Employee.EEvents.eTestFailed:
			case Employee.EEvents.eTestOpened:
			case Employee.EEvents.eTestPassed:
			case Employee.EEvents.eTestUnlocked:
				// Test Types
				sqlStmt = "SELECT PK_Index, Name FROM testtypes WHERE (Deprecated=@Deprecated OR PK_Index=@CurValue) AND Type<>@TestType ORDER BY Name";
				Query tests = new Query(inConnMgr, sqlStmt, "testtypes", false);
				tests.AddInputParameter("@Deprecated", false);
				tests.AddInputParameter("@CurValue", inCurValue);
				tests.AddInputParameter("@TestType", (int)Tests.ETestTypes.ePoly);
				dt = tests.Run();
				tests.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eTestType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Name"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eCSCreated:
			case Employee.EEvents.eCSServed:
			case Employee.EEvents.eCSClosed:
			case Employee.EEvents.eCSHidden:
			case Employee.EEvents.eCSReopened:
			case Employee.EEvents.eCSUpdated:
			case Employee.EEvents.eCSFileAdded:
        // Admin Actions
        options = new List<TCMap>(6);
        TCMap option5 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(0, PrimaryKey.EOwner.eUnknown), "Return to Duty");
        options.Add(option5);
        option5 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(1, PrimaryKey.EOwner.eUnknown), "Probation");
        options.Add(option5);
        option5 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(2, PrimaryKey.EOwner.eUnknown), "Written Reprimand");
        options.Add(option5);
        option5 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(3, PrimaryKey.EOwner.eUnknown), "Suspension");
        options.Add(option5);
        option5 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(4, PrimaryKey.EOwner.eUnknown), "Discharge");
        options.Add(option5);
        option5 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey(5, PrimaryKey.EOwner.eUnknown), "Other");
        options.Add(option5);
				break;
			case Employee.EEvents.eProblemReport:
				break;
			}
			return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions.GetEmployeeConditions()
		//-------------------------------------------------------------------
		private static List<TCMap>  GetEmployeeConditions(ConnMgr inConnMgr, uint inEvent, ECategories inCategory, PrimaryKey inCurValue, PrimaryKey.EOwner inCurValueOwner, TCMap inCond1)
		{
			Employee.EEvents		evt			= (Employee.EEvents)inEvent;
      List<TCMap>         options = null;
      string              sqlStmt = null;
      DataTable           dt      = null;
      switch (evt)
			{
			case Employee.EEvents.eBadgePrinted:
			case Employee.EEvents.eBadgeIssued:
			case Employee.EEvents.eBadgeRenewed:
			case Employee.EEvents.eBadgeReissued:
			case Employee.EEvents.eBadgeOpened:
			case Employee.EEvents.eBadgeDenied:
			case Employee.EEvents.eBadgeSuspended:
			case Employee.EEvents.eBadgeReactivated:
			case Employee.EEvents.eBadgeCancelled:
				// Badge types for the client
				sqlStmt = "SELECT badgetypes.PK_Index, Descr FROM badge_clientauth INNER JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index WHERE (badgetypes.Active=@Active OR badgetypes.PK_Index=@CurValue) AND badge_clientauth.FK_Clients=@Client ORDER BY Descr";
				Query badgeType = new Query(inConnMgr, sqlStmt, "badge_clientauth", false);
				badgeType.AddInputParameter("@Active", true);
				badgeType.AddInputParameter("@CurValue", inCurValue);
				// inCond1 is non-null here because the public overload returns before dispatch
				// when it is null.
				badgeType.AddInputParameter("@Client", inCond1.Key);
				dt = badgeType.Run();
				badgeType.Close();
				options = new List<TCMap>(dt.Rows.Count);
				foreach (DataRow row in dt.Rows)
				{
					TCMap option = new TCMap(PrimaryKey.EOwner.eBadgeType, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), row["Descr"] as string);
					options.Add(option);
				}
				break;
			case Employee.EEvents.eTestCancelled:
			case Employee.EEvents.eTestCBSVComplete:
			case Employee.EEvents.eTestFailed:
			case Employee.EEvents.eTestOpened:
			case Employee.EEvents.eTestPassed:
			case Employee.EEvents.eTestUnlocked:
				// Post Accident, Pre-Employment, Random, Suspicion
				options = new List<TCMap>(4);
				TCMap option2 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)RandomTests.EReasons.ePostAccident, PrimaryKey.EOwner.eUnknown), RandomTests.Reason(RandomTests.EReasons.ePostAccident));
				options.Add(option2);
				option2 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)RandomTests.EReasons.ePreEmployment, PrimaryKey.EOwner.eUnknown), RandomTests.Reason(RandomTests.EReasons.ePreEmployment));
				options.Add(option2);
				option2 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)RandomTests.EReasons.eRandom, PrimaryKey.EOwner.eUnknown), RandomTests.Reason(RandomTests.EReasons.eRandom));
				options.Add(option2);
				option2 = new TCMap(PrimaryKey.EOwner.eUnknown, new PrimaryKey((int)RandomTests.EReasons.eSuspicion, PrimaryKey.EOwner.eUnknown), RandomTests.Reason(RandomTests.EReasons.eSuspicion));
				options.Add(option2);
				break;
			case Employee.EEvents.eCheckedInEquipment:
			case Employee.EEvents.eCheckedOutEquipment:
				break;
			case Employee.EEvents.ePolygraphCancelled:
			case Employee.EEvents.ePolygraphCheckedIn:
			case Employee.EEvents.ePolygraphCompleted:
			case Employee.EEvents.ePolygraphOpenedTest:
			case Employee.EEvents.ePolygraphScheduled:
				break;
			case Employee.EEvents.ePolygraphReScheduled:
				break;
			}
      return options;
		}
		//-------------------------------------------------------------------
		// TriggerConditions::MeetsConditions
		//-------------------------------------------------------------------
		public static bool	MeetsConditions(ConnMgr inConnMgr, Employee.EEvents inEvent, PrimaryKey inEmployeeKey, PrimaryKey inCond1Key, PrimaryKey.EOwner inCond1Owner, PrimaryKey inCond2Key, PrimaryKey.EOwner inCond2Owner, PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignOwner)
		{
			if (inCond1Key == null) return true;
			switch (inEvent)
			{
			case Employee.EEvents.eArchivedGroupEntry:
			case Employee.EEvents.eGroupAddedTo:
			case Employee.EEvents.eGroupRemovedFrom:
				// Groups
				if (inCond1Owner != PrimaryKey.EOwner.eGroup) return false;
				if (inForeignOwner == PrimaryKey.EOwner.eGroup)
				{
					if (inCond1Key == inForeignKey) return true;
				}
				break;
			case Employee.EEvents.eAssignedDivision:
			case Employee.EEvents.eUnassignedDivision:
				// Division
				if (inCond1Owner != PrimaryKey.EOwner.eDivision) return false;
				if (inForeignOwner == PrimaryKey.EOwner.eDivision)
				{
					if (inCond1Key == inForeignKey) return true;
				}
				break;
			case Employee.EEvents.eAuthorizationGranted:
			case Employee.EEvents.eAuthorizationDenied:
			case Employee.EEvents.eAuthorizationSuspended:
			case Employee.EEvents.eAuthorizationRemoved:
			case Employee.EEvents.eAuthorizationAutoSuspended:
			case Employee.EEvents.eAuthorizationExpiration:
			case Employee.EEvents.eAuthorizationExpired:
				// Authorization events carry the authorization record as the foreign key. Its
				// FK_AuthTypes is read and compared with the chosen type.
				if (inCond1Owner != PrimaryKey.EOwner.eAuthorization) return false;
				if (inForeignOwner == PrimaryKey.EOwner.eAuthorization)
				{ // Check authorization type
					PrimaryKey authTypeKey = Query.QuickQuery(inConnMgr, inForeignKey, "authorizations", "FK_AuthTypes", (PrimaryKey)null);
					if (inCond1Key == authTypeKey) return true;
				}
				break;
			case Employee.EEvents.eBadgePrinted:
			case Employee.EEvents.eBadgeIssued:
			case Employee.EEvents.eBadgeRenewed:
			case Employee.EEvents.eBadgeReissued:
			case Employee.EEvents.eBadgeOpened:
			case Employee.EEvents.eBadgeDenied:
			case Employee.EEvents.eBadgeSuspended:
			case Employee.EEvents.eBadgeReactivated:
			case Employee.EEvents.eBadgeCancelled:
				// Badge events carry the badge as the foreign key, and its clients and badge type
				// are read in one query.
				if (inForeignOwner == PrimaryKey.EOwner.eBadge)
				{ // Check badge type and client
					string sqlStmt = "SELECT FK_Clients, FK_AltClients, FK_BadgeTypes FROM badges WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "badges", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					// A set condition 2 decides alone and must be a badge type.
					if (inCond2Key != null)
					{ // Condition 2 is a specific badge type
						if (inCond2Owner != PrimaryKey.EOwner.eBadgeType)return false;
						if (inCond2Key == (long)row["FK_BadgeTypes"]) return true;
					}
					else
					{ // Condition 1 is a specific client
						// Otherwise condition 1 must be a client, and it matches either the
						// badge's main client or, when present, its alternate client. Example:
						// condition 1 client 9 matches a badge with FK_Clients 3 and FK_AltClients
						// 9.
						if (inCond1Owner != PrimaryKey.EOwner.eClient)return false;
						if (inCond1Key == (long)row["FK_Clients"]) return true;
						else if (!row.IsNull("FK_AltClients") && inCond1Key == (long)row["FK_AltClients"]) return true;
					}
				}
				break;
			case Employee.EEvents.eChangeEmployeeType:
				// Both the foreign owner and the condition owner must be eUnknown, the owner the
				// fixed type list uses.
				if (inForeignOwner != PrimaryKey.EOwner.eUnknown) return false;
				if (inCond1Owner != PrimaryKey.EOwner.eUnknown) return false;
				// Check for change TO
				string etypeSqlStmt = "SELECT EmployeeType FROM employees WHERE " + PrimaryKey.WhereClause;
				Query etypeSqlQuery = new Query(inConnMgr, etypeSqlStmt, "employees", false);
				inEmployeeKey.AddWhereParms(etypeSqlQuery);
				DataTable etypeDt = etypeSqlQuery.Run();
				etypeSqlQuery.Close();
				if (etypeDt.Rows.Count == 0)return false;
				// The employee's stored EmployeeType is read and compared with the index of
				// inForeignKey. Example: a foreign key index of 2 matches an employee whose
				// EmployeeType is now 2.
				Employee.EEmpType emptype = (Employee.EEmpType)(int)etypeDt.Rows[0]["EmployeeType"];
				return (int)inForeignKey.Index == (int)emptype;
			case Employee.EEvents.eChangePayrollType:
				if (inForeignOwner != PrimaryKey.EOwner.eUnknown) return false;
				if (inCond1Owner != PrimaryKey.EOwner.eUnknown) return false;
				string ptypeSqlStmt = "SELECT Salary FROM employees WHERE " + PrimaryKey.WhereClause;
				Query ptypeSqlQuery = new Query(inConnMgr, ptypeSqlStmt, "employees", false);
				inEmployeeKey.AddWhereParms(ptypeSqlQuery);
				DataTable ptypeDt = ptypeSqlQuery.Run();
				ptypeSqlQuery.Close();
				if (ptypeDt.Rows.Count == 0)return false;
				// Salary is a byte column, unboxed as byte before it is widened to the payroll
				// enum. For example, Salary 1 matches a foreign key index of 1.
				Employee.EPayrollType payType = (Employee.EPayrollType)(int)(byte)ptypeDt.Rows[0]["Salary"];
				return (int)inForeignKey.Index == (int)payType;
			case Employee.EEvents.eChangeRank:
				if (inForeignOwner != PrimaryKey.EOwner.eRank) return false;
				if (inCond1Owner != PrimaryKey.EOwner.eRank) return false;
				string rankSqlStmt = "SELECT FK_Ranks FROM employees WHERE " + PrimaryKey.WhereClause;
				Query rankSqlQuery = new Query(inConnMgr, rankSqlStmt, "employees", false);
				inEmployeeKey.AddWhereParms(rankSqlQuery);
				DataTable rankDt = rankSqlQuery.Run();
				rankSqlQuery.Close();
				if (rankDt.Rows.Count == 0)return false;
				DataRow rankRow = rankDt.Rows[0];
				// The rank foreign key is compared with the employee's current FK_Ranks.
				return inForeignKey == (long)rankRow["FK_Ranks"];
			case Employee.EEvents.eChangeTitle:
				if (inForeignOwner != PrimaryKey.EOwner.eTitle) return false;
				if (inCond1Owner != PrimaryKey.EOwner.eTitle) return false;
				string titleSqlStmt = "SELECT FK_Titles FROM employees WHERE " + PrimaryKey.WhereClause;
				Query titleSqlQuery = new Query(inConnMgr, titleSqlStmt, "employees", false);
				inEmployeeKey.AddWhereParms(titleSqlQuery);
				DataTable titleDt = titleSqlQuery.Run();
				titleSqlQuery.Close();
				if (titleDt.Rows.Count == 0)return false;
				DataRow	titleRow = titleDt.Rows[0];
				// The title foreign key is compared with the employee's current FK_Titles.
				return inForeignKey == (long)titleRow["FK_Titles"];
			case Employee.EEvents.eCheckedInEquipment:
				// Check-in accepts only an equipment record as the foreign key.
				if (inForeignOwner != PrimaryKey.EOwner.eEquipment) return false;
				string eqSqlStmt = "SELECT PK_Index, BaseType FROM equipment WHERE " + PrimaryKey.WhereClause;
				Query eqSqlQuery = new Query(inConnMgr, eqSqlStmt, "equipment", false);
				inForeignKey.AddWhereParms(eqSqlQuery);
				DataTable eqDt = eqSqlQuery.Run();
				eqSqlQuery.Close();
				if (eqDt.Rows.Count == 0)return false;
				DataRow	eqRow = eqDt.Rows[0];
				// A set condition 2 must be a specific equipment item, compared with the row's own
				// key.
				if (inCond2Key != null)
				{ // Condition 2 is a specific equipment instance
					if (inCond2Owner != PrimaryKey.EOwner.eEquipment)return false;
					if (inCond2Key == (long)eqRow["PK_Index"]) return true;
				}
				else
				{ // Condition 1 is equipment type
					// Otherwise condition 1 is an equipment base type stored as a key index.
					// Example: an index equal to (int)EBaseTypes.eRadio matches equipment whose
					// BaseType column holds that number.
					if (inCond1Owner != PrimaryKey.EOwner.eUnknown)return false;
					int eqType = (int)(long)eqRow["BaseType"];
					Equipment.EBaseTypes eqCheck = (Equipment.EBaseTypes)(int)inCond1Key.Index;
					return eqType == (int)eqCheck;
				}
				// Reached only when condition 2 is set but names another item.
				break;
			case Employee.EEvents.eCheckedOutEquipment:
				// For checkout, the foreign key may be a checkout record joined to its equipment,
				// or the equipment itself. Both paths apply the same condition rules.
				if (inForeignOwner == PrimaryKey.EOwner.eEquipmentCheckout)
				{ // Foreign key is a checkout instance
					// The eq_checkout. prefix qualifies the key filter, because both joined tables
					// have key columns.
					string eqOutSqlStmt = "SELECT FK_Equipment, BaseType FROM eq_checkout INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index WHERE eq_checkout." + PrimaryKey.WhereClause;
					Query eqOutSqlQuery = new Query(inConnMgr, eqOutSqlStmt, "eq_checkout", false);
					inForeignKey.AddWhereParms(eqOutSqlQuery);
					DataTable eqOutDt = eqOutSqlQuery.Run();
					eqOutSqlQuery.Close();
					if (eqOutDt.Rows.Count == 0)return false;
					DataRow	eqOutRow = eqOutDt.Rows[0];
					if (inCond2Key != null)
					{ // Condition 2 is a specific equipment instance
						if (inCond2Owner != PrimaryKey.EOwner.eEquipment)return false;
						if (inCond2Key == (long)eqOutRow["FK_Equipment"]) return true;
					}
					else
					{ // Condition 1 is equipment type
						if (inCond1Owner != PrimaryKey.EOwner.eUnknown)return false;
						int eqType = (int)(long)eqOutRow["BaseType"];
						Equipment.EBaseTypes eqCheck = (Equipment.EBaseTypes)(int)inCond1Key.Index;
						return eqType == (int)eqCheck;
					}
				}
				else if (inForeignOwner == PrimaryKey.EOwner.eEquipment)
				{
					string equipSqlStmt = "SELECT PK_Index, BaseType FROM equipment WHERE " + PrimaryKey.WhereClause;
					Query equipSqlQuery = new Query(inConnMgr, equipSqlStmt, "equipment", false);
					inForeignKey.AddWhereParms(equipSqlQuery);
					DataTable equipDt = equipSqlQuery.Run();
					equipSqlQuery.Close();
					if (equipDt.Rows.Count == 0)return false;
					DataRow	equipRow = equipDt.Rows[0];
					if (inCond2Key != null)
					{ // Condition 2 is a specific equipment instance
						if (inCond2Owner != PrimaryKey.EOwner.eEquipment)return false;
						if (inCond2Key == (long)equipRow["PK_Index"]) return true;
					}
					else
					{ // Condition 1 is equipment type
						if (inCond1Owner != PrimaryKey.EOwner.eUnknown)return false;
						int eqType = (int)(long)equipRow["BaseType"];
						Equipment.EBaseTypes eqCheck = (Equipment.EBaseTypes)(int)inCond1Key.Index;
						return eqType == (int)eqCheck;
					}
				}
				break;
			case Employee.EEvents.eDeductionAdded:
				// The deduction record's type is read, and condition 1 must be a deduction type
				// with the same key.
				if (inForeignOwner == PrimaryKey.EOwner.eDeduction)
				{ // Check deduction type
					string sqlStmt = "SELECT FK_DeductionTypes FROM empdeductions WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "empdeductions", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					if (inCond1Owner != PrimaryKey.EOwner.eDeductionType)return false;
					if (inCond1Key == (long)row["FK_DeductionTypes"]) return true;
				}
				break;
			case Employee.EEvents.eLeaveScheduled:
			case Employee.EEvents.eLeaveStarted:
			case Employee.EEvents.eLeaveEnded:
			case Employee.EEvents.eLeaveCancelled:
				if (inForeignOwner == PrimaryKey.EOwner.eLeave)
				{ // Check leave type
					string sqlStmt = "SELECT Type FROM leaves WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "leaves", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					if (inCond1Owner != PrimaryKey.EOwner.eUnknown)return false;
					// Type is an int column, widened to long for the comparison with the condition
					// key.
					if (inCond1Key == (long)(int)row["Type"]) return true;
				}
				break;
			case Employee.EEvents.eLicenseExpiration:
				if (inForeignOwner == PrimaryKey.EOwner.eLicense)
				{ // Check license type
					// The license record's FK_LicenseTypes is compared with the chosen license
					// type.
					string sqlStmt = "SELECT FK_LicenseTypes FROM licenses WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "licenses", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					if (inCond1Owner != PrimaryKey.EOwner.eLicenseType)return false;
					if (inCond1Key == (long)row["FK_LicenseTypes"]) return true;
				}
				break;
			case Employee.EEvents.ePickedUpItem:
				// For picked-up items the foreign key is the receivable itself. The lookup only
				// confirms that the row exists before its key is compared.
				if (inForeignOwner == PrimaryKey.EOwner.eReceivable)
				{
					string sqlStmt = "SELECT PK_Index FROM receivables WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "receivables", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					if (inCond1Owner != PrimaryKey.EOwner.eReceivable)return false;
					if (inCond1Key == (long)row["PK_Index"]) return true;
				}
				break;
			case Employee.EEvents.ePhoneCall:
				// Phone calls also carry the call note type directly. This branch tests the
				// foreign key for null before using it.
				if (inForeignKey != null && inForeignOwner == PrimaryKey.EOwner.eCallNoteType)
				{ // Check call note type
					string sqlStmt = "SELECT PK_Index FROM callnotes_types WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "callnotes_types", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					if (inCond1Owner != PrimaryKey.EOwner.eCallNoteType)return false;
					if (inCond1Key == (long)row["PK_Index"]) return true;
				}
				break;
			case Employee.EEvents.eReceivedItem:
				// Received items carry the received record, whose FK_Receivables is compared with
				// the chosen receivable.
				if (inForeignOwner == PrimaryKey.EOwner.eReceivedItem)
				{ // Check received item type
					string sqlStmt = "SELECT FK_Receivables FROM received WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "received", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					if (inCond1Owner != PrimaryKey.EOwner.eReceivable)return false;
					if (inCond1Key == (long)row["FK_Receivables"]) return true;
				}
				break;
			case Employee.EEvents.ePolygraphCancelled:
			case Employee.EEvents.ePolygraphCheckedIn:
			case Employee.EEvents.ePolygraphCompleted:
			case Employee.EEvents.ePolygraphOpenedTest:
			case Employee.EEvents.ePolygraphScheduled:
			case Employee.EEvents.ePolygraphReScheduled:
			case Employee.EEvents.ePolygraphReviewed:
			case Employee.EEvents.ePolygraphVoided:
				// Polygraph
				if (inForeignOwner == PrimaryKey.EOwner.eTestSeries)
				{ // Check contract and test type
					// Polygraph events read the root result row of the test series, joined to its
					// polygraph authorization for the contract.
					string sqlStmt = "SELECT FK_Contracts, FK_TestTypes FROM testseries INNER JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries INNER JOIN polyauths ON FK_PolyAuths=polyauths.PK_Index WHERE ParentTest IS NULL AND " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "licenses", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					// A set condition 2 decides alone and must be a test type.
					if (inCond2Key != null)
					{ // Condition 2 is a specific test type
						if (inCond2Owner != PrimaryKey.EOwner.eTestType)return false;
						if (inCond2Key == (long)row["FK_TestTypes"]) return true;
					}
					else
					{ // Condition 1 is a specific client
						if (inCond1Owner != PrimaryKey.EOwner.eClient)return false;
						if (inCond1Key == (long)row["FK_Contracts"]) return true;
					}
				}
				break;
			case Employee.EEvents.eRandomTestSelection:
				// Random test selection matches when condition 1 is a random test type equal to
				// the foreign key.
				if (inForeignOwner == PrimaryKey.EOwner.eRandomTestType)
				{ // Random Test Type
					if (inCond1Owner != PrimaryKey.EOwner.eRandomTestType) return false;
					if (inCond1Key == inForeignKey) return true;
				}
				break;
			case Employee.EEvents.eSkillExpiration:
				if (inForeignOwner == PrimaryKey.EOwner.eSkill)
				{ // Check skill type
					// The skill record's FK_SkillTypes is compared with the chosen skill type.
					string sqlStmt = "SELECT FK_SkillTypes FROM skills WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "skills", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					if (inCond1Owner != PrimaryKey.EOwner.eSkillType)return false;
					if (inCond1Key == (long)row["FK_SkillTypes"]) return true;
				}
				break;
			case Employee.EEvents.eTestCancelled:
			case Employee.EEvents.eTestCBSVComplete:
			case Employee.EEvents.eTestFailed:
			case Employee.EEvents.eTestOpened:
			case Employee.EEvents.eTestPassed:
			case Employee.EEvents.eTestUnlocked:
				if (inForeignOwner == PrimaryKey.EOwner.eTestSeries)
				{ // Check test type
					// Test events read the test type and reason from the series' root result row.
					string sqlStmt = "SELECT FK_TestTypes, Reason FROM testseries INNER JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries WHERE ParentTest IS NULL AND testseries." + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "licenses", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					if (dt.Rows.Count == 0)return false;
					DataRow row = dt.Rows[0];
					if (inCond1Owner != PrimaryKey.EOwner.eTestType)return false;
					// A series without a test type never matches.
					if (row.IsNull("FK_TestTypes"))return false;
					if (inCond1Key == (long)row["FK_TestTypes"])
					{
						// With no condition 2, a matching test type is enough. Otherwise the
						// reason must match too. Example: condition 1 type 12 with condition 2 key
						// (int)EReasons.eRandom matches a type-12 series whose Reason byte equals
						// that enum value.
						if (inCond2Key == null) return true;
						// Reason
						if (inCond2Owner != PrimaryKey.EOwner.eUnknown)return false;
						// A series with no reason recorded cannot satisfy a reason condition.
						if (row.IsNull("Reason"))return false;
						RandomTests.EReasons reason = (RandomTests.EReasons)(int)(byte)row["Reason"];
						return inCond2Key == (int)reason;
					}
				}
				break;
			case Employee.EEvents.eCSCreated:
			case Employee.EEvents.eCSServed:
			case Employee.EEvents.eCSClosed:
			case Employee.EEvents.eCSHidden:
			case Employee.EEvents.eCSReopened:
			case Employee.EEvents.eCSUpdated:
			case Employee.EEvents.eCSFileAdded:
				if (inForeignOwner == PrimaryKey.EOwner.eCounselingStmt)
				{ // Check admin actions
					if (inCond1Owner != PrimaryKey.EOwner.eUnknown)return false;
					if (inForeignOwner != PrimaryKey.EOwner.eCounselingStmt) return false;
					string sqlStmt = "SELECT AdminAction FROM counselstmts WHERE " + PrimaryKey.WhereClause;
					Query sqlQuery = new Query(inConnMgr, sqlStmt, "counselstmts", false);
					inForeignKey.AddWhereParms(sqlQuery);
					DataTable dt = sqlQuery.Run();
					sqlQuery.Close();
					// Exactly one statement row is required. No rows, or more than one, give
					// false.
					if (dt.Rows.Count != 1) return false;
					int adminAction = (int)dt.Rows[0]["AdminAction"];
					// Example: a condition key of 3 matches a statement whose AdminAction is 3.
					return inCond1Key == adminAction;
				}
				break;
			// Problem reports never match once a condition is set.
			case Employee.EEvents.eProblemReport:
				break;
			}
			// Events with no case, and branches whose comparison did not match, end here with
			// false.
			return false;
		}
  }
}
