/*
 * Edits a contract position and which contract items it requires, then writes the position, its
 * requirements and their pre-requisites to the database. Each constructor stores the connection
 * and code list, gets a position (new, passed in, or read by key) and fills the requirement list,
 * and the new and passed-in cases also copy the position into the controls. LoadRequirements
 * builds every available requirement from the contract's items and from the server's base
 * contract. LoadPosRequirements then swaps in the position's saved requirements, checked. On Save,
 * DoSave copies the controls back, writes the position row, then each requirement row, then
 * pre-requisite rows, in that order, because each step needs a key from the one before.
 */
using static HQ.Tests;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using static HQ.Contracts.CAEditPosition;


namespace HQ.Contracts
{
    public partial class CAEditPosition : Form
    {
        /// <summary>
        /// Connection shared by every query and command this form runs.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// Position being edited; the new-position constructor creates it unsaved with a null Key.
        /// </summary>
        private CAContract.CAPosition mPosition;
        private List<NAICS> mAvailableCodes;
        /// <summary>
        /// Holds the same CAReq objects as lv_AvailReqs.Items; CreateReq and LoadPosRequirements
        /// add to and remove from both together, and this list is the pool searched for candidate
        /// pre-requisites.
        /// </summary>
        private List<CAReq> mAvailReqs;

        /// <summary>
        /// Creates an unsaved position for the given contract and loads the requirements available
        /// to that contract.
        /// </summary>
        public CAEditPosition( ConnMgr inConnMgr, PrimaryKey inContractKey, List<NAICS> inAvaiableCodes, bool isNew )
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mAvailableCodes = inAvaiableCodes;

            PrepareForNew( inContractKey );
        }

        /// <summary>
        /// Edits a position object the caller already holds; changes are written into that same
        /// object on save.
        /// </summary>
        public CAEditPosition( ConnMgr inConnMgr, CAContract.CAPosition inPosition, List<NAICS> inAvaiableCodes )
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mPosition = inPosition;
            mAvailableCodes = inAvaiableCodes;

            LoadRequirements();

            SetupUI();
        }

        /// <summary>
        /// Reads the position row by key, then loads its requirements.
        /// </summary>
        public CAEditPosition( ConnMgr inConnMgr, PrimaryKey inPositionKey, List<NAICS> inAvaiableCodes )
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mAvailableCodes = inAvaiableCodes;

            LoadData( inPositionKey );

            LoadRequirements();
        }

        /// <summary>
        /// The edited position; after a save its Key and those of its checked requirements hold the
        /// values returned by the writes.
        /// </summary>
        public CAContract.CAPosition Position
        {
            get
            {
                return mPosition;
            }
        }

        private void PrepareForNew( PrimaryKey inContractKey )
        {
            mPosition = new CAContract.CAPosition( inContractKey );
            LoadRequirements();
            SetupUI();
        }

        /// <summary>
        /// Reads one ca_positions row by primary key; an empty result makes Rows[0] throw
        /// IndexOutOfRangeException.
        /// </summary>
        private void LoadData( PrimaryKey inPositionKey )
        {
            string theSQL = "SELECT * FROM ca_positions WHERE " + PrimaryKey.WhereClause;
            Query theQuery = new Query( mConnMgr, theSQL, "ca_positions", false );
            inPositionKey.AddWhereParms( theQuery );
            DataTable theData = theQuery.Run();
            theQuery.Close();

            DataRow theRow = theData.Rows[0];
            mPosition = new CAContract.CAPosition( mConnMgr, theRow );
        }
        
        /// <summary>
        /// Merges the position's saved requirements into the list, which must already hold the
        /// available requirements. For each saved requirement, a matching unsaved entry (same
        /// BaseOwner and BaseKey when either key is null) lends its ItemName and ItemType,
        /// replacing the placeholders set by the DataRow constructor, and is removed from both
        /// collections. The saved requirement is then added checked, so it is written back with
        /// UPDATE rather than INSERT; one with no match keeps the placeholder texts.
        /// </summary>
        private void LoadPosRequirements()
        {
            mPosition.LoadRequirements( mConnMgr );
            foreach ( CAReq theReq in mPosition.mReqs )
            {
                foreach ( CAReq theReq2 in lv_AvailReqs.Items )
                {
                    if ( theReq2 == theReq )
                    {
                        theReq.ItemName = theReq2.ItemName;
                        theReq.ItemType = theReq2.ItemType;
                        // Removing from the collection being walked is only allowed because the
                        // break follows at once and ends the loop.
                        lv_AvailReqs.Items.Remove( theReq2 );
                        mAvailReqs.Remove( theReq2 );
                        break;
                    }
                }

                theReq.UpdateItems();
                theReq.Checked = true;
                lv_AvailReqs.Items.Add( theReq );
                mAvailReqs.Add( theReq );
            }
        }

        private void SetupUI()
        {
            t_Position.Text = mPosition.PositionName;
            t_Descr.Text = mPosition.Descr;
            // The checkbox controls whether ud_Openings is enabled through
            // c_Openings_CheckedChanged, and whether DoSave stores a count or null.
            if ( mPosition.Openings.HasValue )
            {
                c_Openings.Checked = true;
                ud_Openings.Value = (decimal)mPosition.Openings.Value;
            }
            else
            {
                c_Openings.Checked = false;
            }
            dt_Open.Value = mPosition.OpenDate;
            if ( mPosition.CloseDate.HasValue )
            {
                dt_Close.Value = mPosition.CloseDate.Value;
            }
        }

        /// <summary>
        /// Hooking ItemCheck here rather than in a constructor keeps it from firing for the Checked
        /// flags that LoadPosRequirements set before the form loads.
        /// </summary>
        private async void CAEditPosition_Load( object sender, EventArgs e )
        {
            lv_AvailReqs.ItemCheck += lv_AvailReqs_ItemCheck;
        }

        /// <summary>
        /// DoSave runs first; if it throws, the result stays unset and the dialog stays open.
        /// </summary>
        private void b_Save_Click( object sender, EventArgs e )
        {
            DoSave();

            DialogResult = DialogResult.OK;

            Close();
        }

        /// <summary>
        /// Copies the controls into mPosition and writes it, then walks the list twice: first to
        /// insert, update or delete requirement rows, then to insert or delete pre-requisite rows.
        /// One NonQuery is reused with Reset for every statement and closed at the end. A null Key
        /// means the row has never been saved, so it selects INSERT, and the key returned by Run is
        /// stored back.
        /// </summary>
        private void DoSave()
        {
            mPosition.PositionName = t_Position.Text;
            mPosition.Descr = t_Descr.Text;
            
            if ( c_Openings.Checked )
            {
                mPosition.Openings = (int)ud_Openings.Value;
            }
            else
            {
                mPosition.Openings = null;
            }
            mPosition.OpenDate = dt_Open.Value;
            if ( dt_Close.Checked )
            {
                mPosition.CloseDate = dt_Close.Value;
            }
            else
            {
                mPosition.CloseDate = null;
            }

            // Both branches use SET syntax, so only the WHERE clause differs between insert and
            // update.
            string theSQL = mPosition.Key == null ? "INSERT " : "UPDATE ";

            theSQL += "ca_positions SET Name=@Name, Description=@Description, Openings=@Openings, FK_Contracts=@FK_Contracts,OpenDate=@OpenDate, CloseDate=@CloseDate";
            if ( mPosition.Key != null )
            {
                theSQL += " WHERE " + PrimaryKey.WhereClause;
            }

            NonQuery theCmd = new NonQuery( mConnMgr, theSQL );

            if ( mPosition.Key != null )
            {
                mPosition.Key.AddWhereParms( theCmd );
            }
            theCmd.AddInputParameter( "@FK_Contracts", mPosition.ContractKey );
            theCmd.AddInputParameter( "@Name", t_Position.Text );
            theCmd.AddInputParameter( "@Description", t_Descr.Text );

            if ( c_Openings.Checked )
            {
                theCmd.AddInputParameter( "@Openings", (int)ud_Openings.Value );
            }
            else
            {
                ( (QueryBase)theCmd ).AddInputParameter( "@Openings", (PrimaryKey)null );
            }
            theCmd.AddInputParameter( "@OpenDate", dt_Open.Value );
            if ( dt_Close.Checked )
            {
                theCmd.AddInputParameter( "@CloseDate", dt_Close.Value );
            }
            else
            {
                ( (QueryBase)theCmd ).AddInputParameter( "@CloseDate", (PrimaryKey)null );
            }

            // Run returns the position's key, which is new after an insert; it must be stored
            // before the requirement rows, which reference it through @FK_CAPositions.
            PrimaryKey theKey = theCmd.Run( mPosition.Key );
            mPosition.Key = theKey;

            //
            //  save requirements
            //

            foreach ( CAReq theReq in lv_AvailReqs.Items )
            {
                // Checked items are inserted or updated and added to the position; unchecked items
                // are deleted only if they were saved before, and unchecked unsaved items are
                // skipped.
                if ( theReq.Checked )
                {
                    theSQL = theReq.Key == null ? "INSERT " : "UPDATE ";

                    theSQL += "ca_posreqs SET FK_CAPositions=@FK_CAPositions, FK_CAItem=@FK_CAItem, Level=@Level,BaseOwner=@BaseOwner, BaseKey=@BaseKey";
                    if ( theReq.Key != null )
                    {
                        theSQL += " WHERE " + PrimaryKey.WhereClause;
                    }

                    theCmd.Reset( theSQL );

                    if ( theReq.Key != null )
                    {
                        theReq.Key.AddWhereParms( theCmd );
                    }
                    theCmd.AddInputParameter( "@FK_CAPositions", mPosition.Key );
                    theCmd.AddInputParameter( "@FK_CAItem", theReq.ItemKey );
                    theCmd.AddInputParameter( "@Level", theReq.Level );
                    theCmd.AddInputParameter( "@BaseOwner", theReq.BaseOwner );
                    theCmd.AddInputParameter( "@BaseKey", theReq.BaseKey );

                    theReq.Key = theCmd.Run( theReq.Key );

                    mPosition.AddReq( theReq );
                }
                else
                {
                    if ( theReq.Key != null )
                    {
                        theSQL = "DELETE FROM ca_posreqs WHERE " + PrimaryKey.WhereClause;
                        theCmd.Reset( theSQL );
                        theReq.Key.AddWhereParms( theCmd );
                        theCmd.Run();

                        mPosition.RemoveReq( theReq );
                    }
                }
            }

            //
            //  save pre-reqs
            //

            foreach ( CAReq theReq in lv_AvailReqs.Items )
            {
                // Runs after the requirement loop because inserts need theReq.Key, which that loop
                // sets for newly saved requirements.
                if ( theReq.Prereqs == null || theReq.Prereqs.Count == 0 )
                {
                    continue;
                }

                if ( theReq.Checked )
                {
                    foreach ( CAPreReq thePreReq in theReq.Prereqs )
                    {
                        // Only pre-requisites without a key are inserted; those already saved are
                        // left as they are.
                        if ( thePreReq.Key == null )
                        {
                            //
                            //  add pre-req
                            //
                            theSQL = "INSERT ca_posprereqs SET ReqKey=@ReqKey, PrereqKey=@PrereqKey";

                            theCmd.Reset( theSQL );

                            theCmd.AddInputParameter( "@ReqKey", theReq.Key );
                            theCmd.AddInputParameter( "@PrereqKey", thePreReq.Req.Key );

                            thePreReq.Key = theCmd.Run( thePreReq.Key );
                        }
                    }
                }
                else
                {
                    // An unchecked requirement has all its saved pre-requisite rows deleted.
                    foreach ( CAPreReq thePreReq in theReq.Prereqs )
                    {
                        if ( thePreReq.Key != null )
                        {
                            theSQL = "DELETE FROM ca_posprereqs WHERE " + PrimaryKey.WhereClause;

                            theCmd.Reset( theSQL );

                            thePreReq.Key.AddWhereParms( theCmd );

                            theCmd.Run();
                        }
                    }
                }
            }
            theCmd.Close();
        }

        /// <summary>
        /// Any dialog result other than Cancel replaces the description with the editor's plain
        /// text, dropping rich-text formatting.
        /// </summary>
        private void b_Editor_Click( object sender, EventArgs e )
        {
            RTFEditor theEditor = new RTFEditor( t_Descr.Text, false );
            DialogResult theResult = theEditor.ShowDialog( this );

            if ( theResult == DialogResult.Cancel )
            {
                return;
            }

            t_Descr.Text = theEditor.PlainText;
        }

        private void c_Openings_CheckedChanged( object sender, EventArgs e )
        {
            ud_Openings.Enabled = c_Openings.Checked;
        }

        /// <summary>
        /// Rebuilds mAvailReqs and the list view items from the position's contract, then from the
        /// contract named by the server value CA_BaseContractKey if one is set. One Query is shared
        /// by all nested loads and closed before LoadPosRequirements, which must come last so it
        /// can match against the full list.
        /// </summary>
        private void LoadRequirements()
        {
            mAvailReqs = new List<CAReq>();

            Query theQuery = new Query( mConnMgr, false );

            LoadCAReqs( mPosition.ContractKey, theQuery );

            //
            //  also load base contract initial requirements
            //

            string theValue = mConnMgr.GetServerValue( "CA_BaseContractKey", null, false );
            if ( theValue != null )
            {
                LoadCAReqs( new PrimaryKey( theValue ), theQuery );
            }
            theQuery.Close();
            //
            //  Load requirements used on the position
            //
            LoadPosRequirements();
        }

        /// <summary>
        /// Reads the contract's type and loads that type's requirements under inItemKey; for a
        /// cleared-applicants contract it loads that contract's own CA items instead, each under
        /// its own item key. Other contract types add nothing.
        /// </summary>
        private void LoadContractReqs( PrimaryKey inContractKey, Query q , PrimaryKey inItemKey )
        {
            string theSQL = "SELECT ContractType FROM contracts WHERE " + PrimaryKey.WhereClause;
            q.Reset( theSQL );
            inContractKey.AddWhereParms( q );
            DataTable theTable = q.Run();
            // The column is unboxed as byte before the enum cast, so it must hold a byte value.
            Contract.EContractType theType = (Contract.EContractType)(byte)theTable.Rows[0]["ContractType"];
            switch ( theType )
            {
                case Contract.EContractType.eBadging:
                    LoadBadgingReqs( inContractKey, q, inItemKey );
                    break;
                case Contract.EContractType.ePolygraph:
                    LoadPolygraphReqs( inContractKey, q, inItemKey );
                    break;
                case Contract.EContractType.eClearedApplicants:
                    LoadCAReqs( inContractKey, q );
                    break;
            }
        }

        /// <summary>
        /// Adds one requirement per test type authorised for polygraph on the contract, named by
        /// the test type and keyed by its PK_Index.
        /// </summary>
        private void LoadPolygraphReqs( PrimaryKey inContractKey, Query q, PrimaryKey inItemKey )
        {
            string theSQL = "SELECT testtypes.PK_Index, testtypes.Name";
            theSQL += " FROM poly_auths";
            theSQL += " INNER JOIN testtypes";
            theSQL += " ON poly_auths.FK_TestTypes=testtypes.PK_Index";
            theSQL += " WHERE poly_auths.FK_Contracts=@FK_Contracts";
            q.Reset( theSQL );
            q.AddInputParameter( "@FK_Contracts", inContractKey );
            DataTable theTable = q.Run();

            foreach ( DataRow theRow in theTable.Rows )
            {
                CreateReq( theRow["Name"] as string, "Polygraph", inItemKey, PrimaryKey.EOwner.eTestType, new PrimaryKey( theRow ) );
            }
        }

        /// <summary>
        /// Adds one requirement per badge type authorised for the contract, named by its
        /// description; the base key is the badge type's FK_TestTypes, so it is recorded as a test
        /// type and not as the badge.
        /// </summary>
        private void LoadBadgingReqs( PrimaryKey inContractKey, Query q, PrimaryKey inItemKey )
        {
            string theSQL = "SELECT badgetypes.PK_Index, badgetypes.Descr, badgetypes.FK_TestTypes";
            theSQL += " FROM badge_clientauth";
            theSQL += " INNER JOIN badgetypes";
            theSQL += " ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index";
            theSQL += " WHERE badge_clientauth.FK_Contracts=@FK_Contracts";
            q.Reset( theSQL );
            q.AddInputParameter( "@FK_Contracts", inContractKey );
            DataTable theTable = q.Run();

            foreach ( DataRow theRow in theTable.Rows )
            {
                CreateReq( theRow["Descr"] as string, "Badging", inItemKey, PrimaryKey.EOwner.eTestType, new PrimaryKey( theRow, "FK_TestTypes" ) );
            }
        }

        /// <summary>
        /// Loads the contract's items with Status 0, dispatching on each row's FO_Owner: a contract
        /// owner expands into that contract's requirements, a test type owner becomes one
        /// requirement, and other owners add nothing. Nested calls reset q, but the loop walks the
        /// DataTable already returned by Run.
        /// </summary>
        private void LoadCAReqs( PrimaryKey inContractKey, Query q )
        {
            string theSQL = "SELECT PK_Index, FO_Owner, FK_Owner FROM ca_items WHERE ca_items.Status=0 AND FK_Contracts=@FK_Contracts";
            q.Reset( theSQL );
            q.AddInputParameter( "@FK_Contracts", inContractKey );
            DataTable theTable = q.Run();

            foreach ( DataRow theRow in theTable.Rows )
            {
                PrimaryKey.EOwner theOwner = (PrimaryKey.EOwner)(int)theRow["FO_Owner"];
                PrimaryKey theKey = new PrimaryKey( theRow, "FK_Owner" );
                PrimaryKey theItemKey = new PrimaryKey( theRow );
                switch ( theOwner )
                {
                    case PrimaryKey.EOwner.eContract:
                        LoadContractReqs( theKey, q, theItemKey );
                        break;
                    case PrimaryKey.EOwner.eTestType:
                        LoadTestTypeReq( theKey, q, theItemKey );
                        break;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Adds one requirement for a test type, labelled by the first matching flag in the order
        /// Questionnaire, EyeDetect, VerifEye, Polygraph; a value with both the questionnaire and
        /// polygraph bits is shown as Questionnaire, and one with none of them as Test Type.
        /// </summary>
        private void LoadTestTypeReq( PrimaryKey inTestTypeKey, Query q, PrimaryKey inItemKey )
        {
            string theSQL = "SELECT Name, Type FROM testtypes WHERE " + PrimaryKey.WhereClause;
            q.Reset( theSQL );
            inTestTypeKey.AddWhereParms( q );
            DataTable theTable = q.Run();
            DataRow theRow = theTable.Rows[0];

            string theName = theRow["Name"] as string;
            string theType = "Test Type";
            // The column is unboxed as long and then narrowed, so it must hold a 64-bit value.
            ETestTypes theTestType = (ETestTypes)(int)(long)theRow["Type"];
            if ( ( theTestType & ETestTypes.eQuestionnaire ) != 0 )
            {
                theType = "Questionnaire";
            }
            else if ( ( theTestType & ETestTypes.eEyeDetect ) != 0 )
            {
                theType = "EyeDetect";
            }
            else if ( ( theTestType & ETestTypes.eVerifEye ) != 0 )
            {
                theType = "VerifEye";
            }
            else if ( ( theTestType & ETestTypes.ePolygraphQs ) != 0 )
            {
                theType = "Polygraph";
            }
            CreateReq( theName, theType, inItemKey, PrimaryKey.EOwner.eTestType, inTestTypeKey );
        }

        /// <summary>
        /// New requirements start unsaved, unchecked and Mandatory, and go into both collections so
        /// they stay in step.
        /// </summary>
        private void CreateReq( string inName, string inType, PrimaryKey inItemKey, PrimaryKey.EOwner inBaseOwner, PrimaryKey inBaseKey )
        {
            CAReq req = new CAReq( inName, inType, inItemKey, inBaseOwner, inBaseKey );
            lv_AvailReqs.Items.Add( req );
            mAvailReqs.Add( req );
        }

        private void lv_AvailReqs_DoubleClick( object sender, EventArgs e )
        {
            DoEditReq();
        }

        /// <summary>
        /// Offers the candidates that FindSuitablePreReqs picks from mAvailReqs and returns false
        /// only when the dialog is cancelled.
        /// </summary>
        private bool DoAddReq( CAReq inReq )
        {
            List<CAReq> preqs = CAEditPositionReq.FindSuitablePreReqs( inReq, mAvailReqs );

            CAEditPositionReq editReq = new CAEditPositionReq( inReq, preqs );
            DialogResult theResult = editReq.ShowDialog( this );
            if ( theResult == DialogResult.Cancel )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// MultiSelect is off, so the first selected item is the only one; returns false with
        /// nothing selected.
        /// </summary>
        private bool DoEditReq()
        {
            if ( lv_AvailReqs.SelectedItems.Count == 0 )
            {
                return false;
            }
            CAReq selReq = lv_AvailReqs.SelectedItems[0] as CAReq;
            return DoEditReq( selReq );
        }

        /// <summary>
        /// Only checked items can be edited, because pre-requisites are written in DoSave only for
        /// checked requirements.
        /// </summary>
        private bool DoEditReq( CAReq inReq )
        {

            if ( inReq.Checked == false )
            {
                MessageBox.Show( this, "This item is not a requirement. Please make it a requirement before editing it.", "Edit Requirement", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return false;
            }

            List<CAReq> preqs = CAEditPositionReq.FindSuitablePreReqs( inReq, mAvailReqs );

            CAEditPositionReq editReq = new CAEditPositionReq( inReq, preqs );
            DialogResult theResult = editReq.ShowDialog( this );
            if ( theResult == DialogResult.Cancel )
            {
                return false;
            }
            return true;
        }

        private bool DoRemoveReq( CAReq inReq )
        {
            return true;
        }

        private void lv_AvailReqs_ItemCheck( object sender, ItemCheckEventArgs e )
        {
        }

        private void b_EditPreReqs_Click( object sender, EventArgs e )
        {
            DoEditReq();
        }

        /// <summary>
        /// Clearing detaches the CAReq items from this list view; a ListViewItem still owned by one
        /// ListView cannot be added to another.
        /// </summary>
        private void CAEditPosition_FormClosed( object sender, FormClosedEventArgs e )
        {
            lv_AvailReqs.Items.Clear();
        }

        /// <summary>
        /// Links a requirement to one of its pre-requisite requirements; a null key marks a link
        /// not yet saved.
        /// </summary>
        public class CAPreReq : PKListItem
        {
            public CAReq Req { get; set; }

            public CAPreReq( CAReq inReq ) : base( (PrimaryKey)null )
            {
                Req = inReq;
                UpdateItems();
            }

            public CAPreReq( PrimaryKey inKey, CAReq inReq ) : base( inKey )
            {
                Req = inReq;
                UpdateItems();
            }

            /// <summary>
            /// Shows the linked requirement's name, type and level in the three list columns.
            /// </summary>
            public override void UpdateItems()
            {
                string[] theItems = { Req.ItemName, Req.ItemType, Req.Level.ToString() };

                SetItems( theItems );
            }
        }

        /// <summary>
        /// A list row that is also a position requirement: it names a CA item, the base record it
        /// stands for (BaseOwner and BaseKey) and a level, and shows an arrow image when it has
        /// pre-requisites.
        /// </summary>
        public class CAReq : PKListItem
        {
            /// <summary>
            /// Values are spaced by ten and are stored as the Level column.
            /// </summary>
            public enum ELevel
            {
                None = 0,
                Optional = 10,
                Recommended = 20,
                Mandatory = 30
            }

            public ELevel Level { get; set; }
            public string ItemName { get; set; }
            public string ItemType { get; set; }
            public PrimaryKey ItemKey { get; set; }
            public PrimaryKey.EOwner BaseOwner { get; set; }    
            public PrimaryKey BaseKey { get; set; }

            public List<CAPreReq> Prereqs { get; set; }
            public CAReq BaseReq { get; set; }

            /// <summary>
            /// Builds a saved requirement from a ca_posreqs row; ItemName and ItemType hold
            /// placeholders until LoadPosRequirements copies them from a matching available entry.
            /// </summary>
            public CAReq( DataRow row ) : base( row )
            {
                Level = (ELevel)(int)row["Level"];
                ItemName = "TODO";
                ItemType = "TODO";
                ItemKey = new PrimaryKey( row,"FK_CAItem");
                BaseOwner = (PrimaryKey.EOwner)(int)row["BaseOwner"];
                BaseKey = new PrimaryKey( row,"BaseKey");
            }

            public CAReq( string inItemName, string inItemType, PrimaryKey inItemKey, PrimaryKey.EOwner inBaseOwner, PrimaryKey inBaseKey ) : base( (PrimaryKey)null )
            {
                Level = ELevel.Mandatory;
                ItemName = inItemName;
                ItemType = inItemType;
                ItemKey = inItemKey;
                BaseOwner = inBaseOwner;
                BaseKey = inBaseKey;

                UpdateItems();
            }

            /// <summary>
            /// Saved requirements compare by key; otherwise two requirements are equal when they
            /// point at the same base record, which is how a saved row finds its unsaved
            /// counterpart. A null on either side gives false, even for two nulls, so null != null
            /// is true. The object casts avoid calling this operator again.
            /// </summary>
            public static bool operator == ( CAReq inReq1, CAReq inReq2 )
            {
                if ( (object)inReq1 == null ) return false;
                if ( (object)inReq2 == null ) return false;

                if ( inReq1.Key != null && inReq2.Key != null )
                {
                    return inReq1.Key == inReq2.Key;
                }

                return inReq1.BaseOwner == inReq2.BaseOwner && inReq1.BaseKey == inReq2.BaseKey;
            }

            public static bool operator != ( CAReq inReq1, CAReq inReq2 )
            {
                return !( inReq1 == inReq2 );
            }

            /// <summary>
            /// Image index 0 is the only image in imageList1; -1 shows none. The strings fill the
            /// Item, Type and Level columns in order.
            /// </summary>
            public override void UpdateItems()
            {
                ImageIndex = ( Prereqs != null && Prereqs.Count > 0 ) ? 0 : -1;

                string[] theItems = { ItemName, ItemType, Level.ToString() };
                SetItems( theItems );
            }

            /// <summary>
            /// A pre-requisite whose requirement matches one already listed revives that entry by
            /// clearing Deleted instead of adding a duplicate.
            /// </summary>
            public void AddPreReq( CAPreReq inPreReq )
            {
                if ( Prereqs == null )
                {
                    Prereqs = new List<CAPreReq>();
                    Prereqs.Add( inPreReq );
                }
                else
                {
                    foreach ( CAPreReq thePreReq in Prereqs )
                    {
                        if ( thePreReq.Req == inPreReq.Req )
                        {
                            thePreReq.Deleted = false;
                            return;
                        }
                    }
                    Prereqs.Add( inPreReq );
                }
            }

            /// <summary>
            /// Marks the pre-requisite deleted without removing it, so AddPreReq can revive it
            /// later; does nothing if no list exists yet.
            /// </summary>
            public void RemovePreReq( CAPreReq inPreReq )
            {
                if ( Prereqs == null )
                {
                    return;
                }
                inPreReq.Deleted = true;
            }

            /// <summary>
            /// Defers to the == operator, so the same key or base rules apply; an argument that is
            /// not a CAReq makes the cast throw InvalidCastException.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj)) return true;
                if (obj is null) return false;
                return (CAReq)obj == this;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }
    }
}
