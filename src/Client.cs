/*
 * Holds the client record's column names, its type, status, classification and event codes with
 * their display strings, and the code that loads clients into their owning divisions. LoadAll runs
 * one query over clients joined to contracts that overlap a date range, narrowed by the caller's
 * permissions, and then hands the same result table to Load once per owner division. Load decides
 * for each row whether it belongs to that division, checks view permission, and builds each client
 * once in the shared result list while adding it to every division that accepts it. A second Load
 * overload reads one division's active clients directly. Events are written through a history
 * insert or ActionSys.Event, and ClientListItem with ClientItemComparer let a ListView sort
 * clients by a column.
 */
using System;
using System.Collections;

using System.Data;

using System.Collections.Generic;

using System.Windows.Forms;
using HQ.Scheduling;

namespace HQ
{
	/////////////////////////////////////////////////
	//	
	//	This is an overview class for a client
	//
	/////////////////////////////////////////////////

	public class Client : HQ.Scheduling.SchedulingElement
	{
		// Names in the clients table
		public const string TableName = "clients";
		/// <summary>
		/// The constructor and the queries below spell several of these column names as literal
		/// strings, so renaming a column means changing both places.
		/// </summary>
		public const string cPK_Index = "PK_Index";
		public const string cName = "Name";
		public const string cStatus = "Status";
		public const string cFK_Divisions = "FK_Divisions";
		public const string cClassification = "Classification";

		/// <summary>
		/// AsString turns each of these five values into a translated display name.
		/// </summary>
		public enum EType : int
		{
			eCommercial = 0,
			eLocalGovernment = 1,
			eStateGovernment = 2,
			eFederalGovernment = 3,
			eForeignGovernment = 4
		};

		/// <summary>
		/// The gaps between values leave room for new states; the value is stored as an int in the
		/// Status column, and the per-division Load selects only eActive (200).
		/// </summary>
		public enum EStatus : int
		{
			eSetup = 0,
			ePending = 100,
			eActive = 200,
			eHolding = 250,
			eInactive = 300
		};

		/// <summary>
		/// Classification turns this into text without translation, unlike the other enums.
		/// </summary>
		public enum EClassification : int
		{
			eClient = 0,
			eVendor = 100
		};

		/// <summary>
		/// Values are stored as ints in the history Event column; eReceivedItem,
		/// ePolygraphCompleted and ePolygraphReviewed have no case in EventMessage and so come back
		/// as "Unknown event".
		/// </summary>
		public enum EEvents : int
		{
			eUnknown = 0,
			eOther = 1,
			eComment = 2,
			eReceivedItem = 300,
			eCheckedOutEquipment = 350,
			eCheckedInEquipment = 360,
			
			eAccountCreated = 400,
			eAccountModified = 401,
			eRegistrationRequest = 402,
			
			eProposalCreated = 1000,
			eProposalVariationCreated = 1001,
			eProposalChanged = 1002,
			
			eBadgeAuthorizationGranted = 2000,
			eBadgeAuthorizationDenied = 2001,
			eBadgeCompleted = 2002,
			
			ePolygraphCompleted = 2050,
			ePolygraphReviewed = 2051,
			
			eContractCreated = 2090,
			eContractUpdated = 2091,
			eContractPendingNotice = 2099,
			eContractStartUpNotice = 2100,
			eContractEndingNotice = 2101,
			eContractExpirationNotice = 2102,
			eContractDataErrorNotice = 2103,
			ePostStartUpNotice = 2104,
			ePostEndingNotice = 2105,
			eSiteStartUpNotice = 2106,
			eSiteEndingNotice = 2107,
			eInvalidPayrates = 2110,
		};

		/// <summary>
		/// Each case passes the enum value and its English name to TranslateInternal; a value
		/// outside the five members, such as (EType)7, returns the untranslated "Unknown".
		/// </summary>
		public static string AsString(EType inType)
		{
			switch (inType)
			{
				case EType.eCommercial:
					return CTranslator.TranslateInternal<Client.EType>(Client.EType.eCommercial, "Commercial", null);
				case EType.eLocalGovernment:
					return CTranslator.TranslateInternal<Client.EType>(Client.EType.eLocalGovernment, "Local Government", null);
				case EType.eStateGovernment:
					return CTranslator.TranslateInternal<Client.EType>(Client.EType.eStateGovernment, "State Government", null);
				case EType.eFederalGovernment:
					return CTranslator.TranslateInternal<Client.EType>(Client.EType.eFederalGovernment, "Federal Government", null);
				case EType.eForeignGovernment:
					return CTranslator.TranslateInternal<Client.EType>(Client.EType.eForeignGovernment, "Foreign Government", null);
			}

			return "Unknown";
		}

		/// <summary>
		/// ePending is shown as "Prospective", not "Pending"; an undefined status value returns the
		/// untranslated "Error".
		/// </summary>
		public static string Status(EStatus inStatus)
		{
			switch (inStatus)
			{
				case EStatus.eSetup:
					return CTranslator.TranslateInternal<Client.EStatus>(Client.EStatus.eSetup, "Setup", null);
				case EStatus.ePending:
					return CTranslator.TranslateInternal<Client.EStatus>(Client.EStatus.ePending, "Prospective", null);
				case EStatus.eActive:
					return CTranslator.TranslateInternal<Client.EStatus>(Client.EStatus.eActive, "Active", null);
				case EStatus.eHolding:
					return CTranslator.TranslateInternal<Client.EStatus>(Client.EStatus.eHolding, "Holding", null);
				case EStatus.eInactive:
					return CTranslator.TranslateInternal<Client.EStatus>(Client.EStatus.eInactive, "Inactive", null);
			}

			return "Error";
		}

		public static string Classification(EClassification inClas)
		{
			switch (inClas)
			{
				case EClassification.eClient:
					return "Client";
				case EClassification.eVendor:
					return "Vendor";
			}

			return "Error";
		}

		/// <summary>
		/// Maps each handled event to translated text; events without a case fall through to the
		/// fixed "Unknown event".
		/// </summary>
		public static string EventMessage(EEvents inEvent)
		{
			switch (inEvent)
			{
				case EEvents.eComment:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eComment, "Comment", null);
				case EEvents.eOther:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eOther, "Other", null);
				case EEvents.eUnknown:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eUnknown, "Unknown", null);
				case EEvents.eCheckedInEquipment:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eCheckedInEquipment, "Checked-In Equipment", null);
				case EEvents.eCheckedOutEquipment:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eCheckedOutEquipment, "Checked-Out Equipment", null);
				case EEvents.eAccountCreated:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eAccountCreated, "Account Created", null);
				case EEvents.eAccountModified:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eAccountModified, "Account Modified", null);
				case EEvents.eRegistrationRequest:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eRegistrationRequest, "Registration Request", null);
				case EEvents.eProposalChanged:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eProposalChanged, "Proposal Changed", null);
				case EEvents.eProposalCreated:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eProposalCreated, "Proposal Created", null);
				case EEvents.eProposalVariationCreated:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eProposalVariationCreated, "Proposal Variation Created", null);
				case EEvents.eBadgeAuthorizationDenied:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eBadgeAuthorizationDenied, "Badge Auth Denied", null);
				case EEvents.eBadgeAuthorizationGranted:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eBadgeAuthorizationGranted, "Badge Auth Granted", null);
				case EEvents.eBadgeCompleted:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eBadgeCompleted, "Badge Completed", null);
				case EEvents.eContractCreated:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eContractCreated, "Contract Created", null);
				case EEvents.eContractUpdated:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eContractUpdated, "Contract Updated", null);
				case EEvents.eContractEndingNotice:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eContractEndingNotice, "Contract Ending", null);
				case EEvents.eContractPendingNotice:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eContractPendingNotice, "Pending Contracts", null);
				case EEvents.eContractStartUpNotice:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eContractStartUpNotice, "Contract Starting", null);
				case EEvents.eContractExpirationNotice:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eContractExpirationNotice, "Contract Expiration", null);
				case EEvents.eContractDataErrorNotice:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eContractDataErrorNotice, "Contract Error", null);
				case EEvents.ePostStartUpNotice:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.ePostStartUpNotice, "Post Starting", null);
				case EEvents.ePostEndingNotice:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.ePostEndingNotice, "Post Ending", null);
				case EEvents.eSiteStartUpNotice:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eSiteStartUpNotice, "Site Starting", null);
				case EEvents.eSiteEndingNotice:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eSiteEndingNotice, "Site Ending", null);
				case EEvents.eInvalidPayrates:
					return CTranslator.TranslateInternal<Client.EEvents>(Client.EEvents.eInvalidPayrates, "Invalid Payrates", null);
			}

			return "Unknown event";
		}

		/// <summary>
		/// Protected, so instances come only from the Load methods here; the base class reads the
		/// row's Name column, and the row must also hold FK_Divisions for DivisionKey.
		/// </summary>
		protected Client( DataRow inRow, ConnMgr inConnMgr, Division inOwner )
		: base( inRow, "Name", inOwner )
		{
			DivisionKey = new PrimaryKey( inRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown );
		}

		/// <summary>
		/// Passes the clients foreign-key column name to the base class's restriction loader.
		/// </summary>
		public static DataTable LoadAllRestrictions( ConnMgr inConnMgr )
		{
			return LoadAllRestrictions( inConnMgr, "FK_Clients" );
		}

		/// <summary>
		/// Same column name as LoadAllRestrictions, so the two calls agree on how restriction rows
		/// link to clients.
		/// </summary>
		public void LoadRestrictions( DataTable inDT, ArrayList inEmployees )
		{
			LoadRestrictions( inDT, "FK_Clients", inEmployees );
		}

		/// <summary>
		/// Appends the contract to this client's Elements with no duplicate check.
		/// </summary>
		public void Add( Contract inElement )
		{
			Elements.Add( inElement );
		}

		/// <summary>
		/// Returns an empty list without querying when there are no owners, and otherwise returns
		/// every client built for any of the owners.
		/// </summary>
		public static ArrayList LoadAll(ConnMgr inConnMgr, ArrayList inPerms, ArrayList inOwners, DateTime inStartDate, DateTime inEndDate)
		{
			if (inOwners.Count == 0) return new ArrayList(0);
			string sql = "SELECT DISTINCT clients.PK_Index, clients.Name, clients.FK_Divisions,contracts.FK_Divisions AS ContractDiv " +
				"FROM clients INNER JOIN contracts ON contracts.FK_Clients=clients.PK_Index " +
				"WHERE (contracts.ContractType=@ContractType1 OR contracts.ContractType=@ContractType2) " +
				"   AND (contracts.StartDate IS NOT NULL AND contracts.StartDate<=@StartDate) " +
				"   AND (contracts.EndDate IS NULL OR contracts.EndDate>=@EndDate)";
			// sw puts " OR " only before the second and later terms; found records whether any
			// permission term was added at all.
			bool sw = true;
			bool found = false;
			string extra = " AND (";
			if (inPerms != null)
			{
				foreach (Permission p in inPerms)
				{
					if (p.Client != null)
					{
						if (!sw) extra += " OR ";
						sw = false;
						// A client permission narrows the result to that one client index.
						extra += "clients.PK_Index=" + p.Client.Index.ToString();
						found = true;
					}
					else if (p.Division != null)
					{
						if (!sw) extra += " OR ";
						sw = false;
						// A division permission matches clients of that division and also clients
						// whose contract belongs to it.
						extra += "clients.FK_Divisions=" + p.Division.Index.ToString();
						found = true;

						// Handle Contractors
						extra += " OR contracts.FK_Divisions=" + p.Division.Index.ToString();
					}
					else if (p.AllDivisions)
					{
						// An all-divisions permission discards every term gathered so far and
						// stops the loop, so the query runs unfiltered; a null permission list
						// also leaves it unfiltered.
						found = false;
						break;
					}
				}
			}
			// The closing parenthesis matches the " AND (" that extra starts with.
			if (found) sql += extra + ") ORDER BY NAME";
			else	sql += " ORDER BY NAME";
			Query qy = new Query(inConnMgr, sql, "clients", false);
			qy.AddInputParameter("@ContractType1", 0);
			qy.AddInputParameter("@ContractType2", 254);
			// The window end is bound to @StartDate and the window start to @EndDate, so a
			// contract qualifies when it overlaps the window: for a window of days 10 to 20, a
			// contract starting on day 15 with no end date qualifies.
			qy.AddInputParameter("@StartDate", inEndDate);
			qy.AddInputParameter("@EndDate", inStartDate);
			DataTable dt = qy.Run();
			qy.Close();

			// All owners share this one list, so a client accepted by two divisions is built once
			// but added to both.
			ArrayList elements = new ArrayList();
			foreach (Division div in inOwners)
			{
				Load(elements, dt, inConnMgr, inPerms, div );
			}
			return elements;
		}

		public static void Load(ArrayList ioElements, DataTable inDT, ConnMgr inConnMgr, ArrayList inPerms, Division inOwner)
		{
			// Counts the sites under this client's contracts that belong to the owner division; it
			// is built once and reset for each row that needs it.
			string subQuerySQL = "SELECT COUNT(*)" +"FROM sites INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +"WHERE FK_Clients=@FK_Clients AND sites.FK_Divisions=@FK_Divisions";
			Query subQuery = new Query(inConnMgr, subQuerySQL, "sites", false);

			foreach (DataRow row in inDT.Rows)
			{
				bool isContractor = !row.IsNull("ContractDiv");
				bool curDivComp = true;
				// A row with no contract division is accepted when the client's own division is
				// the owner.
				if (!isContractor) curDivComp = inOwner.Key == (long)row["FK_Divisions"];
				if (isContractor && !curDivComp) curDivComp = inOwner.Key == (long)row["ContractDiv"];

				if (!curDivComp)
				{
					// A row not yet accepted is still accepted if the client has at least one site
					// in the owner division.
					subQuery.Reset(subQuerySQL);
					subQuery.AddInputParameter("@FK_Clients", row["PK_Index"]);
					subQuery.AddInputParameter("@FK_Divisions", inOwner.Key);
					DataTable temp = subQuery.Run();

					// COUNT(*) returns one row with one column, read here as a long.
					curDivComp = (long)temp.Rows[0][0] > 0;
				}

				if (curDivComp)
				{
					PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

					// Only clients the permissions let the user view for this division are kept.
					if (Permission.CheckPermission(Permission.EPermissions.eView, inPerms, key, inOwner, PrimaryKey.EOwner.eClient, (PrimaryKey)null))
					{
						Client client = null;
						// The same client can appear in several rows, one per distinct contract
						// division, so an existing Client is reused by key instead of being
						// created again.
						foreach (Client client1 in ioElements)
						{
							if (client1.Key == (long)row["PK_Index"])
							{
								client = client1;
								break;
							}
						}
						if (client == null)
						{
							// A new client is built with the first division that accepts it as its
							// owner.
							client = new Client(row, inConnMgr, inOwner);
							ioElements.Add(client);
						}

						bool hasClient = false;
						// Stops the client being added to the same division twice when several of
						// its rows match.
						foreach (Client c in inOwner.Elements)
						{
							if (c.Key == client.Key)
							{
								hasClient = true;
								break;
							}
						}

						if (!hasClient) inOwner.Add(client);
					}
				}
			}
			// The site-count query is closed only after every row has been handled.
			subQuery.Close();
		}

		// Warning: Only call this after Permission.LoadAll() and Division.LoadAll
		public static	ArrayList	Load( ConnMgr inConnMgr, ArrayList inPerms, Division inOwner )
		{
			ArrayList		elements = new ArrayList();

			// Unlike LoadAll, this reads only active clients stored directly under the owner
			// division, with no date or contract test.
			string			sql = "SELECT PK_Index,Name FROM clients WHERE Status=@Status AND FK_Divisions=@FK_Divisions";
			sql += " ORDER BY Name";
			Query			qy = new Query( inConnMgr, sql, "clients", false );
			qy.AddInputParameter( "@Status", (int)EStatus.eActive );
			qy.AddInputParameter( "@FK_Divisions", inOwner.Key );
			DataTable		dt = qy.Run();
			qy.Close();
            foreach (DataRow row in dt.Rows)
            {
                PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

                foreach (Permission p in inPerms)
                {
                    // A permission for one client matches only that client; when it names a
                    // different client, its division and all-divisions settings are not checked.
                    bool ok = (p.Client != null && p.Client == key);
                    if (!ok && p.Client == null)
                    {
                        Division d = inOwner;
                        // A permission with no client matches when its division is the owner's
                        // division, and failing that, when it grants all divisions.
                        ok = (p.Division != null && p.Division == d.Key);
                        if (!ok && p.Division == null)
                        {
                            ok = p.AllDivisions;
                        }
                    }
                    if (ok)
                    {
                        Client c = new Client(row, inConnMgr, inOwner);
                        elements.Add(c);
                        inOwner.Add(c);
                        break;
                    }
                }
            }

			return elements;
		}

		// Record and event, including the current user
		public static void		AddHistoryEntry( PrimaryKey inKey, ConnMgr inConnMgr, EEvents inEvent, string inDescr, string inComment )
		{
			// Note that I don't use a StoredProcedure, since the parameters change between events
			string			sql = "INSERT history SET FK_Users=@FK_Users, FK_Clients=@FK_Clients, Event=@Event, Descr=@Descr, Date=@Date, Comment=@Comment";
			// The user comes from the connection's UserKey, and the date is the local DateTime.Now
			// when the row is written.
			NonQuery		qy = new NonQuery( inConnMgr, sql );
			qy.AddInputParameter( "@FK_Users", inConnMgr.UserKey.Index );
			qy.AddInputParameter( "@FK_Clients", inKey.Index );
			qy.AddInputParameter( "@Event", (int)inEvent );
			qy.AddInputParameter( "@Descr", inDescr );
			qy.AddInputParameter( "@Date", DateTime.Now );
			qy.AddInputParameter( "@Comment", inComment );
			qy.Run();
			qy.Close();
		}

		public static void		RecordEvent( PrimaryKey inKey, ConnMgr inConnMgr, EEvents inEvent, DateTime inStartDate, DateTime inEndDate  )
		{
			// Each overload builds an event for the client key and saves it at once; this one also
			// sets the start and end dates.
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event( inEvent, inKey );
			lEvent.StartDate = inStartDate;
			lEvent.EndDate = inEndDate;
			lEvent.Save( inConnMgr );
		}

		public static void		RecordEvent( PrimaryKey inKey, ConnMgr inConnMgr, EEvents inEvent )
		{
			// Saves the event with only its type and client key set.
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event( inEvent, inKey );
			lEvent.Save( inConnMgr );
		}

		public static void		RecordEvent( PrimaryKey inKey, ConnMgr inConnMgr, EEvents inEvent, PrimaryKey inItemKey )
		{
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event( inEvent, inKey );
			// A null item key is stored with an unknown owner instead of reading Owner from the
			// null key.
			lEvent.SetForeignKey( inItemKey, inItemKey == null ? PrimaryKey.EOwner.eUnknown : inItemKey.Owner );
			lEvent.Save( inConnMgr );
		}

		public static void		RecordEvent( PrimaryKey inKey, ConnMgr inConnMgr, Client.EEvents inEvent, string inComment )
		{
			HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event( inEvent, inKey );
			// The comment is set on the event before it is saved.
			lEvent.Comments = inComment;
			lEvent.Save( inConnMgr );
		}
	}

	/// <summary>
	/// A ListView row that carries the client's key beside its display columns.
	/// </summary>
	public class ClientListItem : ListViewItem
	{
		PrimaryKey mKey;

		public ClientListItem(PrimaryKey inKey, string[] inItems)
			:base(inItems)
		{
			mKey = inKey;
		}

		public PrimaryKey Key
		{
			get { return mKey; }
		}
	};

	public class ClientItemComparer : IComparer
	{
		/// <summary>
		/// The index of the sub-item column to sort on; it must exist on every compared row.
		/// </summary>
		protected int mColumn;

		public ClientItemComparer(int inColumn)
		{
			mColumn = inColumn;
		}

		public int Compare(Object x, Object y)
		{
			var xi = x as ClientListItem;
			var yi = y as ClientListItem;

			// Compares the chosen column's text case-insensitively; ties on column 0 are broken by
			// column 1, so rows sorted on column 0 need at least two sub-items.
			int diff = String.Compare(xi.SubItems[mColumn].Text, yi.SubItems[mColumn].Text, true);
			if (diff == 0 && mColumn == 0)
			{
				diff = String.Compare(xi.SubItems[1].Text, yi.SubItems[1].Text, true);
			}

			return diff;
		}
	}
}
