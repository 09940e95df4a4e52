/*
 * A dialog that either builds a new invoice from a set of charges or edits an existing invoice,
 * and writes the result through Invoice.Save when the user saves. The first constructor takes
 * charges not yet tied to an invoice, checks each one, and sets the billing period from their
 * earliest and latest dates. The second constructor copies the number, dates, keys and charges
 * from the given invoice. Both constructors then fill the plan box, whose selection handler keeps
 * mInvoicePlan current. Save rejects a number already used by another invoice, copies the held
 * fields onto Invoice, saves it, and then attaches or detaches charges.
 */
using HQ;
using HQ.Accounting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ.Accounting
{
    public partial class CreateInvoice : Form
    {
        private ConnMgr mConnMgr;
        private DateTime mInvoiceDate;
        private DateTime mStartDate;
        private DateTime mEndDate;
        private PrimaryKey mInvoicePlan;
        private PrimaryKey mClientKey;
        private PrimaryKey mContractKey;
        /// <summary>
        /// Tracks every charge the dialog shows. A charge removed from the list view stays here, so
        /// Save can still read its Checked and Deleted flags.
        /// </summary>
        private List<Charge> mCharges;

        public CreateInvoice(ConnMgr inConnMgr, List<Charge> inCharges, PrimaryKey inClientKey, PrimaryKey inContractKey)
        {
            InitializeComponent();

            MultiSorter sorter = new MultiSorter(lv_Charges, 1, new DateSorter(1), 2, new StringSorter(true));
            lv_Charges.CheckBoxes = true;

            mConnMgr = inConnMgr;

            mCharges = new List<Charge>();
            mInvoiceDate = DateTime.Today;
            // These sentinels let the first qualifying charge date replace both ends. For example,
            // charges on days 3 and 17 give a period from day 3 to day 17. If no charge qualifies,
            // the sentinels stay and are replaced by the invoice date below.
            mStartDate = DateTime.MaxValue;
            mEndDate = DateTime.MinValue;

            mClientKey = inClientKey;
            mContractKey = inContractKey;

            l_InvoiceDate.Text = mInvoiceDate.ToShortDateString();
            foreach (Charge charge in inCharges)
            {
                // Charges already linked to an invoice are left out of both the list and mCharges.
                if (charge.InvoiceKey != null)
                {
                    continue;
                }

                // The list view and mCharges hold the clone c, not the caller's object.
                Charge c = (Charge)charge.Clone();
                c.Checked = true;
                c.ViewStyle = Charge.EViewStyle.NewInvoiceList;
                c.UpdateItems();
                lv_Charges.Items.Add(c);
                mCharges.Add(c);

                if (c.ChargeDate < mStartDate)
                {
                    mStartDate = c.ChargeDate;
                }
                if (c.ChargeDate > mEndDate)
                {
                    mEndDate = c.ChargeDate;
                }
            }
            if (mStartDate == DateTime.MaxValue)
            {
                mStartDate = mInvoiceDate;
            }
            if (mEndDate == DateTime.MinValue)
            {
                mEndDate = mInvoiceDate;
            }
            l_Period.Text = mStartDate.ToShortDateString() + " - " + mEndDate.ToShortDateString();
            // The invoice number is only generated in add mode. It needs mClientKey, which is set
            // above, to look up the client prefix.
            CreateInvoiceNumber();
            // Runs after the client and contract keys are set, because the plan query filters on
            // them.
            LoadInvoicePlans();
        }

        public CreateInvoice(ConnMgr inConnMgr, Invoice inInvoice)
        {
            InitializeComponent();

            MultiSorter sorter = new MultiSorter(lv_Charges, 1, new DateSorter(1), 2, new StringSorter(true));
            lv_Charges.CheckBoxes = false;
            // In edit mode the rows carry no check box, so the icon column is narrowed by 16.
            ch_Icon.Width -= 16;

            mConnMgr = inConnMgr;

            mCharges = new List<Charge>();
            // Setting Invoice here is what lets LoadInvoicePlans, Preflight and Save tell edit
            // mode from add mode.
            this.Invoice = inInvoice;
            t_InvoiceNum.Text = this.Invoice.Number;
            mInvoicePlan = this.Invoice.InvoicePlan;

            mClientKey = this.Invoice.Client;
            mContractKey = this.Invoice.Contract;

            mInvoiceDate = this.Invoice.InvoiceDate;
            l_InvoiceDate.Text = mInvoiceDate.ToShortDateString();
            mStartDate = this.Invoice.StartDate;
            mEndDate = this.Invoice.EndDate;
            l_Period.Text = mStartDate.ToShortDateString() + " - " + mEndDate.ToShortDateString();

            foreach (LineItem line in this.Invoice.LineItems)
            {
                // Line items without a charge are neither shown nor tracked.
                if (line.Charge != null)
                {
                    Charge c = (Charge)line.Charge.Clone();
                    c.ViewStyle = Charge.EViewStyle.NewInvoiceList;
                    c.UpdateItems();
                    lv_Charges.Items.Add(c);
                    mCharges.Add(c);
                }
            }

            LoadInvoicePlans();
        }

        private void LoadInvoicePlans()
        {

            // Under SQL precedence a row matches in three cases: it is active and scoped to the
            // client (ScopeOwner 2) or to the contract (ScopeOwner 3); its ScopeOwnerKey is null;
            // or it is the current plan.
            string query = "SELECT PK_Index, Name, ScopeOwnerKey " +
                                "FROM invoice_plans " +
                                "WHERE (Active=@Active" +
                                "   AND ((ScopeOwnerKey=@ScopeOwnerKey1 AND ScopeOwner=@ScopeOwner1)" +
                                "      OR (ScopeOwnerKey=@ScopeOwnerKey2 AND ScopeOwner=@ScopeOwner2))" +
                                "      OR (ScopeOwnerKey IS NULL))" +
                                "   OR PK_Index=@CurPlan " +
                                "ORDER BY Name";
            Query q = new Query(mConnMgr, query, "invoice_plans", false);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@ScopeOwner1", 2);
            q.AddInputParameter("@ScopeOwnerKey1", mClientKey);
            q.AddInputParameter("@ScopeOwner2", 3);
            q.AddInputParameter("@ScopeOwnerKey2", mContractKey);
            q.AddInputParameter("@CurPlan", mInvoicePlan);
            DataTable dataTable = q.Run();
            q.Close();

            // Selection order: the invoice's own plan wins even if a scoped row was picked before
            // it. Otherwise the first scoped row in name order is used, and failing that, index 0.
            // For example, with unscoped "Basic" and scoped "Custom", add mode selects "Custom".
            PKListItem lastChoice = null;
            foreach (DataRow row in dataTable.Rows)
            {
                PKListItem li = new PKListItem(row, row["Name"] as string);
                cb_InvoicePlan.Items.Add(li);
                if (this.Invoice != null && this.Invoice.InvoicePlan == li.Key)
                {
                    lastChoice = li;
                }
                else if (lastChoice == null && !row.IsNull("ScopeOwnerKey"))
                {
                    lastChoice = li;
                }
            }

            if (lastChoice != null)
            {
                // Changing the selection fires SelectedIndexChanged, which stores the plan key in
                // mInvoicePlan.
                cb_InvoicePlan.SelectedItem = lastChoice;
            }
            else if (cb_InvoicePlan.Items.Count > 0)
            {
                cb_InvoicePlan.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Null in add mode until Save creates it. The edit constructor sets it. Callers can read
        /// it after the dialog returns OK.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Invoice Invoice
        {
            get;
            private set;
        }

        private void ll_Period_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            GetTwoDates gtd = new GetTwoDates(
                AccountingLocalization.s_SelInvDates,
                AccountingLocalization.s_StartDate, mStartDate,
                AccountingLocalization.s_EndDate, mEndDate);

            // Only Cancel discards the choice; any other result replaces both dates.
            if (gtd.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            mStartDate = gtd.Date1;
            mEndDate = gtd.Date2;
            l_Period.Text = mStartDate.ToShortDateString() + " - " + mEndDate.ToShortDateString();
        }


        /// <summary>
        /// Builds the number as the two-digit month, then the two-digit year, then "-prefix" when
        /// the client has one, then "-n" while that number is taken. For example, month 3, year
        /// part 25 and prefix ABC give 0325-ABC, then 0325-ABC-1, and so on. Without a prefix the
        /// numbers are 0325, then 0325-1.
        /// </summary>
        private void CreateInvoiceNumber()
        {
            string query = "SELECT Prefix FROM clients WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, query, "clients", false);
            mClientKey.AddWhereParms(q);
            System.Data.DataTable t = q.Run();
            q.Close();
            string prefix = null;
            if (t.Rows.Count > 0)
            {
                prefix = t.Rows[0]["Prefix"] as string;
            }
            if (String.IsNullOrEmpty(prefix))
            {
                prefix = "";
            }
            else
            {
                prefix = "-" + prefix;
            }

            int ordinal = 0;
            string num = $"{DateTime.Today.Month:D2}{DateTime.Today.Year % 100:D2}{prefix}";
            // The loop exits only when Preflight finds a free number, and each attempt runs one
            // query. The month and year come from today, not from mInvoiceDate.
            while (true)
            {
                if (Preflight(num, true))
                {
                    t_InvoiceNum.Text = num;
                    return;
                }
                num = $"{DateTime.Today.Month:D2}{DateTime.Today.Year % 100:D2}{prefix}-{++ordinal}";
            }
        }

        /// <summary>
        /// Returns true when no other invoice has inNumber. When inSilent is false, it also shows
        /// an error box on a clash.
        /// </summary>
        private bool Preflight(string inNumber, bool inSilent)
        {
            System.Data.DataTable t;
            // Here an Invoice with a null Key also counts as add mode, so nothing is excluded from
            // the count. Otherwise the invoice's own row is excluded, so keeping its current
            // number is not a clash.
            bool addMode = this.Invoice == null || this.Invoice.Key == null;
            Query q;
            string query = "SELECT COUNT(*) AS HasDuplicateName FROM invoices WHERE Number=@Number";
            if (!addMode)
            {
                query += " AND PK_Index <> @PK_Index";
            }
            q = new Query(mConnMgr, query, "invoices", false);
            q.AddInputParameter("@Number", inNumber);

            if (!addMode)
            {
                q.AddInputParameter("@PK_Index", this.Invoice.Key);
            }
            t = q.Run();
            q.Close();
            // The count is unboxed as long, so the provider must return a 64-bit value for
            // COUNT(*).
            if ((long)(t.Rows[0]["HasDuplicateName"]) != 0)
            {
                if (!inSilent)
                {
                    MessageBox.Show(this,
                        AccountingLocalization.s_InvNumErrPrefix
                            + " " + inNumber
                            + " " + AccountingLocalization.s_InvNumErrPostfix,
                        AccountingLocalization.s_InvNum,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                return false;
            }

            return true;
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            // The trimmed text is what gets checked and stored. A clash shows the error box and
            // keeps the dialog open.
            string num = t_InvoiceNum.Text.Trim();
            if (!Preflight(num, false))
            {
                return;
            }

            // Unlike Preflight, only a missing Invoice means add mode here. A failed preflight
            // returns above, before any Invoice is created.
            bool addMode = this.Invoice == null;
            if (addMode)
            {
                this.Invoice = new Invoice(mConnMgr);
            }
            this.Invoice.Number = num;

            this.Invoice.InvoiceDate = mInvoiceDate;
            this.Invoice.StartDate = mStartDate;
            this.Invoice.EndDate = mEndDate;

            this.Invoice.Client = mClientKey;
            this.Invoice.Contract = mContractKey;
            this.Invoice.InvoicePlan = mInvoicePlan;
            this.Invoice.Save();

            // In add mode every tracked charge is added if still checked and removed otherwise. In
            // edit mode only charges flagged Deleted by the remove button are removed; the rest
            // are left alone.
            foreach (Charge c in mCharges)
            {
                if (addMode)
                {
                    if (c.Checked)
                    {
                        this.Invoice.Add(mConnMgr, c);
                    }
                    else
                    {
                        this.Invoice.Remove(c);
                    }
                }
                else if (c.Deleted)
                {
                    this.Invoice.Remove(c);
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private Charge SelectedCharge
        {
            get
            {
                // Returns null unless exactly one row is selected, and also when that row is not a
                // Charge.
                if (lv_Charges.SelectedItems.Count != 1)
                {
                    return null;
                }
                return lv_Charges.SelectedItems[0] as Charge;
            }
        }

        private void b_InvEditCharge_Click(object sender, EventArgs e)
        {
            Charge item = SelectedCharge;
            if (item == null)
            {
                return;
            }
            EditCharge ec = new EditCharge(mConnMgr, item.Key, item.Division);
            // The edit dialog's result is not used here.
            ec.ShowDialog(this);
        }

        private void b_InvRemoveCharge_Click(object sender, EventArgs e)
        {
            Charge item = SelectedCharge;
            if (item == null)
            {
                return;
            }
            // In add mode, unchecking makes Save remove the charge. The Deleted flag covers edit
            // mode. The item leaves the list view but stays in mCharges.
            if (this.Invoice == null)
            {
                item.Checked = false;
            }
            item.Deleted = true;
            lv_Charges.Items.Remove(item);
        }

        private void ll_InvoiceDate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            GetOneDate god = new GetOneDate(AccountingLocalization.s_SelInvDate, mInvoiceDate);
            if (god.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            mInvoiceDate = god.Date;
            l_InvoiceDate.Text = mInvoiceDate.ToShortDateString();
        }

        private void b_AddPlan_Click(object sender, EventArgs e)
        {
            // A new plan is created for this client and contract. Selecting the new item fires the
            // selection handler, so mInvoicePlan takes its key.
            InvoicePlan ip = new InvoicePlan(mConnMgr, mClientKey, mContractKey);
            if (ip.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            PKListItem li = new PKListItem(ip.PlanKey, ip.PlanName);
            cb_InvoicePlan.Items.Add(li);
            cb_InvoicePlan.SelectedItem = li;
        }

        private void b_EditPlan_Click(object sender, EventArgs e)
        {
            PKListItem li = cb_InvoicePlan.SelectedItem as PKListItem;
            if (li == null)
            {
                return;
            }
            InvoicePlan ip = new InvoicePlan(mConnMgr, li.Key);
            if (ip.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            // Only the shown text changes; the item keeps its key.
            li.Text = ip.PlanName;
        }

        private void cb_InvoicePlan_SelectedIndexChanged(object sender, EventArgs e)
        {
            PKListItem li = cb_InvoicePlan.SelectedItem as PKListItem;
            if (li != null)
            {
                mInvoicePlan = li.Key;
            }
            else
            {
                mInvoicePlan = null;
            }
            // Editing a plan is possible only while a plan is selected.
            b_EditPlan.Enabled = mInvoicePlan != null;
        }
    }

}
