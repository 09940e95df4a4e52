/*
 * Shows and edits the badge authorizations and office sites of one contract, as a panel inside a
 * GeneralContract window. The connection, contract key, client key and options are all read
 * through that host window, so this control keeps no copies of them. Authorizations load from the
 * database into BadgeAuthLVI rows, which are held both in the list view and in mBadgeAuths. A
 * removal only flags its row, and the DELETE is issued when the host raises its save event and
 * DoSave runs. After the add and edit dialogs close with any result but Cancel, the affected row
 * is re-read from the database rather than built from dialog fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using HQ.Reports;

namespace HQ
{
  public class BadgingContract : UserControl
  {
    /// <summary>
    /// Host window that every protected property below reads from; the setters for options and
    /// report language write straight back into it, so the host sees those changes at once.
    /// </summary>
    private GeneralContract mWindow = null;
    protected ConnMgr mConnMgr { get { return mWindow.mConnMgr; } }
    protected PrimaryKey mContractKey { get { return mWindow.mContractKey; } }
    protected PrimaryKey mClientKey { get { return mWindow.mClientKey; } }
    protected Contract.EContractType mContractType { get { return mWindow.mContractType; } }
    protected Contract.EContractOptions mContractOptions { get { return mWindow.mContractOptions; } set { mWindow.mContractOptions = value; } }
    protected CLang mReportLang { get { return mWindow.mReportLang; } set { mWindow.mReportLang = value; } }

    /// <summary>
    /// Every authorization loaded or added, including ones flagged Deleted after they leave the
    /// list view. DoSave walks this list, not the list view. DoSave treats null as nothing to save.
    /// </summary>
    List<BadgeAuthLVI> mBadgeAuths = null;

    private ColumnHeader ch_Name;
    private ColumnHeader ch_Status;
    private ListView lv_Exams;
    private Button b_AddExam;
    private Button b_NewExam;
    private Label label1;
    private Button b_RemoveExam;
    private ColumnHeader ch_EAC;
    private Button b_Report;
    protected Panel p_Content;
    private ListView lv_Sites;
    private ColumnHeader columnHeader1;
    private Button b_AddSite;
    private Button b_EditSite;
    private ColumnHeader ch_Comments;
    private Button b_EditExam;

    /// <summary>
    /// Opens a stored contract: loads its authorizations into lv_Exams and has the host fill the
    /// site list.
    /// </summary>
    public BadgingContract( GeneralContract inWindow, PrimaryKey inContractKey )
    {
      InitializeComponent( );

      mWindow = inWindow;
      // Hooks this panel into the host's save and update events, so DoSave runs whenever the host
      // raises its save event.
      mWindow.ClientDoSave += new GeneralContract.DoSaveDelegate( DoSave );
      mWindow.ClientUpdate += new GeneralContract.UpdateDelegate( Update );

      SetupMenus( );
      // Neither object is kept in a field; whatever they do for lv_Exams is set up by their
      // constructors.
      new PKItemComparer( 0, lv_Exams );
      new StringSorter( lv_Exams, 0, true );

      LoadBadgeAuths( );
      mWindow.LoadSites( lv_Sites );
    }

    /// <summary>
    /// Used when there is no stored contract to load: no database access happens, and the
    /// authorization list starts empty so adds and DoSave can work on it.
    /// </summary>
    public BadgingContract( GeneralContract inWindow, PrimaryKey inClientKey, Contract.EContractType inContractType )
    {
      InitializeComponent( );

      mWindow = inWindow;
      mWindow.ClientDoSave += new GeneralContract.DoSaveDelegate( DoSave );
      mWindow.ClientUpdate += new GeneralContract.UpdateDelegate( Update ); 

      SetupMenus( );
      new PKItemComparer( 0, lv_Exams );
      new StringSorter( lv_Exams, 0, true );

      mBadgeAuths = new List<BadgeAuthLVI>( );
    }

    protected void SetupMenus()
    {
    }

    /// <summary>
    /// Rebuilds mBadgeAuths and lv_Exams from scratch, so both hold the same items in the same
    /// order, sorted by badge type description.
    /// </summary>
    protected void LoadBadgeAuths()
    {
      mBadgeAuths = new List<BadgeAuthLVI>( );

      lv_Exams.Items.Clear( );
      // The inner join leaves out authorizations whose badge type row is missing. The left join
      // keeps authorizations that have no test code; their EAC column comes back as DBNull.
      string lSQL = "SELECT badge_clientauth.PK_Index, badge_clientauth.Suspended, badge_clientauth.FK_BadgeTypes, badge_clientauth.Comments, testcodes.Code AS EAC, badgetypes.Descr FROM badge_clientauth INNER JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index LEFT JOIN testcodes ON testcodes.FK_BadgeClientAuth=badge_clientauth.PK_Index WHERE badge_clientauth.FK_Contracts=@FK_Contracts ORDER BY badgetypes.Descr";
      Query lQuery = new Query(mConnMgr, lSQL, "badge_clientauth");
      lQuery.AddInputParameter( "@FK_Contracts", mContractKey );
      System.Data.DataTable lTable = lQuery.Run( );
      lQuery.Close( );
      foreach( System.Data.DataRow lRow in lTable.Rows )
      {
        BadgeAuthLVI lItem = new BadgeAuthLVI( lRow );
        mBadgeAuths.Add( lItem );
        lv_Exams.Items.Add( lItem );
      }
    }

    /// <summary>
    /// Host save handler; it always returns true, so callers that test its result always go on.
    /// Items flagged both Deleted and New are skipped. Other deleted items are removed from
    /// badge_clientauth, together with their test code rows.
    /// </summary>
    protected bool DoSave()
    {
      // Save Badge Authorizations...
      if( mBadgeAuths == null )
        return true;
      foreach( BadgeAuthLVI lItem in mBadgeAuths )
      {
        if( lItem.Deleted )
        {
          if( lItem.New )
            continue;
          string lSQL = "DELETE FROM badge_clientauth WHERE " + PrimaryKey.WhereClause;
          NonQuery lQuery = new NonQuery( mConnMgr, lSQL );          
          lItem.Key.AddWhereParms( lQuery );
          lQuery.Run( );
          lQuery.Close( );
          // EAC is non-null only when the load found a test code row, so the second delete runs
          // only when such a row was seen.
          if( lItem.EAC != null )
          {
            lSQL = "DELETE FROM testcodes WHERE FK_BadgeClientAuth=@FK_BadgeClientAuth";
            NonQuery lQuery1 = new NonQuery( mConnMgr, lSQL );
            lQuery1.AddInputParameter( "@FK_BadgeClientAuth", lItem.Key );
            lQuery1.Run( );
            lQuery1.Close( );
          }
          continue;
        }
        if( lItem.New )
        {
          continue;
        }
        if( !lItem.Changed )
          continue;
      }
      return true;
    }

    protected override void Dispose( bool disposing )
    {
      base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BadgingContract));
      this.lv_Exams = new System.Windows.Forms.ListView();
      this.ch_Name = new System.Windows.Forms.ColumnHeader();
      this.ch_EAC = new System.Windows.Forms.ColumnHeader();
      this.ch_Status = new System.Windows.Forms.ColumnHeader();
      this.ch_Comments = new System.Windows.Forms.ColumnHeader();
      this.b_AddExam = new System.Windows.Forms.Button();
      this.b_NewExam = new System.Windows.Forms.Button();
      this.b_EditExam = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.b_RemoveExam = new System.Windows.Forms.Button();
      this.b_Report = new System.Windows.Forms.Button();
      this.p_Content = new System.Windows.Forms.Panel();
      this.b_AddSite = new System.Windows.Forms.Button();
      this.b_EditSite = new System.Windows.Forms.Button();
      this.lv_Sites = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.p_Content.SuspendLayout();
      this.SuspendLayout();
      // 
      // lv_Exams
      // 
      resources.ApplyResources(this.lv_Exams, "lv_Exams");
      this.lv_Exams.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_EAC,
            this.ch_Status,
            this.ch_Comments});
      this.lv_Exams.FullRowSelect = true;
      this.lv_Exams.MultiSelect = false;
      this.lv_Exams.Name = "lv_Exams";
      this.lv_Exams.UseCompatibleStateImageBehavior = false;
      this.lv_Exams.View = System.Windows.Forms.View.Details;
      this.lv_Exams.DoubleClick += new System.EventHandler(this.lv_Exams_DoubleClick);
      // 
      // ch_Name
      // 
      resources.ApplyResources(this.ch_Name, "ch_Name");
      // 
      // ch_EAC
      // 
      resources.ApplyResources(this.ch_EAC, "ch_EAC");
      // 
      // ch_Status
      // 
      resources.ApplyResources(this.ch_Status, "ch_Status");
      // 
      // ch_Comments
      // 
      resources.ApplyResources(this.ch_Comments, "ch_Comments");
      // 
      // b_AddExam
      // 
      resources.ApplyResources(this.b_AddExam, "b_AddExam");
      this.b_AddExam.Name = "b_AddExam";
      this.b_AddExam.Click += new System.EventHandler(this.b_AddExam_Click);
      // 
      // b_NewExam
      // 
      resources.ApplyResources(this.b_NewExam, "b_NewExam");
      this.b_NewExam.Name = "b_NewExam";
      this.b_NewExam.Click += new System.EventHandler(this.b_NewExam_Click);
      // 
      // b_EditExam
      // 
      resources.ApplyResources(this.b_EditExam, "b_EditExam");
      this.b_EditExam.Name = "b_EditExam";
      this.b_EditExam.Click += new System.EventHandler(this.b_EditExam_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // b_RemoveExam
      // 
      resources.ApplyResources(this.b_RemoveExam, "b_RemoveExam");
      this.b_RemoveExam.Name = "b_RemoveExam";
      this.b_RemoveExam.Click += new System.EventHandler(this.b_RemoveExam_Click);
      // 
      // b_Report
      // 
      resources.ApplyResources(this.b_Report, "b_Report");
      this.b_Report.Name = "b_Report";
      this.b_Report.Click += new System.EventHandler(this.b_Report_Click);
      // 
      // p_Content
      // 
      resources.ApplyResources(this.p_Content, "p_Content");
      this.p_Content.Controls.Add(this.b_AddSite);
      this.p_Content.Controls.Add(this.b_EditSite);
      this.p_Content.Controls.Add(this.lv_Sites);
      this.p_Content.Controls.Add(this.lv_Exams);
      this.p_Content.Controls.Add(this.b_Report);
      this.p_Content.Controls.Add(this.b_AddExam);
      this.p_Content.Controls.Add(this.b_RemoveExam);
      this.p_Content.Controls.Add(this.b_NewExam);
      this.p_Content.Controls.Add(this.b_EditExam);
      this.p_Content.Controls.Add(this.label1);
      this.p_Content.Name = "p_Content";
      // 
      // b_AddSite
      // 
      resources.ApplyResources(this.b_AddSite, "b_AddSite");
      this.b_AddSite.Name = "b_AddSite";
      this.b_AddSite.Click += new System.EventHandler(this.b_AddSite_Click);
      // 
      // b_EditSite
      // 
      resources.ApplyResources(this.b_EditSite, "b_EditSite");
      this.b_EditSite.Name = "b_EditSite";
      this.b_EditSite.Click += new System.EventHandler(this.b_EditSite_Click);
      // 
      // lv_Sites
      // 
      resources.ApplyResources(this.lv_Sites, "lv_Sites");
      this.lv_Sites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
      this.lv_Sites.FullRowSelect = true;
      this.lv_Sites.Name = "lv_Sites";
      this.lv_Sites.UseCompatibleStateImageBehavior = false;
      this.lv_Sites.View = System.Windows.Forms.View.Details;
      this.lv_Sites.SelectedIndexChanged += new System.EventHandler(this.lv_Sites_SelectedIndexChanged);
      this.lv_Sites.DoubleClick += new System.EventHandler(this.lv_Sites_DoubleClick);
      // 
      // columnHeader1
      // 
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      // 
      // BadgingContract
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.p_Content);
      this.Name = "BadgingContract";
      this.p_Content.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// A contract without a key is first passed through DoSave, and a false result cancels the
    /// action. Nothing in lv_Exams is refreshed after the dialog closes.
    /// </summary>
    private void b_NewExam_Click(object sender, EventArgs e)
    {
      if( mContractKey == null )
        if( !DoSave( ) )
          return;
      Define_TestSuites lDlg = new Define_TestSuites( mConnMgr, mContractKey );
      lDlg.ShowDialog( this );
    }

    private void b_AddExam_Click( object sender, EventArgs e )
    {
      // Same guard as in b_NewExam_Click.
      if( mContractKey == null )
        if( !DoSave( ) )
          return;
      EditBadgeAuthorization lAuth = new EditBadgeAuthorization( mConnMgr, mClientKey, null, mContractKey );
      if( lAuth.ShowDialog( this ) == DialogResult.Cancel )
        return;
      // Any result except Cancel counts as success. The row is re-read by the key the dialog
      // reports, and it joins mBadgeAuths so later saves see it.
      BadgeAuthLVI lItem = new BadgeAuthLVI( mConnMgr, lAuth.AuthKey );
      mBadgeAuths.Add( lItem );
      lv_Exams.Items.Add( lItem );
    }


    private void b_EditExam_Click(object sender, EventArgs e)
    {
      DoEditBadgeAuth( );
    }

    /// <summary>
    /// Shared by the Edit button and the double-click handler. It needs exactly one selected row;
    /// with none or several selected it does nothing.
    /// </summary>
    protected void DoEditBadgeAuth()
    {
      if( lv_Exams.SelectedItems.Count != 1 )
        return ;
      BadgeAuthLVI lItem = (BadgeAuthLVI) lv_Exams.SelectedItems[ 0 ];

      if( mContractKey == null && !DoSave( ) )
        return ;

      EditBadgeAuthorization lAuth = new EditBadgeAuthorization( mConnMgr, mClientKey, lItem.Key, mContractKey );
      if( lAuth.ShowDialog( this ) == DialogResult.Cancel )
        return ;

      // UpdateItems then reloads every field, Suspended included, from the database and repaints
      // the row's columns.
      lItem.Suspended = lAuth.Suspended;
      lItem.UpdateItems( mConnMgr );
    }

    private void lv_Exams_DoubleClick(object sender, EventArgs e)
    {
      DoEditBadgeAuth( );
    }

    /// <summary>
    /// Removal is deferred: the item is flagged and dropped from the view but stays in mBadgeAuths,
    /// and the DELETE is issued only when DoSave runs. The default button is No, so pressing Enter
    /// declines.
    /// </summary>
    private void b_RemoveExam_Click(object sender, EventArgs e)
    {
      if( lv_Exams.SelectedItems.Count != 1 )
        return;
      BadgeAuthLVI lItem = (BadgeAuthLVI) lv_Exams.SelectedItems[ 0 ];

      DialogResult lRes = MessageBox.Show( this, "Are you sure you want to remove this badge authorization?", "Remove Authorization?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
      if( lRes == DialogResult.No )
        return ;
      lItem.Deleted = true;
      lv_Exams.Items.Remove( lItem );
    }

    /// <summary>
    /// List row for one badge authorization. Its columns follow the order of lv_Exams: badge type,
    /// EAC, status, comments.
    /// </summary>
    public class BadgeAuthLVI : PKListItem
    {
      public PrimaryKey BadgeTypeKey { get; set; }
      public string BadgeTypeName { get; private set; }
      public bool Suspended { get; set; }
      public string EAC { get; set; }
      public string Comments { get; set; }

      /// <summary>
      /// Builds the row from a query result already in hand, with no further database access.
      /// </summary>
      public BadgeAuthLVI( DataRow inRow ) :
        base( inRow, "" )
      {
        Update( inRow );
        UpdateItems( );
      }

      /// <summary>
      /// Builds the row from a key alone by fetching its record at once.
      /// </summary>
      public BadgeAuthLVI( ConnMgr inConnMgr, PrimaryKey inAuthKey ) :
        base( inAuthKey )
      {
        UpdateItems( inConnMgr );
      }

      /// <summary>
      /// Reads one joined row. Text columns use 'as string', so a DBNull becomes null. Suspended is
      /// read through ExtractBool with false as the default.
      /// </summary>
      private void Update(DataRow inRow)
      {
        BadgeTypeKey = new PrimaryKey( inRow, "FK_BadgeTypes", PrimaryKey.EOwner.eUnknown );
        BadgeTypeName = inRow[ "Descr" ] as string;
        Suspended = Query.ExtractBool( inRow, "Suspended", false );
        EAC = inRow[ "EAC" ] as string;
        Comments = inRow[ "Comments" ] as string;
      }

      public void UpdateItems(ConnMgr inConnMgr)
      {
        // Same select as LoadBadgeAuths, filtered by this item's key; the badge_clientauth prefix
        // is placed in front of the shared where clause.
        string lSQL = "SELECT badge_clientauth.PK_Index, badge_clientauth.Suspended, badge_clientauth.FK_BadgeTypes, badge_clientauth.Comments, testcodes.Code AS EAC, badgetypes.Descr FROM badge_clientauth INNER JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index LEFT JOIN testcodes ON testcodes.FK_BadgeClientAuth=badge_clientauth.PK_Index WHERE badge_clientauth." + PrimaryKey.WhereClause;
        Query lQuery = new Query( inConnMgr, lSQL, "badge_clientauth" );
        Key.AddWhereParms( lQuery );
        DataTable lTable = lQuery.Run( );
        lQuery.Close( );
        // Only the first row is used; an empty result makes Rows[0] throw.
        Update( lTable.Rows[ 0 ] );
        UpdateItems( );
      }

      public override void UpdateItems()
      {
        // A null EAC shows as an empty cell, and the status text comes from the Suspended flag.
        string[] lItems = new string[]
        {
          BadgeTypeName,
          ( EAC == null ? "" : EAC ),
          Suspended ? "Suspended" : "Active",
          Comments
        };
        SetItems( lItems );
      }
    }

    /// <summary>
    /// Needs exactly one selected authorization. Counts tests per month and instrument code over a
    /// date range the user picks, then passes the table to the Contracts.PolyStats report.
    /// </summary>
    private void b_Report_Click(object sender, EventArgs e)
    {
      if( lv_Exams.SelectedItems.Count != 1 )
        return;
      BadgeAuthLVI lItem = (BadgeAuthLVI) lv_Exams.SelectedItems[ 0 ];

      // Get the start and end dates 
      DateTime lEnd = DateTime.Today.AddDays( -1 * DateTime.Today.Day );
      // lEnd is the last day of the previous month: on the 10th, subtracting 10 days steps back
      // past the 1st. lStart is one month before lEnd plus one day. Both are only defaults that
      // the dialog may replace.
      DateTime lStart = lEnd.AddMonths( -1 ).AddDays( 1 );

      GetTwoDates lGetDates = new GetTwoDates( "Select the start and end dates for the report:", "Start Date", lStart, "End Date", lEnd, "" );
      if( lGetDates.ShowDialog( this ) == DialogResult.Cancel )
        return;
      lStart = lGetDates.Date1;
      lEnd = lGetDates.Date2;

      string lSQL = "SELECT MONTHNAME(TestDate) AS TestMonth, MONTH(TestDate) AS MonthIndex, InstCode, COUNT(*) AS TestCount,clients.Name AS ClientName "
                  + "FROM testseries "
                  + "INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index "
                  + "INNER JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index " 
                  + "LEFT JOIN badges ON badges.FK_Tests=testseries.PK_Index "
                  + "LEFT JOIN badge_clientauth ON badges.FK_ClientAuth=badge_clientauth.PK_Index "
                  + "LEFT JOIN contracts ON badge_clientauth.FK_Contracts=contracts.PK_Index "
                  + "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index "
                  + "WHERE FK_PolyAuths=@FK_PolyAuths AND ParentTest IS NULL AND TestDate>=@StartDate AND TestDate<=@EndDate "
                  + "  AND (Locked & @Voided = 0) " 
                  + "AND (Locked & @Cancelled = 0) "
                  + "GROUP BY MonthIndex, InstCode";
      // Voided and Cancelled are bit masks tested against Locked, so a row whose Locked value has
      // the 4 bit or the 2 bit set is left out. Only tests with no ParentTest and a TestDate
      // inside the range are counted.
      Query lQuery = new Query( mConnMgr, lSQL , "testseries");
      lQuery.AddInputParameter( "@FK_ClientAuth", lItem.Key );
      lQuery.AddInputParameter( "@StartDate", lStart );
      lQuery.AddInputParameter( "@EndDate", lEnd );
      lQuery.AddInputParameter( "@Voided", 4 );
      lQuery.AddInputParameter( "@Cancelled", 2 );
      DataTable lTable = lQuery.Run( );
      lQuery.Close( );

      // Columns added after the query; StartDate and EndDate repeat the chosen range on every row.
      lTable.Columns.Add( "InstCodeText" );
      lTable.Columns.Add( "StartDate", typeof( DateTime ) );
      lTable.Columns.Add( "EndDate", typeof( DateTime ) );
      foreach( DataRow lRow in lTable.Rows )
      {
        // Rows without an instrument code keep an empty InstCodeText.
        if( !lRow.IsNull( "InstCode" ) )
        {
          Tests.EInstCode lInstCode = (Tests.EInstCode) (int) lRow[ "InstCode" ];
          lRow[ "InstCodeText" ] = Tests.InstCodeForTestType( mConnMgr, lItem.BadgeTypeKey, lInstCode, null );
        }
        lRow[ "StartDate" ] = lStart;
        lRow[ "EndDate" ] = lEnd;
        // Rewrites the month label as the two-digit index plus the first three letters of the
        // name: MonthIndex 3 with TestMonth March gives 03-Mar.
        lRow[ "TestMonth" ] = string.Format( "{0:D2}-{1}", lRow[ "MonthIndex" ], (lRow[ "TestMonth" ] as string).Substring( 0, 3 ) );
      }

      ReportProxy lReport = new ReportProxy( "Contracts.PolyStats", lTable, mConnMgr, true, null, null );
      lReport.UseHeader = true;
      lReport.DisplayReport( "Badge Authorization Statistics Report" );
    }

    /// <summary>
    /// Selection changes need no action; editing starts from a double-click or the Edit button.
    /// </summary>
    private void lv_Sites_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    private void lv_Sites_DoubleClick(object sender, EventArgs e)
    {
      DoEditSite();
    }

    /// <summary>
    /// Opens a non-modal site editor in the host's MDI parent, with no site key and tied to this
    /// contract. Sites not yet listed are added to lv_Sites by Update(EditSite), not here.
    /// </summary>
    private void b_AddSite_Click(object sender, EventArgs e)
    {
      EditOfficeSite lDisplay = new EditOfficeSite( mConnMgr, null, mContractKey );
      lDisplay.MdiParent = mWindow.MdiParent;
      lDisplay.Show();
    }

    private void b_EditSite_Click( object sender, EventArgs e )
    {
      DoEditSite();
    }

    /// <summary>
    /// Edits the site selected in the list of sites.
    /// </summary>
    private void DoEditSite()
    {
      // make sure a row is selected
      if( lv_Sites.SelectedItems.Count == 0 )
        return;

      // get the site key of the selected site to edit
      PKListItem lItem = (PKListItem) lv_Sites.SelectedItems[ 0 ];

      // to not bring up the same site twice, check if the EditSite window in question
      // is already open, if it is just bring it to the front
      EditOfficeSite lSite = EditOfficeSite.GetWindow(lItem.Key);
      
      // if the window wasnt already open, open it with the selected site key
      if (lSite == null)
      {
        // No editor is open for this key, so a new MDI child is created under the host's parent.
        lSite = new EditOfficeSite(mConnMgr, lItem.Key, mContractKey );
        lSite.MdiParent = mWindow.MdiParent;
        lSite.Show();
      }
      // if the site window was already open, just bring it the the front
      else
      {
        lSite.BringToFront();
      }
    }

    /// <summary>
    /// Updates the list of sites to keep it synchronized with the EditSite windows.
    /// </summary>
    /// <param name="inSiteWindow">The window of the site that changed</param>
    internal void Update( EditSite inSiteWindow )
    {
      // Go through each site in the listview of sites and see if the site to update
      // is already in the list.
      foreach( PKListItem lSiteItem in lv_Sites.Items )
      {
        // see if the site key of the site we just changed matches an existing site
        if (lSiteItem.Key == inSiteWindow.SiteKey)
        {
          // update the name field with the new name
          lSiteItem.SubItems[ 0 ].Text = inSiteWindow.SiteName;

          // update the displayed status of the site according to the change
          switch ( inSiteWindow.SiteStatus )
          {
            // if the site is now set to inactive, change the text to gray
            case HQ.Site.EStatus.eInactive: lSiteItem.ForeColor = System.Drawing.Color.Gray; break;

            // if the site is now set to active, change the text back to black
            case HQ.Site.EStatus.eActive: lSiteItem.ForeColor = System.Drawing.Color.Black; break;
          }

          // return so we dont add a second copy of the site
          return;
        }
      }

      // if the site wasnt in the list already, add a new PKListItem to the list of sites
      // first, create the actual text for the site in the listview and set it appropriately
      string[] lItems = new string[]
      {
        inSiteWindow.SiteName
      };

      // create the listview item and assign the values
      PKListItem lNew = new PKListItem( inSiteWindow.SiteKey, lItems );
      // Inactive sites show gray; any other status keeps the default colour.
      if (inSiteWindow.SiteStatus == HQ.Site.EStatus.eInactive)
        lNew.ForeColor = System.Drawing.Color.Gray;

      // add the site to the list of sites (so that it can stay synchronized with future edits)
      lv_Sites.Items.Add( lNew );
    }
  }
}
