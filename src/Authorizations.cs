using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	// This file contains the 2 Authorization List Items
	// AuthListItem - A Single Authorization - Description and what it requires (Receivables, skills, and tests)
	// DepListItem - Defines one of the items required
	//   Has types of: Receivable, License, Authorization, Skill, Test, Equipment, Criteria, Contract
	

	/// <summary>
	/// Class to contain all the various pieces related to Authorizations protection and checking
	/// </summary>
	public class Authorizations
	{
		/// <summary>
		/// Returns a string based on the authorization type (Eg. EType.eCriteria)
		/// </summary>
		public static String TypeString(EType inType)
		{
			switch(inType)
			{
				case EType.eAuthorization: return "Authorization";
				case EType.eLicense: return "License";
				case EType.eReceivable: return "Receivable";
				case EType.eSkill: return "Skill";
				case EType.eTest: return "Test";
				case EType.eEquipment: return "Equipment";
				case EType.eCriteria: return "Criteria";
				case EType.eContract: return "Contract";
			}

			return "Unknown";
		}

		/// <summary>
		/// Returns a string based on the Permission Type (Eg. EPermission.eGranted
		/// </summary>
		public static String PermString(EPermission inPerm)
		{
			switch(inPerm)
			{
				case EPermission.eDenied:		return "Denied";
				case EPermission.eGranted:		return "Granted";
				case EPermission.eSuspended:	return "Suspended";
				case EPermission.eExpired:		return "Expired";
			}

			return "<unknown>";
		}


		/// <summary>
		/// A list item that is an dependant item of an authorization
		/// </summary>
		public class DepListItem : PKListItem
		{
			// The variables
			private EType mType = EType.eUnknown;
			private PrimaryKey mLicenseType;
			private PrimaryKey mAuthorizationType;
			private PrimaryKey mReceivable;
			private PrimaryKey mSkill;
			private PrimaryKey mTest;
			private PrimaryKey mEquipment;
			private PrimaryKey mCriteria;
			private PrimaryKey mContract;

			/// <summary>
			/// Build a new DepListItem based on a data base row
			/// </summary>
			public DepListItem(ConnMgr inConnMgr, DataRow inRow) : base(inRow)
			{
				// Determine the type of the row by seeing which field is not null
				if (!inRow.IsNull("FK_AuthTypes"))
				{
					// The order of these checks decides the type when a row has more than one key
					// filled in: the first non-null column wins and the rest are ignored.
					AuthorizationKey = new PrimaryKey(inRow, "FK_AuthTypes");
				}
				else if (!inRow.IsNull("FK_LicenseTypes"))
				{
					LicenseKey = new PrimaryKey(inRow, "FK_LicenseTypes");
				}
				else if (!inRow.IsNull("FK_Receivables"))
				{
					ReceivableKey = new PrimaryKey(inRow, "FK_Receivables");
				}
				else if (!inRow.IsNull("FK_Skills"))
				{
					SkillKey = new PrimaryKey(inRow, "FK_Skills");
				}
				else if (!inRow.IsNull("FK_TestTypes"))
				{
					TestKey = new PrimaryKey(inRow, "FK_TestTypes");
				}
				else if (!inRow.IsNull("FK_Equipment"))
				{
					EquipmentKey = new PrimaryKey(inRow, "FK_Equipment");
				}
				else if (!inRow.IsNull("FK_Criteria"))
				{
					CriteriaKey = new PrimaryKey(inRow, "FK_Criteria");
				}
				else if (!inRow.IsNull("App_Contracts"))
				{
					ContractKey = new PrimaryKey(inRow, "App_Contracts");
				}
				else
				{
					// A row with no recognised foreign key cannot be displayed or saved, so
					// loading stops here rather than producing an item of type eUnknown.
					throw(new Exception("DepListItem - Undefined Type"));
				}

				LookupDescr(inConnMgr);
			}

			/// <summary>
			/// Build a new item based on a primary key and type
			/// </summary>
			public DepListItem(ConnMgr inConnMgr, PrimaryKey inKey, PrimaryKey inTypeKey, EType inType) : base(inKey)
			{
				SetTypeKey(inType, inTypeKey);
				LookupDescr(inConnMgr);
			}


			/// <summary>
			/// Build a new item based on a description and the type
			/// </summary>
			public DepListItem(String inDescr, PrimaryKey inTypeKey, EType inType) : base(inDescr)
			{
				SetTypeKey(inType, inTypeKey);
			}


			/// <summary>
			/// Clone the object
			/// </summary>
			public DepListItem(DepListItem inDep) : base(inDep)
			{
				// Copy the primitives
				mType = inDep.mType;

				// Copy the primary keys
				mLicenseType = inDep.mLicenseType;
				mAuthorizationType = inDep.mAuthorizationType;
				mReceivable = inDep.mReceivable;
				mSkill = inDep.mSkill;
				mTest = inDep.mTest;
				mEquipment = inDep.mEquipment;
				mCriteria = inDep.mCriteria;
				mContract = inDep.mContract;
			}
			

			/// <summary>
			/// Lookup the description to be displayed for this item
			/// </summary>
			protected void LookupDescr(ConnMgr inConnMgr)
			{
				// Find the table, field and key of the dep
				String table = null;
				String field = "Descr";
				PrimaryKey key = null;

				// An eUnknown type leaves table and key null, so the query below would fail on
				// key.AddWhereParms; every item must have its type set before this runs.
				switch(mType)
				{
					case EType.eAuthorization:	table = "authtypes"; key = mAuthorizationType; break;
					case EType.eLicense:		table = "licensetypes"; key = mLicenseType; break;
					case EType.eReceivable:		table = "receivables"; key = mReceivable; break;
					case EType.eSkill:			table = "skilltypes"; key = mSkill; break;
					// Tests, criteria and contracts keep their display text in Name rather than
					// Descr.
					case EType.eTest:			table = "testtypes"; key = mTest; field = "Name"; break;
					case EType.eEquipment:		table = "equipment"; key = mEquipment; break;
					case EType.eCriteria:		table = "criteria"; key = mCriteria; field = "Name"; break;
					case EType.eContract:		table = "contracts"; key = mContract; field = "Name"; break;
				}

				// Form a query to lookup this item's descriptions
				String SQL = "SELECT " + field + " FROM " + table + " WHERE " + PrimaryKey.WhereClause;

				// Setup the query and run it
				Query Q = new Query(inConnMgr, SQL, table);
				key.AddWhereParms(Q);
				DataTable dataTable = Q.Run();
				Q.Close();

				// Just bail if not found
				if (dataTable.Rows.Count == 0)
					return;

				// Setup this item's look and feel
				String[] columns = { TypeString };
				// Column order is description then type string, matching the list view headers.
				SetItems(dataTable.Rows[0][field] as String, columns);
			}

			/// <summary>
			/// Each key setter also sets mType, so the setter called last decides the type. Keys
			/// set for other types are kept but ignored by TypeKey.
			/// </summary>
			protected void SetTypeKey(EType inType, PrimaryKey inKey)
			{
				switch(inType)
				{
					case EType.eAuthorization:	AuthorizationKey = inKey; break;
					case EType.eLicense:	LicenseKey = inKey; break;
					case EType.eReceivable:	ReceivableKey = inKey; break;
					case EType.eSkill:	SkillKey = inKey; break;
					case EType.eTest:	TestKey = inKey; break;
					case EType.eEquipment:	EquipmentKey = inKey; break;
					case EType.eCriteria:	CriteriaKey = inKey; break;
					case EType.eContract:	ContractKey = inKey; break;
				}

				// Setup this item's look and feel
				String[] columns = { TypeString };
				// Text is reused so only the type column is refreshed; the description set by the
				// base constructor is kept.
				SetItems(Text, columns);
			}
			

			// Getters and setters for the various keys
			public PrimaryKey LicenseKey
			{
				get { return mLicenseType; }
				set { mLicenseType = value; mType = EType.eLicense; }
			}
			
			public PrimaryKey AuthorizationKey
			{
				get { return mAuthorizationType; }
				set { mAuthorizationType = value; mType = EType.eAuthorization; }
			}
			
			public PrimaryKey ReceivableKey
			{
				get { return mReceivable; }
				set { mReceivable = value; mType = EType.eReceivable; }
			}
			
			public PrimaryKey SkillKey
			{
				get { return mSkill; }
				set { mSkill = value; mType = EType.eSkill; }
			}
			
			public PrimaryKey TestKey
			{
				get { return mTest; }
				set { mTest = value; mType = EType.eTest; }
			}
			
			public PrimaryKey EquipmentKey
			{
				get { return mEquipment; }
				set { mEquipment = value; mType = EType.eEquipment; }
			}
			
			public PrimaryKey CriteriaKey
			{
				get { return mCriteria; }
				set { mCriteria = value; mType = EType.eCriteria; }
			}

			public PrimaryKey ContractKey
			{
				get { return mContract; }
				set { mContract = value; mType = EType.eContract; }
			}
			
			public EType Type
			{
				get { return mType; }
			}
			
			public String TypeString
			{
				get { return Authorizations.TypeString(mType); }
			}

			public PrimaryKey TypeKey
			{
				get
				{
					switch(mType)
					{
						case EType.eAuthorization:	return AuthorizationKey;
						case EType.eLicense: return LicenseKey;
						case EType.eReceivable: return ReceivableKey;
						case EType.eSkill: return SkillKey;
						case EType.eTest: return TestKey;
						case EType.eEquipment: return EquipmentKey;
						case EType.eCriteria: return CriteriaKey;
						// Reads the field directly rather than through ContractKey, which returns
						// the same value.
						case EType.eContract: return mContract;
					}

					// Only reached for eUnknown, meaning no key setter has run.
					return null;
				}
			}
		}


		/// <summary>
		/// An item that is an instance of an authorization, the list items in the main form are these
		/// They consist of a main authorizations item, plus a list of dependant items that comprise that authorization
		/// </summary>
		public class AuthListItem : PKListItem
		{
			/// <summary>
			/// Constuctor for an autherizations list item
			/// </summary>
			public AuthListItem(DataRow inRow, String inDescr) : base(inRow, inDescr)
			{
				// Setup Required By Employment, and Deprecated
				mReqEmployment = Query.ExtractBool(inRow, "ReqEmployment", false);
				mDeprecated = Query.ExtractBool(inRow, "Deprecated", false);
				mSpecialist = Query.ExtractBool(inRow, "IsSpecialist", false);
			}

			/// <summary>
			/// Default constructor creating new item (& primary key)
			/// </summary>
			public AuthListItem(String inDescr) : base(inDescr)
			{
			}

			
			/// <summary>
			/// getters and setters for the various variables
			/// </summary>
			public String Descr
			{
				get { return Text; }
				set { Text = value; Changed = true; }
			}
			
			public bool RequiredForEmployment
			{
				get { return mReqEmployment; }
				set { mReqEmployment = value; Changed = true; }
			}
			
			public bool Deprecated
			{
				get { return mDeprecated; }
				set { mDeprecated = value; Changed = true; }
			}

			public bool Specialist
			{
				get { return mSpecialist; }
				set { mSpecialist = value; Changed = true; }
			}
			
			public ArrayList Deps
			{
				get { return mDeps; }
			}

			public void SetContractsList( string inContracts ) {
				if( SubItems.Count >= 2 )
					SubItems[1].Text = inContracts;
				else
					SubItems.Add( inContracts );
			}

			/// <summary>
			///  Adds a new dependant item
			// If the item already exists, we're really making a modification, so Changed = true
			/// </summary>
			public void Add(DepListItem inDep)
			{
				// Removing first keeps at most one entry per key and type, so re-adding an item
				// replaces it instead of duplicating it.
				if (Remove(inDep))
					Changed = true;

				mDeps.Add(inDep);
			}

			/// <summary>
			///  Remove an existing dependant
			/// </summary>
			//  If the key is set, use that to match or else use the Type and the description
			public bool Remove(DepListItem inDep)
			{
				// Items not yet saved have no key, so matching falls back to description and type.
				// Two unsaved items with the same text and type are treated as the same.
				if (inDep.Key == null)
				{
					// If no PrimaryKey (because this must be a default not
					// yet put into the DB) just use the description and type
					foreach(DepListItem listItem in mDeps)
					{
						// If the type and description are the same - We have found it!
						if ((listItem.Text.CompareTo(inDep.Text) == 0) && (listItem.Type == inDep.Type))
						{
							// Remove this one and return - mission accomplished
							mDeps.Remove(listItem);
							// Returning straight after the removal avoids continuing to enumerate
							// an ArrayList that has just been modified.
							return true;
						}
					}
				}
				else
				{
					foreach(DepListItem listItem in mDeps)
					{
						// If the key is the same, and the type is the same, we have a winner
						if ((listItem.Key == inDep.Key) && (listItem.Type == inDep.Type))
						{
							// Remove this one and return - mission accomplished
							mDeps.Remove(listItem);
							return true;
						}
					}
				}

				// If we get here, we just couldn't find the one in the list
				return false;
			}

			/// <summary>
			/// Checks to see of our list contains the type key and type
			/// No description
			/// </summary>
			public bool Contains(PrimaryKey inTypeKey, EType inType)
			{
				// Loop through our dependancies
				foreach(DepListItem listItem in mDeps)
				{
					// If the key is the same, and the type is the same, we have a winner
					if ((listItem.TypeKey == inTypeKey) && (listItem.Type == inType))
						return true;
				}

				// Oops
				return false;
			}

			protected bool mReqEmployment;
			protected bool mDeprecated;
			protected bool mSpecialist;
			/// <summary>
			/// These flags are only marked Changed through the property setters; the row
			/// constructor loads them without marking the item changed.
			/// </summary>
			protected ArrayList mDeps = new ArrayList();

		}


		//
		// Structures, defines and enums
		//

		// Note ***
		// Changes to these enums can and WILL break things - Increment the client and/or server version to be sure to force update them!!
		// Note ***

		/// <summary>
		/// Two things - Permissions - Denied or Granted and Lack - Suspended or Expired
		/// </summary>
		public enum EPermission { eDenied, eGranted, eSuspended, eExpired }


		/// <summary>
		/// The possible constituents of an authorization - more may be addable but they shouldn't be removed or have numbers changed
		/// </summary>
		public enum EType { eUnknown, eAuthorization, eLicense, eReceivable, eSkill, eTest, eEquipment, eCriteria, eContract=100 }
	}
}
