using System.Drawing;
using System.Windows.Forms;

namespace HQ.Sales
{
    // The view of SalesManager, written from its declared control fields, their types and the
    // handlers the other pieces hold (the designer piece was not in the tree). Five tabs: hot list
    // (tasks, hot-list items, own proposals, each with a note box), proposals (list and details),
    // clients (clients, contacts, notes, fringe), contact reports (users, reports) and search
    // (criteria panel, results).
    partial class SalesManager
    {
        private static void Place(Control inControl, int inX, int inY, int inW, int inH, AnchorStyles inAnchor = AnchorStyles.Top | AnchorStyles.Left)
        {
            inControl.Location = new Point(inX, inY);
            inControl.Size = new Size(inW, inH);
            inControl.Anchor = inAnchor;
        }

        private static void SetupList(ListView inList, string inName, ColumnHeader[] inColumns, string[] inTitles, int[] inWidths)
        {
            inList.Name = inName;
            inList.View = View.Details;
            inList.FullRowSelect = true;
            inList.HideSelection = false;
            for (int i = 0; i < inColumns.Length; i++)
            {
                inColumns[i].Text = inTitles[i];
                inColumns[i].Width = inWidths[i];
            }
            inList.Columns.AddRange(inColumns);
        }

        private static void SetupLabel(Label inLabel, string inName, string inText, int inX, int inY, int inW, AnchorStyles inAnchor = AnchorStyles.Top | AnchorStyles.Left)
        {
            inLabel.Name = inName;
            inLabel.Text = inText;
            Place(inLabel, inX, inY, inW, 16, inAnchor);
        }

        private static void SetupButton(Button inButton, string inName, string inText, int inX, int inY, int inW, System.EventHandler inClick, AnchorStyles inAnchor = AnchorStyles.Top | AnchorStyles.Left)
        {
            inButton.Name = inName;
            inButton.Text = inText;
            inButton.UseVisualStyleBackColor = true;
            Place(inButton, inX, inY, inW, 23, inAnchor);
            if (inClick != null)
                inButton.Click += inClick;
        }

        private static void SetupIcon(PictureBox inBox, string inName, int inX, int inY, AnchorStyles inAnchor = AnchorStyles.Top | AnchorStyles.Left)
        {
            inBox.Name = inName;
            inBox.SizeMode = PictureBoxSizeMode.StretchImage;
            Place(inBox, inX, inY, 16, 16, inAnchor);
        }

        private static ToolStripMenuItem SetupMenuItem(ToolStripMenuItem inItem, string inName, string inText, System.EventHandler inClick)
        {
            inItem.Name = inName;
            inItem.Text = inText;
            if (inClick != null)
                inItem.Click += inClick;
            return inItem;
        }

        private static ToolStripButton SetupToolButton(ToolStripButton inButton, string inName, string inText, System.EventHandler inClick)
        {
            inButton.Name = inName;
            inButton.Text = inText;
            inButton.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            if (inClick != null)
                inButton.Click += inClick;
            return inButton;
        }

        private static void AddBlankImages(ImageList inList, int inCount)
        {
            for (int i = 0; i < inCount; i++)
                inList.Images.Add(new Bitmap(16, 16));
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            const AnchorStyles kAll = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            const AnchorStyles kTopWide = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            const AnchorStyles kTopRight = AnchorStyles.Top | AnchorStyles.Right;
            const AnchorStyles kBottomLeft = AnchorStyles.Bottom | AnchorStyles.Left;
            const AnchorStyles kBottomWide = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            const AnchorStyles kBottomRight = AnchorStyles.Bottom | AnchorStyles.Right;

            this.toolStripContainer1 = new ToolStripContainer();
            this.toolStrip1 = new ToolStrip();
            this.b_NewClient = new ToolStripButton();
            this.b_NewContact = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.b_NewTask = new ToolStripButton();
            this.b_NewHotListItem = new ToolStripButton();
            this.b_NewProposal = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.b_MyNotePad = new ToolStripButton();
            this.b_Documents = new ToolStripButton();
            this.b_EditFringe = new ToolStripButton();
            this.tabControl1 = new TabControl();
            this.tab_HotList = new TabPage();
            this.tab_Proposals = new TabPage();
            this.tab_Clients = new TabPage();
            this.tab_ContactReports = new TabPage();
            this.tab_Search = new TabPage();
            this.il_Tabs = new ImageList(this.components);
            this.img_Buttons = new ImageList(this.components);
            this.il_ContactReport = new ImageList(this.components);
            this.il_SearchResults = new ImageList(this.components);
            this.il_Proposals = new ImageList(this.components);

            this.lv_HLTasks = new ListView();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.columnHeader5 = new ColumnHeader();
            this.columnHeader6 = new ColumnHeader();
            this.lv_HotList = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader24 = new ColumnHeader();
            this.columnHeader25 = new ColumnHeader();
            this.lv_HLProposals = new ListView();
            this.columnHeader11 = new ColumnHeader();
            this.columnHeader12 = new ColumnHeader();
            this.columnHeader13 = new ColumnHeader();
            this.columnHeader14 = new ColumnHeader();
            this.columnHeader23 = new ColumnHeader();
            this.columnHeader32 = new ColumnHeader();
            this.lv_Proposals = new ListView();
            this.columnHeader7 = new ColumnHeader();
            this.columnHeader8 = new ColumnHeader();
            this.columnHeader9 = new ColumnHeader();
            this.columnHeader10 = new ColumnHeader();
            this.columnHeader19 = new ColumnHeader();
            this.columnHeader20 = new ColumnHeader();
            this.columnHeader21 = new ColumnHeader();
            this.lv_Clients = new ListView();
            this.ch_ClientName = new ColumnHeader();
            this.ch_ClientStatus = new ColumnHeader();
            this.ch_Division = new ColumnHeader();
            this.lv_Contacts = new ListView();
            this.columnHeader15 = new ColumnHeader();
            this.columnHeader16 = new ColumnHeader();
            this.columnHeader18 = new ColumnHeader();
            this.columnHeader17 = new ColumnHeader();
            this.columnHeader28 = new ColumnHeader();
            this.lv_Users = new ListView();
            this.columnHeader22 = new ColumnHeader();
            this.columnHeader26 = new ColumnHeader();
            this.lv_ContactReports = new ListView();
            this.columnHeader30 = new ColumnHeader();
            this.columnHeader27 = new ColumnHeader();
            this.columnHeader29 = new ColumnHeader();
            this.columnHeader31 = new ColumnHeader();
            this.lv_SearchResults = new ListView();
            this.ch_SRIcon = new ColumnHeader();
            this.ch_SRClient = new ColumnHeader();
            this.ch_SRStatus = new ColumnHeader();
            this.ch_SRContact = new ColumnHeader();

            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label9 = new Label();
            this.label10 = new Label();
            this.label11 = new Label();
            this.label12 = new Label();
            this.label13 = new Label();
            this.label14 = new Label();
            this.label15 = new Label();
            this.label16 = new Label();
            this.label17 = new Label();
            this.label18 = new Label();
            this.label19 = new Label();
            this.label20 = new Label();
            this.l_ClientNotes = new Label();
            this.l_PropTitle = new Label();
            this.l_PropSol = new Label();
            this.l_PropStatus = new Label();
            this.l_PropDueDate = new Label();
            this.l_PropStartDate = new Label();
            this.l_PropEndDate = new Label();
            this.l_PropExp = new Label();
            this.pictureBox1 = new PictureBox();
            this.pictureBox2 = new PictureBox();
            this.pictureBox3 = new PictureBox();
            this.pictureBox4 = new PictureBox();
            this.pictureBox5 = new PictureBox();
            this.pictureBox6 = new PictureBox();
            this.pictureBox7 = new PictureBox();
            this.pictureBox8 = new PictureBox();
            this.pictureBox9 = new PictureBox();
            this.pictureBox10 = new PictureBox();
            this.pictureBox11 = new PictureBox();
            this.pictureBox12 = new PictureBox();
            this.pictureBox13 = new PictureBox();
            this.pictureBox14 = new PictureBox();
            this.pictureBox15 = new PictureBox();
            this.t_HLTaskNote = new RichTextBox();
            this.t_HLNote = new RichTextBox();
            this.t_HLPropNote = new RichTextBox();
            this.t_ClientNotes = new RichTextBox();
            this.b_AddTaskNote = new Button();
            this.b_TaskNotePad = new Button();
            this.b_AddHLNote = new Button();
            this.b_HLNotePad = new Button();
            this.b_AddPropNote = new Button();
            this.b_PropNotePad = new Button();
            this.b_EditProposal = new Button();
            this.b_PropEditClient = new Button();
            this.b_ProposalNotePad = new Button();
            this.b_ProposalDates = new Button();
            this.b_ClientListSource = new Button();
            this.b_ClientNoteSource = new Button();
            this.b_ClientNoteListFormat = new Button();
            this.b_ClientDates = new Button();
            this.b_ClientAddNote = new Button();
            this.b_ClientClearNote = new Button();
            this.b_AddContactReport = new Button();
            this.b_ClientFringeSource = new Button();
            this.cb_ContactReportPri = new ComboBox();
            this.t_ClientSearch = new TextBox();
            this.p_ClientNoteHist = new Panel();
            this.tc_ClientFringe = new TabControl();
            this.splitContainer1 = new SplitContainer();

            this.toolStripContainer2 = new ToolStripContainer();
            this.toolStrip2 = new ToolStrip();
            this.b_ClearSearch = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripLabel1 = new ToolStripLabel();
            this.cb_SearchOp = new ToolStripComboBox();
            this.b_SearchRemoveItem = new ToolStripButton();
            this.ss_SearchStatus = new StatusStrip();
            this.l_SearchStatus = new ToolStripStatusLabel();
            this.splitContainer2 = new SplitContainer();
            this.p_SearchCriteria = new Panel();

            this.ms_HLProps = new ContextMenuStrip(this.components);
            this.mi_HLPropEdit = new ToolStripMenuItem();
            this.mi_HLPropEditClient = new ToolStripMenuItem();
            this.mi_HLPropNotePad = new ToolStripMenuItem();
            this.ms_HotList = new ContextMenuStrip(this.components);
            this.mi_AddHotListItem = new ToolStripMenuItem();
            this.mi_EditHotListItem = new ToolStripMenuItem();
            this.mi_DelHotListItem = new ToolStripMenuItem();
            this.mi_Clients = new ContextMenuStrip(this.components);
            this.mi_AssignClientToUser = new ToolStripMenuItem();
            this.m_AssignClientToTeam = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.mi_ClientAddToHotList = new ToolStripMenuItem();
            this.mi_Contacts = new ContextMenuStrip(this.components);
            this.mi_AddContactToHotList = new ToolStripMenuItem();
            this.agregarAHotListToolStripMenuItem = new ToolStripMenuItem();
            this.cm_SearchResults = new ContextMenuStrip(this.components);
            this.mi_SearchRemoveItem = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.mi_SearchEditContact = new ToolStripMenuItem();
            this.mi_SearchEditClient = new ToolStripMenuItem();

            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStripContainer2.ContentPanel.SuspendLayout();
            this.toolStripContainer2.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer2.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer2.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();

            // Containers get their final sizes before their children are added, so the anchors
            // keep the distances given below when the form is laid out.
            this.ClientSize = new Size(1000, 640);
            this.toolStripContainer1.Size = new Size(1000, 640);
            this.tabControl1.Size = new Size(1000, 615);
            foreach (TabPage page in new TabPage[] { this.tab_HotList, this.tab_Proposals, this.tab_Clients, this.tab_ContactReports, this.tab_Search })
                page.Size = new Size(992, 589);
            this.splitContainer1.Size = new Size(992, 589);
            this.toolStripContainer2.Size = new Size(992, 589);
            this.splitContainer2.Size = new Size(992, 540);

            // image lists (the button, tab and row images are indexes into these)
            this.il_Tabs.ColorDepth = ColorDepth.Depth32Bit;
            this.il_Tabs.ImageSize = new Size(16, 16);
            this.img_Buttons.ColorDepth = ColorDepth.Depth32Bit;
            this.img_Buttons.ImageSize = new Size(16, 16);
            this.il_ContactReport.ColorDepth = ColorDepth.Depth32Bit;
            this.il_ContactReport.ImageSize = new Size(16, 16);
            this.il_SearchResults.ColorDepth = ColorDepth.Depth32Bit;
            this.il_SearchResults.ImageSize = new Size(16, 16);
            this.il_Proposals.ColorDepth = ColorDepth.Depth32Bit;
            this.il_Proposals.ImageSize = new Size(16, 16);
            // The pictures themselves are not in the tree: blank ones stand at the indexes the code
            // uses (tabs 0-4, buttons up to 10, contact reports up to 6, search results 0-2,
            // proposals 0-1), since Mono throws on an index past the end of the list.
            AddBlankImages(this.il_Tabs, 5);
            AddBlankImages(this.img_Buttons, 11);
            AddBlankImages(this.il_ContactReport, 7);
            AddBlankImages(this.il_SearchResults, 3);
            AddBlankImages(this.il_Proposals, 2);

            // context menus
            this.ms_HLProps.Name = "ms_HLProps";
            this.ms_HLProps.Items.AddRange(new ToolStripItem[] {
                SetupMenuItem(this.mi_HLPropEdit, "mi_HLPropEdit", "Edit Proposal...", new System.EventHandler(this.mi_HLPropEdit_Click)),
                SetupMenuItem(this.mi_HLPropEditClient, "mi_HLPropEditClient", "Edit Client...", new System.EventHandler(this.mi_HLPropEditClient_Click)),
                SetupMenuItem(this.mi_HLPropNotePad, "mi_HLPropNotePad", "Note Pad...", new System.EventHandler(this.mi_HLPropNotePad_Click)) });
            this.ms_HotList.Name = "ms_HotList";
            this.ms_HotList.Items.AddRange(new ToolStripItem[] {
                SetupMenuItem(this.mi_AddHotListItem, "mi_AddHotListItem", "Add Hot List Item...", new System.EventHandler(this.mi_AddHotListItem_Click)),
                SetupMenuItem(this.mi_EditHotListItem, "mi_EditHotListItem", "Edit Hot List Item...", new System.EventHandler(this.mi_EditHotListItem_Click)),
                SetupMenuItem(this.mi_DelHotListItem, "mi_DelHotListItem", "Remove Hot List Item", new System.EventHandler(this.mi_DelHotListItem_Click)) });
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.mi_Clients.Name = "mi_Clients";
            this.mi_Clients.Items.AddRange(new ToolStripItem[] {
                SetupMenuItem(this.mi_AssignClientToUser, "mi_AssignClientToUser", "Assign Client to User...", new System.EventHandler(this.mi_AssignClientToUser_Click)),
                SetupMenuItem(this.m_AssignClientToTeam, "m_AssignClientToTeam", "Assign Client to Team...", new System.EventHandler(this.m_AssignClientToTeam_Click)),
                this.toolStripMenuItem1,
                SetupMenuItem(this.mi_ClientAddToHotList, "mi_ClientAddToHotList", "Add to Hot List...", new System.EventHandler(this.mi_ClientAddToHotList_Click)) });
            this.mi_Contacts.Name = "mi_Contacts";
            this.mi_Contacts.Items.AddRange(new ToolStripItem[] {
                SetupMenuItem(this.mi_AddContactToHotList, "mi_AddContactToHotList", "Add to Hot List...", new System.EventHandler(this.mi_AddContactToHotList_Click)) });
            // A second caption of the same item that no menu shows.
            SetupMenuItem(this.agregarAHotListToolStripMenuItem, "agregarAHotListToolStripMenuItem", "Add to Hot List...", null);
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.cm_SearchResults.Name = "cm_SearchResults";
            this.cm_SearchResults.Items.AddRange(new ToolStripItem[] {
                SetupMenuItem(this.mi_SearchRemoveItem, "mi_SearchRemoveItem", "Remove from Results", new System.EventHandler(this.mi_SearchRemoveItem_Click)),
                this.toolStripMenuItem2,
                SetupMenuItem(this.mi_SearchEditContact, "mi_SearchEditContact", "Edit Contact...", new System.EventHandler(this.mi_SearchEditContact_Click)),
                SetupMenuItem(this.mi_SearchEditClient, "mi_SearchEditClient", "Edit Client...", new System.EventHandler(this.mi_SearchEditClient_Click)) });

            // toolbar
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Dock = DockStyle.None;
            this.toolStrip1.Location = new Point(3, 0);
            this.toolStrip1.ImageList = this.img_Buttons;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                SetupToolButton(this.b_NewClient, "b_NewClient", "New Client", new System.EventHandler(this.b_NewClient_Click)),
                SetupToolButton(this.b_NewContact, "b_NewContact", "New Contact", new System.EventHandler(this.b_NewContact_Click)),
                this.toolStripSeparator1,
                SetupToolButton(this.b_NewTask, "b_NewTask", "New Task", new System.EventHandler(this.b_NewTask_Click)),
                SetupToolButton(this.b_NewHotListItem, "b_NewHotListItem", "New Hot List Item", new System.EventHandler(this.b_NewHotListItem_Click)),
                SetupToolButton(this.b_NewProposal, "b_NewProposal", "New Proposal", new System.EventHandler(this.b_NewProposal_Click)),
                this.toolStripSeparator3,
                SetupToolButton(this.b_MyNotePad, "b_MyNotePad", "My Note Pad", new System.EventHandler(this.b_MyNotePad_Click)),
                SetupToolButton(this.b_Documents, "b_Documents", "Documents", new System.EventHandler(this.b_Documents_Click)),
                SetupToolButton(this.b_EditFringe, "b_EditFringe", "Fringe", new System.EventHandler(this.b_EditFringe_Click)) });
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Dock = DockStyle.Fill;
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tabControl1);

            // tabs
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.ImageList = this.il_Tabs;
            this.tab_HotList.Name = "tab_HotList";
            this.tab_HotList.Text = "Hot List";
            this.tab_HotList.ImageIndex = 0;
            this.tab_Proposals.Name = "tab_Proposals";
            this.tab_Proposals.Text = "Proposals";
            this.tab_Proposals.ImageIndex = 1;
            this.tab_Clients.Name = "tab_Clients";
            this.tab_Clients.Text = "Clients";
            this.tab_Clients.ImageIndex = 2;
            this.tab_ContactReports.Name = "tab_ContactReports";
            this.tab_ContactReports.Text = "Contact Reports";
            this.tab_ContactReports.ImageIndex = 3;
            this.tab_Search.Name = "tab_Search";
            this.tab_Search.Text = "Search";
            this.tab_Search.ImageIndex = 4;
            this.tabControl1.Controls.AddRange(new Control[] { this.tab_HotList, this.tab_Proposals, this.tab_Clients, this.tab_ContactReports, this.tab_Search });

            // Hot list tab: three rows of list + note box (tasks, hot list, own proposals)
            SetupIcon(this.pictureBox1, "pictureBox1", 6, 6);
            SetupLabel(this.label3, "label3", "Tasks", 26, 6, 200);
            SetupList(this.lv_HLTasks, "lv_HLTasks", new ColumnHeader[] { this.columnHeader3, this.columnHeader4, this.columnHeader5, this.columnHeader6 },
                new string[] { "Task", "Due", "Status", "Last Note" }, new int[] { 200, 110, 80, 250 });
            Place(this.lv_HLTasks, 6, 24, 660, 150, kTopWide);
            this.lv_HLTasks.SelectedIndexChanged += new System.EventHandler(this.lv_HLTasks_SelectedIndexChanged);
            this.lv_HLTasks.DoubleClick += new System.EventHandler(this.lv_HLTasks_DoubleClick);
            SetupIcon(this.pictureBox2, "pictureBox2", 676, 6, kTopRight);
            SetupLabel(this.label6, "label6", "Task note:", 696, 6, 150, kTopRight);
            Place(this.t_HLTaskNote, 676, 24, 300, 117, kTopRight);
            this.t_HLTaskNote.Name = "t_HLTaskNote";
            SetupButton(this.b_AddTaskNote, "b_AddTaskNote", "Add Note", 676, 151, 90, null, kTopRight);
            SetupButton(this.b_TaskNotePad, "b_TaskNotePad", "Note Pad...", 772, 151, 90, new System.EventHandler(this.b_TaskNotePad_Click), kTopRight);

            SetupIcon(this.pictureBox3, "pictureBox3", 6, 184);
            SetupLabel(this.label4, "label4", "Hot List", 26, 184, 200);
            SetupList(this.lv_HotList, "lv_HotList", new ColumnHeader[] { this.columnHeader1, this.columnHeader2, this.columnHeader24, this.columnHeader25 },
                new string[] { "Type", "Title", "Added", "Last Note" }, new int[] { 90, 220, 110, 230 });
            Place(this.lv_HotList, 6, 202, 660, 150, kTopWide);
            this.lv_HotList.ContextMenuStrip = this.ms_HotList;
            this.lv_HotList.SelectedIndexChanged += new System.EventHandler(this.lv_HotList_SelectedIndexChanged);
            this.lv_HotList.DoubleClick += new System.EventHandler(this.mi_EditHotListItem_Click);
            SetupIcon(this.pictureBox4, "pictureBox4", 676, 184, kTopRight);
            SetupLabel(this.label7, "label7", "Hot list note:", 696, 184, 150, kTopRight);
            Place(this.t_HLNote, 676, 202, 300, 117, kTopRight);
            this.t_HLNote.Name = "t_HLNote";
            SetupButton(this.b_AddHLNote, "b_AddHLNote", "Add Note", 676, 329, 90, null, kTopRight);
            SetupButton(this.b_HLNotePad, "b_HLNotePad", "Note Pad...", 772, 329, 90, new System.EventHandler(this.b_HLNotePad_Click), kTopRight);

            SetupIcon(this.pictureBox5, "pictureBox5", 6, 362);
            SetupLabel(this.label5, "label5", "My Proposals", 26, 362, 200);
            SetupList(this.lv_HLProposals, "lv_HLProposals", new ColumnHeader[] { this.columnHeader11, this.columnHeader12, this.columnHeader13, this.columnHeader14, this.columnHeader23, this.columnHeader32 },
                new string[] { "", "Client", "Title", "Status", "Due / Exp.", "Last Note" }, new int[] { 22, 150, 170, 80, 80, 150 });
            Place(this.lv_HLProposals, 6, 380, 660, 160, kAll);
            this.lv_HLProposals.SmallImageList = this.il_Proposals;
            this.lv_HLProposals.ContextMenuStrip = this.ms_HLProps;
            this.lv_HLProposals.SelectedIndexChanged += new System.EventHandler(this.lv_HLProposals_SelectedIndexChanged);
            this.lv_HLProposals.DoubleClick += new System.EventHandler(this.lv_HLProposals_DoubleClick);
            SetupIcon(this.pictureBox6, "pictureBox6", 676, 362, kTopRight);
            SetupLabel(this.label8, "label8", "Proposal note:", 696, 362, 150, kTopRight);
            Place(this.t_HLPropNote, 676, 380, 300, 127, AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
            this.t_HLPropNote.Name = "t_HLPropNote";
            SetupButton(this.b_AddPropNote, "b_AddPropNote", "Add Note", 676, 517, 90, null, kBottomRight);
            SetupButton(this.b_PropNotePad, "b_PropNotePad", "Note Pad...", 772, 517, 90, new System.EventHandler(this.b_PropNotePad_Click), kBottomRight);
            this.tab_HotList.Controls.AddRange(new Control[] {
                this.pictureBox1, this.label3, this.lv_HLTasks, this.pictureBox2, this.label6, this.t_HLTaskNote, this.b_AddTaskNote, this.b_TaskNotePad,
                this.pictureBox3, this.label4, this.lv_HotList, this.pictureBox4, this.label7, this.t_HLNote, this.b_AddHLNote, this.b_HLNotePad,
                this.pictureBox5, this.label5, this.lv_HLProposals, this.pictureBox6, this.label8, this.t_HLPropNote, this.b_AddPropNote, this.b_PropNotePad });

            // Proposals tab: all proposals, details of the selected one below
            SetupIcon(this.pictureBox7, "pictureBox7", 6, 6);
            SetupLabel(this.label1, "label1", "Proposals", 26, 6, 200);
            SetupList(this.lv_Proposals, "lv_Proposals", new ColumnHeader[] { this.columnHeader7, this.columnHeader8, this.columnHeader9, this.columnHeader10, this.columnHeader19, this.columnHeader20, this.columnHeader21 },
                new string[] { "", "Client", "Title", "Status", "Due / Exp.", "Last Note", "Owner" }, new int[] { 22, 180, 220, 90, 90, 200, 130 });
            Place(this.lv_Proposals, 6, 24, 970, 360, kAll);
            this.lv_Proposals.SmallImageList = this.il_Proposals;
            this.lv_Proposals.SelectedIndexChanged += new System.EventHandler(this.lv_Proposals_SelectedIndexChanged);
            this.lv_Proposals.DoubleClick += new System.EventHandler(this.lv_Proposals_DoubleClick);
            SetupIcon(this.pictureBox8, "pictureBox8", 6, 394, kBottomLeft);
            SetupLabel(this.label2, "label2", "Selected proposal", 26, 394, 200, kBottomLeft);
            SetupLabel(this.label12, "label12", "Title:", 26, 416, 90, kBottomLeft);
            SetupLabel(this.l_PropTitle, "l_PropTitle", "", 120, 416, 400, kBottomLeft);
            SetupLabel(this.label14, "label14", "Solicitation:", 26, 436, 90, kBottomLeft);
            SetupLabel(this.l_PropSol, "l_PropSol", "", 120, 436, 400, kBottomLeft);
            SetupLabel(this.label15, "label15", "Status:", 26, 456, 90, kBottomLeft);
            SetupLabel(this.l_PropStatus, "l_PropStatus", "", 120, 456, 200, kBottomLeft);
            SetupLabel(this.label16, "label16", "Due:", 26, 476, 90, kBottomLeft);
            SetupLabel(this.l_PropDueDate, "l_PropDueDate", "", 120, 476, 200, kBottomLeft);
            SetupLabel(this.label17, "label17", "Start:", 330, 456, 80, kBottomLeft);
            SetupLabel(this.l_PropStartDate, "l_PropStartDate", "", 414, 456, 150, kBottomLeft);
            SetupLabel(this.label18, "label18", "End:", 330, 476, 80, kBottomLeft);
            SetupLabel(this.l_PropEndDate, "l_PropEndDate", "", 414, 476, 150, kBottomLeft);
            SetupLabel(this.label19, "label19", "Expires:", 330, 496, 80, kBottomLeft);
            SetupLabel(this.l_PropExp, "l_PropExp", "", 414, 496, 150, kBottomLeft);
            SetupButton(this.b_EditProposal, "b_EditProposal", "Edit Proposal...", 600, 414, 120, new System.EventHandler(this.b_EditProposal_Click), kBottomLeft);
            SetupButton(this.b_PropEditClient, "b_PropEditClient", "Edit Client...", 600, 442, 120, new System.EventHandler(this.b_PropEditClient_Click), kBottomLeft);
            SetupButton(this.b_ProposalNotePad, "b_ProposalNotePad", "Note Pad...", 726, 414, 120, new System.EventHandler(this.b_ProposalNotePad_Click), kBottomLeft);
            SetupButton(this.b_ProposalDates, "b_ProposalDates", "Dates...", 726, 442, 120, new System.EventHandler(this.b_ProposalDates_Click), kBottomLeft);
            this.tab_Proposals.Controls.AddRange(new Control[] {
                this.pictureBox7, this.label1, this.lv_Proposals, this.pictureBox8, this.label2, this.label12, this.l_PropTitle, this.label14, this.l_PropSol,
                this.label15, this.l_PropStatus, this.label16, this.l_PropDueDate, this.label17, this.l_PropStartDate, this.label18, this.l_PropEndDate,
                this.label19, this.l_PropExp, this.b_EditProposal, this.b_PropEditClient, this.b_ProposalNotePad, this.b_ProposalDates });

            // Clients tab: clients and contacts on the left, notes and fringe on the right
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.SplitterDistance = 420;
            SetupIcon(this.pictureBox9, "pictureBox9", 6, 6);
            SetupLabel(this.label9, "label9", "Clients", 26, 6, 60);
            this.t_ClientSearch.Name = "t_ClientSearch";
            Place(this.t_ClientSearch, 90, 3, 200, 20, kTopWide);
            SetupButton(this.b_ClientListSource, "b_ClientListSource", "Assigned", 296, 2, 110, new System.EventHandler(this.b_ClientListSource_Click), kTopRight);
            this.b_ClientListSource.ImageList = this.img_Buttons;
            this.b_ClientListSource.ImageIndex = 5;
            this.b_ClientListSource.TextImageRelation = TextImageRelation.ImageBeforeText;
            SetupList(this.lv_Clients, "lv_Clients", new ColumnHeader[] { this.ch_ClientName, this.ch_ClientStatus, this.ch_Division },
                new string[] { "Client", "Status", "Division" }, new int[] { 200, 90, 100 });
            Place(this.lv_Clients, 6, 28, 400, 250, kTopWide);
            this.lv_Clients.MultiSelect = false;
            this.lv_Clients.ContextMenuStrip = this.mi_Clients;
            this.lv_Clients.SelectedIndexChanged += new System.EventHandler(this.lv_Clients_SelectedIndexChanged);
            this.lv_Clients.DoubleClick += new System.EventHandler(this.lv_Clients_DoubleClick);
            SetupIcon(this.pictureBox10, "pictureBox10", 6, 288);
            SetupLabel(this.label10, "label10", "Contacts", 26, 288, 200);
            SetupList(this.lv_Contacts, "lv_Contacts", new ColumnHeader[] { this.columnHeader15, this.columnHeader16, this.columnHeader18, this.columnHeader17, this.columnHeader28 },
                new string[] { "Last Name", "First Name", "Title", "Contract", "Comments" }, new int[] { 90, 80, 90, 90, 150 });
            Place(this.lv_Contacts, 6, 306, 400, 230, kAll);
            this.lv_Contacts.MultiSelect = false;
            this.lv_Contacts.ContextMenuStrip = this.mi_Contacts;
            this.lv_Contacts.SelectedIndexChanged += new System.EventHandler(this.lv_Contacts_SelectedIndexChanged);
            this.lv_Contacts.DoubleClick += new System.EventHandler(this.lv_Contacts_DoubleClick);
            this.splitContainer1.Panel1.Controls.AddRange(new Control[] {
                this.pictureBox9, this.label9, this.t_ClientSearch, this.b_ClientListSource, this.lv_Clients, this.pictureBox10, this.label10, this.lv_Contacts });

            SetupIcon(this.pictureBox11, "pictureBox11", 6, 6);
            SetupLabel(this.l_ClientNotes, "l_ClientNotes", "Client Notes", 26, 6, 150);
            SetupButton(this.b_ClientNoteSource, "b_ClientNoteSource", "Client", 180, 2, 90, new System.EventHandler(this.b_ClientNoteSource_Click));
            SetupButton(this.b_ClientNoteListFormat, "b_ClientNoteListFormat", "Format", 276, 2, 90, new System.EventHandler(this.b_ClientNoteListFormat_Click));
            SetupButton(this.b_ClientDates, "b_ClientDates", "Dates...", 372, 2, 90, new System.EventHandler(this.b_ClientDates_Click));
            foreach (Button b in new Button[] { this.b_ClientNoteSource, this.b_ClientNoteListFormat })
            {
                b.ImageList = this.img_Buttons;
                b.TextImageRelation = TextImageRelation.ImageBeforeText;
            }
            this.b_ClientNoteSource.ImageIndex = 7;
            this.b_ClientNoteListFormat.ImageIndex = 9;
            this.t_ClientNotes.Name = "t_ClientNotes";
            Place(this.t_ClientNotes, 6, 30, 450, 70, kTopWide);
            SetupButton(this.b_ClientAddNote, "b_ClientAddNote", "Add Note", 6, 104, 90, null);
            SetupButton(this.b_ClientClearNote, "b_ClientClearNote", "Clear", 102, 104, 70, null);
            SetupButton(this.b_AddContactReport, "b_AddContactReport", "Add Contact Report", 178, 104, 130, new System.EventHandler(this.b_AddContactReport_Click));
            this.cb_ContactReportPri.Name = "cb_ContactReportPri";
            this.cb_ContactReportPri.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_ContactReportPri.Items.AddRange(new object[] { "Low", "Normal", "High" });
            Place(this.cb_ContactReportPri, 314, 105, 90, 21);
            this.p_ClientNoteHist.Name = "p_ClientNoteHist";
            this.p_ClientNoteHist.AutoScroll = true;
            this.p_ClientNoteHist.BorderStyle = BorderStyle.FixedSingle;
            Place(this.p_ClientNoteHist, 6, 132, 450, 220, kAll);
            SetupIcon(this.pictureBox15, "pictureBox15", 6, 362, kBottomLeft);
            SetupLabel(this.label20, "label20", "Fringe", 26, 362, 100, kBottomLeft);
            SetupButton(this.b_ClientFringeSource, "b_ClientFringeSource", "Client", 130, 358, 90, new System.EventHandler(this.b_ClientFringeSource_Click), kBottomLeft);
            this.b_ClientFringeSource.ImageList = this.img_Buttons;
            this.b_ClientFringeSource.ImageIndex = 7;
            this.b_ClientFringeSource.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.tc_ClientFringe.Name = "tc_ClientFringe";
            Place(this.tc_ClientFringe, 6, 386, 450, 150, kBottomWide);
            this.splitContainer1.Panel2.Controls.AddRange(new Control[] {
                this.pictureBox11, this.l_ClientNotes, this.b_ClientNoteSource, this.b_ClientNoteListFormat, this.b_ClientDates, this.t_ClientNotes,
                this.b_ClientAddNote, this.b_ClientClearNote, this.b_AddContactReport, this.cb_ContactReportPri, this.p_ClientNoteHist,
                this.pictureBox15, this.label20, this.b_ClientFringeSource, this.tc_ClientFringe });
            this.tab_Clients.Controls.Add(this.splitContainer1);

            // Contact reports tab: sales users on the left, their contact reports on the right
            SetupIcon(this.pictureBox12, "pictureBox12", 6, 6);
            SetupLabel(this.label11, "label11", "Sales Users", 26, 6, 200);
            SetupList(this.lv_Users, "lv_Users", new ColumnHeader[] { this.columnHeader22, this.columnHeader26 },
                new string[] { "User", "Teams" }, new int[] { 140, 150 });
            Place(this.lv_Users, 6, 24, 300, 510, AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
            this.lv_Users.SelectedIndexChanged += new System.EventHandler(this.lv_Users_SelectedIndexChanged);
            SetupIcon(this.pictureBox14, "pictureBox14", 316, 6);
            SetupLabel(this.label13, "label13", "Contact Reports", 336, 6, 200);
            SetupList(this.lv_ContactReports, "lv_ContactReports", new ColumnHeader[] { this.columnHeader30, this.columnHeader27, this.columnHeader29, this.columnHeader31 },
                new string[] { "", "Date", "Source", "Report" }, new int[] { 22, 80, 160, 380 });
            Place(this.lv_ContactReports, 316, 24, 660, 510, kAll);
            this.lv_ContactReports.SmallImageList = this.il_ContactReport;
            this.lv_ContactReports.DoubleClick += new System.EventHandler(this.lv_ContactReports_DoubleClick);
            this.tab_ContactReports.Controls.AddRange(new Control[] { this.pictureBox12, this.label11, this.lv_Users, this.pictureBox14, this.label13, this.lv_ContactReports });

            // Search tab
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Dock = DockStyle.None;
            this.toolStrip2.Location = new Point(3, 0);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Text = "Combine criteria:";
            this.cb_SearchOp.Name = "cb_SearchOp";
            this.cb_SearchOp.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_SearchOp.Items.AddRange(new object[] { "All (and)", "Any (or)" });
            this.cb_SearchOp.SelectedIndexChanged += new System.EventHandler(this.cb_SearchOp_SelectedIndexChanged);
            this.toolStrip2.Items.AddRange(new ToolStripItem[] {
                SetupToolButton(this.b_ClearSearch, "b_ClearSearch", "Clear Search", new System.EventHandler(this.b_ClearSearch_Click)),
                this.toolStripSeparator2, this.toolStripLabel1, this.cb_SearchOp,
                SetupToolButton(this.b_SearchRemoveItem, "b_SearchRemoveItem", "Remove from Results", new System.EventHandler(this.b_SearchRemoveItem_Click)) });
            this.ss_SearchStatus.Name = "ss_SearchStatus";
            this.ss_SearchStatus.Dock = DockStyle.None;
            this.l_SearchStatus.Name = "l_SearchStatus";
            this.l_SearchStatus.Text = "";
            this.ss_SearchStatus.Items.Add(this.l_SearchStatus);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Orientation = Orientation.Horizontal;
            this.splitContainer2.SplitterDistance = 180;
            this.p_SearchCriteria.Name = "p_SearchCriteria";
            this.p_SearchCriteria.Dock = DockStyle.Fill;
            this.p_SearchCriteria.AutoScroll = true;
            this.splitContainer2.Panel1.Controls.Add(this.p_SearchCriteria);
            SetupList(this.lv_SearchResults, "lv_SearchResults", new ColumnHeader[] { this.ch_SRIcon, this.ch_SRClient, this.ch_SRStatus, this.ch_SRContact },
                new string[] { "", "Client", "Status", "Contact" }, new int[] { 22, 300, 120, 300 });
            this.lv_SearchResults.Dock = DockStyle.Fill;
            this.lv_SearchResults.SmallImageList = this.il_SearchResults;
            this.lv_SearchResults.ContextMenuStrip = this.cm_SearchResults;
            this.lv_SearchResults.DoubleClick += new System.EventHandler(this.lv_SearchResults_DoubleClick);
            this.splitContainer2.Panel2.Controls.Add(this.lv_SearchResults);
            this.toolStripContainer2.Name = "toolStripContainer2";
            this.toolStripContainer2.Dock = DockStyle.Fill;
            this.toolStripContainer2.TopToolStripPanel.Controls.Add(this.toolStrip2);
            this.toolStripContainer2.BottomToolStripPanel.Controls.Add(this.ss_SearchStatus);
            this.toolStripContainer2.ContentPanel.Controls.Add(this.splitContainer2);
            SetupIcon(this.pictureBox13, "pictureBox13", 0, 0);
            this.pictureBox13.Visible = false;
            this.tab_Search.Controls.Add(this.toolStripContainer2);
            this.tab_Search.Controls.Add(this.pictureBox13);

            // form
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1000, 640);
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "SalesManager";
            this.Text = "Sales Manager";
            this.FormClosing += new FormClosingEventHandler(this.SalesManager_FormClosing);
            this.Load += new System.EventHandler(this.SalesManager_Load);

            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.toolStripContainer2.ContentPanel.ResumeLayout(false);
            this.toolStripContainer2.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer2.TopToolStripPanel.PerformLayout();
            this.toolStripContainer2.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer2.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
