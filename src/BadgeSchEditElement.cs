/*
 * A dialog that creates or edits one row of the badge_schedule table. The constructor fills the
 * division list, then either sets defaults when no key is given or reads the existing row with
 * mLoading set. The client is resolved from a typed prefix or from a picker opened by clicking
 * label6. Both paths set mOwner and mOwnerKey, which LoadContracts needs before it lists that
 * client's open badging contracts. Saving builds an INSERT or UPDATE with the same SET list, keeps
 * the returned key, refreshes the schedule, records an event and closes with OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using HQ.ActionSys;

namespace HQ {
    public partial class BadgeSchEditElement: Form {

        private ConnMgr                                 mConnMgr;
        /// <summary>
        /// True only while LoadData fills the controls, so t_Client_TextChanged ignores the text it
        /// sets.
        /// </summary>
        private bool                                    mLoading;
        /// <summary>
        /// Null means a new row is being created; after a save it holds the key returned by
        /// NonQuery.Run.
        /// </summary>
        private PrimaryKey                              mElementKey;
        private BadgeSchedule                           mSchedule;
        /// <summary>
        /// The client owning the row; set together with mOwnerKey, and only eClient with a non-null
        /// key lets contracts be listed.
        /// </summary>
        private PrimaryKey.EOwner                       mOwner;
        private PrimaryKey                              mOwnerKey;
        /// <summary>
        /// Written to FK_Divisions on save, after being refreshed from the division combo box.
        /// </summary>
        private PrimaryKey                              mDivisionKey;

        public BadgeSchEditElement( ConnMgr inConnMgr, PrimaryKey inElementKey, BadgeSchedule inSchedule ) {
            InitializeComponent();
            
            // The filters are attached to the two badge-count boxes and not kept in a field.
            new DigitFilter( t_Badges );
            new DigitFilter( t_CompBadges );

            mConnMgr = inConnMgr;
            mElementKey = inElementKey;
            mSchedule = inSchedule;

            // The division key returned here is replaced by PrepareForNew or LoadData, whichever
            // runs next.
            HQ.App.Division.LoadDivisions( mConnMgr, cb_Division, false, out mDivisionKey );

            if ( mElementKey == null )
                PrepareForNew();
            else
                LoadData();
        }

        /// <summary>
        /// Defaults for a new row. It reads mSchedule.Division, so a schedule must be passed when
        /// no element key is given.
        /// </summary>
        private void PrepareForNew() {
            cb_Status.SelectedIndex = 0;

            // The schedule's division wins; the connection's division is used only when the
            // schedule has none.
            mDivisionKey = mSchedule.Division == null ? mConnMgr.GetDivision() : mSchedule.Division;
            foreach ( PKListItem item in cb_Division.Items ) {
                if ( item.Key == mDivisionKey ) {
                    cb_Division.SelectedItem = item;
                    break;
                }
            }

            // StartDate is set before the times because the time setters take their date from
            // dt_StartDate. The result is tomorrow from 08:00 to 09:00.
            StartDate = DateTime.Today.AddDays( 1 );
            StartTime = new TimeSpan( 8, 0, 0 );
            EndTime = new TimeSpan( 9, 0, 0 );

        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public DateTime StartDate {
            get {
                return dt_StartDate.Value;
            }
            set {
                dt_StartDate.Value = value;
            }
        }


        /// <summary>
        /// Only the time of day is returned. For example, with StartDate set to tomorrow, setting
        /// 8:00 stores tomorrow 08:00 and reading gives back 08:00.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public TimeSpan StartTime {
            get {
                return dt_StartTime.Value.TimeOfDay;
            }
            set {
                dt_StartTime.Value = dt_StartDate.Value.Date.Add( value );
            }
        }


        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public TimeSpan EndTime {
            get {
                return dt_EndTime.Value.TimeOfDay;
            }
            set {
                dt_EndTime.Value = dt_StartDate.Value.Date.Add( value );
            }
        }

        /// <summary>
        /// Reads one row by its key and copies it into the controls. If the query does not return
        /// exactly one row, the method returns and the controls keep their designer values.
        /// </summary>
        private void LoadData() {
            string sql = "SELECT badge_schedule.*, "
                       +        "clients.Prefix AS ClientPrefix, clients.Name AS ClientName "
                       +   "FROM badge_schedule "
                       +   "LEFT JOIN clients ON badge_schedule.OwnerKey=clients.PK_Index "
                       +  "WHERE badge_schedule." + PrimaryKey.WhereClause;

            Query qES = new Query( mConnMgr, sql, "badge_schedule", false );
            mElementKey.AddWhereParms( qES );
            DataTable dtES = qES.Run();
            qES.Close();

            if ( dtES.Rows.Count != 1 )
                return;

            mLoading = true;

            DataRow   dr = dtES.Rows[0];

            mDivisionKey = new PrimaryKey( dr, "FK_Divisions", PrimaryKey.EOwner.eUnknown );
            
            DateTime start = (DateTime) dr["ApptStart"];
            DateTime end = (DateTime) dr["ApptEnd"];

            dt_StartDate.Value = start.Date;
            // The full start value is assigned, but only its time of day is shown and later read
            // back on save.
            dt_StartTime.Value = start;
            dt_EndTime.Value = end;


            t_Task.Text = dr["Task"] as String;
            // The stored status is used directly as the index into the cb_Status items.
            cb_Status.SelectedIndex = (int) dr["Status"];

            t_Badges.Text = ((int) dr["BadgeCount"]).ToString();
            if ( !dr.IsNull( "CompBadgeCount" ) )
                t_CompBadges.Text = ((int) dr["CompBadgeCount"]).ToString();


            // Owner and OwnerKey are read before t_Client.Text is set, and mLoading keeps the
            // TextChanged handler from clearing them again.
            mOwner = (PrimaryKey.EOwner) (int) dr["Owner"];
            if ( !dr.IsNull( "OwnerKey" ) )
                mOwnerKey = new PrimaryKey( dr, "OwnerKey", PrimaryKey.EOwner.eUnknown );

            if ( mOwner == PrimaryKey.EOwner.eClient ) {
                t_Client.Text = dr["ClientPrefix"] as String;
                l_Client.Text = dr["ClientName"]  as String;
            }

            foreach ( PKListItem item in cb_Division.Items ) {
                if ( item.Key == mDivisionKey ) {
                    cb_Division.SelectedItem = item;
                    break;
                }
            }
            // If the stored division is not in the list, the first division is selected instead.
            if ( cb_Division.SelectedItem == null && cb_Division.Items.Count > 0 )
                cb_Division.SelectedIndex = 0;


            PrimaryKey contractKey = null;
            if ( !dr.IsNull( "FK_Contract" ) )
                contractKey = new PrimaryKey( dr, "FK_Contract", PrimaryKey.EOwner.eUnknown );

            // The saved contract key is passed so that contract is selected again when it is still
            // listed.
            LoadContracts( contractKey );

            mLoading = false;
        }

        private void b_Save_Click( object sender, EventArgs e ) {
            // Both times are placed on the single start date, so a range crossing midnight, such
            // as 22:00 to 01:00, gives end before start and is rejected.
            DateTime start = dt_StartDate.Value.Date.Add( dt_StartTime.Value.TimeOfDay );
            DateTime end = dt_StartDate.Value.Date.Add( dt_EndTime.Value.TimeOfDay );

            if ( end <= start ) {
                MessageBox.Show( this, "The specified dates/times are invalid.  The end date must be after the start date.",
                                 "Error" );
                return;
            }


            // INSERT and UPDATE share one SET list. Only UPDATE adds the WHERE clause, and its
            // parameters come from AddWhereParms below.
            string sql = mElementKey == null ? "INSERT" : "UPDATE";
                   sql += " badge_schedule SET ApptStart=@ApptStart, ApptEnd=@ApptEnd"
                       +   ", Task=@Task, Status=@Status"
                       +  ",Owner=@Owner, OwnerKey=@OwnerKey"
                       +     ", FK_Divisions=@FK_Divisions, FK_Contract=@FK_Contract"
                       +     ", BadgeCount=@BadgeCount, CompBadgeCount=@CompBadgeCount";

            if ( mElementKey != null )
                sql += " WHERE " + PrimaryKey.WhereClause;

            bool update = mElementKey != null;

            // With no division selected, the key becomes null.
            mDivisionKey = ((PKListItem) cb_Division.SelectedItem)?.Key;

            NonQuery nq = new NonQuery( mConnMgr, sql );
            if ( mElementKey != null )
                mElementKey.AddWhereParms( nq );
            nq.AddInputParameter( "@ApptStart", start );
            nq.AddInputParameter( "@ApptEnd", end );
            nq.AddInputParameter( "@Task", t_Task.Text );
            nq.AddInputParameter( "@Status", cb_Status.SelectedIndex );
            nq.AddInputParameter( "@Owner", (int) mOwner);
            nq.AddInputParameter( "@OwnerKey", mOwnerKey );

            if ( cb_Contract.SelectedItem == null )
                nq.AddInputParameter( "@FK_Contract", (PrimaryKey) null );
            else
                nq.AddInputParameter( "@FK_Contract", ((PKListItem) cb_Contract.SelectedItem).Key );

            nq.AddInputParameter( "@FK_Divisions", mDivisionKey );
            // An empty badge count is sent as 0, while an empty completed count is sent as null.
            nq.AddInputParameter( "@BadgeCount", t_Badges.Text.Length == 0 ? 0 : int.Parse( t_Badges.Text ) );
            if ( t_CompBadges.Text.Length == 0 )
                nq.AddInputParameter( "@CompBadgeCount", (PrimaryKey) null );
            else
                nq.AddInputParameter( "@CompBadgeCount", int.Parse( t_CompBadges.Text ) );

            // The key returned here is used by the event below, so Run must come before the event
            // is built.
            mElementKey = nq.Run( mElementKey );
            nq.Close();

            // The schedule is told to refresh only after the row has been written.
            mSchedule?.UpdateNow();

            Event   evt = new Event( update ? Tests.ETestEvents.eBadgeScheduleUpdated
                                            : Tests.ETestEvents.eBadgeScheduleAdded,
                                     mElementKey, PrimaryKey.EOwner.eSchBadge );
            evt.SetForeignKey( mOwnerKey, mOwner );
            evt.Save( mConnMgr );


            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Any edit drops the resolved client. A lookup runs only at exactly three characters: "AB"
        /// clears the label, while "ABC" queries clients. Contracts are then reloaded, which leaves
        /// the list empty unless the lookup succeeded.
        /// </summary>
        private void t_Client_TextChanged( object sender, EventArgs e ) {
            if ( mLoading )
                return;

            mOwner = PrimaryKey.EOwner.eUnknown;
            mOwnerKey = null;

            if ( t_Client.Text.Length == 0 )
                l_Client.Text = "Enter client prefix";

            else if ( t_Client.Text.Length == 3 )
                DoClientLookup();

            else
                l_Client.Text = "";

            LoadContracts();
        }

        /// <summary>
        /// Retries the lookup on leaving the box for prefixes that were not resolved while typing,
        /// such as ones of other lengths.
        /// </summary>
        private void t_Client_Leave( object sender, EventArgs e ) {
            if ( mOwner != PrimaryKey.EOwner.eClient && t_Client.Text.Length > 0 ) {
                DoClientLookup();
                LoadContracts();
            }
        }

        /// <summary>
        /// The list is cleared and disabled first, so every early return leaves an empty, disabled
        /// list.
        /// </summary>
        private void LoadContracts( PrimaryKey inContractKey = null ) {
            cb_Contract.Items.Clear();
            cb_Contract.Enabled = false;

            if ( mOwner != PrimaryKey.EOwner.eClient || mOwnerKey == null )
                return;

            string sql = "SELECT PK_Index, Name FROM contracts"
                       +  " WHERE FK_Clients=@FK_Clients"
                       +    " AND Status<@Status AND ContractType=@ContractType"
                       +  " ORDER BY Name";

            Query qC = new Query( mConnMgr, sql, "contracts", false );
            qC.AddInputParameter( "@FK_Clients", mOwnerKey );
            // Only contracts whose status is below eCompleted are listed.
            qC.AddInputParameter( "@Status", (int) Contract.EStatus.eCompleted );
            qC.AddInputParameter( "@ContractType", (int) Contract.EContractType.eBadging );
            DataTable dt = qC.Run();
            qC.Close();

            // Starts at 0, so the first contract by name is selected when the key matches none.
            // With three rows and the key on the second, selIndex ends as 1.
            int selIndex = 0;
            foreach ( DataRow dr in dt.Rows ) {
                PKListItem  lvi = new PKListItem( dr, dr["Name"] as string );
                cb_Contract.Items.Add( lvi );
                if ( inContractKey != null && inContractKey == lvi.Key )
                    selIndex = cb_Contract.Items.Count - 1;
            }

            if ( cb_Contract.Items.Count > 0  )
                cb_Contract.SelectedIndex = selIndex;

            cb_Contract.Enabled = cb_Contract.Items.Count > 0;
        }
        /// <summary>
        /// The owner is reset first, so a failed lookup leaves no client resolved. Zero or several
        /// matches both show "No client found".
        /// </summary>
        private void DoClientLookup() {
            mOwner = PrimaryKey.EOwner.eUnknown;
            mOwnerKey = null;
            if ( t_Client.Text.Length == 0 )
                return;

            string   sql = "SELECT PK_Index, Name FROM clients WHERE Prefix=@Prefix";
            Query    qC = new Query( mConnMgr, sql, "clients", false );
            qC.AddInputParameter( "@Prefix", t_Client.Text);
            DataTable dtC = qC.Run();
            qC.Close();

            if ( dtC.Rows.Count != 1 ) {
                l_Client.Text = "No client found";
                return;
            }

            l_Client.Text = dtC.Rows[0]["Name"] as String;
            mOwner = PrimaryKey.EOwner.eClient;
            mOwnerKey = new PrimaryKey( dtC.Rows[0], PrimaryKey.EOwner.eUnknown );
        }

        /// <summary>
        /// Lists active clients that have a badging contract with status up to eIndefinite, in any
        /// of the user's divisions by client or by contract, and lets the user pick one.
        /// </summary>
        private void label6_Click(object sender, EventArgs e) {
            string divisionList = PrimaryKey.BuildList( mConnMgr.GetAllDivisionsForCurrentUser(), false );

            string   sql = "SELECT clients.PK_Index, clients.Name, clients.Prefix FROM clients"
                         +  " INNER JOIN contracts ON contracts.FK_Clients=clients.PK_Index AND contracts.ContractType=@ContractType"
                         +   " WHERE clients.Status=@Status AND clients.Classification=@Classification"
                         +   "   AND contracts.Status<=@ContractStatus"
                         +   "   AND (clients.FK_Divisions IN " + divisionList + " OR contracts.FK_Divisions IN " + divisionList + ")"
                         + " ORDER BY clients.Name";
            Query    qC = new Query( mConnMgr, sql, "clients", false );
            qC.AddInputParameter( "@Status", (int) Client.EStatus.eActive);
            qC.AddInputParameter( "@ContractStatus", (int) Contract.EStatus.eIndefinite);
            qC.AddInputParameter( "@Classification", (int) Client.EClassification.eClient);
            qC.AddInputParameter( "@ContractType", (int) Contract.EContractType.eBadging);
            DataTable dt = qC.Run();
            qC.Close();

            PKListDialog  dlg = new PKListDialog( "Select Client", "Select the client to schedule", false );
            dlg.AddColumn( "Name", 250 );
            // Name is the item text and Prefix is the first subitem, which is read back below as
            // SubItems[1].
            dlg.AddColumn( "Prefix", 75 );

            foreach ( DataRow dr in dt.Rows ) {
                string[]   subItems = { 
                    dr["Name"] as string,
                    dr["Prefix"] as string,
                };
                dlg.AddRow( dr, subItems );
            }

            if ( dlg.ShowDialog( this ) == DialogResult.Cancel )
                return;

            l_Client.Text = dlg.LVI.Text;
            // Setting the text fires t_Client_TextChanged, which clears the owner, looks the
            // prefix up and reloads contracts. The owner fields are assigned afterwards so the
            // picked key is kept.
            t_Client.Text = dlg.LVI.SubItems[1].Text;
            mOwner = PrimaryKey.EOwner.eClient;
            mOwnerKey = dlg.LVI.Key;
        }

        /// <summary>
        /// Sets the status from the completed count against the scheduled count. For example, 5
        /// scheduled with 3 completed gives ePartialNoShow, 0 completed gives eNoShow, and 5 or
        /// more gives eComplete. An empty or zero scheduled count changes nothing.
        /// </summary>
        private void t_CompBadges_TextChanged( object sender, EventArgs e ) {
            int schBadges = 0;
            if ( t_Badges.Text.Length > 0 )
                schBadges = int.Parse( t_Badges.Text );

            if ( schBadges == 0 )
                return;

            int compBadges = 0;
            if ( t_CompBadges.Text.Length > 0 )
                compBadges = int.Parse( t_CompBadges.Text );

            Tests.EBadgeScheduleStatus  badgeStatus = Tests.EBadgeScheduleStatus.eNormal;
            if ( compBadges >= schBadges )
                badgeStatus = Tests.EBadgeScheduleStatus.eComplete;
            else if ( compBadges == 0 )
                badgeStatus = Tests.EBadgeScheduleStatus.eNoShow;
            else
                badgeStatus = Tests.EBadgeScheduleStatus.ePartialNoShow;

            if ( badgeStatus == Tests.EBadgeScheduleStatus.eNormal )
                return;

            // The enum value is used as the combo index, so it depends on the enum order matching
            // the cb_Status items.
            cb_Status.SelectedIndex = (int) badgeStatus;

        }
    }
}
