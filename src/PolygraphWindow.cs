/*
 * Shows polygraph tests and scheduled polygraphs in a window and lets users mark them with flags.
 * The constructor reads user settings, permissions, examiner identity and assignment lists. It
 * then builds the flag menu, shows today's tests, hooks the shutdown notification, and only after
 * that starts the background update thread and the delayed search. Flags are bits in a uint stored
 * on each test or scheduled polygraph. Each bit's position is the Index of an ALFlags row loaded
 * into mALFlags. The context menu reads those bits when it opens, and the toggle handlers change
 * one bit, save it, refresh the item and log notes and employee history.
 */
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Text;
using static HQ.Badges;
using HQ.DevSupport;
using HQ.Polygraphs;
using HQ.Sales;
using HQ.Users;

namespace HQ
{
  /// <summary>
  /// Summary description for PolygraphWindow.
  /// </summary>
  public partial class PolygraphWindow : Form
  {
    #region Member vars
    /// <summary>
    /// Connection manager given to the constructor; every query, setting read and permission check
    /// in this window goes through it.
    /// </summary>
    private ConnMgr mConnMgr;
    private DateTime mCurDate;
    private bool mUsingToday;
    private bool mUserSetSelDayOnly;
    /// <summary>
    /// Created empty in the constructor, before the first ShowTests call.
    /// </summary>
    private ArrayList mKnownTestItems;
    private ArrayList mKnownScheduledPolys;
    /// <summary>
    /// Flag definitions ordered by name, filled by LoadFlags; null until then, which GetFlag allows
    /// for.
    /// </summary>
    private List<ALFlags> mALFlags;
    /// <summary>
    /// Set from the eye-detect clerk permission; together with the polygraph clerk permission it
    /// turns the selected-day-only filter on for non-examiners.
    /// </summary>
    private bool mIsEyeDetectClerk;
    /// <summary>
    /// Cache behind ExaminerKey; stays null while no single active examiner row matches the user,
    /// so the lookup query runs again on each access.
    /// </summary>
    private PrimaryKey mExaminerKey;
    /// <summary>
    /// Divisions returned for the current user at construction time.
    /// </summary>
    private List<PrimaryKey> mAllowedDivs;

    /// <summary>
    /// Created and started as one of the last constructor steps, after the first list has been
    /// shown.
    /// </summary>
    private VALMEMEXThread mUpdateThread;
    private DateTime mLastModTime;
    private DateTime mLastSchModTime;

    private bool mBuildingList;                                     // Tells update thread to stand down
    private bool mPreparingSearch;                                  // Same, but forces search on completion
    private bool mPauseUpdate;                                      // For overall update pause

    private string mSearchText;
    private int? mSearchLimit;

    private ExamAssistant mAssistant;

    protected MainForm.TerminationNotificationType mTermProc;       // detects shutdown
    private IContainer components;

    private System.Windows.Forms.ImageList toolbarImages;
    private System.Windows.Forms.ToolStripContainer toolStripContainer1;
    private System.Windows.Forms.ToolStrip ts_Clerk;
    private System.Windows.Forms.ToolStripButton b_EditPerson;
    private System.Windows.Forms.ListView lv_Tests;
    private System.Windows.Forms.ColumnHeader ch_ExamDate;
    private System.Windows.Forms.ColumnHeader ch_Name;
    private System.Windows.Forms.ColumnHeader ch_TestType;
    private System.Windows.Forms.ColumnHeader ch_Client;
    private System.Windows.Forms.ColumnHeader ch_Status;
    private System.Windows.Forms.ColumnHeader ch_Examiner;
    private System.Windows.Forms.ToolStripButton b_Checkin;
    private System.Windows.Forms.ToolStripButton b_PrintAnswers;
    private System.Windows.Forms.ToolStripLabel l_Status;
    private System.Windows.Forms.ListView lv_ExaminerStats;
    private System.Windows.Forms.ColumnHeader ch_Examiner2;
    private System.Windows.Forms.ColumnHeader ch_ExaminerStatus;
    private System.Windows.Forms.ColumnHeader ch_Assigned;
    private System.Windows.Forms.ColumnHeader ch_InProgress;
    private System.Windows.Forms.ColumnHeader ch_Completed;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStrip ts_Search;
    private System.Windows.Forms.ToolStripTextBox t_Search;
    private System.Windows.Forms.ColumnHeader ch_Status2;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripLabel toolStripLabel1;
    private System.Windows.Forms.ToolStripComboBox cb_Filter;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem polygraphsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem mi_CancelTest;
    private System.Windows.Forms.ToolStripMenuItem mi_VoidTest;
    private System.Windows.Forms.ToolStripMenuItem mi_ReopenTest;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    private System.Windows.Forms.ToolStripMenuItem mi_UndoCheckIn;
    private System.Windows.Forms.ToolStripMenuItem mi_LogoutUser;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
    private System.Windows.Forms.ToolStripMenuItem mi_Docs;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
    private System.Windows.Forms.ToolStripMenuItem toolbarsToolStripMenuItem;
    private System.Windows.Forms.ToolStripButton b_Assign;
    private System.Windows.Forms.ToolStripMenuItem mi_ScheduleOne;
    private System.Windows.Forms.ToolStripMenuItem mi_Schedule;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
    private System.Windows.Forms.ToolStripButton c_Inactive;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
    private System.Windows.Forms.ToolStripButton b_BackDay;
    private System.Windows.Forms.ToolStripButton b_SetDate;
    private System.Windows.Forms.ToolStripButton b_AheadDate;
    private System.Windows.Forms.ToolStripLabel l_CurDate;
    private System.Windows.Forms.ToolStripButton b_StopSearch;
    private System.Windows.Forms.ToolStripMenuItem mi_SearchExaminer;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
    private System.Windows.Forms.ToolStripMenuItem mi_ShowCancels;
    private System.Windows.Forms.ToolStripMenuItem mi_ShowVoids;
    private System.Windows.Forms.ToolStripMenuItem mi_ShowAutomatedTests;
    private System.Windows.Forms.ToolStripLabel l_ScheduleSummary;
    private System.Windows.Forms.ToolStripMenuItem mi_ExportPolys;
    private System.Windows.Forms.ColumnHeader ch_Comments;
    private System.Windows.Forms.ToolStripMenuItem mi_ExamLog;
    private SaveFileDialog saveFileDialog1;
    private System.Windows.Forms.ToolStripMenuItem mi_PolyNotePad;
    private System.Windows.Forms.ToolStripMenuItem defineExportsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exportTestsToolStripMenuItem;
    private System.Windows.Forms.ColumnHeader ch_Icon;
    private System.Windows.Forms.ImageList listImages;
    private System.Windows.Forms.ToolStripButton cb_SelDateOnly;
    private System.Windows.Forms.ToolStripButton b_OfficeNotes;
    private System.Windows.Forms.ToolStripMenuItem reviewerToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem mi_ReviewPreTest;
    private System.Windows.Forms.ToolStripMenuItem mi_ReviewExam;
    private System.Windows.Forms.ToolStripMenuItem mi_ReviewPostTest;
    private System.Windows.Forms.ToolStripMenuItem mi_ReviewFinalize;
    private System.Windows.Forms.ColumnHeader ch_Language;
    private System.Windows.Forms.ToolStripMenuItem setLanguageToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem mi_SetEnglish;
    private System.Windows.Forms.ToolStripMenuItem mi_SetSpanish;
    private System.Windows.Forms.ToolStripMenuItem offlineToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem mi_OfflineExport;
    private System.Windows.Forms.ToolStripMenuItem mi_OfflineCancel;
    private System.Windows.Forms.ToolStripMenuItem mi_OfflineImport;
    private SaveFileDialog sfd_Offline;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem mi_CreateOfflineSettingsDB;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
    private OpenFileDialog ofd_Offline;
    private System.Windows.Forms.ColumnHeader ch_Location;
    private System.Windows.Forms.ToolStripMenuItem mi_SetLocation;
    private System.Windows.Forms.ToolStripMenuItem mi_PrintTTCard;
    private System.Windows.Forms.ToolStripButton b_EditSchedule;
    private System.Windows.Forms.ToolStripButton b_ManageExam;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
    private System.Windows.Forms.ToolStripButton b_DetailReport;
    private System.Windows.Forms.ToolStripButton b_EditComments;
    private System.Windows.Forms.ToolStripButton b_Review;
    private System.Windows.Forms.ToolStripMenuItem mi_TestContacts;
    private System.Windows.Forms.ContextMenuStrip mi_ListMenu;
    private System.Windows.Forms.ToolStripMenuItem mi_CCheckIn;
    private System.Windows.Forms.ToolStripMenuItem mi_CManageExam;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
    private System.Windows.Forms.ToolStripMenuItem mi_CContacts;
    private System.Windows.Forms.ToolStripMenuItem mi_CDocuments;
    private System.Windows.Forms.ToolStripMenuItem mi_CWatchVerifEye;
    private System.Windows.Forms.ToolStripMenuItem mi_CNotePad;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
    private System.Windows.Forms.ToolStripMenuItem mi_CEditPerson;
    private System.Windows.Forms.ToolStripMenuItem mi_CEditSchedule;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
    private System.Windows.Forms.ToolStripMenuItem mi_CCancelTest;
    private System.Windows.Forms.ToolStripMenuItem mi_CVoidTest;
    private System.Windows.Forms.ToolStripMenuItem mi_COpenTest;
    private System.Windows.Forms.ColumnHeader ch_TestContacts;
    private System.Windows.Forms.ColumnHeader ch_Flags;
    private System.Windows.Forms.ToolStripMenuItem mi_FlagsMenu;
    private System.Windows.Forms.ToolStripButton b_PolyStatus;
    private System.Windows.Forms.ToolStripMenuItem mi_CreateTest;
    private System.Windows.Forms.ToolStripMenuItem mi_PrintDetailReports;
    private System.Windows.Forms.ToolStripButton c_InvertFilter;
    private System.Windows.Forms.ToolStripMenuItem mi_NoShowTest;
    private System.Windows.Forms.ToolStripMenuItem mi_CNoShowTest;
    private System.Windows.Forms.ToolStripSplitButton b_Search;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripMenuItem mi_UseAlternateNames;
    private System.Windows.Forms.ToolStripMenuItem mi_NoSearchLimit;
    private System.Windows.Forms.ToolStripTextBox t_SearchLimit;
    private System.Windows.Forms.ToolStripMenuItem mi_LimitSearch;
    private System.Windows.Forms.ToolStripMenuItem mi_GetSignatures;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
    private System.Windows.Forms.ToolStripButton b_ExamMapper;
    private System.Windows.Forms.ToolStripMenuItem mi_ExaminerLocation;
    private System.Windows.Forms.ToolStripButton b_Checklist;
    private System.Windows.Forms.ImageList flagsImages;
    private System.Windows.Forms.ToolStripButton tb_MyExams;
    private System.Windows.Forms.ToolStripMenuItem mi_DVDRequest;
    private System.Windows.Forms.ToolStripMenuItem mi_EnterPermission;
    private System.Windows.Forms.ToolStripMenuItem mi_TestAnalyzer;
    private System.Windows.Forms.ImageList il_Comments;
    private System.Windows.Forms.ToolStripMenuItem mi_Payment;
    private System.Windows.Forms.ToolStripMenuItem cm_EnterPayment;
    private System.Windows.Forms.ToolStripMenuItem mi_AddDocument;
    private System.Windows.Forms.ToolStripMenuItem mi_AssignDocument;
    private System.Windows.Forms.ToolStripButton b_Location;
    private System.Windows.Forms.ToolStripMenuItem mi_SendMessage;
    private System.Windows.Forms.ListView lv_Locations;
    private System.Windows.Forms.ColumnHeader ch_LocName;
    private System.Windows.Forms.ColumnHeader ch_LocReady;
    private System.Windows.Forms.ColumnHeader ch_LocInProgress;
    private System.Windows.Forms.ColumnHeader ch_LocCompleted;
    private System.Windows.Forms.ColumnHeader ch_LocScheduled;
    private System.Windows.Forms.ToolStrip ts_Assistant;
    private System.Windows.Forms.ToolStripButton b_AsstComplete;
    private System.Windows.Forms.ToolStripButton b_AsstList;
    private System.Windows.Forms.ToolStripLabel l_AsstText;
    private System.Windows.Forms.ColumnHeader ch_ScheduledBy;
    private System.Windows.Forms.ToolStripMenuItem mi_AddSubpoena;
    private System.Windows.Forms.ToolStripMenuItem mi_SendReport;
    private System.Windows.Forms.ToolStripMenuItem mi_AllaNor;
    private System.Windows.Forms.ToolStripMenuItem mi_MergeItems;
    private System.Windows.Forms.ToolStripMenuItem mi_ExamDates;
    private System.Windows.Forms.ToolStripMenuItem mi_ChartRunner;
    private System.Windows.Forms.ColumnHeader ch_Contractor;
    private System.Windows.Forms.ToolStripMenuItem mi_COAddToSearch;
    #endregion

    /// <summary>
    /// Each holds a parenthesised, comma-separated list of key indexes such as "(4,9)", shaped like
    /// an SQL IN list; each one stays null when the user has no assignment of that owner type.
    /// </summary>
    string mAssignments_Divisions;
    string mAssignments_Clients;
    string mAssignments_Contracts;
    string mAssignments_Sites;

    private bool mForceStatsUpdate;
    private System.Drawing.Font mSearchFont;
    private System.Drawing.Font mSearchFontReset;

    /// <summary>
    /// Cleared as the very last constructor step, so it is true for all events raised during setup.
    /// </summary>
    private bool mLoading = true;

    #region Constructor

    /// <summary>
    /// The order of steps matters: controls exist before settings are applied, flags and
    /// assignments load before the first ShowTests call, and the update thread starts only after
    /// that list is built.
    /// </summary>
    public PolygraphWindow(ConnMgr inConnMgr, MainForm inMainForm)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // Direct member vars
      mConnMgr = inConnMgr;
      // bool.Parse accepts only "True" or "False", in any letter case, so any other stored server
      // value throws a FormatException here; "True" is the default when the value is absent.
      mi_UseAlternateNames.Checked = bool.Parse(inConnMgr.GetServerValue("UseAltNames_Poly", true.ToString(), false));
      // Read from a local setting, with "False" as the default.
      String showAutoTests = mConnMgr.ReadLocalSetting("SHOW_AUTOMATED_TESTS", false.ToString());
      mi_ShowAutomatedTests.Checked = bool.Parse(showAutoTests);

      // Localize
      HQ.Localization.FormLocalizer.SetupLocalizerForForm<PolygraphsLocalization>(this);

      // Make listviews sort
      MultiSorter ms = new MultiSorter(lv_Tests, -1, new DateSorter(1), -1, new StringSorter());
      // Each list view's sorter gets its own ID string with the connection manager.
      ms.SetID(inConnMgr, "PolygraphWindow_Tests");
      StringSorter ss = new StringSorter(lv_ExaminerStats, 0);
      ss.SetID(inConnMgr, "PolygraphWindow_Stats");
      StringSorter ss2 = new StringSorter(lv_Locations, 0);
      ss2.SetID(inConnMgr, "PolygraphWindow_Locs");

      new DigitFilter(t_SearchLimit.TextBox);

      // Permissions things
      mIsEyeDetectClerk = mConnMgr.CheckPermission(Permissions.kEyeDetectClerk);

      // My divisions
      mAllowedDivs = mConnMgr.GetAllDivisionsForCurrentUser();

      // Reading ExaminerKey runs the examiner lookup query. Example: an examiner with the
      // assigned-exams permission gets Enabled=false, Checked=true and Visible=false, so the
      // my-exams filter is forced on and hidden. With only the assigned-schedule permission, the
      // button shows, starts checked and can be toggled.
      if (ExaminerKey != null)
      {
        tb_MyExams.Enabled = !mConnMgr.CheckPermission(Permissions.kPolygraphAssignedExams);
        tb_MyExams.Checked = mConnMgr.CheckPermission(Permissions.kPolygraphAssignedExams)
                          || mConnMgr.CheckPermission(Permissions.kPolygraphAssignedSchd);
        tb_MyExams.Visible = tb_MyExams.Enabled;
      }
      else
      {
        // Non-examiners never see the my-exams button.
        tb_MyExams.Visible = false;
        if (mIsEyeDetectClerk || mConnMgr.CheckPermission(Permissions.kPolygraphClerk))
        {
          cb_SelDateOnly.Checked = true;
        }
      }

      // Misc member var new's
      mKnownTestItems = new ArrayList();
      mKnownScheduledPolys = new ArrayList();

      // User interface pieces
      LoadLanguages();
      // The flag menu and assignment lists are filled before the first ShowTests call below.
      LoadFlags();
      LoadAssignments();

      // Do this before we have the update thread going
      ShowTests(DateTime.Today, false);

      // Detect shutdown
      mTermProc = new MainForm.TerminationNotificationType(MainForm_TerminationNotification);
      // The handler is kept in mTermProc, so the field refers to the same delegate instance that
      // is attached to MainForm's static event.
      MainForm.TerminationNotification += mTermProc;

      // Update on a different thread
      mPauseUpdate = false;
      // The thread runs RunUpdateThread and is given the connection manager and this form.
      mUpdateThread = new VALMEMEXThread(new System.Threading.ThreadStart(RunUpdateThread), "Polygraph Update", mConnMgr, this);
      mUpdateThread.Start();

      // The search manager
      SearchManager sm = new SearchManager(t_Search, 4);
      // DoSearch is the callback the search manager calls for text typed into t_Search, after
      // SearchDelay has passed.
      sm.SearchDelay = 1000;
      sm.DoSearch = DoSearch;

      // This is initially set to true, so events fired while initializing can be ignored
      mLoading = false;
    }

    #endregion

    /// <summary>
    /// Finds the examiner key of the logged-in user. It looks for an active testexaminers row whose
    /// FK_Users matches the user's key. The key is cached only when exactly one row matches.
    /// </summary>
    private PrimaryKey ExaminerKey
    {
      get
      {
        if (mExaminerKey != null)
          return mExaminerKey;

        string q = "SELECT PK_Index FROM testexaminers WHERE FK_Users=@FK_Users AND Active=@Active";
        Query qt = new Query(mConnMgr, q, "testexaminers", false);
        qt.AddInputParameter("@FK_Users", mConnMgr.UserKey);
        qt.AddInputParameter("@Active", true);
        DataTable dt = qt.Run();
        qt.Close();
        // Zero rows, or more than one, give null, and nothing is cached.
        if(dt.Rows.Count!=1)
          return null;

        mExaminerKey = new PrimaryKey(dt.Rows[0]);
        return mExaminerKey;          
      }
    }



    /// <summary>
    /// Reads the user's poly_assignments rows and sorts each OwnerKey index by its owner type into
    /// four lists. Example: rows (division,4), (client,7), (division,9) give mAssignments_Divisions
    /// = "(4,9)" and mAssignments_Clients = "(7)", while Contracts and Sites stay null. Rows of any
    /// other owner type are skipped by the switch.
    /// </summary>
    private void LoadAssignments()
    {
      string q = "SELECT Owner, OwnerKey FROM poly_assignments WHERE FK_User=@FK_User";
      Query qt = new Query(mConnMgr, q, "poly_assignments", false);
      qt.AddInputParameter("@FK_User", mConnMgr.UserKey);
      DataTable dt = qt.Run();
      qt.Close();

      // With no rows, all four assignment fields keep their earlier values, null on first load.
      if (dt.Rows.Count == 0)
        return;

      StringBuilder divs = new StringBuilder();
      StringBuilder clis = new StringBuilder();
      StringBuilder contx = new StringBuilder();
      StringBuilder sits = new StringBuilder();
      foreach (DataRow dr in dt.Rows)
      {
        // Unboxing with (int) needs the Owner column to hold a 32-bit int value; any other stored
        // type throws InvalidCastException.
        PrimaryKey.EOwner owner = (PrimaryKey.EOwner)(int)dr["Owner"];
        PrimaryKey pk = new PrimaryKey(dr, "OwnerKey");

        switch (owner)
        {
          case PrimaryKey.EOwner.eDivision:
          {
            // A comma goes before each index except the first, so a list never starts or ends with
            // a comma.
            if (divs.Length > 0)
              divs.Append(',');
            divs.Append(pk.Index);
            break;
          }
          case PrimaryKey.EOwner.eClient:
          {
            if (clis.Length > 0)
              clis.Append(',');
            clis.Append(pk.Index);
            break;
          }
          case PrimaryKey.EOwner.eContract:
          {
            if (contx.Length > 0)
              contx.Append(',');
            contx.Append(pk.Index);
            break;
          }
          case PrimaryKey.EOwner.eSite:
          {
            if (sits.Length > 0)
              sits.Append(',');
            sits.Append(pk.Index);
            break;
          }
        }
      }

      // Only non-empty lists are wrapped and stored, so a set field always holds at least one
      // index.
      if (divs.Length > 0)
        mAssignments_Divisions = "(" + divs + ")";
      if (clis.Length > 0)
        mAssignments_Clients = "(" + clis + ")";
      if (contx.Length > 0)
        mAssignments_Contracts = "(" + contx + ")";
      if (sits.Length > 0)
        mAssignments_Sites = "(" + sits + ")";
    }



    /// <summary>
    /// Loads the flag definitions with Scope 0 or 2, sorted by name, and translates their Name
    /// column. It keeps each one in mALFlags and appends one menu item per flag to the flags menu,
    /// wired to FlagToggleEventHandler. The dropdown is appended to and never cleared, and the
    /// constructor calls this once.
    /// </summary>
    private void LoadFlags()
    {
      //First query
      string qq = "SELECT * FROM badge_alflags WHERE Scope IN (0,2) ORDER BY Name";
      Query qt = new Query(mConnMgr, qq, "badge_alflags", false);
      DataTable dt = qt.Run();
      qt.Close();

      // Translate
      CTranslator.TranslateTable(mConnMgr, dt, new List<string>() { "Name" }, PrimaryKey.EOwner.eFlag, CLang.Default);

      // Then! Iterate
      mALFlags = new List<Badges.ALFlags>(dt.Rows.Count);
      // mALFlags and the menu items are built in the same loop, so the list and the dropdown hold
      // the flags in the same order.
      foreach (DataRow dr in dt.Rows)
      {

        Badges.ALFlags f = new Badges.ALFlags(dr);
        mALFlags.Add(f);

        // The item text is the localized "flag" word followed by the translated flag name; the
        // item's Key is the flag's key.
        NORDADEXMenuItem mi = new NORDADEXMenuItem(f.Key, HQ.Polygraphs.PolygraphsLocalization.s_Flag + " " + f.Name, FlagToggleEventHandler);
        // The Tag carries the flag itself; the menu-opening handler and FlagToggleEventHandler
        // cast it back to ALFlags.
        mi.Tag = f;
        mi_FlagsMenu.DropDownItems.Add(mi);
      }
      
    }



    /// <summary>
    /// Before the context menu shows, marks each flag item with flagsImages[0] when that flag's bit
    /// is set on the selection and clears the image otherwise. A selected test item wins over a
    /// scheduled polygraph. With neither selected, the flags are taken as 0 and every mark is
    /// cleared.
    /// </summary>
    private void mi_ListMenu_Opening(object sender, CancelEventArgs e)
    {
      PolygraphDetail.TestItem tItem = SelectedTestItem;
      ScheduledPolygraph polyItem = SelectedScheduledPoly;
      uint flags_m_mi_ListMenu_Opening = 0;
      if (tItem != null) flags_m_mi_ListMenu_Opening = tItem.Flags;
      else if (polyItem != null) flags_m_mi_ListMenu_Opening = polyItem.Flags; 

      // The foreach casts every dropdown entry to NORDADEXMenuItem, so only such items may be in
      // this dropdown; a separator or plain item would throw InvalidCastException.
      foreach (NORDADEXMenuItem mi in mi_FlagsMenu.DropDownItems)
      {
        ToolStripItem tsi = mi;
        Badges.ALFlags f = (Badges.ALFlags)tsi.Tag;
        tsi.Image = IsFlagSet(flags_m_mi_ListMenu_Opening, f) ? flagsImages.Images[0] : null;
      }
      
    }



    /// <summary>
    /// Walks mALFlags one by one and returns the first flag whose key matches; returns null when
    /// flags are not loaded or none match.
    /// </summary>
    private ALFlags GetFlag(PrimaryKey inKey)
    {
      if (mALFlags == null)
        return null;
      foreach (ALFlags f in mALFlags)
        if (inKey == f.Key)
          return f;
      return null;
    }



    /// <summary>
    /// Example: Index 3 gives bitValue 8. Flags 10 (binary 1010) AND 8 is 8, so the flag is set;
    /// flags 5 (0101) AND 8 is 0, so it is not. C# takes a uint shift count modulo 32, so each
    /// Index must be 0 to 31 to own its own bit.
    /// </summary>
    private bool IsFlagSet(uint inFlags, Badges.ALFlags inNewFlag)
    {
      uint bitValue = (uint)1 << inNewFlag.Index;
      return (inFlags & bitValue) != (uint)0;
    }



    /// <summary>
    /// ORs the flag's bit in; setting a bit that is already set leaves the value unchanged.
    /// Example: flags 5 with Index 1 gives 5 | 2 = 7.
    /// </summary>
    private uint SetFlag(uint inFlags, Badges.ALFlags inNewFlag)
    {
      uint bitValue = (uint)1 << inNewFlag.Index;
      uint newFlags = inFlags | bitValue;
      return newFlags;
    }



    /// <summary>
    /// ANDs with the inverted bit. The &amp;= changes only the local copy of the uint argument, and
    /// the caller gets the result through the return value. Example: flags 7 with Index 1 gives 7
    /// &amp; ~2 = 5.
    /// </summary>
    private uint UnSetFlag(uint inFlags, Badges.ALFlags inNewFlag)
    {
      uint bitValue = (uint)1 << inNewFlag.Index;
      uint newFlags = inFlags &= ~bitValue;
      return newFlags;
    }



    /// <summary>
    /// Writes the whole flag word of a test item to its testseries row. The WHERE text comes from
    /// PrimaryKey.WhereClause and its parameters from the item's key, so the two must be used
    /// together.
    /// </summary>
    private void SaveFlags(PolygraphDetail.TestItem lvi)
    {
      string qq = "UPDATE testseries SET ALFlags=@ALFlags WHERE " + PrimaryKey.WhereClause;
      NonQuery qt = new NonQuery(mConnMgr, qq);
      lvi.Key.AddWhereParms(qt);
      qt.AddInputParameter("@ALFlags", lvi.Flags);
      qt.Run();
      qt.Close();
    }



    /// <summary>
    /// Same as the test-item overload, but writes to the sch_polygraph row matched by the scheduled
    /// polygraph's key.
    /// </summary>
    private void SaveFlags(ScheduledPolygraph lvi)
    {
      string qq = "UPDATE sch_polygraph SET ALFlags=@ALFlags WHERE " + PrimaryKey.WhereClause;
      NonQuery qt = new NonQuery(mConnMgr, qq);
      lvi.Key.AddWhereParms(qt);
      qt.AddInputParameter("@ALFlags", lvi.Flags);
      qt.Run();
      qt.Close();
    }



    /// <summary>
    /// Flips the chosen flag on the selection: clears it when set, sets it when not. For error
    /// flags, the user must give a reason first, and cancelling returns before anything changes.
    /// After changing the bit, it saves the whole flag word and refreshes the item with the full
    /// flag list. It then adds a note under the polygraph or scheduled-polygraph owner when a
    /// reason was given, and writes an employee history entry when the item has an employee key.
    /// </summary>
    private void FlagToggleEventHandler(object sender, EventArgs e)
    {
      PolygraphDetail.TestItem tItem = SelectedTestItem;
      ScheduledPolygraph polyItem = SelectedScheduledPoly;
      // With nothing selected, the click does nothing.
      if (tItem == null && polyItem == null) return;

      NORDADEXMenuItem mi = sender as NORDADEXMenuItem;
      if (mi == null) return;

      ALFlags newFlag = (ALFlags)mi.Tag;
      // A menu item whose Tag is null is ignored.
      if (newFlag == null) return;

      // When both a test item and a scheduled polygraph are returned, the test item's bit decides
      // the direction and only the test item is changed.
      bool isSet = IsFlagSet(tItem != null ? tItem.Flags : polyItem.Flags, newFlag);
      if (!isSet)
      {
        string note = null;
        if (newFlag.IsError)
        {
          GetComment dlg = new GetComment(GetComment.EButtonStyle.eOKCancel, newFlag.Name, HQ.Polygraphs.PolygraphsLocalization.s_FlagSetReason);
          DialogResult result = dlg.ShowDialog(this);
          if (result == DialogResult.Cancel)
            return;
          // The set note uses the localized note format, filled with the flag name and the typed
          // reason.
          note = string.Format(HQ.Polygraphs.PolygraphsLocalization.s_FlagNote, newFlag.Name, dlg.Comment);
        }

        if(tItem != null)
        {
          tItem.Flags = SetFlag(tItem.Flags, newFlag);
          SaveFlags(tItem);
          // The item is refreshed only after the database update has run, so its display reflects
          // the saved flag word.
          tItem.UpdateItems(mALFlags, mConnMgr);
          if (note != null)
            Notes.CreateNote(mConnMgr, note, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.ePolygraph, tItem.Key);

          // The history text is the flag name alone, or the name followed by " - " and the note
          // when a reason was entered.
          if (tItem.EmployeeKey != null)
            Employee.AddHistoryEntry(tItem.EmployeeKey, mConnMgr, Employee.EEvents.eComment, HQ.Polygraphs.PolygraphsLocalization.s_FlagSet, (note == null) ? newFlag.Name : newFlag.Name + " - " + note);
          return;
        }
        else if (polyItem != null)
        {
          polyItem.Flags = SetFlag(polyItem.Flags, newFlag);
          SaveFlags(polyItem);
          polyItem.UpdateItems(mALFlags, mConnMgr);
          if (note != null)
            Notes.CreateNote(mConnMgr, note, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.eSchPolygraph, polyItem.Key);

          if(polyItem.EmployeeKey != null)
            Employee.AddHistoryEntry(polyItem.EmployeeKey, mConnMgr, Employee.EEvents.eComment, HQ.Polygraphs.PolygraphsLocalization.s_FlagSet, (note == null) ? newFlag.Name : newFlag.Name + " - " + note);
          return;
        }       
      }
      else
      {

        string note = null;
        if (newFlag.IsError)
        {
          GetComment dlg = new GetComment(GetComment.EButtonStyle.eOKCancel, newFlag.Name, HQ.Polygraphs.PolygraphsLocalization.s_FlagClearedReason);
          DialogResult result = dlg.ShowDialog(this);
          if (result == DialogResult.Cancel)
            return;
          // The clear note is built from a fixed format string rather than a localized resource.
          note = string.Format("Flag {0} cleared: {1}", newFlag.Name, dlg.Comment);
        }
        if (tItem != null)
        {
          tItem.Flags = UnSetFlag(tItem.Flags, newFlag);
          SaveFlags(tItem);
          tItem.UpdateItems(mALFlags, mConnMgr);
          if (note != null)
            Notes.CreateNote(mConnMgr, note, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.ePolygraph, tItem.Key);

          if(tItem.EmployeeKey != null)
            Employee.AddHistoryEntry(tItem.EmployeeKey, mConnMgr, Employee.EEvents.eComment, HQ.Polygraphs.PolygraphsLocalization.s_FlagCleared, (note == null) ? newFlag.Name : newFlag.Name + " - " + note);
          return;
        } 
        else if (polyItem != null)
        {
          polyItem.Flags = UnSetFlag(polyItem.Flags, newFlag);
          SaveFlags(polyItem);
          polyItem.UpdateItems(mALFlags, mConnMgr);
          if (note != null)
            Notes.CreateNote(mConnMgr, note, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.eSchPolygraph, polyItem.Key);

          if(polyItem.EmployeeKey != null)
            Employee.AddHistoryEntry(polyItem.EmployeeKey, mConnMgr, Employee.EEvents.eComment, HQ.Polygraphs.PolygraphsLocalization.s_FlagCleared, (note == null) ? newFlag.Name : newFlag.Name + " - " + note);
          return;
        }
      }
    }



    /// <summary>
    /// Sets the flag only and never clears it. The flag is found through GetFlag using the menu
    /// item's Key, not its Tag, so an item whose key is not in mALFlags is ignored. There is no
    /// early return for an empty selection: with neither item selected, an error flag still shows
    /// the reason prompt and then nothing is changed.
    /// </summary>
    private void FlagSetEventHandler(object sender, EventArgs e)
    {
      PolygraphDetail.TestItem tItem = SelectedTestItem;
      ScheduledPolygraph polyItem = SelectedScheduledPoly;
      NORDADEXMenuItem mi = sender as NORDADEXMenuItem;
      if (mi == null) return;

      // Returns null, and so ends the handler, when flags are not loaded or the key is unknown.
      ALFlags newFlag = GetFlag(mi.Key);
      if (newFlag == null) return;

      string note = null;
      if (newFlag.IsError)
      {
        GetComment dlg = new GetComment(GetComment.EButtonStyle.eOKCancel, newFlag.Name, HQ.Polygraphs.PolygraphsLocalization.s_FlagSetReason);
        DialogResult result = dlg.ShowDialog(this);
        if (result == DialogResult.Cancel)
          return;
        // This note is put together from fixed text and the typed comment, not from the localized
        // note format.
        note = "Flag " + newFlag.Name + " set: " + dlg.Comment;
      }

      if (tItem != null)
      {
        // The bit is ORed in, so setting a flag that is already set saves the same value again and
        // still writes the note and history entry.
        tItem.Flags = SetFlag(tItem.Flags, newFlag);
        SaveFlags(tItem);
        tItem.UpdateItems(mALFlags, mConnMgr);
        if (note != null)
          Notes.CreateNote(mConnMgr, note, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.ePolygraph, tItem.Key);

        // History is written only when the test item has an employee key; the text is the flag
        // name, plus the note when there is one.
        if(tItem.EmployeeKey!= null)
          Employee.AddHistoryEntry(tItem.EmployeeKey, mConnMgr, Employee.EEvents.eComment, HQ.Polygraphs.PolygraphsLocalization.s_FlagSet, (note == null) ? newFlag.Name : newFlag.Name + " - " + note);
        return;
      } 
      else if (polyItem != null)
      {
        polyItem.Flags = SetFlag(polyItem.Flags, newFlag);
        SaveFlags(polyItem);
        polyItem.UpdateItems(mALFlags, mConnMgr);
        if (note != null)
          Notes.CreateNote(mConnMgr, note, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.eSchPolygraph, polyItem.Key);

        if(polyItem.EmployeeKey != null)
          Employee.AddHistoryEntry(polyItem.EmployeeKey, mConnMgr, Employee.EEvents.eComment, HQ.Polygraphs.PolygraphsLocalization.s_FlagSet, (note == null) ? newFlag.Name : newFlag.Name + " - " + note);
        return;
      }
    }
  }
}
