/*
 * Shows a salesperson's tasks, hot list items, proposals and clients, and wires note panels to
 * whichever row is selected in each list. The constructor builds the sorters, the client search
 * hook and four NotesManager instances; each manager finds its owner key through a getter that
 * reads the matching list view's selection. On load, the user's sales team and teammates are read
 * once on the UI thread. Then four polling threads start, each with its own modification
 * high-water mark. Each poll fetches only rows changed since that mark, merges them into an
 * in-memory list, and pushes the display text to the list view through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;

namespace HQ.Sales
{
    public partial class SalesManager : Form
    {

        /// <summary>
        /// Used by every query, notes manager and polling thread; its UserKey scopes the task, hot
        /// list and team queries to the current user.
        /// </summary>
        private ConnMgr mConnMgr;
        private MainForm mMainForm;

        private EClientSource mClientSource;
        private EClientNoteSource mClientNoteSource, mClientFringeSource;

        private List<ClientData> mClients;
        private VALMEMEXThread mClientsThread;
        /// <summary>
        /// Newest modification time seen by the client poll; set to DateTime.MinValue in
        /// SalesManager_Load before the client thread starts.
        /// </summary>
        private DateTime mClientsLastMod;
        private bool mClientsReload;

        private List<EmpFringe> mClientFringe;
        private List<EmpFringe> mClientFringeTypes;

        private List<EmpFringe> mContactFringe;
        private List<EmpFringe> mContactFringeTypes;

        /// <summary>
        /// Keys of the teams the current user belongs to; left null when the user is on no team.
        /// </summary>
        private List<PrimaryKey> mSalesTeams;
        /// <summary>
        /// Distinct user keys across all of the user's teams, the current user included, since the
        /// user's own membership row matches the IN list; also null when the user has no team.
        /// </summary>
        private List<PrimaryKey> mSalesTeamMembers;

        private NotesManager mClientNotesMgr;


        /// <summary>
        /// Created lazily on the first LoadTasks pass; LoadTasks only adds entries or updates them
        /// in place, matched by TaskItemKey.
        /// </summary>
        private List<TaskItem> mTaskInfo;
        private NotesManager mHLTaskNotesMgr;
        private VALMEMEXThread mTaskThread;
        /// <summary>
        /// High-water mark of PK_Modified over every task row read so far; each pass asks only for
        /// rows modified strictly after it.
        /// </summary>
        private DateTime mTaskLastMod;


        /// <summary>
        /// Created lazily by LoadHotList and kept in step with lv_HotList by key, as the task list
        /// is.
        /// </summary>
        private List<HotListItem> mHotListInfo;
        private NotesManager mHotListNotesMgr;
        private VALMEMEXThread mHLThread;
        /// <summary>
        /// High-water mark for the hot list poll, advanced exactly as mTaskLastMod is.
        /// </summary>
        private DateTime mHLLastMod;


        private List<ProposalInfo> mProposalInfo;
        private NotesManager mHLProposalNotesMgr;
        private VALMEMEXThread mPropThread;
        /// <summary>
        /// High-water mark for the proposal poll, reset to DateTime.MinValue before mPropThread
        /// starts.
        /// </summary>
        private DateTime mPropLastMod;

        /// <summary>
        /// Hidden RichTextBox created by the constructor and added to Controls, so it lives and is
        /// disposed with the form.
        /// </summary>
        private RichTextBox mConverter;

        private VALMEMEXThread mSearchAggregator;
        private ESearchAggregateOp mSearchOp;
        private List<SearchCriteria> mSearchCriteria;
        private List<SearchSet> mCompleteSearchSets;
        private List<SearchResult> mSearchResults;
        private bool mResultsChanged;
        private Semaphore mSearchResultsSem;

        private IContainer components;
        private ToolStripContainer toolStripContainer1;
        private ListView lv_HotList;
        private ToolStrip toolStrip1;
        private ToolStripButton b_NewClient;
        private ToolStripButton b_NewContact;
        private Label label1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private TabControl tabControl1;
        private TabPage tab_HotList;
        private TabPage tab_Proposals;
        private ListView lv_HLTasks;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private Label label4;
        private Label label3;
        private ListView lv_Proposals;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader8;
        private ColumnHeader columnHeader9;
        private ColumnHeader columnHeader10;
        private Label label5;
        private ListView lv_HLProposals;
        private ColumnHeader columnHeader11;
        private ColumnHeader columnHeader12;
        private ColumnHeader columnHeader13;
        private ColumnHeader columnHeader14;
        private TabPage tab_Clients;
        private Label l_ClientNotes;
        private SplitContainer splitContainer1;
        private RichTextBox t_ClientNotes;
        private RichTextBox t_HLNote;
        private RichTextBox t_HLPropNote;
        private Label label8;
        private Label label7;
        private Label label6;
        private RichTextBox t_HLTaskNote;
        private ColumnHeader columnHeader15;
        private ColumnHeader columnHeader16;
        private Label label10;
        private ListView lv_Contacts;
        private ColumnHeader columnHeader18;
        private Label label9;
        private ListView lv_Clients;
        private ColumnHeader ch_ClientName;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton b_NewTask;
        private ToolStripButton b_NewHotListItem;
        private ToolStripButton b_NewProposal;
        private Button b_ClientClearNote;
        private Button b_ClientAddNote;
        private ImageList il_Tabs;
        private Button b_TaskNotePad;
        private Button b_AddTaskNote;
        private Button b_HLNotePad;
        private Button b_AddHLNote;
        private Button b_PropNotePad;
        private Button b_AddPropNote;
        private ImageList img_Buttons;
        private Button b_ProposalNotePad;
        private Button b_PropEditClient;
        private Button b_EditProposal;
        private ColumnHeader columnHeader19;
        private Panel p_ClientNoteHist;
        private ColumnHeader columnHeader23;
        private ColumnHeader columnHeader20;
        private ColumnHeader columnHeader21;
        private Label label2;
        private ToolStripButton b_MyNotePad;
        private ToolStripSeparator toolStripSeparator3;
        private ContextMenuStrip ms_HLProps;
        private ToolStripMenuItem mi_HLPropEdit;
        private ToolStripMenuItem mi_HLPropEditClient;
        private ToolStripMenuItem mi_HLPropNotePad;
        private ColumnHeader columnHeader24;
        private ColumnHeader columnHeader25;
        private ContextMenuStrip ms_HotList;
        private ToolStripMenuItem mi_AddHotListItem;
        private ToolStripMenuItem mi_EditHotListItem;
        private ToolStripMenuItem mi_DelHotListItem;
        private PictureBox pictureBox6;
        private PictureBox pictureBox5;
        private PictureBox pictureBox4;
        private PictureBox pictureBox3;
        private PictureBox pictureBox2;
        private PictureBox pictureBox1;
        private Label l_PropTitle;
        private Label label12;
        private Label label16;
        private Label label15;
        private Label label14;
        private Label l_PropExp;
        private Label l_PropDueDate;
        private Label l_PropStatus;
        private Label l_PropEndDate;
        private Label l_PropStartDate;
        private Label l_PropSol;
        private Label label19;
        private Label label18;
        private Label label17;
        private ColumnHeader ch_ClientStatus;
        private ColumnHeader ch_Division;
        private PictureBox pictureBox8;
        private PictureBox pictureBox7;
        private PictureBox pictureBox11;
        private PictureBox pictureBox10;
        private PictureBox pictureBox9;
        private TextBox t_ClientSearch;
        private PictureBox pictureBox13;
        private Button b_ProposalDates;
        private Button b_ClientListSource;
        private Button b_ClientNoteSource;
        private ContextMenuStrip mi_Clients;
        private ToolStripMenuItem mi_AssignClientToUser;
        private ToolStripMenuItem m_AssignClientToTeam;
        private ColumnHeader columnHeader17;
        private Button b_AddContactReport;
        private ComboBox cb_ContactReportPri;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem mi_ClientAddToHotList;
        private ContextMenuStrip mi_Contacts;
        private ToolStripMenuItem mi_AddContactToHotList;
        private TabPage tab_ContactReports;
        private PictureBox pictureBox12;
        private Label label11;
        private ListView lv_Users;
        private ColumnHeader columnHeader22;
        private ColumnHeader columnHeader26;
        private PictureBox pictureBox14;
        private Label label13;
        private ListView lv_ContactReports;
        private ColumnHeader columnHeader30;
        private ColumnHeader columnHeader27;
        private ColumnHeader columnHeader29;
        private ImageList il_ContactReport;
        private ColumnHeader columnHeader31;
        private Label label20;
        private TabControl tc_ClientFringe;
        private Button b_ClientFringeSource;
        private PictureBox pictureBox15;
        private ToolStripButton b_Documents;
        private Button b_ClientNoteListFormat;
        private Button b_ClientDates;
        private ToolStripButton b_EditFringe;
        private TabPage tab_Search;
        private ToolStripContainer toolStripContainer2;
        private StatusStrip ss_SearchStatus;
        private ToolStripStatusLabel l_SearchStatus;
        private SplitContainer splitContainer2;
        private Panel p_SearchCriteria;
        private ListView lv_SearchResults;
        private ColumnHeader ch_SRIcon;
        private ColumnHeader ch_SRClient;
        private ColumnHeader ch_SRContact;
        private ImageList il_SearchResults;
        private ColumnHeader ch_SRStatus;
        private ToolStrip toolStrip2;
        private ToolStripButton b_ClearSearch;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox cb_SearchOp;
        private ToolStripButton b_SearchRemoveItem;
        private ContextMenuStrip cm_SearchResults;
        private ToolStripMenuItem mi_SearchRemoveItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem mi_SearchEditContact;
        private ToolStripMenuItem mi_SearchEditClient;
        private ColumnHeader columnHeader32;
        private ColumnHeader columnHeader28;
        private ImageList il_Proposals;
        private ToolStripMenuItem agregarAHotListToolStripMenuItem;

        /// <summary>
        /// Wires the form before it is shown; no database work happens here except what the notes
        /// managers do on their own.
        /// </summary>
        public SalesManager(ConnMgr inConnMgr, MainForm inMainForm)
        {
            InitializeComponent();

            //Use the default selected index
            cb_ContactReportPri.SelectedIndex = 1;

            // The converter stays invisible, but it is parented to the form like the designer
            // controls.
            mConverter = new RichTextBox();
            mConverter.Visible = false;
            Controls.Add(mConverter);

            mConnMgr = inConnMgr;
            mMainForm = inMainForm;

            // The static event holds a reference to this form for as long as the handler stays
            // subscribed.
            MainForm.TerminationNotification += MainForm_TerminationNotification;
                                                          
            // The column indices match the display code: 1 is the due-date column built in
            // UpdateTask, and 2 is the date-added column built in UpdateHotList. Each one is
            // paired with a DateSorter on the same index and with a StringSorter on column 0.
            _ = new MultiSorter(lv_HLTasks, 1, new DateSorter(1), 0, new StringSorter(true));
            _ = new MultiSorter(lv_HotList, 2, new DateSorter(2), 0, new StringSorter(true));
            _ = new MultiSorter(lv_HLProposals, 4, new DateSorter(4), 0, new StringSorter(true));
            // Client and contact lists sort on their first column as text only.
            _ = new StringSorter(lv_Clients, 0, true);
            _ = new StringSorter(lv_Contacts, 0, true);
            _ = new MultiSorter(lv_Proposals, 4, new DateSorter(4), 0, new StringSorter(true));
            _ = new MultiSorter(lv_ContactReports, 1, new DateSorter(1), 0, new StringSorter(true));
            _ = new StringSorter(lv_SearchResults, 1, true);

            // Typing in t_ClientSearch raises DoSearch, which is routed to DoClientSearch.
            new HQ.DevSupport.SearchManager(t_ClientSearch, 1).DoSearch += DoClientSearch;

            // GetClientKey returns the selected client's key, or null when nothing is selected;
            // the simple note format applies only to the client notes panel.
            mClientNotesMgr = new NotesManager(mConnMgr, PrimaryKey.EOwner.eClient, GetClientKey, Notes.EPerms.eFullControl,
                this, t_ClientNotes, p_ClientNoteHist, b_ClientAddNote, b_ClientClearNote, false);
            mClientNotesMgr.NoteFormat = NotesManager.ENoteFormat.eSimple;

            // This manager has no history panel and no clear button, so only t_HLPropNote and the
            // add button are driven.
            mHLProposalNotesMgr = new NotesManager(mConnMgr, PrimaryKey.EOwner.eProposal, GetProposalKey, Notes.EPerms.eFullControl,
                this, t_HLPropNote, null, b_AddPropNote, null, false);
            mHLProposalNotesMgr.NotifyNoteAdded +=
                delegate (NotesManager inNotesManager, OneNoteBase inNote)
                {
                    // After each note added through this manager, the owning proposal row is
                    // touched by its key in the proposals table.
                    Query.Touch(mConnMgr, inNotesManager.OwnerKey, "proposals");
                };

            // The key comes from GetTaskKey, meaning the selection in lv_HLTasks; added notes
            // touch the row in sales_tasks.
            mHLTaskNotesMgr = new NotesManager(mConnMgr, PrimaryKey.EOwner.eHotListItem, GetTaskKey, Notes.EPerms.eFullControl,
                this, t_HLTaskNote, null, b_AddTaskNote, null, false);
            mHLTaskNotesMgr.NotifyNoteAdded +=
                delegate (NotesManager inNotesManager, OneNoteBase inNote)
                {
                    Query.Touch(mConnMgr, inNotesManager.OwnerKey, "sales_tasks");
                };

            // The key comes from GetHotListKey, meaning the selection in lv_HotList; added notes
            // touch the row in sales_hotlist.
            mHotListNotesMgr = new NotesManager(mConnMgr, PrimaryKey.EOwner.eTask, GetHotListKey, Notes.EPerms.eFullControl,
                this, t_HLNote, null, b_AddHLNote, null, false);
            mHotListNotesMgr.NotifyNoteAdded +=
                delegate (NotesManager inNotesManager, OneNoteBase inNote)
                {
                    Query.Touch(mConnMgr, inNotesManager.OwnerKey, "sales_hotlist");
                };
        }

        /// <summary>
        /// LoadData finishes on the UI thread before any polling thread starts. Each mark is reset
        /// to DateTime.MinValue just before its thread starts, so the first pass of every loop
        /// fetches all matching rows.
        /// </summary>
        private void SalesManager_Load(object sender, EventArgs e)
        {
            LoadData();

            mPropLastMod = DateTime.MinValue;
            mPropThread = new VALMEMEXThread(RunLoadProposals, "Load Proposals", mConnMgr);
            mPropThread.Start();

            mHLLastMod = DateTime.MinValue;
            mHLThread = new VALMEMEXThread(RunLoadHotList, "Load HotList", mConnMgr);
            mHLThread.Start();

            mTaskLastMod = DateTime.MinValue;
            mTaskThread = new VALMEMEXThread(RunLoadTasks, "Load Tasks", mConnMgr);
            mTaskThread.Start();

            mClientsLastMod = DateTime.MinValue;
            mClientsThread = new VALMEMEXThread(RunLoadClients, "Load Clients", mConnMgr);
            mClientsThread.Start();
        }

        /// <summary>
        /// Returns null when no client is selected; otherwise the first selected item, cast to
        /// PKListItem, supplies the key.
        /// </summary>
        private PrimaryKey GetClientKey(NotesManager inNotesManager)
        {
            if (lv_Clients.SelectedItems.Count == 0)
                return null;

            PKListItem pi = (PKListItem)lv_Clients.SelectedItems[0];
            return pi.Key;
        }

        /// <summary>
        /// Reads lv_HLProposals the same way; null when nothing is selected.
        /// </summary>
        private PrimaryKey GetProposalKey(NotesManager inNotesManager)
        {
            if (lv_HLProposals.SelectedItems.Count == 0)
                return null;

            PKListItem pi = (PKListItem)lv_HLProposals.SelectedItems[0];
            return pi.Key;
        }

        /// <summary>
        /// Reads lv_HLTasks the same way; null when nothing is selected.
        /// </summary>
        private PrimaryKey GetTaskKey(NotesManager inNotesManager)
        {
            if (lv_HLTasks.SelectedItems.Count == 0)
                return null;

            PKListItem pi = (PKListItem)lv_HLTasks.SelectedItems[0];
            return pi.Key;
        }

        /// <summary>
        /// Reads lv_HotList the same way; null when nothing is selected.
        /// </summary>
        private PrimaryKey GetHotListKey(NotesManager inNotesManager)
        {
            if (lv_HotList.SelectedItems.Count == 0)
                return null;

            PKListItem pi = (PKListItem)lv_HotList.SelectedItems[0];
            return pi.Key;
        }

        /// <summary>
        /// Team data loads first, then client fringe types, then the search setup; all three run
        /// synchronously.
        /// </summary>
        private void LoadData()
        {
            LoadSalesTeam();
            LoadClientFringeTypes();
            SetupSearch();
        }

        /// <summary>
        /// Both lists are nulled first, so a user with no team ends with null lists, sees one
        /// message box, and LoadUsers is never called.
        /// </summary>
        private void LoadSalesTeam()
        {
            mSalesTeams = null;
            mSalesTeamMembers = null;

            //What team are we a part of?
            string cmd = "SELECT sales_team.PK_Index FROM sales_team INNER JOIN sales_teammems ON sales_teammems.FK_SalesTeam=sales_team.PK_Index WHERE sales_teammems.FK_Users=@TeamMem";
            Query qTS = new Query(mConnMgr, cmd, "sales_team", false);
            // Only the current user's membership rows are joined, so the result is the set of
            // teams that user is on.
            qTS.AddInputParameter("@TeamMem", mConnMgr.UserKey);
            DataTable dt = qTS.Run();
            // An empty result closes the query before the early return, so no connection is left
            // open on this path.
            if (dt.Rows.Count == 0)
            {
                qTS.Close();
                MessageBox.Show(this, "You are not assigned to any sales teams.", "Error");
                return;
            }

            // Built from the PK_Index column of the first query's table.
            mSalesTeams = PrimaryKey.BuildKeyList(dt);

        
            //What other Sales People are on our team?
            cmd = "SELECT DISTINCT FK_Users FROM sales_teammems WHERE FK_SalesTeam IN " +
                PrimaryKey.BuildList(mSalesTeams, false);

            // The same Query object is reused with the new command text and closed after this
            // second run.
            qTS.Reset(cmd);
            dt = qTS.Run();
            qTS.Close();

            // The column name is passed here because the second query's key column is FK_Users,
            // not PK_Index.
            mSalesTeamMembers = PrimaryKey.BuildKeyList("FK_Users", dt);

            // Users are loaded only after both team lists are filled.
            LoadUsers();
        }

        private void b_MyNotePad_Click(object sender, EventArgs e)
        {
            NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eUser, mConnMgr.UserKey, Notes.EPerms.eFullControl, true);
        }

        /// <summary>
        /// Runs on mTaskThread until its Cancel flag is set, with Wait(5000) between passes. A pass
        /// that throws is not caught here.
        /// </summary>
        private void RunLoadTasks()
        {
            while (!mTaskThread.Cancel)
            {
                LoadTasks();
                mTaskThread.Wait(5000);
            }
        }

        /// <summary>
        /// Incremental task load. For example, with the mark at MinValue, rows modified at 10:00
        /// and 10:05 are all fetched and the mark becomes 10:05. The next pass asks only for rows
        /// modified after 10:05, so an unchanged table returns nothing.
        /// </summary>
        private void LoadTasks()
        {
            if (mTaskInfo == null)
                mTaskInfo = new List<TaskItem>();

            // LastNote is the text of the note with the largest PK_Index for that task, or NULL
            // when the task has no notes.
            string cmd = "SELECT sales_tasks.*,"
                       + "(SELECT Note FROM notes WHERE Owner=@Owner AND OwnerKey=sales_tasks.PK_Index ORDER BY PK_Index DESC LIMIT 1) AS LastNote "
                       + "FROM sales_tasks WHERE "
                       + "sales_tasks.FK_Users=@FK_Users AND DueDate>=@MinDueDate AND "
                       + "sales_tasks.PK_Modified>@LastMod ORDER BY sales_tasks.DueDate, sales_tasks.Title";

            Query q = new Query(mConnMgr, cmd, "sales_tasks", false);
            q.AddInputParameter("@FK_Users", mConnMgr.UserKey);
            // Tasks due more than seven days before today are not returned. A row with a NULL
            // DueDate does not satisfy the >= test in SQL. Tasks already in mTaskInfo stay listed
            // even after they fall out of this window.
            q.AddInputParameter("@MinDueDate", DateTime.Today.AddDays(-7));
            q.AddInputParameter("@LastMod", mTaskLastMod);
            q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTask);
            DataTable dt = q.Run();
            q.Close();
            // An empty result leaves the list, the view and the mark unchanged.
            if (dt.Rows.Count == 0)
                return;

            foreach (DataRow dr in dt.Rows)
            {
                // Rows come back ordered by DueDate, not PK_Modified, so the maximum is taken row
                // by row instead of trusting the last row.
                DateTime pm = ((DateTime)dr["PK_Modified"]);
                if (mTaskLastMod < pm)
                    mTaskLastMod = pm;

                // The LastNote value is read with as string, so a NULL becomes null before
                // ConvertNote sees it.
                string noteString = ConvertNote(dr["LastNote"] as string);

                TaskItem ti = null;
                // Linear search by key, repeated for each fetched row.
                foreach (TaskItem test in mTaskInfo)
                {
                    if (test.TaskItemKey == (long)dr["PK_Index"])
                    {
                        ti = test;
                        break;
                    }
                }

                // An unknown key is added to the list and the view; a known key is updated in
                // place and its existing list view row is rewritten.
                if (ti == null)
                {
                    ti = new TaskItem(dr, noteString);
                    mTaskInfo.Add(ti);
                    UpdateTask(ti, true);
                }
                else
                {
                    ti.Update(dr, noteString);
                    UpdateTask(ti, false);
                }
            }
        }


        /// <summary>
        /// Called from the polling thread. When InvokeRequired is true, it re-posts itself with the
        /// same arguments through BeginInvoke and returns at once, so LoadTasks does not wait for
        /// the UI.
        /// </summary>
        private void UpdateTask(TaskItem pi, bool inNewItem)
        {
            if (lv_HLTasks.InvokeRequired)
            {
                UpdateTaskDelegate d = new UpdateTaskDelegate(UpdateTask);
                object[] args = new object[] { pi, inNewItem };
                lv_HLTasks.BeginInvoke(d, args);
                return;
            }

            string dueStr = "";
            if (pi.DueDate != null)
            {
                // A midnight time shows only the date; any other time is appended in 24-hour form,
                // for example a 14:30 due time shows as the short date followed by @ 14:30. A null
                // DueDate shows an empty string.
                if (pi.DueDate.Value.TimeOfDay == TimeSpan.Zero)
                    dueStr = pi.DueDate.Value.ToShortDateString();
                else
                    dueStr = string.Format("{0} @ {1}",
                        pi.DueDate.Value.ToShortDateString(), pi.DueDate.Value.ToString("HH:mm"));
            }
            string[] aSub = new string[]
            {
                pi.Title,
                dueStr,
                SalesSupport.StatusStr(pi.Status),
                pi.LastNote
            };

            // When an update finds no row with that key, pki stays null and the method returns
            // before colouring.
            PKListItem<TaskItem> pki = null;
            if (inNewItem)
            {
                pki = new PKListItem<TaskItem>(pi.TaskItemKey, aSub);
                pki.Data = pi;
                lv_HLTasks.Items.Add(pki);
            }
            else
            {
                foreach (PKListItem<TaskItem> check in lv_HLTasks.Items)
                {
                    if (check.Data.TaskItemKey == pi.TaskItemKey)
                    {
                        pki = check;
                        pki.SetItems(aSub);
                        break;
                    }
                }
            }

            if (pki == null)
                return;

            // Colours apply only when the status matches a case. For an active task, equality with
            // DateTime.Today holds only for a midnight due time, so a task due today at 14:30 gets
            // neither orange nor red. A null due date fails both comparisons.
            switch (pi.Status)
            {
                case SalesSupport.ETaskStatus.eActive:
                    if (pi.DueDate == DateTime.Today)
                        pki.ForeColor = Color.Orange;
                    else if (pi.DueDate < DateTime.Today)
                        pki.ForeColor = Color.Red;
                    break;

                case SalesSupport.ETaskStatus.eCancelled:
                    pki.ForeColor = Color.Gray;
                    break;

                case SalesSupport.ETaskStatus.eComplete:
                    pki.ForeColor = Color.DarkGreen;
                    break;
            }
        }

        /// <summary>
        /// With no selection, the task notes panel is cleared; otherwise the notes load for the
        /// selected key with owner type eTask.
        /// </summary>
        private void lv_HLTasks_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lv_HLTasks.SelectedItems.Count == 0)
            {
                mHLTaskNotesMgr.ClearData();
                return;
            }

            PKListItem pki = (PKListItem)lv_HLTasks.SelectedItems[0];
            mHLTaskNotesMgr.LoadData(PrimaryKey.EOwner.eTask, pki.Key);
        }

        /// <summary>
        /// Does nothing without a selection; otherwise opens the task's notepad with full control.
        /// </summary>
        private void b_TaskNotePad_Click(object sender, EventArgs e)
        {
            if (lv_HLTasks.SelectedItems.Count == 0)
                return;

            PKListItem pki = (PKListItem)lv_HLTasks.SelectedItems[0];
            NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eTask, pki.Key, Notes.EPerms.eFullControl, true);
        }

        /// <summary>
        /// The form adds nothing to lv_HLTasks here; the task list changes only through the
        /// LoadTasks passes.
        /// </summary>
        private void b_NewTask_Click(object sender, EventArgs e)
        {
            EditTask et = new EditTask(mConnMgr, "", DateTime.Today, false);
            et.ShowDialog(this);
        }

        /// <summary>
        /// The cast to PKListItem&lt;TaskItem&gt; relies on UpdateTask being the only code that
        /// adds rows to lv_HLTasks.
        /// </summary>
        private void lv_HLTasks_DoubleClick(object sender, EventArgs e)
        {
            if (lv_HLTasks.SelectedItems.Count == 0)
                return;

            PKListItem<TaskItem> pi = (PKListItem<TaskItem>)lv_HLTasks.SelectedItems[0];
            EditTask et = new EditTask(mConnMgr, pi.Key);
            et.ShowDialog(this);
        }


        /// <summary>
        /// Runs on mHLThread with the same cancel and wait pattern as RunLoadTasks.
        /// </summary>
        private void RunLoadHotList()
        {
            while (!mHLThread.Cancel)
            {
                LoadHotList();
                mHLThread.Wait(5000);
            }
        }

        /// <summary>
        /// Same incremental merge as LoadTasks, but with no date window: it fetches the user's hot
        /// list rows where Active is true, ordered by Title.
        /// </summary>
        private void LoadHotList()
        {
            if (mHotListInfo == null)
                mHotListInfo = new List<HotListItem>();

            string cmd =
                "SELECT sales_hotlist.*,"
                    + "(SELECT Note FROM notes WHERE Owner=@Owner AND OwnerKey=sales_hotlist.PK_Index ORDER BY PK_Index DESC LIMIT 1) AS LastNote"
                    + " FROM sales_hotlist WHERE sales_hotlist.Active=@Active AND sales_hotlist.FK_Users=@FK_Users AND"
                    + " sales_hotlist.PK_Modified>@LastMod ORDER BY sales_hotlist.Title";
            Query q = new Query(mConnMgr, cmd, "sales_hotlist", false);
            q.AddInputParameter("@FK_Users", mConnMgr.UserKey);
            q.AddInputParameter("@LastMod", mHLLastMod);
            // The LastNote subquery matches notes stored with the eHotListItem owner type.
            q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eHotListItem);
            q.AddInputParameter("@Active", true);
            DataTable dt = q.Run();
            q.Close();
            if (dt.Rows.Count == 0)
                return;

            foreach (DataRow dr in dt.Rows)
            {
                DateTime pm = ((DateTime)dr["PK_Modified"]);
                if (mHLLastMod < pm)
                    mHLLastMod = pm;

                // A NULL LastNote reaches ConvertNote as null, as it does in the task load.
                string noteString = ConvertNote(dr["LastNote"] as string);

                HotListItem hi = null;
                foreach (HotListItem test in mHotListInfo)
                {
                    if (test.HotListItemKey == (long)dr["PK_Index"])
                    {
                        hi = test;
                        break;
                    }
                }

                if (hi == null)
                {
                    hi = new HotListItem(dr, noteString);
                    mHotListInfo.Add(hi);
                    UpdateHotList(hi, true);
                }
                else
                {
                    hi.Update(dr, noteString);
                    UpdateHotList(hi, false);
                }
            }
        }

        /// <summary>
        /// Called from the polling thread and marshalled to the UI thread with BeginInvoke, as
        /// UpdateTask is.
        /// </summary>
        private void UpdateHotList(HotListItem pi, bool inNewItem)
        {
            if (lv_HotList.InvokeRequired)
            {
                UpdateHotListDelegate d = new UpdateHotListDelegate(UpdateHotList);
                object[] args = new object[] { pi, inNewItem };
                lv_HotList.BeginInvoke(d, args);
                return;
            }

            // Owner 0 shows as General; any other value is shown through PrimaryKey.OwnerName.
            string ownerStr = (pi.Owner == 0) ? "General" : PrimaryKey.OwnerName(pi.Owner);
            string[] aSub = new string[]
            {
                ownerStr,
                pi.Title,
                string.Format("{0} @ {1}", pi.DateAdded.ToShortDateString(), pi.DateAdded.ToString("HH:mm")),
                pi.LastNote
            };

            if (inNewItem)
            {
                PKListItem<HotListItem> pki = new PKListItem<HotListItem>(pi.HotListItemKey, aSub);
                pki.Data = pi;
                lv_HotList.Items.Add(pki);
            }
            else
            {
                // Rows are matched by HotListItemKey; if no row matches, nothing changes.
                foreach (PKListItem<HotListItem> pki in lv_HotList.Items)
                {
                    if (pki.Data.HotListItemKey == pi.HotListItemKey)
                    {
                        pki.SetItems(aSub);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the selected hot list item's notepad under the eHotListItem owner type; does
        /// nothing without a selection.
        /// </summary>
        private void b_HLNotePad_Click(object sender, EventArgs e)
        {
            if (lv_HotList.SelectedItems.Count == 0)
                return;

            PKListItem pki = (PKListItem)lv_HotList.SelectedItems[0];
            NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eHotListItem, pki.Key, Notes.EPerms.eFullControl, true);
        }

        /// <summary>
        /// Clears the hot list notes panel when nothing is selected, otherwise loads the selected
        /// item's notes.
        /// </summary>
        private void lv_HotList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lv_HotList.SelectedItems.Count == 0)
            {
                mHotListNotesMgr.ClearData();
                return;
            }

            PKListItem pki = (PKListItem)lv_HotList.SelectedItems[0];
            mHotListNotesMgr.LoadData(PrimaryKey.EOwner.eHotListItem, pki.Key);
        }

        /// <summary>
        /// The toolbar button creates a general item with no default text and no owner key.
        /// </summary>
        private void b_NewHotListItem_Click(object sender, EventArgs e)
        {
            DoNewHotListItem("", PrimaryKey.EOwner.eUnknown, null);
        }

        /// <summary>
        /// Prompts for a title and inserts a row for the current user, stamped with the current
        /// time. Nothing is added to lv_HotList here; the new row appears through LoadHotList on a
        /// later pass.
        /// </summary>
        private void DoNewHotListItem(string inDefaultText, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            GetString gs = new GetString(GetString.EButtonStyle.eYesNo,
                SalesLocalization.s_NewHLItemTitle, SalesLocalization.s_NewHLItem, inDefaultText);
            // Answering No, or entering an empty title, ends without touching the database.
            if (gs.ShowDialog(this) == DialogResult.No)
                return;
            if (gs.String.Length == 0)
                return;

            string cmd = "INSERT sales_hotlist SET FK_Users=@FK_Users,Title=@Title, DateAdded=@DateAdded, Owner=@Owner, OwnerKey=@OwnerKey";
            NonQuery q = new NonQuery(mConnMgr, cmd);
            q.AddInputParameter("@FK_Users", mConnMgr.UserKey);
            q.AddInputParameter("@Title", gs.String);
            q.AddInputParameter("@DateAdded", DateTime.Now);
            // The owner enum is stored as its integer value; inOwnerKey is null for general items.
            q.AddInputParameter("@Owner", (int)inOwner);
            q.AddInputParameter("@OwnerKey", inOwnerKey);
            q.Run();
            q.Close();
        }

        /// <summary>
        /// The context-menu entry behaves exactly like the toolbar button.
        /// </summary>
        private void mi_AddHotListItem_Click(object sender, EventArgs e)
        {
            DoNewHotListItem("", PrimaryKey.EOwner.eUnknown, null);
        }
   }
}
