using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Implements the primary key for an HQ record
	/// </summary>
	public class PrimaryKey
	{
		// Note On Owners:
		// This value is updated in a variety of places.  If you add new
		// owners please make sure you add it to OwnerName and the database
		// procedure CreatePrimaryKey.

		/// <summary>
		/// This enumerates the HQ owner objects.  It is useful for
		/// storing or manipulation PrimaryKeys.
		/// </summary>
		public enum EOwner
		{
			/// <summary>
			/// The object owner is unknown or ambiguous.
			/// </summary>
			eUnknown = 0,
			/// <summary>
			/// The PrimaryKey is an Employee
			/// </summary>
			eEmployee = 1,
			/// <summary>
			/// The PrimaryKey is a Client
			/// </summary>
			eClient = 2,
			/// <summary>
			/// The PrimaryKey is a Contract
			/// </summary>
			eContract = 3,
			/// <summary>
			/// The PrimaryKey is a Site
			/// </summary>
			eSite = 4,
			/// <summary>
			/// The PrimaryKey is a Post
			/// </summary>
			ePost = 5,
			/// <summary>
			/// The PrimaryKey is a Shift
			/// </summary>
			eShift = 6,
			/// <summary>
			/// The PrimaryKey is a Assignment
			/// </summary>
			eAssignment = 7,
			/// <summary>
			/// The PrimaryKey is a Actual Shift
			/// </summary>
			eActualShift = 97,
			/// <summary>
			/// The PrimaryKey is a TestSeries
			/// </summary>
			eTestSeries = 8,
			/// <summary>
			/// The PrimaryKey is a User
			/// </summary>
			eUser = 9,
			/// <summary>
			/// The PrimaryKey is a Division
			/// </summary>
			eDivision = 10,
			/// <summary>
			/// The PrimaryKey is a LMEmp
			/// </summary>
			eLMEmp = 11,
			/// <summary>
			/// The PrimaryKey is a CallNoteType
			/// </summary>
			eCallNoteType = 12,
			/// <summary>
			/// The PrimaryKey is a ProposalVar
			/// </summary>
			eProposalVar = 13,
			/// <summary>
			/// The PrimaryKey is a ProposalType
			/// </summary>
			eProposalType = 14,
			/// <summary>
			/// The PrimaryKey is a Door
			/// </summary>
			eDoor = 15,
			/// <summary>
			/// The PrimaryKey is a Credential
			/// </summary>
			eCredential = 16,
			/// <summary>
			/// The PrimaryKey is a HotListitem
			/// </summary>
			eHotListItem = 17,
			/// <summary>
			/// The PrimaryKey is a task
			/// </summary>
			eTask = 18,
			/// <summary>
			/// The PrimaryKey is a payment
			/// </summary>
			ePayment = 19,
			/// <summary>
			/// The PrimaryKey is a IncidentReport
			/// </summary>
			eIncidentReport = 20,
			/// <summary>
			/// The PrimaryKey is a CounselingStmt
			/// </summary>
			eCounselingStmt = 21,
			/// <summary>
			/// The PrimaryKey is an Equipment Checkout
			/// </summary>
			eEquipmentCheckout = 22,
			/// <summary>
			/// The PrimaryKey is a Polygraph
			/// </summary>
			ePolygraph = 23,
			/// <summary>
			/// The PrimaryKey is a Scheduled Polygraph
			/// </summary>
			eSchPolygraph = 24,
			/// <summary>
			/// The PrimaryKey is a Scheduled Badge
			/// </summary>
			eSchBadge = 25,
			/// <summary>
			/// The PrimaryKey is a Scheduled Vacancy
			/// </summary>
			eSchVacancy = 26,
			/// <summary>
			/// The PrimaryKey is a Fringe Type
			/// </summary>
			eFringeType = 27,
			/// <summary>
			/// The PrimaryKey is a Flag
			/// </summary>
			eFlag = 28,
			/// <summary>
			/// The PrimaryKey is an Employee Fringe Type
			/// </summary>
			eEmpFringeType = 29,
			/// <summary>
			/// The PrimaryKey is a Bid
			/// </summary>
			eBid = 30,
			/// <summary>
			/// The PrimaryKey is a Proposal
			/// </summary>
			eProposal = 31,
			/// <summary>
			/// The PrimaryKey is a bug report.
			/// </summary>
			eBugReport = 32,
			/// <summary>
			/// The PrimaryKey is a password.
			/// </summary>
			ePassword = 33,
			/// <summary>
			/// The PrimaryKey is a bug report project.
			/// </summary>
			eBugProject = 34,
			/// <summary>
			/// The PrimaryKey is a bug report module.
			/// </summary>
			eBugModule = 35,
			/// <summary>
			/// The PrimaryKey is a TestType
			/// </summary>
			eTestType = 40,
			/// <summary>
			/// The PrimaryKey is a TestQuestion
			/// </summary>
			eTestQuestion = 41,
			/// <summary>
			/// The PrimaryKey is a TestAnswer
			/// </summary>
			eTestAnswers = 42,
			/// <summary>
			/// The PrimaryKey is a TestResult
			/// </summary>
			eTestResult = 43,
			/// <summary>
			/// The PrimaryKey is a TestExport
			/// </summary>
			eTestExport = 44,
			/// <summary>
			/// The PrimaryKey is an Examiner
			/// </summary>
			eTestExaminer = 45,
			/// <summary>
			/// The primary key is a ClassType
			/// </summary>
			eClassType = 50,
			/// <summary>
			/// The primary key is a Class Offering
			/// </summary>
			eClassOffering = 51,
			/// <summary>
			/// The primary key is a Class
			/// </summary>
			eClass = 52,
			/// <summary>
			/// The primary key is a Student
			/// </summary>
			eStudent = 53,
			eGMContact = 56,
			eContactLink = 57,
			eContact = 58,
			eGroupMember = 59,
			eSkill = 60,
			eLicense = 61,
			eAuthorization = 62,
			eReceivable = 63,
			eGroup = 64,
			eEquipment = 65,
			eCriteria = 66,
			eCriteriaDep = 94,
			eApplicant = 67,
			eFringe = 68,
			/// <summary>
			/// Enum values are not contiguous or ordered, because the numbers are stored with keys.
			/// Existing numbers must never be renumbered or reused.
			/// </summary>
			eFringeEnum = 351,
			ePerson = 69,
			eSchedule = 70,
			eRank = 71,
			eTitle = 72,
			eDocumentType = 73,
			eRandomTestType = 74,
			eBadgeType = 75,
			eChecklistItem = 76,
			eGroupField = 77,
			eBadge = 78,
			eDeduction = 79,
			eDeductionType = 80,
			eDocument = 81,
			eLeave = 82,
			eLicenseType = 83,
			eReceivedItem = 84,
			eSkillType = 85,
			ePayroll = 86,
			ePayrollBatch = 87,
			eBilling = 88,
			eBillingBatch = 89,
			eGroupMemField = 96,
			eEvent = 90,
			eEventCategory = 91,
			eEventTrigger = 92,
			eEventReport = 93,
			eGMOptions = 98,
			eVehicle = 99,
			eTeleTester = 100,
			eCallCenter = 150,
			eMasterlock = 200,
			eCharge = 201,
			eInvoice = 202,
			eDeposit = 203,
			/// <summary>
			/// PPT Address
			/// </summary>
			ePPTAddress = 250,
			/// <summary>
			/// PPT Recipient
			/// </summary>
			ePPTRecip = 251,
			/// <summary>
			/// PPT Message
			/// </summary>
			ePPTMessage = 252,
			ePPTReg = 253,
			/// <summary>
			/// PPT Violation
			/// </summary>
			ePPTViolation = 254,
			ePPTCase = 255,
			ePPTCaseMember = 256,
			ePPTCaseNote = 257,
			ePPTGroup = 258,
			ePPTGroupMember = 259,
			ePPTGroupNote = 260,
			ePPTSession = 261,
			ePPTSessionMember = 262,
			ePPTSessionNote = 263,
			/// <summary>
			/// MailMessage
			/// </summary>
			eMailMessage = 300,
			/// <summary>
			/// Generated Report
			/// </summary>
			eReport = 350,
			/// <summary>
			/// Badge Authorization
			/// </summary>
			eBadgeAuth = 400,
			/// <summary>
			/// Polygraph Authorization
			/// </summary>
			ePolyAuth = 401,
			/// <summary>
			/// Tracked Test
			/// </summary>
			eTrackedTest = 402,
			/// <summary>
			/// MyTest
			/// </summary>
			eMyTest = 403,
			/// <summary>
			/// Test Log
			/// </summary>
			eTestLog = 404,
			/// <summary>
			/// PatronMenuItem
			/// </summary>
			ePatronMenuItem = 405,
			/// <summary>
			/// PatronMessage
			/// </summary>
			ePatronMessage = 406,
			eCAItem = 410,
			eNAICS = 411,
			eCAPosition = 412,
			eCAThirdParty = 413,
			eLocationEntry = 414,
			eFringeVarOpt = 420,
			/// <summary>
			/// Phone Number
			/// </summary>
			ePhoneNum = 500,
			/// <summary>
			/// Email Address
			/// </summary>
			eEmailAddr = 501,
			/// <summary>
			/// Address
			/// </summary>
			eAddress = 502,
			/// <summary>
			/// String Literal
			/// </summary>
			eStringLiteral = 599,
			/// <summary>
			/// VideoRequest
			/// </summary>
			eVideoRequest = 600
		}

		/// <summary>
		/// Return the name of the specified owner type.
		/// </summary>
		public static string OwnerName(EOwner inOwner)
		{
			// Owners with no case here, such as eStudent and several PPT, CA and group-field
			// owners, fall through to "Unknown". When adding an owner, give it a name here as well
			// as in CreatePrimaryKey.
			switch (inOwner)
			{
				case EOwner.eEmployee:
					return "Employee";
				case EOwner.eClient:
					return "Client";
				case EOwner.eContract:
					return "Contract";
				case EOwner.eSite:
					return "Site";
				case EOwner.ePost:
					return "Post";
				case EOwner.eShift:
					return "Shift";
				case EOwner.eAssignment:
					return "Assignment";
				case EOwner.eActualShift:
					return "Actual Shift";
				case EOwner.eTestSeries:
					return "Test Series";
				case EOwner.eUser:
					return "User";
				case EOwner.eDivision:
					return "Division";
				case EOwner.eLMEmp:
					return "License Manager Entry";
				case EOwner.eCallNoteType:
					return "CallNote Type";
				case EOwner.eProposalVar:
					return "Proposal Variable";
				case EOwner.eProposalType:
					return "Proposal Type";
				case EOwner.eDoor:
					return "Door";
				case EOwner.eCredential:
					return "Credential";
				case EOwner.eHotListItem:
					return "Hot list Item";
				case EOwner.eTask:
					return "Task";
				case EOwner.ePayment:
					return "Payment";
				case EOwner.eIncidentReport:
					return "Incident Report";
				case EOwner.eCounselingStmt:
					return "Counseling Statement";
				case EOwner.eEquipmentCheckout:
					return "Equipment Checkout";
				case EOwner.ePolygraph:
					return "Polygraph";
				case EOwner.eSchPolygraph:
					return "Scheduled Polygraph";
				case EOwner.eSchBadge:
					return "Scheduled Badge";
				case EOwner.eSchVacancy:
					return "Schedule Vacancy";
				case EOwner.eFlag:
					return "Flag";
				case EOwner.eBid:
					return "Bid";
				case EOwner.eProposal:
					return "Proposal";
				case EOwner.eBugReport:
					return "Bug Report";
				case EOwner.ePassword:
					return "Password";
				case EOwner.eBugProject:
					return "Bug Report Project";
				case EOwner.eBugModule:
					return "Bug Report Module";
				case EOwner.eTestType:
					return "Test Type";
				case EOwner.eTestQuestion:
					return "Test Question";
				case EOwner.eTestAnswers:
					return "Test Answer";
				case EOwner.eTestResult:
					return "Test Result";
				case EOwner.eTestExport:
					return "Test Export";
				case EOwner.eTestExaminer:
					return "Examiner";
				case EOwner.eClassType:
					return "Class Type";
				case EOwner.eClassOffering:
					return "Class Offering";
				case EOwner.eClass:
					return "Class";
				case EOwner.eSkill:
					return "Skill";
				case EOwner.eLicense:
					return "License";
				case EOwner.eAuthorization:
					return "Authorization";
				case EOwner.eReceivable:
					return "Receivable";
				case EOwner.eGroup:
					return "Group";
				case EOwner.eGroupMember:
					return "Group Member";
				case EOwner.eEquipment:
					return "Equipment";
				case EOwner.eCriteriaDep:
					return "Criteria Dep";
				case EOwner.eCriteria:
					return "Criteria";
				case EOwner.eApplicant:
					return "Applicant";
				case EOwner.eFringe:
					return "Fringe";
				case EOwner.eFringeType:
					return "Fringe Type";
				case EOwner.eEmpFringeType:
					return "Emp Fringe Type";
				case EOwner.eFringeEnum:
					return "Fringe Enumeration";
				case EOwner.ePerson:
					return "Person";
				case EOwner.eGMContact:
					return "Contact GM";
				case EOwner.eContactLink:
					return "Contact Link";
				case EOwner.eContact:
					return "Contact";
				case EOwner.eSchedule:
					return "Schedule";
				case EOwner.eRank:
					return "Rank";
				case EOwner.eTitle:
					return "Title";
				case EOwner.eDocument:
					return "Document";
				case EOwner.eDocumentType:
					return "Document Type";
				case EOwner.eRandomTestType:
					return "Random Test Type";
				case EOwner.eBadgeType:
					return "Badge Type";
				case EOwner.eChecklistItem:
					return "Checklist Item";
				case EOwner.eGroupField:
					return "Group Field";
				case EOwner.eBadge:
					return "Badge";
				case EOwner.eDeduction:
					return "Deduction";
				case EOwner.eDeductionType:
					return "DeductionType";
				case EOwner.eEventCategory:
					return "Event Category";
				case EOwner.eLeave:
					return "Leave";
				case EOwner.eLicenseType:
					return "License Type";
				case EOwner.eReceivedItem:
					return "Received Item";
				case EOwner.eSkillType:
					return "Skill Type";
				case EOwner.ePayroll:
					return "Payroll";
				case EOwner.ePayrollBatch:
					return "Payroll Batch";
				case EOwner.eBilling:
					return "Billing";
				case EOwner.eBillingBatch:
					return "Billing Batch";
				case EOwner.eEvent:
					return "Event";
				case EOwner.eEventTrigger:
					return "Event Trigger";
				case EOwner.eEventReport:
					return "Internal Report";
				case EOwner.eTeleTester:
					return "TeleTester";
				case EOwner.eCallCenter:
					return "CallCenter";
				case EOwner.eGMOptions:
					return "Client Login Options";
				case EOwner.eVehicle:
					return "Vehicle";
				case EOwner.eMasterlock:
					return "Masterlock";
				case EOwner.eCharge:
					return "Charge";
				case EOwner.eInvoice:
					return "Invoice";
				case EOwner.eDeposit:
					return "Deposit";
				case EOwner.eMailMessage:
					return "Mail Message";
				case EOwner.eReport:
					return "Report File";
				case EOwner.eBadgeAuth:
					return "Badge Authorization";
				case EOwner.ePolyAuth:
					return "Polygraph Authorization";
				case EOwner.eTrackedTest:
					return "Tracked Test";
				case EOwner.eMyTest:
					return "MyTest";
				case EOwner.eTestLog:
					return "Test Log";
				case EOwner.ePatronMenuItem:
					return "Patron Menu Item";
				case EOwner.ePatronMessage:
					return "Patron Message";
				case EOwner.eCAItem:
					return "ClearedApplicants Item";
				case EOwner.eNAICS:
					return "NAICS Code";
				case EOwner.eCAPosition:
					return "ClearedApplicants Position";
				case EOwner.eCAThirdParty:
					return "ClearedApplicants Third Party Service";
				case EOwner.eLocationEntry:
					return "Location Entry";
				case EOwner.ePhoneNum:
					return "Phone Number";
				case EOwner.eEmailAddr:
					return "Email Address";
				case EOwner.eAddress:
					return "Address";
				case EOwner.eStringLiteral:
					return "String Literal";
				case EOwner.ePPTAddress:
					return "PPT Address";
				case EOwner.ePPTMessage:
					return "PPT Message";
				case EOwner.ePPTRecip:
					return "PPT Recipient";
				case EOwner.ePPTReg:
					return "PPT Registered Device";
				case EOwner.ePPTViolation:
					return "PPT Violation";
				case EOwner.eVideoRequest:
					return "Video Request";
			}
			return "Unknown";
		}

		private long mIndex;
		private EOwner mOwner = EOwner.eUnknown;
		/// <summary>
		/// A hook that converts index types the built-in conversions do not handle. It must return
		/// false to decline, in which case construction throws.
		/// </summary>
		public delegate bool ComputeOtherIndexType(object inIndex, EOwner inOwner, out long outIndex);

		/// <summary>
		/// This is a single process-wide hook. Assigning it replaces any previous handler, and when
		/// it is null only the built-in conversions are used.
		/// </summary>
		public static ComputeOtherIndexType OnComputeOtherIndexType;

		/// <summary>
		/// Construct from the PK_Index value of the specified row
		/// </summary>
		public PrimaryKey(DataRow inRow, EOwner inOwner = EOwner.eUnknown)
		{
			mOwner = inOwner;
			ComputeIndexFromObject(inRow[IndexField], inOwner);
		}

		/// <summary>
		/// Construct from a field value of the specified row
		/// </summary>
		public PrimaryKey(DataRow inRow, string inFieldName, EOwner inOwner = EOwner.eUnknown)
		{
			mOwner = inOwner;
			ComputeIndexFromObject(inRow[inFieldName], inOwner);
		}

		/// <summary>
		/// Constructor from a long
		/// </summary>
		public PrimaryKey(long inIndex, EOwner inOwner = EOwner.eUnknown)
		{
			mIndex = inIndex;
			mOwner = inOwner;
		}

		/// <summary>
		/// Constructor from an object (long, int, decimal, PrimaryKey, DataRow, DataRowView);
		/// </summary>
		public PrimaryKey(object inIndex, EOwner inOwner = EOwner.eUnknown)
		{
			mOwner = inOwner;
			ComputeIndexFromObject(inIndex, inOwner);
		}

		/// <summary>
		/// Resolution order: the built-in conversions are tried first, then the
		/// OnComputeOtherIndexType hook, and an exception is thrown only when both decline. The
		/// owner is set before parsing because a "index|owner" string may overwrite it through the
		/// ref argument.
		/// </summary>
		protected virtual void ComputeIndexFromObject(object inIndex, EOwner inOwner)
		{
			Owner = inOwner;
			long indx;
			if (DoComputeIndexFromObject(inIndex, ref mOwner, out indx))
				mIndex = indx;
			else if ((OnComputeOtherIndexType != null) && OnComputeOtherIndexType(inIndex, inOwner, out indx))
				mIndex = indx;
			else
				throw new Exception("HQ.PrimaryKey - Invalid format");
		}

		/// <summary>
		/// Null and DBNull both map to index 0 and count as success, so an empty field yields a key
		/// of 0 rather than a failure. A DataRow or DataRowView is unboxed directly as long, so a
		/// PK_Index column of any other numeric type throws InvalidCastException here. Decimal is
		/// truncated toward zero, so 12.9 becomes 12.
		/// </summary>
		protected static bool DoComputeIndexFromObject(object inIndex, ref EOwner ioOwner, out long outIndex)
		{
			if (inIndex == null)
				outIndex = 0;
			else if (inIndex is long index)
				outIndex = index;
			else if (inIndex is int int32)
				outIndex = int32;
			else if (inIndex is string text)
				return ComputeIndexFromString(text, ref ioOwner, out outIndex);
			else if (inIndex is decimal cash)
				outIndex = (long)cash;
			else if (inIndex is PrimaryKey key)
				outIndex = key.Index;
			else if (inIndex is DataRow dr)
				outIndex = (long)(dr[PrimaryKey.IndexField]);
			else if (inIndex is DataRowView drv)
				outIndex = (long)(drv.Row[PrimaryKey.IndexField]);
			else if (inIndex is DBNull)
				outIndex = 0;
			else
			{
				// Returning false without throwing lets the caller fall through to the
				// OnComputeOtherIndexType hook.
				outIndex = -1;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Set the value of the primary key.
		/// </summary>
		protected static bool ComputeIndexFromString(string inIndex, ref EOwner outOwner, out long outIndex)
		{
			// Parses "index" or "index | owner", matching the ToString format; for example "42 |
			// eSite" gives index 42 and owner eSite. Only the first two pieces are read, so
			// "42|eSite|x" still succeeds.
			outIndex = 0;
			if (inIndex == null)
				return false;
			// Use net recommended pattern for parsing an integer from a string
			var aStr = inIndex.Split('|');
			if (aStr.Length == 0)
				return false;
			// String.Split never returns an empty array, so the length check above never fires; an
			// empty or whitespace string fails here instead, because TryParse rejects it.
			if (aStr.Length >= 1 && !long.TryParse(aStr[0].Trim(), out outIndex))
				return false;
			// Enum.TryParse accepts either a member name or a numeric value, and a numeric value
			// outside the defined members is still accepted as an owner. When parsing fails, the
			// owner is already set to default (eUnknown) because it is passed as an out argument.
			if (aStr.Length >= 2 && !Enum.TryParse(aStr[1].Trim(), out outOwner))
				return false;
			return true;
		}

		/// <summary>
		/// Gets the index of the primary key.
		/// </summary>
		/// <value>The integer index.</value>
		public long Index
		{
			get { return mIndex; }
		}

		/// <summary>
		/// Gets or sets the owner of the primary key.
		/// </summary>
		/// <value>The primary key owner.</value>
		public HQ.PrimaryKey.EOwner Owner
		{
			get { return mOwner; }
			set { mOwner = value; }
		}

		public static string SetMod
		{
			get { return ModField + "=CURRENT_TIMESTAMP"; }
		}

		public static string SetUser
		{
			get { return UserField + "=@PK_User"; }
		}

		public static string SetSatellite_New
		{
			get { return SatelliteField_New + "=1"; }
		}

		public static string SetSatellite_Updated
		{
			get { return SatelliteField_Updated + "=1"; }
		}

		public static string SetSatellite_Deleted
		{
			get { return SatelliteField_Deleted + "=1"; }
		}

		/// <summary>
		/// Constructs an SQL where clause for this primary key.
		/// </summary>
		/// <param name="inTable">The name of the table to which to apply the where clause</param>
		/// <returns>A where clause with the format "table_name.field  = @variable</returns>
		public static string WhereClauseForTable(string inTable)
		{
			return inTable + "." + WhereClause;
		}

		/// <summary>
		/// Constructs an SQL where clause for this primary key.
		/// </summary>
		/// <returns>A where clause with the format "field = @variable"</returns>
		public static string WhereClause
		{
			get
			{
				// The parameter @PK_Index must be bound separately, through AddWhereParms.
				return IndexField + "=@PK_Index";
			}
		}

		public void AddWhereParms(QueryBase inQuery)
		{
			inQuery.AddInputParameter("@PK_Index", mIndex);
		}

		public void AddWhereParms(QueryBase inQuery, string inField)
		{
			// Here inField is used as the parameter name, so it should include the "@" prefix that
			// the query expects.
			inQuery.AddInputParameter(inField, mIndex);
		}

		/// <summary>
		/// Adss the PK_User User Parameter to the specified query object
		/// </summary>
		/// <param name="inQuery">The SQL query to which to append the user key</param>
		public void AddUserParms(NonQuery inQuery)
		{
			// The parameter value is the key object itself rather than its index, so the query
			// layer must be able to convert a PrimaryKey.
			inQuery.AddInputParameter("@PK_User", this);
		}

		/// <summary>
		/// Compares the candidate object to another object to determine if it represents the same primary key
		/// </summary>
		/// <param name="obj">The candidate object to compare to this object.</param>
		/// <returns>True if the candidate is the same prmary ket.</returns>
		public override bool Equals(object obj)
		{
			// Equality compares only the index and ignores the owner, so a key for employee 5
			// equals a key for site 5. GetHashCode likewise hashes only the index, which keeps the
			// two consistent for dictionaries and sets.
			return this == obj as PrimaryKey;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current <see cref="PrimaryKey"/>.</returns>
		public override int GetHashCode()
		{
			return mIndex.GetHashCode();
		}

		/// <summary>
		/// Returns a <see cref="string"/> that represents the current <see cref="PrimaryKey"/>.
		/// </summary>
		/// <returns>A <see cref="string"/> that represents the current <see cref="PrimaryKey"/>.</returns>
		public override string ToString()
		{
			// This format ("42 | eSite") can be read back by the string constructor.
			// BuildKeyList(string) does not accept it, because that method expects
			// "index:ownerNumber" items.
			return String.Format("{0} | {1}", Index, Owner);
		}

		/// <summary>
		/// Gets the column listing for a set of key columns (for locking)
		/// </summary>
		public static string KeyFields
		{
			get { return "PK_Index"; }
		}

		/// <summary>
		/// Gets the table field mapping for a complete key record
		/// </summary>
		public static string AllFields
		{
			get { return "PK_Index,PK_Modified"; }
		}

		/// <summary>
		/// Gets the field name of the primary key index
		/// </summary>
		public static string IndexField
		{
			get { return "PK_Index"; }
		}

		/// <summary>
		/// The field name of the primary key modification data
		/// </summary>
		public static string ModField
		{
			get { return "PK_Modified"; }
		}

		public static string UserField
		{
			get { return "PK_User"; }
		}

		/// <summary>
		/// The field name of the primary key satellite for new records
		/// </summary>
		public static string SatelliteField_New
		{
			get { return "PK_New"; }
		}

		/// <summary>
		/// The field name of the primary key satellite for updated records
		/// </summary>
		public static string SatelliteField_Updated
		{
			get { return "PK_Updated"; }
		}

		/// <summary>
		/// The field name of the primary key satellite for deleted records
		/// </summary>
		public static string SatelliteField_Deleted
		{
			get { return "PK_Deleted"; }
		}

		/// <summary>
		/// Build a comma-separated list of keys.
		/// </summary>
		/// <param name="inKeys">List of keys</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(ArrayList inKeys)
		{
			// A null input returns "()", and so does an empty collection. Callers splicing the
			// result into "IN ()" get invalid SQL, so they must check for no keys first.
			if (inKeys == null)
				return "()";
			StringBuilder aList = new StringBuilder();
			aList.Append("(");
			bool aFirst = true;
			foreach (PrimaryKey aKey in inKeys)
			{
				if (aFirst)
					aList.AppendFormat("{0}", aKey.Index);
				else
					aList.AppendFormat(", {0}", aKey.Index);
				aFirst = false;
			}
			aList.Append(")");
			return aList.ToString();
		}

		/// <summary>
		/// Build a comma-separated list of keys.
		/// </summary>
		/// <param name="inKeys">List of keys</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(PrimaryKey[] inKeys)
		{
			if (inKeys == null)
				return "()";
			StringBuilder aList = new StringBuilder();
			aList.Append("(");
			bool aFirst = true;
			foreach (PrimaryKey aKey in inKeys)
			{
				if (aFirst)
					aList.AppendFormat("{0}", aKey.Index);
				else
					aList.AppendFormat(", {0}", aKey.Index);
				aFirst = false;
			}
			aList.Append(")");
			return aList.ToString();
		}

		/// <summary>
		/// Build a comma-separated list of keys.
		/// </summary>
		/// <param name="inKeys">List of Divisions</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(List<App.Division> inKeys)
		{
			if (inKeys == null)
				return "()";
			StringBuilder aList = new StringBuilder();
			aList.Append("(");
			bool aFirst = true;
			foreach (App.Division aKey in inKeys)
			{
				if (aFirst)
					aList.AppendFormat("{0}", aKey.Key.Index);
				else
					aList.AppendFormat(", {0}", aKey.Key.Index);
				aFirst = false;
			}
			aList.Append(")");
			return aList.ToString();
		}

		/// <summary>
		/// Build a comma-separated list of keys.
		/// </summary>
		/// <param name="inKeys">List of PrimaryKeys</param>
		/// <param name="inIncludeOwner">True if you want the owner to be included</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(List<PrimaryKey> inKeys, bool inIncludeOwner = false)
		{
			if (inKeys == null)
				return "()";
			StringBuilder aList = new StringBuilder();
			aList.Append("(");
			bool aFirst = true;
			foreach (PrimaryKey aKey in inKeys)
			{
				if (aFirst)
					aList.AppendFormat("{0}", aKey.Index);
				else
					aList.AppendFormat(", {0}", aKey.Index);
				// With owners included, each item becomes "index:ownerNumber", for example "(42:4,
				// 7:1)". That form can be parsed back by BuildKeyList(string), but it is not a
				// valid SQL IN list.
				if (inIncludeOwner)
					aList.AppendFormat(":{0}", (int)aKey.Owner);
				aFirst = false;
			}
			aList.Append(")");
			return aList.ToString();
		}

		/// <summary>
		///	Build a comma-separated list of keys from an IEnumerable object.  The key isn't included in the list unless the *lambda* can
		/// convert the inKeys value into a PrimaryKey.  The lambda must be of the form;
		///		inLambda = ( (x) => {return (PrimaryKey)x;} )
		/// </summary>
		/// <param name="inKeys">List of objects</param>
		/// <param name="inSelExpr">Convert object item to PrimaryKey</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(IEnumerable inKeys, Func<object, PrimaryKey> inSelExpr)
		{
			if (inKeys == null)
				return "()";
			StringBuilder aList = new StringBuilder();
			aList.Append("(");
			bool aFirst = true;
			foreach (object aItem in inKeys)
			{
				// A selector returning null skips that item, so the list can be shorter than the
				// input. Nulls inside the collection are passed to the selector as they are.
				PrimaryKey aKey = inSelExpr(aItem);
				if (aKey == null)
					continue;
				if (aFirst)
					aList.AppendFormat("{0}", aKey.Index);
				else
					aList.AppendFormat(", {0}", aKey.Index);
				aFirst = false;
			}
			aList.Append(")");
			return aList.ToString();
		}

		/// <summary>
		///	Build a comma-separated list of keys from an IEnumerable object.  The key null unless the *lambda* can
		/// convert the inKeys value into a list of PrimaryKeys.  The lambda must be of the form;
		///		inLambda = ( (x) => {return x.GetKeys();} )
		/// </summary>
		/// <param name="inKeys">List of objects</param>
		/// <param name="inSelExpr">Convert object item to list of PrimaryKeys</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(IEnumerable inKeys, Func<object, List<PrimaryKey>> inSelExpr)
		{
			if (inKeys == null)
				return "()";
			StringBuilder aList = new StringBuilder();
			aList.Append("(");
			bool aFirst = true;
			foreach (object aItem in inKeys)
			{
				List<PrimaryKey> aKeys = inSelExpr(aItem);
				// A selector result may contribute several keys, or none; the keys are flattened
				// into a single list.
				if (aKeys == null || aKeys.Count == 0)
					continue;
				foreach (PrimaryKey aKey in aKeys)
				{
					if (aFirst)
						aList.AppendFormat("{0}", aKey.Index);
					else
						aList.AppendFormat(", {0}", aKey.Index);
					aFirst = false;
				}
			}
			aList.Append(")");
			return aList.ToString();
		}

		/// <summary>
		/// Build a comma-separated list of keys.
		/// </summary>
		/// <param name="inField">Field name to filter the list by.</param>
		/// <param name="inKeys">List of keys</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(string inField, List<PrimaryKey> inKeys)
		{
			if (inKeys == null)
				return "()";
			StringBuilder aList = new StringBuilder();
			// Produces a complete filter such as "PK_Site IN (3, 8)". With an empty list it
			// produces "field IN ()", and with a null list it returns just "()", with no field
			// name.
			aList.AppendFormat("{0} IN (", inField);
			bool aFirst = true;
			foreach (PrimaryKey aKey in inKeys)
			{
				if (aFirst)
					aList.AppendFormat("{0}", aKey.Index);
				else
					aList.AppendFormat(", {0}", aKey.Index);
				aFirst = false;
			}
			aList.Append(")");
			return aList.ToString();
		}

		/// <summary>
		/// Build a comma-separated list of keys from the rows of a table.
		/// </summary>
		/// <param name="dt">Data Table containing field of keys</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(DataTable dt)
		{
			return BuildList(BuildKeyList(dt));
		}

		/// <summary>
		/// Build a comma-separated list of keys from the rows of a table.
		/// </summary>
		/// <param name="inDTField">Data table field name containing the keys</param>
		/// <param name="dt">Data table containing field of keys</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(string inDTField, DataTable dt)
		{
			return BuildList(BuildKeyList(inDTField, dt));
		}

		/// <summary>
		/// Build a comma-separated list of keys from the rows of a table.
		/// </summary>
		/// <param name="inSQLField">The name of the field to compare the key to in the where clause</param>
		/// <param name="inDTField">Data table field name containing the keys</param>
		/// <param name="dt">Data table containing field of keys</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(string inSQLField, string inDTField, DataTable dt)
		{
			List<PrimaryKey> aKeys = BuildKeyList(inDTField, dt);
			return BuildList(inSQLField, aKeys);
		}

		/// <summary>
		/// Build a comma-separated list of keys from the specified list of key items
		/// </summary>
		/// <param name="inItems">List of key items</param>
		/// <returns>String of concatenated keys</returns>
		public static string BuildList(System.Collections.Generic.IEnumerable<PKListItem> inItems)
		{
			if (inItems == null)
				return "()";
			StringBuilder aList = new StringBuilder();
			aList.Append("(");
			bool aFirst = true;
			foreach (PKListItem aListItem in inItems)
			{
				if (aFirst)
					aList.AppendFormat("{0}", aListItem.Key.Index);
				else
					aList.AppendFormat(", {0}", aListItem.Key.Index);
				aFirst = false;
			}
			aList.Append(")");
			return aList.ToString();
		}

		/// <summary>
		/// Build a primary key list from a comma separated list of index values
		/// Every key in the list will be of the owner type unknown as index values
		/// do not indentify a key owner.
		/// </summary>
		/// <param name="inList">The list.</param>
		/// <returns></returns>
		public static List<PrimaryKey> BuildKeyList(string inList)
		{
			List<PrimaryKey> aKeys = new List<PrimaryKey>();
			// Accepts the output of BuildList, with or without the parentheses. Each item is
			// either "index" or "index:ownerNumber"; for example "(42:4, 7)" yields site 42 and
			// unknown 7.
			if (inList.StartsWith("("))
				inList = inList.Substring (1);
			if (inList.EndsWith(")"))
				inList = inList.Substring(0, inList.Length - 1);
			// int.Parse is used, so indexes above int.MaxValue, empty items (including from "" or
			// "()"), and stray text all throw. An owner number is cast without validation, so any
			// integer is accepted as an owner. A null list throws at StartsWith.
			string[] aItems = inList.Split(',');
			foreach (string aItem in aItems)
			{
				if (aItem.Contains(":"))
				{
					var aSpec = aItem.Split(':');
					PrimaryKey aKey = new PrimaryKey(int.Parse(aSpec[0].Trim()),
						(PrimaryKey.EOwner)int.Parse(aSpec[1].Trim()));
					aKeys.Add(aKey);
				}
				else
				{
					PrimaryKey aKey = new PrimaryKey(int.Parse(aItem.Trim()), PrimaryKey.EOwner.eUnknown);
					aKeys.Add(aKey);
				}
			}
			return aKeys;
		}

		/// <summary>
		/// Build a list of keys from the specified data column of the data table
		/// </summary>
		/// <param name="inField"></param>
		/// <param name="dt"></param>
		/// <returns></returns>
		public static List<PrimaryKey> BuildKeyList(string inField, DataTable dt)
		{
			// Rows with a null value in the field are skipped rather than becoming key 0, so the
			// result can be shorter than the row count.
			List<PrimaryKey> aKeys = new List<PrimaryKey>(dt.Rows.Count);
			if (dt.Rows.Count == 0)
				return aKeys;
			foreach (DataRow aDR in dt.Rows)
				if (!aDR.IsNull(inField))
				{
					PrimaryKey aKey = new PrimaryKey(aDR, inField);
					aKeys.Add(aKey);
				}
			return aKeys;
		}

		/// <summary>
		/// Build a list of keys from a data table containing the keys in the Primary Key columns
		/// </summary>
		/// <param name="dt"></param>
		/// <returns></returns>
		public static List<PrimaryKey> BuildKeyList(DataTable dt)
		{
			List<PrimaryKey> aKeys = new List<PrimaryKey>(dt.Rows.Count);
			foreach (DataRow aDR in dt.Rows)
				if (!aDR.IsNull(IndexField))
				{
					PrimaryKey aKey = new PrimaryKey(aDR);
					aKeys.Add(aKey);
				}
			return aKeys;
		}

		/// <summary>
		/// Build a list of keys from a list of key items
		/// </summary>
		public static List<PrimaryKey> BuildKeyList(System.Collections.Generic.List<PKListItem> inItems)
		{
			// A null input returns null rather than an empty list, unlike the other BuildKeyList
			// overloads. Items with no key are dropped.
			if (inItems == null)
				return null;
			List<PrimaryKey> aKeys = new List<PrimaryKey>(inItems.Count);
			foreach (PKListItem aItem in inItems)
				if (aItem.Key != null)
					aKeys.Add(aItem.Key);
			return aKeys;
		}

		/// <summary>
		/// Compares two primary keys for equality.
		/// </summary>
		/// <param name="inKey1">First of two primary keys to compare</param>
		/// <param name="inKey2">Second of two primary keys to compare</param>
		/// <returns>True if the equal or both null, False if not or either is null</returns>
		public static bool operator ==(PrimaryKey inKey1, PrimaryKey inKey2)
		{
			// Two null keys compare equal. Because this operator is defined, null checks inside it
			// use "is null" to avoid calling itself recursively.
			if (inKey1 is null && inKey2 is null)
				return true;
			if (inKey1 is null || inKey2 is null)
				return false;
			return inKey1.mIndex == inKey2.mIndex;
		}

		/// <summary>
		/// Compares two primary keys for inequality.
		/// </summary>
		/// <param name="inKey1">First of two primary keys to compare</param>
		/// <param name="inKey2">Second of two primary keys to compare</param>
		/// <returns>True if they are unequal, False if they are equal</returns>
		public static bool operator !=(PrimaryKey inKey1, PrimaryKey inKey2)
		{
			return !(inKey1 == inKey2);
		}

		/// <summary>
		/// Compares for equality of PrimaryKey with a long
		/// </summary>
		public static bool operator ==(PrimaryKey inKey1, long inKey2)
		{
			// A null key never equals any long, including 0, even though a null source value
			// converts to index 0.
			if (inKey1 is null)
				return false;
			return inKey1.mIndex == inKey2;
		}

		/// <summary>
		/// Compares for inequality of PrimaryKey with a long
		/// </summary>
		public static bool operator !=(PrimaryKey inKey1, long inKey2)
		{
			return !(inKey1 == inKey2);
		}
	}

	/// <summary>
	/// Class <c>PrimaryKeyMod</c> Wraps a primary key and contains additional fields.
	/// </summary>
	public class PrimaryKeyMod : PrimaryKey
	{
		private DateTime? mTimeStamp;
		private PrimaryKey mUserKey;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrimaryKeyMod"/> class with the specified data.e
		/// Assume that the row has the required columns to obtain the timestamp and the us key
		/// </summary>
		/// <param name="inRow"></param>
		public PrimaryKeyMod(DataRow inRow) : base(inRow)
		{
			// Each column is optional. A missing column, a null or non-DateTime value, or an
			// unreadable user value leaves that field unset instead of failing the whole key.
			if (inRow.Table.Columns.Contains(PrimaryKey.ModField))
				try
				{
					mTimeStamp = (DateTime)inRow[PrimaryKey.ModField];
				}
				catch
				{
					// Ignore - if the column is wrong or the data is null, just no timestamp
				}
			if (inRow.Table.Columns.Contains(PrimaryKey.UserField))
				try
				{
					// The user key is read from the PK_User column and has an unknown owner.
					mUserKey = new PrimaryKey(inRow, PrimaryKey.UserField);
				}
				catch
				{
					// Ignore - if the column is wrong or the data is null, just no user key
				}
		}

		/// <summary>
		/// Gets the time of the last modification
		/// </summary>
		public DateTime? TimeStamp
		{
			get { return mTimeStamp; }
		}
	}

    /// <summary>
    /// Represents an item discovered by a search like list view only item
    /// </summary>
    public class PKItem : IPKItem
    {
        public PKItem()
        {

        }

        public PKItem(PrimaryKey inKey)
        {
            Key = inKey;
        }

        public PKItem(DataRow inRow)
        {
            Key = new PrimaryKey(inRow);
        }

        public PKItem(DataRow inRow, string inField)
        {
            Key = new PrimaryKey(inRow, inField);
        }

        // IPKItem
        public HQ.PrimaryKey Key { get; set; }
        /// <summary>
        /// An item counts as new only while it has no key.
        /// </summary>
        public bool New { get { return (Key == null); } }
        public bool Changed { get; set; }
        public bool Deleted { get; set; }
    }

    /// <summary>
    /// Represents an item discovered by a search like list view only item
    /// </summary>
    public class PKItem<T> : PKItem
    {
        private T mData;

        public PKItem()
        {

        }

        public PKItem(PrimaryKey inKey) : base(inKey)
        {
            // The base constructor already sets Key. The generic constructors assign it again, so
            // the key is computed twice from the row.
            Key = inKey;
        }

        public PKItem(DataRow inRow) : base(inRow)
        {
            Key = new PrimaryKey(inRow);
        }

        public PKItem(DataRow inRow, string inField) : base(inRow, inField)
        {
            Key = new PrimaryKey(inRow, inField);
        }

        public T Data
        {
            get { return mData; }
            set { mData = value; }
        }
    }

}
