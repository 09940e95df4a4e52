/*
 * Models one action-system event stored in the actions_events table. Each event is tied to an
 * owner, given as an owner kind plus a key, and can carry coded string parameters kept in
 * actions_eventparms. Every typed constructor starts the event as ready and picks the owner kind
 * that matches its enum, while the DataRow constructor rebuilds an event read back by FindEvent.
 * Save writes the event row first and then its parameters, using one NonQuery for all of them;
 * whether mKey is null decides between insert and update. Parameters load lazily on the first
 * GetParm that is given a connection, and ShouldProcess checks the event's flags, status and time
 * window.
 */
using System;
using System.Data;
using System.Collections.Generic;
using static HQ.ActionSys.ActionSys;


namespace HQ.ActionSys
{
	public class Event
	{
		/// <summary>
		/// Null until Save assigns a key or a row is loaded; a null key makes Save INSERT and makes
		/// LoadParms do nothing.
		/// </summary>
		protected PrimaryKey		    mKey;
		protected EEventStatus		    mStatus;
		protected EEventOptions		    mOptions;
		protected DateTime?			    mStartDate;
		protected DateTime?			    mEndDate;
		protected DateTime?			    mFireTime;
		protected DateTime?			    mExpTime;
		protected string			    mComments;
		protected PrimaryKey		    mUser;
		protected PrimaryKey		    mOwnerKey;
		/// <summary>
		/// The event code is kept as a uint cast from many different enums, so two enums may share
		/// a value; only mOwner tells them apart.
		/// </summary>
		protected uint				    mEvent;
		protected PrimaryKey.EOwner	    mOwner;
		protected PrimaryKey			mForeignKey;
		protected PrimaryKey.EOwner	    mForeignOwner;
		/// <summary>
		/// Stays empty unless the loaded row has a PK_User, in which case the joined UserName
		/// column fills it.
		/// </summary>
		protected string				mUserName			= "";
		/// <summary>
		/// Set by the Status and date setters; Save neither reads nor clears it.
		/// </summary>
		protected bool					mUpdate;
		protected PrimaryKey			mTriggerKey;
		/// <summary>
		/// Null means no parameters have been added or loaded yet; GetParm(long) returns null in
		/// that state.
		/// </summary>
		private   List< EventParm >     mParms;


		/// <summary>
		/// The typed constructors below all follow this pattern: ready status, the enum cast to a
		/// code, and an owner kind fixed by the enum type. Key and options stay at their defaults
		/// until Save or a setter changes them.
		/// </summary>
		public Event( EDocumentEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eDocument;
			mOwnerKey	= inOwnerKey;
		}

		public Event( EntryControl.EntryControlPoint.EDoorEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eDoor;
			mOwnerKey	= inOwnerKey;
		}

		public Event( Employee.EEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eEmployee;
			mOwnerKey	= inOwnerKey;
		}

		/// <summary>
		/// The code comes from the employee enum, but the caller chooses the owner kind.
		/// </summary>
		public Event( PrimaryKey.EOwner inOwner, Employee.EEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= inOwner;
			mOwnerKey	= inOwnerKey;
		}

		/// <summary>
		/// Builds and saves an event in one step. Null comments leave Comments unset. The bool from
		/// Save is discarded, so a failed save shows up only in the logger.
		/// </summary>
		public static void		Record( ConnMgr inConnMgr, Employee.EEvents inEvent, PrimaryKey inEmployeeKey, string inComments )
		{
			Event	myEvent	= new Event( inEvent, inEmployeeKey );
			if( inComments != null )
				myEvent.Comments	= inComments;

			myEvent.Save( inConnMgr );
		}

		public static void		Record( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, Employee.EEvents inEvent, PrimaryKey inEmployeeKey, string inComments )
		{
			Event	myEvent	= new Event( inOwner, inEvent, inEmployeeKey );
			if( inComments != null )
				myEvent.Comments	= inComments;

			myEvent.Save( inConnMgr );
		}

		/// <summary>
		/// Polygraph scheduled and rescheduled events switch the owner from the test series to
		/// eSchPolygraph. Every other test event keeps eTestSeries.
		/// </summary>
		public Event( Tests.ETestEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eTestSeries;

			if( inEvent == Tests.ETestEvents.ePolygraphScheduled || inEvent == Tests.ETestEvents.ePolygraphReScheduled )
				mOwner		= PrimaryKey.EOwner.eSchPolygraph;

			mOwnerKey	= inOwnerKey;
		}

		public Event( Tests.ETestEvents inEvent, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= inOwner;
			mOwnerKey	= inOwnerKey;
		}

		public Event( Users.User.EUserEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eUser;
			mOwnerKey	= inOwnerKey;
		}

		/// <summary>
		/// Takes a raw code, so the caller must make sure it is valid for the given owner kind.
		/// </summary>
		public Event( uint inEvent, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= inEvent;
			mOwner		= inOwner;
			mOwnerKey	= inOwnerKey;
		}

		public Event( EGeneralEvents inEvent, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= inOwner;
			mOwnerKey	= inOwnerKey;
		}

		public Event( EInternalReports inEvent, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= inOwner;
			mOwnerKey	= inOwnerKey;
		}

		/// <summary>
		/// Status, Options, Event, Owner and ForeignOwner are read without null checks, so those
		/// columns must be present and non-null. Nullable columns that are null leave their fields
		/// at null or default.
		/// </summary>
		public Event( DataRow inRow )
		{
			mKey		= new PrimaryKey( inRow, PrimaryKey.EOwner.eUnknown );
			mStatus		= (EEventStatus)(int)inRow[ "Status" ];
			mOptions	= (EEventOptions)(int)inRow[ "Options" ];
			if( !inRow.IsNull( "StartDate" ) )
				mStartDate	= (DateTime?)inRow[ "StartDate" ];
			if( !inRow.IsNull( "EndDate" ) )
				mEndDate	= (DateTime?)inRow[ "EndDate" ];
			if( !inRow.IsNull( "Comments" ) )
				mComments	= inRow[ "Comments" ] as string;
			if( !inRow.IsNull( "FireTime" ) )
				mFireTime	= (DateTime?)inRow[ "FireTime" ];
			if( !inRow.IsNull( "ExpTime" ) )
				mExpTime	= (DateTime?)inRow[ "ExpTime" ];
			if( !inRow.IsNull( "ForeignKey" ) )
				mForeignKey	= new PrimaryKey( inRow, "ForeignKey", PrimaryKey.EOwner.eUnknown );
			if( !inRow.IsNull( "OwnerKey" ) )
				mOwnerKey	= new PrimaryKey( inRow, "OwnerKey", PrimaryKey.EOwner.eUnknown );
			if( !inRow.IsNull( "FK_Triggers" ) )
				mTriggerKey	= new PrimaryKey( inRow, "FK_Triggers", PrimaryKey.EOwner.eUnknown );

			// The boxed Event value has to be a long for this unboxing to work; it is then
			// narrowed to uint.
			mEvent			= (uint)((long)inRow[ "Event" ]);
			mOwner			= (PrimaryKey.EOwner)(int)inRow[ "Owner" ];
			mForeignOwner	= (PrimaryKey.EOwner)(int)inRow[ "ForeignOwner" ];

			if( !inRow.IsNull( "PK_User" ) )
			{
				mUser		= new PrimaryKey( inRow, "PK_User", PrimaryKey.EOwner.eUnknown );
				// UserName comes from the users join in FindEvent; a row from a query without that
				// alias will fail here when PK_User is set.
				mUserName	= inRow[ "UserName" ] as string;
			}
		}

		public PrimaryKey			Key				{ get { return mKey; } }
		/// <summary>
		/// Status and the four date setters mark the event as updated; Comments, Debug and
		/// TriggerKey do not.
		/// </summary>
		public EEventStatus			Status			{ get { return mStatus; } set { mStatus = value; Update = true; } }
		public string				Comments		{ get { return mComments; } set { mComments = value; } }
		public uint					EventCode		{ get { return mEvent; } }
		public PrimaryKey.EOwner	Owner			{ get { return mOwner; } }
		public PrimaryKey			OwnerKey		{ get { return mOwnerKey; } }

		/// <summary>
		/// The setters are private so the foreign key and its owner kind can only change together,
		/// through SetForeignKey.
		/// </summary>
		public PrimaryKey			ForeignKey		{ get { return mForeignKey; } private set { mForeignKey = value; } }
		public PrimaryKey.EOwner	ForeignOwner	{ get { return mForeignOwner; } private set { mForeignOwner = value; } }
		public void					SetForeignKey( PrimaryKey inForeignKey, PrimaryKey.EOwner inForeignKeyOwner )
		{
			ForeignKey		= inForeignKey;
			ForeignOwner	= inForeignKeyOwner;
		}

		public bool					HasStartDate	{ get { return mStartDate.HasValue; } }
		public DateTime?			StartDate		{ get { return mStartDate; } set { mStartDate = value; Update = true; } }
		public bool					HasEndDate		{ get { return mEndDate.HasValue; } }
		public DateTime?			EndDate			{ get { return mEndDate; } set { mEndDate = value; Update = true; } }
		public bool					HasFireTime		{ get { return mFireTime.HasValue; } }
		public DateTime?			FireTime		{ get { return mFireTime; } set { mFireTime = value; Update = true; } }
		public bool					HasExpTime		{ get { return mExpTime.HasValue; } }
		public DateTime?			ExpTime			{ get { return mExpTime; } set { mExpTime = value; Update = true; } }
		public EEventOptions		Options			{ get { return mOptions; } }

		/// <summary>
		/// Sets or clears just the debug bit in mOptions and leaves every other option bit as it
		/// is.
		/// </summary>
		public bool					Debug			{ get { return ((mOptions & EEventOptions.eDebug) != 0); } set { if( value ) mOptions |= EEventOptions.eDebug; else mOptions &= ~EEventOptions.eDebug; } }
		public bool					DontProcess		{ get { return ((mOptions & EEventOptions.eDontProcess) != 0); } }
		/// <summary>
		/// For a loaded event this comes from the stored Options column, and AddParm turns it on;
		/// when it is off, GetParm with a connection skips the query.
		/// </summary>
		public bool					HasParms		{ get { return ((mOptions & EEventOptions.eHasParms) != 0); } }

		public bool					Update			{ get { return mUpdate; } set { mUpdate = value; } }
		public PrimaryKey			TriggerKey		{ get { return mTriggerKey; } set { mTriggerKey = value; } }

		public PrimaryKey			User			{ get { return mUser; } }
		public string				UserName		{ get { return mUserName; } }

		/// <summary>
		/// Checks in order: the don't-process flag, a ready status, then the time window measured
		/// against local DateTime.Now. FireTime is inclusive and ExpTime exclusive. With FireTime
		/// 10:00 and ExpTime 11:00, a call at 10:00 or 10:30 returns true, but a call at 9:59 or
		/// 11:00 returns false. A missing time places no limit on that side.
		/// </summary>
		public bool					ShouldProcess()
		{
			if( DontProcess )
				return false;

			if( mStatus != EEventStatus.eReady )
				return false;

			if( mFireTime.HasValue )
			{
				DateTime	now	= DateTime.Now;
				if( now < mFireTime )
					return false;
			}

			if( mExpTime.HasValue )
			{
				DateTime	now	= DateTime.Now;
				if( now >= mExpTime )
					return false;
			}

			return true;
		}

		public string		GetParm( ConnMgr inConnMgr, long inCode )
		{
			if( !HasParms )
				return null;

			// Loads once; after that the cached list is used, including any parameters added
			// since.
			if( mParms == null )
				LoadParms( inConnMgr );

			return GetParm( inCode );
		}

		/// <summary>
		/// Linear scan that returns the first match, so an earlier entry hides a later duplicate
		/// code. Returns null when nothing is loaded or no code matches.
		/// </summary>
		public string		GetParm( long inCode )
		{
			if( mParms == null )
				return null;

			foreach( EventParm myParm in mParms )
				if( myParm.Code == inCode )
					return myParm.Value;

			return null;
		}

		/// <summary>
		/// Appends without checking for an existing code, so adding the same code twice stores two
		/// entries and GetParm returns the first. Nothing is written until Save.
		/// </summary>
		public void			AddParm( long inCode, string inValue )
		{
			if( (mOptions & EEventOptions.eHasParms) == 0 )
				mOptions	|= EEventOptions.eHasParms;

			if( mParms == null )
				mParms		= new List< EventParm>();

			EventParm		myParm	= new EventParm( inCode, inValue );
			mParms.Add( myParm );
		}

		/// <summary>
		/// Without a key mParms stays null, so the next GetParm with a connection tries the query
		/// again.
		/// </summary>
		private void		LoadParms( ConnMgr inConnMgr )
		{
			// have to have a valid key
			if( mKey == null )
				return;

			string	myCmd	= "SELECT PK_Index, ParmCode, ParmValue FROM actions_eventparms WHERE FK_Events=@FK_Events";
			Query	myQuery	= new Query( inConnMgr, myCmd, "actions_eventparms" );
			myQuery.AddInputParameter( "@FK_Events", mKey );
			DataTable	myTable	= myQuery.Run();
			myQuery.Close();

			// When the event has no stored parameters the result is an empty list rather than
			// null, so later calls don't query again.
			mParms			= new List< EventParm>( myTable.Rows.Count );
			foreach( DataRow myRow in myTable.Rows )
			{
				EventParm	myParm	= new EventParm( myRow );
				mParms.Add( myParm );
			}
		}

		/// <summary>
		/// Returns true once the event and all its parameters are written; any exception is logged
		/// and false is returned. Save writes no PK_User column.
		/// </summary>
		public bool			Save(ConnMgr inConnMgr)
		{
			NonQuery	myUpdate	= null;
			try
			{
				// first save the main event
				string	myCmd;
				if( mKey != null )
					myCmd	= "UPDATE ";
				else
					myCmd	= "INSERT ";

				// Both statements use the same column=value SET list, so only the verb and the
				// WHERE clause change between insert and update.
				myCmd	+= "actions_events SET Status=@Status, FireTime=@FireTime, ExpTime=@ExpTime,"
						+ "Event=@Event, Owner=@Owner, Options=@Options, "
						+ "StartDate=@StartDate, EndDate=@EndDate, Comments=@Comments,"
						+ "OwnerKey=@OwnerKey, ForeignKey=@ForeignKey, ForeignOwner=@ForeignOwner, "
						+ "FK_Triggers=@FK_Triggers";

				if( mKey != null )
					myCmd	+= " WHERE " + PrimaryKey.WhereClause;

				myUpdate	= new NonQuery(inConnMgr, myCmd);

				if( mKey != null )
					mKey.AddWhereParms( myUpdate );

				myUpdate.AddInputParameter( "@Status",			(int)mStatus );
				myUpdate.AddInputParameter( "@FireTime",		mFireTime );
				myUpdate.AddInputParameter( "@ExpTime",			mExpTime );
				myUpdate.AddInputParameter( "@Event",			mEvent);
				myUpdate.AddInputParameter( "@Owner",			(int)mOwner );
				myUpdate.AddInputParameter( "@Options",			(int)mOptions );
				myUpdate.AddInputParameter( "@StartDate",		mStartDate );
				myUpdate.AddInputParameter( "@EndDate",			mEndDate );
				myUpdate.AddInputParameter( "@Comments",		Comments );
				myUpdate.AddInputParameter( "@OwnerKey",		mOwnerKey );
				myUpdate.AddInputParameter( "@ForeignKey",		mForeignKey );
				myUpdate.AddInputParameter( "@ForeignOwner",	(int)mForeignOwner );
				myUpdate.AddInputParameter( "@FK_Triggers",		mTriggerKey );
				// Run hands back the event's key, and it is stored before the parameters are
				// written so that @FK_Events below refers to this event even on a first insert.
				mKey	= myUpdate.Run(mKey);

				if( mParms != null )
				{
					// now do all the event parameters
					foreach( EventParm myParm in mParms )
					{
						if( myParm.Key != null )
							myCmd	= "UPDATE ";
						else
							myCmd	= "INSERT ";

						myCmd	+= "actions_eventparms SET FK_Events=@FK_Events, ParmCode=@ParmCode, ParmValue=@ParmValue";

						if( myParm.Key != null )
							myCmd	+= " WHERE " + PrimaryKey.WhereClause;

						// The same NonQuery is reset for each parameter instead of being
						// recreated.
						myUpdate.Reset( myCmd );

						if( myParm.Key != null )
							myParm.Key.AddWhereParms( myUpdate );

						myUpdate.AddInputParameter( "@FK_Events",		mKey );
						myUpdate.AddInputParameter( "@ParmCode",		myParm.Code );
						myUpdate.AddInputParameter( "@ParmValue",		myParm.Value );
						// Keeping the returned key means the next Save updates this parameter row
						// instead of inserting a copy.
						myParm.Key	= myUpdate.Run(myParm.Key);

					}
				}

				myUpdate.Close();
				return true;
			}
			catch( Exception myEx )
			{
				// If a parameter write fails, the event row may already be saved and mKey already
				// set, so calling Save again updates rather than inserts it.
				HQ.App.Logger.gLogger.Error( myEx, "Event.Save() failed" );

				if( myUpdate != null )
					myUpdate.Close();
			}
			return false;
		}

		/// <summary>
		/// Deletes only from actions_events, matching on PK_Index.
		/// </summary>
		public static void			DeleteEvent( ConnMgr inConnMgr, PrimaryKey inEventKey )
		{
			string	myCmd	= "DELETE FROM actions_events WHERE PK_Index=@PK_Index";
			NonQuery	myNQ	= new NonQuery( inConnMgr, myCmd );
			myNQ.AddInputParameter( "@PK_Index", inEventKey );
			myNQ.Exec();
			myNQ.Close();
		}

		/// <summary>
		/// Removes every event row matching the code, owner key and owner kind, not just the first
		/// one.
		/// </summary>
		public static void			DeleteEvent( ConnMgr inConnMgr, uint inEventCode, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner )
		{
			string	myCmd	= "DELETE FROM actions_events WHERE Event=@Event AND OwnerKey=@OwnerKey AND Owner=@Owner";
			NonQuery	myNQ	= new NonQuery( inConnMgr, myCmd );
			myNQ.AddInputParameter( "@Event",		inEventCode );
			myNQ.AddInputParameter( "@OwnerKey",	inOwnerKey );
			myNQ.AddInputParameter( "@Owner",		(int)inOwner );
			myNQ.Exec();
			myNQ.Close();
		}

		/// <summary>
		/// Returns null when no row matches. With several matches it builds the event from
		/// whichever row comes first, since the query has no ORDER BY. The left join keeps events
		/// that have no user and provides the UserName column the DataRow constructor reads.
		/// </summary>
		public static Event			FindEvent( ConnMgr inConnMgr, uint inEventCode, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner )
		{
			string	myCmd	= "SELECT actions_events.*, users.FullName AS UserName FROM actions_events LEFT JOIN users ON actions_events.PK_User=users.PK_Index"
							+ " WHERE Event=@Event AND OwnerKey=@OwnerKey AND Owner=@Owner";
			Query	myQuery	= new Query( inConnMgr, myCmd, "actions_events" );
			myQuery.AddInputParameter( "@Event",		inEventCode );
			myQuery.AddInputParameter( "@OwnerKey",		inOwnerKey );
			myQuery.AddInputParameter( "@Owner",		(int)inOwner );
			DataTable	myTable	= myQuery.Run();
			myQuery.Close();

			if( myTable.Rows.Count == 0 )
				return null;

			return new Event( myTable.Rows[ 0 ] );
		}

		public Event( School.School.EStudentEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eStudent;
			mOwnerKey	= inOwnerKey;
		}

		/// <summary>
		/// Academy events are stored with the class owner kind.
		/// </summary>
		public Event( School.School.EAcademyEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eClass;
			mOwnerKey	= inOwnerKey;
		}

		public Event( Accounting.EInvoiceEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eInvoice;
			mOwnerKey	= inOwnerKey;
		}

		public Event( Accounting.NewPayroll.EDepositEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eDeposit;
			mOwnerKey	= inOwnerKey;
		}

		public Event( Payroll.EPayrollEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.ePayroll;
			mOwnerKey	= inOwnerKey;
		}

		public Event( Billing.EBillingEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eBilling;
			mOwnerKey	= inOwnerKey;
		}

		public Event( DevSupport.Bugs.EBugReportEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eBugReport;
			mOwnerKey	= inOwnerKey;
		}

		public Event( DevSupport.Bugs.EBugProjectEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eBugProject;
			mOwnerKey	= inOwnerKey;
		}

		public Event( DevSupport.Bugs.EBugModuleEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eBugModule;
			mOwnerKey	= inOwnerKey;
		}

		public Event( Client.EEvents inEvent, PrimaryKey inOwnerKey )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= PrimaryKey.EOwner.eClient;
			mOwnerKey	= inOwnerKey;
		}

		/// <summary>
		/// Same client event codes, but the caller picks the owner kind instead of eClient.
		/// </summary>
		public Event( Client.EEvents inEvent, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= inOwner;
			mOwnerKey	= inOwnerKey;
		}

		/// <summary>
		/// Scheduling events have no default owner kind, so the caller always supplies one.
		/// </summary>
		public Event( Scheduling.ESchedulingEvents inEvent, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner )
		{
			mStatus		= EEventStatus.eReady;
			mEvent		= (uint)inEvent;
			mOwner		= inOwner;
			mOwnerKey	= inOwnerKey;
		}
	}
}
