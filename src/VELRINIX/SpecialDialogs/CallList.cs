/*
 * Shows the current user's phone-list categories as tabs and fills each tab with dialer panels for
 * the people and numbers filed under it. The constructor builds the tabs from phonelistcats, then
 * LoadPhoneNumbers queries phonelist once per tab and finds each tab's panel by the tab's text, so
 * the panel naming in CreateTab ties the two steps together. Groups can be added from the toolbar
 * or, through the static DoAddToCallList, from other forms; both paths go through DoCreateGroup.
 * The static sConnMgr and sDialog hold state only for the length of one DoAddToCallList call, so
 * that its static button handler can reach them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;

namespace HQ.SpecialDialogs {
    // 
    // Form Name: CallList
    // 
    //    Purpose: A form to show a categorized list of phone numbers and 
    //             easily call them from the form
    // 

    public partial class CallList : Form {
        // CallList(ConnMgr inConnMgr) - Form constructor
        // 
        //   inConnMgr - connection manager
        public CallList(ConnMgr inConnMgr) {
            // Must run first, because it creates tc_Categories, which both loaders below use.
            InitializeComponent();

            // Stored before loading because every query the loaders build runs on this connection.
            mConnMgr = inConnMgr;

            LoadCategories();
            // Runs after LoadCategories because it walks the tabs that call created; in the other
            // order there would be no category tabs to fill.
            LoadPhoneNumbers();
        }

        // LoadCategories() - load user's call list categories 
        private void LoadCategories() {
            // Removes the tabs added by the designer, so only the categories read below appear.
            tc_Categories.TabPages.Clear();
            // Picks shared categories (FK_User NULL) plus the user's own; MySQL sorts NULLs first
            // in ascending order, so shared tabs come before personal ones.
            string sql = "SELECT * FROM phonelistcats " +
                         "WHERE FK_User IS NULL OR FK_User=@FK_User " +
                         "ORDER BY FK_User";
            Query query = new(mConnMgr, sql, "phonelistcats");
            query.AddInputParameter("@FK_User", mConnMgr.UserKey);
            DataTable table = query.Run();
            query.Close();

            foreach (DataRow row in table.Rows) {
                // Shared categories get image 2 and the user's own get image 1; the row's key goes
                // into the tab's Tag, where LoadPhoneNumbers reads it as the @Cat value.
                CreateTab(row["Name"] as string,
                          row.IsNull("FK_User") ? 2 : 1,
                          new PrimaryKey(row, PrimaryKey.EOwner.eUnknown));
                }
            }

        // CreateTab(string) - create a tab for a category
        private void CreateTab(string inName, int inImageIndex, PrimaryKey inCategoryKey) {
            var tabPage = new TabPageAdv();
            tabPage.Text = inName;
            tabPage.Tag = inCategoryKey;
            tabPage.ImageIndex = inImageIndex;

            tc_Categories.TabPages.Add(tabPage);


            var panel = new Panel();
            tabPage.Controls.Add(panel);

            // The panel is named after the tab text because LoadPhoneNumbers finds it with
            // Controls.Find on that text; changing one without the other breaks the lookup.
            panel.Name = tabPage.Text;
            panel.AutoScroll = true;
            panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panel.Location = new Point(0, 0);
            // Sized to the page at creation; the four-side anchor keeps it filling the page on
            // resize, and AutoScroll lets a long list of dialers scroll.
            panel.Size = new Size(tabPage.Width, tabPage.Height);
            }

        // LoadPhoneNumbers() - load phone numbers from the database
        private void LoadPhoneNumbers() {   
            // The LEFT JOINs on phonelist.Owner attach exactly one of the contact, employee or
            // phonenums branches to each entry, and a contact or employee with several numbers
            // repeats over several rows. Ordering by last and first names keeps the rows for one
            // name together, which the grouping loop below depends on.
            string sql = "SELECT phonelist.*, Callable, serialNumbers.Disposed, FK_SerialNumbers," +
                                "contacts.PK_Index AS ContactKey, contacts.FName, contacts.LName, contacts.Title AS ConTitle," +
                                "ContactNums.Descr AS ConDescr, ContactNums.Number AS ConNumber, ContactNums.Ext AS ConExt, ContactNums.Options AS ConOptions," +
                                "employees.PK_Index AS EmpKey, FirstName, LastName, titles.Descr AS EmpTitle," +
                                "EmpNums.Descr AS EmpDescr, EmpNums.Number AS EmpNumber, EmpNums.Ext AS EmpExt, EmpNums.Options AS EmpOptions," +
                                "phonenums.PK_Index AS PNKey, phonenums.Descr AS PNDescr, phonenums.Number AS PNNumber, phonenums.Ext AS PNExt, phonenums.Options AS PNOptions " +
                                ",phonenums.FK_Employees AS PNEmp, phonenums.FK_Contacts AS PNContact " +
                         "FROM phonelist " +
                         // There are no constraints on these links because the NULL values are acceptible when not valid
                         "LEFT JOIN contacts ON phonelist.Owner=@Contact AND phonelist.OwnerKey=contacts.PK_Index " +
                         "LEFT JOIN phonenums AS ContactNums ON ContactNums.FK_Contacts=contacts.PK_Index " +
                         "LEFT JOIN employees ON phonelist.Owner=@Employee AND phonelist.OwnerKey=employees.PK_Index " +
                         "LEFT JOIN titles ON titles.PK_Index=employees.FK_Titles " +
                         "LEFT JOIN phonenums AS EmpNums ON EmpNums.FK_Employees=employees.PK_Index " +
                         "LEFT JOIN eq_phones ON EmpNums.Number=eq_phones.PhoneNumber " +
                         "LEFT JOIN serialnumbers ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index " +
                         "LEFT JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index " +
                         "LEFT JOIN phonenums ON phonelist.Owner=@PhoneNum AND phonelist.OwnerKey=phonenums.PK_Index " +
                         "WHERE FK_PhoneListCat=@Cat " +
                         "ORDER BY LastName, FirstName, LName, FName";
            // One Query object is shared by every tab and by the owner lookups, reset with fresh
            // SQL each time and closed once at the end.
            Query query = new(mConnMgr, sql, "phonelist");
            // Note that the tab pages map directly to the Key so all 
            // we have to do is lookup the panel and add the panels to the panels
            foreach (TabPageAdv tabPage in tc_Categories.TabPages) {
                // Only tabs that carry a category key are filled.
                if (tabPage.Tag != null) {
                    // Restores the main statement, which an owner lookup on the previous tab may
                    // have replaced.
                    query.Reset(sql);
                    query.AddInputParameter("@Cat", (PrimaryKey)tabPage.Tag);
                    // Owner codes are passed as integers so the joins can compare them with the
                    // stored phonelist.Owner values.
                    query.AddInputParameter("@Contact", (int)PrimaryKey.EOwner.eContact);
                    query.AddInputParameter("@Employee", (int)PrimaryKey.EOwner.eEmployee);
                    query.AddInputParameter("@PhoneNum", (int)PrimaryKey.EOwner.ePhoneNum);
                    DataTable table = query.Run();

                    // Searches only the tab's direct children for the panel that CreateTab named
                    // after the tab text.
                    var panel = (tabPage.Controls.Find(tabPage.Text, false)[0]) as Panel;
                    // These three values carry over from row to row so that consecutive numbers
                    // for one person land in one dialer.
                    HQ.Panels.PhoneNumDialer dialer = null;
                    PrimaryKey lastContactKey = null;
                    PrimaryKey lastEmployeeKey = null;

                    foreach (DataRow row in table.Rows) {
                        string title = null;
                        string name = null;
                        string descr = null;
                        string number = null;
                        string ext = null;
                        Equipment.EPhoneNumOptions options = Equipment.EPhoneNumOptions.eNone;

                        // The flag starts from the Callable column, with true passed as the
                        // fallback; a non-zero Disposed, or a serial-number link whose Disposed is
                        // null, clears it, and the eNonCallable option bit is checked later.
                        bool isCallable = Query.ExtractBool(row, "Callable", true);
                        if (isCallable) {
                            if (!row.IsNull("Disposed") && (byte)row["Disposed"] != 0)
                                isCallable = false;
                            }
                        if (!row.IsNull("FK_SerialNumbers") && row.IsNull("Disposed"))
                            isCallable = false;

                        if (!row.IsNull("ContactKey")) {
                            var contactKey = new PrimaryKey(row, "ContactKey", PrimaryKey.EOwner.eUnknown);

                            descr = row["ConDescr"] as string;
                            number = row["ConNumber"] as string;
                            ext = row["ConExt"] as string;
                            if (!row.IsNull("ConOptions"))
                                options = (Equipment.EPhoneNumOptions)((int)row["ConOptions"]);

                            // A new dialer is made only when the contact changes. Example: a
                            // contact with three numbers yields three rows with the same
                            // ContactKey; the first row creates the dialer and all three add their
                            // number to it. Clearing lastEmployeeKey makes the next employee row
                            // start a new dialer even if it repeats an earlier employee.
                            if (lastContactKey == null || lastContactKey != contactKey) {
                                title = row["ConTitle"] as string;
                                name = $"{row["LName"]}, {row["FName"]}";

                                lastContactKey = contactKey;
                                lastEmployeeKey = null;

                                dialer = new HQ.Panels.PhoneNumDialer(mConnMgr, title, name, PrimaryKey.EOwner.eContact, contactKey);

                                PanelHelper.InsertNewControl(dialer, panel, false, true);
                                }

                            }
                        else if (!row.IsNull("EmpKey")) {
                            var empKey = new PrimaryKey(row, "EmpKey", PrimaryKey.EOwner.eUnknown);

                            descr = row["EmpDescr"] as string;
                            number = row["EmpNumber"] as string;
                            ext = row["EmpExt"] as string;
                            if (!row.IsNull("EmpOptions"))
                                options = (Equipment.EPhoneNumOptions)((int)row["EmpOptions"]);

                            // Same grouping as the contact branch, keyed on the employee.
                            if (lastEmployeeKey == null || lastEmployeeKey != empKey) {
                                title = row["EmpTitle"] as string;
                                name = $"{row["LastName"]}, {row["FirstName"]}";

                                lastEmployeeKey = empKey;
                                lastContactKey = null;

                                dialer = new HQ.Panels.PhoneNumDialer(mConnMgr, title, name, PrimaryKey.EOwner.eEmployee, empKey);

								PanelHelper.InsertNewControl(dialer, panel, false, true);
                                }
                            }
                        else if (!row.IsNull("PNKey")) {
                            // A direct phone-number entry always gets its own dialer, so both last
                            // keys are cleared below and a following contact or employee row
                            // starts fresh.
                            var pnKey = new PrimaryKey(row, "PNKey", PrimaryKey.EOwner.eUnknown);

                            descr = row["PNDescr"] as string;
                            number = row["PNNumber"] as string;
                            ext = row["PNExt"] as string;
                            options = (Equipment.EPhoneNumOptions)((int)row["PNOptions"]);

                            DataRow aRow = null;
                            // The owner is looked up only to label the dialer: PNEmp is used when
                            // it is present and non-zero, otherwise PNContact.
                            if (!row.IsNull("PNEmp") && ((long)row["PNEmp"] != 0)) {
                                // Phone Number is owned by an Employee
                                string ownerSql = "SELECT FirstName, LastName, titles.Descr AS Title FROM employees LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index WHERE employees.PK_Index=@Key";
                                query.Reset(ownerSql);
                                query.AddInputParameter("@Key", row["PNEmp"]);
                                DataTable aTable = query.Run();
                                if (aTable.Rows.Count > 0)
                                    aRow = aTable.Rows[0];
                                }
                            else if (!row.IsNull("PNContact")) {
                                // Phone Number is owned by a Contact
                                string ownerSql = "SELECT FName AS FirstName, LName AS LastName, Title FROM contacts WHERE PK_Index=@Key";
                                // The contact query aliases its columns to FirstName, LastName and
                                // Title, so the labeling code below reads either result the same
                                // way.
                                query.Reset(ownerSql);
                                query.AddInputParameter("@Key", row["PNContact"]);
                                DataTable aTable = query.Run();
                                if (aTable.Rows.Count > 0)
                                    aRow = aTable.Rows[0];
                                }
                            // With no owner column set, or no owner row found, the dialer is
                            // labeled Unknown.
                            if (aRow == null) {
                                title = "Unknown";
                                name = "Unknown";
                                }
                            else {
                                title = aRow["Title"] as string;
                                name = $"{aRow["LastName"]}, {aRow["FirstName"]}";
                                }

                            lastEmployeeKey = null;
                            lastContactKey = null;

                            dialer = new HQ.Panels.PhoneNumDialer(mConnMgr, title, name, PrimaryKey.EOwner.ePhoneNum, pnKey);

                            PanelHelper.InsertNewControl(dialer, panel, false, true);
                            }

                        // The eNonCallable bit overrides the earlier checks: a number with that
                        // option set stays off the dialer even when the Callable column is true.
                        if (isCallable && ((options & Equipment.EPhoneNumOptions.eNonCallable) != 0))
                            isCallable = false;
                        // The person's dialer is created above before this test, so a person whose
                        // numbers are all non-callable still appears with no numbers; dialer is
                        // null only until a branch first creates one.
                        if (isCallable && dialer != null)
                            dialer.AddNumber(descr, number, ext);
                        }
                    }
                }

            // Closed once, after every tab and owner lookup has used it.
            query.Close();
            }

        #region *** Member Variables ***************************************************************
        /// <summary>
        /// Set by the constructor and used for all of this form's own queries.
        /// </summary>
        private ConnMgr mConnMgr = null;

        #endregion

        #region *** Event Handlers *****************************************************************
        private void CallList_Load(object sender, EventArgs e) {
        }

        private void b_CreateGroup_Click(object sender, EventArgs e) {
            // A group created here gets image 2 and an empty panel, since a new group holds no
            // numbers yet.
            if (DoCreateGroup(mConnMgr, out var name, out var newKey)) {
                    CreateTab(name, 2, newKey);
                    }
                }
        #endregion

        #region *** Class Methods ******************************************************************
        /// <summary>
        /// Returns false with both outputs null when the name prompt is cancelled; otherwise it
        /// inserts a category owned by the current user and returns its name and the key that
        /// NonQuery.Run gives back. It is static so that the handler used by DoAddToCallList can
        /// call it without a form instance.
        /// </summary>
        private static bool DoCreateGroup(ConnMgr inConnMgr, out string outName, out PrimaryKey outKey) {
            outName = null;
            outKey = null;

            var dialog = new GetString(GetString.EButtonStyle.eOKCancel, "Create Group", "Enter the name of the new group:", "My Contacts");
            // Any result other than Cancel goes on to the insert.
            if (dialog.ShowDialog() == DialogResult.Cancel)
                return false;
            else {
                outName = dialog.String;

                // Create the new table and return the new category
                string sql = "INSERT phonelistcats SET Name=@Name, FK_User=@FK_User";
                NonQuery nonQuery = new(inConnMgr, sql);
                nonQuery.AddInputParameter("@Name", outName);
                nonQuery.AddInputParameter("@FK_User", inConnMgr.UserKey);
                outKey = nonQuery.Run((PrimaryKey)null);
                return true;
                }
            }

        // DoAddToCallList - Add an item to the call list [Called from other forms]
        public static void DoAddToCallList(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey) {
            // Offers only the user's own categories, because the WHERE clause has no test for NULL
            // FK_User, and then adds a phonelist row that links inOwner and inOwnerKey to the
            // chosen one. Errors are logged and rethrown, and the finally block clears the static
            // state whether the call succeeds, is cancelled or throws.
            try {
                string sql = "SELECT * FROM phonelistcats " +
                             "WHERE FK_User=@FK_User";
                Query query = new(inConnMgr, sql, "phonelistcats");
                query.AddInputParameter("@FK_User", inConnMgr.UserKey);
                DataTable table = query.Run();
                query.Close();

                // Prepare PKListDialog
                sConnMgr = inConnMgr;
                // The dialog and the connection set just above are kept in statics because
                // CreateNewGroupHandler is static and has no other way to reach them while the
                // dialog is open.
                sDialog = new PKListDialog("Add to Call List", "Select the group to add this number to:");
                sDialog.AddColumn("Group");
                sDialog.SetOtherButton("Add Group", CreateNewGroupHandler);

                foreach (DataRow row in table.Rows)
                    sDialog.AddRow(row, row["Name"] as string);

                // Cancelling returns without inserting; the finally block still clears the
                // statics.
                if (sDialog.ShowDialog() == DialogResult.Cancel)
                    return;

                // The owner type is stored as its integer code, matching how LoadPhoneNumbers
                // compares phonelist.Owner.
                sql = "INSERT phonelist " +
                      "SET FK_User=@FK_User, " +
                          "Owner=@Owner, " +
                          "OwnerKey=@OWnerKey, " +
                          "FK_PhoneListCat=@FK_PhoneListCat";
                NonQuery nonQuery = new(inConnMgr, sql);
                nonQuery.AddInputParameter("@FK_User", inConnMgr.UserKey);
                nonQuery.AddInputParameter("@Owner", (int)inOwner);
                nonQuery.AddInputParameter("@OWnerKey", inOwnerKey);
                // The category key comes from the row chosen in the dialog.
                nonQuery.AddInputParameter("@FK_PhoneListCat", sDialog.Selection);
                nonQuery.Run();
                nonQuery.Close();
                }
            catch (Exception inException) {
                HQ.App.Logger.gLogger.Error(inException, nameof(DoAddToCallList));
                throw;
                }
            finally {
                sDialog = null;
                sConnMgr = null;
                }
            }

        /// <summary>
        /// Only runs while sDialog is showing inside DoAddToCallList, so both statics are set; a
        /// newly created group is added as a row of the open list.
        /// </summary>
        private static void CreateNewGroupHandler(object sender, EventArgs e) {
            // Create a new group
            if (DoCreateGroup(sConnMgr, out var name, out var newKey)) {
                var row = new PKListItem(newKey, name);
                sDialog.AddRow(row, true);
                }
            }

        #endregion

        #region *** Static Members *******************************************************************
        /// <summary>
        /// Both are non-null only during a DoAddToCallList call.
        /// </summary>
        private static ConnMgr sConnMgr = null;
        private static PKListDialog sDialog = null;
        #endregion
        }
}
