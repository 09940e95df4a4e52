/*
 * Stores, loads and edits free-text notes kept in the notes table, each attached to an owner
 * record given by an owner type and an optional owner key, and joins users to pick up the author's
 * full name. A Notes instance is filled from a DataRow by Update, through either the row
 * constructor or the key-lookup constructor. Save inserts the note when Key is null and updates it
 * otherwise. The static GetNotes overloads read the notes for an owner. The public owner-based
 * overload also gathers notes from records tied to the same employee, labels them and merges them
 * by DateAdded. Every writer masks off the eAssociatedNote bit, so that bit only exists in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;


namespace HQ.Sales
{
    public class Notes
    {
        /// <summary>
        /// Permission bits that can be combined; eFullControl is 1 | 2 | 4 = 7, every permission at
        /// once.
        /// </summary>
        [Flags]
        public enum EPerms
        {
            eNone      = 0,
            eEdit      = 1,
            eDelete    = 2,
            eEditDate  = 4,

            eFullControl = eEdit | eDelete | eEditDate,
        }

        /// <summary>
        /// Stored as a number in the Priority column; Update reads it back through a byte.
        /// </summary>
        public enum EPriority
        {
            eLow    = 0,
            eNormal = 1,
            eHigh   = 2,
        }

        /// <summary>
        /// Bit values for the Flags column that can be combined. The filtered GetNotes overload
        /// matches only notes that have every requested bit set.
        /// </summary>
        public enum EFlags
        {
            eNone               = 0,
            eCallCenter         = 1 << 0,   // The note is under consideration by the call center
            eCallCenterWaiting  = 1 << 1,   // The call center is waiting for the examiner to return from a session
            eContact            = 1 << 2,   // General contact note

            /// <summary>
            /// 1U &lt;&lt; 31 is 2147483648, which is beyond int's range, so the unchecked cast
            /// turns it into int.MinValue (-2147483648), the sign bit of the int-backed enum.
            /// Loading sets this bit, and every writer clears it with &amp; int.MaxValue.
            /// </summary>
            eAssociatedNote     = unchecked( ( int ) ( 1U << 31 ) ),    // There is a note associated with this entry
        }

        public PrimaryKey   Key         { get; set; }   // Key for the note, if null, it's a new note
        public PrimaryKey.EOwner Owner  { get; set; }   // Dealer, Location, Employee, Badge, User, TestSeries, Cal
        public PrimaryKey   OwnerKey    { get; set; }   // Key for the owner, if null, it's a general note
        public string       Text        { get; set; }   // The note text
        public EPriority    Priority    { get; set; }   // High, Normal, or Low
        public EFlags       Flags       { get; set; }   // Set for a call center note
        public DateTime?    Exp         { get; set; }   // Expiration Date
        public DateTime     DateAdded   { get; set; }   // Date the note was added/edited
        public string       Username    { get; set; }   // Username for outside forms that need it
        public PrimaryKey   UserKey     { get; set; }   // Who entered the note
        public string       Association { get; set; }   // Added string to keep common and associated notes in the correct order

        /// <summary>
        /// Defaults for a new note. Key stays null, so the first Save inserts the note.
        /// </summary>
        public Notes()
        {
            Priority    = EPriority.eNormal;
            DateAdded     = DateTime.Now;
        }

        /// <summary>
        /// The row must have the notes columns plus FullName and FK_Users, because DataRow.IsNull
        /// throws for a column the row doesn't have. Every SELECT here joins users.FullName for
        /// this reason.
        /// </summary>
        public Notes( DataRow inRow )
        {
            Update( inRow );
        }

        public Notes( ConnMgr inConnMgr, PrimaryKey inNoteKey )
        {
            // The WHERE text comes from PrimaryKey.WhereClause, and the note key's AddWhereParms
            // call below binds the values it uses.
            string    SQL = "SELECT notes.*, users.FullName FROM notes LEFT JOIN users ON notes.FK_Users=users.PK_Index WHERE notes." + PrimaryKey.WhereClause;

            Query   query;
            DataTable   tbl;

            query   = new Query( inConnMgr, SQL, "notes", false );

            inNoteKey.AddWhereParms( query );

            tbl     = query.Run();

            query.Close();

            // When no row matches, the object keeps the C# default values: Key is null, Priority
            // is eLow (0) because the parameterless constructor never runs, and DateAdded is
            // DateTime.MinValue. A later Save would therefore insert a new note.
            if ( tbl.Rows.Count == 0 )
            {
                return;
            }

            Update( tbl.Rows[ 0 ] );
        }

        /// <summary>
        /// Copies the columns into the properties. The nullable columns are checked with IsNull
        /// first, because casting DBNull would throw. When one of them is null the property keeps
        /// its previous value rather than being cleared, so reusing an instance for another row can
        /// leave an earlier OwnerKey, Exp, Username or UserKey in place.
        /// </summary>
        public void Update( DataRow inRow )
        {
            Key         = new PrimaryKey( inRow );
            Owner       = ( PrimaryKey.EOwner) inRow[ "Owner" ];

            if ( !inRow.IsNull( "OwnerKey" ) )
            {
                OwnerKey        = new PrimaryKey( inRow, "OwnerKey" );
            }

            Text        = inRow[ "Note" ] as string;
            // The column value must be boxed as a byte for this unboxing to succeed; unboxing any
            // other type throws InvalidCastException.
            Priority    = ( EPriority ) ( byte ) inRow[ "Priority" ];
            Flags       = ( EFlags ) ( int ) Query.ExtractForEnum( inRow, "Flags" );

            if ( !inRow.IsNull( "Exp" ) )
            {
                Exp         = ( DateTime ) inRow[ "Exp" ];
            }

            DateAdded     = ( DateTime ) inRow[ "DateAdded" ];

            if ( !inRow.IsNull( "FullName" ) )
            {
                Username    = inRow[ "FullName" ] as string;
            }

            if ( !inRow.IsNull( "FK_Users" ) )
            {
                UserKey     = new PrimaryKey( inRow, "FK_Users" );
            }
        }

        /// <summary>
        /// CreateNote stores the returned key in Key and resets DateAdded to now, so a second Save
        /// on the same instance goes to UpdateNote instead.
        /// </summary>
        public void Save( ConnMgr inConnMgr )
        {
            if ( Key == null )
            {
                CreateNote( inConnMgr, this );
            }
            else
            {
                UpdateNote( inConnMgr, this );
            }
        }

        /// <summary>
        /// Example: Flags = eCallCenter | eContact (5) and SetFlag(eContact, false) gives 5 &amp;
        /// ~4 = 1, which leaves only eCallCenter.
        /// </summary>
        public void SetFlag( EFlags inFlags, bool inSet )
        {
            if ( inSet )
            {
                Flags |= inFlags;
            }
            else
            {
                Flags &= ~inFlags;
            }
        }

        /// <summary>
        /// Carries the arguments of GetNotesAsync into the task as a single object.
        /// </summary>
        class CNotesState
        {
		    public CNotesState()
		    {
		    }

            public ConnMgr                  ConnMgr     { get; set; }
            public PrimaryKey.EOwner        Owner       { get; set; }
            public PrimaryKey               OwnerKey    { get; set; }
            public bool                     ReverseOrder{ get; set; }
        }

        /// <summary>
        /// Runs the synchronous GetNotes in a task. Its inReverseOrder default is false while the
        /// synchronous overload's default is true, so callers that omit the argument get opposite
        /// orders.
        /// </summary>
        public static Task<List<Notes>>
        GetNotesAsync( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, bool inReverseOrder = false )
        {
            CNotesState     state = new CNotesState() { ConnMgr = inConnMgr, Owner = inOwner, OwnerKey = inOwnerKey, ReverseOrder = inReverseOrder };

            return Task.Factory.StartNew( () => StartGetNotes( state ) );
        }

        private static List<Notes>  StartGetNotes( CNotesState inState )
        {
            return GetNotes( inState.ConnMgr, inState.Owner, inState.OwnerKey, inState.ReverseOrder );
        }

        /// <summary>
        /// Get all notes associated with a specified owner
        /// </summary>
        public static List<Notes>   GetNotes( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, bool inReverseOrder = true )
        {
            List<Notes> notes       = new List<Notes>();
            PrimaryKey  emplKey     = null;

            // A null owner key means a general note for the owner type, so only that owner's rows
            // are read and there is no employee lookup.
            if ( inOwnerKey == null )
            {
                GetNotes( inConnMgr, inOwner, inOwnerKey, notes, inReverseOrder, false );
            }
            else
            {
                // For badge, test-series, polygraph and scheduled-exam owners, the record's
                // employee is looked up. Notes on the employee's other records of those kinds are
                // then gathered into the same list. Other owner types take only their own notes.
                switch ( inOwner )
                {
                    case PrimaryKey.EOwner.eBadge:
                        // Reads FK_Employees from the badge row for the key, yielding null when
                        // none is found. In that case nothing at all is added for a badge owner.
                        emplKey     = Query.QuickQuery( inConnMgr, inOwnerKey, "badges", "FK_Employees", (PrimaryKey)null );
                        if ( emplKey != null )
                        {
                            string  sql;
                            Query   query;
                            DataTable   tbl;

                            sql     = "SELECT PK_Index FROM testseries WHERE FK_Employees=@FK_Employees";
                            query   = new Query( inConnMgr, sql, "testseries", false );
                            query.AddInputParameter( "@FK_Employees", emplKey );
                            tbl     = query.Run();
                            query.Run();

                            // Passing null as the reference key marks every test-series note found
                            // here as associated, labelled "Test".
                            GetNotes( inConnMgr, PrimaryKey.EOwner.eTestSeries, PrimaryKey.BuildKeyList( tbl ), notes, inReverseOrder, null, "Test" );

                            sql     = "SELECT PK_Index FROM badges WHERE FK_Employees=@FK_Employees";
                            query.Reset( sql );
                            query.AddInputParameter( "@FK_Employees", emplKey );
                            tbl     = query.Run();
                            query.Run();

                            // Gathers notes from all of the employee's badges. The requested
                            // badge's own notes compare equal to inOwnerKey and stay unmarked,
                            // while notes of other badges get "Badge" and the associated bit.
                            GetNotes( inConnMgr, PrimaryKey.EOwner.eBadge, PrimaryKey.BuildKeyList( tbl ), notes, inReverseOrder, inOwnerKey, "Badge" );
                        }
                        break;

                    case PrimaryKey.EOwner.eTestSeries:
                        // The employee comes from the test-series row itself, and notes from all
                        // of that employee's test series are gathered, with the requested one left
                        // unmarked.
                        emplKey     = Query.QuickQuery( inConnMgr, inOwnerKey, "testseries", "FK_Employees", (PrimaryKey)null );
                        if ( emplKey != null )
                        {
                            string  sql;
                            Query   query;
                            DataTable   tbl;

                            sql     = "SELECT PK_Index FROM testseries WHERE FK_Employees=@FK_Employees";
                            query   = new Query( inConnMgr, sql, "testseries", false );
                            query.AddInputParameter( "@FK_Employees", emplKey );
                            tbl     = query.Run();
                            query.Run();

                            GetNotes( inConnMgr, PrimaryKey.EOwner.eTestSeries, PrimaryKey.BuildKeyList( tbl ), notes, inReverseOrder, inOwnerKey, "Test" );
                        }
                        break;

                    case PrimaryKey.EOwner.ePolygraph:
                        // A polygraph owner key is looked up in testseries, so it is treated as a
                        // testseries PK_Index. Notes stored under both the polygraph and the
                        // test-series owner types are read for all of the employee's test series.
                        emplKey         = Query.QuickQuery( inConnMgr, inOwnerKey, "testseries", "FK_Employees", (PrimaryKey)null );
                        if ( emplKey != null )
                        {
                            string  sql;
                            Query   query;
                            DataTable   tbl;

                            sql     = "SELECT PK_Index FROM testseries WHERE FK_Employees=@FK_Employees";
                            query   = new Query( inConnMgr, sql, "testseries", false );
                            query.AddInputParameter( "@FK_Employees", emplKey );
                            tbl     = query.Run();

                            GetNotes( inConnMgr, PrimaryKey.EOwner.ePolygraph, PrimaryKey.BuildKeyList( tbl ), notes, inReverseOrder, inOwnerKey, "Polygraph" );
                            GetNotes( inConnMgr, PrimaryKey.EOwner.eTestSeries, PrimaryKey.BuildKeyList( tbl ), notes, inReverseOrder, inOwnerKey, "Polygraph" );

                            sql     = "SELECT PK_Index FROM sch_polygraph WHERE FK_Employees=@FK_Employees";
                            query.Reset( sql );
                            query.AddInputParameter( "@FK_Employees", emplKey );
                            tbl     = query.Run();

                            // Scheduled-exam notes get null as the reference key, so all of them
                            // are marked as associated with the label "Scheduled Exam".
                            GetNotes( inConnMgr, PrimaryKey.EOwner.eSchPolygraph, PrimaryKey.BuildKeyList( tbl ), notes, inReverseOrder, null, "Scheduled Exam" );

                            query.Close();
                        }
                        break;

                    case PrimaryKey.EOwner.eSchPolygraph:
                        // Here the key is a sch_polygraph row. When that row has no employee, the
                        // else branch falls back to the key's own notes alone.
                        emplKey         = Query.QuickQuery( inConnMgr, inOwnerKey, "sch_polygraph", "FK_Employees", (PrimaryKey)null );
                        if ( emplKey != null )
                        {
                            string      sql;
                            Query       query;
                            DataTable   tbl;

                            sql     = "SELECT PK_Index FROM testseries WHERE FK_Employees=@FK_Employees";
                            query   = new Query( inConnMgr, sql, "testseries", false );
                            query.AddInputParameter( "@FK_Employees", emplKey );
                            tbl     = query.Run();

                            // Passing null marks every polygraph-owned note as associated, while
                            // test-series and scheduled-exam notes under the requested key stay
                            // unmarked.
                            GetNotes( inConnMgr, PrimaryKey.EOwner.ePolygraph, PrimaryKey.BuildKeyList( tbl ), notes, inReverseOrder, null, "Polygraph" );
                            GetNotes( inConnMgr, PrimaryKey.EOwner.eTestSeries, PrimaryKey.BuildKeyList( tbl ), notes, inReverseOrder, inOwnerKey, "Polygraph" );

                            sql     = "SELECT PK_Index FROM sch_polygraph WHERE FK_Employees=@FK_Employees";
                            query.Reset( sql );
                            query.AddInputParameter( "@FK_Employees", emplKey );
                            tbl     = query.Run();

                            GetNotes( inConnMgr, PrimaryKey.EOwner.eSchPolygraph, PrimaryKey.BuildKeyList( tbl ), notes, inReverseOrder, inOwnerKey, "Scheduled Exam" );

                            query.Close();
                        }
                        else
                        {
                            GetNotes( inConnMgr, inOwner, inOwnerKey, notes, inReverseOrder, false );
                        }
                        break;
                        
                    default:
                        // Direct notes only. With inAssociatedNote false, no row is flagged and no
                        // label is added.
                        GetNotes( inConnMgr, inOwner, inOwnerKey, notes, inReverseOrder, false );
                        break;
                }
            }

            // emplKey is set only in the employee-linked cases. The person's own notes are then
            // added, all flagged as associated and labelled "Person".
            if ( emplKey != null )
            {
                GetNotes( inConnMgr, PrimaryKey.EOwner.eEmployee, emplKey, notes, inReverseOrder, true, "Person" );
            }

            // Each query ordered only its own rows, so the merged list is sorted again here.
            // Example with an older note A and a newer note B: A.CompareTo(B) is -1, and
            // multiplying by -1 gives 1, so B comes first when inReverseOrder is true. List.Sort
            // is not stable, so notes with equal DateAdded may come out in any order.
            notes.Sort( ( n1, n2 ) => n1.DateAdded.CompareTo( n2.DateAdded ) * ( inReverseOrder ? -1 : 1 ) );

            return notes;
        }

        /// <summary>
        /// Dumb helper function do just a single query
        /// </summary>
        private static void     GetNotes( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, List<Notes> notes, bool inReverseOrder, bool inAssociatedNote, string inAssociation = null )
        {
            // Reads one owner's notes. When inAssociatedNote is true, every row gets the
            // eAssociatedNote bit, and inAssociation is appended to each note's Association.
            const string    SQL     = "SELECT notes.*, users.FullName FROM notes LEFT JOIN users ON notes.FK_Users=users.PK_Index WHERE Owner=@Owner AND OwnerKey=@OwnerKey ORDER BY notes.DateAdded";

            Query       query;
            DataTable   tbl;
            string      sql;

            sql         = SQL;
            // The direction suffix completes the ORDER BY clause, so it must be appended last.
            sql         += inReverseOrder ? " DESC" : " ASC";
            query       = new Query( inConnMgr, sql, "notes", false );
            query.AddInputParameter( "@Owner", ( int ) inOwner );

            if ( inOwnerKey != null )
            {
                query.AddInputParameter( "@OwnerKey", inOwnerKey );
            }

            tbl         = query.Run();

            query.Close();

            foreach ( DataRow row in tbl.Rows )
            {
                Notes   note    = new Notes( row );

                note.Association    += inAssociation;

                notes.Add( note );

                if ( inAssociatedNote )
                {
                    note.Flags      |= EFlags.eAssociatedNote;
                }
            }
        }

        /// <summary>
        /// Reads the notes for one owner type across several owner keys. Rows whose OwnerKey
        /// differs from inOwnerKey, as judged by !=, are labelled and flagged as associated.
        /// </summary>
        private static void GetNotes( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, List<PrimaryKey> inOwnerKeys, List<Notes> notes, bool inReverseOrder, PrimaryKey inOwnerKey, string inAssociation = null )
        {
            const string    SQL     = "SELECT notes.*, users.FullName FROM notes LEFT JOIN users ON notes.FK_Users=users.PK_Index WHERE Owner=@Owner AND OwnerKey IN ";

            // An empty key list can match nothing, so the query is skipped and the list is left
            // unchanged.
            if ( inOwnerKeys.Count == 0 )
            {
                return;
            }

            Query       query;
            DataTable   tbl;
            string      sql;

            // The key list is concatenated into the SQL text; only @Owner is passed as a
            // parameter.
            sql         = SQL + PrimaryKey.BuildList( inOwnerKeys, false );

            sql         += " ORDER BY notes.DateAdded";
            sql         += inReverseOrder ? " DESC" : " ASC";
            query       = new Query( inConnMgr, sql, "notes", false );
            query.AddInputParameter( "@Owner", ( int ) inOwner );

            tbl         = query.Run();

            query.Close();

            foreach ( DataRow row in tbl.Rows )
            {
                Notes   note    = new Notes( row );

                notes.Add( note );

                if ( inOwnerKey != note.OwnerKey )
                {
                    note.Association    += inAssociation;
                    note.Flags          |= EFlags.eAssociatedNote;
                }
            }
        }

        /// <summary>
        /// Returns an owner's unexpired notes that carry all the bits in inFlags. This overload
        /// applies no association or cross-record gathering.
        /// </summary>
        public static List<Notes>   GetNotes( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, EFlags inFlags, bool inReverseOrder = false, DateTime ?inDateRef = null )
        {
            string          sql;
            Query           query;
            DataTable       tbl;
            List<Notes>     notes;

            // With no reference time, expiry is judged against the current local time.
            if ( inDateRef == null )
            {
                inDateRef                   = DateTime.Now;
            }

            // (Flags & @Flags) = @Flags requires every requested bit. Example: @Flags =
            // eCallCenter (1) matches a note with Flags 3, since 3 & 1 = 1, but not one with Flags
            // 4, since 4 & 1 = 0. With eNone (0), every note matches.
            sql         = "SELECT notes.*, users.FullName FROM notes LEFT JOIN users ON notes.FK_Users=users.PK_Index WHERE notes.Owner=@Owner AND (notes.Exp IS NULL OR notes.Exp>@Now) AND (notes.Flags & @Flags)=@Flags AND ";

            // SQL's = NULL is never true, so a null owner key needs IS NULL and no @OwnerKey
            // parameter.
            if ( inOwnerKey == null )
            {
                sql     += "OwnerKey IS NULL";
            }
            else
            {
                sql     += "OwnerKey=@OwnerKey";
            }

            sql     += " ORDER BY notes.DateAdded";
            sql     += inReverseOrder ? " DESC" : " ASC";

            query   = new Query( inConnMgr, sql, "notes", false );

            query.AddInputParameter( "@Owner", ( int ) inOwner );

            if ( inOwnerKey != null )
            {
                query.AddInputParameter( "@OwnerKey", inOwnerKey );
            }

            // A note whose Exp equals the reference time is already treated as expired, because
            // the comparison is strict.
            query.AddInputParameter( "@Now", inDateRef.Value );

            query.AddInputParameter( "@Flags", ( int ) inFlags );

            tbl         = query.Run();

            query.Close();

            notes       = new List<Notes>( tbl.Rows.Count );

            foreach ( DataRow row in tbl.Rows )
            {
                Notes   note    = new Notes( row );

                notes.Add( note );
            }

            return notes;
        }

        /// <summary>
        /// Returns without error on a null connection, a null note or an unsaved note that has no
        /// Key.
        /// </summary>
        public static void UpdateNote( ConnMgr inConnMgr, Notes inNote )
        {
            if ( inConnMgr == null || inNote == null || inNote.Key == null )
            {
                return;
            }

            EFlags          flags   = inNote.Flags;

            // int.MaxValue is 0x7FFFFFFF, so this clears only bit 31. The in-memory
            // eAssociatedNote marker is therefore never written to the row.
            flags   &= ( EFlags ) int.MaxValue;
            const string    SQL     = "UPDATE notes SET FK_Users=@FK_Users, DateAdded=@DateAdded, Note=@Note, Priority=@Priority, Flags=@Flags, Exp=@Exp WHERE ";

            NonQuery    query;
            string      sql;

            sql     = SQL + PrimaryKey.WhereClause;

            query   = new NonQuery( inConnMgr, sql );
            inNote.Key.AddWhereParms( query );

            // The current connection's user becomes the note's author. When the connection has no
            // user, the note's stored UserKey is kept.
            if ( inConnMgr.UserKey == null )
            {
                query.AddInputParameter( "@FK_Users", inNote.UserKey );
            }
            else
            {
                query.AddInputParameter( "@FK_Users", inConnMgr.UserKey );
            }

            // Writes the note's own DateAdded, unlike the overload below, which leaves DateAdded
            // untouched.
            query.AddInputParameter( "@DateAdded", inNote.DateAdded );
            query.AddInputParameter( "@Note", inNote.Text );
            query.AddInputParameter( "@Priority", ( int ) inNote.Priority );
            query.AddInputParameter( "@Flags", ( int ) flags );
            query.AddInputParameter( "@Exp", inNote.Exp );
            query.Run( inNote.Key );
            query.Close();
        }

        /// <summary>
        /// Updates a note by key without loading it first. It has no null checks, always records
        /// the connection's user, and keeps the stored DateAdded.
        /// </summary>
        public static void UpdateNote( ConnMgr inConnMgr, PrimaryKey inNoteKey, string inNote, EPriority inPriority, EFlags inFlags, DateTime ?inExp )
        {
            EFlags          flags   = inFlags;

            flags   &= ( EFlags ) int.MaxValue;
            const string    SQL     = "UPDATE notes SET FK_Users=@FK_Users, Note=@Note, Priority=@Priority, Flags=@Flags, Exp=@Exp WHERE ";

            NonQuery    query;
            string      sql;

            sql     = SQL + PrimaryKey.WhereClause;

            query   = new NonQuery( inConnMgr, sql );
            inNoteKey.AddWhereParms( query );

            query.AddInputParameter( "@FK_Users", inConnMgr.UserKey );
            query.AddInputParameter( "@Note", inNote );
            query.AddInputParameter( "@Priority", ( int ) inPriority );
            query.AddInputParameter( "@Flags", ( int ) flags );
            query.AddInputParameter( "@Exp", inExp );
            query.Run( inNoteKey );
            query.Close();
        }

        /// <summary>
        /// Inserts a note. DateAdded is overwritten with the current time on both the instance and
        /// the row, and the key returned by Run is stored back into inNote.Key.
        /// </summary>
        public static PrimaryKey CreateNote( ConnMgr inConnMgr, Notes inNote )
        {
            const string    SQL     = "INSERT notes SET FK_Users=@FK_Users, Note=@Note, Priority=@Priority, Flags=@Flags, Exp=@Exp, Owner=@Owner, OwnerKey=@OwnerKey, DateAdded=@DateAdded";

            NonQuery    query;

            EFlags      flags   = inNote.Flags;

            flags   &= ( EFlags ) int.MaxValue;

            inNote.DateAdded = DateTime.Now;

            query   = new NonQuery( inConnMgr, SQL );

            query.AddInputParameter( "@Owner", ( int ) inNote.Owner );
            query.AddInputParameter( "@OwnerKey", inNote.OwnerKey );
            query.AddInputParameter( "@DateAdded", inNote.DateAdded );
            query.AddInputParameter( "@FK_Users", inConnMgr.UserKey );
            query.AddInputParameter( "@Note", inNote.Text );
            query.AddInputParameter( "@Priority", ( int ) inNote.Priority );
            query.AddInputParameter( "@Flags", ( int ) flags );
            query.AddInputParameter( "@Exp", inNote.Exp );

            inNote.Key      = query.Run( inNote.Key );

            query.Close();

            return inNote.Key;
        }

        /// <summary>
        /// Inserts a note from loose values and returns its new key without creating a Notes
        /// instance. It masks the flags the same way as the other writers.
        /// </summary>
        public static PrimaryKey CreateNote( ConnMgr inConnMgr, string inNote, EPriority inPriority, EFlags inFlags, DateTime ?inExp, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey )
        {
            const string    SQL     = "INSERT notes SET FK_Users=@FK_Users, Note=@Note, Priority=@Priority, Flags=@Flags, Exp=@Exp, Owner=@Owner, OwnerKey=@OwnerKey, DateAdded=@DateAdded";

            PrimaryKey  noteKey;
            NonQuery    query;

            EFlags      flags   = inFlags;

            flags   &= ( EFlags ) int.MaxValue;

            query   = new NonQuery( inConnMgr, SQL );

            query.AddInputParameter( "@Owner", ( int ) inOwner );
            query.AddInputParameter( "@OwnerKey", inOwnerKey );
            query.AddInputParameter( "@DateAdded", DateTime.Now );
            query.AddInputParameter( "@FK_Users", inConnMgr.UserKey );
            query.AddInputParameter( "@Note", inNote );
            query.AddInputParameter( "@Priority", ( int ) inPriority );
            query.AddInputParameter( "@Flags", ( int ) flags );
            query.AddInputParameter( "@Exp", inExp );

            noteKey   = query.Run((PrimaryKey)null);

            query.Close();

            return noteKey;
        }

        /// <summary>
        /// A null key is ignored silently. Otherwise the matching note row is deleted.
        /// </summary>
        public static void  DeleteNote( ConnMgr inConnMgr, PrimaryKey inNoteKey )
        {
            if ( inNoteKey == null )
            {
                return;
            }

            const string    SQL = "DELETE FROM notes WHERE ";

            string      sql;
            NonQuery    query;

            sql     = SQL + PrimaryKey.WhereClause;

            query   = new NonQuery( inConnMgr, sql );
            inNoteKey.AddWhereParms( query );
            query.Exec();
            query.Close();
        }

        /// <summary>
        /// Reassigns every note of one owner to another. There are two SQL forms because a null
        /// current key needs IS NULL rather than =.
        /// </summary>
        static public void MoveNotes( ConnMgr inConnMgr, PrimaryKey.EOwner inCurOwner, PrimaryKey inCurOwnerKey, PrimaryKey.EOwner inNewOwner, PrimaryKey inNewOwnerKey )
        {
            if ( inCurOwnerKey == null )
            {
                string      sql;
                NonQuery    query;

                sql     = "UPDATE notes SET Owner=@NewOwner, OwnerKey=@NewOwnerKey WHERE Owner=@CurOwner AND OwnerKey IS NULL";

                query   = new NonQuery( inConnMgr, sql );

                query.AddInputParameter( "@CurOwner", ( int ) inCurOwner );
                query.AddInputParameter( "@NewOwner", ( int ) inNewOwner );
                query.AddInputParameter( "@NewOwnerKey", inNewOwnerKey );

                query.Exec();

                query.Close();
            }
            else
            {
                string      sql;
                NonQuery    query;

                sql     = "UPDATE notes SET Owner=@NewOwner, OwnerKey=@NewOwnerKey WHERE Owner=@CurOwner AND OwnerKey=@CurOwnerKey";

                query   = new NonQuery( inConnMgr, sql );

                query.AddInputParameter( "@CurOwner", ( int ) inCurOwner );
                query.AddInputParameter( "@CurOwnerKey", inCurOwnerKey );
                query.AddInputParameter( "@NewOwner", ( int ) inNewOwner );
                query.AddInputParameter( "@NewOwnerKey", inNewOwnerKey );

                query.Exec();

                query.Close();
            }
        }
    }
}
