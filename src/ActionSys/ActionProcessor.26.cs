/*
 * Looks for due QC email entries and, when any are found, logs that and saves one internal report
 * event. The rest declares the nested holders the action processor works with.
 * TriggerData.FindTriggers finds the triggers for an event. LoadActions then reads each trigger's
 * active actions in Ordinal order, and two batched queries fill every ActionDetail's users and
 * divisions. The TriggerResult types carry report sections, rows and attachments, while the other
 * classes hold per-report accumulators, lookups and parsed PDF text.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Data;
using HQ.ActionSys;


using Syncfusion.Pdf.Parsing;

#nullable enable

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		/// <summary>
		/// Only whether the query returns any row matters here. An empty result returns quietly,
		/// while one row or a hundred both lead to a single log line and a single saved event, not
		/// one per entry.
		/// </summary>
		protected void RunQCEmailer( IUserInterface ui, HQ.App.Logger logger )
		{
			ui.ShowMessage( "Checking For QC Emails" );

			// The INNER JOINs require each entry to have a type, an email and a contact. The LEFT
			// JOINs let a contact qualify through any one of three paths: its own active client;
			// its contract's active client, with the contract status below completed; or its
			// site's contract's active client, with that contract below completed and the site
			// active.
			string sql = @"SELECT qc_entry.PK_Index AS QCEntryKey
FROM qc_entry
INNER JOIN qc_types ON qc_entry.FK_QCTypes=qc_types.PK_Index
INNER JOIN emails ON qc_entry.FK_Emails=emails.PK_Index
INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index
LEFT JOIN clients ON contacts.FK_Clients=clients.PK_Index
LEFT JOIN contracts ON contacts.FK_Contracts=contracts.PK_Index
LEFT JOIN clients AS ConClient ON contracts.FK_Clients=ConClient.PK_Index
LEFT JOIN sites ON contacts.FK_Sites=sites.PK_Index
LEFT JOIN contracts AS SiteContract ON sites.FK_Contracts=SiteContract.PK_Index
LEFT JOIN clients AS SiteClient ON SiteContract.FK_Clients=SiteClient.PK_Index
WHERE qc_types.Active=@Active
AND qc_entry.NextSend<=@Today
AND contacts.Active=@ContactActive
AND (
  (clients.PK_Index IS NOT NULL AND clients.Status=@ClientActive)
  OR (ConClient.PK_Index IS NOT NULL AND ConClient.Status=@ClientActive AND contracts.Status<@ContractActive)
  OR (SiteClient.PK_Index IS NOT NULL AND SiteClient.Status=@ClientActive AND SiteContract.Status<@ContractActive AND sites.Status=@SiteStatus)
)";

			Query qQCEntry = new Query( mConnMgr, sql, "qc_entry", false );
			qQCEntry.AddInputParameter( "@Active", true );
			qQCEntry.AddInputParameter( "@ClientActive", (byte)Client.EStatus.eActive );
			// This parameter is bound to the completed status but compared with "<", so only
			// contracts whose status value sorts below completed pass the filter.
			qQCEntry.AddInputParameter( "@ContractActive", (byte)Contract.EStatus.eCompleted );
			qQCEntry.AddInputParameter( "@SiteStatus", (byte)Site.EStatus.eActive );
			qQCEntry.AddInputParameter( "@ContactActive", true );
			// NextSend is compared against the current UTC time, so entries are due once their
			// stored time is at or before now in UTC.
			qQCEntry.AddInputParameter( "@Today", DateTime.UtcNow );
			DataTable dt = qQCEntry.Run();
			// The query is closed right after Run, and only the returned DataTable is read
			// afterwards.
			qQCEntry.Close();

			if ( dt.Rows.Count == 0 )
			{
				// No QC Entries have emails to send
				return;
			}

			logger.Log( ActionSysLocalization.s_QCEmailsFound );

			// The event is built with a null second argument and saved through the shared
			// connection manager. Nothing from the matched rows is passed along.
			Event e = new Event( ActionSys.EInternalReports.eQCEmailer, null, PrimaryKey.EOwner.eEventReport );
			e.Save( mConnMgr );
		}

		/// <summary>
		/// These are fixed record indices exposed as shared static instances. Owner is settable on
		/// PrimaryKey (UpcomingExam sets it), so changing Owner on one of these would affect every
		/// reader of the field.
		/// </summary>
		public static readonly PrimaryKey kUnassignedDocGroup = new PrimaryKey( 486, PrimaryKey.EOwner.eUnknown );
		public static readonly PrimaryKey kUnassignedDocField = new PrimaryKey( 3858, PrimaryKey.EOwner.eUnknown );
		public static readonly PrimaryKey kUnassignedDocTextField = new PrimaryKey( 3862, PrimaryKey.EOwner.eUnknown );
		public static readonly PrimaryKey kUnassignedDocFNameField = new PrimaryKey( 3860, PrimaryKey.EOwner.eUnknown );
		public static readonly PrimaryKey kUnassignedDocLNameField = new PrimaryKey( 3861, PrimaryKey.EOwner.eUnknown );
		public static readonly PrimaryKey kUnassignedDocDateAddedField = new PrimaryKey( 3863, PrimaryKey.EOwner.eUnknown );
		public static readonly PrimaryKey kUnassignedDocClientField = new PrimaryKey( 3838, PrimaryKey.EOwner.eUnknown );

		/// <summary>
		/// These flags are static, so one value is shared by every ActionProcessor instance in the
		/// process rather than held per instance.
		/// </summary>
		static bool sLockInvoicePrep = false;
		static bool sProcessingOpenPostsNotifications = false;

		private class PickupReport
		{
			public string FName { get; set; }
			public string MName { get; set; }
			public string LName { get; set; }
			public string BadgeNum { get; set; }
			public DateTime IssueDate { get; set; }
			public DateTime DestroyDate { get; set; }
		}

		/// <summary>
		/// The cache is static, so all processor instances share one list; it starts empty.
		/// </summary>
		static List<CompanyInfo> sCompanyInfoCache = new();
		/// <summary>
		/// Each property has a default, so an instance created without setting values still yields
		/// a complete set of names, contacts and image file names.
		/// </summary>
		public class CompanyInfo
		{
			public PrimaryKey Key { get; set; }
			public bool IsSubcontractor { get; set; } = false;
			public string Prefix { get; set; } = "SSC";
			public string Name { get; set; } = "Sample Security Company";
			public string Email { get; set; } = "polygraphs@samplesecurity.example";
			public string Domain { get; set; } = "samplesecurity.example";
			public string Phone { get; set; } = "555-010-0100";
			public string TitleImageL { get; set; } = "hleft.gif";
			public string TitleImageR { get; set; } = "hright.gif";
			public string TitleImageBack { get; set; } = "hback.gif";
			public string BackgroundColor { get; set; } = "#ccc";
			/// <summary>
			/// Builds protocol "://" inBase "." Domain "/", so the result is always a host directly
			/// under Domain. inProtocol defaults to https and is inserted as given.
			/// </summary>
			public string CreateURL( string inBase, string inProtocol = "https" )
			{
				return $"{inProtocol}://{inBase}.{Domain}/";
			}
			/// <summary>
			/// The three image URLs always use https and a fixed host prefix under Domain. They do
			/// not follow the protocol passed to CreateURL.
			/// </summary>
			public string GetImageBackURL
			{
				get
				{
					return $"https://polygraph.{Domain}/images/{TitleImageBack}";
				}
			}
			public string GetImageLeftURL
			{
				get
				{
					return $"https://polygraph.{Domain}/images/{TitleImageL}";
				}
			}
			public string GetImageRightURL
			{
				get
				{
					return $"https://polygraph.{Domain}/images/{TitleImageR}";
				}
			}
		}

		public class UserDetail
		{
			public string Name { get; set; }
			public PrimaryKey Key { get; set; }
			public PrimaryKey EmployeeKey { get; set; }
			public string Email { get; set; }
			/// <summary>
			/// The "as string" casts turn a DBNull into null instead of throwing. DataRow column
			/// lookup falls back to a case-insensitive match, so "Email" here reads the "EMail"
			/// column selected in LoadActions.
			/// </summary>
			public UserDetail( DataRow row )
			{
				Key = new PrimaryKey( row, "FK_Users", PrimaryKey.EOwner.eUnknown );
				EmployeeKey = new PrimaryKey( row, "FK_Employees", PrimaryKey.EOwner.eUnknown );
				Name = row["FullName"] as string;
				Email = row["Email"] as string;
			}
		}
		public class DivisionDetail
		{
			public PrimaryKey Key { get; set; }
			public DivisionDetail( DataRow row )
			{
				Key = new PrimaryKey( row, "FK_Divisions", PrimaryKey.EOwner.eUnknown );
			}
		}
		public class ActionDetail
		{
			// Stored in actions.ValueDateRef/ValueDateOp/ValueDateUnit for a date field update
			public enum EDateRef { eNow, eExisting }
			public enum EDateOp { eAdd, eSubtract }
			public enum EDateUnit { eHour, eDay, eWeek, eMonth, eYear }

			public PrimaryKey Key { get; set; }
			public string Name { get; set; }
			public ActionSys.eActions Action { get; set; }
			public PrimaryKey ItemKey { get; set; }
			public PrimaryKey.EOwner ItemType { get; set; }
			public PrimaryKey FieldKey { get; set; }
			public PrimaryKey.EOwner FieldType { get; set; }
			public bool Value_Bool { get; set; }
			public string? Value_Text { get; set; }
			public PrimaryKey? Value_Enum { get; set; }
			/// <summary>
			/// These ints hold the EDateOp, EDateQty, EDateUnit and EDateRef values read from byte
			/// columns, so callers cast them back to the enums above.
			/// </summary>
			public int Value_DateOp { get; set; }
			public int Value_DateQty { get; set; }
			public int Value_DateUnit { get; set; }
			public int Value_DateRef { get; set; }
			public List<UserDetail>? Users { get; private set; }
			public List<DivisionDetail>? Divisions { get; private set; }

			/// <summary>
			/// The unboxing casts on Action, ItemType, FieldType and the four ValueDate columns
			/// require non-null values of exactly that boxed type, or they throw. ItemKey and
			/// FieldKey are left unset when their columns are null, while Value_Enum is set
			/// explicitly to null.
			/// </summary>
			public ActionDetail( DataRow row )
			{
				Key = new PrimaryKey( row, PrimaryKey.EOwner.eUnknown );
				Name = row["Name"] as string;
				Action = (ActionSys.eActions)(int)row["Action"];
				if( !row.IsNull( "FK_ItemKey" ) )
				{
					ItemKey = new PrimaryKey( row, "FK_ItemKey", PrimaryKey.EOwner.eUnknown );
				}
				ItemType = (PrimaryKey.EOwner)(int)row["ItemType"];
				if( !row.IsNull( "FK_FieldKey" ) )
				{
					FieldKey = new PrimaryKey( row, "FK_FieldKey", PrimaryKey.EOwner.eUnknown );
				}
				FieldType = (PrimaryKey.EOwner)(int)row["FieldType"];
				Value_Bool = Query.ExtractBool( row, "ValueBool", false );
				Value_Text = row["ValueText"] as string;
				if( !row.IsNull( "ValueEnum" ) )
				{
					Value_Enum = new PrimaryKey( row, "ValueEnum", PrimaryKey.EOwner.eUnknown );
				}
				else
				{
					Value_Enum = null;
				}
				Value_DateOp = (byte)row["ValueDateOp"];
				Value_DateQty = (byte)row["ValueDateQty"];
				Value_DateUnit = (byte)row["ValueDateUnit"];
				Value_DateRef = (byte)row["ValueDateRef"];
			}

			/// <summary>
			/// The table passed in holds the users for every action of a trigger, and this keeps
			/// only the rows whose FK_Actions equals this action's Key. A non-null Users marks the
			/// list as loaded, even when it is empty, so a later call with a different table is
			/// ignored.
			/// </summary>
			public void LoadUsers( DataTable dt )
			{
				if( Users != null )
				{
					// Already loaded
					return;
				}

				Users = new List<UserDetail>();
				foreach( DataRow row in dt.Rows )
				{
					if( Key != (long)row["FK_Actions"] )
					{
						continue;
					}
					UserDetail u = new UserDetail( row );
					Users.Add( u );
				}
			}
			/// <summary>
			/// Works the same way as LoadUsers but for the division map: it filters the shared
			/// table by FK_Actions and loads only once.
			/// </summary>
			public void LoadDivisions( DataTable dt )
			{
				if( Divisions != null )
				{
					// Already loaded
					return;
				}

				Divisions = new List<DivisionDetail>();
				foreach( DataRow row in dt.Rows )
				{
					if( Key != (long)row["FK_Actions"] )
					{
						continue;
					}
					DivisionDetail d = new DivisionDetail( row );
					Divisions.Add( d );
				}
			}

		}
		public class TriggerData
		{
			public PrimaryKey Key { get; private set; }
			public string TriggerName { get; private set; }
			public PrimaryKey CriteriaKey { get; private set; }
			public ActionSys.ETriggerStatus Status { get; private set; }
			public ActionSys.ECategories Category { get; set; }
			public uint Event { get; private set; }
			public PrimaryKey.EOwner Owner { get; private set; }
			public PrimaryKey.EOwner Cond1Owner { get; private set; }
			public PrimaryKey Cond1Key { get; private set; }
			public PrimaryKey.EOwner Cond2Owner { get; private set; }
			public PrimaryKey Cond2Key { get; private set; }
			public ActionSys.ETriggerOptions Options { get; private set; }
			public List<ActionDetail> Actions { get; private set; }

			/// <summary>
			/// Status, Event, Owner, Category and Options must be non-null, because they are
			/// unboxed directly. Event is read as a long and narrowed to uint, so in an unchecked
			/// context 4294967297 becomes 1. The criteria, name and both condition pairs stay at
			/// their defaults when their columns are null.
			/// </summary>
			public TriggerData( DataRow row )
			{
				Key = new PrimaryKey( row, PrimaryKey.EOwner.eUnknown );
				Status = (ActionSys.ETriggerStatus)(byte)row["Status"];
				if( !row.IsNull( "FK_Criteria" ) )
				{
					CriteriaKey = new PrimaryKey( row, "FK_Criteria", PrimaryKey.EOwner.eUnknown );
				}
				Event = (uint)(long)row["Event"];
				Owner = (PrimaryKey.EOwner)(int)row["Owner"];
				Category = (ActionSys.ECategories)(int)row["Category"];
				Options = (ActionSys.ETriggerOptions)(int)row["Options"];
				if( !row.IsNull( "TriggerName" ) )
				{
					TriggerName = row["TriggerName"] as string;
				}
				if( !row.IsNull( "Cond1Owner" ) )
				{
					Cond1Owner = (PrimaryKey.EOwner)(int)row["Cond1Owner"];
				}
				if( !row.IsNull( "Cond1Key" ) )
				{
					Cond1Key = new PrimaryKey( row, "Cond1Key", PrimaryKey.EOwner.eUnknown );
				}
				if( !row.IsNull( "Cond2Owner" ) )
				{
					Cond2Owner = (PrimaryKey.EOwner)(int)row["Cond2Owner"];
				}
				if( !row.IsNull( "Cond2Key" ) )
				{
					Cond2Key = new PrimaryKey( row, "Cond2Key", PrimaryKey.EOwner.eUnknown );
				}
			}
			/// <summary>
			/// Runs three queries in a fixed order: active actions ordered by Ordinal, then the
			/// user map, then the division map. The later two depend on idList built from the first
			/// result, and Actions is non-null afterwards, so repeat calls return at once.
			/// </summary>
			public void LoadActions( ConnMgr inConnMgr )
			{
				if( Actions != null )
				{
					// Already loaded, skip
					return;
				}

				string sql = @"SELECT * FROM actions WHERE FK_Triggers=@FK_Triggers AND Active=@Active ORDER BY Ordinal";
				Query qActions = new Query( inConnMgr, sql, "actions", false );
				qActions.AddInputParameter( "@FK_Triggers", Key );
				qActions.AddInputParameter( "@Active", true );
				DataTable dt = qActions.Run();

				Actions = new List<ActionDetail>( dt.Rows.Count );
				string idList = "";
				bool first = true;
				foreach( DataRow row in dt.Rows )
				{
					ActionDetail Action = new ActionDetail( row );
					Actions.Add( Action );
					if( first )
					{
						first = false;
					}
					else
					{
						idList += ", ";
					}
					// idList is a comma-separated list of action indices; keys 12 and 15 give "12,
					// 15". It is placed directly into the IN clauses below.
					idList += Action.Key.Index;
				}

				sql = $"SELECT FK_Users, FK_Actions, FullName, EMail, FK_Employees FROM actions_usermap INNER JOIN users ON actions_usermap.FK_Users=users.PK_Index WHERE users.Active=@Active AND users.EMail IS NOT NULL AND FK_Actions IN ({idList})";
				// Reset reuses the same Query for the new statement, and @Active is bound again
				// for it. Only users who are active and have an email are returned.
				qActions.Reset( sql );
				qActions.AddInputParameter( "@Active", true );
				dt = qActions.Run();
				// Every action filters the same result table itself, so the user and division maps
				// take one query each, however many actions the trigger has.
				foreach( ActionDetail d in Actions )
				{
					d.LoadUsers( dt );
				}

				// The division map has no active filter, and this query is the last one, so the
				// Query is closed right after it runs.
				sql = $"SELECT FK_Divisions, FK_Actions FROM actions_divmap WHERE FK_Actions IN ({idList})";
				qActions.Reset( sql );
				dt = qActions.Run();
				qActions.Close();
				foreach( ActionDetail a in Actions )
				{
					a.LoadDivisions( dt );
				}
			}

			/// <summary>
			/// With no TriggerKey set, matches active triggers by event code and owner, ordered by
			/// Ordinal. With a TriggerKey, it loads that one trigger whatever its status, event or
			/// owner. It returns null when no row matches, but returns an empty list when rows
			/// exist and all have zero actions, so callers must handle both.
			/// </summary>
			public static List<TriggerData>? FindTriggers( ConnMgr inConnMgr, Event e )
			{
				Query qTriggers;
				if( e.TriggerKey == null )
				{
					// Do a query to find the Trigger(s) for this Event
					// Selecting the count of Actions on the Trigger allows us to quickly
					//	skip Triggers without Actions.
					string sql = @"SELECT actions_triggers.*,
(SELECT COUNT(*) FROM actions WHERE actions.FK_Triggers=actions_triggers.PK_Index) AS ActionCount
FROM actions_triggers
WHERE Event=@Event AND Owner=@Owner AND Status=@Status
ORDER BY Ordinal";
					qTriggers = new Query( inConnMgr, sql, "actions_triggers", false );
					qTriggers.AddInputParameter( "@Event", e.EventCode );
					qTriggers.AddInputParameter( "@Owner", (int)e.Owner );
					qTriggers.AddInputParameter( "@Status", (byte)ActionSys.ETriggerStatus.eActive );
				}
				else
				{
					// We've been given the specific Trigger to look at.
					string sql = @"SELECT actions_triggers.*,
(SELECT COUNT(*) FROM actions WHERE actions.FK_Triggers=actions_triggers.PK_Index) AS ActionCount
FROM actions_triggers
WHERE actions_triggers.PK_Index=@FK_Triggers";
					qTriggers = new Query( inConnMgr, sql, "actions_triggers", false );
					qTriggers.AddInputParameter( "@FK_Triggers", e.TriggerKey );
				}
				DataTable dt = qTriggers.Run();
				qTriggers.Close();
				if( dt.Rows.Count == 0 )
				{
					// None found, do nothing
					return null;
				}

				// Step through each Trigger found
				List<TriggerData> result = new List<TriggerData>( dt.Rows.Count );
				foreach( DataRow Trigger in dt.Rows )
				{
					// ActionCount counts every actions row for the trigger, active or not, so a
					// trigger whose actions are all inactive still passes this check.
					if( (long)Trigger["ActionCount"] == 0 )
					{
						// Trigger has no actions, skip it
						continue;
					}

					TriggerData Data = new TriggerData( Trigger );
					result.Add( Data );
				}
				return result;
			}
		}

		/// <summary>
		/// Columns, Row and Rows read and write through Section, which the constructor creates.
		/// Assigning a new Section redirects all three, and Sections is a separate list that stays
		/// null until a caller sets it.
		/// </summary>
		protected class TriggerResult
		{
			public string EventName { get; set; }
			public string EventDetails { get; set; }
			public PrimaryKey Division { get; set; }
			public PrimaryKey[] Divisions { get; set; }
			public TriggerResultSection Section;
			public string[] Columns
			{
				get { return Section.Columns; }
				set { Section.Columns = value; }
			}
			public TriggerResultRow Row
			{
				get { return Section.Row; }
				set { Section.Row = value; }
			}
			public List<TriggerResultRow> Rows
			{
				get { return Section.Rows; }
				set { Section.Rows = value; }
			}

			public List<TriggerResultSection> Sections;

			public TriggerResult()
			{
				Section = new TriggerResultSection();
			}
		}
		protected class TriggerResultAttachment
		{
			public string Name { get; set; }
			public byte[] Data { get; set; }
		}
		protected class TriggerResultSection
		{
			public string SectionName { get; set; }
			public string SectionDetails { get; set; }
			public string[] Columns { get; set; }
			public TriggerResultRow Row { get; set; }
			public List<TriggerResultRow> Rows { get; set; }
			public List<TriggerResultAttachment> Attachments { get; set; }
		}
		protected class TriggerResultRow
		{
			public PrimaryKey.EOwner KeyOwner { get; set; }
			public PrimaryKey Key { get; set; }
			public string[] Fields { get; set; }
			public EFieldUsage[] FieldUsage { get; set; }
			public int ActionCount { get; set; }
			public int ActionsField { get; set; }

			/// <summary>
			/// Fields must already be allocated and ActionsField must be a valid index. The first
			/// action replaces the field's content and later ones are appended after "&lt;br&gt;",
			/// so adding "A" and then "B" gives "A&lt;br&gt;B".
			/// </summary>
			public void AddAction( string inAction )
			{
				if( ActionCount == 0 )
				{
					Fields[ActionsField] = inAction;
				}
				else
				{
					Fields[ActionsField] = Fields[ActionsField] + "<br>" + inAction;
				}
				++ActionCount;
			}
		}

		/// <summary>
		/// eMathStart and eSum share the value 90, so once stored as a number the two names cannot
		/// be told apart.
		/// </summary>
		public enum EFieldUsage : int
		{
			eUnknown = 0,
			eActions = 1,
			eComments = 2,
			eDivision = 3,
			eEmployeeID = 10,
			eName = 11,
			eMathStart = 90,
			eSum = 90,
			eAverage = 91
		}
		private class OTAccum
		{
			public PrimaryKey Key { get; set; }
			public string Name { get; set; }
			public decimal OTWages { get; set; }
			public decimal OTHours { get; set; }
			public decimal RegWages { get; set; }
			public decimal RegHours { get; set; }
		}
		/// <summary>
		/// Examiners sort by Name. Comparing with anything that is not a PCS_Examiner returns -1.
		/// </summary>
		private class PCS_Examiner : IComparable
		{
			/// <summary>
			/// Builds a placeholder for a key that has no loaded details: its name is "Not
			/// Specified", its license is empty and both expiry dates are null.
			/// </summary>
			public PCS_Examiner( PrimaryKey inExaminerKey )
			{
				Key = inExaminerKey;
				Name = "Not Specified";
				License = "";
				LicenseExp = null;
				CertExp = null;
			}
			public PCS_Examiner( DataRow row )
			{
				Key = new PrimaryKey( row, "ExaminerKey", PrimaryKey.EOwner.eUnknown );
				Name = row["FullName"] as string;
				License = row["License"] as string;
				// The expiry columns are checked for null before unboxing, because casting a
				// DBNull to DateTime? would throw.
				LicenseExp = row.IsNull( "Exp" ) ? null : (DateTime?)row["Exp"];
				CertExp = row.IsNull( "CertExp" ) ? null : (DateTime?)row["CertExp"];
			}

			public PrimaryKey Key { get; set; }
			public string Name { get; set; }
			public string License { get; set; }
			public DateTime? LicenseExp { get; set; }
			public DateTime? CertExp { get; set; }
			public int ExamCount { get; set; }
			public double TotVideoLength { get; set; }
			public double TotPretestLength { get; set; }
			public double TotExamLength { get; set; }
			public double TotPosttestLength { get; set; }
			public double AvgVideoLength { get; set; }
			public double AvgPretestLength { get; set; }
			public double AvgExamLength { get; set; }
			public double AvgPosttestLength { get; set; }

			public int CompareTo( object obj )
			{
				PCS_Examiner? examiner = obj as PCS_Examiner;
				if( examiner == null )
				{
					return -1;
				}

				return Name.CompareTo( examiner.Name );
			}
			/// <summary>
			/// Works as get-or-add. When no examiner in the list has this key, a placeholder is
			/// created and added to the list passed in, so the caller's list grows and the same
			/// instance comes back on later calls.
			/// </summary>
			public static PCS_Examiner Find( PrimaryKey inExaminerKey, List<PCS_Examiner> examiners )
			{
				PCS_Examiner? e = examiners.Find( ( PCS_Examiner e ) =>
				{
					return e.Key == inExaminerKey;
				} );

				if( e == null )
				{
					e = new PCS_Examiner( inExaminerKey );
					examiners.Add( e );
				}
				return e;
			}
		}
		private class PCS_Location
		{
			/// <summary>
			/// Address starts as the site name and is replaced when an Address column is present.
			/// CRLF line breaks become &lt;br/&gt;, so "line one\r\nline two" ends up as "line
			/// one&lt;br/&gt;line two&lt;br/&gt;City, ST Zip". A null SiteKey leaves Key null.
			/// </summary>
			public PCS_Location( DataRow row )
			{
				Key = row.IsNull( "SiteKey" ) ? null : new PrimaryKey( row, "SiteKey", PrimaryKey.EOwner.eUnknown );
				Address = row["SiteName"] as string;
				if( !row.IsNull( "Address" ) )
				{
					Address = $"{row["Address"]}<br/>{row["City"]}, {row["State"]} {row["Zip"]}";
					Address = Address.Replace( "\r\n", "<br/>" );
				}
				Examiners = new List<PCS_Examiner>();
			}

			public PrimaryKey Key { get; set; }
			public string Address { get; set; }
			public int ExamCount { get; set; }
			public List<PCS_Examiner> Examiners { get; set; }

			/// <summary>
			/// An examiner whose key is already present is ignored, so each location lists each
			/// examiner key at most once.
			/// </summary>
			public void Add( PCS_Examiner examiner )
			{
				PCS_Examiner? e = Examiners.Find( ( PCS_Examiner t ) =>
				{
					return t.Key == examiner.Key;
				} );
				if( e == null )
				{
					Examiners.Add( examiner );
				}
			}
			/// <summary>
			/// The row is read only when no location with this key exists yet, in which case a new
			/// location is built from it and added to the list.
			/// </summary>
			public static PCS_Location Find( PrimaryKey inSiteKey, List<PCS_Location> locations, DataRow row )
			{
				PCS_Location? foundLocation = locations.Find( ( PCS_Location e ) =>
				{
					return e.Key == inSiteKey;
				} );
				if( foundLocation == null )
				{
					foundLocation = new PCS_Location( row );
					locations.Add( foundLocation );
				}
				return foundLocation;
			}
		}

		private class OpenPost
		{
			public PrimaryKey ASKey;
			public List<Employee.Supervisor> Supervisors;
			public Employee.Supervisor? RespondingSupervisor;
			public PrimaryKey? PreviousReport;
			public DateTime Start;
			public DateTime End;
			public PrimaryKey EmployeeKey;
			public string Employee;
			public string Assignment;
			public string Shift;
			public string Post;
			public string Site;
			public string Contract;
			public string Client;
			private bool _IsOpen = true;
			/// <summary>
			/// Reads false once RespondingSupervisor is set, whatever _IsOpen holds, so setting
			/// IsOpen to true does not reopen a post that has a responding supervisor.
			/// </summary>
			public bool IsOpen
			{
				get
				{
					return RespondingSupervisor == null && _IsOpen;
				}
				set
				{
					_IsOpen = value;
				}
			}
			/// <summary>
			/// Each post has its own log, created with the object.
			/// </summary>
			public StringBuilder Log = new StringBuilder();

			public override string ToString()
			{
				return $"{ASKey.Index} {Employee} {Start.ToShortTimeString()}-{End.ToShortTimeString()}";
			}
		}

		private class SDivMap
		{
			public MemoryStream MemStream;
			public PrimaryKey DivKey { get; set; }
			public string DivPrefix { get; set; }
			public TriggerResultSection Section { get; set; }
			public string EIN { get; set; }
			public string EmpName { get; set; }
			public string EmpAddr { get; set; }
			public string EmpCity { get; set; }
			public string EmpState { get; set; }
			public string EmpZip { get; set; }
		}

		protected class SLicenseType
		{
			public SLicenseType( string inName, PrimaryKey inKey, bool inReportExp, PrimaryKey inSupercededBy )
			{
				mName = inName;
				mKey = inKey;
				mReportExp = inReportExp;
				mSupercededBy = inSupercededBy;
			}

			public string mName;
			public PrimaryKey mKey;
			public bool mReportExp;
			public PrimaryKey mSupercededBy;
		}
		protected class EmpLicense
		{
			public PrimaryKey mLicKey;
			public SLicenseType mType;
			public DateTime mExp;
			public bool mHasExp;
			public bool mValid;
			public bool mChecked;
		}

		/// <summary>
		/// Only one of TestSeriesKey and SchPolyKey is set, depending on inTestSeries.
		/// </summary>
		private class UpcomingExam
		{
			public PrimaryKey? TestSeriesKey;
			public PrimaryKey? SchPolyKey;
			public PrimaryKey? PersonKey;
			public string FirstName;
			public string LastName;
			public string ExamType;
			public DateTime? ScheduledDate;
			public List<string> Contacts;

			public UpcomingExam( DataRow inRow, bool inTestSeries )
			{
				PrimaryKey key = new PrimaryKey( inRow, PrimaryKey.EOwner.eUnknown );
				if( inTestSeries )
				{
					TestSeriesKey = key;
					// The key is a fresh instance built from this row, so overwriting its Owner
					// affects only this exam.
					TestSeriesKey.Owner = PrimaryKey.EOwner.eTestSeries;
				}
				else
				{
					SchPolyKey = key;
					SchPolyKey.Owner = PrimaryKey.EOwner.eSchPolygraph;
				}
				if( !inRow.IsNull( "EmpKey" ) )
				{
					PersonKey = new PrimaryKey( inRow, "EmpKey", PrimaryKey.EOwner.eUnknown );
				}
				// For test series, FirstName and LastName must be non-null, or the casts throw.
				// For scheduled exams, each name falls back to its Sch column when null.
				// TestTypeName is always required.
				if( inTestSeries )
				{
					FirstName = (string)inRow["FirstName"];
					LastName = (string)inRow["LastName"];
				}
				else
				{
					if( !inRow.IsNull( "FirstName" ) )
					{
						FirstName = (string)inRow["FirstName"];
					}
					else
					{
						FirstName = (string)inRow["SchFirstName"];
					}
					if( !inRow.IsNull( "LastName" ) )
					{
						LastName = (string)inRow["LastName"];
					}
					else
					{
						LastName = (string)inRow["SchLastName"];
					}
				}
				ExamType = (string)inRow["TestTypeName"];
				if( inRow.IsNull( "DateTime" ) )
				{
					ScheduledDate = null;
				}
				else
				{
					ScheduledDate = (DateTime)inRow["DateTime"];
				}
			}
		}

		private class EmailMatchScore
		{
			public bool firstName;
			public bool lastName;
			public bool contact;
			public int AIScore;

			/// <summary>
			/// Adds 5 for each name match and 10 for a contact match to AIScore. With AIScore 0, a
			/// contact plus one name gives 15 and counts as a match, and both names alone give 10
			/// and do not. AIScore 5 plus both names also reaches 15.
			/// </summary>
			public int Value
			{
				get
				{
					int result = AIScore;

					if( firstName )
					{
						result += 5;
					}
					if( lastName )
					{
						result += 5;
					}
					if( contact )
					{
						result += 10;
					}
					return result;
				}
			}

			public bool IsMatch
			{
				get
				{
					return Value >= 15;
				}
			}

			public override string ToString()
			{
				return $"{nameof( firstName )}: {firstName}, {nameof( lastName )}: {lastName}, {nameof( contact )}: {contact}, {nameof( AIScore )}: {AIScore}, {nameof( Value )}: {Value}";
			}
		}
		private class PreppedPDF
		{
			public Syncfusion.Pdf.Parsing.PdfLoadedDocument PDF;
			public string[] TextContent;

			/// <summary>
			/// Text is extracted from every page once, at construction, and stored in page order,
			/// so later searches do not touch the PDF again.
			/// </summary>
			public PreppedPDF( PdfLoadedDocument pdf )
			{
				this.PDF = pdf;
				List<string> content = new();
				for( var i = 0; i < pdf.Pages.Count; i++ )
				{
					var extract = pdf.Pages[i].ExtractText();
					content.Add( extract );
				}
				TextContent = content.ToArray();
			}

			/// <summary>
			/// Matches whole words without regard to case, and the search text is escaped so regex
			/// characters match literally. For example, "Ann" matches "ann smith" but not
			/// "Annette". Null or empty text returns false.
			/// </summary>
			public bool ContainsText( string text )
			{
				if( String.IsNullOrEmpty( text ) )
				{
					// Bad input
					return false;
				}

				Regex reg = new Regex( $@"\b{Regex.Escape( text )}\b", RegexOptions.IgnoreCase );
				foreach( string c in this.TextContent )
				{
					// A page whose extracted text is null is skipped instead of passed to the
					// regex.
					if( (c != null) && (reg.IsMatch( c )) )
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Keeps the input order, and all page text is extracted here, so this call bears the
			/// full parsing cost for the list.
			/// </summary>
			public static List<PreppedPDF> FromPdfList( List<PdfLoadedDocument> pdfs )
			{
				List<PreppedPDF> result = new();
				foreach( PdfLoadedDocument pdf in pdfs )
				{
					result.Add( new PreppedPDF( pdf ) );
				}
				return result;
			}
		}

		private class EDExam
		{
			public PrimaryKey? EyeDetectKey { get; set; }
			public PrimaryKey? TestResultKey { get; set; }
			public PrimaryKey? TestSeriesKey { get; set; }
			public bool? Failed { get; set; }
			public string? customerID { get; set; }

			public string? queueStatus { get; set; }
			public DateTime? testFinished { get; set; }
			public string? testId { get; set; }
			public string? subjectId { get; set; }
			public string? testKey { get; set; }
			public string? testQueued { get; set; }
			public string? testScoreEye { get; set; }
			public string? testScoreGuidance { get; set; }
			public float? testScoreR1 { get; set; }
			public float? testScoreR2 { get; set; }
			public float? testScoreR3 { get; set; }
			public float? testScoreR4 { get; set; }

			public byte? testScoreReason { get; set; }
			public string? testScored { get; set; }
			public DateTime? testStarted { get; set; }
			public string? testStatus { get; set; }
			public string? testTzName { get; set; }
			public string? testTzOffset { get; set; }

			/// <summary>
			/// Returns testKey, which is null when it has not been set.
			/// </summary>
			public override string ToString()
			{
				return testKey;
			}
		}

		struct SMyTestData
		{
			public string examinee;
			public string requestor;
			public DataTable examinee_dt;
			public DataTable requestor_dt;
			public SelfTests.EScope scope;
			public DateTime? scheduleDate;
			public bool paid;
			public string password;
			public string ptsc;
			public string eac;
			public string testtype;
		}
	}
}
