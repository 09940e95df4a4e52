/*
 * Shows one employee's authorization records in a list, lets the user add, remove, grant, deny,
 * suspend or re-date them, and writes every change to the database only when Save is pressed.
 * LoadData fills the list view and the shared mAuths collection with one EmpAuthListItem per
 * authorization row, and also reads the employee's schedule-filter option into the combo box. The
 * button handlers change items in memory, and each item records its own Changed, PermChanged,
 * ExpChanged, Deleted and New state. b_Save_Click then walks mAuths, not the list view, to delete,
 * insert or update rows and to write history and event entries. FixButtons runs after loading and
 * on every selection change, so the enabled buttons and their captions always match the selected
 * item's permission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
    public partial class EmpAuthorizations : Form
    {
        //-------------------------------------------------------------------------------
        //
        // Class:	EmpAuthorizations
        //
        // Description: Display an employee's authorizations
        //
        //-------------------------------------------------------------------------------

        private ConnMgr mConnMgr;
        /// <summary>
        /// Holds every item loaded or added in this session; removed items leave the list view but
        /// stay here, flagged Deleted, so Save can still find and delete them.
        /// </summary>
        private ArrayList mAuths = new ArrayList();
        /// <summary>
        /// Key of the employee whose authorizations are shown; it filters the load query and goes
        /// into every insert, update and history call.
        /// </summary>
        private PrimaryKey mEmployeeKey;
        /// <summary>
        /// Schedule options as read from the employee row; Save compares the combo box choice
        /// against this value to decide whether to write SchOptions back.
        /// </summary>
        private Employee.EScheduleOptions mSchOptions;


        //===============================================================================
        // EmpAuthorizations
        //

        public EmpAuthorizations(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            // The controls must exist before LoadData adds items to lv_Auths and sets
            // cb_SchFilter.SelectedIndex.
            InitializeComponent();

            mConnMgr = inConnMgr;
            mEmployeeKey = inEmployeeKey;

            // Loading fills both lv_Auths and mAuths; no item is selected yet.
            LoadData();

            // With nothing selected, this leaves Remove, Permission, Suspend and Exp disabled
            // until the user picks a row.
            FixButtons();
        }

        //===============================================================================
        // FixButtons
        //

        protected void FixButtons()
        {
            // check for zero items
            if (lv_Auths.SelectedItems.Count == 0)
            {
                // Each action acts on SelectedItems[0], so all of them stay off while nothing is
                // selected; b_Add and b_GMAuths do not depend on a selection and are never touched
                // here.
                b_Remove.Enabled = false;
                b_Permission.Enabled = false;
                b_Suspend.Enabled = false;
                b_Exp.Enabled = false;
                return;
            }

            // Remove and the Permission toggle apply to any permission; Exp starts off and only
            // the expired and granted cases turn it back on.
            b_Remove.Enabled = true;
            b_Permission.Enabled = true;
            b_Exp.Enabled = false;

            // set the text based upon the permission
            EmpAuthListItem lvi = ( EmpAuthListItem ) lv_Auths.SelectedItems[ 0 ];

            // The captions set here mirror the transitions in b_Permission_Click and
            // b_Suspend_Click, so a caption change needs a matching change in those handlers.
            switch ( lvi.Permission )
            {
                // A denied item can only be granted; there is nothing active to suspend.
                case Authorizations.EPermission.eDenied:
                {
                    b_Permission.Text = "Grant";
                    b_Suspend.Enabled = false;
                }
                break;

                // An expired item can be granted again, suspended, or given a new expiration date,
                // so Exp and Suspend end up enabled with the caption "Suspend".
                case Authorizations.EPermission.eExpired:
                {
                    b_Permission.Text = "Grant";
                    b_Suspend.Enabled = false;

                    b_Exp.Enabled = true;
                    b_Suspend.Enabled = true;
                    b_Suspend.Text = "Suspend";
                }
                break;

                // A granted item can be denied, suspended, or given a new expiration date.
                case Authorizations.EPermission.eGranted:
                {
                    b_Permission.Text = "Deny";
                    b_Suspend.Enabled = true;
                    b_Suspend.Text = "Suspend";
                    b_Exp.Enabled = true;
                }
                break;

                // A suspended item can be denied or reactivated, and reactivating goes back to
                // granted; Exp stays disabled because b_Exp_Click only accepts granted or expired
                // items.
                case Authorizations.EPermission.eSuspended:
                {
                    b_Permission.Text = "Deny";
                    b_Suspend.Enabled = true;
                    b_Suspend.Text = "Reactivate";
                }
                break;
            }
        }

        //===============================================================================
        // LoadData
        //

        protected void LoadData()
        {
            // Get the list of auths
            string SQL = "SELECT authorizations.*, users.FullName, authtypes.Descr, authtypes.ExpRequired, authtypes.DefExp"
                + " FROM authorizations"
                + " LEFT JOIN users ON authorizations.FK_Users=users.PK_Index"
                + " INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index"
                + " WHERE authorizations.FK_Employees=@FK_Employees ORDER BY Descr";

            // The same Query object is used for both statements below and is closed only after the
            // second one runs.
            Query theQuery = new Query(mConnMgr, SQL, "authorizations", false);

            theQuery.AddInputParameter("@FK_Employees", mEmployeeKey);
            DataTable dataTable = theQuery.Run();

            // Each row becomes one item that goes into both the visible list and mAuths, so the
            // two collections start out holding the same items.
            foreach (DataRow dr in dataTable.Rows)
            {
                EmpAuthListItem lvi = new EmpAuthListItem(mConnMgr, dr);
                lv_Auths.Items.Add(lvi);
                mAuths.Add(lvi);
            }

            // load the schedule options
            SQL = "SELECT SchOptions FROM employees WHERE " + PrimaryKey.WhereClause;
            // Reset swaps in the new SQL text before the employee key's WHERE parameters are added
            // for it.
            theQuery.Reset(SQL);
            mEmployeeKey.AddWhereParms(theQuery);
            dataTable = theQuery.Run();
            // The closed query's DataTable is still read below.
            theQuery.Close();

            // make sure we have a row
            if (dataTable.Rows.Count == 0)
            {
                // With no employee row, mSchOptions keeps its default and no combo entry is
                // selected.
                return;
            }

            // set the value and default to filtering by employment start and end dates
            mSchOptions = (Employee.EScheduleOptions)(Int32)dataTable.Rows[0]["SchOptions"];

            // The flags are tested in order, so if both filter flags were set the "always" entry
            // would win; combo index 0 means neither flag is set.
            if ((mSchOptions & Employee.EScheduleOptions.eAlwaysFilterByContract) != 0)
            {
                cb_SchFilter.SelectedIndex = 1;
            }
            else if ((mSchOptions & Employee.EScheduleOptions.eNeverFilterByContract) != 0)
            {
                cb_SchFilter.SelectedIndex = 2;
            }
            else
            {
                cb_SchFilter.SelectedIndex = 0;
            }
        }


        //-------------------------------------------------------------------------------
        //
        // Group:	EmpAuthListItem
        //
        //-------------------------------------------------------------------------------
        //
        // Class:	EmpAuthListItem
        //
        // Description: Associates an authorization with a list view item
        //
        //-------------------------------------------------------------------------------

        //===============================================================================
        // EmpAuthListItem
        //

        private class EmpAuthListItem : PKListItem
        {
            /// <summary>
            /// Key of the authorization type; b_Add_Click collects these to pass to the type
            /// picker, and Save writes it to FK_AuthTypes.
            /// </summary>
            private PrimaryKey mAuthTypeKey;
            private Authorizations.EPermission mPermission;
            /// <summary>
            /// Set only by the Permission setter; Save uses it to decide whether to reset the row's
            /// Date to now and whether to write a permission history entry.
            /// </summary>
            private bool mPermChanged;
            private string mUserName;
            private DateTime mDate;
            /// <summary>
            /// False when the row's Date could not be read; the Date column then shows blank
            /// instead of the DateTime.MinValue placeholder.
            /// </summary>
            private bool mDateValid;
            private string mComment = "";
            /// <summary>
            /// Null means the authorization has no expiration; the Exp column is then blank, and
            /// ChangeExpiration offers a default date in its place.
            /// </summary>
            private DateTime? mExp;
            /// <summary>
            /// Set only through the Exp setter or the ExpChanged property; Save writes an
            /// expiration history entry for existing rows when it is true.
            /// </summary>
            private bool mExpChanged;
            /// <summary>
            /// Copied from authtypes.ExpRequired; it decides whether ChangeExpiration is offered,
            /// and whether cancelling it blocks a grant or an add.
            /// </summary>
            private EExpReq mExpReq;
            /// <summary>
            /// Number of days from today used as the suggested expiration; it stays 0 when DefExp
            /// is null, so the suggestion is then today.
            /// </summary>
            private Int32 mDefExpDays;

            //===============================================================================

            public EmpAuthListItem(
            ConnMgr inConnMgr,
            DataRow inRow)
                : base(inRow)
            {
                // The base constructor has already taken this row's own key from inRow.
                mAuthTypeKey = new PrimaryKey(inRow, "FK_AuthTypes", PrimaryKey.EOwner.eUnknown);            
                // Permission is stored as a byte in the row and cast straight to the enum, so the
                // database values must match the enum's numbering.
                mPermission = (Authorizations.EPermission)(Byte)inRow["Permission"];
                // ExtractDateTime returns MinValue and sets mDateValid false when the Date field
                // cannot be used.
                mDate = Query.ExtractDateTime(inRow, "Date", DateTime.MinValue, out mDateValid);
                // The "as string" cast gives null for a database NULL, which replaces the ""
                // default.
                mComment = inRow["Comment"] as string;

                // Exp is read only when the column is not NULL, so mExp otherwise stays null.
                if (!inRow.IsNull("Exp"))
                {
                    mExp = (DateTime)inRow["Exp"];
                }

                // ExpRequired comes from the joined authtypes row as a byte: 0, 1 and 2 map to the
                // EExpReq members below.
                mExpReq = (EExpReq)(Byte)inRow["ExpRequired"];
                
                if (!inRow.IsNull("DefExp"))
                {
                    mDefExpDays = (Int32)inRow["DefExp"];
                }

                new PrimaryKey(inRow, "FK_Users", PrimaryKey.EOwner.eUnknown);
                // FullName comes from the LEFT JOIN, so it is null when the row has no matching
                // user; UpdateItems shows that as blank.
                mUserName = inRow["FullName"] as string;

                // Text holds the authorization type's description; it fills the first column and
                // appears in prompts and history text.
                Text = inRow["Descr"] as string;

                // Fills the sub-item columns from the fields just read.
                UpdateItems();
            }

            // add constructor
            public EmpAuthListItem(
                ConnMgr inConnMgr,
                string  inDescr,
                PrimaryKey inAuthTypeKey,
                Authorizations.EPermission inPermission)
                : base(inDescr)
            {
                // Used when the user adds an authorization; it takes its settings from the caller
                // instead of a database row.
                mAuthTypeKey = inAuthTypeKey;
                mPermission = inPermission;
                mDateValid = true;
                // The date and the current user's name are filled in at once so the new row shows
                // them before it is saved; Save still writes its own DateTime.Now.
                mDate = DateTime.Now;

                // No expiration is set here; b_Add_Click sets ExpReq and DefExpDays afterwards and
                // may call ChangeExpiration.
                mUserName = inConnMgr.UserName;

                UpdateItems();
            }

            #region Properties

            public PrimaryKey AuthTypeKey
            {
                get { return mAuthTypeKey; }
            }

            /// <summary>
            /// ChangePermission is the only caller of the setter in this form.
            /// </summary>
            public Authorizations.EPermission Permission
            {
                get { return mPermission; }
                set
                {
                    mPermission = value;
                    // Changed, from the base item, makes Save issue an UPDATE; PermChanged also
                    // resets the stored Date and adds a history entry.
                    Changed = true;
                    mPermChanged = true;
                    UpdateItems();
                }
            }

            public bool PermChanged
            {
                get { return mPermChanged; }
            }

            public DateTime Date
            {
                get { return mDate; }
            }

            /// <summary>
            /// The setter refreshes the display but does not set Changed, so changing only the
            /// comment on an existing item makes Save issue no UPDATE.
            /// </summary>
            public string Comment
            {
                get { return mComment; }
                set
                {
                    mComment = value;
                    UpdateItems();
                }
            }

            /// <summary>
            /// The setter marks the item changed even when the new value equals the old one;
            /// ChangeExpiration is its only caller here.
            /// </summary>
            public DateTime? Exp
            {
                get { return mExp; }
                set
                {
                    mExp = value;
                    Changed = true;
                    mExpChanged = true;
                    UpdateItems();
                }
            }

            /// <summary>
            /// The setter lets callers clear or force the flag without going through Exp.
            /// </summary>
            public bool ExpChanged
            {
                get { return mExpChanged; }
                set { mExpChanged = value; }
            }

            public EExpReq ExpReq
            {
                get { return mExpReq; }
                set { mExpReq = value; }
            }

            public Int32 DefExpDays
            {
                get { return mDefExpDays; }
                set { mDefExpDays = value; }
            }

            #endregion

            //===============================================================================

            public override void UpdateItems()
            {
                // Builds the sub-item texts in column order: status, date, expiration, user,
                // comment; the description comes from Text.
                string sPerm = "";

                // A permission value outside these four cases leaves the status column blank.
                switch ( mPermission )
                {
                    case Authorizations.EPermission.eGranted:
                        sPerm = "Granted";
                        break;

                    case Authorizations.EPermission.eDenied:
                        sPerm = "Denied";
                        break;

                    case Authorizations.EPermission.eSuspended:
                        sPerm = "Suspended";
                        break;

                    case Authorizations.EPermission.eExpired:
                        sPerm = "Expired";
                        break;
                }

                // A null expiration shows as an empty cell, and the date uses the short date
                // format of the current culture.
                string sExp = "";

                if (mExp.HasValue)
                {
                    sExp = mExp.Value.ToShortDateString();
                }

                // The order of this array must match the order of the status, date, expiration,
                // user and comment columns that follow the description column.
                string[] theItems =
                {
                   sPerm,
                   mDateValid ? mDate.ToShortDateString() : "",
                   sExp,
                   mUserName == null ? "" : mUserName,
                   mComment
                };

                // Called by both constructors and by the Permission, Comment and Exp setters, so
                // the row always reflects the item's current fields.
                SetItems(Text, theItems);
            }

            //-------------------------------------------------------------------------------
            //
            // Enum:    EExpReq 
            //
            // Description:    Expiration Required Enumeration
            //
            //-------------------------------------------------------------------------------

            public enum EExpReq
            {
                /// <summary>
                /// The numbering matches the byte values stored in authtypes.ExpRequired: 0 is not
                /// required, 1 is required, 2 is suggested.
                /// </summary>
                eNotRequired = 0,
                eRequired,
                eSuggested
            }
        }

        //===============================================================================
        // lv_Auths_SelectedIndexChanged
        //

        private void lv_Auths_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Keeps button states and captions in step with whichever item is now first in the
            // selection.
            FixButtons();
        }

        //===============================================================================
        // b_GMAuths_Click
        //

        private void b_GMAuths_Click(object sender, System.EventArgs e)
        {
            // Opens a separate modal dialog for the same employee; nothing it does is reflected in
            // this form's list or mAuths.
            GM_Authorizations dlg = new GM_Authorizations(mConnMgr, mEmployeeKey);
            dlg.ShowDialog(this);
        }

        //===============================================================================
        // Remove_Click
        //
        // Purpose: Remove an authorization from the list
        //

        private void b_Remove_Click(object sender, System.EventArgs e)
        {
            if (lv_Auths.SelectedItems.Count == 0)
            {
                return;
            }

            EmpAuthListItem lvi = ( EmpAuthListItem ) lv_Auths.SelectedItems[ 0 ];

            // The item is flagged before it leaves the list view; it stays in mAuths, so Save will
            // still visit it.
            lvi.Deleted = true;

            lv_Auths.Items.Remove(lvi);

            // An item added in this session and then removed never reached the database, so no
            // reason is asked for and Save simply skips it.
            if (lvi.New == false)
            {
                // Get the reason for the deleted authorization.
                GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo,
                  "Comment", "Please add a comment explaining why you removed this person's authorization.", null, null);

                // The comment is kept only when the user answers Yes; Save then uses it in the
                // "Deleted authorization" history entry.
                if (dlg.ShowDialog(this) == DialogResult.Yes)
                {
                    lvi.Comment = dlg.Comment;
                }
            }
        }

        //===============================================================================
        // mi_Verify_Click
        //

        private void mi_Verify_Click(object sender, EventArgs e)
        {
            if (lv_Auths.SelectedItems.Count == 0)
            {
                return;
            }

            // This check only reports a result; it changes nothing on the item.
            EmpAuthListItem lvi = (EmpAuthListItem)lv_Auths.SelectedItems[0];

            // see if our qualifications are there
            string sFailure = "";

            // The fourth argument is true here, while Add and ChangePermission pass false; the
            // failure text comes back through sFailure.
            if (Employee.VerifyEligibility(mConnMgr, mEmployeeKey, lvi.AuthTypeKey, true, ref sFailure) == true)
            {
                MessageBox.Show(this, "Passed:  This employee currently meets all of the requirements for " + lvi.Text + ".", "Verify Eligibility Results", MessageBoxButtons.OK);
            }
            else
            {
                MessageBox.Show(this, "Failed:  This employee is missing one or more of the requirements for " + lvi.Text + ".\n\nReason: " + sFailure, "Verify Eligibility Results", MessageBoxButtons.OK);
            }
        }

        //===============================================================================
        // Add_Click
        //
        // Purpose: Add an authorization to the list
        //

        private void b_Add_Click(object sender, System.EventArgs e)
        {
            // Get the authorization that the user wants to add.
            List<PrimaryKey> keys = new List<PrimaryKey>(mAuths.Count);
            // Every item in mAuths supplies its type key to the picker, including items that were
            // removed in this session.
            foreach (EmpAuthListItem existing in mAuths)
            {
                keys.Add(existing.AuthTypeKey);
            }
            PickSimple theDialog = new PickSimple(mConnMgr, "Add Authorization", "Select the authorization add:", "authtypes", "Descr", "Description", false, keys);

            // Nothing has been changed in memory if the picker is cancelled.
            if (theDialog.ShowDialog(this) == DialogResult.Cancel) return;

            // set our eligibility
            PrimaryKey key = theDialog.Selection;
            var eligibleMsg = "";
            // Eligibility decides the new item's first permission: granted when eligible, denied
            // otherwise.
            var eligible = Employee.VerifyEligibility(mConnMgr, mEmployeeKey, key, false, ref eligibleMsg);
            var askMsg = "";
            if (eligible)
            {
                askMsg = "Are you sure that you want to assign this authorization to this employee?";
            }
            else
            {
                askMsg = "Are you sure that you want to assign this authorization to this employee?" +
                    "  The employee is NOT eligible due to the following reasons:\n"
                    + eligibleMsg;
            }

            // Confirm that the user wants to add the authorization.
            if (MessageBox.Show(this, askMsg, "Assign Authorization?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                // Answering No discards the selection before any item is created.
                return;
            }

            // See if this authorization has an expiration.
            string SQL = "SELECT ExpRequired, DefExp FROM authtypes WHERE " + PrimaryKey.WhereClause;

            // get the row
            Query theQuery = new Query(mConnMgr, SQL, "authtypes", false);
            // The expiration rules are read again from authtypes because the add constructor does
            // not take them.
            key.AddWhereParms(theQuery);
            DataTable dataTable = theQuery.Run();
            theQuery.Close();
            // The selected type is assumed to have a row, since the picker listed it from this
            // same table.
            DataRow dr = dataTable.Rows[0];

            // create the item
            EmpAuthListItem lvi = new EmpAuthListItem(mConnMgr,
                theDialog.SelectionName,
                key,
                eligible ? Authorizations.EPermission.eGranted : Authorizations.EPermission.eDenied);

            // These values are set after construction, so UpdateItems has already run; they do not
            // appear in any column.
            lvi.ExpReq = (EmpAuthListItem.EExpReq)(Byte)dr["ExpRequired"];

            if (!dr.IsNull("DefExp"))
            {
                lvi.DefExpDays = (Int32)dr["DefExp"];
            }

            // see if the employee is eligibile, if so then we can just add it, otherwise ask for the reason
            if (eligible == false)
            {
                // An ineligible item is added as denied with an optional comment and no expiration
                // prompt, since expirations only matter once it is granted.
                GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo,
                  "Comment", "Please add a comment explaining why you added this authorization.", null, null);

                if (dlg.ShowDialog(this) == DialogResult.Yes)
                {
                    lvi.Comment = dlg.Comment;
                }
            }
            else
            {
                // see if we really have an expiration
                if (lvi.ExpReq != EmpAuthListItem.EExpReq.eNotRequired)
                {
                    // change the expiration
                    if (ChangeExpiration(lvi) == false)
                    {
                        // If the user cancels the date for a type that requires one, the item is
                        // dropped; for a suggested expiration it is added with no date.
                        if (lvi.ExpReq == EmpAuthListItem.EExpReq.eRequired)
                        {
                            MessageBox.Show(this, "An expiration is required for this authorization.", "Expiration Required");

                            return;
                        }
                    }
                }
            }

            // Add the authorization to the list view.
            mAuths.Add(lvi);
            // The item is now in both collections, like loaded items, and Save will treat it by
            // its New flag.
            lv_Auths.Items.Add(lvi);
        }

        //===============================================================================
        // ChangePermission
        //

        private void ChangePermission(EmpAuthListItem lvi, Authorizations.EPermission inNewPerm)
        {
            // Each of the three supported targets asks for its own confirmation, and a No answer
            // leaves the item unchanged.
            string sQuestion = "";

            // figure out the static part of the message
            if (inNewPerm == Authorizations.EPermission.eGranted)
            {
                // see if the person is eligible
                string sFailure = "";

                // Eligibility is checked only when granting; a failing check still lets the user
                // grant after seeing the reasons.
                if (Employee.VerifyEligibility(mConnMgr, mEmployeeKey, lvi.AuthTypeKey, false, ref sFailure) == true)
                {
                    sQuestion = "Are you sure that you want to grant this employee the right to " + lvi.Text + "?";
                }
                else
                {
                    sQuestion = "Are you sure that you want to grant this employee the right to " + lvi.Text + "?  This employee is not eligible due to the following reasons:\r\n\r\n" + sFailure;
                }
                
                if (MessageBox.Show(this, sQuestion, "Change Authorization?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }
            else if (inNewPerm == Authorizations.EPermission.eSuspended)
            {
                // Suspend and deny ask a plain confirmation with no eligibility check.
                sQuestion = "Are you sure that you want to suspend this employee's authorization to " + lvi.Text + "?";
                if (MessageBox.Show(this, sQuestion, "Change Authorization?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }
            else if (inNewPerm == Authorizations.EPermission.eDenied)
            {
                sQuestion = "Are you sure that you want to deny this employee authorization to " + lvi.Text + "?";
                if (MessageBox.Show(this, sQuestion, "Change Authorization?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }
            }

            // Granting an item whose type has an expiration rule prompts for a date before the
            // permission changes; ChangeExpiration may already have set Exp by the time this test
            // fails.
            if (inNewPerm == Authorizations.EPermission.eGranted
                && lvi.ExpReq != EmpAuthListItem.EExpReq.eNotRequired
                && ChangeExpiration(lvi) == false)
            {
                // Cancelling a required date aborts the grant with the permission unchanged; for a
                // suggested date the grant goes ahead without one.
                if (lvi.ExpReq == EmpAuthListItem.EExpReq.eRequired)
                {
                    return;
                }
            }

            // Setting Permission marks the item Changed and PermChanged and refreshes its row.
            lvi.Permission = inNewPerm;


            GetComment comDlg = new GetComment(GetComment.EButtonStyle.eYesNo,
               "Comment", "Please add a comment explaining why you changed this person's authorization.", null, null);

            // A No answer keeps the item's existing comment, which is then saved with the new
            // permission.
            if (comDlg.ShowDialog(this) == DialogResult.Yes)
            {
                lvi.Comment = comDlg.Comment;
            }

            // warn if the expiration date has already passed
            if (lvi.Permission == Authorizations.EPermission.eGranted
                && lvi.Exp != null
                && lvi.Exp.HasValue
                && lvi.Exp <= DateTime.Today)
            {
                // The item stays granted in memory; the warning only tells the user that the past
                // date will cause it to be marked expired again.
                MessageBox.Show(this, "The authorization currently has an expiration date that is already past.  Be sure to reset the expiration date before saving or the authorization will be marked expired again.", "Expired Authorization");
            }

        }

        //===============================================================================
        // b_Permission_Click
        //
        // Purpose: Change the Auth's permission
        //

        private void b_Permission_Click(object sender, System.EventArgs e)
        {
            if (lv_Auths.SelectedItems.Count == 0)
            {
                return;
            }

            EmpAuthListItem lvi = ( EmpAuthListItem ) lv_Auths.SelectedItems[ 0 ];

            // Granted and suspended items go to denied, while denied and expired items go to
            // granted.
            switch ( lvi.Permission )
            {
                case Authorizations.EPermission.eDenied:
                    ChangePermission(lvi, Authorizations.EPermission.eGranted);
                    break;

                case Authorizations.EPermission.eGranted:
                    ChangePermission(lvi, Authorizations.EPermission.eDenied);
                    break;

                case Authorizations.EPermission.eSuspended:
                    ChangePermission(lvi, Authorizations.EPermission.eDenied);
                    break;

                case Authorizations.EPermission.eExpired:
                    ChangePermission(lvi, Authorizations.EPermission.eGranted);
                    break;
            }
        }

        //===============================================================================
        // b_Suspend_Click
        //
        // Purpose: Suspend the authorization
        //

        private void b_Suspend_Click(object sender, System.EventArgs e)
        {
            if (lv_Auths.SelectedItems.Count == 0)
            {
                return;
            }

            EmpAuthListItem lvi = ( EmpAuthListItem ) lv_Auths.SelectedItems[ 0 ];

            // Granted or expired becomes suspended and suspended becomes granted again; denied
            // items are left alone, matching the disabled Suspend button.
            switch ( lvi.Permission )
            {
                case Authorizations.EPermission.eGranted:
                    ChangePermission(lvi, Authorizations.EPermission.eSuspended);
                    break;

                case Authorizations.EPermission.eSuspended:
                    ChangePermission(lvi, Authorizations.EPermission.eGranted);
                    break;

                case Authorizations.EPermission.eExpired:
                    ChangePermission(lvi, Authorizations.EPermission.eSuspended);
                    break;

                case Authorizations.EPermission.eDenied:
                    break;
            }
        }

        //===============================================================================
        // b_Exp_Click
        //

        private void b_Exp_Click(object sender, System.EventArgs e)
        {
            // make sure we actually have something selected

            if (lv_Auths.SelectedItems.Count == 0)
            {
                return;
            }

            EmpAuthListItem lvi = ( EmpAuthListItem ) lv_Auths.SelectedItems[ 0 ];

            // Only granted and expired items may have their expiration changed; FixButtons enables
            // Exp only for these two states.
            if (lvi.Permission != Authorizations.EPermission.eGranted
                && lvi.Permission != Authorizations.EPermission.eExpired)
            {
                MessageBox.Show(this, "You cannot change the expiration date unless the authorization has been granted.", "Error");
                return;
            }

            // The return value is not needed here; a cancel simply leaves Exp as it was.
            ChangeExpiration(lvi);
        }

        //===============================================================================
        // ChangeExpiration
        //

        private bool ChangeExpiration(EmpAuthListItem lvi)
        {
            // get the date
            DateTime? dtDef = lvi.Exp;

            // With no current expiration, the suggested date is today plus the type's default
            // days, e.g. DefExpDays 30 offers the date 30 days from today.
            if (dtDef == null)
            {
                dtDef = DateTime.Today.AddDays(lvi.DefExpDays);
            }

            GetOneDate theDlg = new GetOneDate("Select the expiration date for this authorization:", dtDef);

            // A cancel returns false without touching Exp; callers use false to block adds or
            // grants whose type requires a date.
            if (theDlg.ShowDialog() == DialogResult.Cancel)
            {
                return false;
            }

            // if it doesn't have a date, make sure they don't need one
            if ( theDlg.GetDate == null 
                 && ( lvi.ExpReq == EmpAuthListItem.EExpReq.eRequired))
            {
                // A cleared date is accepted for suggested or not-required types but rejected for
                // required ones.
                MessageBox.Show(this, "You must select a valid expiration date for this authorization.", "Invalid Expiration Date");

                return false;
            }

            // Going through the Exp setter marks the item Changed and ExpChanged even when the
            // date was only confirmed or cleared.
            lvi.Exp = theDlg.GetDate;

            // A new date does not change the permission, so an expired item stays expired until it
            // is explicitly granted.
            if (lvi.Permission == Authorizations.EPermission.eExpired)
            {
                MessageBox.Show(this, "The expiration date has been changed but this will NOT automatically grant the person this authorization.  To make the authorization active again, you must explicitly Grant the authorization.", "Expiration Changed");
            }

            // True means Exp now holds the user's choice, which may be null for types that do not
            // require a date.
            return true;
        }

        //===============================================================================
        // Save_Click
        //

        private void b_Save_Click(object sender, System.EventArgs e)
        {
            // go through all the changes

            foreach (EmpAuthListItem lvi in mAuths)
            {
                // see if we've been deleted, that's easy
                if (lvi.Deleted)
                {
                    // Deleted items that were loaded from the database lose their row; deleted new
                    // items were never saved, so they are skipped.
                    if (!lvi.New)
                    {
                        string SQL = "DELETE FROM authorizations WHERE " + PrimaryKey.WhereClause;
                        NonQuery update = new NonQuery(mConnMgr, SQL);

                        lvi.Key.AddWhereParms(update);
                        update.Run();
                        update.Close();

                        // History and the event record use the comment collected in
                        // b_Remove_Click, and the key of the row that was just deleted.
                        Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationRemoved, "Deleted authorization to " + lvi.Text, lvi.Comment);
                        Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationRemoved, lvi.Text, lvi.Key, PrimaryKey.EOwner.eAuthorization);						
                    }
                    // Deleted items must not fall through to the insert or update code below.
                    continue;
                }

                // if we are new, then add, otherwise update
                if (lvi.New == true)
                {
                    // Every field is written at once, including a null Exp for authorizations
                    // without an expiration.
                    string SQL = "INSERT authorizations SET FK_AuthTypes=@FK_AuthTypes,Date=@Date,FK_Users=@FK_Users,FK_Employees=@FK_Employees,Permission=@Permission,Comment=@Comment,Exp=@Exp";

                    NonQuery update = new NonQuery(mConnMgr, SQL);

                    lvi.AuthTypeKey.AddWhereParms(update, "@FK_AuthTypes");
                    // The stored date and user are the save time and the current user, not the
                    // values shown when the item was added.
                    update.AddInputParameter("@Date", DateTime.Now);
                    update.AddInputParameter("@FK_Users", mConnMgr.UserKey);
                    update.AddInputParameter("@FK_Employees", mEmployeeKey);
                    update.AddInputParameter("@Permission", ( Byte ) lvi.Permission);
                    update.AddInputParameter("@Comment", lvi.Comment);
                    update.AddInputParameter("@Exp", lvi.Exp);

                    // The key returned by Run is stored on the item so the event records below can
                    // point at the new row.
                    lvi.Key = update.Run("authorizations");
                    update.Close();

                    // Each new permission gets a matching history entry and event; other
                    // permission values record nothing.
                    switch(lvi.Permission)
                    {
                        case Authorizations.EPermission.eGranted:
                            Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationGranted, "Granted authorization to " + lvi.Text, lvi.Comment);
                            Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationGranted, lvi.Text, lvi.Key, PrimaryKey.EOwner.eAuthorization);
                            break;
                        case Authorizations.EPermission.eDenied:
                            Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationDenied, "Denied authorization to " + lvi.Text, lvi.Comment);
                            Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationDenied, lvi.Text, lvi.Key, PrimaryKey.EOwner.eAuthorization);
                            break;
                        case Authorizations.EPermission.eSuspended:
                            Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationSuspended, "Suspended authorization to " + lvi.Text, lvi.Comment);
                            Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationSuspended, lvi.Text, lvi.Key, PrimaryKey.EOwner.eAuthorization);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // see if we've changed, if we have then we need to update the date to today
                    if (lvi.Changed)
                    {
                        // The Date column resets to now only when the permission changed; a change
                        // to the expiration alone keeps the original date.
                        DateTime newDate = lvi.PermChanged ? DateTime.Now : lvi.Date;
                        string SQL = "UPDATE authorizations SET FK_AuthTypes=@FK_AuthTypes,Date=@Date,FK_Users=@FK_Users,FK_Employees=@FK_Employees,Permission=@Permission,Comment=@Comment,Exp=@Exp WHERE " + PrimaryKey.WhereClause;

                        NonQuery update = new NonQuery(mConnMgr, SQL);

                        // The row's own key fills the WHERE clause, while the other fields,
                        // including FK_Users set to the current user, are rewritten in full.
                        lvi.Key.AddWhereParms(update);

                        lvi.AuthTypeKey.AddWhereParms(update, "@FK_AuthTypes");
                        update.AddInputParameter("@Date", newDate);
                        update.AddInputParameter("@FK_Users", mConnMgr.UserKey);
                        update.AddInputParameter("@FK_Employees", mEmployeeKey);
                        update.AddInputParameter("@Permission", ( Byte ) lvi.Permission);
                        update.AddInputParameter("@Comment", lvi.Comment);
                        update.AddInputParameter("@Exp", lvi.Exp);

                        update.Run();
                        update.Close();

                        // only add history if the permission changed
                        if (lvi.PermChanged)
                        {
                            // Suspended, denied and granted states each write a history entry and
                            // an event; a change to any other value writes none.
                            switch (lvi.Permission)
                            {
                                case Authorizations.EPermission.eGranted:
                                    Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationGranted, "Granted authorization to " + lvi.Text, lvi.Comment);
                                    Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationGranted, lvi.Text, lvi.Key, PrimaryKey.EOwner.eAuthorization);
                                    break;
                                case Authorizations.EPermission.eDenied:
                                    Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationDenied, "Denied authorization to " + lvi.Text, lvi.Comment);
                                    Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationDenied, lvi.Text, lvi.Key, PrimaryKey.EOwner.eAuthorization);
                                    break;
                                case Authorizations.EPermission.eSuspended:
                                    Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationSuspended, "Suspended authorization to " + lvi.Text, lvi.Comment);
                                    Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationSuspended, lvi.Text, lvi.Key, PrimaryKey.EOwner.eAuthorization);
                                    break;
                                default:
                                    break;
                            }
                        }

                        if (lvi.ExpChanged)
                        {
                            // The history text reads "None" when the expiration was cleared, or
                            // the short date otherwise.
                            string sHistory = string.Format("Authorization expiration changed for {0} changed to {1}",
                                lvi.Text,
                                (lvi.Exp.HasValue == false) ? "None" : lvi.Exp.Value.ToShortDateString() );

                            // The history entry uses the general eOther event, while the recorded
                            // event uses the expiration-specific event.
                            Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eOther, sHistory, lvi.Comment);
                            Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eAuthorizationExpiration, sHistory, lvi.Key, PrimaryKey.EOwner.eAuthorization);
                        }
                    }
                }
            }

            // now do the schedule options
            Employee.EScheduleOptions newOpt = Employee.EScheduleOptions.eNone;

            // The combo box order must match LoadData: 0 means no filter flag, 1 means always and
            // 2 means never.
            switch ( cb_SchFilter.SelectedIndex )
            {
                case 0: // default
                    // ok, nothing
                    break;

                case 1: // always
                    newOpt = Employee.EScheduleOptions.eAlwaysFilterByContract;
                    break;

                case 2: // never
                    newOpt = Employee.EScheduleOptions.eNeverFilterByContract;
                    break;
            }

            // The employee row is written only when the choice differs from the loaded value; the
            // new value holds just the chosen flag, so any other bits loaded into mSchOptions are
            // replaced.
            if ( newOpt != mSchOptions )
            {
                string SQL = "UPDATE employees SET SchOptions=@SchOptions WHERE " + PrimaryKey.WhereClause;    

                NonQuery update = new NonQuery(mConnMgr, SQL);

                update.AddInputParameter("@SchOptions", ( Int32 ) newOpt);
                mEmployeeKey.AddWhereParms(update);

                update.Run();
                update.Close();
            }

            // Save closes with OK after all writes, while b_Cancel closes with Cancel and the
            // in-memory changes are dropped.
            DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
