/*
 * Represents a client's contract as a scheduling element, with optional start and end dates and an
 * optional division key. It also holds the enums and label helpers for contract status, type,
 * payment and options, and for polygraph exam status and options. LoadAll runs a single query for
 * several clients, restricted by contract type, by date overlap and by the user's permissions.
 * Load then distributes the rows to each client, adding every visible contract both to a result
 * list and to the client itself. AddHistoryEntry and AddHistoryEntry_Site each write one history
 * row stamped with the current user and the local time.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using HQ.Scheduling;

namespace HQ
{
	public class Contract : SchedulingElement
	{
		// Names in the contracts table (cPending names the parameter for the pending status)
		public const string TableName = "contracts";
		public const string cFK_Clients = "FK_Clients";
		public const string cFK_Divisions = "FK_Divisions";
		public const string cName = "Name";
		public const string cStatus = "Status";
		public const string cContractType = "ContractType";
		public const string cPending = "Pending";

		public enum EStatus
		{
			ePending = -1,
			eNormal = 0,
			eIndefinite = 1,
			eCompleted = 2,
			eTerminated = 3
		}

		/// <summary>
		/// LoadAll only accepts contracts whose type is eSecurity (0) or eOffice (254).
		/// </summary>
		public enum EContractType
		{
			eSecurity = 0,
			ePolygraph = 1,
			eBadging = 2,
			eTraining = 3,
			eVendor = 100,
			eClearedApplicants = 200,
			eOffice = 254,
			eUnknown = 255
		}

		/// <summary>
		/// Maps each status to its localized label; any value outside the enum gives "UNKNOWN".
		/// </summary>
		public static string Status(EStatus inStatus)
		{
			switch (inStatus)
			{
				case EStatus.ePending:
					return ContractsLocalization.s_Pending;
				case EStatus.eNormal:
					return ContractsLocalization.s_Active;
				case EStatus.eIndefinite:
					return ContractsLocalization.s_Indefinite;
				case EStatus.eCompleted:
					return ContractsLocalization.s_Completed;
				case EStatus.eTerminated:
					return ContractsLocalization.s_Terminated;
				default:
					return "UNKNOWN";
			}
		}

		public static string ContractType(EContractType inType)
		{
			switch (inType)
			{
				case EContractType.eSecurity:
					return ContractsLocalization.s_SecurityGuards;
				case EContractType.ePolygraph:
					return ContractsLocalization.s_Polygraph;
				case EContractType.eBadging:
					return ContractsLocalization.s_BackgroundChecks;
				case EContractType.eTraining:
					return ContractsLocalization.s_Training;
				case EContractType.eVendor:
					return ContractsLocalization.s_Vendor;
				case EContractType.eClearedApplicants:
					return "Cleared Applicants";
				case EContractType.eOffice:
					return ContractsLocalization.s_Office;
				default:
					return "<unknown>";
			}
		}


		public enum EPaymentBy
		{
			eUnknown = -1,
			eClient = 0,
			eExaminee = 1
		};

		public static string PaymentByString(EPaymentBy inPaymentBy)
		{
			switch (inPaymentBy)
			{
				case EPaymentBy.eUnknown:
					return ContractsLocalization.s_Unknown;
				case EPaymentBy.eClient:
					return ContractsLocalization.s_Client;
				case EPaymentBy.eExaminee:
					return ContractsLocalization.s_Examinee;
				default:
					return "<unknown>";
			}
		}

		/// <summary>
		/// The values are bit flags meant to be combined; ePrePay (0x03) is eMustPrepay |
		/// eCanPrepay.
		/// </summary>
		public enum EContractOptions
		{
			eNone = 0,
			eMustPrepay = 0x01,
			eCanPrepay = 0x02,
			eDoNotBillNoShows = 0x04,
			eDoNotBillCancellations = 0x08,
			eHideSSNs = 0x10,
			eRestrictSelfScheduling = 0x20,
			eRestrictNotifications = 0x40,
			eRestrictPriorExaminer = 0x80,
			eRestrictSMSNotifications = 0x100,
			eLimitDailyExams = 0x200,
			eCanUsePPT = 0x400,
			eNoTSExpiration = 0x800,

			ePrePay = 0x03		// Combination of the prepaid options
		};

		public static string ContractOptions(EContractOptions inOptions)
		{
			string options = "";
			if (EContractOptions.eMustPrepay == inOptions)
			{
				if (options.Length > 0) options += ", ";
				options += ContractsLocalization.s_PrePayReq;
			}

			if (EContractOptions.eCanPrepay == inOptions)
			{
				if (options.Length > 0) options += ", ";
				options += ContractsLocalization.s_PrePayOpt;
			}

			return options;
		}

		/// <summary>
		/// Each date stays null when its column is null in the row.
		/// </summary>
		private System.Nullable<DateTime> mStartDate;
		private System.Nullable<DateTime> mEndDate;

		/// <summary>
		/// Builds an empty contract with no key and no owner.
		/// </summary>
		public Contract()
			: base((PrimaryKey)null, "Name", null)
		{
		}

		/// <summary>
		/// Optional columns are read only when they are not null; DivisionKey is set only when the
		/// row has a division.
		/// </summary>
		protected Contract(DataRow inRow, ConnMgr inConnMgr, ArrayList inPerms, Client inOwner)
			: base(inRow, "Name", inOwner)
		{
			if (!inRow.IsNull("StartDate"))
				mStartDate = (DateTime)inRow["StartDate"];
			if (!inRow.IsNull("EndDate"))
				mEndDate = (DateTime)inRow["EndDate"];
			if (!inRow.IsNull("FK_Divisions"))
				DivisionKey = new PrimaryKey(inRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
		}

		public DateTime? StartDate
		{
			get { return mStartDate; }
		}

		public DateTime? EndDate
		{
			get { return mEndDate; }
		}

		/// <summary>
		/// These wrappers pass FK_Contracts as the column that links requirement and restriction
		/// rows to a contract.
		/// </summary>
		public static DataTable LoadAllRequirements(ConnMgr inConnMgr)
		{
			return LoadAllRequirements(inConnMgr, "FK_Contracts");
		}

		public void LoadRequirements(DataTable inDT)
		{
			LoadRequirements(inDT, "FK_Contracts");
		}

		public static DataTable LoadAllRestrictions(ConnMgr inConnMgr)
		{
			return LoadAllRestrictions(inConnMgr, "FK_Contracts");
		}

		public void LoadRestrictions(DataTable inDT, ArrayList inEmployees)
		{
			LoadRestrictions(inDT, "FK_Contracts", inEmployees);
		}

		public void Add(Site inElement)
		{
			Elements.Add(inElement);
		}

		// This loads ALL contracts for a Client into the Client OWNER
		public static ArrayList LoadAll(ConnMgr inConnMgr, ArrayList inPerms, ArrayList inOwners, DateTime inStartDate, DateTime inEndDate)
		{
			// With no clients there is nothing to match, so no query is run.
			if (0 == inOwners.Count) return new ArrayList(0);

			// The two date tests check that the contract's period overlaps the requested range.
			// For a range from day 10 to day 20, a contract starting on day 15 with no end date
			// passes, and one that ended on day 5 fails. Rows with no start date never pass.
			string sql = "SELECT contracts.PK_Index, contracts.Name, contracts.FK_Clients, contracts.FK_Divisions, contracts.StartDate, contracts.EndDate " +
						"FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
						"WHERE (ContractType=@ContractType1 OR ContractType=@ContractType2) " +
						"   AND (StartDate IS NOT NULL AND StartDate<=@StartDate) " +
						"   AND (EndDate IS NULL OR EndDate>=@EndDate)";

			// Builds an extra OR clause from the permissions; it is appended only if at least one
			// permission names a contract, client or division.
			bool first = true;
			bool contract_perms = false;
			string div_perms = " AND (";
			if (null != inPerms)
			{
				foreach (Permission perm in inPerms)
				{
					// A permission for all divisions stops the loop and discards whatever clause
					// was built, so the query returns contracts of every client.
					if (perm.AllDivisions)
					{
						contract_perms = false;
						break;
					}

					if (null != perm.Contract)
					{
						if (!first) div_perms += " OR ";
						first = false;
						div_perms += "contracts.PK_Index=" + perm.Contract.Index;
						contract_perms = true;
					}
					else if (null != perm.Client)
					{
						if (!first) div_perms += " OR ";
						first = false;
						div_perms += "contracts.FK_Clients=" + perm.Client.Index;
						contract_perms = true;
					}
					else if (null != perm.Division)
					{
						if (!first) div_perms += " OR ";
						first = false;
						div_perms += "contracts.FK_Divisions=" + perm.Division.Index;
						contract_perms = true;
						// A division permission matches a contract filed under that division or a
						// contract whose client belongs to it.
						div_perms += " OR clients.FK_Divisions=" + perm.Division.Index;
					}
				}
			}
			// For permissions on contract 5 and division 2 the tail reads " AND
			// (contracts.PK_Index=5 OR contracts.FK_Divisions=2 OR clients.FK_Divisions=2) ORDER
			// BY NAME".
			if (contract_perms)
				sql += div_perms + ") ORDER BY NAME";
			else
				sql += " ORDER BY NAME";

			Query query = new Query(inConnMgr, sql, "contracts", false);
			// The parameters are crossed on purpose for the overlap test: the start column is
			// compared with the end of the range, and the end column with its start.
			query.AddInputParameter("@StartDate", inEndDate);
			query.AddInputParameter("@EndDate", inStartDate);
			query.AddInputParameter("@ContractType1", (int)EContractType.eSecurity);
			query.AddInputParameter("@ContractType2", (int)EContractType.eOffice);
			DataTable dt = query.Run();
			query.Close();

			ArrayList ret = new ArrayList();
			// One result table serves every client; Load picks out each client's rows.
			foreach (Client owner in inOwners)
			{
				Load(ret, dt, inConnMgr, inPerms, owner);
			}
			return ret;
		}

		// This loads the contracts for a Client into the Client OWNER
		public static void Load(ArrayList ioElements, DataTable inDT, ConnMgr inConnMgr, ArrayList inPerms, Client inOwner)
		{
			// Takes the rows belonging to this client and keeps only those the permissions allow
			// to be viewed, passing the row's division key, or null, to the check. Each kept
			// contract is appended to ioElements and added to the client.
			foreach (DataRow row in inDT.Rows)
			{
				if (inOwner.Key == (long)row["FK_Clients"])
				{
					PrimaryKey divKey = (row.IsNull("FK_Divisions")) ? null : new PrimaryKey(row, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
					if (Permission.CheckPermission(Permission.EPermissions.eView, inPerms,
							new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), inOwner, PrimaryKey.EOwner.eContract, divKey))
					{
						Contract contract = new Contract(row, inConnMgr, inPerms, inOwner);
						ioElements.Add(contract);
						inOwner.Add(contract);
					}
				}
			}
		}

		/// <summary>
		/// Same date overlap as LoadAll for a single client, without the type filter. The
		/// permission test below runs on each row instead of being built into the SQL.
		/// </summary>
		public static ArrayList Load(ConnMgr inConnMgr, ArrayList inPerms, Client inOwner, DateTime inStartDate, DateTime inEndDate)
		{
			ArrayList contracts = new ArrayList();

			string sql;
			sql = "SELECT PK_Index, Name, FK_Divisions, StartDate, EndDate FROM contracts WHERE FK_Clients=@FK_Clients" +
					"   AND (StartDate IS NOT NULL AND StartDate<=@StartDate) " +
					"   AND (EndDate IS NULL OR EndDate>=@EndDate)";
			sql += " ORDER BY Name";
			Query query = new Query(inConnMgr, sql, "contracts", false);
			query.AddInputParameter("@StartDate", inEndDate);
			query.AddInputParameter("@EndDate", inStartDate);
			query.AddInputParameter("@FK_Clients", inOwner.Key);
			DataTable dt = query.Run();
			query.Close();

			foreach (DataRow row in dt.Rows)
			{
				PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
				// Only permissions with the view bit count. A permission naming a contract matches
				// that contract only. Otherwise a client permission is tried, then a division
				// permission, then the all-divisions flag; a permission that names a level and
				// misses does not fall through to the next level.
				foreach (Permission perm in inPerms)
				{
					if (0 != (perm.Perms & Permission.EPermissions.eView))
					{
						bool match = null != perm.Contract && perm.Contract == key;
						if (!match && null == perm.Contract)
						{
							Client client = (Client)inOwner;
							match = null != perm.Client && perm.Client == client.Key;
							if (!match && null == perm.Client)
							{
								// The client's owner must be a Division for this cast to succeed.
								Division division = (Division)client.Owner;
								match = null != perm.Division && perm.Division == division.Key;
								if (!match && null == perm.Division)
									match = perm.AllDivisions;
							}
						}
						if (match)
						{
							Contract contract = new Contract(row, inConnMgr, inPerms, inOwner);
							contracts.Add(contract);
							inOwner.Add(contract);
							// Stops at the first matching permission so each row is added only
							// once.
							break;
						}
					}
				}
			}
			return contracts;
		}

		public enum EPolyExamStatus
		{
			eInactive = 0,
			eActive = 1
		}

		/// <summary>
		/// Gives the label for a polygraph exam status; values outside the enum give "unknown".
		/// </summary>
		public static string Status(EPolyExamStatus inStatus)
		{
			switch (inStatus)
			{
				case EPolyExamStatus.eInactive: return ContractsLocalization.s_Inactive;
				case EPolyExamStatus.eActive: return ContractsLocalization.s_Active;
			}
			return "unknown";
		}
		
		public enum EPolyExamOptions
		{
			eNone = 0,
			eSendFinalized = 0x02,
			eSendReviewed = 0x04,
			eRestricted = 0x08,
			eUseAutomation = 0x10,
			eAutomatePretest = 0x20,
			eAutomateFinalize = 0x40,
			eAutomateReview = 0x80,
			eSendReportToExaminee = 0x100
		}

		/// <summary>
		/// Lists labels only for eSendFinalized, eSendReviewed and eRestricted, joined by ", ";
		/// other bits are ignored. For 0x0C (eSendReviewed | eRestricted) the result is the
		/// reviewed label followed by the restricted label.
		/// </summary>
		public static string Options(EPolyExamOptions inOptions)
		{
			string options = "";
			if (0 != (inOptions & EPolyExamOptions.eSendFinalized))
			{
				if (options.Length > 0) options += ", ";
				options += ContractsLocalization.s_SendFinal;
			}
			if (0 != (inOptions & EPolyExamOptions.eSendReviewed))
			{
				if (options.Length > 0) options += ", ";
				options += ContractsLocalization.s_SendReviewed;
			}
			if (0 != (inOptions & EPolyExamOptions.eRestricted))
			{
				if (options.Length > 0) options += ", ";
				options += ContractsLocalization.s_SendResticted;
			}

			return options;
		}

		/// <summary>
		/// Inserts one history row for the contract, recording the connection's user, the event
		/// code, the text fields and DateTime.Now, which is local time.
		/// </summary>
		public static void AddHistoryEntry(PrimaryKey inContractKey, ConnMgr inConnMgr, HQ.Client.EEvents inEvent, string inDescr, string inComment)
		{
			string sql;
			sql = "INSERT history SET FK_Users=@FK_Users, FK_Contracts=@FK_Contracts, Event=@Event, Descr=@Descr, Date=@Date, Comment=@Comment";
			NonQuery query = new NonQuery(inConnMgr, sql);
			query.AddInputParameter("@FK_Users", inConnMgr.UserKey.Index);
			query.AddInputParameter("@FK_Contracts", inContractKey.Index);
			query.AddInputParameter("@Event", (int)inEvent);
			query.AddInputParameter("@Descr", inDescr);
			query.AddInputParameter("@Date", DateTime.Now);
			query.AddInputParameter("@Comment", inComment);
			query.Run();
			query.Close();
		}

		/// <summary>
		/// Same as AddHistoryEntry, but the row is linked through FK_Sites to a site instead of a
		/// contract.
		/// </summary>
		public static void AddHistoryEntry_Site(PrimaryKey inSiteKey, ConnMgr inConnMgr, HQ.Client.EEvents inEvent, string inDescr, string inComment)
		{
			string sql;
			sql = "INSERT history SET FK_Users=@FK_Users, FK_Sites=@FK_Sites, Event=@Event, Descr=@Descr, Date=@Date, Comment=@Comment";
			NonQuery query = new NonQuery(inConnMgr, sql);
			query.AddInputParameter("@FK_Users", inConnMgr.UserKey.Index);
			query.AddInputParameter("@FK_Sites", inSiteKey.Index);
			query.AddInputParameter("@Event", (int)inEvent);
			query.AddInputParameter("@Descr", inDescr);
			query.AddInputParameter("@Date", DateTime.Now);
			query.AddInputParameter("@Comment", inComment);
			query.Run();
			query.Close();
		}
	}
}
