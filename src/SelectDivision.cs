/*
 * Dialog that lists the active divisions an owner (a user, or the employee linked to the current
 * user) may access, and lets the caller read back either all of them or the checked subset. Both
 * constructors store their settings and call LoadData, which resolves the owner key, queries the
 * permitted divisions and fills a checked list, pre-checking any supplied keys. Two radio buttons
 * switch between all divisions and selected divisions, and the list is enabled only for the
 * latter. In single-selection mode the "all" option is disabled, and checking one item unchecks
 * the rest. After OK, callers read AllDivisions, SelectedDivisions or SelectedDivisionNames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using HQ.Data_Access;
using System.Data;

namespace HQ
{
    /// <summary>
    /// Summary description for SelectDivision.
    /// </summary>
    public class SelectDivision : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr;
        private PrimaryKey mOwnerKey;
        private PrimaryKey.EOwner mOwner;
        /// <summary>
        /// True while LoadData fills the list, so that lv_Divisions_ItemCheck ignores the checks
        /// set during loading.
        /// </summary>
        private bool mLoading;
        private bool mSingleSelection;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rb_AllDivisions;
        private System.Windows.Forms.RadioButton rb_SelDivisions;
        private System.Windows.Forms.Button b_OK;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.CheckedListBox lv_Divisions;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// InitializeComponent must run before LoadData because LoadData sets the radio buttons and
        /// the list items.
        /// </summary>
        public SelectDivision( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUser, PrimaryKey inOwnerKey = null, bool inSingleSelection = false )
        {
            InitializeComponent();

            mConnMgr = inConnMgr;

            mOwner = inOwner;
            mOwnerKey = inOwnerKey;

            mSingleSelection = inSingleSelection;

            LoadData();
        }

        public SelectDivision( ConnMgr inConnMgr, List<PrimaryKey> inSelectedDivs, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUser, PrimaryKey inOwnerKey = null, bool inSingleSelection = false )
        {
            InitializeComponent();

            mConnMgr = inConnMgr;

            mOwner = inOwner;
            mOwnerKey = inOwnerKey;

            mSingleSelection = inSingleSelection;

            LoadData( inSelectedDivs );
        }

        /// <summary>
        /// When the division lookup returns null or nothing, the method returns before touching the
        /// controls, leaving an empty list and the designer default of "all divisions".
        /// </summary>
        protected void LoadData( List<PrimaryKey> inSelectedDivs = null )
        {
            //  what are allowable divisions for this employee or user
            if ( mOwnerKey == null )
            {
                // With no key supplied, the owner key comes from the current user, either directly
                // or through the employee linked to that user; any other owner type throws.
                switch ( mOwner )
                {
                    case PrimaryKey.EOwner.eEmployee:
                        mOwnerKey = mConnMgr.GetLinkedEmployeeKeyForUser( mConnMgr.UserKey );
                        break;
                    case PrimaryKey.EOwner.eUser:
                        mOwnerKey = mConnMgr.UserKey;
                        break;
                    default:
                        throw new Exception( "Unsupported owner" );
                }
            }

            List<PrimaryKey> pks = null;
            // If a key was supplied with an owner type other than these two, pks stays null and
            // the check below returns.
            switch ( mOwner )
            {
                case PrimaryKey.EOwner.eEmployee:
                    pks = mConnMgr.GetAllDivisionsForEmployee( mOwnerKey );
                    break;
                case PrimaryKey.EOwner.eUser:
                    pks = mConnMgr.GetAllDivisionsForUser( mOwnerKey );
                    break;
            }
            if ( pks == null || pks.Count == 0 )
                return;

            mLoading = true;

            // A preset selection or single-selection mode starts on "selected divisions";
            // otherwise the dialog starts on "all".
            if ( inSelectedDivs != null || mSingleSelection )
                rb_SelDivisions.Checked = true;
            else
                rb_AllDivisions.Checked = true;

            rb_AllDivisions.Enabled = !mSingleSelection;

            // only load divisions allowable for this employee (based on UID) that are active
            string q1 = "SELECT PK_Index, Name FROM divisions WHERE " + PrimaryKey.BuildList( "PK_Index", pks ) +
                           "   AND Active=@Active ORDER BY Name";
            Query qDivision = new Query( mConnMgr, q1, "divisions" );
            qDivision.AddInputParameter( "@Active", true );
            DataTable schedD = qDivision.Run();
            qDivision.Close();

            foreach ( DataRow row in schedD.Rows )
            {
                bool isChecked = false;
                if ( inSelectedDivs != null )
                {
                    foreach ( PrimaryKey pk in inSelectedDivs )
                    {
                        // Relies on PrimaryKey supporting comparison with a long key value.
                        if ( pk == (long)row["PK_Index"] )
                        {
                            isChecked = true;
                            break;
                        }
                    }
                }

                PKListItem item = new PKListItem( row, row["Name"] as string );
                lv_Divisions.Items.Add( item );

                // Count - 1 is the index of the item just added.
                lv_Divisions.SetItemChecked( lv_Divisions.Items.Count - 1, isChecked );
            }

            mLoading = false;
        }

        public bool AllDivisions
        {
            get { return rb_AllDivisions.Checked; }
        }

        /// <summary>
        /// In single-selection mode, returns at most the first checked key, whichever radio button
        /// is set. With "all" chosen, returns every loaded division, checked or not. The capacity
        /// is preset to the item count.
        /// </summary>
        public ArrayList SelectedDivisions
        {
            get
            {
                ArrayList ret = new ArrayList( lv_Divisions.Items.Count );
                if ( mSingleSelection )
                {
                    if ( lv_Divisions.CheckedItems.Count > 0 )
                    {
                        ret.Add( ((PKListItem)lv_Divisions.CheckedItems[0]).Key );
                    }
                    return ret;
                }

                if ( rb_AllDivisions.Checked )
                {
                    foreach ( PKListItem row in lv_Divisions.Items )
                    {
                        ret.Add( row.Key );
                    }
                }
                else
                {
                    foreach ( PKListItem row in lv_Divisions.CheckedItems )
                    {
                        ret.Add( row.Key );
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Mirrors SelectedDivisions with display names instead of keys, so both lists come back in
        /// the same order.
        /// </summary>
        public ArrayList SelectedDivisionNames
        {
            get
            {
                ArrayList ret = new ArrayList( lv_Divisions.Items.Count );
                if ( mSingleSelection )
                {
                    if ( lv_Divisions.CheckedItems.Count > 0 )
                    {
                        ret.Add( ((PKListItem)lv_Divisions.CheckedItems[0]).Text );
                    }
                    return ret;
                }

                if ( rb_AllDivisions.Checked )
                {
                    foreach ( PKListItem row in lv_Divisions.Items )
                    {
                        ret.Add( row.Text );
                    }
                }
                else
                {
                    foreach ( PKListItem row in lv_Divisions.CheckedItems )
                    {
                        ret.Add( row.Text );
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDivision));
            label1 = new Label();
            rb_AllDivisions = new RadioButton();
            rb_SelDivisions = new RadioButton();
            lv_Divisions = new CheckedListBox();
            b_OK = new Button();
            b_Cancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources( label1, "label1" );
            label1.Name = "label1";
            // 
            // rb_AllDivisions
            // 
            resources.ApplyResources( rb_AllDivisions, "rb_AllDivisions" );
            rb_AllDivisions.Checked = true;
            rb_AllDivisions.Name = "rb_AllDivisions";
            rb_AllDivisions.TabStop = true;
            rb_AllDivisions.CheckedChanged += rb_AllDivisions_CheckedChanged;
            // 
            // rb_SelDivisions
            // 
            resources.ApplyResources( rb_SelDivisions, "rb_SelDivisions" );
            rb_SelDivisions.Name = "rb_SelDivisions";
            rb_SelDivisions.CheckedChanged += rb_SelDivisions_CheckedChanged;
            // 
            // lv_Divisions
            // 
            resources.ApplyResources( lv_Divisions, "lv_Divisions" );
            lv_Divisions.CheckOnClick = true;
            lv_Divisions.Name = "lv_Divisions";
            lv_Divisions.ThreeDCheckBoxes = true;
            lv_Divisions.ItemCheck += lv_Divisions_ItemCheck;
            // 
            // b_OK
            // 
            resources.ApplyResources( b_OK, "b_OK" );
            b_OK.Name = "b_OK";
            b_OK.Click += b_OK_Click;
            // 
            // b_Cancel
            // 
            resources.ApplyResources( b_Cancel, "b_Cancel" );
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            // 
            // SelectDivision
            // 
            AcceptButton = b_OK;
            resources.ApplyResources( this, "$this" );
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add( b_Cancel );
            Controls.Add( b_OK );
            Controls.Add( lv_Divisions );
            Controls.Add( rb_SelDivisions );
            Controls.Add( rb_AllDivisions );
            Controls.Add( label1 );
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "SelectDivision";
            ShowInTaskbar = false;
            ResumeLayout( false );
        }
        #endregion

        /// <summary>
        /// Both radio handlers run on each toggle and agree: the list is enabled only while
        /// "selected divisions" is chosen.
        /// </summary>
        private void rb_AllDivisions_CheckedChanged( object sender, System.EventArgs e )
        {
            lv_Divisions.Enabled = !rb_AllDivisions.Checked;
        }

        private void rb_SelDivisions_CheckedChanged( object sender, System.EventArgs e )
        {
            lv_Divisions.Enabled = rb_SelDivisions.Checked;
        }

        private void b_OK_Click( object sender, System.EventArgs e )
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// In single-selection mode, checking an item unchecks every other item. Those
        /// SetItemChecked calls raise ItemCheck again with Unchecked, and that check returns early,
        /// so the handler does not recurse.
        /// </summary>
        private void lv_Divisions_ItemCheck( object sender, ItemCheckEventArgs e )
        {
            if ( mLoading )
                return;

            if ( e.NewValue == CheckState.Unchecked )
                return;

            if ( mSingleSelection )
            {
                for ( int i = 0; i < lv_Divisions.Items.Count; i++ )
                {
                    if ( i == e.Index )
                        continue;
                    lv_Divisions.SetItemChecked( i, false );
                }
            }
        }
    }
}
