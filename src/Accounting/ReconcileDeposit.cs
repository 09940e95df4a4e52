/*
 * Lets a user review open and partially reconciled payroll deposits, tick single deposit items or
 * whole payment-type groups as reconciled, save the changed statuses to the database and export a
 * deposit's items to CSV. LoadDeposits creates one Deposit list row per unfinished deposit, and
 * each Deposit loads its Entry rows at once and sums them into its own Open and Reconciled amounts
 * and into its Total rows. Selecting a deposit shows its Totals and Entries in the two checkbox
 * lists. A check on an entry or a total goes through the selected Deposit, which keeps the sums
 * and the other checkboxes in step. Reconcile walks every loaded deposit, saves only the entries
 * whose status differs from the loaded one, then rewrites each deposit's status from its remaining
 * open amount.
 */
namespace HQ.Accounting {
    using System;
    using System.Data;
    using System.Windows.Forms;
    using System.IO;
    using System.Collections.Generic;
    using HQ.App;

    /// <summary>
    /// Modal dialog whose Reconcile button sets DialogResult to OK before closing, so a caller can
    /// tell a saved run apart.
    /// </summary>
    public class ReconcileDeposit : System.Windows.Forms.Form {
        #region Private Data

        /// <summary>
        /// Connection manager used by every query and update here and in Deposit.LoadEntries; its
        /// UserKey is stored as the reconciler.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// Deposit currently selected in lv_Deposits; the item and total check handlers act on it,
        /// so it must be set before lv_Items or lv_Totals hold items.
        /// </summary>
        private Deposit mDeposit;

        private System.ComponentModel.IContainer components;
        private ColumnHeader ch_TotalValue;
        private ColumnHeader ch_Type;
        private ListView lv_Totals;
        private Button b_Cancel;
        private Button b_Reconcile;
        private ColumnHeader ch_Notes;
        private ColumnHeader ch_Value;
        private ColumnHeader ch_ItemType;
        private ColumnHeader ch_Entry;
        private ColumnHeader ch_Date;
        private ListView lv_Items;
        private ListView lv_Deposits;
        private ColumnHeader ch_DepEmployee;
        private ColumnHeader ch_DepTotal;
        private ColumnHeader ch_Open;
        private ColumnHeader ch_Reconciled;
        private ColumnHeader ch_DepOpen;
        private ColumnHeader ch_DepReconciled;
        private ColumnHeader ch_DepComments;
        private Button b_Export;
        private SaveFileDialog saveFileDialog1;

        #endregion

        /// <summary>
        /// Deposits load during construction, so inConnMgr must already be usable when the dialog
        /// is created, not only when it is shown.
        /// </summary>
        public ReconcileDeposit(ConnMgr inConnMgr) {
            InitializeComponent();
            mConnMgr = inConnMgr;

            LoadDeposits();
        }

        /// <summary>
        /// Fills the Deposit List
        /// </summary>
        private void LoadDeposits() {
            // Status<Complete keeps Open (0) and Partial (10) deposits and skips Complete (20)
            // ones; the users join supplies FullName for the employee column.
            string aSQL =
                "SELECT payroll_deposits.PK_Index, FK_User, Total, Comments, Status, FullName, DepositDate " +
                "FROM payroll_deposits " +
                    "INNER JOIN users ON users.PK_Index=payroll_deposits.FK_User " +
                    "WHERE Status<@Status";
            Query aQuery = new Query(mConnMgr, aSQL, "payroll_deposits", false);
            aQuery.AddInputParameter("@Status", Deposit.EStatus.Complete);
            DataTable aDataTable = aQuery.Run();
            aQuery.Close();

            Deposit aFirstDeposit = null;
            foreach (DataRow aRow in aDataTable.Rows) {
                // Entries load for every deposit up front, one query each, because the deposit row
                // shows open and reconciled sums and b_Reconcile_Click walks the entries of every
                // listed deposit, not only the selected one.
                Deposit aDeposit = new Deposit(aRow);
                aDeposit.LoadEntries(mConnMgr);
                lv_Deposits.Items.Add(aDeposit);
                if (aFirstDeposit == null) {
                    aFirstDeposit = aDeposit;
                }
            }

            // Selecting the first deposit gives the form an active deposit when it opens; the
            // totals and items lists are filled by lv_Deposits_SelectedIndexChanged, not here.
            // With no unfinished deposits nothing is selected and both detail lists stay empty.
            if (aFirstDeposit != null) {
                aFirstDeposit.Selected = true;
            }
        }

        private void lv_Deposits_SelectedIndexChanged(object sender, System.EventArgs e) {
            // The event also fires while the old selection is being cleared, with nothing
            // selected; returning keeps the previous lists until the new deposit arrives.
            if (lv_Deposits.SelectedItems.Count == 0) {
                return;
            }

            mDeposit = lv_Deposits.SelectedItems[0] as Deposit;

            // LoadEntries only appends, so the previous deposit's rows must go first; a
            // ListViewItem also cannot be in a list twice, which would happen when the same
            // deposit is picked again.
            lv_Items.Items.Clear();
            lv_Totals.Items.Clear();

            LoadTotals();
            LoadEntries();
        }

        /// <summary>
        /// Adds the deposit's own Entry objects, so their check state and edited Status survive
        /// moving between deposits.
        /// </summary>
        private void LoadEntries() {
            foreach (Entry aEntry in mDeposit.Entries) {
                lv_Items.Items.Add(aEntry);
            }
        }

        /// <summary>
        /// Unlike LoadEntries, this clears its own list and returns early on a null mDeposit.
        /// </summary>
        private void LoadTotals() {
            lv_Totals.Items.Clear();
            if (mDeposit == null) {
                return;
            }
            foreach (Total aTotal in mDeposit.Totals) {
                lv_Totals.Items.Add(aTotal);
            }
        }

        private void b_Reconcile_Click(object sender, System.EventArgs e) {
            DialogResult aDialogResult = MessageBox.Show(this,
                "Are you sure you want to mark all checked items as reconciled?",
                "Reconcile"
                , MessageBoxButtons.YesNo
                , MessageBoxIcon.Question
            );
            if (aDialogResult != DialogResult.Yes) {
                return;
            }

            // Each statement runs on the one shared NonQuery: Reset with its SQL, key parameters
            // from AddWhereParms for PrimaryKey.WhereClause, value parameters, then Run.
            string aDepositSQL = "UPDATE payroll_deposits SET Status=@Status, ReconciledDate=@ReconciledDate, ReconciledBy=@ReconciledBy WHERE " + PrimaryKey.WhereClause;
            string aDepositItemSQL = "UPDATE payroll_deposititems SET Status=@Status WHERE " + PrimaryKey.WhereClause;
            string aPaymentsSQL = "UPDATE payments SET DepositStatus=@DepositStatus WHERE " + PrimaryKey.WhereClause;
            NonQuery aNonQuery = new NonQuery(mConnMgr);

            foreach (Deposit aDeposit in lv_Deposits.Items) {
                //  Update the deposit items and the associated payment
                foreach (Entry aEntry in aDeposit.Entries) {
                    // Only entries whose status changed since loading are written; an entry
                    // checked and then unchecked again equals OrigStatus and is skipped.
                    if (aEntry.Status == aEntry.OrigStatus) {
                        continue;
                    }
                    aNonQuery.Reset(aDepositItemSQL);
                    aEntry.Key.AddWhereParms(aNonQuery);
                    aNonQuery.AddInputParameter("@Status", aEntry.Status);
                    aNonQuery.Run();

                    // The payment behind the entry, found through PaymentKey from FK_Payments,
                    // gets DepositStatus DepositComplete.
                    aNonQuery.Reset(aPaymentsSQL);
                    aEntry.PaymentKey.AddWhereParms(aNonQuery);
                    aNonQuery.AddInputParameter("@DepositStatus", PaymentInfo.EDepositStatus.DepositComplete);
                    aNonQuery.Run();
                }

                // Status comes from the sums kept by EntryCheckChanged: Open 0 gives Complete;
                // otherwise any reconciled amount gives Partial, e.g. Open 75 and Reconciled 25;
                // Open 100 with Reconciled 0 stays Open. Every listed deposit is rewritten with
                // the current time and user, changed or not.
                Deposit.EStatus aStatus = Deposit.EStatus.Open;
                if (aDeposit.Open == 0M) {
                    aStatus = Deposit.EStatus.Complete;
                }
                else if (aDeposit.Reconciled > 0M) {
                    aStatus = Deposit.EStatus.Partial;
                }
                aNonQuery.Reset(aDepositSQL);
                aDeposit.Key.AddWhereParms(aNonQuery);
                aNonQuery.AddInputParameter("@Status", aStatus);
                aNonQuery.AddInputParameter("@ReconciledDate", DateTime.Now);
                aNonQuery.AddInputParameter("@ReconciledBy", mConnMgr.UserKey);
                aNonQuery.Run();
            }

            aNonQuery.Close();

            // Set before Close so the caller receives OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Fires only for entries of mDeposit, since lv_Items holds just the selected deposit's
        /// entries.
        /// </summary>
        private void lv_Items_ItemChecked(object sender, ItemCheckedEventArgs e) {
            mDeposit.EntryCheckChanged(e.Item as Entry);
        }

        /// <summary>
        /// A total's checkbox is passed to the selected deposit, which cascades it to the matching
        /// entries.
        /// </summary>
        private void lv_Totals_ItemChecked(object sender, ItemCheckedEventArgs e) {
            mDeposit.TotalCheckChanged(e.Item as Total);
        }

        /// <summary>
        /// The deposit checkbox handler is attached only after the form is shown, so check states
        /// set while items are loaded and added do not trigger ChangeAll.
        /// </summary>
        private void ReconcileDeposit_Shown(object sender, EventArgs e) {
            lv_Deposits.ItemChecked += Lv_Deposits_ItemChecked;
        }

        private void Lv_Deposits_ItemChecked(object sender, ItemCheckedEventArgs e) {
            Deposit aDeposit = e.Item as Deposit;
            if (aDeposit == null) {
                return;
            }
            // Checking a deposit row sets its All Items total; when that deposit is selected its
            // totals are in lv_Totals, so the change cascades through TotalCheckChanged to every
            // entry.
            aDeposit.ChangeAll(aDeposit.Checked);
        }

        private void b_Export_Click(object sender, EventArgs e) {
            if (lv_Deposits.SelectedItems.Count == 0) {
                return;
            }

            Deposit aDeposit;

            aDeposit = lv_Deposits.SelectedItems[0] as Deposit;
            // Default name is the employee name plus the short date with slashes turned into
            // dashes, since a slash cannot appear in a file name.
            saveFileDialog1.FileName = aDeposit.EmployeeName + " " + aDeposit.DepositDate.ToShortDateString().Replace('/', '-') + ".csv";
            if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel) {
                return;
            }
            // FileMode.Create replaces any existing file of that name.
            StreamWriter aFS = new StreamWriter(
                new FileStream(saveFileDialog1.FileName, FileMode.Create)
            );
            Utilities.WriteCSVField(aFS, "Date", false);
            Utilities.WriteCSVField(aFS, "Detail", false);
            Utilities.WriteCSVField(aFS, "Type", false);
            Utilities.WriteCSVField(aFS, "Amount", false);
            Utilities.EndCSVRecord(aFS);

            foreach (Entry aEntry in aDeposit.Entries) {
                Utilities.WriteCSVField(aFS, aEntry.EntryDate.ToShortDateString(), false);
                Utilities.WriteCSVField(aFS, aEntry.Detail, false);
                // Substring(1) drops the enum name's first character, so eCash is written as Cash,
                // as in the Type column on screen.
                Utilities.WriteCSVField(aFS, aEntry.PaymentType.ToString().Substring(1), false);
                Utilities.WriteCSVField(aFS, aEntry.Amount, false);
                Utilities.EndCSVRecord(aFS);
            }
            // Closing the writer flushes it and closes the FileStream under it.
            aFS.Close();
        }

        #region Dispose and Windows Form Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Designer components are released only on explicit disposal, not on the finalizer
            // path.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReconcileDeposit));
            ch_TotalValue = new ColumnHeader();
            ch_Type = new ColumnHeader();
            lv_Totals = new ListView();
            ch_Open = new ColumnHeader();
            ch_Reconciled = new ColumnHeader();
            b_Cancel = new Button();
            b_Reconcile = new Button();
            ch_Notes = new ColumnHeader();
            ch_Value = new ColumnHeader();
            ch_ItemType = new ColumnHeader();
            ch_Entry = new ColumnHeader();
            ch_Date = new ColumnHeader();
            lv_Items = new ListView();
            lv_Deposits = new ListView();
            ch_DepEmployee = new ColumnHeader();
            ch_DepTotal = new ColumnHeader();
            ch_DepOpen = new ColumnHeader();
            ch_DepReconciled = new ColumnHeader();
            ch_DepComments = new ColumnHeader();
            b_Export = new Button();
            saveFileDialog1 = new SaveFileDialog();
            this.SuspendLayout();
            // 
            // ch_TotalValue
            // 
            resources.ApplyResources(ch_TotalValue, "ch_TotalValue");
            // 
            // ch_Type
            // 
            resources.ApplyResources(ch_Type, "ch_Type");
            // 
            // lv_Totals
            // 
            resources.ApplyResources(lv_Totals, "lv_Totals");
            lv_Totals.CheckBoxes = true;
            lv_Totals.Columns.AddRange(new ColumnHeader[] {
            ch_Type,
            ch_TotalValue,
            ch_Open,
            ch_Reconciled});
            lv_Totals.FullRowSelect = true;
            lv_Totals.MultiSelect = false;
            lv_Totals.Name = "lv_Totals";
            lv_Totals.UseCompatibleStateImageBehavior = false;
            lv_Totals.View = View.Details;
            lv_Totals.ItemChecked += new ItemCheckedEventHandler(lv_Totals_ItemChecked);
            // 
            // ch_Open
            // 
            resources.ApplyResources(ch_Open, "ch_Open");
            // 
            // ch_Reconciled
            // 
            resources.ApplyResources(ch_Reconciled, "ch_Reconciled");
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.Name = "b_Cancel";
            b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_Reconcile
            // 
            resources.ApplyResources(b_Reconcile, "b_Reconcile");
            b_Reconcile.Name = "b_Reconcile";
            b_Reconcile.UseVisualStyleBackColor = true;
            b_Reconcile.Click += new System.EventHandler(b_Reconcile_Click);
            // 
            // ch_Notes
            // 
            resources.ApplyResources(ch_Notes, "ch_Notes");
            // 
            // ch_Value
            // 
            resources.ApplyResources(ch_Value, "ch_Value");
            // 
            // ch_ItemType
            // 
            resources.ApplyResources(ch_ItemType, "ch_ItemType");
            // 
            // ch_Entry
            // 
            resources.ApplyResources(ch_Entry, "ch_Entry");
            // 
            // ch_Date
            // 
            resources.ApplyResources(ch_Date, "ch_Date");
            // 
            // lv_Items
            // 
            resources.ApplyResources(lv_Items, "lv_Items");
            lv_Items.CheckBoxes = true;
            lv_Items.Columns.AddRange(new ColumnHeader[] {
            ch_Date,
            ch_Entry,
            ch_ItemType,
            ch_Value,
            ch_Notes});
            lv_Items.FullRowSelect = true;
            lv_Items.MultiSelect = false;
            lv_Items.Name = "lv_Items";
            lv_Items.UseCompatibleStateImageBehavior = false;
            lv_Items.View = View.Details;
            lv_Items.ItemChecked += new ItemCheckedEventHandler(lv_Items_ItemChecked);
            // 
            // lv_Deposits
            // 
            resources.ApplyResources(lv_Deposits, "lv_Deposits");
            lv_Deposits.Columns.AddRange(new ColumnHeader[] {
            ch_DepEmployee,
            ch_DepTotal,
            ch_DepOpen,
            ch_DepReconciled,
            ch_DepComments});
            lv_Deposits.FullRowSelect = true;
            lv_Deposits.MultiSelect = false;
            lv_Deposits.Name = "lv_Deposits";
            lv_Deposits.ShowItemToolTips = true;
            lv_Deposits.UseCompatibleStateImageBehavior = false;
            lv_Deposits.View = View.Details;
            lv_Deposits.SelectedIndexChanged += new EventHandler(lv_Deposits_SelectedIndexChanged);
            // 
            // ch_DepEmployee
            // 
            resources.ApplyResources(ch_DepEmployee, "ch_DepEmployee");
            // 
            // ch_DepTotal
            // 
            resources.ApplyResources(ch_DepTotal, "ch_DepTotal");
            // 
            // ch_DepOpen
            // 
            resources.ApplyResources(ch_DepOpen, "ch_DepOpen");
            // 
            // ch_DepReconciled
            // 
            resources.ApplyResources(ch_DepReconciled, "ch_DepReconciled");
            // 
            // ch_DepComments
            // 
            resources.ApplyResources(ch_DepComments, "ch_DepComments");
            // 
            // b_Export
            // 
            resources.ApplyResources(b_Export, "b_Export");
            b_Export.Name = "b_Export";
            b_Export.UseVisualStyleBackColor = true;
            b_Export.Click += new System.EventHandler(b_Export_Click);
            // 
            // saveFileDialog1
            // 
            resources.ApplyResources(saveFileDialog1, "saveFileDialog1");
            // 
            // ReconcileDeposit
            // 
            this.AcceptButton = this.b_Reconcile;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.CancelButton = this.b_Cancel;
            this.Controls.Add(this.b_Export);
            this.Controls.Add(this.lv_Deposits);
            this.Controls.Add(this.lv_Totals);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Reconcile);
            this.Controls.Add(this.lv_Items);
            this.Name = "ReconcileDeposit";
            this.Shown += new System.EventHandler(this.ReconcileDeposit_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        #region Private structures

        /// <summary>
        /// List row for one deposit that also owns its entries and per-type totals and keeps the
        /// running Open and Reconciled sums consistent when checkboxes change. The two flags stop
        /// the loop between entry checks and total checks: each path sets its flag while it changes
        /// the other kind of checkbox.
        /// </summary>
        private class Deposit : PKListItem {
            /// <summary>
            /// Stored as numbers; LoadDeposits depends on this order when it filters with Status
            /// &lt; Complete.
            /// </summary>
            public enum EStatus {
                Open = 0,
                Partial = 10,
                Complete = 20
            }

            public EStatus Status { get; set; }
            public string EmployeeName { get; set; }
            public DateTime DepositDate { get; set; }
            public decimal Total { get; set; }
            public decimal Open { get; set; }
            public decimal Reconciled { get; set; }
            public string Comments { get; set; }

            public List<Entry> Entries { get; private set; }
            public List<Total> Totals { get; private set; }

            /// <summary>
            /// The All Items total, also the first element of Totals; FindTotals always includes
            /// it, so every entry change updates it.
            /// </summary>
            public Total AllLVI;
            private bool mUpdatingViaTotal = false;
            private bool mUpdatingViaItem = false;

            public Deposit(DataRow row)
                : base(row) {
                EmployeeName = row["FullName"] as string;
                DepositDate = (DateTime)row["DepositDate"];
                Comments = row["Comments"] as string;
                Status = (EStatus)(int)row["Status"];
                Totals = new List<Total>();
                // Totals holds All Items and then one row each for Cash, Check, Voucher and Other.
                Totals.Add(AllLVI = new Total("All Items"));
                Totals.Add(new Total(PaymentInfo.EPaymentType.eCash));
                Totals.Add(new Total(PaymentInfo.EPaymentType.eCheck));
                Totals.Add(new Total(PaymentInfo.EPaymentType.eVoucher));
                Totals.Add(new Total(PaymentInfo.EPaymentType.eOther));
                ToolTipText = DepositDate.ToShortDateString();

                UpdateItems();
            }

            /// <summary>
            /// this.Total names the property, not the nested Total class. Columns follow
            /// ch_DepEmployee, ch_DepTotal, ch_DepOpen, ch_DepReconciled, ch_DepComments; amounts
            /// use the current culture's currency format with two decimals.
            /// </summary>
            public override void UpdateItems() {
                string[] aSubs = new string[] {
                    EmployeeName,
                    this.Total.ToString("C2"),
                    Open.ToString("C2"),
                    Reconciled.ToString("C2"),
                    Comments
                };
                SetItems(aSubs);
            }

            /// <summary>
            /// Returns All Items followed by the totals whose PaymentType matches, e.g. for eCheck
            /// the list is All Items then Check.
            /// </summary>
            public List<Total> FindTotals(PaymentInfo.EPaymentType inPaymentType) {
                List<Total> aRetVal = new List<Total>();
                //  Start with the 'all'
                aRetVal.Add(AllLVI);
                foreach (Total aTotal in Totals) {
                    if (aTotal.PaymentType == inPaymentType) {
                        aRetVal.Add(aTotal);
                    }
                }
                return aRetVal;
            }

            /// <summary>
            /// Loads the deposit entries from the database
            /// </summary>
            public void LoadEntries(ConnMgr inConnMgr) {
                // Loads only once; later calls keep the existing Entry objects and their check
                // state.
                if (Entries != null) {
                    return;
                }

                // The deposit sums restart at zero; the Total rows are not reset and depend on
                // being fresh from the constructor.
                Reconciled = Open = Total = 0M;
                Entries = new List<Entry>();

                string aSQL =
                    "SELECT payroll_deposititems.PK_Index, payroll_deposititems.Amount, Detail, DatePaid, FK_Payments,PaymentType, payroll_deposititems.Notes, payroll_deposititems.Status " +
                    "FROM payroll_deposititems " +
                        "INNER JOIN payments ON payments.PK_Index=payroll_deposititems.FK_Payments " +
                        "WHERE FK_Deposits=@FK_Deposits";
                Query aQuery = new Query(inConnMgr, aSQL, "payroll_deposititems", false);
                aQuery.AddInputParameter("@FK_Deposits", Key);
                DataTable aDataTable = aQuery.Run();
                aQuery.Close();
                foreach (DataRow aRow in aDataTable.Rows) {
                    Entry aEntry = new Entry(aRow);
                    Entries.Add(aEntry);
                    Total += aEntry.Amount;

                    // Each amount goes to Total and to one side: reconciled rows add to Reconciled
                    // on the deposit, All Items and the first total whose type matches; any other
                    // status counts as Open. E.g. 30 reconciled cash and 20 open check give Total
                    // 50, Reconciled 30, Open 20.
                    if (aEntry.Status == Entry.EStatus.Reconciled) {
                        Reconciled += aEntry.Amount;
                        AllLVI.Reconciled += aEntry.Amount;
                        //  Find the total
                        foreach (Total aInfo in Totals) {
                            if (aInfo.PaymentType == aEntry.PaymentType) {
                                aInfo.Reconciled += aEntry.Amount;
                                break;
                            }
                        }
                    }
                    else {
                        Open += aEntry.Amount;
                        AllLVI.Open += aEntry.Amount;
                        //  Find the total
                        foreach (Total aInfo in Totals) {
                            if (aInfo.PaymentType == aEntry.PaymentType) {
                                aInfo.Open += aEntry.Amount;
                                break;
                            }
                        }
                    }
                }

                //  Update all the count fields
                foreach (Total aInfo in Totals) {
                    // A total with nothing open starts checked, including a type with no entries,
                    // whose Open is 0.
                    if (aInfo.Open == 0M) {
                        aInfo.Checked = true;
                    }
                    aInfo.UpdateItems();
                }
                UpdateItems();
            }

            /// <summary>
            /// Moves one entry's amount between Open and Reconciled when its checkbox changes, on
            /// the deposit, on All Items and on its type total, then ticks each of those totals
            /// exactly when its Open is 0.
            /// </summary>
            internal void EntryCheckChanged(Entry inEntry) {
                if (inEntry == null) {
                    return;
                }
                Entry.EStatus aStatus = inEntry.Checked ? Entry.EStatus.Reconciled : Entry.EStatus.Open;
                // Repeat events for a state already applied are ignored, so an amount is never
                // moved twice.
                if (aStatus == inEntry.Status) {
                    return;
                }
                inEntry.Status = aStatus;

                //  Suspend totals that would reset all checks
                mUpdatingViaItem = true;

                // Signed change: checking an entry of 40 with Open 100 and Reconciled 0 gives Open
                // 60 and Reconciled 40; unchecking applies -40 and restores both.
                decimal aTotal = (inEntry.Checked) ? inEntry.Amount : -1 * inEntry.Amount;
                Open -= aTotal;
                Reconciled += aTotal;
                UpdateItems();

                foreach (Total aTotalInfo in FindTotals(inEntry.PaymentType)) {
                    aTotalInfo.Open -= aTotal;
                    aTotalInfo.Reconciled += aTotal;
                    aTotalInfo.UpdateItems();
                    // Setting Checked raises lv_Totals_ItemChecked, which TotalCheckChanged
                    // ignores while mUpdatingViaItem is set, so an automatic tick on a total does
                    // not recheck other entries.
                    bool aTotalChecked = aTotalInfo.Open == 0M ? true : false;
                    if (aTotalInfo.Checked != aTotalChecked) {
                        aTotalInfo.Checked = aTotalChecked;
                    }
                }

                mUpdatingViaItem = false;
            }

            /// <summary>
            /// Applies a total's checkbox to entries: All Items to every entry, a type total to
            /// entries of that type. Each entry's Checked change raises lv_Items_ItemChecked, so
            /// EntryCheckChanged moves the amounts.
            /// </summary>
            internal void TotalCheckChanged(Total inTotal) {
                if (inTotal == null) {
                    return;
                }
                // Ignores checks made by either cascade itself.
                if (mUpdatingViaTotal || mUpdatingViaItem) {
                    return;
                }

                bool aChecked = inTotal.Checked;
                // IsChecked holds the state last acted on, so a repeated event with the same state
                // does nothing.
                if (aChecked == inTotal.IsChecked) {
                    return;
                }
                inTotal.IsChecked = aChecked;
                mUpdatingViaTotal = true;

                if (inTotal == AllLVI) {
                    foreach (Entry aEntry in Entries) {
                        if (aEntry.Checked != aChecked) {
                            aEntry.Checked = aChecked;
                        }
                    }
                }
                else {
                    foreach (Entry aEntry in Entries) {
                        if (aEntry.PaymentType != inTotal.PaymentType) {
                            continue;
                        }
                        if (aEntry.Checked != aChecked) {
                            aEntry.Checked = aChecked;
                        }
                    }
                }
                mUpdatingViaTotal = false;
            }
            /// <summary>
            /// The deposit row's checkbox acts through the All Items total.
            /// </summary>
            internal void ChangeAll(bool inChecked) {
                AllLVI.Checked = inChecked;
            }
        }

        /// <summary>
        /// List row for one total line, either All Items with PaymentType eNone or one payment
        /// type; Checked is the visible checkbox and IsChecked the state TotalCheckChanged last
        /// applied.
        /// </summary>
        protected class Total : PKListItem {
            public string Title { get; set; }
            public bool IsChecked;
            public PaymentInfo.EPaymentType PaymentType { get; set; }
            public decimal Amount { get; set; }
            public decimal Open { get; set; }
            public decimal Reconciled { get; set; }

            public Total(string inTitle)
                : base("") {
                Title = inTitle;
                PaymentType = PaymentInfo.EPaymentType.eNone;
                UpdateItems();
            }

            public Total(PaymentInfo.EPaymentType inType)
                : base("") {
                // Title drops the enum name's first character, so eVoucher shows as Voucher.
                Title = inType.ToString().Substring(1);
                PaymentType = inType;
                UpdateItems();
            }

            /// <summary>
            /// Adds to Amount only and redraws; Open and Reconciled stay as they are.
            /// </summary>
            public void Add(decimal inAmount) {
                Amount += inAmount;
                UpdateItems();
            }

            /// <summary>
            /// Columns follow ch_Type, ch_TotalValue, ch_Open, ch_Reconciled.
            /// </summary>
            public override void UpdateItems() {
                string[] aSubs = new string[] {
                    Title,
                    Amount.ToString("C2"),
                    Open.ToString("C2"),
                    Reconciled.ToString("C2")
                };
                SetItems(aSubs);
            }
        }

        /// <summary>
        /// List row for one deposit item joined to its payment; Status follows the checkbox while
        /// OrigStatus keeps the loaded value, so b_Reconcile_Click saves only changes.
        /// </summary>
        private class Entry : PKListItem {
            public enum EStatus {
                Open = 0,
                Reconciled = 20
            }

            public EStatus OrigStatus { get; set; }
            public EStatus Status { get; set; }
            public PrimaryKey PaymentKey { get; set; }
            public DateTime EntryDate { get; set; }
            public string Detail { get; set; }
            public PaymentInfo.EPaymentType PaymentType { get; set; }
            public decimal Amount { get; set; }
            public string Notes { get; set; }

            public Entry(DataRow row)
                : base(row) {
                // Built from FK_Payments; this key selects the payments row updated on reconcile.
                PaymentKey = new PrimaryKey(row, "FK_Payments", PrimaryKey.EOwner.eUnknown);
                int aStatus = (int)row["status"];
                Status = OrigStatus = (EStatus)aStatus;
                Amount = (decimal)row["Amount"];
                Detail = row["Detail"] as string;
                EntryDate = (DateTime)row["DatePaid"];
                PaymentType = (PaymentInfo.EPaymentType)(int)row["PaymentType"];
                Notes = row["Notes"] as string;
                // The checkbox starts ticked exactly for rows stored as Reconciled.
                Checked = Status == EStatus.Reconciled;

                UpdateItems();
            }

            /// <summary>
            /// Columns follow ch_Date, ch_Entry, ch_ItemType, ch_Value, ch_Notes; a null Detail
            /// shows as empty text.
            /// </summary>
            public override void UpdateItems() {
                string[] aSubs = new string[] {
                    EntryDate.ToShortDateString(),
                    Detail ?? "",
                    PaymentType.ToString().Substring(1),
                    Amount.ToString("C2"),
                    Notes
                };
                SetItems(aSubs);
            }
        }

        #endregion
    }
}
