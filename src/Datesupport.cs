/*
 * Reads and writes date records in the dates table, each tied to an owner kind and an owner key,
 * and exposes localized status strings through a resource manager created on first use. LoadDates
 * builds a parameterized SELECT and turns each row into a CDateInfo, and GetDate narrows that
 * result to one usage code. The name-based UpdateDate looks the date up by owner and usage code
 * and calls AddDate when none exists. The IDateInfo overload writes only objects that already
 * carry a primary key. TDateInfo wraps a loaded date and holds pending edits beside the stored
 * values.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace HQ
{
	//Represents application-specific, localized strings that are defined/used by HQ.
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class ContractsLocalization
	{
		/// <summary>
		/// Created on the first read of ResourceManager and reused afterwards; the base name
		/// HQ.Contracts.ContractsLocalization must match an embedded resource in this assembly.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;
		/// <summary>
		/// Null until Culture is set; passing null to GetString makes the ResourceManager use the
		/// current thread's UI culture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;
		internal ContractsLocalization() { }
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HQ.Contracts.ContractsLocalization", typeof(ContractsLocalization).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}
		/// <summary>
		/// Each string property looks up the resource whose key equals the property name, using
		/// resourceCulture; GetString returns null when no resource with that key is found.
		/// </summary>
		internal static string s_Active
		{
			get
			{
				return ResourceManager.GetString("s_Active", resourceCulture);
			}
		}
		internal static string s_BackgroundChecks
		{
			get
			{
				return ResourceManager.GetString("s_BackgroundChecks", resourceCulture);
			}
		}
		internal static string s_Client
		{
			get
			{
				return ResourceManager.GetString("s_Client", resourceCulture);
			}
		}
		internal static string s_Completed
		{
			get
			{
				return ResourceManager.GetString("s_Completed", resourceCulture);
			}
		}
		internal static string s_Examinee
		{
			get
			{
				return ResourceManager.GetString("s_Examinee", resourceCulture);
			}
		}
		internal static string s_Inactive
		{
			get
			{
				return ResourceManager.GetString("s_Inactive", resourceCulture);
			}
		}
		internal static string s_Indefinite
		{
			get
			{
				return ResourceManager.GetString("s_Indefinite", resourceCulture);
			}
		}
		internal static string s_Office
		{
			get
			{
				return ResourceManager.GetString("s_Office", resourceCulture);
			}
		}
		internal static string s_Pending
		{
			get
			{
				return ResourceManager.GetString("s_Pending", resourceCulture);
			}
		}
		internal static string s_Polygraph
		{
			get
			{
				return ResourceManager.GetString("s_Polygraph", resourceCulture);
			}
		}
		internal static string s_PrePayOpt
		{
			get
			{
				return ResourceManager.GetString("s_PrePayOpt", resourceCulture);
			}
		}
		internal static string s_PrePayReq
		{
			get
			{
				return ResourceManager.GetString("s_PrePayReq", resourceCulture);
			}
		}
		internal static string s_SecurityGuards
		{
			get
			{
				return ResourceManager.GetString("s_SecurityGuards", resourceCulture);
			}
		}
		internal static string s_SendFinal
		{
			get
			{
				return ResourceManager.GetString("s_SendFinal", resourceCulture);
			}
		}
		internal static string s_SendResticted
		{
			get
			{
				return ResourceManager.GetString("s_SendResticted", resourceCulture);
			}
		}
		internal static string s_SendReviewed
		{
			get
			{
				return ResourceManager.GetString("s_SendReviewed", resourceCulture);
			}
		}
		internal static string s_Terminated
		{
			get
			{
				return ResourceManager.GetString("s_Terminated", resourceCulture);
			}
		}
		internal static string s_Training
		{
			get
			{
				return ResourceManager.GetString("s_Training", resourceCulture);
			}
		}
		internal static string s_Unknown
		{
			get
			{
				return ResourceManager.GetString("s_Unknown", resourceCulture);
			}
		}
		internal static string s_Vendor
		{
			get
			{
				return ResourceManager.GetString("s_Vendor", resourceCulture);
			}
		}
	}

	/// <summary>
	/// Static helpers and the types they exchange; every database call goes through ConnMgr, and
	/// rows are matched on the Owner enum cast to int together with OwnerKey.
	/// </summary>
	public class DatesSupport
	{
		/// <summary>
		/// Flags for dates. Not stored in the database but passed between added/deleted calls for special meanings.
		/// </summary>
		[System.Flags]
		public enum EFlags
		{
			/// <summary>
			/// Non-required, non-shown, normal date
			/// </summary>
			eNone = 0,
			/// <summary>
			/// Built-in date (used by office)
			/// </summary>
			eBuiltIn = 0x1,
			/// <summary>
			/// This date should be stored in a position event record in event table
			/// </summary>
			eStorable = 0x2,
			/// <summary>
			/// This date is required to be entered - field must be non-blank for a valid record
			/// </summary>
			eRequired = 0x4,
			/// <summary>
			/// This date should be hidden from normal view
			/// </summary>
			eHidden = 0x8,
			/// <summary>
			/// This is an expiration date
			/// </summary>
			eShowExp = 0x10,
			/// <summary>
			/// This is a date and time
			/// </summary>
			eHasTime = 0x20,
			/// <summary>
			/// This date was deleted or is in a state where it will be deleted after an update
			/// </summary>
			eDeleted = 0x40000000
		}

		/// <summary>
		/// Common shape of a date record; DateKey is null for objects built by the new-date
		/// constructors, and the IDateInfo UpdateDate overload checks it before writing.
		/// </summary>
		public interface IDateInfo
		{
			string Name { get; set; }
			string Descr { get; set; }
			string? UsageCode { get; set; }
			DateTime? CurrentDate { get; set; }
			EFlags Flags { get; set; }
			PrimaryKey? DateKey { get; set; }
		}

		public class CDateInfo : IDateInfo
		{
			#region IDateInfo Members
			public string Name { get; set; }
			public string Descr { get; set; }
			public string? UsageCode { get; set; }
			public DateTime? CurrentDate { get; set; }
			public EFlags Flags { get; set; }
			public PrimaryKey? DateKey { get; set; }
			#endregion

			/// <summary>
			/// EnumTag and ObjectTag are extra slots for callers; nothing in this class reads them
			/// or stores them in the database.
			/// </summary>
			public int EnumTag { get; set; }
			public object? ObjectTag { get; set; }

			// This constructor used for adding new dates that are built in
			public CDateInfo(string inName, DateTime inDate, string inDescr, string? inUsageCode = null)
			{
				// Built-in dates always get a non-null date and exactly eBuiltIn as flags; DateKey
				// stays null, so the IDateInfo UpdateDate overload skips this object until a key
				// is assigned.
				Name = inName;
				CurrentDate = inDate;
				Descr = inDescr;
				UsageCode = inUsageCode;
				Flags = EFlags.eBuiltIn;
			}
			// This constructor used for adding new dates
			public CDateInfo(string inName, System.DateTime? inDate, string inDescr, EFlags inFlags, string? inUsageCode = null)
			{
				// Flags are taken as given, so callers combine bits such as eStorable | eRequired
				// themselves; the date may be null for a blank entry.
				Name = inName;
				CurrentDate = inDate;
				Descr = inDescr;
				UsageCode = inUsageCode;
				Flags = inFlags;
			}
			// This constructor used for adding dates from data rows
			public CDateInfo(DataRow inRow)
			{
				// DateKey is built only when PK_Index has a value, and PrimaryKey reads its key
				// columns from the same row.
				if (inRow.IsNull("PK_Index") == false)
					DateKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
				// A DBNull Name or Descr becomes null through the as cast despite the non-nullable
				// property type; UsageCode is declared nullable.
				Name = (inRow["Name"] as string)!;
				Descr = (inRow["Descr"] as string)!;
				UsageCode = inRow["UsageCode"] as string;
				if (inRow.IsNull("CurrentDate") == false)
					CurrentDate = (System.DateTime)inRow["CurrentDate"];
				// Flags is read as an int column and cast to the enum, so a stored 0x40000000
				// comes back as eDeleted; a DBNull value here throws an InvalidCastException.
				Flags = (EFlags)(int)inRow["Flags"];
			}
		}

		/// <summary>
		/// Edit buffer for one date: the New* properties start as copies of the stored values,
		/// while HasChanges and Deleted start false and are left for the editing code to set.
		/// </summary>
		public class TDateInfo
		{
			public IDateInfo DateInfo { get; set; }
			public DateTime? NewDate { get; set; }
			public string? NewName { get; set; }
			public string? NewDescr { get; set; }
			public bool HasChanges { get; set; }
			public bool Deleted { get; set; }
			public TDateInfo(IDateInfo inDateInfo)
			{
				DateInfo = inDateInfo;
				NewDate = inDateInfo.CurrentDate;
				NewName = inDateInfo.Name;
				NewDescr = inDateInfo.Descr;
			}
		}


		/// <summary>
		/// Returns the single date for this owner and usage code, or null when there is none. With
		/// a null usage code no UsageCode filter is applied, so every date of the owner is loaded.
		/// In a release build, where Debug.Assert is inactive, the first row in CurrentDate order
		/// is returned.
		/// </summary>
		public static CDateInfo? GetDate(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string? inUsageCode)
		{
			List<CDateInfo> dates = LoadDates(inConnMgr, inOwner, inOwnerKey, null, null, inUsageCode);
			if (dates.Count == 0)
				return null;
			Debug.Assert(dates.Count == 1);
			return dates[0];
		}

		public static List<CDateInfo> LoadDates(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, DateTime? inStartDate, DateTime? inEndDate, string? inUsageCode = null)
		{
			// Filters are appended only for the arguments given, and each appended placeholder
			// gets a matching parameter further down, so the two sets of checks must stay in step.
			string SQL =
				"SELECT * FROM dates WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
			// Dates with no CurrentDate pass both range filters. Example: with a start and an end
			// set, a row whose CurrentDate is NULL is still returned, while a row dated before the
			// start is dropped.
			if (inStartDate != null)
				SQL +=
					" AND (CurrentDate IS NULL OR CurrentDate>=@StartDate)";
			if (inEndDate != null)
				SQL +=
					" AND (CurrentDate IS NULL OR CurrentDate<=@EndDate)";
			if (inUsageCode != null)
				SQL +=
					" AND UsageCode=@UsageCode";
			// Rows come back ascending by CurrentDate, and this order decides which row GetDate
			// returns first.
			SQL += " ORDER BY CurrentDate";

			Query Q = new Query(inConnMgr, SQL, "dates");
			Q.AddInputParameter("@Owner", (int)inOwner);
			Q.AddInputParameter("@OwnerKey", inOwnerKey);
			if (inStartDate != null)
				Q.AddInputParameter("@StartDate", inStartDate ?? throw new System.ArgumentNullException("inStartDate"));
			if (inEndDate != null)
				Q.AddInputParameter("@EndDate", inEndDate ?? throw new System.ArgumentNullException("inEndDate"));
			if (inUsageCode != null)
				Q.AddInputParameter("@UsageCode", inUsageCode);

			DataTable dt = Q.Run();
			Q.Close();

			List<CDateInfo> dates = new List<CDateInfo>(dt.Rows.Count);
			foreach (DataRow row in dt.Rows)
			{
				CDateInfo item = new CDateInfo(row);
				dates.Add(item);
			}
			return dates;
		}

		/// <summary>
		/// Upsert keyed by owner kind, owner key and usage code. With no match, the values are
		/// inserted through AddDate. Otherwise the found row is rewritten through its primary key,
		/// including Owner and OwnerKey, so the same call can move a date to another owner.
		/// </summary>
		public static void UpdateDate(ConnMgr inConnMgr, DateTime? inDate, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inName, string inDescr, EFlags inFlags, string? inUsageCode)
		{
			CDateInfo? date = GetDate(inConnMgr, inOwner, inOwnerKey, inUsageCode);
			if (date == null)
			{
				AddDate(inConnMgr, inDate, inOwner, inOwnerKey, inName, inDescr, inFlags, inUsageCode);
				return;
			}

			string SQL =
		    "UPDATE dates SET Name=@Name, Descr=@Descr, CurrentDate=@CurrentDate,UsageCode=@UsageCode, Owner=@Owner, OwnerKey=@OwnerKey, Flags=@Flags, BuiltIn=@BuiltIn WHERE " + PrimaryKey.WhereClause;
			NonQuery n = new NonQuery(inConnMgr, SQL);
			date.DateKey!.AddWhereParms(n);
			n.AddInputParameter("@Name", inName);
			n.AddInputParameter("@Descr", inDescr);
			n.AddInputParameter("@UsageCode", inUsageCode);
			n.AddInputParameter("@CurrentDate", inDate);
			n.AddInputParameter("@Owner", (int)inOwner);
			n.AddInputParameter("@OwnerKey", inOwnerKey);
			n.AddInputParameter("@Flags", (int)inFlags);
			// The BuiltIn column mirrors the eBuiltIn bit: flags 0x3 give true and 0x2 gives
			// false.
			n.AddInputParameter("@Builtin", (inFlags & EFlags.eBuiltIn) != 0);
			n.Run();
			n.Close();
		}

		public static void UpdateDate(ConnMgr inConnMgr, IDateInfo date)
		{
			// Nothing is written when the date is null or has no key, such as a CDateInfo made
			// with a new-date constructor; this overload leaves Owner and OwnerKey unchanged.
			if (date?.DateKey == null)
				return;
			
			string SQL =
		    "UPDATE dates SET Name=@Name, Descr=@Descr, CurrentDate=@CurrentDate,UsageCode=@UsageCode, Flags=@Flags, BuiltIn=@BuiltIn WHERE " + PrimaryKey.WhereClause;
			NonQuery n = new NonQuery(inConnMgr, SQL);
			date.DateKey?.AddWhereParms(n);
			n.AddInputParameter("@Name", date.Name);
			n.AddInputParameter("@Descr", date.Descr);
			n.AddInputParameter("@UsageCode", date.UsageCode);
			n.AddInputParameter("@CurrentDate", date.CurrentDate);
			n.AddInputParameter("@Flags", (int)date.Flags);
			n.AddInputParameter("@Builtin", (date.Flags & EFlags.eBuiltIn) != 0);
			n.Run();
			n.Close();
		}


		/// <summary>
		/// Inserts a date named by Employee.EventMessage for the event and also stores the event's
		/// numeric code in EventCode. The new row's key is not returned, so callers reload through
		/// LoadDates or GetDate to get it.
		/// </summary>
		public static void AddDate(ConnMgr inConnMgr, System.DateTime? inDate, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, Employee.EEvents inEvent, string inDescr, EFlags inFlags = EFlags.eNone, string? inUsageCode = null)
		{
			// INSERT ... SET is the MySQL insert form, which lists column assignments the way an
			// UPDATE does.
			string SQL =
				"INSERT dates SET Name=@Name, EventCode=@EventCode, Descr=@Descr, CurrentDate=@CurrentDate,UsageCode=@UsageCode, Owner=@Owner, OwnerKey=@OwnerKey, Flags=@Flags, BuiltIn=@BuiltIn";
			NonQuery Q = new NonQuery(inConnMgr, SQL);
				Q.AddInputParameter("@Name", Employee.EventMessage(inEvent));
				Q.AddInputParameter("@Descr", inDescr);
				Q.AddInputParameter("@UsageCode", inUsageCode);
				Q.AddInputParameter("@CurrentDate", inDate);
				Q.AddInputParameter("@Owner", (int)inOwner);
				Q.AddInputParameter("@OwnerKey", inOwnerKey);
				Q.AddInputParameter("@Flags", (int)inFlags);
				Q.AddInputParameter("@Builtin", (inFlags & EFlags.eBuiltIn) != 0);
				Q.AddInputParameter("@EventCode", (int)inEvent);
				Q.Run();
				Q.Close();
		}

		/// <summary>
		/// Same insert as the event overload, but with a caller-supplied name and no EventCode;
		/// UpdateDate calls this when GetDate finds no existing row.
		/// </summary>
		public static void AddDate(ConnMgr inConnMgr, System.DateTime? inDate, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inName, string inDescr, EFlags inFlags, string? inUsageCode = null)
		{
			string SQL =
				"INSERT dates SET Name=@Name, Descr=@Descr, CurrentDate=@CurrentDate,UsageCode=@UsageCode, Owner=@Owner, OwnerKey=@OwnerKey, Flags=@Flags, BuiltIn=@BuiltIn";
			NonQuery Q = new NonQuery(inConnMgr, SQL);
			Q.AddInputParameter("@Name", inName);
			Q.AddInputParameter("@Descr", inDescr);
			Q.AddInputParameter("@UsageCode", inUsageCode);
			Q.AddInputParameter("@CurrentDate", inDate);
			Q.AddInputParameter("@Owner", (int)inOwner);
			Q.AddInputParameter("@OwnerKey", inOwnerKey);
			Q.AddInputParameter("@Flags", (int)inFlags);
			Q.AddInputParameter("@Builtin", (inFlags & EFlags.eBuiltIn) != 0);
			Q.Run();
			Q.Close();
		}
	}
}
