/*
 * Looks up an employee from an identifier that is typed or swiped on a card reader, then lists
 * every outstanding issue found for that person. Keystrokes from the controls go through
 * InterceptKeyPress. Enter searches all identifier kinds. A leading '%' starts buffering reader
 * data until Enter; ProcessScanData then parses it into the ID box and searches one kind only.
 * FindEmployee resolves mEmployeeKey, loads name and status, then runs a fixed series of checks
 * that share one Query and append rows to lv_Notes, some of which set Hold. It finishes by
 * emailing the report quietly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Search results live in form fields: mEmployeeKey is null whenever no employee is shown, and
    /// ClearFields must run before a new lookup so rows from a previous employee are not mixed in.
    /// </summary>
    public class VerifyEmployee : Form
    {
        /// <summary>
        /// Each value is a separate bit that FindEmployee tests to enable one search; eAll sets all
        /// sixteen low bits, so it includes every search. For example, passing eLicenses alone
        /// skips the employee, phone and comp card lookups.
        /// </summary>
        [Flags]
        enum EIDTypes
        {
            eEmployeeID = 0x0001,
            ePhoneNumber = 0x0008,
            eCompCard = 0x0200,
            eLicenses = 0x0400,
            eAll = 0xFFFF,
        };

        /// <summary>
        /// Matches ShowEmployeePhotoCallback so that method can pass itself to Invoke when called
        /// off the UI thread.
        /// </summary>
        private delegate void ShowEmployeePhotoCallbackDelegate(bool inThumbnail, Employee inEmployee);

        /// <summary>
        /// Used for every query, local setting, server value, permission check and the usage log
        /// entry.
        /// </summary>
        private ConnMgr mConnMgr;
        private MainForm mMainForm;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_EmployeeID;
        private System.Windows.Forms.Label l_Employee;
        private System.Windows.Forms.Label l_Name;
        private System.Windows.Forms.ListView lv_Notes;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ColumnHeader ch_Type;
        private System.Windows.Forms.ColumnHeader ch_Notes;
        private System.Windows.Forms.PictureBox pb_Photo;
        private System.Windows.Forms.Button b_Clear;
        private System.Windows.Forms.Label l_Hold;
        private System.Windows.Forms.Button b_EditEmployee;
        private System.Windows.Forms.Button b_Release;
        private System.Windows.Forms.Button b_Email;

        /// <summary>
        /// True from a '%' keystroke until the next Enter; while it is set, keystrokes are buffered
        /// and not handled as normal input.
        /// </summary>
        private bool mScanning;
        /// <summary>
        /// Created at the '%' that starts a scan and set back to null once ProcessScanData has read
        /// it.
        /// </summary>
        private StringBuilder mScanData;
        private bool mHold;
        /// <summary>
        /// Set by FindEmployee and cleared by ClearFields; the photo callback, Edit and Release all
        /// test it to know which employee, if any, is on screen.
        /// </summary>
        private PrimaryKey mEmployeeKey;
        /// <summary>
        /// Set by GetEmployeeStats before the checks run; several checks return early or change
        /// their query when it is eInactive or eActive.
        /// </summary>
        private Employee.EStatus mStatus;
        private Employee.EClassification mClassification;

        /// <summary>
        /// The same key handler is attached to the ID box, every button, the notes list and the
        /// form, so reader input is caught by whichever of these receives the keystrokes.
        /// </summary>
        public VerifyEmployee(ConnMgr inConnMgr, MainForm inMainForm)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mMainForm = inMainForm;

            t_EmployeeID.KeyPress += new KeyPressEventHandler(InterceptKeyPress);
            b_Clear.KeyPress += new KeyPressEventHandler(InterceptKeyPress);
            b_EditEmployee.KeyPress += new KeyPressEventHandler(InterceptKeyPress);
            b_Email.KeyPress += new KeyPressEventHandler(InterceptKeyPress);
            b_Release.KeyPress += new KeyPressEventHandler(InterceptKeyPress);
            lv_Notes.KeyPress += new KeyPressEventHandler(InterceptKeyPress);
            this.KeyPress += new KeyPressEventHandler(InterceptKeyPress);

            // Writes one usage entry each time the form is built.
            UsageLog.RecordAction(mConnMgr, UsageLog.EAction.eVerifyEmployee);
        }

        /// <summary>
        /// Small state machine for keyboard and card reader input. Example: a swipe sending
        /// "%B...\r" clears all fields at '%', appends every following character to mScanData with
        /// Handled set so none reach the focused control, then at '\r' leaves scan mode and parses
        /// the buffer. Outside scan mode, Enter searches whatever was typed and other characters
        /// pass through untouched.
        /// </summary>
        void InterceptKeyPress(object sender, KeyPressEventArgs e)
        {
            if (mScanning)
            {
                // In scanning mode
                if (e.KeyChar == '\r')
                {
                    // The flag is cleared before parsing, so scan mode has already ended if
                    // ProcessScanData throws and the next keystroke is treated as normal input.
                    mScanning = false;
                    ProcessScanData();
                }
                else
                {
                    mScanData.Append(e.KeyChar);
                }
                e.Handled = true;
                return;
            }

            // The typed ID is kept (ClearFields(false)) because FindEmployee reads it from the
            // text box.
            if (e.KeyChar == '\r')
            {
                // Read from the ID
                ClearFields(false);
                FindEmployee(EIDTypes.eAll);
            }
            else if (e.KeyChar == '%')
            {
                // Process CR text
                ClearFields(true);
                // The '%' itself is stored because ProcessScanData checks that the buffer begins
                // with it.
                mScanData = new StringBuilder();
                mScanData.Append(e.KeyChar);
                mScanning = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns at once on an empty ID box, changing nothing. The searches run in the order
        /// employee number, phone, license, comp card, each only if its flag is set, and the first
        /// one that returns a key wins. One Query object serves every search and check; each step
        /// replaces its text with Reset before running. On a match the checks append rows in the
        /// order they are called, so that order is the order of rows in the list and in the email.
        /// </summary>
        private void FindEmployee(EIDTypes inTypes)
        {
            if (t_EmployeeID.Text.Length == 0)
                return;

            // This text is never run: every search and check calls Reset before Run.
            Query q = new Query(mConnMgr, "SELECT * FROM Employees WHERE PK_Index=0", "employees", false);
            // Cleared first so that, when no selected search matches, the key stays null and the
            // not-found branch is taken.
            mEmployeeKey = null;

            // The highest priority is the employee number and PIN
            if (mEmployeeKey == null && (inTypes & EIDTypes.eEmployeeID) != 0)
                mEmployeeKey = SearchEmployees(q);

            // Next check if this is a phone number
            if (mEmployeeKey == null && (inTypes & EIDTypes.ePhoneNumber) != 0)
                mEmployeeKey = SearchPhoneNumbers(q);

            // Next check if this is a license number
            if (mEmployeeKey == null && (inTypes & EIDTypes.eLicenses) != 0)
                mEmployeeKey = SearchLicenses(q);

            // Finally check to see if this is a compensation card number
            if (mEmployeeKey == null && (inTypes & EIDTypes.eCompCard) != 0)
                mEmployeeKey = SearchCompCards(q);

            // The display was already cleared by the caller, so after this message the form shows
            // no employee.
            if (mEmployeeKey == null)
            {
                MessageBox.Show(this, "No employee found", "Search", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                return;
            }

            b_EditEmployee.Enabled = true;
            b_Email.Enabled = true;
            // Starts the new employee unheld, which also enables Release; FindGroups may set it
            // back to true.
            Hold = false;

            // Must come first: it sets mStatus, which the license, skill and incident checks read
            // to skip inactive employees.
            GetEmployeeStats(q);
            FindGroups(q);
            VerifyAuthorizations(q);
            VerifyPhoneNumbers(q);
            VerifyAddresses(q);
            FindExpiredLicenses(q);
            FindExpiredSkills(q);
            FindPickups(q);
            FindUnreturnedEquipment(q);
            FindOpenIncidentReports(q);
            FindOpenCounselingStatements(q);
            FindPendingDeductions(q);
            FindPendingInterviews(q);
            
            // Sent quietly on every successful lookup, so a mail failure here shows no message.
            DoEmail(true);

            q.Close();
        }

        /// <summary>
        /// Lists deductions for this employee that are marked OnHold. The LEFT JOIN keeps a
        /// deduction with no matching type; its Name is then null and the text starts with " - ".
        /// </summary>
        private void FindPendingDeductions(Query q)
        {
            string sql = "SELECT deductiontypes.Name, empdeductions.Descr, empdeductions.PK_Index FROM empdeductions " +
                "LEFT JOIN deductiontypes ON empdeductions.FK_DeductionTypes=deductiontypes.PK_Index " +
                "WHERE FK_Employees=@FK_Employees AND OnHold=@OnHold";

            q.Reset(sql);
            q.AddInputParameter("@FK_Employees", mEmployeeKey);
            q.AddInputParameter("@OnHold", true);

            foreach (DataRow row in q.Run().Rows)
            {
                AddItem(row, "Deduction", (row["Name"] as string) + " - " + (row["Descr"] as string));
            }
        }

        /// <summary>
        /// Lists receivable entries due today or later whose Options include the interview bit. The
        /// time of day in ExpTime is added to the Exp date; for example a 14:30 time shows as "@
        /// 1430" because "HHmm" is a 24-hour format.
        /// </summary>
        private void FindPendingInterviews(Query q)
        {
            string sql = "SELECT received.Exp, received.ExpTime, received.Comment, received.PK_Index FROM received " +
                "LEFT JOIN receivables ON received.FK_Receivables=receivables.PK_Index " +
                "WHERE FK_Employees=@FK_Employees AND Exp>=@Exp AND (Options & @Options) <> 0";

            q.Reset(sql);
            q.AddInputParameter("@FK_Employees", mEmployeeKey);
            q.AddInputParameter("@Exp", DateTime.Today);
            q.AddInputParameter("@Options", (int)Define_Receivables.EOptions.eReportInterview);

            foreach (DataRow row in q.Run().Rows)
            {
                DateTime dt = (DateTime)row["Exp"];
                dt = dt.Add((TimeSpan)row["ExpTime"]);
                AddItem(row, "Interview/Meeting", String.Format("{0} @ {1} - {2}", dt.ToShortDateString(), dt.ToString("HHmm"), row["Comment"]));
            }
        }

        /// <summary>
        /// Runs through granted authorizations whose type is not deprecated and asks
        /// Employee.VerifyAuthorization whether each still holds; only failing ones are listed,
        /// with the status text that call fills in. Types marked ReqEmployment are skipped, and a
        /// missing column counts as false. An exception stops the remaining rows and is swallowed.
        /// </summary>
        private void VerifyAuthorizations(Query q)
        {
            try
            {
                string sql = "SELECT authtypes.* FROM authorizations " +
                    "INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index " +
                    "WHERE FK_Employees=@FK_Employees AND Permission=@Permission AND authtypes.Deprecated=@Deprecated";

                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);
                q.AddInputParameter("@Permission", (int)Authorizations.EPermission.eGranted);
                q.AddInputParameter("@Deprecated", false);
                foreach (DataRow row in q.Run().Rows)
                {
                    // skip authorizations that require employment
                    if (Query.ExtractBool(row, "ReqEmployment", false))
                        continue;
                    string status = "";
                    // The key is built from the authtypes row, since the query selects only
                    // authtypes columns.
                    PrimaryKey typeID = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                    if (!Employee.VerifyAuthorization(mConnMgr, mEmployeeKey, typeID, true, ref status, false))
                        AddItem(row, "Authorization", (row["Descr"] as string) + " - " + status);
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds at most one row: one text when the employee has no addresses, another when none has
        /// been modified since one year before today. For example, if the only address was last
        /// changed thirteen months ago, the second text is added.
        /// </summary>
        private void VerifyAddresses(Query q)
        {
            try
            {

                //check to see if they have any addresses on file
                string sql = "SELECT COUNT(*) FROM addresses WHERE FK_Employees=@FK_Employees";
                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);
                // COUNT(*) is cast to long, so the provider must return a 64-bit count; any other
                // type throws and the catch below skips the check.
                if ((long)q.Run().Rows[0][0] == 0)
                {
                    string type = "Addresses";
                    string status = "No valid addresses on record";
                    AddItem(null, type, status);
                }
                else   //check to see if any addresses have been updated in the last year
                {
                    sql = "SELECT COUNT(*) FROM addresses WHERE FK_Employees=@FK_Employees AND PK_Modified>=@ModDate";
                    q.Reset(sql);
                    q.AddInputParameter("@FK_Employees", mEmployeeKey);
                    q.AddInputParameter("@ModDate", DateTime.Today.AddYears(-1));
                    if ((long)q.Run().Rows[0][0] == 0)
                    {
                        string type = "Addresses";
                        string status = "No address has been modified within 1 year";
                        AddItem(null, type, status);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Same two steps as VerifyAddresses, but only numbers flagged Valid are counted, so a
        /// person whose only numbers are invalid gets the "no valid phone numbers" row.
        /// </summary>
        private void VerifyPhoneNumbers(Query q)
        {
            try
            {

                //check to see if they have any phone numbers on file
                string sql = "SELECT COUNT(*) FROM phonenums WHERE FK_Employees=@FK_Employees AND Valid=@Valid";
                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);
                q.AddInputParameter("@Valid", true);
                if ((long)q.Run().Rows[0][0] == 0)
                {
                    string type = "Phone Numbers";
                    string status = "No valid phone numbers on record";
                    AddItem(null, type, status);
                }
                else   //check to see if any numbers have been updated in the last year
                {
                    sql = "SELECT COUNT(*) FROM phonenums WHERE FK_Employees=@FK_Employees AND Valid=@Valid AND PK_Modified>=@ModDate";
                    q.Reset(sql);
                    q.AddInputParameter("@FK_Employees", mEmployeeKey);
                    q.AddInputParameter("@Valid", true);
                    q.AddInputParameter("@ModDate", DateTime.Today.AddYears(-1));
                    if ((long)q.Run().Rows[0][0] == 0)
                    {
                        string type = "Phone Numbers";
                        string status = "No valid phone numbers have been modified within 1 year";
                        AddItem(null, type, status);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Lists each counseling statement not yet closed, whatever the employee's status, using
        /// its summary as the note.
        /// </summary>
        private void FindOpenCounselingStatements(Query q)
        {
            try
            {
                string sql = "SELECT PK_Index, Summary FROM counselstmts " +
                    "WHERE FK_Employees=@FK_Employees AND Closed=@Closed";

                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);
                q.AddInputParameter("@Closed", false);

                foreach (DataRow row in q.Run().Rows)
                {
                    string type = "Open CS";
                    string status = row["Summary"] as string;
                    AddItem(row, type, status);
                }
            }
            catch { }
        }

        /// <summary>
        /// Lists each open incident report by summary; inactive employees are skipped entirely.
        /// </summary>
        private void FindOpenIncidentReports(Query q)
        {
            if (mStatus == Employee.EStatus.eInactive)
                return;

            try
            {
                string sql = "SELECT PK_Index, Summary FROM incidents " +
                    "WHERE FK_Employees=@FK_Employees AND Closed=@Closed";

                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);
                q.AddInputParameter("@Closed", false);

                foreach (DataRow row in q.Run().Rows)
                {
                    string type = "Open IR";
                    string status = row["Summary"] as string;
                    AddItem(row, type, status);
                }
            }
            catch { }
        }

        private void FindUnreturnedEquipment(Query q)
        {
            try
            {
                string sql = "SELECT eq_checkout.PK_Index, equipment.Descr, eq_checkout.Quantity, eq_checkout.Exp FROM eq_checkout " +
                    "INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index " +
                    "WHERE eq_checkout.FK_Employees=@FK_Employees";

                if (mStatus == Employee.EStatus.eActive)
                    sql += " AND Exp<=@Exp";

                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);
                if (mStatus == Employee.EStatus.eActive)
                    q.AddInputParameter("@Exp", DateTime.Today);

                foreach (DataRow row in q.Run().Rows)
                {
                    string type = "Equipment";
                    // Quantity is unboxed as int, so the column must come back as a 32-bit integer
                    // or the cast throws and the whole check is skipped.
                    string status = (row["Descr"] as string) + " (" + ((int)row["Quantity"]) + ")";
                    AddItem(row, type, status);
                }
            }
            catch { }
        }

        /// <summary>
        /// Lists each pickup not yet marked complete, named by its receivable's description.
        /// </summary>
        private void FindPickups(Query q)
        {
            try
            {
                string sql = "SELECT pickups.PK_Index, receivables.Descr FROM pickups " +
                    "INNER JOIN receivables ON pickups.FK_Receivables=receivables.PK_Index " +
                    "WHERE pickups.FK_Employees=@FK_Employees AND Complete=@Complete";

                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);
                q.AddInputParameter("@Complete", false);

                foreach (DataRow row in q.Run().Rows)
                {
                    string type = "Pickup Item";
                    string status = row["Descr"] as string;
                    AddItem(row, type, status);
                }
            }
            catch { }
        }

        /// <summary>
        /// Only groups whose Options include eReportOnVerify are listed. A reported group that also
        /// has eHoldVerify puts the employee on hold and shows its row in red; eHoldVerify without
        /// eReportOnVerify has no effect here.
        /// </summary>
        private void FindGroups(Query q)
        {
            try
            {
                string sql = "SELECT empgroupmems.PK_Index, empgroups.Name, empgroups.Options FROM empgroupmems " +
                    "INNER JOIN empgroups ON empgroupmems.FK_Groups=empgroups.PK_Index " +
                    "WHERE empgroupmems.FK_Employees=@FK_Employees";

                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);

                foreach (DataRow row in q.Run().Rows)
                {
                    Groups.EOptions options = (Groups.EOptions)row["Options"];
                    if ((options & Groups.EOptions.eReportOnVerify) != 0)
                    {
                        string type = "Group";
                        string status = row["Name"] as string;
                        if ((options & Groups.EOptions.eHoldVerify) != 0)
                        {
                            type = "Group [HOLD]";
                            Hold = true;
                            AddItem(row, type, status, true);
                        }
                        else
                            AddItem(row, type, status);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Selects skills whose Exp is on or before thirty days before today, then labels each row
        /// by comparing Exp with today. For example, an Exp forty-five days ago is on or before
        /// today and is labelled "Expired Skill". Inactive employees are skipped.
        /// </summary>
        private void FindExpiredSkills(Query q)
        {
            if (mStatus == Employee.EStatus.eInactive)
                return;

            try
            {
                string sql = "SELECT skills.PK_Index, skilltypes.Descr, skills.Exp FROM skills " +
                    "INNER JOIN skilltypes ON skills.FK_SkillTypes=skilltypes.PK_Index " +
                    "WHERE FK_Employees=@FK_Employees AND Exp<=@Exp";

                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);
                q.AddInputParameter("@Exp", DateTime.Today.AddDays(-30));

                foreach (DataRow row in q.Run().Rows)
                {
                    if (!row.IsNull("Exp"))
                    {
                        DateTime dt = (DateTime)row["Exp"];
                        string name = row["Descr"] as string;
                        string type = "Expiring Skill";
                        if (dt <= DateTime.Today)
                            type = "Expired Skill";
                        AddItem(row, type, name);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same date rule and labels as FindExpiredSkills, applied to licenses, with one addition:
        /// a license whose type names a superseding type is skipped when the employee holds a valid
        /// license of that type.
        /// </summary>
        private void FindExpiredLicenses(Query q)
        {
            if (mStatus == Employee.EStatus.eInactive)
                return;

            try
            {
                string sql = "SELECT licenses.PK_Index, licensetypes.Descr, licenses.Exp, licensetypes.SupercededBy FROM licenses " +
                    "INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index " +
                    "WHERE FK_Employees=@FK_Employees AND Exp<=@Exp";

                q.Reset(sql);
                q.AddInputParameter("@FK_Employees", mEmployeeKey);
                q.AddInputParameter("@Exp", DateTime.Today.AddDays(-30));

                foreach (DataRow row in q.Run().Rows)
                {
                    if (!row.IsNull("Exp"))
                    {
                        if (!row.IsNull("SupercededBy"))
                        {
                            // We need to check to see if there's a license that supercedes this one!
                            sql = "SELECT COUNT(*) FROM licenses " +
                                "INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index " +
                                "WHERE FK_Employees=@FK_Employees AND FK_LicenseTypes=@FK_LicenseTypes AND Valid=@Valid";
                            // Reusing q here replaces its text, while the loop keeps iterating the
                            // DataTable that the earlier Run returned.
                            q.Reset(sql);
                            q.AddInputParameter("@FK_Employees", mEmployeeKey);
                            q.AddInputParameter("@FK_LicenseTypes", row["SupercededBy"]);
                            q.AddInputParameter("@Valid", true);
                            // Any count above zero means the newer license exists, so this row is
                            // not reported.
                            if (Convert.ToInt64(q.Run().Rows[0][0]) != 0)
                                continue;
                        }

                        DateTime dt = (DateTime)row["Exp"];
                        string name = row["Descr"] as string;
                        string type = "Expiring License";
                        if (dt <= DateTime.Today)
                            type = "Expired License";
                        AddItem(row, type, name);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds a row in red; FindGroups calls this overload for groups that put the employee on
        /// hold.
        /// </summary>
        private void AddItem(DataRow row, string inType, string inNotes, bool inHold)
        {
            string[] items = { inType, inNotes };
            PKListItem lvi = new PKListItem(row, items);
            lvi.ForeColor = Color.Red;
            lv_Notes.Items.Add(lvi);
        }

        /// <summary>
        /// Callers pass a null row for notes that have no record behind them, such as the address,
        /// phone and photo messages.
        /// </summary>
        private void AddItem(DataRow row, string inType, string inNotes)
        {
            string[] items = { inType, inNotes };
            PKListItem lvi = new PKListItem(row, items);

            lv_Notes.Items.Add(lvi);
        }

        /// <summary>
        /// Matches the ID box text exactly against card numbers for employees of classification
        /// eEmployee; when several rows match, the first returned is used.
        /// </summary>
        private PrimaryKey SearchCompCards(Query q)
        {
            // Perform CP lookup
            string sql = "SELECT FK_Employees FROM compcards " +
                "INNER JOIN employees ON compcards.FK_Employees=employees.PK_Index " +
                "WHERE Classification=@Classification AND Number=@Number";

            q.Reset(sql);
            q.AddInputParameter("@Number", t_EmployeeID.Text);
            q.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee);
            DataTable dt = q.Run();
            if (dt.Rows.Count == 0)
                return null;

            return new PrimaryKey(dt.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
        }

        /// <summary>
        /// The lookup runs only when the stripped text is exactly ten characters long, so shorter
        /// IDs and PINs never query the phone table.
        /// </summary>
        private PrimaryKey SearchPhoneNumbers(Query q)
        {
            string num = PhoneNumFilter.Strip(t_EmployeeID.Text);
            if (num.Length != 10)
                return null;

            // Perform phone number lookup
            string sql = "SELECT FK_Employees FROM phonenums " +
                "INNER JOIN employees ON phonenums.FK_Employees=employees.PK_Index " +
                "WHERE Classification=@Classification AND Number=@Number";

            q.Reset(sql);
            q.AddInputParameter("@Number", num);
            q.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee);
            DataTable dt = q.Run();
            if (dt.Rows.Count == 0)
                return null;

            return new PrimaryKey(dt.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
        }

        /// <summary>
        /// Matches the text against EmployeeID (upper-cased), PIN (as typed) or SSN (after
        /// SSNFilter.Strip). Text starting with "CR" is also read as hex: "CR1A" gives 26 and
        /// appends "OR PK_Index=26". A failed parse leaves 0, which adds nothing.
        /// </summary>
        private PrimaryKey SearchEmployees(Query q)
        {
            int keyValue = 0;
            try
            {
                if (t_EmployeeID.Text.StartsWith("CR"))
                    keyValue = Int32.Parse(t_EmployeeID.Text.Substring(2), System.Globalization.NumberStyles.HexNumber);
            }
            catch { }

            // Perform an employee number lookup
            string sql = "SELECT employees.PK_Index FROM employees WHERE Classification=@Classification " +
                "AND (EmployeeID=@Number OR PIN=@PIN OR SSN=@SSN)";
            // SQL gives AND higher precedence than OR, so the appended PK_Index test is not
            // limited by the Classification condition.
            if (keyValue != 0)
                sql += " OR PK_Index=" + keyValue.ToString();

            q.Reset(sql);
            q.AddInputParameter("@Number", t_EmployeeID.Text.ToUpper());
            q.AddInputParameter("@PIN", t_EmployeeID.Text);
            q.AddInputParameter("@SSN", SSNFilter.Strip(t_EmployeeID.Text));
            q.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee);
            DataTable dt = q.Run();
            if (dt.Rows.Count == 0)
                return null;

            return new PrimaryKey(dt.Rows[0], "PK_Index", PrimaryKey.EOwner.eUnknown);
        }

        /// <summary>
        /// Tests the same text against both license number columns, for employees of classification
        /// eEmployee only.
        /// </summary>
        private PrimaryKey SearchLicenses(Query q)
        {
            // Perform license number lookup
            string sql = "SELECT FK_Employees FROM licenses " +
                "INNER JOIN employees ON licenses.FK_Employees=employees.PK_Index " +
                "WHERE Classification=@Classification AND (Num1=@Num1 OR Num2=@Num2)";
            q.Reset(sql);
            q.AddInputParameter("@Num1", t_EmployeeID.Text);
            q.AddInputParameter("@Num2", t_EmployeeID.Text);
            q.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee);
            DataTable dt = q.Run();
            if (dt.Rows.Count == 0)
                return null;

            return new PrimaryKey(dt.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
        }

        /// <summary>
        /// Reads the located employee by key, expecting one row, and shows "First Last
        /// (EmployeeID)"; a null part becomes empty text. Status and Classification are unboxed as
        /// long and then narrowed, so those columns must come back as 64-bit values. It ends by
        /// starting the photo load.
        /// </summary>
        private void GetEmployeeStats(Query q)
        {
            string sql = "SELECT FirstName,LastName,EmployeeID,Status,Classification FROM employees WHERE " + PrimaryKey.WhereClause;
            q.Reset(sql);
            mEmployeeKey.AddWhereParms(q);
            DataTable table = q.Run();

            string nameID = (table.Rows[0]["FirstName"] as string) + " " + (table.Rows[0]["LastName"] as string) +
                " (" + (table.Rows[0]["EmployeeID"] as string) + ")";
            l_Employee.Text = nameID;
            mStatus = (Employee.EStatus)(int)(long)table.Rows[0]["Status"];
            mClassification = (Employee.EClassification)(int)(long)table.Rows[0]["Classification"];

            LoadPhoto(q);
        }

        /// <summary>
        /// Can be called from another thread: Invoke re-runs it on the UI thread and waits until
        /// that call finishes. A result for a key other than the one now shown is dropped, so a
        /// slow photo cannot land on a later employee.
        /// </summary>
        protected void ShowEmployeePhotoCallback(bool inThumbnail, Employee inEmployee)
        {
            if (InvokeRequired)
            {
                // Delegate back to thread
                ShowEmployeePhotoCallbackDelegate func = new ShowEmployeePhotoCallbackDelegate(ShowEmployeePhotoCallback);
                Invoke(func, inThumbnail, inEmployee);
                return;
            }

            // Ensure that the employee being reported on corresponds to the employee being displayed
            if (inEmployee.Key != mEmployeeKey)
                return;

            pb_Photo.Image = (Image)inEmployee.GetPhoto(mConnMgr);

            // Check photo date to see if it's recent enough
            if (inEmployee.GetPhotoDate(mConnMgr).AddYears(2) < DateTime.Today)
                AddItem(null, "Photo", "Employee photo is out of date");
        }

        /// <summary>
        /// Only starts the fetch; the image and any age note arrive later through
        /// ShowEmployeePhotoCallback.
        /// </summary>
        private void LoadPhoto(Query q)
        {
            Employee emp = new Employee(mEmployeeKey);
            emp.GetPhotoAsync(mConnMgr, ShowEmployeePhotoCallback);
        }

        /// <summary>
        /// Setting it always resets the label to red "Hold" and shows it only while holding, which
        /// also hides an earlier "Released" label. Release is enabled only while not holding.
        /// </summary>
        private bool Hold
        {
            get
            {
                return mHold;
            }
            set
            {
                mHold = value;
                l_Hold.Text = "Hold";
                l_Hold.ForeColor = Color.Red;
                l_Hold.Visible = mHold;
                b_Release.Enabled = !mHold;
            }
        }

        /// <summary>
        /// Resets the result display and the current key. Passing false keeps the typed ID so Enter
        /// can search it.
        /// </summary>
        private void ClearFields(bool inClearIDField)
        {
            Hold = false;

            if (inClearIDField)
                t_EmployeeID.Text = "";
            l_Employee.Text = "Employee";
            pb_Photo.Image = null;
            lv_Notes.Items.Clear();
            mEmployeeKey = null;
            b_EditEmployee.Enabled = false;
            // Must follow the Hold assignment above, which enables Release; this leaves it
            // disabled until a lookup succeeds.
            b_Release.Enabled = false;
            b_Email.Enabled = false;
        }

        /// <summary>
        /// Turns a buffered swipe into an ID in the text box and runs one targeted search. If the
        /// box holds exactly "DEBUG", the raw buffer is placed in it instead and nothing is
        /// searched. Data not starting with '%', or whose next field is neither "TX" nor starts
        /// with 'B', is ignored.
        /// </summary>
        private void ProcessScanData()
        {
            // Process the barcode or mag stripe data and convert any CR#'s to employee numbers
            string inStr = mScanData.ToString();
            mScanData = null;

            if (t_EmployeeID.Text.CompareTo("DEBUG") == 0)
            {
                t_EmployeeID.Text = inStr;
                return;
            }

            int inOffset = 0;
            // The second field is requested two characters long, so the comp card branch tests
            // only its first character.
            string inField = VerifyDL.ExtractField(inStr, ref inOffset, 1);
            if (inField[0] == '%')
            {
                inField = VerifyDL.ExtractField(inStr, ref inOffset, 2);
                if (string.Compare(inField, "TX") == 0)
                {
                    ProcessTXDL(inStr);
                    FindEmployee(EIDTypes.eLicenses);
                }
                else if (inField[0] == 'B')
                {
                    ProcessCompCard(inStr);
                    FindEmployee(EIDTypes.eCompCard);
                }
            }
        }

        /// <summary>
        /// Parses the buffer again from the start: '%', one format character, then up to sixteen
        /// characters ending at '^' as the card number. The text box changes only on a non-empty
        /// number; a failure or exception leaves it as it was, empty since the swipe began, so
        /// FindEmployee then returns without searching.
        /// </summary>
        private void ProcessCompCard(string s)
        {
            try
            {
                int offset = 0;
                string item = VerifyDL.ExtractField(s, ref offset, 1);          //%
                if (item[0] != '%')
                    return;
                item = VerifyDL.ExtractField(s, ref offset, 1);                 //B
                item = VerifyDL.ExtractField(s, ref offset, 16, '^');           //Card number

                if (item != null && item.Length > 0)
                    t_EmployeeID.Text = item;
            }
            catch { }
        }

        /// <summary>
        /// Steps over the first track's name, address and city fields to its '?' end marker, then
        /// requires ';' and a six-character field beginning with '6'. The text up to '=' becomes
        /// the license number in the ID box. Any mismatch or exception returns early, leaving the
        /// box empty so the following search does nothing.
        /// </summary>
        private void ProcessTXDL(string s)
        {
            try
            {
                int offset = 0;
                string item = VerifyDL.ExtractField(s, ref offset, 1);          //%
                if (item[0] != '%')
                    return;
                item = VerifyDL.ExtractField(s, ref offset, 2);                 //TX
                item = VerifyDL.ExtractField(s, ref offset, 13, '^');           //name
                item = VerifyDL.ExtractField(s, ref offset, 35, '^');           //address
                item = VerifyDL.ExtractField(s, ref offset, 0, '^');            //city
                item = VerifyDL.ExtractField(s, ref offset, 1);              //end sentinel
                if (item[0] != '?')
                    return;
                item = VerifyDL.ExtractField(s, ref offset, 1);              //;?
                if (item[0] != ';')
                    return;
                item = VerifyDL.ExtractField(s, ref offset, 6);              //ISO
                if (item[0] != '6')
                    return;
                item = VerifyDL.ExtractField(s, ref offset, 0, '=');

                if (item != null && item.Length > 0)
                    t_EmployeeID.Text = item;
            }
            catch { }
        }

        /// <summary>
        /// Clears the typed ID as well and returns focus so the next ID or swipe goes to the box.
        /// </summary>
        private void b_Clear_Click(object sender, EventArgs e)
        {
            ClearFields(true);
            t_EmployeeID.Focus();
        }

        /// <summary>
        /// Does nothing without a current employee or without the kEmployee_Edit permission;
        /// neither case shows a message.
        /// </summary>
        private void b_EditEmployee_Click(object sender, EventArgs e)
        {
            if (mEmployeeKey == null)
                return;

            if (!mConnMgr.Allows(Permissions.kEmployee_Edit))
                return;

            // A null window is tolerated and simply not brought to the front.
            Form window = EditEmployee.GetWindow(mEmployeeKey, mConnMgr, mMainForm);
            if (window != null)
                window.BringToFront();
        }

        /// <summary>
        /// Shows the stored recipient in a yes/no prompt; only a No answer cancels. Otherwise the
        /// entered text is saved as the new recipient and the report is sent with errors shown.
        /// </summary>
        private void b_Email_Click(object sender, EventArgs e)
        {
            GetComment gc = new GetComment(GetComment.EButtonStyle.eYesNo, "Send Email Report",
                "Do you want to email this report to the following person?",
                mConnMgr.ReadLocalSetting("EMPVERIFYEMAIL", "hr@company.example"), null);
            if (gc.ShowDialog(this) == DialogResult.No)
                return;

            mConnMgr.SaveLocalSetting("EMPVERIFYEMAIL", gc.Comment);

            DoEmail(false);
        }

        /// <summary>
        /// Builds the subject and body from the name label and every list row, as type, two tabs,
        /// then note, and prefixes "HOLD: " while Hold is set. SendAsync returns before delivery,
        /// so the catch covers only errors raised while building or starting the send; inQuiet
        /// hides even those.
        /// </summary>
        private void DoEmail(bool inQuiet)
        {
            try
            {
                // Send email
                string useremail = mConnMgr.ReadLocalSetting("EMPVERIFYEMAIL", "hr@company.example");
                string fromemail = "hr@company.example";
                string subject = "Employee Report - " + l_Employee.Text;
                string body =
                    "The following report shows issues found when verifying the employee:\n\n";
                body += "Name: " + l_Employee.Text + "\n\n";
                if (Hold)
                {
                    body += "*** This employee is on hold pending resolution to one or more of the issues.\n\n";
                    subject = "HOLD: " + subject;
                }
                foreach (PKListItem lvi in lv_Notes.Items)
                    body += lvi.Text + "\t\t" + lvi.SubItems[1].Text + "\n";

                System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage(fromemail, useremail, subject, body);
                // When the recipient was changed from the default, the default report address is
                // added as a blind copy.
                if (string.Compare(useremail, "hr@company.example")!=0)
                   msg.Bcc.Add("hr@company.example");

                var client = new System.Net.Mail.SmtpClient("smtp.company.example");
                client.UseDefaultCredentials = false;
                client.Credentials = new System.Net.NetworkCredential(
                    mConnMgr.GetServerValue("MAIL_Username", "it@company.example", false),
                    mConnMgr.GetServerValue("MAIL_Password", "<MAIL_PASSWORD>", false));
                client.SendAsync(msg, null);
            }
            catch (Exception ex)
            {
                if (!inQuiet)
                    MessageBox.Show(this, "An error occurred while sending the email.  Please try again.\r\n\r\n" + ex.Message, "Error Sending Email");
            }

        }

        /// <summary>
        /// Only for a loaded employee not on hold: records the ePayrollReleased event and shows a
        /// green "Released" label. The button stays enabled, so each further click records the
        /// event again.
        /// </summary>
        private void b_Release_Click(object sender, EventArgs e)
        {
            if (!Hold && mEmployeeKey != null)
            {
                Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.ePayrollReleased);
                l_Hold.ForeColor = Color.Green;
                l_Hold.Text = "Released";
                l_Hold.Visible = true;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components!=null))
            {
                components.Dispose();
            }
            base.Dispose (disposing);
        }


        /// <summary>
        /// Designer layout; text, positions and sizes come from the form's resource file through
        /// ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VerifyEmployee));
            this.label1 = new System.Windows.Forms.Label();
            this.t_EmployeeID = new System.Windows.Forms.TextBox();
            this.l_Employee = new System.Windows.Forms.Label();
            this.l_Name = new System.Windows.Forms.Label();
            this.lv_Notes = new System.Windows.Forms.ListView();
            this.ch_Type = new System.Windows.Forms.ColumnHeader();
            this.ch_Notes = new System.Windows.Forms.ColumnHeader();
            this.label3 = new System.Windows.Forms.Label();
            this.pb_Photo = new System.Windows.Forms.PictureBox();
            this.b_Clear = new System.Windows.Forms.Button();
            this.l_Hold = new System.Windows.Forms.Label();
            this.b_EditEmployee = new System.Windows.Forms.Button();
            this.b_Release = new System.Windows.Forms.Button();
            this.b_Email = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Photo)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_EmployeeID
            // 
            resources.ApplyResources(this.t_EmployeeID, "t_EmployeeID");
            this.t_EmployeeID.Name = "t_EmployeeID";
            // 
            // l_Employee
            // 
            resources.ApplyResources(this.l_Employee, "l_Employee");
            this.l_Employee.Name = "l_Employee";
            // 
            // l_Name
            // 
            resources.ApplyResources(this.l_Name, "l_Name");
            this.l_Name.Name = "l_Name";
            // 
            // lv_Notes
            // 
            resources.ApplyResources(this.lv_Notes, "lv_Notes");
            this.lv_Notes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Type,
            this.ch_Notes});
            this.lv_Notes.Name = "lv_Notes";
            this.lv_Notes.UseCompatibleStateImageBehavior = false;
            this.lv_Notes.View = System.Windows.Forms.View.Details;
            // 
            // ch_Type
            // 
            resources.ApplyResources(this.ch_Type, "ch_Type");
            // 
            // ch_Notes
            // 
            resources.ApplyResources(this.ch_Notes, "ch_Notes");
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // pb_Photo
            // 
            resources.ApplyResources(this.pb_Photo, "pb_Photo");
            this.pb_Photo.Name = "pb_Photo";
            this.pb_Photo.TabStop = false;
            // 
            // b_Clear
            // 
            resources.ApplyResources(this.b_Clear, "b_Clear");
            this.b_Clear.Name = "b_Clear";
            this.b_Clear.UseVisualStyleBackColor = true;
            this.b_Clear.Click += new System.EventHandler(this.b_Clear_Click);
            // 
            // l_Hold
            // 
            resources.ApplyResources(this.l_Hold, "l_Hold");
            this.l_Hold.ForeColor = System.Drawing.Color.Red;
            this.l_Hold.Name = "l_Hold";
            // 
            // b_EditEmployee
            // 
            resources.ApplyResources(this.b_EditEmployee, "b_EditEmployee");
            this.b_EditEmployee.Name = "b_EditEmployee";
            this.b_EditEmployee.UseVisualStyleBackColor = true;
            this.b_EditEmployee.Click += new System.EventHandler(this.b_EditEmployee_Click);
            // 
            // b_Release
            // 
            resources.ApplyResources(this.b_Release, "b_Release");
            this.b_Release.Name = "b_Release";
            this.b_Release.UseVisualStyleBackColor = true;
            this.b_Release.Click += new System.EventHandler(this.b_Release_Click);
            // 
            // b_Email
            // 
            resources.ApplyResources(this.b_Email, "b_Email");
            this.b_Email.Name = "b_Email";
            this.b_Email.UseVisualStyleBackColor = true;
            this.b_Email.Click += new System.EventHandler(this.b_Email_Click);
            // 
            // VerifyEmployee
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.b_Email);
            this.Controls.Add(this.b_Release);
            this.Controls.Add(this.b_EditEmployee);
            this.Controls.Add(this.l_Hold);
            this.Controls.Add(this.b_Clear);
            this.Controls.Add(this.pb_Photo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lv_Notes);
            this.Controls.Add(this.l_Name);
            this.Controls.Add(this.l_Employee);
            this.Controls.Add(this.t_EmployeeID);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "VerifyEmployee";
            ((System.ComponentModel.ISupportInitialize)(this.pb_Photo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
