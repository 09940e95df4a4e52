/*
 * Dialog for marking an invoice's charges paid or for removing their payments. LoadData copies a
 * clone of each line item's charge into mCharges and the list view. Search only refills the view
 * from mCharges, so a checked charge that a search hides still counts. Save collects the checked
 * clones, can fill missing amounts with a default, passes them to the invoice's MarkPaid, and then
 * closes the dialog. Remove Payments passes the checked clones to RemovePayments only if every one
 * of them is already paid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using HQ.DevSupport;

namespace HQ.Accounting
{
    public class MarkInvoicePaid : Form
    {
        private ConnMgr mConnMgr;
        private Invoice mInvoice;
        /// <summary>
        /// Holds the clones that LoadData fills once; searching, Save and Remove Payments all read
        /// this list rather than the list view's items.
        /// </summary>
        private List<Charge> mCharges;

        private IContainer components;
        private Button b_Save;
        private Button b_Cancel;
        private Label label2;
        private Label l_InvoiceNum;
        private ListView lv_Charges;
        private Label label3;
        private ColumnHeader ch_Icon;
        private ColumnHeader ch_Date;
        private ColumnHeader ch_ChargeType;
        private ColumnHeader ch_Charge;
        private ColumnHeader ch_Amount;
        private Button b_EditCharge;
        private Label label4;
        private TextBox t_Search;
        private ImageList il_Charges;
        private ColumnHeader ch_Paid;
        private Button b_RemovePayments;

        public MarkInvoicePaid(ConnMgr inConnMgr,Invoice inInvoice)
        {
            InitializeComponent();
            new MultiSorter(lv_Charges, 1, new DateSorter(new int[] { 1 }), 2, new StringSorter(true));
            new SearchManager(t_Search, 1).DoSearch = DoSearch;
            mConnMgr = inConnMgr;
            mInvoice = inInvoice;
            mCharges = new List<Charge>();
            // LoadData needs mInvoice and mCharges set first, which is why it is called last.
            LoadData();
        }

        private void DoSearch(object inSearchField, string inText)
        {
            lv_Charges.Items.Clear();
            // Empty search text restores every charge, in the order of mCharges.
            if (inText.Length == 0)
            {
                foreach (Charge charge in mCharges)
                    lv_Charges.Items.Add(charge);
                return;
            }

            // Both sides are lower-cased, so the match ignores case; "RENT" matches the comment
            // "office rent".
            inText = inText.ToLower();

            foreach(Charge charge in mCharges)
            {
                bool show = false;
                // Comments2 is tested only when Comments does not already match, and it is skipped
                // when null.
                if (charge.Comments.ToLower().Contains(inText))
                    show = true;
                else if (charge.Comments2 != null && charge.Comments2.ToLower().Contains(inText))
                    show = true;

                if(show)
                    lv_Charges.Items.Add(charge);
            }
        }

        private void LoadData()
        {
            l_InvoiceNum.Text = mInvoice.Number;

            foreach (LineItem lineItem in mInvoice.LineItems)
            {
                // Each row is a clone, and these clones, not lineItem.Charge, are the objects that
                // the save actions pass to the invoice.
                Charge charge = (Charge)lineItem.Charge.Clone();
                charge.ViewStyle = Charge.EViewStyle.CheckedInvoiceList;
                mCharges.Add(charge);
                // Already paid lines start unchecked, so Save by default covers only the unpaid
                // ones.
                if (!charge.Paid)
                    charge.Checked = true;      // Only check unpaid lines
                lv_Charges.Items.Add(charge);
            }
        }

        private void lv_Charges_DoubleClick(object sender, EventArgs e)
        {
            DoEditCharge();
        }

        private void b_EditCharge_Click(object sender, EventArgs e)
        {
            DoEditCharge();
        }

        private void DoEditCharge()
        {
            // Acts only when exactly one row is selected; because MultiSelect is off, any other
            // count means nothing is selected.
            if (lv_Charges.SelectedItems.Count != 1)
                return;

            Charge charge = (Charge)lv_Charges.SelectedItems[0];
            // Opening a charge for edit also checks it, so the next Save or Remove Payments
            // includes it.
            charge.Checked = true;
            EditCharge editCharge = new EditCharge(mConnMgr,charge.Key,charge.Division);
            editCharge.ShowDialog(this);
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            bool hasUnpaid = false;

            List<Charge> chargeList = new List<Charge>();

            foreach(Charge charge in mCharges)
            {
                if (charge.Checked)
                {
                    // Here "unpaid" means a checked charge with no Amount, not the Paid flag.
                    if (!charge.Amount.HasValue)
                        hasUnpaid = true;
                    chargeList.Add(charge);
                }
            }

            // Yes asks for one default amount for every checked charge without one, No saves them
            // without an amount, and Cancel leaves the dialog open.
            if (hasUnpaid)
            {
                DialogResult result = MessageBox.Show(this,AccountingLocalization.s_PayAllErr,
                    AccountingLocalization.s_PayAllErrTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result  == DialogResult.Cancel)
                    return;
                if (result == DialogResult.Yes)
                {
                    GetString getString = new GetString(GetString.EButtonStyle.eOKCancel,AccountingLocalization.s_DefValueTitle, AccountingLocalization.s_DefValue,"");
                    if (getString.ShowDialog(this) == DialogResult.Cancel)
                        return;
                    decimal defAmt;
                    // Text that does not parse as a decimal ends Save quietly with the dialog
                    // still open; "12.50" would fill each checked charge that has no amount with
                    // 12.50.
                    if (!decimal.TryParse(getString.String, out defAmt))
                        return;
                    foreach (Charge charge in chargeList)
                    {
                        if (!charge.Amount.HasValue)
                            charge.Amount = defAmt;
                    }
                }
            }

            // Also reached when nothing is checked, in which case an empty list is passed and the
            // dialog still closes with OK.
            mInvoice.MarkPaid(chargeList);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void b_RemovePayments_Click(object sender, EventArgs e)
        {
            bool notPaid = false;

            List<Charge> chargeList = new List<Charge>();

            foreach (Charge charge in mCharges)
            {
                if (charge.Checked)
                {
                    // A single checked charge that is not paid blocks the whole removal; this
                    // check runs before the empty-selection check.
                    if (!charge.Paid)
                        notPaid = true;
                    chargeList.Add(charge);
                }
            }

            if (notPaid)
            {
                MessageBox.Show(this, AccountingLocalization.s_RemovePaymentsError, AccountingLocalization.s_RemovePaymentsTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if(chargeList.Count == 0)
            {
                MessageBox.Show(this, AccountingLocalization.s_RemovePaymentsSelErr, AccountingLocalization.s_RemovePaymentsTitle, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The default button is No, so pressing Enter does not remove payments.
            if (MessageBox.Show(this, AccountingLocalization.s_RemovePayments, AccountingLocalization.s_RemovePaymentsTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question,MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            // The dialog stays open afterwards, and neither the list nor mCharges is reloaded.
            mInvoice.RemovePayments(chargeList);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MarkInvoicePaid));
            b_Save = new Button();
            b_Cancel = new Button();
            label2 = new Label();
            l_InvoiceNum = new Label();
            lv_Charges = new ListView();
            ch_Icon = new ColumnHeader();
            ch_Date = new ColumnHeader();
            ch_ChargeType = new ColumnHeader();
            ch_Charge = new ColumnHeader();
            ch_Amount = new ColumnHeader();
            ch_Paid = new ColumnHeader();
            il_Charges = new ImageList(components);
            label3 = new Label();
            b_EditCharge = new Button();
            label4 = new Label();
            t_Search = new TextBox();
            b_RemovePayments = new Button();
            SuspendLayout();

            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.UseVisualStyleBackColor = true;
            b_Save.Click += new EventHandler(b_Save_Click);

            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.UseVisualStyleBackColor = true;

            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";

            resources.ApplyResources(l_InvoiceNum, "l_InvoiceNum");
            l_InvoiceNum.Name = "l_InvoiceNum";

            resources.ApplyResources(lv_Charges, "lv_Charges");
            lv_Charges.CheckBoxes = true;
            lv_Charges.Columns.AddRange(new ColumnHeader[] { ch_Icon, ch_Date, ch_ChargeType, ch_Charge, ch_Amount, ch_Paid });
            lv_Charges.FullRowSelect = true;
            lv_Charges.MultiSelect = false;
            lv_Charges.Name = "lv_Charges";
            lv_Charges.SmallImageList = il_Charges;
            lv_Charges.UseCompatibleStateImageBehavior = false;
            lv_Charges.View = View.Details;
            lv_Charges.DoubleClick += new EventHandler(lv_Charges_DoubleClick);

            resources.ApplyResources(ch_Icon, "ch_Icon");
            resources.ApplyResources(ch_Date, "ch_Date");
            resources.ApplyResources(ch_ChargeType, "ch_ChargeType");
            resources.ApplyResources(ch_Charge, "ch_Charge");
            resources.ApplyResources(ch_Amount, "ch_Amount");
            resources.ApplyResources(ch_Paid, "ch_Paid");

            il_Charges.ColorDepth = ColorDepth.Depth8Bit;
            il_Charges.ImageStream = (ImageListStreamer)resources.GetObject("il_Charges.ImageStream");
            il_Charges.TransparentColor = Color.Transparent;
            il_Charges.Images.SetKeyName(0, "Cash32.png");
            il_Charges.Images.SetKeyName(1, "proposal.png");
            il_Charges.Images.SetKeyName(2, "lock.png");
            il_Charges.Images.SetKeyName(3, "delete.png");
            il_Charges.Images.SetKeyName(4, "task.png");

            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";

            resources.ApplyResources(b_EditCharge, "b_EditCharge");
            b_EditCharge.Image = HQ.Properties.Resources.edit;
            b_EditCharge.Name = "b_EditCharge";
            b_EditCharge.UseVisualStyleBackColor = true;
            b_EditCharge.Click += new EventHandler(b_EditCharge_Click);

            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";

            resources.ApplyResources(t_Search, "t_Search");
            t_Search.Name = "t_Search";

            resources.ApplyResources(b_RemovePayments, "b_RemovePayments");
            b_RemovePayments.Image = HQ.Properties.Resources.delete;
            b_RemovePayments.Name = "b_RemovePayments";
            b_RemovePayments.UseVisualStyleBackColor = true;
            b_RemovePayments.Click += new EventHandler(b_RemovePayments_Click);

            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(b_RemovePayments);
            Controls.Add(t_Search);
            Controls.Add(label4);
            Controls.Add(b_EditCharge);
            Controls.Add(label3);
            Controls.Add(lv_Charges);
            Controls.Add(l_InvoiceNum);
            Controls.Add(label2);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Name = "MarkInvoicePaid";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
