/*
 * Hosts the badging window, which has an active list of badges, a search tab with a date range and
 * a schedule panel. The constructor wires the schedule panel's date event, the two search text
 * boxes, the list sorters and a refresh timer. It then loads the flags, the divisions and the
 * active list, and updates the UI. The flags are read from the badge_alflags table and become
 * per-flag submenus whose handlers apply a flag to the selected active-list items, looking the
 * flag up by the key carried on the menu item. One division menu filters the whole list, another
 * writes a division onto the selected rows, and both end by reloading the active list, as the
 * timer tick does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Microsoft.Extensions.Localization;

using NodaTime;

using static HQ.Badges;
using HQ;
using HQ.Badging;
using HQ.DevSupport;
namespace HQ {
    /// <summary>
    ///   Badging Tab Window
    /// </summary>
    public partial class BadgingWindow : System.Windows.Forms.Form {
        private MainForm mMainForm;
        private ConnMgr  mConnMgr;
        /// <summary>
        /// HandleDivision resets this to DateTime.MinValue before it reloads the list, so the next
        /// load pulls in all records for the newly chosen division.
        /// </summary>
        private DateTime mLastModDate;

        /// <summary>
        /// Each tick calls LoadActiveList. The interval comes from the local setting
        /// BadgeALRefeshInterval in seconds, defaults to 10 and is capped at 300.
        /// </summary>
        private System.Windows.Forms.Timer mALTimer;        // active list update timer
        private bool      mStop;                            // used to stop updating process if closed while thread in progress
        /// <summary>
        /// Set first through the out parameter of App.Division.LoadDivisions and later by
        /// HandleDivision, which also passes it on to the schedule panel.
        /// </summary>
        private PrimaryKey        mDivision;                // current selected division

        private Font mNormalFont;           // normal font
        private Font mBoldFont;             // emphasis font
        
        /// <summary>
        /// Created empty in the constructor before the first LoadActiveList call.
        /// </summary>
        private List<ALListItem> mActiveList;
        private ExternalData  mExternalData;    // external badge system interface
        /// <summary>
        /// Filled by LoadFlags in the order the query returns them, which is by Name. GetFlag
        /// returns null while this is still null.
        /// </summary>
        private List<ALFlags> mALFlags;         // active list flags

        private BadgeImageMatcher mImageMatcher;
        /// <summary>
        /// The constructor sets the range to run from one year before today up to today and shows
        /// it in l_SearchDateRange.
        /// </summary>
        private DateTime mSearchStart;          // start of date range on search tab
        private DateTime mSearchEnd;            // end of date range on search tab
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tp_Active;
        private System.Windows.Forms.TabPage tp_Search;
        private System.Windows.Forms.ColumnHeader ch_BadgeNum;
        private System.Windows.Forms.ColumnHeader ch_LastName;
        private System.Windows.Forms.ColumnHeader ch_FirstName;
        private System.Windows.Forms.ColumnHeader ch_SBadgeNum;
        private System.Windows.Forms.ColumnHeader ch_SLastName;
        private System.Windows.Forms.ColumnHeader ch_SFirstName;
        private System.Windows.Forms.ColumnHeader ch_Date;
        private System.Windows.Forms.ColumnHeader ch_Status;
        private System.Windows.Forms.ListView lv_ActiveList;
        private System.Windows.Forms.Button b_PrintAL;
        private System.Windows.Forms.ListView lv_SearchList;
        private System.Windows.Forms.Button b_Search;
        private System.Windows.Forms.TextBox t_Search;
        private System.Windows.Forms.CheckBox c_SearchAll;
        private System.Windows.Forms.Button b_AddToAL;
        private System.Windows.Forms.ColumnHeader ch_Client;
        private System.Windows.Forms.ImageList toolbarIcons;
        private System.Windows.Forms.Button b_ReprintBadge;
        private System.Windows.Forms.Button b_ReprintBadge2;
        private System.Windows.Forms.ColumnHeader ch_SStatus;
        private System.Windows.Forms.ColumnHeader ch_IssueDate;
        private System.Windows.Forms.ColumnHeader ch_Comments;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem documentsToolStripMenuItem;
        private ColumnHeader ch_BadgeType;
        private ColumnHeader ch_SBadgeType;
        private ToolStripContainer toolStripContainer1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem badgingToolStripMenuItem;
        private ToolStrip toolStrip1;
        private ToolStripButton b_NewBadge;
        private ToolStripButton b_EditBadge;
        private ToolStripButton b_EditPerson;
        private ToolStripButton b_Issue;
        private ToolStripButton b_Deny;
        private ToolStripButton b_Suspend;
        private ToolStripButton b_Reactivate;
        private ToolStripButton b_Reissue;
        private ToolStripButton b_PrintReport;
        private ToolStripButton b_ViewTests;
        private ToolStripMenuItem mi_Documents;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem mi_ReOpenBadge;
        private ToolStripMenuItem mi_CancelBadge;
        private ToolStripMenuItem mi_ResendReport;
        private ToolStripDropDownButton cb_Divisions;
        private ColumnHeader ch_Division;
        private ToolStripMenuItem mi_SetDivision;
        private ToolStripMenuItem noDivisionToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem mi_AddID;
        private ToolStripMenuItem mi_CScanID;
        private ColumnHeader ch_SAltClient;
        private ColumnHeader ch_SComments;
        private ColumnHeader ch_Icon;
        private ImageList il_BadgeList;
        private ColumnHeader ch_SIcon;
        private ToolStripMenuItem mi_VoidBadge;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem mi_ClaimBadge;
        private ToolStripMenuItem mi_ReleaseBadge;
        private ToolStripMenuItem mi_GatherResults;
        private ToolStripMenuItem mi_AddTestResult;
        private ToolStripSeparator toolStripMenuItem5;
        private FolderBrowserDialog folderBrowserDialog1;
        private ToolStripMenuItem mi_MAddTestResults;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton b_Pickup;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem mi_CollReceipt;
        private SaveFileDialog saveFileDialog1;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem mi_PrintActiveList;
        private ToolStripMenuItem mi_PrintLabels;
        private ToolStripMenuItem mi_RemoveFromActiveList;
        private ToolStripMenuItem mi_ClearActiveList;
        private Label l_Status;
        private ColumnHeader ch_TestDate;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripLabel l_SearchAL;
        private ToolStripTextBox t_ALSearch;
        private ToolStripButton b_ExternalData;
        private ToolStripMenuItem mi_ExportLexis;
        private ToolStripSeparator toolStripMenuItem7;
        private ColumnHeader ch_Flags;
        private ToolStripMenuItem mi_FlagMenu;
        private ToolStripMenuItem clearFlagsToolStripMenuItem;
        private ToolStripMenuItem showHiddenItemsToolStripMenuItem;
        private ToolStripMenuItem hideLocallyToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripSeparator toolStripMenuItem9;
        private Label l_Status2;
        private ToolStripMenuItem mi_NotePad;
        private ToolStripMenuItem mi_ALNotePad;
        private ToolStripSeparator toolStripMenuItem10;
        private ToolStripMenuItem defineExportTestsToolStripMenuItem;
        private ToolStripMenuItem exportTestsToolStripMenuItem;
        private Label l_Status3;
        private Label l_SearchDateRange;
        private Button b_SetSearchDateRange;
        private ImageList il_Tabs;
        private ImageList il_Buttons;
        private ToolStripMenuItem renewBadgeToolStripMenuItem;
        private TabPage tabPage1;
        private Label l_SchDates;
        private Button b_SchDates;
        private Button b_SchAdd;
        private BadgeSchedule p_Schedule;
        private ToolStripMenuItem mi_DFWTRIPSTForm;
        private ToolStripSeparator toolStripMenuItem11;
        private ToolStripMenuItem mi_DFWTRIPSTAckEN;
        private ToolStripMenuItem mi_DFWTRIPAckSP;
        private ToolStripMenuItem mi_PreIssue;
        private ToolStripMenuItem mi_BackgroundChecks;
        private ToolStripButton b_BackgroundChecks;
        private ToolStripMenuItem mi_ContextBCs;
        private ToolStripSeparator toolStripMenuItem12;
        private ToolStripMenuItem mi_Dates;
        private ToolStripMenuItem mi_DestroyBadge;
        private ToolStripMenuItem mi_BadgeReturned;
        private Button b_AheadWeek;
        private Button b_CurrentWeek;
        private Button b_BackWeek;
        private ToolStripMenuItem mi_Annotations;
        private ToolStripMenuItem matchImagesToBadgesToolStripMenuItem;
        private ToolStripMenuItem cm_AddDocument;
        private IContainer components;

        /// <summary>
        /// Called through the schedule panel's ScheduleDatesChanged event, which the constructor
        /// hooks up. It rebuilds the label as start date-end date followed by the start and end
        /// times, each formatted with the "hhmm" pattern.
        /// </summary>
        public void ScheduleDatesChanged() {
            l_SchDates.Text = $"{p_Schedule.StartDate.ToShortDateString()}-{p_Schedule.EndDate.ToShortDateString()}  {p_Schedule.StartTime.ToString("hhmm")}-{p_Schedule.EndTime.ToString("hhmm")}";
        }

        /// <summary>
        /// The order matters. InitializeComponent must run before any control is touched. The
        /// schedule handler is attached before p_Schedule.Init, so a date change raised during Init
        /// also reaches the label. The flags and divisions load before the first active-list load.
        /// </summary>
        public BadgingWindow(ConnMgr inConnMgr,MainForm inMainForm) {

            InitializeComponent();
            p_Schedule.ScheduleDatesChanged+=new BadgeSchedule.ScheduleDatesChangedType(this.ScheduleDatesChanged);

            p_Schedule.Init(inConnMgr);

            // The active-list filter box drives FilterActiveList and the search-tab box drives
            // DoSearch. The SearchManager instances are not kept in fields.
            new SearchManager(t_ALSearch,1).DoSearch+=new SearchManager.SearchManagerDelegate(this.FilterActiveList);
            new SearchManager(t_Search,3).DoSearch+=new SearchManager.SearchManagerDelegate(this.DoSearch);

            mConnMgr    = inConnMgr;
            mMainForm   = inMainForm;

            mActiveList = new List<ALListItem>();

            l_Status.Text = "";

            // The default search window is one year ending today. For example, if today is the
            // 10th of a month, the range starts on the 10th of that month one year earlier.
            mSearchEnd      = DateTime.Today;
            mSearchStart    = mSearchEnd.AddYears(-1);
            l_SearchDateRange.Text  = $"{mSearchStart.ToShortDateString()} - {mSearchEnd.ToShortDateString()}";

            t_Search.Focus();

            // The active-list sorter is given Reverse = true. The variable is then reused for the
            // search-list sorter, which keeps the default direction.
            MultiSorter lSorter = new MultiSorter(lv_ActiveList,
                                                5,new DateSorter(new int[] { 5,6 }),
                                                5,new StringSorter(true));
            lSorter.Reverse = true;
            lSorter = new MultiSorter(lv_SearchList,
                                    3,new DateSorter(new int[] { 1 }),
                                    3,new StringSorter(true));

            // The setting is read as whole seconds and then converted. "45" gives 45000 ms, "600"
            // is capped to 300 and gives 300000 ms, and text that int.Parse rejects leaves the
            // default of 10, giving 10000 ms.
            int lInterval = 10;
            try {
                lInterval = int.Parse(mConnMgr.ReadLocalSetting("BadgeALRefeshInterval","10"));
            }
            catch {
            }

            // Only an upper limit is applied here, so the longest refresh period is five minutes.
            const int cMaxInterval = 300;
            if (lInterval > cMaxInterval) { lInterval = cMaxInterval; }
            mALTimer = new System.Windows.Forms.Timer();
            mALTimer.Interval = lInterval * 1000;                       // convert sec -> ms
            mALTimer.Tick   +=new EventHandler(mALTimer_Tick);

            // LoadFlags must come before the flag handlers can find anything through GetFlag.
            // LoadDivisions sets mDivision before LoadActiveList first runs.
            LoadFlags();
            LoadDivisions();
            LoadActiveList();
            UpdateUI();
        }


        #region Flags
        /// <summary>
        /// Load custom flags from DB and add to flag menu
        /// </summary>
        private void LoadFlags() {
            // Only rows whose Scope is 0 or 1 are loaded. Ordering by Name sets both the menu
            // order and the order of mALFlags.
            const string cSQL = "SELECT * FROM badge_alflags WHERE Scope IN (0,1) ORDER BY Name";
            Query lQuery = new Query(mConnMgr,cSQL,"badge_alflags",false);
            // The query is closed right after Run. The returned DataTable is still read row by row
            // afterwards.
            DataTable lTable = lQuery.Run();
            lQuery.Close();
            mALFlags = new List<ALFlags>(lTable.Rows.Count);
            foreach (DataRow lRow in lTable.Rows) {
                ALFlags lAFlag = new ALFlags(lRow);
                mALFlags.Add(lAFlag);

                // Each flag gets its own submenu labelled with the localized "Flag" text and the
                // flag name, and the Set, Clear and Toggle items go under it.
                ToolStripMenuItem lFlagItem = new System.Windows.Forms.ToolStripMenuItem(BadgingLocalization.s_Flag+" "+lAFlag.Name);
                mi_FlagMenu.DropDownItems.Add(lFlagItem);
                
                // Each item carries the flag's key, and the shared handlers use that key through
                // GetFlag to find which flag was chosen.
                NORDADEXMenuItem lItem = new NORDADEXMenuItem(lAFlag.Key,$"{BadgingLocalization.s_Set} {lAFlag.Name}",new EventHandler(this.FlagSetEventHandler));
                lFlagItem.DropDownItems.Add(lItem);
                
                lItem = new NORDADEXMenuItem(lAFlag.Key,$"{BadgingLocalization.s_Clear} {lAFlag.Name}",new EventHandler(this.FlagClearEventHandler));
                lFlagItem.DropDownItems.Add(lItem);

                // Error flags get no Toggle item. Setting or clearing them asks for a reason and
                // records a note, and the toggle handler does neither.
                if (lAFlag.IsError == false) {
                    lItem = new NORDADEXMenuItem(lAFlag.Key,$"{BadgingLocalization.s_Toggle} {lAFlag.Name}",new EventHandler(this.FlagToggleEventHandler));
                    lFlagItem.DropDownItems.Add(lItem);
                }
            }
        }


        /// <summary>
        /// Locate the flag by key.
        /// </summary>
        /// <param name="inKey">flag key*</param>
        /// <returns>returns null if not found.</returns>
        private ALFlags GetFlag(PrimaryKey inKey) {
            // Returns null if LoadFlags has not yet filled the list.
            if (mALFlags == null) {
                return null;
            }
            // A linear search that returns the first flag whose Key equals inKey, or null when no
            // flag matches.
            foreach (ALFlags lALFlag in mALFlags) {
                if (inKey == lALFlag.Key) {
                    return lALFlag;
                }
            }
            return null;
        }

        /// <summary>
        /// Set flag for active list item
        /// </summary>
        /// <param name="sender">parm not used</param>
        /// <param name="e">parm not used</param>
        private void FlagSetEventHandler(object sender,EventArgs e) {
            // Only menu items built by LoadFlags carry a flag key. Any other sender is ignored.
            NORDADEXMenuItem lNORDADEXItem = sender as NORDADEXMenuItem;
            if (lNORDADEXItem == null) {
                return;
            }

            ALFlags lFlag = GetFlag(lNORDADEXItem.Key);
            if (lFlag == null) {
                return;
            }
            string lNote = null;
            // For an error flag the user must give a reason first. Choosing Cancel leaves every
            // selected item unchanged, because the prompt runs before the loop.
            if (lFlag.IsError == true) {
                GetComment lComment = new GetComment(GetComment.EButtonStyle.eOKCancel,lFlag.Name,BadgingLocalization.s_ReasonSetFlag,null,null);
                if (lComment.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel) {
                    return;
                }

                // The note is built once and reused for every selected item.
                lNote = String.Format("Flag {0} set: {1}",lFlag.Name,lComment.Comment);
            }

            // When hidden items are not being shown, an item that becomes invisible after the
            // change is removed from the list view straight away.
            bool lHidden = showHiddenItemsToolStripMenuItem.Checked;
            // update the database and item color
            foreach (ALListItem lItem in lv_ActiveList.SelectedItems) {
                // SetFlag is given the connection, so the flag change is stored for each item as
                // well as shown.
                lItem.SetFlag(lFlag,mConnMgr);
                if (lHidden == false && lItem.Visible == false) {
                    lv_ActiveList.Items.Remove(lItem);
                }
                // Notes are only written for error flags, because lNote stays null otherwise. Each
                // note is owned by the item's badge.
                if (lNote != null) {
                    Sales.Notes.CreateNote(mConnMgr,lNote,Sales.Notes.EPriority.eNormal,Sales.Notes.EFlags.eNone,null,PrimaryKey.EOwner.eBadge,lItem.BadgeKey);
                }
                // Items without an employee get no history entry. The entry text is the flag name,
                // plus " - " and the note when there is one.
                if (lItem.EmployeeKey != null) {
                    Employee.AddHistoryEntry(lItem.EmployeeKey,mConnMgr,Employee.EEvents.eComment,BadgingLocalization.s_BadgeFlagSet,lNote == null ? lFlag.Name : $"{lFlag.Name} - {lNote}");
                }
            }
        }

        /// <summary>
        /// Clear selected flags on the active list item selection
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void FlagClearEventHandler(object sender,EventArgs e) {
            // Mirrors FlagSetEventHandler but calls ClearFlag and uses the clear reason prompt and
            // the clear history text.
            NORDADEXMenuItem lNORDADEXItem = sender as NORDADEXMenuItem;
            if (lNORDADEXItem == null) {
                return;
            }

            ALFlags lFlag = GetFlag(lNORDADEXItem.Key);
            if (lFlag == null) {
                return;
            }
            string lNote = null;
            // Only error flags ask for a reason. Cancel stops the handler before any item is
            // changed.
            if (lFlag.IsError == true) {
                GetComment lComment = new GetComment(GetComment.EButtonStyle.eOKCancel,lFlag.Name,BadgingLocalization.s_ReasonDelFlag,null,null);
                if (lComment.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel) {
                    return;
                }

                // The localized s_FlagCleared format receives the flag name and the entered
                // comment as its two arguments.
                lNote = String.Format(BadgingLocalization.s_FlagCleared,lFlag.Name,lComment.Comment);
            }

            // Items that become invisible once the flag is cleared are dropped from the view
            // unless hidden items are being shown.
            bool lHidden = showHiddenItemsToolStripMenuItem.Checked;
            // update the database and item color
            foreach (ALListItem lItem in lv_ActiveList.SelectedItems) {
                lItem.ClearFlag(lFlag,mConnMgr);
                if (lHidden == false && lItem.Visible == false) {
                    lv_ActiveList.Items.Remove(lItem);
                }
                if (lNote != null) {
                    Sales.Notes.CreateNote(mConnMgr,lNote,Sales.Notes.EPriority.eNormal,Sales.Notes.EFlags.eNone,null,PrimaryKey.EOwner.eBadge,lItem.BadgeKey);
                }
                // When an item has an employee, a history entry records the cleared flag, with the
                // note attached for error flags.
                if (lItem.EmployeeKey != null) {
                    Employee.AddHistoryEntry(lItem.EmployeeKey,mConnMgr,Employee.EEvents.eComment,BadgingLocalization.s_BadgeFlagClear,lNote == null ? lFlag.Name : $"{lFlag.Name} - {lNote}");
                }
            }
        }

        /// <summary>
        /// Toggle the selected flag on the selected active list items.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void FlagToggleEventHandler(object sender,EventArgs e) {
            // Toggle is only offered for non-error flags, so this handler never prompts and writes
            // no notes or history entries.
            NORDADEXMenuItem lNORDADEXItem = sender as NORDADEXMenuItem;
            if (lNORDADEXItem == null) {
                return;
            }

            ALFlags lFlag = GetFlag(lNORDADEXItem.Key);
            if (lFlag == null) {
                return;
            }

            bool lHidden = showHiddenItemsToolStripMenuItem.Checked;
            // update the database and item color
            foreach (ALListItem lItem in lv_ActiveList.SelectedItems) {
                // ToggleFlag decides per item whether to set or clear, so a mixed selection can
                // end up with different states.
                lItem.ToggleFlag(lFlag,mConnMgr);
                // The same visibility rule applies as in set and clear.
                if (lHidden == false && lItem.Visible == false) {
                    lv_ActiveList.Items.Remove(lItem);
                }
            }
        }

        #endregion Flags

        #region Divisions

        /// <summary>
        /// load the divisions and fill in the menu
        /// </summary>
        private void LoadDivisions() {
            // Load user divisions into drop down
            List<HQ.App.Division> lDivisions = App.Division.LoadDivisions(mConnMgr,cb_Divisions,true,new EventHandler(this.HandleDivision),out mDivision);
            
            // Load the setdivision toolstrip menu using the loaded divisions
            PrimaryKey lChosenDivision;
            // The division list loaded for cb_Divisions is reused here to build the Set Division
            // submenu, wired to HandleSetDivision. The division chosen in this call is discarded,
            // so only the first call sets mDivision.
            App.Division.LoadDivisions(mConnMgr,lDivisions,mi_SetDivision.DropDownItems,false,new EventHandler(this.HandleSetDivision),out lChosenDivision,false);
        }

        /// <summary>
        /// Event handler for selecting a new matching division
        /// </summary>
        /// <param name="sender">menuitem tho did it*</param>
        /// <param name="e">not used</param>
        protected void HandleSetDivision(object sender,EventArgs e) {
            // The sender's Key is the target division key. The handler does nothing unless the
            // sender is one of these menu items.
            NORDADEXMenuItem lItem = sender as NORDADEXMenuItem;
            if (lItem == null) {
                return;
            }

            // update the database and item color
            string cSQL = "UPDATE badge_activelist SET FK_Divisions=@FK_Divisions WHERE "+PrimaryKey.WhereClause;
            // A single command is reused. Before each selected row it is reset to the same SQL,
            // and then that row's key and the division are added as parameters.
            NonQuery lNonQuery = new NonQuery(mConnMgr,cSQL);
            foreach (ALListItem lALItem in lv_ActiveList.SelectedItems) {
                lNonQuery.Reset(cSQL);
                lALItem.Key.AddWhereParms(lNonQuery);
                lNonQuery.AddInputParameter("@FK_Divisions",lItem.Key);
                // This writes the new division straight to the badge_activelist row of each
                // selected item.
                lNonQuery.Run();
            }
            // The command is closed only after every selected row has been updated.
            lNonQuery.Close();

            // reload the active list, restoring the colors
            LoadActiveList();
        }

        /// <summary>
        /// Clear division in the active list table
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void noDivisionToolStripMenuItem_Click(object sender,EventArgs e) {
            // update the database and item color
            string cSQL = "UPDATE badge_activelist SET FK_Divisions=@FK_Divisions WHERE "+PrimaryKey.WhereClause;
            // Works like HandleSetDivision, but writes a null division key so the selected rows no
            // longer belong to any division.
            NonQuery lNonQuery = new NonQuery(mConnMgr,cSQL);
            foreach (ALListItem lALItem in lv_ActiveList.SelectedItems) {
                lNonQuery.Reset(cSQL);
                lALItem.Key.AddWhereParms(lNonQuery);
                // The cast to PrimaryKey makes the null a PrimaryKey argument for
                // AddInputParameter.
                lNonQuery.AddInputParameter("@FK_Divisions",(PrimaryKey)null);
                lNonQuery.Run();
            }
            lNonQuery.Close();

            // reload the active list, restoring the colors
            LoadActiveList();
        }

        /// <summary>
        /// Event handler for selecting a new matching division
        /// </summary>
        /// <param name="sender">menuitem tho did it*</param>
        /// <param name="e">not used</param>
        protected void HandleDivision(object sender,EventArgs e) {
            // The refresh timer is stopped before the switch, so no tick can reload the list
            // partway through.
            mALTimer.Stop();
            NORDADEXMenuItem lItem = sender as NORDADEXMenuItem;
            if (lItem == null) {
                return;
            }
            // All division items are unchecked first, so only the chosen one ends up checked.
            // Entries that are not menu items, such as separators, are skipped.
            foreach (var item in cb_Divisions.DropDownItems) {
                if (item is ToolStripMenuItem) {
                    ((ToolStripMenuItem)item).Checked = false;
                }
            }

            mDivision = lItem.Key;
            lItem.Checked = true;
            // The list view is cleared, and the modification date reset, so the next load rebuilds
            // the list for the new division rather than merging it into the old one's items.
            lv_ActiveList.Items.Clear();
            mLastModDate = DateTime.MinValue;           // bring in all records in the divisional catagory
            l_Status.Text = "";

            LoadActiveList();
            // The schedule panel is told about the new division only after the active list has
            // reloaded.
            p_Schedule.Division = mDivision;
        }
        #endregion Divisions

        /// <summary>
        /// Timer event handler refreshes the active list.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void mALTimer_Tick(object sender,EventArgs e) {
            // Every tick reloads the active list with the current division and settings.
            LoadActiveList();
        }
    }
}
