/*
 * Runs the patron tool window. Nine Shift+F1 to Shift+F9 slots each bind a set of controls to a
 * list of phone numbers or names. Pressing a slot's key starts a notification process, and the
 * ten-second process timer walks it, texting the next usable person each time that process falls
 * due. LoadPeople turns the slot text into PatronPerson records, completes them from the employee
 * tables, and marks them stopped, on leave, busy or off site; the rotation skips people by these
 * flags. Three message boxes take saved messages from lv_Defaults, by hand or by a 15-second
 * timer, and UpdatePatronWindow pushes their combined text to PatronWindow. Changing the language
 * combo records every box under the old language before loading the new one.
 */
using HQ.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace HQ.Patron
{
    public partial class PatronController : Form
    {
        /// <summary>
        /// The one live controller. ActivateController sets it and PatronController_FormClosed
        /// clears it, so activating after a close builds a fresh form, with people and messages
        /// loaded again from the database.
        /// </summary>
        protected static PatronController sController = null;

        /// <summary>
        /// Builds the controller only on the first call and reuses it afterwards. Every call shows
        /// it and brings it to the front. ShowPatronWindow toggles when the patron window already
        /// exists, so passing true while that window is visible hides it.
        /// </summary>
        public static void ActivateController(ConnMgr inConnMgr, bool inShowPatronWindow = false)
        {
            if (sController == null)
                sController = new PatronController(inConnMgr);
            sController.Show();
            sController.BringToFront();
            if (inShowPatronWindow)
                sController.ShowPatronWindow();
        }

        /// <summary>
        /// False while no controller exists. Otherwise it reports IsActive, which is true only
        /// while the patron window has been created and is visible.
        /// </summary>
        public static bool IsPatronActive
        {
            get
            {
                if (sController == null)
                    return false;
                return sController.IsActive;
            }
        }

        /// <summary>
        /// One shortcut slot. It keeps references to the slot's controls rather than their text, so
        /// every read sees what the form shows at that moment. DefMenuText and DefPurpose hold the
        /// database-language text while the boxes may be showing a translation.
        /// </summary>
        public class PatronMenuItem
        {
            public Keys Key { get; set; }
            public string Button { get; set; }
            public CheckBox Active { get; set; }
            public TextBox Purpose { get; set; }
            public TextBox SMS { get; set; }
            public CheckBox ShowInMenu { get; set; }
            public CheckBox SingleShot { get; set; }
            public TextBox MenuText { get; set; }
            public string DefMenuText { get; set; }
            public string DefPurpose { get; set; }
            /// <summary>
            /// Sound bytes from the slot's database row. When this is null, PlayNoticeSound falls
            /// back to the audio of the messages in the middle, top and lower boxes, in that order.
            /// </summary>
            public byte[] Audio { get; set; }

            /// <summary>
            /// Both translation lists stay null until SetupMenuItems loads a translation or
            /// RecordCurrentValue records one, so every reader checks for null before looping.
            /// </summary>
            public List<CTranslation> Trans_Purpose { get; set; }
            public List<CTranslation> Trans_MenuText { get; set; }

            /// <summary>
            /// Rotation order for this slot, rebuilt by LoadPeople and reordered by
            /// PatronProcess_Update after a process ends. A person matched by name can sit in
            /// several slots' lists.
            /// </summary>
            public List<PatronController.PatronPerson> People { get; set; } = new List<PatronController.PatronPerson>();
            public PatronMenuItem() { }
        }

        /// <summary>
        /// One recipient. It comes either from a numeric entry in a slot's SMS box or from a name
        /// entry that matches an existing person; AltName keeps the slot's purpose text with its
        /// flag prefixes stripped.
        /// </summary>
        public class PatronPerson
        {
            public string Name { get; set; }
            public string AltName { get; set; }
            /// <summary>
            /// Worked cases: not busy, not stopped, not on leave, with every slot checked and
            /// OnSite null gives true; the same person with OnSite false gives false. OnSite only
            /// matters once the other checks pass.
            /// </summary>
            public bool Active
            {
                get
                {
                    bool res = !Busy && !Stopped && !OnLeave && MenuIsActive;
                    if (res)
                    {
                        if (OnSite.HasValue)
                            res = OnSite.Value;
                    }
                    return res;
                }
            }
            /// <summary>
            /// Null means no assignment row decided presence today. CheckAssignments resets it to
            /// null and then sets it from the schedule, so a person with no schedule rows keeps
            /// null and stays usable.
            /// </summary>
            public bool? OnSite { get; set; } = null;
            /// <summary>
            /// Set during the non-home pass of CheckAssignment. A person who has a non-home row
            /// today but ends the pass undecided gets OnSite false.
            /// </summary>
            public bool HasLocation { get; set; } = false;
            public bool Busy { get; set; }
            public bool OnLeave { get; set; }
            public bool Stopped { get; set; }
            /// <summary>
            /// AlwaysLast and AlwaysInclude come from leading "*" characters on a number or on the
            /// slot's purpose text. AlwaysInclude makes CheckAssignment skip the person, and
            /// AlwaysLast keeps PatronProcess_Update from moving anyone behind them.
            /// </summary>
            public bool AlwaysLast { get; set; }
            public bool AlwaysInclude { get; set; }
            /// <summary>
            /// Incremented once per SMS round sent to this person by CheckProcesses.
            /// </summary>
            public int Notices { get; set; }

            public PrimaryKey UserKey { get; set; }
            public PrimaryKey EmployeeKey { get; set; }
            /// <summary>
            /// The first entry is the stripped number that LoadPeople compares against database
            /// rows. Merging duplicates appends the other people's numbers, and CheckProcesses
            /// texts every entry.
            /// </summary>
            public List<string> PhoneNumbers { get; set; } = new List<string>();

            public List<PatronMenuItem> MenuItems { get; set; } = new List<PatronMenuItem>();

            /// <summary>
            /// All on an empty list yields true, so a person linked to no slot passes this part of
            /// Active.
            /// </summary>
            public bool MenuIsActive
            {
                get
                {
                    return MenuItems.All(m => m.Active.Checked);
                }
            }
        }

        /// <summary>
        /// Null until the first combo selection. cb_Lang_SelectedIndexChanged treats null as
        /// "nothing to record yet".
        /// </summary>
        protected CLang CurrentLang { get; set; }
        /// <summary>
        /// Filled at indexes 0 to 8 by SetupMenuItems; KeyDown, ShowMenu and the checkbox and text
        /// handlers index it directly.
        /// </summary>
        protected PatronMenuItem[] mMenuItems = new PatronMenuItem[kMaxMenuItems];
        private const int kMaxMenuItems = 9;

        /// <summary>
        /// Every person built by LoadPeople, with one entry per employee once duplicates are
        /// merged.
        /// </summary>
        protected List<PatronPerson> mPeople { get; set; } = new List<PatronPerson>();
        /// <summary>
        /// Running notification processes. Adds, removes and the CheckProcesses walk all lock this
        /// list.
        /// </summary>
        protected List<PatronProcesses.PatronProcess> mActiveProcesses { get; set; } = new List<PatronProcesses.PatronProcess>();

        protected ConnMgr mConnMgr = null;
        /// <summary>
        /// Time of the last key-triggered send. PatronController_KeyDown ignores every key for two
        /// seconds after it.
        /// </summary>
        protected DateTime? mLastSend = null;
        /// <summary>
        /// Drives the automatic start and stop of messages. SetupDefaults creates it only when some
        /// message has a pending start or an end time.
        /// </summary>
        protected System.Windows.Forms.Timer mTimer = null;
        /// <summary>
        /// Fires every ten seconds. LoadPeople and CheckProcesses stop it while they run and start
        /// it again when they finish, so a slow database pass cannot overlap the next tick.
        /// </summary>
        protected System.Windows.Forms.Timer mProcessTimer = null;
        protected PatronProcesses mProcessesWindow = null;
        protected PatronWindow mWindow = null;
        /// <summary>
        /// Set by MenuText_TextChanged and cleared by LoadPeople. While it is set, ticks only wait
        /// for mReloadPeopleDelay to pass and skip CheckProcesses.
        /// </summary>
        private bool mReloadPeople = false;
        private DateTime? mReloadPeopleDelay = null;
        /// <summary>
        /// True only inside cb_Lang_SelectedIndexChanged, so UpdateMenu does not record text that
        /// the language switch itself writes into the menu boxes.
        /// </summary>
        private bool mChangingLang = false;

        /// <summary>
        /// Values read from patron_cmds.Command. CheckStopRequests turns eStart into Stopped false
        /// and eStop into Stopped true.
        /// </summary>
        public enum EPatronCmds
        {
            eStart = 1,
            eStop = 2
        }

        /// <summary>
        /// Order matters here. Languages load first because SetupMenuItems and SetupDefaults loop
        /// over cb_Lang's items to fetch translations. The slots must exist before LoadPeople reads
        /// their SMS and purpose boxes. LoadPeople also starts the process timer.
        /// </summary>
        public PatronController(ConnMgr inConnMgr)
        {
            InitializeComponent();
            new StringSorter(lv_Defaults, 0, true);

            // Connect to DB
            mConnMgr = inConnMgr;

            // Setup Processing Timer
            mProcessTimer = new System.Windows.Forms.Timer();
            mProcessTimer.Tick += MProcessTimer_Tick;
            // Ten seconds between ticks. MenuText_TextChanged derives its reload delay from this
            // value (10000 / 1000 - 1 = 9 seconds).
            mProcessTimer.Interval = 10000;

            LoadLanguages();
            SetupMenuItems();
            LoadPeople();

            KeyPreview = true;
            // The handler is attached to this form, to the main form and later to the processes
            // window, each with KeyPreview on. Shortcuts therefore work while any of them has
            // focus. FormClosed detaches it from the main form.
            KeyDown += PatronController_KeyDown;
            MainForm.sMainForm.KeyPreview = true;
            MainForm.sMainForm.KeyDown += PatronController_KeyDown;
            // A missing setting reads as eHide, so the box starts unchecked. Checking it here
            // raises CheckedChanged, which writes the same value straight back.
            c_AutoShow.Checked = (Settings.EValue.eShow == Settings.GetSetting(mConnMgr, "SHOW PATRON MANAGER", Settings.EValue.eHide));

            SetupDefaults();
        }

        /// <summary>
        /// True only when the patron window exists and is visible; hidden or never-built windows
        /// give false.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // Is the window visible?
                if (mWindow != null)
                {
                    if (mWindow.Visible)
                        return true;
                }
                return false;
            }
        }

        // Languages
        private void LoadLanguages()
        {
            // With no languages the combo keeps no selection, CurrentLang stays null, and no
            // translations are loaded anywhere.
            List<LangItem> langs = LangItem.GetLanguages(mConnMgr);
            if (langs == null || langs.Count == 0)
                return;

            cb_Lang.Items.Clear();
            foreach (LangItem lang in langs)
            {
                cb_Lang.Items.Add(lang);
                // Selecting the default raises cb_Lang_SelectedIndexChanged. It must stay harmless
                // at this point because the slots are not built yet, and the handler skips the
                // switch because CurrentLang is still null.
                if (lang.Lang == CLang.Default)
                    cb_Lang.SelectedItem = lang;
            }
        }

        /// <summary>
        /// Rebuilds every person from the slot text and the database, then applies leave, weekend,
        /// assignment and stop-request flags. Runs from the constructor and from the timer after
        /// slot edits.
        /// </summary>
        private void LoadPeople()
        {
            // Reset the load people flag
            mReloadPeople = false;
            mReloadPeopleDelay = null;
            // Setting slot text during SetupMenuItems raises MenuText_TextChanged and marks a
            // reload. Clearing the flag here discards that request, since this call already does
            // the work.
            mProcessTimer.Stop();

            mPeople.Clear();

            // For each menu item
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (PatronMenuItem mi in mMenuItems)
            {
                mi.People.Clear();

                // For each SMS number
                string[] numbers = mi.SMS.Text.Split(',');
                foreach (string number in numbers)
                {
                    string num = number;
                    bool ai = false;    // always include
                    bool al = false;    // always last
                    // check flags
                    if (num.StartsWith("*"))
                    {
                        num = num[1..];
                        ai = true;
                    }
                    if (num.StartsWith("*"))
                    {
                        num = num[1..];
                        al = true;
                    }
                    // if they have a number (an empty slot has none)
                    if (num.Length > 0 && num.All(c => Char.IsNumber(c)))
                    {
                        // Setup person record
                        PatronPerson pp = new PatronPerson();
                        // Both names start as the slot's purpose text. Name is replaced by the
                        // employee's name when the number is found, and AltName keeps the purpose
                        // for flag parsing and name matching.
                        pp.AltName = pp.Name = mi.Purpose.Text;
                        pp.PhoneNumbers.Add(PhoneNumFilter.Strip(num));
                        pp.AlwaysLast = al;
                        pp.AlwaysInclude = ai;
                        mi.People.Add(pp);
                        mPeople.Add(pp);

                        // Get SQL where clause
                        if (first)
                            first = false;
                        else
                            sb.Append(",");
                        // The stripped numbers form the SQL IN list. With no numbers at all the
                        // list becomes NULL and the query returns no rows.
                        sb.Append(pp.PhoneNumbers[0]);
                    }
                }
            }

            // Complete their info
            string cmd = "SELECT employees.PK_Index, users.PK_Index AS UserKey, FirstName, LastName, Number" +
                        " FROM phonenums" +
                        " INNER JOIN employees ON phonenums.FK_Employees=employees.PK_Index" +
                        " LEFT JOIN users ON users.FK_Employees=employees.PK_Index" +
                        " WHERE users.Active=@Active AND phonenums.Number IN (" + (sb.Length > 0 ? sb.ToString() : "NULL") + ")";
            // Only numbers belonging to employees whose user row is active come back, so other
            // numbers leave their person without keys.
            Query q = new Query(mConnMgr, cmd, "phonenums");
            q.AddInputParameter("@Active", true);
            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow dr in dt.Rows)
            {
                string num = PhoneNumFilter.Strip(dr["Number"] as string);
                foreach (PatronPerson p in mPeople)
                {
                    // Only the first number is compared. Every person whose number matches the row
                    // takes its employee key, user key and full name.
                    if (p.PhoneNumbers.Count > 0 && p.PhoneNumbers[0] == num)
                    {
                        p.UserKey = new PrimaryKey(dr, "UserKey");
                        p.EmployeeKey = new PrimaryKey(dr, "PK_Index");
                        p.Name = $"{dr["FirstName"]} {dr["LastName"]}";
                    }
                }
            }

            // Remove Duplicates
            for (int i = 0; i < mPeople.Count; ++i)
            {
                PatronPerson p = mPeople[i];
                if (p.EmployeeKey != null)
                {
                    for (int o = i + 1; o < mPeople.Count; ++o)
                    {
                        PatronPerson p2 = mPeople[o];
                        if (p.EmployeeKey == p2.EmployeeKey)
                        {
                            p.PhoneNumbers.AddRange(p2.PhoneNumbers);
                            mPeople.RemoveAt(o);
                            --o;
                        }
                    }
                }
            }

            // Check Name for Flags
            foreach (PatronPerson p in mPeople)
            {
                if (p.AltName.StartsWith("*"))
                {
                    p.AltName = p.AltName[1..];
                    p.AlwaysInclude = true;
                }
                if (p.AltName.StartsWith("*"))
                {
                    p.AltName = p.AltName[1..];
                    p.AlwaysLast = true;
                }
                if (p.AltName.StartsWith("-"))
                {
                    p.AltName = p.AltName[1..];
                    p.Stopped = true;
                }
            }

            // Do alt name checks
            foreach (PatronMenuItem mi in mMenuItems)
            {
                // For each SMS number
                string[] numbers = mi.SMS.Text.Split(',');
                foreach (string number in numbers)
                {
                    // Empty entries count as all digits because All is true on an empty string, so
                    // they are skipped here as well.
                    if (!number.All(c => Char.IsNumber(c)))
                    {
                        foreach (PatronPerson p in mPeople)
                        {
                            if (p.Name == number || p.AltName == number)
                            {
                                mi.People.Add(p);
                                break; // can only have one match
                            }
                        }
                    }
                }
            }

            // Create people's menu items
            foreach (PatronMenuItem mi in mMenuItems)
            {
                foreach (PatronPerson p in mi.People)
                    p.MenuItems.Add(mi);
            }

            // Check which are leaving
            string keyList = EmployeeKeyList();
            // Any leave row covering today stops the person. A patron_cmds eStart for today can
            // still undo this, since CheckStopRequests runs last.
            cmd = "SELECT FK_Employees FROM leaves WHERE FK_Employees IN " + keyList +
                " AND StartDate<=@TODAY AND EndDate>@TODAY";
            q = new Query(mConnMgr, cmd, "leaves");
            q.AddInputParameter("@TODAY", DateTime.Today);
            DataTable leaves = q.Run();
            q.Close();
            foreach (System.Data.DataRow dr in leaves.Rows)
            {
                PrimaryKey key = new PrimaryKey(dr, "FK_Employees");
                foreach (PatronPerson person in mPeople)
                {
                    if (person.EmployeeKey == key)
                    {
                        person.Stopped = true;
                        break;
                    }
                }
            }

            // Stop employees on weekends
            if (DateTime.Today.DayOfWeek == DayOfWeek.Saturday || DateTime.Today.DayOfWeek == DayOfWeek.Sunday)
            {
                foreach (PatronPerson p in mPeople)
                {
                    if (p.EmployeeKey != null)
                        p.Stopped = true;
                }
            }

            // Check for any assignments
            CheckLeaves();
            // The stop-request pass runs after leaves, weekends and assignments, so an explicit
            // start command for today overrides the stops set above.
            CheckAssignments();
            CheckStopRequests();

            // Timer restarts only after the people list is complete, so ticks never see a
            // half-built list.
            mProcessTimer.Start();
        }

        /// <summary>
        /// Builds "(k1,k2,...)" from the employee keys for SQL IN clauses; people without an
        /// employee key are left out.
        /// </summary>
        private string EmployeeKeyList()
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (PatronPerson person in mPeople)
            {
                if (person.EmployeeKey != null)
                {
                    if (first)
                        first = false;
                    else
                        sb.Append(",");
                    sb.Append(person.EmployeeKey.Index.ToString());
                }
            }

            // With no employee among the people the list is (NULL), which matches no row.
            return sb.Length > 0 ? $"({sb.ToString()})" : "(NULL)";
        }

        private void CheckStopRequests()
        {
            string keyList = EmployeeKeyList();
            // Reads today's start and stop commands. The query has no ORDER BY, so when one person
            // has several commands the last row read decides. CheckProcesses also calls this
            // before each pass.
            string cmd = "SELECT FK_Employees, Command FROM patron_cmds WHERE FK_Employees IN " + keyList +
                " AND DATE(RelevantDate)=@TODAY";
            Query q = new Query(mConnMgr, cmd, "employees");
            q.AddInputParameter("@TODAY", DateTime.Today);
            DataTable hits = q.Run();
            q.Close();

            foreach (DataRow dr in hits.Rows)
            {
                PrimaryKey key = new PrimaryKey(dr, "FK_Employees");
                // Unboxes through Byte, so the Command column must arrive as a byte value; any
                // other boxed type throws InvalidCastException.
                EPatronCmds sc = (EPatronCmds)(Byte)dr["Command"];

                foreach (PatronPerson pp in mPeople)
                {
                    if (pp.EmployeeKey == key)
                    {
                        switch (sc)
                        {
                            case EPatronCmds.eStart:
                                pp.Stopped = false;
                                break;

                            case EPatronCmds.eStop:
                                pp.Stopped = true;
                                break;
                        }
                        break;
                    }
                }
            }
        }

        private void CheckLeaves()
        {
            string keyList = EmployeeKeyList();
            // Finds leave rows for today whose Status is below the eApproved value, with a null
            // EndDate treated as open-ended. Matching people get OnLeave, which only a fresh
            // LoadPeople clears.
            string cmd = "SELECT FK_Employees, Status FROM leaves WHERE leaves.FK_Employees IN " + keyList +
                "     AND Status<@Status" +
                "     AND DATE(StartDate)<=@TODAY AND (EndDate IS NULL OR DATE(EndDate)>=@TODAY)";
            Query q = new Query(mConnMgr, cmd, "employees");
            q.AddInputParameter("@TODAY", DateTime.Today);
            q.AddInputParameter("@Status", (long)HQ.Leave.EStatus.eApproved);
            DataTable hits = q.Run();
            q.Close();

            foreach (DataRow dr in hits.Rows)
            {
                PrimaryKey key = new PrimaryKey(dr, "FK_Employees");

                foreach (PatronPerson pp in mPeople)
                {
                    if (pp.EmployeeKey == key)
                    {
                        pp.OnLeave = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Decides OnSite for every person from today's examiner schedule rows, which are ordered
        /// by employee with the newest start first. Non-home rows are applied first. People with a
        /// location but no decision are then marked off site, and home rows apply last, only to
        /// people left without a location.
        /// </summary>
        private void CheckAssignments()
        {
            string keyList = EmployeeKeyList();
            string cmd = "SELECT testexaminers.FK_Employees, Start, End, loc_scheduled.FO_Location, loc_scheduled.FK_Location, loc_scheduled.Options" +
                " FROM employees" +
                " INNER JOIN testexaminers ON testexaminers.FK_Employees=employees.PK_Index" +
                " INNER JOIN loc_scheduled ON testexaminers.PK_Index=loc_scheduled.FK_Examiner" +
                " WHERE employees.PK_Index IN " + keyList +
                " AND DATE(Start)<=@TODAY AND (End IS NULL OR DATE(End)>=@TODAY)" +
                " ORDER BY employees.PK_Index, Start DESC, End DESC";
            Query q = new Query(mConnMgr, cmd, "employees");
            q.AddInputParameter("@TODAY", DateTime.Today);
            DataTable hits = q.Run();
            q.Close();

            // Get Interested Locations
            string[] locs = mConnMgr.ReadMachineSetting("PATRON_SITES", "524,1798").Split(',');
            int[] curlocs = new int[locs.Length];
            for (int i = 0; i < locs.Length; ++i)
                curlocs[i] = Int32.Parse(locs[i]);

            // Clears last run's decisions so a person whose schedule ended since then goes back to
            // undecided.
            foreach (PatronController.PatronPerson pp in mPeople)
            {
                pp.HasLocation = false;
                pp.OnSite = null;
            }

            // Must run before either CheckAssignment pass, because it rewrites the Start and End
            // of home rows in the table those passes read.
            MapAvailability(hits, keyList);

            CheckAssignment(hits, curlocs, false);

            // Make sure those that don't have a place are marked as not at a site
            foreach (PatronController.PatronPerson pp in mPeople)
            {
                if (pp.HasLocation)
                {
                    if (pp.OnSite == null)
                        pp.OnSite = false;
                }
            }

            CheckAssignment(hits, curlocs, true);
        }

        /// <summary>
        /// For each employee, takes the newest availability row that falls on today's weekday and
        /// rewrites every home row of theirs to span the gap between two blocks. For example,
        /// blocks 8-12 and 13-17 turn into a window from 12:00 to 13:00 today.
        /// </summary>
        private void MapAvailability(DataTable dt2, string empkey)
        {
            DateTime dateToday = DateTime.Today;

            string cmd = "SELECT Date, Start1, End1, Start2, End2, FK_Employees" +
                        " FROM sch_availability" +
                        " WHERE FK_Employees IN " + empkey +
                        "    AND Date<=DATE(@TODAY)" +
                        " ORDER BY Date DESC, PK_Index DESC";
            Query q = new Query(mConnMgr, cmd, "sch_availability");
            q.AddInputParameter("@TODAY", dateToday);
            DataTable hits = q.Run();
            q.Close();

            List<long> found = new List<long>();
            foreach (DataRow dr in hits.Rows)
            {
                // Stops early once every person has been mapped, since each employee is mapped at
                // most once.
                if (found.Count == this.mPeople.Count)
                    break;

                DateTime date = (dr["Date"] as DateTime?).Value;
                if (date.DayOfWeek == dateToday.DayOfWeek)
                {
                    PrimaryKey key = new PrimaryKey(dr, "FK_Employees");
                    foreach (DataRow dr2 in dt2.Rows)
                    {
                        ExaminerLocation.LocationInfo.EOptions options = (ExaminerLocation.LocationInfo.EOptions)((int)dr2["Options"]);
                        if (options.HasFlag(ExaminerLocation.LocationInfo.EOptions.eHome))
                        {
                            if (key == (long)dr2["FK_Employees"])
                            {
                                if (!found.Contains(key.Index))
                                {
                                    float start1 = 0.0f;
                                    float end1 = 0.0f;
                                    float start2 = 0.0f;
                                    float end2 = 0.0f;
                                    if (!dr.IsNull("Start1") && !dr.IsNull("End1"))
                                    {
                                        // Casts unbox to float, so these columns must arrive as
                                        // single-precision values.
                                        start1 = (float)dr["Start1"];
                                        end1 = (float)dr["End1"];
                                    }
                                    if (!dr.IsNull("Start2") && !dr.IsNull("End2"))
                                    {
                                        start2 = (float)dr["Start2"];
                                        end2 = (float)dr["End2"];
                                    }
                                    // Puts the earlier block first. With only a first block of
                                    // 8-12 present, the second block is 0-0, the swap runs, and
                                    // the window becomes midnight to 08:00.
                                    if (start1 > start2)
                                    {
                                        float f;
                                        float f2;
                                        f = start1;
                                        f2 = end1;
                                        start1 = start2;
                                        end1 = end2;
                                        start2 = f;
                                        end2 = f2;
                                    }
                                    dr2["Start"] = dateToday.AddHours(end1);
                                    dr2["End"] = dateToday.AddHours(start2);
                                    // Marks the employee as mapped, so older availability rows for
                                    // them change nothing.
                                    found.Add((long)dr["FK_Employees"]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs over the schedule rows whose home flag equals inCheckHome. For each matching person
        /// not flagged AlwaysInclude, the first row that reaches the presence test decides OnSite
        /// for this pass. The home pass skips people who already have a location.
        /// </summary>
        private void CheckAssignment(DataTable dt2, int[] curlocs, bool inCheckHome)
        {
            foreach (DataRow dr2 in dt2.Rows)
            {
                ExaminerLocation.LocationInfo.EOptions options = (ExaminerLocation.LocationInfo.EOptions)((int)dr2["Options"]);
                if (options.HasFlag(ExaminerLocation.LocationInfo.EOptions.eHome) == inCheckHome)
                {
                    PrimaryKey key = new PrimaryKey(dr2, "FK_Location");
                    DateTime start = (dr2["Start"] as DateTime?).Value;
                    DateTime? end = ((dr2.IsNull("End") == false) ? (dr2["End"] as DateTime?) : null);
                    PrimaryKey key3 = new PrimaryKey(dr2, "FK_Employees");

                    foreach (PatronPerson pp in mPeople)
                    {
                        if (pp.EmployeeKey == key3)
                        {
                            if (!pp.AlwaysInclude /*do not need to check*/)
                            {
                                if (!inCheckHome || !pp.HasLocation)
                                {
                                    if (!inCheckHome)
                                        pp.HasLocation = true;

                                    // Presence window for this row: from Start until End, or with
                                    // no end when End is null; the test uses the current clock.
                                    bool shouldbeThere = (DateTime.Now >= start && (end.HasValue == false || DateTime.Now <= end.Value));
                                    bool atSite = false;

                                    foreach (int site in curlocs)
                                    {
                                        if (key == site)
                                        {
                                            atSite = true;
                                            // A person already confirmed on site keeps true, so a
                                            // later row cannot turn them off. An earlier false can
                                            // still become true, for example when a morning row at
                                            // a listed site has passed but an afternoon row at one
                                            // is current.
                                            if (pp.OnSite.HasValue)
                                            {
                                                if (pp.OnSite.Value == true)
                                                    break;  // previously checked
                                            }

                                            pp.OnSite = shouldbeThere;
                                            break;
                                        }
                                    }

                                    // A row at a listed site, or one outside its time window, has
                                    // finished its work. Otherwise the person is due now at an
                                    // unlisted location.
                                    if (atSite || !shouldbeThere)
                                        break;

                                    if (pp.OnSite.HasValue)
                                        break;  // once false it must be one of the directly confirmed ones

                                    // Due elsewhere right now: an undecided person is marked off
                                    // site. A value already set by an earlier row is left alone by
                                    // the test above.
                                    pp.OnSite = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes Busy for every person from test series that are not review-complete, belong
        /// to today and were modified within the idle window. CheckProcesses runs this before each
        /// pass so the rotation skips people mid-test.
        /// </summary>
        private void CheckExaminerStatus()
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (PatronPerson person in mPeople)
            {
                person.Busy = false;
                if (person.EmployeeKey != null)
                {
                    if (first)
                        first = false;
                    else
                        sb.Append(",");
                    sb.Append(person.EmployeeKey.Index.ToString());
                }
            }

            // PATRON_IDLE_HOURS is parsed as a float, so 1.5 means test series modified in the
            // last 90 minutes count.
            float idleHours = float.Parse(mConnMgr.GetServerValue("PATRON_IDLE_HOURS", "1.5", false));

            string cmd = "SELECT testseries.PK_Index, Locked, testexaminers.FK_Employees" +
                        " FROM testseries" +
                        " INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND testresults.ParentTest IS NULL" +
                        " INNER JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index" +
                        " LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index" +
                        " WHERE ReviewComplete=@ReviewComplete" +
                        "    AND (DATE(TestDate)=DATE(@TODAY) OR DATE(sch_polygraph.DateTime)=DATE(@TODAY))" +
                        "    AND testseries.PK_Modified>=@IdleTime" +
                        $"   AND testexaminers.FK_Employees IN ({sb})";
            Query q = new Query(mConnMgr, cmd, "testseries");
            q.AddInputParameter("@ReviewComplete", false);
            q.AddInputParameter("@TODAY", DateTime.Today);
            q.AddInputParameter("@IdleTime", DateTime.Now.AddHours(-idleHours));
            q.AddInputParameter("@Complete", (long)Tests.ELockStatus.eComplete);
            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow dr in dt.Rows)
            {
                PrimaryKey key = new PrimaryKey(dr, "FK_Employees");
                // Locked must box a long before the int conversion. Busy needs eInProgress with
                // none of complete, cancelled or voided.
                Tests.ELockStatus status = (Tests.ELockStatus)((int)(long)dr["Locked"]);

                foreach (PatronPerson pp in mPeople)
                {
                    if (pp.EmployeeKey == key)
                    {
                        // Once any row marks the person busy, later rows for them are skipped, so
                        // one in-progress test is enough.
                        if (pp.Busy)
                            break;
                        else
                            pp.Busy = (status.HasFlag(Tests.ELockStatus.eInProgress) &&
                                        !status.HasFlag(Tests.ELockStatus.eComplete) &&
                                        !status.HasFlag(Tests.ELockStatus.eCancelled) &&
                                        !status.HasFlag(Tests.ELockStatus.eVoided));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles pressing of keys when window is displayed and not used.
        /// </summary>
        private void PatronController_KeyDown(object sender, KeyEventArgs e)
        {
            // Debounce: within two seconds of a send every key is ignored and left unhandled. For
            // example, a send at 10:00:00 blocks keys until 10:00:02.
            if (mLastSend.HasValue)
            {
                if (mLastSend.Value > DateTime.Now.AddSeconds(-2))
                    return;
            }

            for (int i = 0; i < kMaxMenuItems; ++i)
            {
                PatronMenuItem mi = mMenuItems[i];
                // Matches the whole key combination, so Shift+F1 fires slot one but Ctrl+Shift+F1
                // does not.
                if (mi != null && e.KeyData == mi.Key)
                {
                    e.Handled = true;
                    // A slot that is unchecked or has an empty SMS box swallows its key without
                    // sending anything.
                    if (mi.Active.Checked && mi.SMS.Text.Length > 0)
                    {
                        // Stops ticks while the process is assembled. CheckProcesses at the end of
                        // this handler starts the timer again.
                        mProcessTimer.Stop();   // process once set-up

                        // Prepare notification
                        string purpose = mi.Purpose.Text;
                        // The "!" test runs on the raw purpose. All stars are stripped before any
                        // "!", so "*!Help" becomes "Help" but does not turn on single shot through
                        // the prefix.
                        bool ss = mi.SingleShot.Checked || purpose.StartsWith("!");
                        while (purpose.StartsWith("*"))
                            purpose = purpose[1..];
                        while (purpose.StartsWith("!"))
                            purpose = purpose[1..];

                        // Translations
                        if (CLang.Default != CLang.DefaultDB)
                        {
                            // lookup first
                            if (mi.Trans_Purpose != null)
                            {
                                // Overwrite
                                foreach (CTranslation tran in mi.Trans_Purpose)
                                {
                                    if (tran.Language == CLang.Default)
                                    {
                                        purpose = tran.Translation;
                                        break;
                                    }
                                }
                            }
                        }

                        // The empty test uses the raw box text, so a purpose that is only flag
                        // characters still picks the detailed message, with an empty purpose
                        // appended.
                        string msg = (0 == mi.Purpose.Text.Length) ? Resources.s_PatronSMS :
                            Resources.s_PatronSMSDet + " " + purpose;

                        // Start process
                        PatronProcesses.PatronProcess pp = new PatronProcesses.PatronProcess();
                        pp.Start = DateTime.Now;
                        pp.SingleShot = ss;
                        // Next equal to Start makes the process due at once, so the CheckProcesses
                        // call below sends to the first usable person straight away.
                        pp.Next = pp.Start;
                        pp.Message = msg;
                        pp.NextPerson = 0;
                        pp.Update += PatronProcess_Update;
                        pp.People.AddRange(mi.People);
                        pp.Menu = mi;
                        lock (mActiveProcesses)
                        {
                            mActiveProcesses.Add(pp);
                        }
                        // The processes window is created on first use and given the same key
                        // handler, so shortcuts keep working while it has focus.
                        if (mProcessesWindow == null)
                        {
                            mProcessesWindow = new PatronProcesses(mConnMgr);
                            mProcessesWindow.KeyPreview = true;
                            mProcessesWindow.KeyDown += PatronController_KeyDown;
                        }
                        mProcessesWindow.Add(pp);
                        mProcessesWindow.Show();

                        // The on-screen notice starts with the database-language text, then adds
                        // each translated version separated by a blank line.
                        string notice = GetSentNotice(mi, CLang.DefaultDB);
                        if (mi.Trans_MenuText != null)
                        {
                            // Overwrite
                            foreach (CTranslation tran in mi.Trans_MenuText)
                            {
                                string s2 = GetSentNotice(mi, tran.Language);
                                if (!String.IsNullOrEmpty(s2))
                                {
                                    notice += "\r\n\r\n" + s2;
                                }
                            }
                        }
                        if (mWindow != null)
                            mWindow.ShowTransientMessage(notice);

                        mLastSend = DateTime.Now;
                        PlayNoticeSound(mi);
                        // Refreshes on-site flags from the current time before the immediate
                        // CheckProcesses pass picks a recipient.
                        CheckAssignments();
                        CheckProcesses();
                    }
                }
            }
        }

        /// <summary>
        /// Only a process that has gone inactive is handled here: it is unsubscribed and removed
        /// from the active list. When its slot has several people, the first one who is active and
        /// not busy moves to the position of the last person who need not stay last.
        /// </summary>
        private void PatronProcess_Update(object sender, EventArgs e)
        {
            PatronProcesses.PatronProcess process = sender as PatronProcesses.PatronProcess;

            // Once a process has ended, move the first available person further back in the rotation.
            if (process.Active == false)
            {
                // Clean-Up
                process.Update -= PatronProcess_Update;

                // Check for idle last people
                PatronMenuItem pmi = process.Menu;
                if (pmi.People.Count > 1)   // Only if more than the one
                {
                    lock (pmi.People)
                    {
                        // Find the last person that need not always be last
                        int idle = pmi.People.FindLastIndex(p => p.AlwaysLast == false);
                        // Worked case: people [A, B, C] with only C always last gives idle = 1. If
                        // A is usable, A is removed and inserted at 1, giving [B, A, C].
                        if (idle >= 0)
                        {
                            PatronPerson pp = pmi.People.Where(p => p.Active && p.Busy == false).FirstOrDefault();
                            if (pp != null)
                            {
                                pmi.People.Remove(pp);
                                pmi.People.Insert(idle, pp);
                            }
                        }
                    }
                }
                // Remove from active process list
                lock (mActiveProcesses)
                {
                    mActiveProcesses.Remove(process);
                }
            }
        }

        /// <summary>
        /// Uses the slot's own audio when it has any. Otherwise it takes the first audio found on
        /// the messages in the middle, top and lower boxes; cleared boxes hold a dummy message with
        /// no audio.
        /// </summary>
        private void PlayNoticeSound(PatronMenuItem menu)
        {
            // Find various applicable audio files
            Byte[] sound = menu.Audio;
            if (sound == null)
            {
                PKListItem<Message> pkli = t_MessageMiddle.Tag as PKListItem<Message>;
                if (pkli == null || pkli.Data == null || pkli.Data.Audio == null)
                    pkli = t_MessageTop.Tag as PKListItem<Message>;
                if (pkli == null || pkli.Data == null || pkli.Data.Audio == null)
                    pkli = t_MessageLower.Tag as PKListItem<Message>;
                sound = (pkli == null || pkli.Data == null) ? null : pkli.Data.Audio;
            }
            if (sound == null)
                return;

            // Play it
            MemoryStream ms = new MemoryStream(sound);
            ms.Position = 0;
            System.Media.SoundPlayer sp = new System.Media.SoundPlayer(ms);
            // SoundPlayer.Play returns without waiting, so the key handler continues while the
            // sound plays.
            sp.Play();
        }

        /// <summary>
        /// Builds the "request sent" notice in one language. The database language gets built-in
        /// English text; other languages use their culture's resources with literal \r\n sequences
        /// turned into line breaks. The purpose is the language's menu-text translation, or the
        /// database text if no translation exists.
        /// </summary>
        private string GetSentNotice(PatronMenuItem menu, CLang inLang)
        {
            string purpose = menu.MenuText.Text;
            if (inLang != CLang.DefaultDB)
            {
                // lookup first
                if (menu.Trans_MenuText != null)
                {
                    // Overwrite
                    foreach (CTranslation tran in menu.Trans_MenuText)
                    {
                        if (tran.Language == inLang)
                        {
                            purpose = tran.Translation;
                            break;
                        }
                    }
                }
            }

            // Select message to display
            if (inLang == CLang.DefaultDB)
            {
                // The empty test reads the menu box itself, not the translation, so an empty box
                // gives the short notice in every language.
                return ((menu.MenuText.Text.Length == 0) ? "Your request has been sent. It may take some time for a response.\r\nPlease wait." :
                                        "Your request for " + purpose + " has been sent. It may take some time for a response.\r\nPlease wait.");
            }
            return ((menu.MenuText.Text.Length == 0) ? Resources.ResourceManager.GetString("s_PatronSent", inLang.Culture) :
                                        $"{Resources.ResourceManager.GetString("s_PatronSent1", inLang.Culture)} {purpose} {Resources.ResourceManager.GetString("s_PatronSent2", inLang.Culture)}").Replace("\\r\\n", "\r\n");
        }

        /// <summary>
        /// Binds slot n to Shift+Fn and to the nth set of controls, with Button set to "1" through
        /// "9". It then loads saved slot settings and their translations from patron_notifications.
        /// Edits to the menu text or purpose schedule a people reload.
        /// </summary>
        private void SetupMenuItems()
        {
            // Get any menu item settings
            int i = 0;
            PatronMenuItem mi;
            mi = new PatronMenuItem() { Key = Keys.Shift | Keys.F1 };
            mi.Button = (++i).ToString();
            mi.Active = this.c_Button1;
            mi.Purpose = this.t_Purpose1;
            mi.SMS = this.t_Number1;
            mi.ShowInMenu = this.c_Menu1;
            mi.MenuText = this.t_Menu1;
            mi.SingleShot = this.c_SingleShot1;
            mi.MenuText.TextChanged += MenuText_TextChanged;
            mi.Purpose.TextChanged += MenuText_TextChanged;
            mMenuItems[i - 1] = mi;

            mi = new PatronMenuItem() { Key = Keys.Shift | Keys.F2 };
            mi.Button = (++i).ToString();
            mi.Active = this.c_Button2;
            mi.Purpose = this.t_Purpose2;
            mi.SMS = this.t_Number2;
            mi.ShowInMenu = this.c_Menu2;
            mi.MenuText = this.t_Menu2;
            mi.SingleShot = this.c_SingleShot2;
            mi.MenuText.TextChanged += MenuText_TextChanged;
            mi.Purpose.TextChanged += MenuText_TextChanged;
            mMenuItems[i - 1] = mi;

            mi = new PatronMenuItem() { Key = Keys.Shift | Keys.F3 };
            mi.Button = (++i).ToString();
            mi.Active = this.c_Button3;
            mi.Purpose = this.t_Purpose3;
            mi.SMS = this.t_Number3;
            mi.ShowInMenu = this.c_Menu3;
            mi.MenuText = this.t_Menu3;
            mi.SingleShot = this.c_SingleShot3;
            mi.MenuText.TextChanged += MenuText_TextChanged;
            mi.Purpose.TextChanged += MenuText_TextChanged;
            mMenuItems[i - 1] = mi;

            mi = new PatronMenuItem() { Key = Keys.Shift | Keys.F4 };
            mi.Button = (++i).ToString();
            mi.Active = this.c_Button4;
            mi.Purpose = this.t_Purpose4;
            mi.SMS = this.t_Number4;
            mi.ShowInMenu = this.c_Menu4;
            mi.MenuText = this.t_Menu4;
            mi.SingleShot = this.c_SingleShot4;
            mi.MenuText.TextChanged += MenuText_TextChanged;
            mi.Purpose.TextChanged += MenuText_TextChanged;
            mMenuItems[i - 1] = mi;

            mi = new PatronMenuItem() { Key = Keys.Shift | Keys.F5 };
            mi.Button = (++i).ToString();
            mi.Active = this.c_Button5;
            mi.Purpose = this.t_Purpose5;
            mi.SMS = this.t_Number5;
            mi.ShowInMenu = this.c_Menu5;
            mi.MenuText = this.t_Menu5;
            mi.SingleShot = this.c_SingleShot5;
            mi.MenuText.TextChanged += MenuText_TextChanged;
            mi.Purpose.TextChanged += MenuText_TextChanged;
            mMenuItems[i - 1] = mi;

            mi = new PatronMenuItem() { Key = Keys.Shift | Keys.F6 };
            mi.Button = (++i).ToString();
            mi.Active = this.c_Button6;
            mi.Purpose = this.t_Purpose6;
            mi.SMS = this.t_Number6;
            mi.ShowInMenu = this.c_Menu6;
            mi.MenuText = this.t_Menu6;
            mi.SingleShot = this.c_SingleShot6;
            mi.MenuText.TextChanged += MenuText_TextChanged;
            mi.Purpose.TextChanged += MenuText_TextChanged;
            mMenuItems[i - 1] = mi;

            mi = new PatronMenuItem() { Key = Keys.Shift | Keys.F7 };
            mi.Button = (++i).ToString();
            mi.Active = this.c_Button7;
            mi.Purpose = this.t_Purpose7;
            mi.SMS = this.t_Number7;
            mi.ShowInMenu = this.c_Menu7;
            mi.MenuText = this.t_Menu7;
            mi.SingleShot = this.c_SingleShot7;
            mi.MenuText.TextChanged += MenuText_TextChanged;
            mi.Purpose.TextChanged += MenuText_TextChanged;
            mMenuItems[i - 1] = mi;

            mi = new PatronMenuItem() { Key = Keys.Shift | Keys.F8 };
            mi.Button = (++i).ToString();
            mi.Active = this.c_Button8;
            mi.Purpose = this.t_Purpose8;
            mi.SMS = this.t_Number8;
            mi.ShowInMenu = this.c_Menu8;
            mi.MenuText = this.t_Menu8;
            mi.SingleShot = this.c_SingleShot8;
            mi.MenuText.TextChanged += MenuText_TextChanged;
            mi.Purpose.TextChanged += MenuText_TextChanged;
            mMenuItems[i - 1] = mi;

            mi = new PatronMenuItem() { Key = Keys.Shift | Keys.F9 };
            mi.Button = (++i).ToString();
            mi.Active = this.c_Button9;
            mi.Purpose = this.t_Purpose9;
            mi.SMS = this.t_Number9;
            mi.ShowInMenu = this.c_Menu9;
            mi.MenuText = this.t_Menu9;
            mi.SingleShot = this.c_SingleShot9;
            mi.MenuText.TextChanged += MenuText_TextChanged;
            mi.Purpose.TextChanged += MenuText_TextChanged;
            mMenuItems[i - 1] = mi;

            // Reads rows for this user and shared rows with no user, in no set order, so a later
            // row for the same index overwrites an earlier one.
            string cmd = "SELECT * FROM patron_notifications WHERE FK_User=@FK_User OR FK_User IS NULL";
            Query q = new Query(mConnMgr, cmd, "patron_notifications");
            q.AddInputParameter("@FK_User", mConnMgr.UserKey);
            DataTable dt = q.Run();
            q.Close();
            foreach (DataRow dr in dt.Rows)
            {
                int index = (int)dr["Index"];
                if (index <= 9)
                {
                    // The Index column is used directly as the array position, so a row with Index
                    // 0 fills the Shift+F1 slot.
                    mi = mMenuItems[index];
                    if (mi != null)
                    {
                        mi.Active.Checked = Query.ExtractBool(dr, "Active");
                        mi.Purpose.Text = mi.DefPurpose = dr["Purpose"] as string;
                        mi.SMS.Text = dr["SMS"] as string;
                        mi.ShowInMenu.Checked = Query.ExtractBool(dr, "ShowInMenu");
                        mi.MenuText.Text = mi.DefMenuText = dr["MenuText"] as string;
                        // A purpose starting with "!" forces single shot whatever the stored flag
                        // says.
                        mi.SingleShot.Checked = mi.Purpose.Text.StartsWith("!") ||
                                                Query.ExtractBool(dr, "SingleShot");

                        if (dr.IsNull("Audio") == false)
                        {
                            mi.Audio = dr["Audio"] as byte[];
                        }

                        // Collects Purpose and MenuText translations for every listed language
                        // except the database one, keyed by this row's primary key.
                        CTranslator trans = new CTranslator(this.mConnMgr, PrimaryKey.EOwner.ePatronMenuItem);
                        foreach (LangItem li in cb_Lang.Items)
                        {
                            if (li.Lang == CLang.DefaultDB)
                                continue;

                            PrimaryKey key = new PrimaryKey(dr);
                            CTranslation item = trans.Translate(li.Lang, key, "Purpose");
                            if (item != null)
                            {
                                if (mi.Trans_Purpose == null)
                                    mi.Trans_Purpose = new List<CTranslation>();
                                mi.Trans_Purpose.Add(item);
                            }
                            item = trans.Translate(li.Lang, key, "MenuText");
                            if (item != null)
                            {
                                if (mi.Trans_MenuText == null)
                                    mi.Trans_MenuText = new List<CTranslation>();
                                mi.Trans_MenuText.Add(item);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Debounces slot edits. Each change pushes the reload to nine seconds later (10000 / 1000
        /// - 1), and ticks before then skip both the reload and CheckProcesses. For example, an
        /// edit at 10:00:00 is reloaded by the first tick after 10:00:09.
        /// </summary>
        private void MenuText_TextChanged(object sender, EventArgs e)
        {
            mReloadPeople = true;
            int to = (mProcessTimer.Interval / 1000) - 1;   // set to a second before due timer
            if (to < 1)
                to = 1;
            mReloadPeopleDelay = DateTime.Now.AddSeconds(to);
            // Starts the timer when it is idle, so an edit made while no tick is scheduled still
            // leads to a reload.
            if (!mProcessTimer.Enabled)
                mProcessTimer.Start();
        }

        private void MProcessTimer_Tick(object sender, EventArgs e)
        {
            // Do we need to reload our people?
            if (mReloadPeople)
            {
                // The timer is left stopped here. LoadPeople restarts it, and while the delay has
                // not passed the timer keeps running untouched.
                if (mReloadPeopleDelay.HasValue && mReloadPeopleDelay.Value < DateTime.Now)
                    LoadPeople();   // We will check process timer
            }

            // Check Process
            else
                CheckProcesses();
        }

        /// <summary>
        /// One pass over the running processes. Each active, due process takes its next person,
        /// skipping anyone inactive, busy or without numbers; the message goes to all of that
        /// person's numbers and the next due time is set. The timer is stopped for the pass and
        /// restarted at the end.
        /// </summary>
        private void CheckProcesses()
        {
            mProcessTimer.Stop();

            lock (mActiveProcesses)
            {
                // If empty, only restart the timer
                if (mActiveProcesses.Count == 0)
                {
                    // start if we need to restart
                    mProcessTimer.Start();
                    return;
                }
            }

            // Check who is locked?
            CheckExaminerStatus();

            // Check for more requests to stop
            CheckStopRequests();

            lock (mActiveProcesses)
            {
                // For each process
                foreach (PatronProcesses.PatronProcess pp in mActiveProcesses)
                {
                    // If timer is due
                    if (pp.Active == false)
                        continue;
                    if (pp.Next > DateTime.Now)
                        continue;
                    // Takes the person at NextPerson and advances the index. When this pick used
                    // the last index the rotation wraps to zero, and a single-shot process is
                    // marked inactive at that point and sends nothing on this tick.
                    PatronPerson person = pp.People[pp.NextPerson++];
                    if (pp.NextPerson >= pp.People.Count)
                    {
                        // Start Over
                        pp.NextPerson = 0;
                        if (pp.SingleShot)
                        {
                            pp.Active = false;
                            continue;
                        }
                    }

                    // Check if valid person and has at least one number
                    bool hasMenu = false;
                    // Skips unusable people. The first wrap of a repeating process only sets
                    // hasMenu; a second wrap, or any wrap when single shot, ends the process. A
                    // one-person list whose person is busy leaves the loop without ending the
                    // process.
                    while (person.Active == false || person.Busy || person.PhoneNumbers.Count == 0)
                    {
                        // Next person
                        if (pp.NextPerson >= pp.People.Count)
                        {
                            // Start over on next people on retry or break up
                            pp.NextPerson = 0;
                            person = pp.People[0];  // reset
                            if (hasMenu || pp.SingleShot)
                            {
                                // End process once retried, if retry is specified
                                if (pp.People.Count == 1 && person.Busy)
                                    break;  // next try then
                                pp.Active = false;
                                person = null;  // do not update
                                break;
                            }
                            hasMenu = true;
                        }
                        person = pp.People[pp.NextPerson++];
                    }

                    // Check if we have one
                    if (pp.NextPerson >= pp.People.Count)
                        pp.NextPerson = 0;

                    // If so, send info
                    if (person != null)
                    {
                        // If not first time, show count.
                        string message = pp.Message;
                        // From the second round on, the message carries the number of rounds
                        // already sent.
                        if (pp.Count > 0)
                        {
                            message += $"\rNotifications: {pp.Count}";
                        }

                        StringBuilder sb = new StringBuilder();
                        bool first = true;
                        foreach (string num in person.PhoneNumbers)
                        {
                            HQ.Data_Access.CountryCode countryCode = null;
                            RalleVia.SMSManager.Send(this.mConnMgr, App.Logger.gLogger, message, num, countryCode);
                            if (first)
                                first = false;
                            else
                                sb.Append(",");
                            sb.Append(num);
                        }
                        // Bump PatronProcess Timer
                        pp.Count++;
                        // PATRON_NOTICE_DELAY is in whole seconds, 45 by default. The ten-second
                        // tick adds up to another ten, so rounds land about 45 to 55 seconds
                        // apart.
                        int delay = int.Parse(mConnMgr.GetServerValue("PATRON_NOTICE_DELAY", "45", false));
                        pp.Next = DateTime.Now.AddSeconds(delay);
                        // Status records the send time, the person's name and the numbers used,
                        // for display by the processes window.
                        pp.Status = $"{DateTime.Now.ToShortTimeString()}: sent to {person.Name} ({sb.ToString()})\r\nNotifications: {pp.Count}";
                        person.Notices++;
                    }
                }

                // Update Visual
                for (int i = 0; i < mActiveProcesses.Count; ++i)
                    mActiveProcesses[i].NotifyUpdate();
            }

            mProcessTimer.Start();
        }

        /// <summary>
        /// Resets the three boxes, then lists every saved message for this user or shared, with
        /// translations. Messages whose time window covers now go into their default box, and
        /// future or ending messages are flagged for MTimer_Tick. The timer is created only when
        /// something is pending.
        /// </summary>
        protected void SetupDefaults()
        {
            ClearMessage(t_MessageLower);
            ClearMessage(t_MessageMiddle);
            ClearMessage(t_MessageTop);

            // Rows come by display name, then newest start and end first. The first in-window
            // message for a box fills it, and later ones are kept out by the HasMessage check.
            string cmd = "SELECT PK_Index, Display, Message, DefaultPos, StartTime, EndTime, Audio FROM patron_messages WHERE FK_User=@FK_User OR FK_User IS NULL ORDER BY Display, StartTime DESC, EndTime DESC";
            Query q = new Query(mConnMgr, cmd, "patron_messages");
            q.AddInputParameter("@FK_User", mConnMgr.UserKey);
            DataTable dt = q.Run();
            q.Close();

            bool hasMessages = false;
            CTranslator trans = new CTranslator(this.mConnMgr, PrimaryKey.EOwner.ePatronMessage);
            foreach (DataRow dr in dt.Rows)
            {
                string display = dr["Display"] as string;
                // Display falls back to the message text when no display name is stored.
                if (String.IsNullOrEmpty(display))
                    display = dr["Message"] as string;
                Message message = new Message(new PrimaryKey(dr), dr["Message"] as string, dr["Audio"] as Byte[]);

                if (!dr.IsNull("StartTime"))
                    message.Start = (TimeSpan)dr["StartTime"];
                if (!dr.IsNull("EndTime"))
                    message.End = (TimeSpan)dr["EndTime"];

                message.DefaultPos = (int)dr["DefaultPos"];

                PKListItem<Message> lvi = new PKListItem<Message>(dr, display);
                lvi.Data = message;
                lvi.ToolTipText = message.Text;
                foreach (LangItem li in cb_Lang.Items)
                {
                    if (li.Lang == CLang.DefaultDB)
                        continue;

                    CTranslation item = trans.Translate(li.Lang, message.Key);
                    if (item != null)
                    {
                        if (message.Trans_Text == null)
                            message.Trans_Text = new List<CTranslation>();
                        message.Trans_Text.Add(item);
                    }
                }

                lv_Defaults.Items.Add(lvi);

                var currentTime = DateTime.Now.TimeOfDay;
                // A missing start counts as the earliest time and a missing end as the latest. For
                // example, start 08:00 and end 12:00 at 09:30 puts the message in its box and
                // flags AutoStop.
                var start = (message.Start == null) ? TimeSpan.MinValue : message.Start;
                var end = (message.End == null) ? TimeSpan.MaxValue : message.End;
                if (start <= currentTime && end >= currentTime)
                {
                    // Use this message
                    if (!HasMessage(lvi).Item2)
                        UseMessage(lvi);
                    if (message.End != null)
                    {
                        message.AutoStop = hasMessages = true;
                    }
                }
                else if (start > currentTime && message.DefaultPos > 0)
                {
                    message.AutoStart = hasMessages = true;
                }
            }

            // Any time or messages pending?
            if (hasMessages)
            {
                mTimer = new System.Windows.Forms.Timer();
                mTimer.Interval = 15000;
                mTimer.Tick += MTimer_Tick;
                mTimer.Start();
            }
        }

        /// <summary>
        /// Returns whether the default box already holds this very item, and whether that box holds
        /// any text. A position other than 1, 2 or 3 gives (false, false).
        /// </summary>
        private (bool, bool) HasMessage(PKListItem<Message> lvi)
        {
            // Search for item within TextBoxes
            TextBox tb = null;
            switch (lvi.Data.DefaultPos)
            {
                case 1:
                    tb = t_MessageTop;
                    break;

                case 2:
                    tb = t_MessageMiddle;
                    break;

                case 3:
                    tb = t_MessageLower;
                    break;
            }
            if (tb == null)
                return (false, false);
            return (tb.Tag == lvi, tb.Tag != null && tb.Text.Length > 0);
        }

        /// <summary>
        /// Runs every 15 seconds while something is pending. Due AutoStart messages are placed in
        /// their box, which overwrites whatever the box shows. Boxes whose AutoStop message has
        /// ended are cleared, but only if they still show that message. When nothing stays pending,
        /// the timer is not restarted.
        /// </summary>
        private void MTimer_Tick(object sender, EventArgs e)
        {
            mTimer.Stop();
            bool hasPending = false;
            bool hasChanges = false;
            var currentTime = DateTime.Now.TimeOfDay;
            foreach (PKListItem<Message> item in lv_Defaults.Items)
            {
                Message message = item.Data;
                if (message.AutoStart)
                {
                    var start = (message.Start == null) ? TimeSpan.MinValue : message.Start;
                    if (start > currentTime)
                        hasPending = true;  // again
                    else
                    {
                        UseMessage(item);
                        hasChanges = true;
                        message.AutoStart = false;
                    }
                }
                if (message.AutoStop)
                {
                    var end = (message.End == null) ? TimeSpan.MaxValue : message.End;
                    if (end > currentTime)
                        hasPending |= message.End != null;   // again
                    else
                    {
                        message.AutoStop = false;
                        switch (message.DefaultPos)
                        {
                            case 1:
                                if (t_MessageTop.Tag == item)
                                {
                                    hasChanges = true;
                                    ClearMessage(t_MessageTop);   // no need to trigger
                                }
                                break;

                            case 2:
                                if (t_MessageMiddle.Tag == item)
                                {
                                    hasChanges = true;
                                    ClearMessage(t_MessageMiddle);   // no need to trigger
                                }
                                break;

                            case 3:
                                if (t_MessageLower.Tag == item)
                                {
                                    hasChanges = true;
                                    ClearMessage(t_MessageLower);   // no need to trigger
                                }
                                break;
                        }
                    }
                }
            }

            // Must recompile
            if (hasChanges && mWindow != null)
            {
                // The patron window is refreshed only when a box changed and the window exists;
                // otherwise the change waits for the next manual update.
                UpdatePatronWindow();
            }

            // Restart?
            if (hasPending)
                mTimer.Start();
        }

        private void b_ShowPatron_Click(object sender, EventArgs e)
        {
            ShowPatronWindow();
        }

        private void b_Update_Click(object sender, EventArgs e)
        {
            UpdatePatronWindow();
        }

        /// <summary>
        /// The first call creates the window, fills it, shows it and pushes the menu entries. Later
        /// calls toggle visibility, and the text is rebuilt before the window is shown again.
        /// </summary>
        public void ShowPatronWindow()
        {
            if (mWindow == null)
            {
                // Build it
                mWindow = new PatronWindow(mConnMgr);
                UpdatePatronWindow();
                mWindow.Show();
                // Update buttons
                b_ShowPatron.Text = Resources.s_HidePatron;
                ShowMenu();
            }
            else
            {
                // Show/Hide
                if (mWindow.Visible)
                {
                    mWindow.Hide();
                    b_ShowPatron.Text = Resources.s_ShowPatron;
                }
                else
                {
                    UpdatePatronWindow();
                    mWindow.Show();
                    b_ShowPatron.Text = Resources.s_HidePatron;
                }
            }
        }

        /// <summary>
        /// Requires Tag to hold a PKListItem&lt;Message&gt;; ClearMessage's dummy item covers empty
        /// boxes. In the interface default language the box text is used as is. Otherwise the
        /// database text comes first and the box text follows after a blank line. Translations in
        /// every other language are then appended.
        /// </summary>
        public string BuildFullMessage(TextBox inTB)
        {
            string message = inTB.Text;
            Message dm = ((PKListItem<Message>)inTB.Tag).Data;
            if (this.CurrentLang != CLang.Default)
            {
                message = dm.Text;
                if (inTB.Text.Length > 0)
                    message += "\r\n\r\n" + inTB.Text;
            }
            // Example with the interface default current: box text "X" and one translation "Y" in
            // another language give "X\r\n\r\nY".
            if (dm.Trans_Text != null)
            {
                foreach (CTranslation t in dm.Trans_Text)
                {
                    if (t.Language == this.CurrentLang)
                        continue;

                    if (!String.IsNullOrEmpty(t.Translation))
                        message += "\r\n\r\n" + t.Translation;
                }
            }

            return message;
        }

        /// <summary>
        /// Without a window it delegates to ShowPatronWindow, which sets mWindow before calling
        /// back here, so the call cannot loop. Sending the messages hides the changed marker.
        /// </summary>
        public void UpdatePatronWindow()
        {
            if (mWindow == null)
            {
                ShowPatronWindow();
                return;
            }

            // Compile Messages
            string top = BuildFullMessage(t_MessageTop);
            string middle = BuildFullMessage(t_MessageMiddle);
            string lower = BuildFullMessage(t_MessageLower);

            mWindow.SetMessages(top, middle, lower);
            Changed(false);
        }

        /// <summary>
        /// Shows or hides the alert icon that marks the boxes as differing from what the patron
        /// window shows.
        /// </summary>
        private void Changed(bool inChanged = true)
        {
            pb_Changed.Visible = inChanged;
        }

        /// <summary>
        /// Puts a message into the box its DefaultPos names, unless that box already holds it.
        /// Positions other than 1, 2 or 3 are ignored.
        /// </summary>
        protected void UseMessage(PKListItem<Message> lvi)
        {
            switch (lvi.Data.DefaultPos)
            {
                case 1:
                    if (t_MessageTop.Tag != lvi)
                        UseMessage(t_MessageTop, lvi);
                    break;

                case 2:
                    if (t_MessageMiddle.Tag != lvi)
                        UseMessage(t_MessageMiddle, lvi);
                    break;

                case 3:
                    if (t_MessageLower.Tag != lvi)
                        UseMessage(t_MessageLower, lvi);
                    break;
            }
        }

        /// <summary>
        /// With MultiSelect off, at most one item is selected; no selection does nothing.
        /// </summary>
        private void UseMessage(TextBox tb)
        {
            if (lv_Defaults.SelectedItems.Count == 0)
                return;

            PKListItem<Message> lvi = lv_Defaults.SelectedItems[0] as PKListItem<Message>;
            UseMessage(tb, lvi);
        }

        /// <summary>
        /// In the database language the box shows the message text; in any other language it shows
        /// that language's translation, or nothing when there is none. Tag keeps the item so later
        /// recording and saving reach this message.
        /// </summary>
        private void UseMessage(TextBox tb, PKListItem<Message> lvi)
        {
            string text = lvi.Data.Text;
            if (this.CurrentLang != CLang.DefaultDB)
            {
                text = string.Empty;
                if (lvi.Data.Trans_Text != null)
                {
                    foreach (CTranslation t in lvi.Data.Trans_Text)
                    {
                        if (t.Language != this.CurrentLang)
                            continue;

                        text = t.Translation;
                        break;
                    }
                }
            }
            
            tb.Text = text;
            tb.Tag = lvi;
            Changed(true);
        }

        private void b_MoveToTop_Click(object sender, EventArgs e)
        {
            UseMessage(t_MessageTop);
        }

        private void b_MoveToMiddle_Click(object sender, EventArgs e)
        {
            UseMessage(t_MessageMiddle);
        }

        private void b_MoveToLower_Click(object sender, EventArgs e)
        {
            UseMessage(t_MessageLower);
        }

        /// <summary>
        /// Stops both timers and detaches the main form's key hook. The singleton is released so
        /// the next activation builds a new controller, and the child windows close with this form.
        /// </summary>
        private void PatronController_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (mTimer != null)
                mTimer.Stop();
            if (mProcessTimer != null)
                mProcessTimer.Stop();
            MainForm.sMainForm.KeyPreview = false;
            MainForm.sMainForm.KeyDown -= PatronController_KeyDown;
            sController = null;
            if (mWindow != null)
                mWindow.Close();
            if (mProcessesWindow != null)
                mProcessesWindow.Close();
        }

        /// <summary>
        /// Leaves a dummy item with no key and an empty message in Tag. BuildFullMessage,
        /// RecordCurrentValue and ChangeTextForLang can then cast and read Data for an empty box.
        /// </summary>
        private void ClearMessage(TextBox tb)
        {
            tb.Text = "";
            PKListItem<Message> lvi = new PKListItem<Message>((PrimaryKey)null);
            lvi.Data = new Message(null, "", null);
            tb.Tag = lvi;   // dummy object
        }

        private void b_ClearTop_Click(object sender, EventArgs e)
        {
            ClearMessage(t_MessageTop);
        }

        private void b_ClearMiddle_Click(object sender, EventArgs e)
        {
            ClearMessage(t_MessageMiddle);
        }

        private void b_ClearLower_Click(object sender, EventArgs e)
        {
            ClearMessage(t_MessageLower);
        }

        private void t_MessageTop_TextChanged(object sender, EventArgs e)
        {
            Changed(true);
        }

        private void t_MessageMiddle_TextChanged(object sender, EventArgs e)
        {
            Changed(true);
        }

        private void t_MessageLower_TextChanged(object sender, EventArgs e)
        {
            Changed(true);
        }

        /// <summary>
        /// A saved patron message. DefaultPos 1, 2 and 3 select the top, middle and lower box.
        /// Start and End are times of day, null when open. AutoStart and AutoStop are the pending
        /// flags that MTimer_Tick consumes.
        /// </summary>
        protected class Message
        {
            public PrimaryKey Key { get; set; }
            public string Text { get; set; }
            public List<CTranslation> Trans_Text { get; set; }
            public int DefaultPos { get; set; }
            public TimeSpan? Start { get; set; }
            public TimeSpan? End { get; set; }
            public bool AutoStart { get; set; }
            public bool AutoStop { get; set; }
            public Byte[] Audio { get; set; }

            public Message(PrimaryKey inKey, string inText, Byte[] inAudio)
            {
                this.Key = inKey;
                this.Text = inText;
                this.Audio = inAudio;
            }
        }

        /// <summary>
        /// Records the box text under the current language first, then asks for a display name. An
        /// item with a key updates its row. An item without a key runs with the user key added,
        /// takes the returned key and joins the list. Translations are saved last.
        /// </summary>
        private void SaveMessage(TextBox tb)
        {
            // Record what changed on current
            RecordCurrentValue(tb, this.CurrentLang);

            PKListItem<Message> lvi = tb.Tag as PKListItem<Message>;

            GetString getString = (lvi == null) ? new GetString(GetString.EButtonStyle.eOKCancel, Resources.s_SaveNewMsgTitle, Resources.s_SaveNewMsgConf) :
                                                new GetString(GetString.EButtonStyle.eOKCancel, Resources.s_UpdateMsgTitle, Resources.s_UpdateMsgConf, lvi.Text);
            // Cancelling the dialog stops before any database write, but the value recorded above
            // stays in the message object.
            if (DialogResult.Cancel == getString.ShowDialog(this))
                return;

            string cmd = (lvi == null) ? "INSERT " : "UPDATE ";
            cmd += "patron_messages SET Display=@Display, Message=@Message";
            cmd += ((lvi != null) ? " WHERE " + PrimaryKey.WhereClause :
                                        ",FK_User=@FK_User"
                );
            NonQuery q = new NonQuery(this.mConnMgr, cmd);
            q.AddInputParameter("@Display", getString.String);
            q.AddInputParameter("@Message", lvi.Data.Text);
            if (lvi.Key != null)
            {
                lvi.Key.AddWhereParms(q);
                q.Run();
            }
            else
            {
                q.AddInputParameter("@FK_User", mConnMgr.UserKey);
                var key = q.Run("patron_messages");
                lvi.Key = key;
                lvi.Data.Key = key;
                this.lv_Defaults.Items.Add(lvi);
            }
            lvi.Text = getString.String;
            lvi.ToolTipText = lvi.Data.Text;
            q.Close();

            // Every translation held by the message is saved, including ones recorded before the
            // message had a key.
            if (lvi.Data.Trans_Text != null)
            {
                foreach (CTranslation t in lvi.Data.Trans_Text)
                {
                    t.Save(this.mConnMgr);
                }
            }
        }

        private void b_SaveTop_Click(object sender, EventArgs e)
        {
            SaveMessage(t_MessageTop);
        }

        private void b_SaveMiddle_Click(object sender, EventArgs e)
        {
            SaveMessage(t_MessageMiddle);
        }

        private void b_SaveLower_Click(object sender, EventArgs e)
        {
            SaveMessage(t_MessageLower);
        }

        private void c_AutoShow_CheckedChanged(object sender, EventArgs e)
        {
            // Stores the checkbox as 1 or 0 cast to EValue; the constructor reads it back against
            // eShow.
            Settings.SaveSetting(mConnMgr, "SHOW PATRON MANAGER", (Settings.EValue)(c_AutoShow.Checked ? 1 : 0));
        }

        /// <summary>
        /// Pushes every slot marked for the menu to the patron window without recording, because
        /// the boxes hold nothing new at that point.
        /// </summary>
        private void ShowMenu()
        {
            foreach (var mi in mMenuItems)
            {
                if (mi != null && mi.ShowInMenu.Checked)
                    UpdateMenu(mi, false);
            }
        }

        /// <summary>
        /// Does nothing before the patron window exists or while the slot is unchecked. On a user
        /// edit outside a language switch, the text is first recorded under the current language.
        /// Then the database text and each translation go to the window, followed by a closing
        /// blank entry.
        /// </summary>
        private void UpdateMenu(PatronMenuItem mi, bool inValueChanged = true)
        {
            if (mi == null || mWindow == null)
                return;
            if (mi.Active.Checked == false)
                return;

            if (inValueChanged && !mChangingLang)
                RecordCurrentValue(mi, this.CurrentLang);

            mWindow.SetMenu(mi.Button, mi.Button, mi.DefMenuText, mi.ShowInMenu.Checked);
            if (mi.Trans_MenuText != null && mi.Trans_MenuText.Count > 0)
            {
                int i = 1;
                foreach (CTranslation t in mi.Trans_MenuText)
                {
                    // Translation entries are keyed by the button plus a counter. Slot "3" with
                    // two translations sends "3", "31", "32" and then the blank "33".
                    mWindow.SetMenu($"{mi.Button}{i++}", mi.Button, t.Translation, mi.ShowInMenu.Checked);
                }
                mWindow.SetMenu($"{mi.Button}{i++}", "", "", mi.ShowInMenu.Checked);
            }
        }

        private void c_Menu1_CheckedChanged(object sender, EventArgs e)
        {
            // Checkbox n updates slot n - 1, matching the array positions SetupMenuItems assigned.
            UpdateMenu(mMenuItems[0]);
        }

        private void c_Menu2_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[1]);
        }

        private void c_Menu3_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[2]);
        }

        private void c_Menu4_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[3]);
        }

        private void c_Menu5_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[4]);
        }

        private void c_Menu6_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[5]);
        }

        private void c_Menu7_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[6]);
        }

        private void c_Menu8_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[7]);
        }

        private void c_Menu9_CheckedChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[8]);
        }

        private void t_Menu1_TextChanged(object sender, EventArgs e)
        {
            // Menu text box n updates slot n - 1, so typing refreshes the patron window's menu at
            // once.
            UpdateMenu(mMenuItems[0]);
        }

        private void t_Menu2_TextChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[1]);
        }

        private void t_Menu3_TextChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[2]);
        }

        private void t_Menu4_TextChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[3]);
        }

        private void t_Menu5_TextChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[4]);
        }

        private void t_Menu6_TextChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[5]);
        }

        private void t_Menu7_TextChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[6]);
        }

        private void t_Menu8_TextChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[7]);
        }

        private void t_Menu9_TextChanged(object sender, EventArgs e)
        {
            UpdateMenu(mMenuItems[8]);
        }

        /// <summary>
        /// Writes the box text into the message for the given language: into Text for the database
        /// language, otherwise into the matching translation. A new translation, tied to the
        /// message's key, is created when none exists, even for empty text.
        /// </summary>
        private void RecordCurrentValue(TextBox inTB, CLang inLang)
        {
            PKListItem<Message> lvi = (PKListItem<Message>)inTB.Tag;
            Message dm = lvi.Data;

            // Check language
            if (inLang == CLang.DefaultDB)
            {
                dm.Text = inTB.Text;
                return;
            }

            // Request for translation
            bool found = false;
            if (dm.Trans_Text == null)
                dm.Trans_Text = new List<CTranslation>();
            else
            {
                foreach (CTranslation t in dm.Trans_Text)
                {
                    if (t.Language != inLang)
                        continue;

                    found = true;
                    t.Translation = inTB.Text;
                    break;
                }
            }
            if (!found)
            {
                CTranslation ct = CTranslation.NewTranslation(inLang, inTB.Text, PrimaryKey.EOwner.ePatronMessage, lvi.Key);
                dm.Trans_Text.Add(ct);
            }
        }

        /// <summary>
        /// Records the box under the previous language, then loads the new language's text: the
        /// database text, the matching translation, or an empty box when none exists. Same-language
        /// calls change nothing.
        /// </summary>
        private void ChangeTextForLang(TextBox inTB, CLang inNewLang, CLang inPrevLang)
        {
            if (inTB.Tag == null)
                return;

            if (inPrevLang == inNewLang)
                return;

            // compile the previous one
            RecordCurrentValue(inTB, inPrevLang);
            Message dm = ((PKListItem<Message>)inTB.Tag).Data;

            if (inNewLang == CLang.DefaultDB)
            {
                inTB.Text = dm.Text;
                return;
            }

            // Request for translation
            if (dm.Trans_Text != null)
            {
                foreach (CTranslation t in dm.Trans_Text)
                {
                    if (t.Language != inNewLang)
                        continue;

                    inTB.Text = t.Translation;
                    return;
                }
            }
            // Must not have...clear it out
            inTB.Text = "";
        }


        /// <summary>
        /// Slot version of the recording step. For the database language the boxes become the
        /// default texts. Other languages update an existing translation or add one, but a new
        /// translation is created only for non-empty text, so switching away from an empty box adds
        /// nothing.
        /// </summary>
        private void RecordCurrentValue(PatronMenuItem mi, CLang inLang)
        {
            if (inLang == CLang.DefaultDB)
            {
                mi.DefMenuText = mi.MenuText.Text;
                mi.DefPurpose = mi.Purpose.Text;
                return;
            }

            // Record Menu Text
            if (mi.Trans_MenuText == null)
                mi.Trans_MenuText = new List<CTranslation>();
            bool found = false;
            foreach (CTranslation t in mi.Trans_MenuText)
            {
                if (t.Language == inLang)
                {
                    found = true;
                    t.Translation = mi.MenuText.Text;
                    break;
                }
            }
            if (!found && mi.MenuText.Text.Length > 0)
            {
                CTranslation ct = CTranslation.NewTranslation(inLang, mi.MenuText.Text, PrimaryKey.EOwner.ePatronMenuItem, null, "MenuText");
                mi.Trans_MenuText.Add(ct);
            }

            // Record Purpose
            if (mi.Trans_Purpose == null)
                mi.Trans_Purpose = new List<CTranslation>();
            found = false;
            foreach (CTranslation t in mi.Trans_Purpose)
            {
                if (t.Language == inLang)
                {
                    found = true;
                    t.Translation = mi.Purpose.Text;
                    break;
                }
            }
            if (!found && mi.Purpose.Text.Length > 0)
            {
                CTranslation ct = CTranslation.NewTranslation(inLang, mi.Purpose.Text, PrimaryKey.EOwner.ePatronMenuItem, null, "Purpose");
                mi.Trans_Purpose.Add(ct);
            }
        }

        /// <summary>
        /// Records the slot under the previous language, then fills both boxes for the new one,
        /// blanking any box without a translation. Writing the boxes raises their TextChanged
        /// handlers: UpdateMenu skips recording while mChangingLang is set, and
        /// MenuText_TextChanged schedules a people reload that reads the new text.
        /// </summary>
        private void ChangeTextForLang(PatronMenuItem mi, CLang inNewLang, CLang inPrevLang)
        {
            // Compile previous...everything comes through here
            this.RecordCurrentValue(mi, inPrevLang);

            // MenuText
            if (inNewLang == CLang.DefaultDB)
            {
                mi.MenuText.Text = mi.DefMenuText;
                mi.Purpose.Text = mi.DefPurpose;
            }
            else
            {
                bool found = false;
                if (mi.Trans_MenuText != null)
                {
                    foreach (CTranslation t in mi.Trans_MenuText)
                    {
                        if (t.Language != inNewLang)
                            continue;

                        found = true;
                        mi.MenuText.Text = t.Translation;
                        break;
                    }
                }
                if (!found)
                {
                    mi.MenuText.Text = "";
                }
                found = false;
                if (mi.Trans_Purpose != null)
                {
                    foreach (CTranslation t in mi.Trans_Purpose)
                    {
                        if (t.Language != inNewLang)
                            continue;

                        found = true;
                        mi.Purpose.Text = t.Translation;
                        break;
                    }
                }
                if (!found)
                {
                    mi.Purpose.Text = "";
                }
            }
        }

        /// <summary>
        /// Every box is switched before CurrentLang changes, so each one is recorded under the
        /// language it was showing. The first selection has no previous language and only sets
        /// CurrentLang. That first selection happens during construction, before the slots exist.
        /// </summary>
        private void cb_Lang_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.mChangingLang = true;

            CLang prevLang = this.CurrentLang;
            CLang newLang = (this.cb_Lang.SelectedItem as LangItem).Lang;

            if (prevLang != null)
            {
                // Top?
                ChangeTextForLang(this.t_MessageTop, newLang, prevLang);
                ChangeTextForLang(this.t_MessageMiddle, newLang, prevLang);
                ChangeTextForLang(this.t_MessageLower, newLang, prevLang);

                // Do on each menu
                foreach (PatronMenuItem mi in this.mMenuItems)
                {
                    this.ChangeTextForLang(mi, newLang, prevLang);
                }
            }

            this.CurrentLang = newLang;
            this.mChangingLang = false;
        }
    }

}
