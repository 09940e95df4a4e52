/*
 * Imports time-clock punches from a tab-separated file into a list view, checks each line against
 * the database, lets the user correct or drop rows, and then writes the rows that are still ready.
 * On load the user says whether the data comes from a live device and picks a file. LoadData then
 * makes one STCEntry row per seven-field line and looks up the employee, site and optional post by
 * PIN, marking the row invalid on a failed lookup or a bad checksum. The edit and delete actions
 * change the selected rows in place, and every change is redrawn through STCEntry.UpdateItems.
 * DoSave stores each ready row and marks it saved, so pressing Accept again skips it; mTransmit
 * only changes the instructions shown to the user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace HQ.CallCenter
{
    public class ProcTimeCards: Form
    {
        #region properties

        /// <summary>
        /// Instance of the database connection manager to be used for interacting
        /// with the database server.
        /// </summary>
        private ConnMgr mConnMgr;

        /// <summary>
        /// Indicates whether the data should be transmitted from a time clock device
        /// (true) or loaded manually (false).
        /// </summary>
        private bool mTransmit;

        #endregion
        #region constructors and destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProcTimeCards(ConnMgr inConnMgr)
        {
            InitializeComponent();

            new StringSorter(lv_Entries, 0, true);
            // Both sorters are handed lv_Entries and column 0, which UpdateItems fills with the
            // short date text.
            new DateSorter(lv_Entries, 0, new int[] { 0 });

            mConnMgr = inConnMgr;
        }

        #endregion
        #region events

        /// <summary>
        /// Each of the three prompts can end the dialog early by setting DialogResult to Cancel and
        /// closing, so the caller sees a cancelled dialog and nothing is loaded.
        /// </summary>
        private void ProcTimeCards_Load(object sender, EventArgs e)
        {
            DialogResult ask = MessageBox.Show(this, "Are you retrieving data from a live TimeCard device?",
                "Process Time Cards", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (ask == DialogResult.Cancel)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            // Only Yes or No reach this line, so No means a file is being processed by hand.
            mTransmit = (ask == DialogResult.Yes);

            if (mTransmit
                && MessageBox.Show(this, "Be sure that the device is connected and then select the Transmit option at this time.  Click OK when you are ready to proceed.",
                         "Process Time Cards", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            openFileDialog1.FileName = "TimeCard.dat";
            openFileDialog1.Filter = "TimeCard Files|*.dat";
            // Cancelling the file picker in transmit mode closes the form without warning the user
            // about the device's Transmit screen, unlike the Cancel button.
            if (openFileDialog1.ShowDialog(this) == DialogResult.Cancel)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            // Loading only fills the list; nothing reaches the database until Accept is clicked
            // and confirmed in DoSave.
            LoadData(openFileDialog1.FileName);
            if (mTransmit)
            {
                MessageBox.Show(this, "The information has been loaded but has NOT been saved.  Please leave "
                    + "the device in Transmit mode until the data is fully saved.  Press OK to review the data "
                    + "and then click Accept TimeCards to save the data.", "Process Time Cards", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Load data from a file and create a time card entry item for each time
        /// card entry. 
        /// </summary>
        /// <param name="inPath">File to load (file name).</param>
        private void LoadData(string inPath)
        {
            StreamReader data = new StreamReader(inPath);
            // Each line must split on tabs into exactly seven fields; the field order is read in
            // the STCEntry constructor.
            char[] sep = { '\t' };
            string sqlEmployee = "SELECT PK_Index, FirstName, LastName FROM employees "
                               + "WHERE PIN=@PIN AND Classification=@Classification";
            string sqlSite = "SELECT PK_Index, Name FROM sites WHERE PIN=@PIN";
            string sqlPost = "SELECT PK_Index, Name FROM posts WHERE PIN=@PIN AND FK_Sites=@FK_Sites";
            // One Query object serves all three lookups; Reset is called with the next SQL text
            // before that lookup's parameters are added, and the object is closed only after the
            // whole file is read.
            Query getEmployee = new Query(mConnMgr, sqlEmployee, "employees", false);
            while (!data.EndOfStream)
            {
                string[] items = data.ReadLine().Split(sep);
                // Lines with any other field count, including blank lines, are skipped without any
                // message. Parse errors inside the STCEntry constructor are not caught here.
                if (items.Length == 7)
                {
                    // Create and add a list item
                    STCEntry entry = new STCEntry(items);
                    // The row is added before the lookups, so it appears even when they fail;
                    // UpdateItems at the end of the loop shows the looked-up names and status.
                    lv_Entries.Items.Add(entry);

                    // Get the employee information
                    getEmployee.Reset(sqlEmployee);
                    getEmployee.AddInputParameter("@PIN", entry.EmployeePIN);
                    // Only employees whose Classification column equals 200 can match the PIN.
                    getEmployee.AddInputParameter("@Classification", 200);
                    DataTable emp = getEmployee.Run();
                    if (emp.Rows.Count == 0)
                    {
                        // Later failures overwrite Error, so a row whose employee and site PINs
                        // both fail shows "Invalid site PIN". A checksum error set in the
                        // constructor can be replaced the same way.
                        entry.Status = STCEntry.EStatus.eInvalid;
                        entry.Error = "Invalid employee PIN";
                    }
                    else
                    {
                        // When several rows match, the first returned row is used.
                        entry.EmployeeKey = new PrimaryKey(emp.Rows[0], PrimaryKey.EOwner.eUnknown);
                        entry.EmployeeName = string.Format("{0}, {1}", emp.Rows[0]["LastName"], emp.Rows[0]["FirstName"]);
                    }

                    // Get the site information
                    getEmployee.Reset(sqlSite);
                    getEmployee.AddInputParameter("@PIN", entry.SitePIN);
                    emp = getEmployee.Run();
                    if (emp.Rows.Count == 0)
                    {
                        entry.Status = STCEntry.EStatus.eInvalid;
                        entry.Error = "Invalid site PIN";
                    }
                    else
                    {
                        entry.SiteKey = new PrimaryKey(emp.Rows[0], PrimaryKey.EOwner.eUnknown);
                        entry.SiteName = emp.Rows[0]["Name"] as string;
                    }

                    // Get the post information (optional)
                    if (entry.SiteKey != null && entry.PostPIN.Length > 0)
                    {
                        getEmployee.Reset(sqlPost);
                        // The post must belong to the site found above, so the same post PIN under
                        // another site does not match.
                        getEmployee.AddInputParameter("@FK_Sites", entry.SiteKey);
                        getEmployee.AddInputParameter("@PIN", entry.PostPIN);
                        emp = getEmployee.Run();
                        if (emp.Rows.Count == 0)
                        {
                            entry.Status = STCEntry.EStatus.eInvalid;
                            entry.Error = "Invalid post PIN";
                        }
                        else
                        {
                            entry.PostKey = new PrimaryKey(emp.Rows[0], PrimaryKey.EOwner.eUnknown);
                            entry.PostName = emp.Rows[0]["Name"] as string;
                        }
                    }

                    // Update the list items
                    entry.UpdateItems();
                }
            }
            getEmployee.Close();
            data.Close();
        }
        private void mi_EditDate_Click(object sender, EventArgs e)
        {
            DoEditDate();
        }
        private void mi_DelEntry_Click(object sender, EventArgs e)
        {
            DoDelete();
        }
        private void b_Accept_Click(object sender, EventArgs e)
        {
            DoSave();
        }
        private void b_Cancel_Click(object sender, EventArgs e)
        {
            if (mTransmit)
            {
                // The warning appears only in transmit mode, because only then is there a device
                // still waiting on its Transmit screen.
                MessageBox.Show(this, "Be sure to press CANCEL on the device's Transmit screen.  Otherwise, the data will be lost.");
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }
        private void b_Delete_Click(object sender, EventArgs e)
        {
            DoDelete();
        }
        private void b_EditDate_Click(object sender, EventArgs e)
        {
            DoEditDate();
        }
        private void b_EditSite_Click(object sender, EventArgs e)
        {
            DoEditSite();
        }
        private void mi_EditSite_Click(object sender, EventArgs e)
        {
            DoEditSite();
        }
        /// <summary>
        /// Event handler for delete logic.
        /// </summary>
        private void DoDelete()
        {
            DialogResult ask = MessageBox.Show(this, "Are you sure you want to delete the selected TimeCard entries?",
                "Delete Entries?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (ask == DialogResult.No)
            {
                return;
            }

            // Rows are marked deleted, not removed, so they stay visible in red. DoSave skips them
            // because it stores only rows whose status is still valid.
            foreach (STCEntry entry in lv_Entries.SelectedItems)
            {
                entry.Status = STCEntry.EStatus.eDeleted;
                entry.UpdateItems();
            }
        }
        /// <summary>
        /// Show a dialog to get a new date and time for an entry in the list.
        /// </summary>
        private void DoEditDate()
        {
            // Zero or several selected rows are both refused, because the date dialog edits one
            // entry.
            if (lv_Entries.SelectedItems.Count != 1)
            {
                MessageBox.Show(this, "Please select only one item at a time to edit.", "Edit Date/Time");
                return;
            }
            STCEntry entry = lv_Entries.SelectedItems[0] as STCEntry;
            GetOneDate getDT = new GetOneDate("Select the date and time for this action:", entry.Date, true);
            if(getDT.ShowDialog(this) == DialogResult.Cancel) { return; }
            // A date and a time must both be given before the entry's Date is replaced.
            if (getDT.GetDate == null)
            {
                MessageBox.Show(this, "A date must be specified.");
                return;
            }
            if (getDT.GetTime == null)
            {
                MessageBox.Show(this, "The time must be specified.");
                return;
            }
            // The status is left as it was, so a row already marked invalid stays invalid after
            // its date is changed.
            entry.Date = getDT.GetDate.Value;
            entry.UpdateItems();
        }
        /// <summary>
        /// Open the dialog to select a different site or post.
        /// </summary>
        private void DoEditSite()
        {
            PickContractSite pickSite = new PickContractSite(mConnMgr, Contract.EContractType.eSecurity, PrimaryKey.EOwner.eUnknown, false);
            if (pickSite.ShowDialog(this) == DialogResult.Cancel) { return; }
            // A site is required, while a post is optional.
            if (pickSite.SiteKey == null)
            {
                MessageBox.Show(this, "You must select a site.", "Edit Site/Post");
                return;
            }

            // The chosen site applies to every selected row; with nothing selected the picker
            // still opens but no row changes.
            foreach (STCEntry entry in lv_Entries.SelectedItems)
            {
                entry.SiteKey = pickSite.SiteKey;
                entry.SiteName = pickSite.SiteName;
                entry.SitePIN = pickSite.SitePIN;
                // When no post is picked, each row keeps its previous post key, name and PIN even
                // though its site changed.
                if (pickSite.PostKey != null)
                {
                    entry.PostKey = pickSite.PostKey;
                    entry.PostName = pickSite.PostName;
                    entry.PostPIN = pickSite.PostPIN;
                }
                // The status is not re-evaluated, so a row marked invalid for a bad site or post
                // PIN stays invalid after a new site is picked.
                entry.UpdateItems();
            }
        }
        /// <summary>
        /// Store any valid time card entries into the database.
        /// </summary>
        private void DoSave()
        {
            DialogResult ask = MessageBox.Show(this, "Are you sure you want to save all of the TimeCard entries?  This cannot be undone.",
                "Accept TimeCards", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (ask == DialogResult.No)
            {
                return;
            }

            // The flag records that at least one row failed. One summary message is shown after
            // the loop instead of one per row.
            bool errMsgShown = false;
            NonQuery save = new NonQuery(mConnMgr);

            // Rows already saved, deleted or invalid are passed over. For example, after a run
            // where three of five rows saved and two threw, a second Accept tries only those two.
            foreach (STCEntry entry in lv_Entries.Items)
            {
                if (entry.Status == STCEntry.EStatus.eValid)
                {
                    try
                    {
                        // The key returned for the recorded event is passed on to the
                        // shift-scheduling calls below.
                        PrimaryKey timeCard = TimeClock.RecordEvent(save, entry.EmployeeKey, entry.Action, entry.Date,
                            entry.SiteKey, entry.PostKey, entry.TCID, mConnMgr.UserName);
						// Only clock-in and clock-out actions update the actual shift; any other
						// action is recorded by RecordEvent alone.
						switch(entry.Action)
						{
						case TimeClock.EAction.eClockIn:
                           HQTimeClock.TCScheduling.RecordActualShiftStart(mConnMgr, ActualShift.EClockType.eTimeCard, timeCard, entry.SiteKey, entry.PostKey, entry.EmployeeKey, new HQTimeClock.Logger(), entry.Date);
							break;
						case TimeClock.EAction.eClockOut:
                           HQTimeClock.TCScheduling.RecordActualShiftEnd(mConnMgr, ActualShift.EClockType.eTimeCard, timeCard, entry.SiteKey, entry.PostKey, entry.EmployeeKey, new HQTimeClock.Logger(), entry.Date);
							break;
						}
                        entry.Status = STCEntry.EStatus.eStored;
                        entry.UpdateItems();
                    }
                    catch
                    {
                        // Any exception is swallowed, and the row keeps its valid status, so the
                        // next Accept tries it again.
                        errMsgShown = true;
                    }
                }
            }

            if (errMsgShown)
            {
                MessageBox.Show(this, "One or more errors occurred while processing the time cards.  Please review the results and Accept Changes again if needed.");
            }
            else
            {
                // Both success messages depend on the user now clearing the source, either on the
                // device or by archiving the file, because reprocessing the same data records the
                // entries again.
                if (mTransmit)
                {
                    MessageBox.Show(this, "The data has been saved.  Be sure to press OK on the device's Transmit screen.  The current data will be erased from the device.");
                }
                else
                {
                    MessageBox.Show(this, "The data has been saved.  You may now delete or archive the data file.  Do not process this file a second time or the entries will be duplicated.");
                }
            }
        }

        #endregion
        #region STCEntry class

        /// <summary>
        /// This class represents a line entry from the TimeCard.dat file.
        /// </summary>
        private class STCEntry : PKListItem
        {
            /// <summary>
            /// Only eValid rows are eligible for saving. eStored, eInvalid and eDeleted are end
            /// states set by the form; nothing in this class sets eUnknown.
            /// </summary>
            public enum EStatus
            {
                eUnknown,
                eValid,
                eStored,
                eInvalid,
                eDeleted,
            }
            public EStatus Status { get; set; }
            public string Error { get; set; }
            public string TCID { get; set; }
            public string EmployeeName { get; set; }
            public string EmployeePIN { get; set; }
            public PrimaryKey EmployeeKey { get; set; }
            public string SiteName { get; set; }
            public string SitePIN { get; set; }
            public PrimaryKey SiteKey { get; set; }
            public string PostName { get; set; }
            public string PostPIN { get; set; }
            public PrimaryKey PostKey { get; set; }
            public DateTime Date { get; set; }
            public TimeClock.EAction Action { get; set; }

            /// <summary>
            /// Field order is: 0 TCID, 1 action as an integer, 2 employee PIN, 3 site PIN, 4 post
            /// PIN, 5 date/time, 6 checksum. A non-numeric action or checksum, or an unparsable
            /// date, throws out of the constructor.
            /// </summary>
            public STCEntry(string[] inItems)
                : base((PrimaryKey)null)
            {
                EmployeeName = "Unknown";
                SiteName = "Unknown";
                PostName = "";
                Error = "";
                Status = EStatus.eValid;
                TCID = inItems[0];
                // The integer is cast to the enum without a range check, so an undefined action
                // number still makes an entry.
                Action = (TimeClock.EAction)int.Parse(inItems[1]);
                EmployeePIN = inItems[2];
                SitePIN = inItems[3];
                PostPIN = inItems[4];
                Date = DateTime.Parse(inItems[5]);
                // The first six fields are joined again with tabs to rebuild the text that the
                // checksum in field 6 covers.
                string csString = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", inItems[0], inItems[1], inItems[2], inItems[3],
                    inItems[4], inItems[5]);
                long chkSum = 0;
                // The checksum is the sum of the character codes, including the five tabs. Each
                // tab adds 9, so the tabs add 45, and a field "12" adds 49 + 50 = 99.
                foreach (char c in csString) { chkSum += c; }
                if (long.Parse(inItems[6]) != chkSum)
                {
                    Status = EStatus.eInvalid;
                    Error = "Invalid Checksum";
                }
            }
            /// <summary>
            /// Maps a status to the text shown in the Status column; values outside the enum give
            /// "&lt;unknown&gt;".
            /// </summary>
            public static string StatusString(EStatus inStatus)
            {
                switch (inStatus)
                {
                    case EStatus.eUnknown:
                        return "Unknown";
                    case EStatus.eValid:
                        return "Ready";
                    case EStatus.eStored:
                        return "Saved";
                    case EStatus.eInvalid:
                        return "Error";
                    case EStatus.eDeleted:
                        return "Deleted";
                }
                return "<unknown>";
            }
            /// <summary>
            /// The seven strings match the column order in InitializeComponent: date, time, action,
            /// employee, site, post, status. Invalid rows show their Error text in the status
            /// column instead of "Error".
            /// </summary>
            public override void UpdateItems()
            {
                string statStr = StatusString(Status);
                if(Status == EStatus.eInvalid) { statStr = Error; }
                string[] items = { Date.ToShortDateString(), Date.ToString("HH:mm"), TimeClock.Action(Action),
                    EmployeeName, SiteName, PostName, statStr };
                SetItems(items);
                switch (Status)
                {
                    case EStatus.eUnknown:
                        BackColor = Color.White;
                        ForeColor = Color.Orange;
                        break;
                    case EStatus.eValid:
                        BackColor = Color.White;
                        // Ready rows are dark blue for clock-in and clock-out, and dark gray for
                        // any other action.
                        switch (Action)
                        {
                            case TimeClock.EAction.eClockIn:
                            case TimeClock.EAction.eClockOut:
                                ForeColor = Color.DarkBlue;
                                break;
                            default:
                                ForeColor = Color.DarkGray;
                                break;
                        }
                        break;
                    case EStatus.eStored:
                        BackColor = Color.White;
                        ForeColor = Color.Green;
                        break;
                    case EStatus.eInvalid:
                        BackColor = Color.Salmon;
                        ForeColor = Color.Black;
                        break;
                    case EStatus.eDeleted:
                        BackColor = Color.White;
                        ForeColor = Color.Red;
                        break;
                }
            }
        }

        #endregion
        #region required code

        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ColumnHeader ch_Time;
        private ToolStripContainer toolStripContainer1;
        private ListView lv_Entries;
        private ColumnHeader ch_Date;
        private ColumnHeader ch_Action;
        private ColumnHeader ch_Employee;
        private ColumnHeader ch_Site;
        private ColumnHeader ch_Post;
        private ToolStrip toolStrip1;
        private ToolStripButton b_EditDate;
        private ToolStripButton b_Accept;
        private ToolStripButton b_Cancel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton b_Delete;
        private ToolStripButton b_EditSite;
        private ToolStripSeparator toolStripSeparator2;
        private ContextMenuStrip cm_Entries;
        private ToolStripMenuItem mi_EditDate;
        private ToolStripMenuItem mi_DelEntry;
        private ToolStripMenuItem mi_EditSite;
        private ToolStripSeparator toolStripMenuItem1;
        private ColumnHeader ch_Status;
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            // Only components held by the components container are disposed here; base.Dispose
            // handles the form's controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. Texts, sizes and icons come from the form's resources through
        /// ApplyResources, and the Click handlers of the toolbar buttons and menu items are wired
        /// here to the matching Do methods.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcTimeCards));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.lv_Entries = new System.Windows.Forms.ListView();
            this.ch_Date = new System.Windows.Forms.ColumnHeader();
            this.ch_Time = new System.Windows.Forms.ColumnHeader();
            this.ch_Action = new System.Windows.Forms.ColumnHeader();
            this.ch_Employee = new System.Windows.Forms.ColumnHeader();
            this.ch_Site = new System.Windows.Forms.ColumnHeader();
            this.ch_Post = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_Accept = new System.Windows.Forms.ToolStripButton();
            this.b_Cancel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Delete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_EditDate = new System.Windows.Forms.ToolStripButton();
            this.b_EditSite = new System.Windows.Forms.ToolStripButton();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.cm_Entries = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_EditDate = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EditSite = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_DelEntry = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.cm_Entries.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Entries);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // lv_Entries
            // 
            resources.ApplyResources(this.lv_Entries, "lv_Entries");
            this.lv_Entries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Date,
            this.ch_Time,
            this.ch_Action,
            this.ch_Employee,
            this.ch_Site,
            this.ch_Post,
            this.ch_Status});
            this.lv_Entries.FullRowSelect = true;
            this.lv_Entries.GridLines = true;
            this.lv_Entries.Name = "lv_Entries";
            this.lv_Entries.UseCompatibleStateImageBehavior = false;
            this.lv_Entries.View = System.Windows.Forms.View.Details;
            // 
            // ch_Date
            // 
            resources.ApplyResources(this.ch_Date, "ch_Date");
            // 
            // ch_Time
            // 
            resources.ApplyResources(this.ch_Time, "ch_Time");
            // 
            // ch_Action
            // 
            resources.ApplyResources(this.ch_Action, "ch_Action");
            // 
            // ch_Employee
            // 
            resources.ApplyResources(this.ch_Employee, "ch_Employee");
            // 
            // ch_Site
            // 
            resources.ApplyResources(this.ch_Site, "ch_Site");
            // 
            // ch_Post
            // 
            resources.ApplyResources(this.ch_Post, "ch_Post");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Accept,
            this.b_Cancel,
            this.toolStripSeparator1,
            this.b_Delete,
            this.toolStripSeparator2,
            this.b_EditDate,
            this.b_EditSite});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_Accept
            // 
            resources.ApplyResources(this.b_Accept, "b_Accept");
            this.b_Accept.Name = "b_Accept";
            this.b_Accept.Click += new System.EventHandler(this.b_Accept_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // b_Delete
            // 
            resources.ApplyResources(this.b_Delete, "b_Delete");
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // b_EditDate
            // 
            resources.ApplyResources(this.b_EditDate, "b_EditDate");
            this.b_EditDate.Name = "b_EditDate";
            this.b_EditDate.Click += new System.EventHandler(this.b_EditDate_Click);
            // 
            // b_EditSite
            // 
            resources.ApplyResources(this.b_EditSite, "b_EditSite");
            this.b_EditSite.Name = "b_EditSite";
            this.b_EditSite.Click += new System.EventHandler(this.b_EditSite_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // cm_Entries
            // 
            resources.ApplyResources(this.cm_Entries, "cm_Entries");
            this.cm_Entries.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_EditDate,
            this.mi_EditSite,
            this.toolStripMenuItem1,
            this.mi_DelEntry});
            this.cm_Entries.Name = "cm_Entries";
            // 
            // mi_EditDate
            // 
            resources.ApplyResources(this.mi_EditDate, "mi_EditDate");
            this.mi_EditDate.Name = "mi_EditDate";
            this.mi_EditDate.Click += new System.EventHandler(this.mi_EditDate_Click);
            // 
            // mi_EditSite
            // 
            resources.ApplyResources(this.mi_EditSite, "mi_EditSite");
            this.mi_EditSite.Name = "mi_EditSite";
            this.mi_EditSite.Click += new System.EventHandler(this.mi_EditSite_Click);
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // mi_DelEntry
            // 
            resources.ApplyResources(this.mi_DelEntry, "mi_DelEntry");
            this.mi_DelEntry.Name = "mi_DelEntry";
            this.mi_DelEntry.Click += new System.EventHandler(this.mi_DelEntry_Click);
            // 
            // ProcTimeCards
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProcTimeCards";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ProcTimeCards_Load);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.cm_Entries.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
