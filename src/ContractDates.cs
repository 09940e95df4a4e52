/*
 * Shows and edits the dates attached to one owner record. Dates from the caller are merged with
 * rows already in the dates table, and the changes are written back on Save. The constructor wraps
 * each incoming date in a TDateInfo working copy. LoadStoredEntries then fills in matching
 * built-in entries and appends the other stored rows, and LoadData rebuilds the list view from
 * mDates. EditContractDate changes a working copy's New* values and HasChanges, and deleting only
 * marks Deleted. Nothing reaches the database until b_Save_Click walks mDates and issues a DELETE,
 * INSERT or UPDATE for each entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;

namespace HQ {
    public partial class ContractDates : Form {
        public ContractDates(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, List<DatesSupport.IDateInfo> inDates, string inTitle, string inMessage) {
            InitializeComponent();

            // The arguments pair column indexes with comparers: column 0 is compared as dates and
            // column 1 as strings.
            MultiSorter sorter = new MultiSorter(lv_Dates, 0, new DateSorter(0), 1, new StringSorter(true));

            Text = inTitle;

            l_Msg.Text = inMessage;

            mConnMgr = inConnMgr;
            mOwner = inOwner;
            mOwnerKey = inOwnerKey;
            // A null inDates gives an empty mDates, so only stored rows appear. Each incoming date
            // is wrapped in its own TDateInfo, so edits are tracked on the wrapper.
            if ( inDates != null ) {
                mDates = new List<DatesSupport.TDateInfo>(inDates.Count);
                    foreach ( DatesSupport.IDateInfo info in inDates ) {
                    DatesSupport.TDateInfo temp = new DatesSupport.TDateInfo(info);

                    mDates.Add(temp);
                }
            } else {
                mDates = new List<DatesSupport.TDateInfo>();
            }

            // Stored rows must be merged into mDates before LoadData builds the list view from it.
            LoadStoredEntries();

            LoadData();
        }

        /// <summary>
        /// Reads every dates row for this owner and key. A built-in row fills the first incoming
        /// built-in entry that has no DateKey and matches it: by name when the entry has no usage
        /// code, or by usage code when both have one. A built-in row with no matching entry is
        /// dropped. Any other row is appended to mDates as a new entry.
        /// </summary>
        private void LoadStoredEntries() {
            string Query = "SELECT * FROM dates WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
            HQ.Query q = new HQ.Query(mConnMgr, Query, "dates", false);

            q.AddInputParameter("@Owner", (int)mOwner);
            q.AddInputParameter("@OwnerKey", mOwnerKey);

            DataTable dates = q.Run();
            q.Close();

            foreach ( DataRow R in dates.Rows ) {
                bool builtIn = HQ.Query.ExtractBool(R, "BuiltIn", false);

                if ( builtIn ) {
                    // Find a built in in the list
                    string name = R["Name"] as string;
                    string usage = R["UsageCode"] as string;

                    foreach ( DatesSupport.TDateInfo info in mDates ) {
                        DatesSupport.IDateInfo temp = info.DateInfo;

                        if ( (temp.Flags & DatesSupport.EFlags.eBuiltIn) == 0 )
                                continue;

                        // DateKey is set when an entry is matched, so a second stored row with the
                        // same name or usage code skips this entry and goes on to the next.
                        if ( temp.DateKey != null )
                            continue; // Already been copied down into it

                        if ( temp.UsageCode == null ) {
                            if ( name.CompareTo(temp.Name) != 0 )
                                continue;
                        }

                        // If the entry has a usage code but the row's UsageCode is null, neither
                        // test runs and the entry is taken as a match.
                        if ( temp.UsageCode != null && usage != null ) {
                            if ( usage.CompareTo(temp.UsageCode) != 0 )
                                continue;
                        }

                        // We have the right built in. Let's fill it in.
                        DatesSupport.CDateInfo savedInfo = new DatesSupport.CDateInfo(R);

                        // NewDate starts equal to the stored date and HasChanges is not set, so an
                        // untouched entry writes nothing on Save. Setting DateKey makes Save use
                        // UPDATE, or DELETE after a delete, instead of INSERT.
                        temp.CurrentDate = info.NewDate = savedInfo.CurrentDate;
                        temp.DateKey = savedInfo.DateKey;
                        break;
                    }
                } else {
                    // Non-built-in rows have no incoming counterpart, so each is built straight
                    // from the row.
                    DatesSupport.CDateInfo tempInfo = new DatesSupport.CDateInfo(R);

                    DatesSupport.TDateInfo newInfo = new DatesSupport.TDateInfo(tempInfo);

                    mDates.Add(newInfo);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list view from mDates, skipping hidden and deleted entries. Each row shows
        /// the working NewDate, NewName and NewDescr. Each item carries its TDateInfo in Data for
        /// the edit and delete handlers.
        /// </summary>
        private void LoadData() {
            lv_Dates.Items.Clear();

            foreach ( DatesSupport.TDateInfo info in mDates ) {
                if ( (info.DateInfo.Flags & DatesSupport.EFlags.eHidden) != 0 )
                        continue;

                if ( info.Deleted )
                        continue;

                // The date cell is left blank when the entry has no date.
                string    dateStr = "";
                if ( info.NewDate != null ) {
                    if ( (info.DateInfo.Flags & DatesSupport.EFlags.eHasTime) != 0 ) {
                        dateStr = string.Format("{0} {1}", 
                                                info.NewDate.Value.ToShortDateString(),
                                                info.NewDate.Value.ToString("HH:mm"));
                    } else {
                        dateStr = info.NewDate.Value.ToShortDateString();
                    }
                }
                string[]    row = new string[] { dateStr, info.NewName, info.NewDescr };

                // The item key is the stored DateKey, which is null for entries not yet saved.
                PKListItem<DatesSupport.TDateInfo>    item = new PKListItem<DatesSupport.TDateInfo>(info.DateInfo.DateKey, row );

                item.Data = info;

                lv_Dates.Items.Add(item);

                // The colour rules run in order, and a later rule overrides an earlier one.
                // Example: a storable built-in with eShowExp and a date 10 days ahead is first set
                // to dark green, then ends up orange.
                if ( (info.DateInfo.Flags & DatesSupport.EFlags.eBuiltIn) != 0 ) {
                    if ( info.NewDate == null ) {
                        if ( (info.DateInfo.Flags & DatesSupport.EFlags.eStorable) != 0 )
                                item.ForeColor = Color.DarkGreen;
                        else
                                item.ForeColor = Color.Gray;
                    } else {
                        if ( (info.DateInfo.Flags & DatesSupport.EFlags.eStorable) != 0 )
                                item.ForeColor = Color.DarkGreen;
                        else
                                item.ForeColor = Color.DarkBlue;
                    }
                }

                if ( (info.DateInfo.Flags & DatesSupport.EFlags.eRequired) != 0 ) {
                    if ( info.NewDate == null )
                            item.ForeColor = Color.Red;
                }

                if ( (info.DateInfo.Flags & DatesSupport.EFlags.eShowExp) != 0 ) {
                    if ( info.NewDate != null ) {
                        // A date at or before the current moment, time included, turns orange-red.
                        // A date within the next 30 days turns orange. Later dates keep the colour
                        // set above.
                        if ( info.NewDate <= DateTime.Now )
                                item.ForeColor = Color.OrangeRed;
                        else if ( info.NewDate <= DateTime.Now.AddDays(30) )
                                item.ForeColor = Color.Orange;
                    }
                }

            }
        }

        /// <summary>
        /// The entry is added to mDates only if the dialog does not return Cancel. It has no
        /// DateKey, so Save will INSERT it.
        /// </summary>
        private void b_NewDate_Click(object sender, EventArgs e) {
            EditContractDate    E = new EditContractDate(null);

            if ( E.ShowDialog(this) == DialogResult.Cancel )
                    return;

            mDates.Add(E.DateInfo);

            LoadData();
        }

        private void b_EditDate_Click(object sender, EventArgs e) {
            DoEditDate();
        }

        private void lv_Dates_DoubleClick(object sender, EventArgs e) {
            DoEditDate();
        }

        /// <summary>
        /// Used by both the Edit button and double-click. The dialog changes the selected item's
        /// TDateInfo, which is the same object held in mDates. The list is rebuilt only when the
        /// dialog was not cancelled.
        /// </summary>
        private void DoEditDate() {
            if ( lv_Dates.SelectedItems.Count == 0 )
                    return;

            PKListItem<DatesSupport.TDateInfo>    item = lv_Dates.SelectedItems[0] as PKListItem<DatesSupport.TDateInfo>;

            EditContractDate    E = new EditContractDate(item.Data);

            if ( E.ShowDialog(this) == DialogResult.Cancel )
                    return;

            LoadData();
        }

        /// <summary>
        /// Deletion is only marked. The entry stays in mDates with Deleted set, so Save can issue
        /// the DELETE, and the item is removed from the view directly. Non-storable built-ins are
        /// refused here as well as by the button state.
        /// </summary>
        private void b_DelDate_Click(object sender, EventArgs e) {
            if ( lv_Dates.SelectedItems.Count == 0 )
                    return;

            PKListItem<DatesSupport.TDateInfo>    item = lv_Dates.SelectedItems[0] as PKListItem<DatesSupport.TDateInfo>;

            if ( (item.Data.DateInfo.Flags & DatesSupport.EFlags.eBuiltIn) != 0 )  {
                if ( (item.Data.DateInfo.Flags & DatesSupport.EFlags.eStorable) == 0 )
                        return; // Can't delete non-storable builtins
            }

            // The default button is the second one, No.
            DialogResult R = MessageBox.Show(this, "Are you sure that you want to delete this date?", "Delete Date?",
                                             MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if ( R == DialogResult.No )
                    return;

            item.Data.Deleted = true;
            lv_Dates.Items.Remove(item);
        }

        /// <summary>
        /// MultiSelect is false, so the first selected item is the whole selection. Delete is
        /// enabled unless the entry is a built-in without eStorable.
        /// </summary>
        private void lv_Dates_SelectedIndexChanged(object sender, EventArgs e) {
            if ( lv_Dates.SelectedItems.Count == 0 ) {
                b_EditDate.Enabled = false;
                b_DelDate.Enabled = false;
                return;
            }

            PKListItem<DatesSupport.TDateInfo>    item = lv_Dates.SelectedItems[0] as PKListItem<DatesSupport.TDateInfo>;

            b_EditDate.Enabled = true;
            b_DelDate.Enabled = (item.Data.DateInfo.Flags & DatesSupport.EFlags.eBuiltIn) == 0 ||
                                (item.Data.DateInfo.Flags & DatesSupport.EFlags.eStorable) != 0 ;
        }

        /// <summary>
        /// Skips non-storable built-ins. A deleted entry gets a DELETE only if it has a DateKey. A
        /// changed entry copies its New* values into its info and is written with INSERT when
        /// DateKey is null, or with UPDATE by key otherwise. Unchanged entries issue nothing. One
        /// NonQuery is reused through Reset and closed after the loop.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e) {
            NonQuery    N = new NonQuery(mConnMgr);

            foreach ( DatesSupport.TDateInfo tinfo in mDates ) {
                DatesSupport.IDateInfo  info = tinfo.DateInfo;

                if ( (info.Flags & DatesSupport.EFlags.eBuiltIn) != 0 ) {
                    if ( (info.Flags & DatesSupport.EFlags.eStorable) == 0 )
                            continue;
                }

                if ( tinfo.Deleted ) {
                    if ( info.DateKey != null ) { // If it's new, it doesn't need a delete
                        string query = "DELETE FROM dates WHERE " + PrimaryKey.WhereClause;
                        N.Reset(query);
                        info.DateKey.AddWhereParms(N);
                        N.Run();

                        info.DateKey = null; // Not valid any more
                    }

                    // eDeleted is set on the entry's info whether or not a stored row existed.
                    info.Flags |= DatesSupport.EFlags.eDeleted;
                } else if ( tinfo.HasChanges ) {
                    // The working values are copied into the info before the write, so the info
                    // holds what was stored.
                    info.CurrentDate = tinfo.NewDate;
                    info.Name = tinfo.NewName;
                    info.Descr = tinfo.NewDescr;

                    // Both statements share the same SET list. Only UPDATE adds the key WHERE
                    // clause and its parameters.
                    string query2 = info.DateKey == null ? "INSERT " : "UPDATE ";
                    query2 += "dates SET Name=@Name, Descr=@Descr, UsageCode=@UsageCode, CurrentDate=@CurrentDate, Owner=@Owner, OwnerKey=@OwnerKey, Flags=@Flags, BuiltIn=@BuiltIn";
                    if ( info.DateKey != null )
                            query2 += " WHERE " + PrimaryKey.WhereClause;

                    N.Reset(query2);
                    if ( info.DateKey != null )
                            info.DateKey.AddWhereParms(N);

                    N.AddInputParameter("@Name", tinfo.NewName);
                    N.AddInputParameter("@Descr", tinfo.NewDescr);
                    N.AddInputParameter("@UsageCode", info.UsageCode);
                    N.AddInputParameter("@CurrentDate", tinfo.NewDate);
                    N.AddInputParameter("@Owner", (int)mOwner);
                    N.AddInputParameter("@OwnerKey", mOwnerKey);
                    // Flags is stored as its integer value, which includes eBuiltIn, and that flag
                    // is also passed separately as a boolean.
                    N.AddInputParameter("@Flags", (int)info.Flags);
                    N.AddInputParameter("@Builtin", (info.Flags & DatesSupport.EFlags.eBuiltIn) != 0);

                    N.Run();
                }
            }

            N.Close();

            // The OK result lets the caller tell Save apart from Cancel, which returns Cancel
            // through b_Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
