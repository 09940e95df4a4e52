/*
 * Loads a rule from the criteria and criteria_dep tables, combines its dependencies' results with
 * one of four boolean operations, can negate the outcome, and writes edits back. Static Load keeps
 * loaded instances in a process-wide list plus a most-recently-used slot, and cache hits hand out
 * clones. Batch evaluation first expands nested criteria into their leaf dependencies. Each
 * dependency type then preloads data for all employees into a PrepData, and the rule is evaluated
 * employee by employee. Property setters only mark the instance Changed, so Save must run for an
 * edit to reach the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace HQ.CriteriaSys
{
	public class Criteria :
         PKItem
	{ 
		// PUBLIC

		public enum EOperation
		{
			/// <summary>
			/// DoEvaluate gives eNand and eNor their own short-circuit rules as the negations of
			/// eAnd and eOr.
			/// </summary>
			eAnd,
			eOr,
			eNor,
			eNand,
		}

		/// <summary>
		/// Loads the criteria and fills Result and Log in each entry of ioResults; a null key
		/// returns false and leaves the list untouched.
		/// </summary>
		public static bool Evaluate( ConnMgr inConnMgr, PrimaryKey inCriteriaKey, List<CheckResults> ioResults )
		{
			Criteria lCriteria = Load( inConnMgr, inCriteriaKey );
			if( lCriteria == null )
				return( false );
			return( lCriteria.Evaluate( inConnMgr, ioResults ) );
		}

		/// <summary>
		/// A null log is replaced by one of type eNone so DoEvaluate can always write to it; no
		/// PrepData is built, so dependencies receive null.
		/// </summary>
		public static bool Evaluate( ConnMgr inConnMgr, PrimaryKey inCriteriaKey, PrimaryKey inEmployeeKey, EvalLog inLog )
		{
			if( inLog == null )
				inLog = new EvalLog(EvalLog.ELogType.eNone);

			Criteria lCriteria = Load( inConnMgr, inCriteriaKey );
			if( lCriteria == null )
				return( false );
			return( lCriteria.Evaluate( inConnMgr, inEmployeeKey, inLog ) );
		}

		/// <summary>
		/// Evaluates every listed employee with logging off; false if the key is null or any
		/// employee fails.
		/// </summary>
		public static bool Evaluate( ConnMgr inConnMgr, PrimaryKey inCriteriaKey, List<PrimaryKey> inEmployeeKeys )
		{
			Criteria lCriteria = Load( inConnMgr, inCriteriaKey );
			if( lCriteria == null )
				return( false );
			return( lCriteria.Evaluate( inConnMgr, inEmployeeKeys ) );
		}

		/// <summary>
		/// Looks in the most recently used slot first, then scans the cache list, and only then
		/// loads from the database through the constructor. Cache hits return a Clone, but a fresh
		/// load returns the cached instance itself. Edits to that first result therefore reach the
		/// cache directly. A null key returns null.
		/// </summary>
		public static Criteria Load( ConnMgr inConnMgr, PrimaryKey inCriteriaKey )
		{
			if( inCriteriaKey == null )
				return( null );

			DateTime lCacheExpiration = DateTime.Now;
			lCacheExpiration = lCacheExpiration.AddMinutes( 5 );

			if( (sLastCriteria != null) && (sLastCriteria.Key == inCriteriaKey) && (sLastCriteria.mCacheEntrance < lCacheExpiration) )
			{
				// Each hit refreshes the entry's timestamp.
				sLastCriteria.mCacheEntrance = DateTime.Now;
				return( sLastCriteria.Clone() );
			}

			if( sCriteriaCache == null )
				sCriteriaCache = new List<Criteria>();

			foreach( Criteria lCriteria in sCriteriaCache )
			{
				if( lCriteria.Key == inCriteriaKey )
				{
					if( lCriteria.mCacheEntrance < lCacheExpiration )
					{
						// The break right after Remove stops the foreach from advancing over the
						// modified list, which would throw; sLastCriteria is cleared so it cannot
						// point at the dropped entry.
						sCriteriaCache.Remove( lCriteria );
						sLastCriteria = null;
						break;
					}
					else
					{
						lCriteria.mCacheEntrance = DateTime.Now;
						sLastCriteria = lCriteria;
						return( lCriteria.Clone() );
					}
				}
			}

			// The constructor runs both SELECTs, so a key with no criteria row throws before
			// anything is added to the cache.
			Criteria lNewCriteria = new Criteria( inConnMgr, inCriteriaKey );
			sCriteriaCache.Add( lNewCriteria );
			sLastCriteria = lNewCriteria;
			return( lNewCriteria );
		}



		private static void RemoveFromCache( Criteria inCriteria )
		{
			RemoveFromCache( inCriteria.Key );
		}

		private static void RemoveFromCache( PrimaryKey inCriteriaKey )
		{
			if( sCriteriaCache == null )
				return;

			foreach( Criteria lCriteria in sCriteriaCache )
			{
				if( lCriteria.Key == inCriteriaKey )
				{
					sCriteriaCache.Remove( lCriteria );
					sLastCriteria = null;
					break;
				}
			}
		}

		/// <summary>
		/// Replaces the cached entry with a clone of the saved instance and makes that clone the
		/// last-used one; a key that is not already cached is not added.
		/// </summary>
		private static void UpdateCache( Criteria inCriteria )
		{
			if( sCriteriaCache == null )
				return;

			foreach( Criteria lCriteria in sCriteriaCache )
			{
				if( lCriteria.Key == inCriteria.Key )
				{
					sCriteriaCache.Remove( lCriteria );
					sLastCriteria = inCriteria.Clone();
					sCriteriaCache.Add( sLastCriteria );
					return;
				}
			}
		}

		/// <summary>
		/// Builds an in-memory criteria with no key and the placeholder name; mDeps stays null
		/// until Add is called.
		/// </summary>
		public Criteria( EOperation inOp, string inSystemTag )
		{
			mName = "New Criteria";
			mOperation = inOp;
			mSystemTag = inSystemTag;
		}

		public Criteria( ConnMgr inConnMgr, PrimaryKey inCriteriaKey ) :
			base( inCriteriaKey )
		{
			LoadData( inConnMgr, Key );
		}

		public bool IsGlobal
		{
			get { return( mIsGlobal ); }
			// Every setter like this one marks the instance Changed so that Save issues an UPDATE.
			set { mIsGlobal = value; Changed = true; }
		}

		public bool IsDeprecated
		{
			get { return( mIsDeprecated ); }
			set { mIsDeprecated = value; Changed = true; }
		}

		public bool LastResult { get;  private set; }
		public EOperation Operation
		{
			get { return( mOperation ); }
			set { mOperation = value; Changed = true; }
		}

		public bool Negate
		{
			get { return(mNegate); }
			set { mNegate = value; Changed = true; }
		}

		public string Name
		{
			get { return( mName ); }
			set { mName = value; Changed = true; }
		}

		/// <summary>
		/// Returns the field itself, so callers who change the list directly do not set Changed.
		/// </summary>
		public List<CriteriaDeps> Deps 
		{ 
			get { return( mDeps ); } 
		} 

		/// <summary>
		/// Does nothing unless the current user holds all permissions on the key; otherwise it
		/// flags the loaded criteria deleted and Save removes the row and flags its deps.
		/// </summary>
		public static void Delete( ConnMgr inConnMgr, PrimaryKey inKey )
		{
			if( !AccessControl.Allow( inKey, PrimaryKey.EOwner.eCriteria, AccessControl.EACLPerms.eAllPermsMask ) )
				return;
			Criteria lCriteria = Load( inConnMgr, inKey );
			lCriteria.Deleted = true;
			lCriteria.Save( inConnMgr );
		}

		public Criteria Clone()
		{
			return( new Criteria( this ) );
		}

		/// <summary>
		/// mDeps is assigned by reference, so a clone and the cached original share one list and
		/// the same dep objects; mCacheEntrance is not copied.
		/// </summary>
		public Criteria( Criteria inCriteria )
		{
			Key = inCriteria.Key;
			LastResult = inCriteria.LastResult;
			mOperation = inCriteria.mOperation;
			mNegate = inCriteria.mNegate;
			mName = inCriteria.mName;
			mSystemTag = inCriteria.mSystemTag;
			mIsGlobal = inCriteria.mIsGlobal;
			mIsDeprecated = inCriteria.mIsDeprecated;
			mDeps = inCriteria.mDeps;
		}

		/// <summary>
		/// There are three paths. A deleted object that was never saved returns at once. A deleted
		/// saved one runs DELETE, flags its deps and leaves the cache. A new or changed one runs
		/// INSERT or UPDATE. Deps are then saved in list order with this criteria as their parent.
		/// </summary>
		public void Save( ConnMgr inConnMgr )
		{
			if( Deleted )
			{
				if( New )
					return;
				string lSQL = "DELETE FROM criteria WHERE " + PrimaryKey.WhereClause;
				NonQuery lQuery = new NonQuery( inConnMgr, lSQL );
				Key.AddWhereParms( lQuery );
				lQuery.Run();
				lQuery.Close();
				if( mDeps == null )
					return;
				foreach( CriteriaDeps lDep in mDeps )
					lDep.Deleted = true;
				RemoveFromCache( this );
				Key = null;
			}
			else if( Changed || New )
			{
				// lIsNew records the insert case before Run reassigns Key, so the permission
				// grants below still apply to inserts.
				bool lIsNew = New;
				// Both statements use the same SET column list; only UPDATE gets the WHERE clause
				// and the key parameters.
				string lSQL = (New ? "INSERT " : "UPDATE ");
				lSQL += "criteria SET Name=@Name, Operation=@Operation, Negate=@Negate, IsGlobal=@IsGlobal, Deprecated=@Deprecated, SystemTag=@SystemTag";
				if( !New )
					lSQL += " WHERE " + PrimaryKey.WhereClause;
				NonQuery lQuery = new NonQuery( inConnMgr, lSQL );
				if( !New )
					Key.AddWhereParms( lQuery );
				lQuery.AddInputParameter( "@Name", Name );
				lQuery.AddInputParameter( "@Operation", (int)Operation );
				lQuery.AddInputParameter( "@Negate", mNegate );
				lQuery.AddInputParameter( "@IsGlobal", IsGlobal );
				lQuery.AddInputParameter( "@Deprecated", IsDeprecated );
				lQuery.AddInputParameter( "@SystemTag", mSystemTag );
				Key = lQuery.Run( Key );
				lQuery.Close();
				if( lIsNew )
				{
					// A new criteria gives the connection's user all permissions, and a SystemTag
					// of exactly GLOBAL adds list permission through master perms. mSystemTag must
					// not be null here, because CompareTo is called on it.
					AccessControl.SetPerms( inConnMgr.UserKey, Key, PrimaryKey.EOwner.eCriteria, AccessControl.EACLPerms.eAllPermsMask );
					if( mSystemTag.CompareTo("GLOBAL") == 0 )
						AccessControl.SetMasterPerms( Key, PrimaryKey.EOwner.eCriteria, AccessControl.EACLPerms.eList );
				}
			}

			// Deps
			if( mDeps != null )
			{
				// Deleted deps are collected and removed after the loop, since removing from mDeps
				// while enumerating it would throw.
				List<CriteriaDeps> lDeletedDeps = null;
				foreach( CriteriaDeps lDep in mDeps )
				{
					lDep.Save( inConnMgr, this );
					if( lDep.Deleted )
					{
						if( lDeletedDeps == null )
							lDeletedDeps = new List<CriteriaDeps>();
						lDeletedDeps.Add( lDep );
					}
				}

				if( lDeletedDeps != null )
				{
					foreach( CriteriaDeps lDep in lDeletedDeps )
						mDeps.Remove( lDep );
				}

				// Refreshes the cached copy so later Load calls see the saved dependency list.
				UpdateCache( this );
			}

			Changed = false;
		}


		/// <summary>
		/// Null is ignored and the list is created on first use; order matters because DoEvaluate
		/// stops at the first deciding dep.
		/// </summary>
		public void Add( CriteriaDeps inDep )
		{
			if( inDep == null )
				return;
			if( mDeps == null )
				mDeps = new List<CriteriaDeps>();
			mDeps.Add( inDep );
		}

		public void Remove( CriteriaDeps inDep )
		{
			if( inDep == null )
				return;
			if( mDeps == null )
				return;
			mDeps.Remove( inDep );
		}

		/// <summary>
		/// The new dep goes to the end, not into the old one's position, which can change which dep
		/// decides a short-circuited result.
		/// </summary>
		public void Swap( CriteriaDeps inOrigDep, CriteriaDeps inNewDep )
		{
			Remove( inOrigDep );
			Add( inNewDep );
		}
		
		public bool Evaluate( ConnMgr inConnMgr, PrimaryKey inEmployeeKey, EvalLog inLog, OwnerData inOwnerData = null )
		{
			return( DoEvaluate( inConnMgr, inEmployeeKey, null, inLog, inOwnerData ) );
		}

		/// <summary>
		/// Prepares only authorization, license and skill data, taken from the employee object's
		/// own getters; the other dependency types get this PrepData with nothing loaded for them.
		/// </summary>
		public bool Evaluate( ConnMgr inConnMgr, Employee inEmployee, EvalLog inLog, OwnerData inOwnerData = null )
		{
			PrepData lPrepData = new PrepData( inConnMgr );
			Dep_Auth.Prep( lPrepData, inEmployee.Key, inEmployee.GetAuthorizations );
			Dep_License.Prep( lPrepData, inEmployee.Key, inEmployee.GetLicenses );
			Dep_Skill.Prep( lPrepData, inEmployee.Key, inEmployee.GetSkills );
			return( DoEvaluate( inConnMgr, inEmployee.Key, lPrepData, inLog, inOwnerData ) );
		}

		/// <summary>
		/// Holds one employee's slot in a batch: the caller sets EmployeeKey and LogType, and
		/// Evaluate fills in Result and Log.
		/// </summary>
		public class CheckResults
		{
			public CheckResults()
			{
				LogType = EvalLog.ELogType.eNormal;
			}

			public CheckResults( EvalLog.ELogType inLogType )
			{
				LogType = inLogType;
			}
			public PrimaryKey EmployeeKey { get; set; }
			public bool Result { get; set; }
			public EvalLog.ELogType LogType { get; set; }
			public string Log { get; set; }
		} 

		public static List<CheckResults> CreateResultsList( List<PrimaryKey> inEmployeeKeys )
		{
			return( CreateResultsList( inEmployeeKeys, EvalLog.ELogType.eNormal ) );
		}

		/// <summary>
		/// Builds one entry per key in the same order; an empty key list gives an empty result
		/// list, which makes Evaluate return true.
		/// </summary>
		public static List<CheckResults> CreateResultsList( List<PrimaryKey> inEmployeeKeys, EvalLog.ELogType inLogType )
		{
			List<CheckResults> lResults = new List<CheckResults>( inEmployeeKeys.Count );
            foreach( PrimaryKey lEmpKey in inEmployeeKeys)
            {
                CheckResults lResult = new CheckResults( inLogType );
                lResult.EmployeeKey = lEmpKey;
                lResults.Add( lResult );
            }

            return (lResults);
        }

        public bool Evaluate( ConnMgr inConnMgr,
                              List<PrimaryKey> inEmployeeList,
                              OwnerData inOwnerData = null)
		{

			List<CheckResults> resultsList = CreateResultsList( inEmployeeList, EvalLog.ELogType.eNone );

			return this.Evaluate( inConnMgr, resultsList, inOwnerData );
		}

		public bool Evaluate( ConnMgr inConnMgr, List<CheckResults> ioResults, OwnerData inOwnerData = null )
		{
			// Nested Dep_Criteria are expanded so each Prep call sees every leaf dep and can fetch
			// data for all employees in one pass.
			List<CriteriaDeps> lDeps = new List<CriteriaDeps>();
			FlattenDeps( lDeps );

			PrepData lPrepData = new PrepData( inConnMgr, ioResults );
			// With no employees there is no SQL list, so the method returns true and ioResults
			// stays unchanged.
			if( lPrepData.EmployeeList_SQL == null )
				return( true );

			Dep_Auth.Prep( lPrepData, lDeps );
			Dep_License.Prep( lPrepData, lDeps );
			Dep_Skill.Prep( lPrepData, lDeps );
			Dep_Receivable.Prep( lPrepData, lDeps );
			Dep_Person.Prep( lPrepData, lDeps );
			Dep_Fringe.Prep( lPrepData, lDeps );
			Dep_Class.Prep( lPrepData, lDeps );
			Dep_Group.Prep( lPrepData, lDeps );
			Dep_Schedule.Prep( lPrepData, lDeps );
			Dep_Test.Prep( lPrepData, lDeps );

			bool lResult = true;
			EvalLog lLog = new EvalLog(EvalLog.ELogType.eNone);
			// A single EvalLog is reused: its LogType is set per entry, its text is copied into
			// Log, and it is Reset before the next employee.
			foreach( CheckResults lResults in ioResults )
			{
				lLog.LogType = lResults.LogType;
				try
				{
                    lResults.Result = DoEvaluate( inConnMgr, lResults.EmployeeKey, lPrepData, lLog, inOwnerData );
				}
				catch( Exception ex )
				{
					// An exception is logged and leaves Result at its earlier value, which is
					// false for entries from CreateResultsList, so the overall result becomes
					// false.
					lLog.Error( ex.Message );
				}
				lResults.Log = lLog.ToString();
				lLog.Reset();
				if( lResults.Result == false )
					lResult = false;
			}

			// The result is true only when every entry's Result is true.
			return( lResult );
		}

		// INTERNAL

		protected bool DoEvaluate( ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData )
		{
			inLog.BeginSection( Name );
			// A null deps list passes with a warning. An empty list falls through to the defaults
			// below: true for eAnd and eNor, false for eOr and eNand.
			if( mDeps == null )
			{
				inLog.Warning( "Criteria has no deps" );
				return( true );
			}

			bool lCriteriaResult = true;
			bool lIsOneSufficient = false;
			// Deps are evaluated in order until one decides the result. For example, under eAnd
			// with results true, false, true, the second sets false and the third is never
			// evaluated.
			foreach( CriteriaDeps lDep in mDeps )
			{
				bool lEvalResult = lDep.Evaluate( inConnMgr, inEmployeeKey, inPrepData, inLog, inOwnerData );
				switch( mOperation )
				{
				case EOperation.eAnd:
					if( lEvalResult == false )
					{
						lCriteriaResult = false;
						lIsOneSufficient = true;
					}
					break;
				case EOperation.eOr:
					if( lEvalResult == true )
					{
						lCriteriaResult = true;
						lIsOneSufficient = true;
					}
					break;
				case EOperation.eNand:
					if( lEvalResult == false )
					{
						lCriteriaResult = true;
						lIsOneSufficient = true;
					}
					break;
				case EOperation.eNor:
					if( lEvalResult == true )
					{
						lCriteriaResult = false;
						lIsOneSufficient = true;
					}
					break;
				}
				if( lIsOneSufficient == true )
					break;
			}

			// This runs when no dep decided. All true under eAnd gives true, and no true under eOr
			// gives false. No false under eNand gives false, and no true under eNor gives true.
			if( !lIsOneSufficient )
			{
				switch( mOperation )
				{
				case EOperation.eAnd:
					lCriteriaResult = true;
					break;
				case EOperation.eOr:
				case EOperation.eNand:
					lCriteriaResult = false;
					break;
				case EOperation.eNor:
					lCriteriaResult = true;
					break;
				}
			}

			// Negate is applied last; for example, eOr with one true dep and Negate set returns
			// false.
			if( mNegate )
				lCriteriaResult = !lCriteriaResult;

			inLog.Info( "Evaluation Complete: " + (lCriteriaResult ? "PASS" : "FAIL") );

			inLog.EndSection();
			return( lCriteriaResult );
		}

		/// <summary>
		/// Walks the tree depth-first and appends leaf deps in list order; each Dep_Criteria is
		/// replaced by its own flattened deps.
		/// </summary>
		private void FlattenDeps( List<CriteriaDeps> ioDeps )
		{
			if( mDeps == null )
				return;
			foreach( CriteriaDeps lDep in mDeps )
			{
				if( lDep is Dep_Criteria )
					((Dep_Criteria)(lDep)).Criteria.FlattenDeps( ioDeps );
				else
					ioDeps.Add( lDep );
			}
		}

		private Criteria( DataRow inRow ) :
			base( inRow )
		{
			LoadData( inRow );
		}

		private void LoadData( DataRow inRow )
		{
			// Name, IsGlobal and IsDeprecated go through setters that set Changed, which is why
			// Changed is cleared at the end.
			Name = inRow["Name"] as string;
			mSystemTag = inRow["SystemTag"] as string;
			// The column is unboxed as byte before the enum cast; any other stored type throws
			// InvalidCastException.
			mOperation = (EOperation)((byte)inRow["Operation"]);
			mNegate = Query.ExtractBool( inRow, "Negate", false );
			IsGlobal = Query.ExtractBool( inRow, "IsGlobal", false );
			IsDeprecated = Query.ExtractBool( inRow, "Deprecated", false );
			Changed = false;
		}

		private void LoadData( ConnMgr inConnMgr, PrimaryKey inCriteriaKey )
		{
			Key = inCriteriaKey;

			mDeps = new List<CriteriaDeps>();

			string lSQL = "SELECT Name, Operation, IsGlobal, Deprecated, SystemTag, Negate FROM criteria WHERE " + PrimaryKey.WhereClause;
			Query lQuery = new Query( inConnMgr, lSQL, "criteria" );
			Key.AddWhereParms( lQuery );
			DataTable lDT = lQuery.Run();
			// The criteria row must exist, because an empty result makes Rows[0] throw; the same
			// Query object is then reset for the dep rows.
			LoadData( lDT.Rows[0] );

			lSQL = "SELECT * FROM criteria_dep WHERE FK_Criteria=@FK_Criteria";
			lQuery.Reset( lSQL );
			lQuery.AddInputParameter( "@FK_Criteria", Key );
			lDT = lQuery.Run();
			mDeps = new List<CriteriaDeps>( lDT.Rows.Count );
            foreach ( DataRow lRow in lDT.Rows)
            {
                CriteriaDeps lDep = CreateDep(inConnMgr, lRow);
                // Rows whose Owner has no matching dependency type come back null and are skipped.
                if (lDep != null)
				    mDeps.Add( lDep );
			}

			lQuery.Close();
		}

		private static CriteriaDeps CreateDep( ConnMgr inConnMgr, DataRow inRow )
		{
			// The Owner column is unboxed as int and picks the dependency class; an unlisted owner
			// yields null.
			switch( (PrimaryKey.EOwner)((int)(inRow["Owner"])) )
			{
				case PrimaryKey.EOwner.eCriteria:
					return( new Dep_Criteria( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eAuthorization:
					return( new Dep_Auth( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eLicense:
					return( new Dep_License( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eSkill:
					return( new Dep_Skill( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eReceivable:
					return( new Dep_Receivable( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.ePerson:
					return( new Dep_Person( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eEmployee:
					return( new Dep_Employee( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eApplicant:
					return( new Dep_Applicant( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eFringe:
					return( new Dep_Fringe( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eGroup:
					return( new Dep_Group( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eClassType:
					return( new Dep_Group( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eTestSeries:
					return( new Dep_Test( inConnMgr, inRow ) );
				case PrimaryKey.EOwner.eSchedule:
					return( new Dep_Schedule( inConnMgr, inRow ) );
                default:
                    return (null);
			}
		}

		/// <summary>
		/// Process-wide list of loaded criteria, created on the first Load.
		/// </summary>
		private static List<Criteria> sCriteriaCache;
		/// <summary>
		/// The most recently returned entry, checked before the list is scanned.
		/// </summary>
		private static Criteria sLastCriteria;
		/// <summary>
		/// Time this entry was last returned or refreshed by the cache.
		/// </summary>
		private DateTime mCacheEntrance;
		private EOperation mOperation;
		private bool mNegate;
		private string mName;
		private string mSystemTag;
		private bool mIsGlobal;
		private bool mIsDeprecated;
		private List<CriteriaDeps> mDeps;
	} 
} 
