/*
 * Creates or edits one payment record in a Windows Forms dialog, optionally as a split made of
 * child payments and applied prepayment credits, and can print or email a receipt after saving.
 * Each of the three constructors builds or loads a PaymentInfo and then calls LoadData, which
 * fills the controls, either loads the payer's prepayment credits or marks the dialog as a child,
 * and loads any saved splits. The radio-button handlers and the amount keystroke handler keep
 * mAmount, mFee and the fee label in step, while RecomputePayments rebuilds the total from the
 * checked list rows whenever the splits change. DoSave copies the controls into mPayment and, in a
 * top-level dialog only, saves it, then saves the checked splits and prepayments, then sends any
 * receipts. Child dialogs, opened from the split list, only change their PaymentInfo in memory and
 * leave the saving to the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Net.Mail;
using HQ.ActionSys;
using HQ.Reports;

namespace HQ.Accounting
{
    /// <summary>
    /// Callers read Payment and PrePayment after ShowDialog returns OK, which b_Save_Click sets
    /// only when DoSave succeeds.
    /// </summary>
    public class PaymentDetails : Form
    {
	    private ConnMgr     mConnMgr;
	    private PaymentInfo mPayment;
        /// <summary>
        /// mBaseAmount is assigned only by the first constructor and not changed afterwards.
        /// mAmount is the expected total, which is mBaseAmount plus any card fee. mFee is the fee
        /// written into the payment on save. All three stay null when the dialog is built from an
        /// existing payment.
        /// </summary>
        private decimal?    mBaseAmount = null, mAmount = null, mFee = null;
        /// <summary>
        /// Set by SetupAsChildPayment. It stops DoSave from writing to the database, suppresses the
        /// amount-mismatch prompt and skips loading prepayments.
        /// </summary>
        private bool        mIsChild = false;
        /// <summary>
        /// Any change to c_Print sets this, including the change DefaultReceipt itself makes, so
        /// DefaultReceipt ticks the box at most once and never overrides a user's choice.
        /// </summary>
        private bool        mUserChangedReceipt = false;
        /// <summary>
        /// Stays false until an ItemChecked event reports a checked row; until then, uncheck events
        /// do not trigger RecomputePayments.
        /// </summary>
        private bool        mHasUserInteraction = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_Amount;
        private System.Windows.Forms.TextBox t_CheckNo;
        private System.Windows.Forms.RadioButton rb_Voucher;
        private System.Windows.Forms.RadioButton rb_CreditCard;
        private System.Windows.Forms.RadioButton rb_Check;
        private System.Windows.Forms.RadioButton rb_Cash;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_Comments;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.RadioButton rb_Other;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DateTimePicker dt_DatePaid;
        private System.Windows.Forms.CheckBox c_Print;
        private System.Windows.Forms.CheckBox c_Email;
        private System.Windows.Forms.Button b_EditPerson;
        private System.Windows.Forms.CheckBox c_Copay;
        private System.Windows.Forms.RadioButton rb_Invoice;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox c_PrePayment;
        private System.Windows.Forms.CheckBox c_Split;
        private System.Windows.Forms.ListView lv_Splits;
        private System.Windows.Forms.ColumnHeader ch_Type;
        private System.Windows.Forms.ColumnHeader ch_Amount;
        private System.Windows.Forms.ColumnHeader ch_Detail;
        private System.Windows.Forms.Button b_AddPayment;
        private System.Windows.Forms.Label l_Fee;

        /// <summary>
        /// Shows a PaymentInfo as a row of lv_Splits, with columns for the type name, the amount,
        /// and the fee text (the fee column is blank when Fee is null).
        /// </summary>
        private class SubPayment : PKListItem
        {
            public SubPayment(PaymentInfo inPaymentInfo) : base(inPaymentInfo.PaymentFor)
            {
                PaymentInfo = inPaymentInfo;
                UpdateItems();
            }

            public PaymentInfo PaymentInfo { get; set; }
            public override void UpdateItems()
            {
                string[] items = { PaymentInfo.PaymentType(PaymentInfo.Type),
                                   $"{PaymentInfo.Amount:C2}",
                                   PaymentInfo.Fee.HasValue ? $"{AccountingLocalization.s_Fee}: {PaymentInfo.Fee.Value:C2}" : "" };
                SetItems(items);
            }
        }

        /// <summary>
        /// Shows a stored credit that can be applied toward this payment. RecomputePayments sets
        /// Used, Remaining and Fee. CreditKey is null for a prepayment created in this dialog
        /// through b_AddPayment.
        /// </summary>
        private class Prepayment : SubPayment
        {
            public Prepayment(PaymentInfo inPaymentInfo, PrimaryKey inCreditKey) : base(inPaymentInfo)
            {
                CreditKey = inCreditKey;
                Remaining = PaymentInfo.Amount;
                // Needed because the base constructor's UpdateItems call already dispatched to
                // this override before CreditKey and Remaining were assigned.
                UpdateItems();
            }
            public PrimaryKey CreditKey { get; set; }
            public decimal    Used { get; set; }
            public decimal    Remaining { get; set; }
            /// <summary>
            /// Separate from PaymentInfo.Fee: this is the share of the credit's fee that goes with
            /// the Used portion, as computed in RecomputePayments.
            /// </summary>
            public decimal    Fee { get; set; }
            public override void UpdateItems()
            {
                string detail = "";
                // The detail column stays empty for unchecked rows, because their Used and
                // Remaining values are reset and not applied.
                if (Checked)
                {
                    if (Fee != 0) detail += $"{AccountingLocalization.s_Fee}: {Fee:C2} ";
                    if (Used != 0) detail += $"{AccountingLocalization.s_Used}: {Used:C2} ";
                    if (Remaining != 0) detail += $"{AccountingLocalization.s_Remaining}: {Remaining:C2}";
                }

                string[] items = { AccountingLocalization.s_PrePayment, $"{PaymentInfo.Amount:C2}", detail };
                SetItems(items);
            }
        }

	    /// <summary>
	    /// Starts a new payment. inAmount is the expected amount and is shown in the title. Passing
	    /// null for inIsPrepayment leaves the prepayment box editable, which b_AddPayment relies
	    /// on.
	    /// </summary>
	    public PaymentDetails(ConnMgr inConnMgr, (PrimaryKey.EOwner, PrimaryKey) inPaymentBy, string inPaymentFor, PrimaryKey inDivision, decimal? inAmount, bool inIsCopay, bool? inIsPrepayment = false, bool inIsChild = false)
	    {
		    InitializeComponent();
		    new DollarFilter(t_Amount);
		    Text = "New Payment";
            // Both fields start equal so that the card-fee math and the mismatch check in DoSave
            // begin from the same base. Example: inAmount 100 gives a title ending in "($100.00)"
            // in a US culture.
            mBaseAmount = mAmount = inAmount;

            if (mAmount.HasValue)
            {
                t_Amount.Text   = $"{mAmount:F2}";
                Text            = $"{Text} ({mAmount:C2})";
            }

		    mConnMgr  = inConnMgr    ;
		    mPayment  = new PaymentInfo(inPaymentBy, inPaymentFor, inIsCopay, inDivision);
            LoadData(inIsPrepayment, inIsChild);
	    }
	    /// <summary>
	    /// Loads a saved payment by key.
	    /// </summary>
	    public PaymentDetails(ConnMgr inConnMgr, PrimaryKey inPaymentKey, bool inIsChild = false)
	    {
		    InitializeComponent();
		    new DollarFilter(t_Amount);
		    mConnMgr  = inConnMgr;
		    mPayment  = new PaymentInfo(mConnMgr, inPaymentKey);
            // The payment counts as a prepayment when any payments_credits row references it
            // through FK_Payments. Passing a non-null bool locks the checkbox in LoadData.
            bool isPrePayment = Query.QuickQuery(mConnMgr, "FK_Payments", inPaymentKey, "payments_credits", "PK_Index") != null;
            LoadData(isPrePayment, inIsChild);
	    }
        /// <summary>
        /// Wraps a PaymentInfo that is already in memory, as the split-list double-click does, so
        /// edits land on that same object. A null payment throws.
        /// </summary>
        public PaymentDetails(ConnMgr inConnMgr, PaymentInfo inPayment, bool? inIsPrepayment = false, bool inIsChild = false)
        {
            InitializeComponent();
            new DollarFilter(t_Amount);
            mConnMgr = inConnMgr;
            mPayment = inPayment ?? throw new Exception("Invalid payment");
            LoadData(inIsPrepayment, inIsChild);
        }

        public PaymentInfo Payment
        {
            get { return mPayment; }
        }
        public bool PrePayment
        {
            get { return c_PrePayment.Checked; }
        }

        /// <summary>
        /// A child cannot be split or marked copay. It may be a prepayment only when the payer is
        /// an employee with a non-null key.
        /// </summary>
        protected void SetupAsChildPayment()
        {
            mIsChild            = true          ;
            c_Split.Enabled     = false         ;
            c_Copay.Enabled     = false         ;
            c_PrePayment.Enabled = (mPayment.PaymentBy.Item1 == PrimaryKey.EOwner.eEmployee) && (mPayment.PaymentBy.Item2 != null);
            Text                = $"Sub-{Text}" ;
            b_Save.Text         = "Add Payment" ;
        }
        /// <summary>
        /// Reads the child payment keys linked to this payment in payments_splits and adds each one
        /// as a checked row. An unsaved payment has no links, so the method returns at once.
        /// </summary>
        protected void LoadSplits()
        {
            if (Payment?.PaymentKey == null) return;

            Query q             = new Query(mConnMgr, "SELECT ChildPayment FROM payments_splits WHERE ParentPayment=@ParentPayment", "payments_splits", false);
            q.AddInputParameter("@ParentPayment", Payment.PaymentKey);
            System.Data.DataTable tbl = q.Run();
            q.Close();

            foreach (System.Data.DataRow row in tbl.Rows)
            {
                PrimaryKey child        = new PrimaryKey(row, "ChildPayment");
                SubPayment payment      = new SubPayment(new PaymentInfo(mConnMgr, child));
                // Rows are checked so that RecomputePayments counts them and DoSave saves them
                // again under the parent key.
                payment.Checked         = true;
                lv_Splits.Items.Add(payment);
            }
        }
	    /// <summary>
	    /// Setting the radio buttons and c_Split below fires their CheckedChanged handlers, which
	    /// can rewrite t_Amount, so the stored amount is written near the end.
	    /// </summary>
	    private void LoadData(bool? inIsPrepayment, bool inIsChild)
	    {
		    if (mPayment.PaymentKey != null)
			    b_Save.Text = "Update";

            rb_Cash.Checked = (mPayment.Type == PaymentInfo.EPaymentType.eCash);
		    rb_Check.Checked = (mPayment.Type == PaymentInfo.EPaymentType.eCheck);
		    rb_CreditCard.Checked = (mPayment.Type == PaymentInfo.EPaymentType.eCreditCard);
		    rb_Voucher.Checked = (mPayment.Type == PaymentInfo.EPaymentType.eVoucher);
            rb_Invoice.Checked = (mPayment.Type == PaymentInfo.EPaymentType.eInvoice);
            rb_Other.Checked = (mPayment.Type == PaymentInfo.EPaymentType.eOther);
            // A split has no radio button and is shown only through c_Split.
            if (mPayment.Type == PaymentInfo.EPaymentType.eSplit) c_Split.Checked = true;
            // rb_Invoice is only made visible here, for a payment whose type is already invoice.
            if (mPayment.Type == PaymentInfo.EPaymentType.eInvoice) rb_Invoice.Visible = true;

            t_CheckNo.Text = mPayment.CheckNo;
		    t_Comments.Text = mPayment.Comments;
		    c_Copay.Checked = mPayment.IsCopay;
		    dt_DatePaid.Value = mPayment.DatePaid;
            // A null value leaves the prepayment checkbox as the user sets it. Any other value
            // fixes it and disables it.
            if (inIsPrepayment != null)
            {
                c_PrePayment.Checked = (bool)inIsPrepayment;
                c_PrePayment.Enabled = false;
            }
            // Child dialogs never list prepayment credits, since LoadPrePayments is called only
            // for top-level dialogs.
            if (inIsChild) SetupAsChildPayment();
            else LoadPrePayments();
            if (c_Split.Checked) LoadSplits();

            // A new payment is still eNone, so it keeps the amount the constructor put in
            // t_Amount.
            if (mPayment.Type != PaymentInfo.EPaymentType.eNone)
               t_Amount.Text = mPayment.Amount.ToString();

            SetupUIForEmail();
	    }
	    /// <summary>
	    /// Editing the person and emailing are offered only for employee payers. c_Email is enabled
	    /// when the employee has at least one row in emails.
	    /// </summary>
	    protected void SetupUIForEmail()
	    {
            (PrimaryKey.EOwner, PrimaryKey) paymentBy = mPayment.PaymentBy;
		    if (paymentBy.Item1 == PrimaryKey.EOwner.eEmployee)
		    {
			    b_EditPerson.Enabled	= true;
                Query q = new Query(mConnMgr, "SELECT COUNT(*) FROM emails WHERE FK_Employees=@FK_Employees", "emails", false);
                q.AddInputParameter("@FK_Employees", paymentBy.Item2);
			    System.Data.DataTable tbl = q.Run(); q.Close();
			    // The cast expects the provider to return COUNT(*) as a long.
			    c_Email.Enabled = ((long)tbl.Rows[0].ItemArray[0] > 0);
		    }
		    else
		    {
			    b_EditPerson.Enabled	= false;
		    }
	    }

	    private void b_Save_Click(object sender, System.EventArgs e)
	    {
            if (!DoSave()) return;
            DialogResult = DialogResult.OK;
		    this.Close();
        }

        /// <summary>
        /// c_Split takes precedence over every radio button. If nothing is selected, the result is
        /// eNone.
        /// </summary>
        private PaymentInfo.EPaymentType GetPaymentType()
	    {
            if (c_Split.Checked) return PaymentInfo.EPaymentType.eSplit;
            if (rb_Cash.Checked) return PaymentInfo.EPaymentType.eCash;
		    if (rb_Check.Checked) return PaymentInfo.EPaymentType.eCheck;
            if (rb_CreditCard.Checked) return PaymentInfo.EPaymentType.eCreditCard;
            if (rb_Voucher.Checked) return PaymentInfo.EPaymentType.eVoucher;
            if (rb_Invoice.Checked) return PaymentInfo.EPaymentType.eInvoice;
            if (rb_Other.Checked) return PaymentInfo.EPaymentType.eOther;
            return PaymentInfo.EPaymentType.eNone;
	    }

	    /// <summary>
	    /// Returns false, leaving the dialog open, when the amount does not parse or the user
	    /// rejects the mismatch prompt. Otherwise it copies the controls into mPayment and, for a
	    /// top-level dialog, saves and sends receipts.
	    /// </summary>
	    private bool DoSave()
	    {
		    decimal l_Amount;
		    try
		    {
			    // Any parse failure, including empty text, shows the invalid-amount error.
			    l_Amount = Decimal.Parse(t_Amount.Text);
		    }
		    catch
		    {
			    MessageBox.Show(this, AccountingLocalization.s_InvalidAmount, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			    return false;
		    }
            // Asks for confirmation when the typed amount differs from the expected mAmount,
            // defaulting to No. Example: expected 100 plus a card fee of 3 gives mAmount 103, so
            // typing 103.00 raises no prompt.
            if (!mIsChild && mAmount != null && mAmount != l_Amount && !c_PrePayment.Checked)
		    {
			    if (MessageBox.Show(this, $"{AccountingLocalization.s_EnteredAmtPrefix}({l_Amount:C2}) {AccountingLocalization.s_EnteredAmtPostfix} ({mAmount:C2}). {AccountingLocalization.s_ConfCorrect}", AccountingLocalization.s_PaymentError,
				    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			    return false;
		    }

		    // mFee comes from UpdateAmountField or t_Amount_KeyUp, and is null unless a card fee
		    // was computed.
		    mPayment.Amount		    = l_Amount;
            mPayment.Fee            = mFee;
            mPayment.Type		    = GetPaymentType();
		    mPayment.CheckNo		= t_CheckNo.Text;
		    mPayment.Comments	    = t_Comments.Text;
		    mPayment.DatePaid	    = dt_DatePaid.Value;
		    mPayment.IsCopay		= c_Copay.Checked;
            // Only a payment still marked NotDeposited is reclassified. Types in this list become
            // Ignored for deposit, while cash, check, voucher and other stay NotDeposited.
            if (mPayment.DepositStatus == PaymentInfo.EDepositStatus.NotDeposited)
            {
                switch (mPayment.Type)
                {
                    case PaymentInfo.EPaymentType.eNone:
                    case PaymentInfo.EPaymentType.eCreditCard:
                    case PaymentInfo.EPaymentType.eInvoice:
                    case PaymentInfo.EPaymentType.eRefund:
                    case PaymentInfo.EPaymentType.eSplit:
                        mPayment.DepositStatus = PaymentInfo.EDepositStatus.Ignored;
                        break;
                    default:
                        break;
                }
            }

            // A child dialog stops here; the parent saves the child's PaymentInfo under its own
            // key.
            if (!mIsChild)
            {
                // The parent is saved first so that mPayment.PaymentKey exists before the splits
                // and credits are linked to it.
                mPayment.Save(mConnMgr, c_PrePayment.Checked);
                foreach (SubPayment payment in lv_Splits.CheckedItems)
                {
                    if (payment is Prepayment pp)
                    {
                        // The applied credit is written back as its used part plus the fee share
                        // that goes with that part.
                        pp.PaymentInfo.Amount   = pp.Used + pp.Fee;
                        pp.PaymentInfo.Save(mConnMgr, mPayment.PaymentKey, false);
                        // Any unused remainder becomes a new prepayment with the same payer,
                        // purpose and division.
                        if (pp.Checked && pp.Remaining > 0.0M)
                        {
                            PaymentInfo npp     = new PaymentInfo(mPayment.PaymentBy, mPayment.PaymentFor, false, mPayment.Division);
                            npp.Amount          = pp.Remaining;
                            if (pp.PaymentInfo.Fee != null)
                                npp.Fee             = pp.PaymentInfo.Fee * (pp.Used / (pp.PaymentInfo.Amount - pp.PaymentInfo.Fee));
                            npp.Type            = pp.PaymentInfo.Type;
                            npp.Save(mConnMgr, true);
                        }
                    }
                    else if (c_Split.Checked && payment.Checked)
                    {
                        payment.PaymentInfo.Save(mConnMgr, mPayment.PaymentKey, false);
                    }
                }
                // One receipt report is built, shared by printing and emailing, and then disposed.
                if (c_Print.Checked || c_Email.Checked)
                {
                    ReportProxy receipt = CreateReceipt();
                    if (receipt != null)
                    {
                        if (c_Print.Checked) PrintReceipt(receipt);
                        if (c_Email.Checked) EmailReceipt(receipt);
                        receipt.Dispose();
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Returns null for an unsaved payment. Otherwise it looks up the payer's name from
        /// employees or clients and the recording user's full name, then fills a one-row table for
        /// the receipt report.
        /// </summary>
        private ReportProxy CreateReceipt()
        {
            if (mPayment == null || mPayment.PaymentKey == null) return null;

            Query q = new Query(mConnMgr, "SELECT employees.FirstName, employees.LastName, clients.Name, users.FullName FROM payments " + 
                "LEFT JOIN employees ON payments.FK_PaymentBy=employees.PK_Index " + 
                "LEFT JOIN clients ON payments.FK_PaymentBy=clients.PK_Index " + 
                "INNER JOIN users ON payments.PK_User=users.PK_Index" + 
                $" WHERE payments.{PrimaryKey.WhereClause}", "payments", false);
            mPayment.PaymentKey.AddWhereParms(q);
            System.Data.DataTable tbl = q.Run();
            q.Close();
            // Rows[0] expects the payment row to be found, including its user through the INNER
            // JOIN.
            string receivedBy = tbl.Rows[0]["FullName"] as string;

            string paymentBy = "Payment by goes here";
            switch (mPayment.PaymentBy.Item1)
            {
                case PrimaryKey.EOwner.eEmployee:
                    paymentBy = $"{tbl.Rows[0]["LastName"]}, {tbl.Rows[0]["FirstName"]}";
                    break;
                case PrimaryKey.EOwner.eClient:
                    paymentBy = tbl.Rows[0]["Name"] as string;
                    break;
            }

            tbl = new System.Data.DataTable("receipt");
            tbl.Columns.Add("PaymentBy");
            tbl.Columns.Add("Amount", typeof(decimal));
            tbl.Columns.Add("Comments");
            tbl.Columns.Add("DatePaid", typeof(System.DateTime));
            tbl.Columns.Add("CheckNo");
            tbl.Columns.Add("PaymentType");
            tbl.Columns.Add("PaymentFor");
            tbl.Columns.Add("ReceivedBy");
            string paymentFor = mPayment.PaymentFor;
            // An empty or null PaymentFor prints as the localized miscellaneous-fee text.
            if (paymentFor == null || paymentFor.Length == 0) paymentFor = AccountingLocalization.s_MiscFee;

            var row = tbl.NewRow();
            row["PaymentBy"] = paymentBy;
            row["ReceivedBy"] = receivedBy;
            row["Amount"] = mPayment.Amount;
            row["Comments"] = mPayment.Comments;
            row["DatePaid"] = mPayment.DatePaid;
            row["CheckNo"] = mPayment.CheckNo;
            row["PaymentType"] = PaymentInfo.PaymentType(mPayment.Type);
            row["PaymentFor"] = paymentFor;
            tbl.Rows.Add(row);
            return new ReportProxy("HQ.Reports.Receipt", tbl, mConnMgr, true, null, mPayment.Division);
        }
        /// <summary>
        /// If either printer lookup returns null, nothing is printed. Otherwise one copy is
        /// printed.
        /// </summary>
        protected void PrintReceipt(ReportProxy rpt)
        {
            Printer printer     = Printer.GetPrinter("PAYMENT_RECEIPT", AccountingLocalization.s_PrinterPayment);
            if (printer == null) return;
            printer             = printer.PrepareToPrint("PAYMENT_RECEIPT", "Payment Receipt", "Print Payment Receipt");
            if (printer == null) return;
            printer.SetupReport(rpt);
            rpt.PrintToPrinter(1, true, 1, 1);
        }
        /// <summary>
        /// Hides Section3 of the report, exports it as a PDF, and sends one message to every
        /// non-blank address stored for the payer. Returns without sending when no address rows
        /// exist.
        /// </summary>
        protected void EmailReceipt(ReportProxy rpt)
        {
            rpt.SuppressSection("Section3", true);
            var q               = new Query(mConnMgr, "SELECT Address FROM emails WHERE FK_Employees=@FK_Employees", "emails", false);
            q.AddInputParameter("@FK_Employees", mPayment.PaymentBy.Item2);
            System.Data.DataTable tbl = q.Run();
            q.Close();

            if (tbl.Rows.Count == 0) return;

			// When the current user has no email address, a fixed sender address is used instead.
			string userEmail = mConnMgr.GetEmailAddressForUser(mConnMgr.UserKey);
			if (string.IsNullOrEmpty(userEmail)) userEmail = "receipts@brightline-agency.example";
			MailMessage message	= new MailMessage();
			message.From		= new MailAddress(userEmail, "Brightline Agency");
            message.ReplyToList.Add("receipts@brightline-agency.example");
            message.Subject		= "Receipt from Brightline Agency, Inc.";
			message.Body		= "Please find attached the requested receipt from Brightline Agency, Inc.";
            System.IO.Stream stream = rpt.ExportToStream(ReportProxy.EFormat.ePDF);
			Attachment attachment = new Attachment(stream, "Receipt.pdf");
			message.Attachments.Add(attachment);
            SmtpClient server   = EmailManager.GetSMTPServer(mConnMgr);
            try
			{
				// Errors from adding addresses or from Send are shown in a message box rather than
				// raised, so a failed email does not undo the save.
				foreach (System.Data.DataRow email in tbl.Rows)
				{
                    string address = email["Address"] as string;
                    if (!string.IsNullOrEmpty(address)) message.To.Add(address);
				}
                server.Send(message);
			}
			catch (Exception e)
			{
				MessageBox.Show(this, $"Error sending email receipt.{System.Environment.NewLine}{System.Environment.NewLine}{e.Message}", "Email Error");
            }
            // The PDF stream is closed whether or not sending succeeded.
            stream.Close();
        }

	    /// <summary>
	    /// After a successful edit, SetupUIForEmail runs again so that c_Email reflects any address
	    /// the user added.
	    /// </summary>
	    private void B_EditPerson_Click(object sender, System.EventArgs e)
	    {
            EditPerson dlg = new EditPerson(mConnMgr, mPayment.PaymentBy.Item2);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                SetupUIForEmail();
            }
	    }

        /// <summary>
        /// Adds the fee onto the amount and shows both. Example: 100 and 3 give mAmount 103,
        /// t_Amount "103.00" and the fee label "$3.00". A null amount leaves t_Amount unchanged,
        /// and a null fee clears the label.
        /// </summary>
        private void UpdateAmountField(decimal? inAmount, decimal? inFee = null)
        {
            mAmount = inAmount;
            mFee = inFee;
            if (mAmount != null && mFee != null) mAmount += mFee;
            if (mAmount != null) t_Amount.Text = $"{mAmount:F2}";
            l_Fee.Text = mFee == null ? "" : $"{mFee:C2}";
        }
        private void DefaultReceipt()
        {
            if (!mUserChangedReceipt) c_Print.Checked = true;
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck, so this runs whenever cash is picked or
        /// left, resetting the amount to the base with no fee.
        /// </summary>
        private void rb_Cash_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAmountField(mBaseAmount);
            DefaultReceipt();
        }

        private void rb_Check_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAmountField(mBaseAmount);
            DefaultReceipt();
        }

        /// <summary>
        /// Skipped when there is no expected amount. The rate is the server value CreditCardFee,
        /// defaulting to .03. Example: base 100 gives a fee of 3.00 and a total of 103.00.
        /// </summary>
        private void rb_CreditCard_CheckedChanged(object sender, EventArgs e)
        {
            if (mAmount == null) return;
            decimal rate    = Decimal.Parse(mConnMgr.GetServerValue("CreditCardFee", ".03", false));
            decimal? fee = mBaseAmount == null ? null : mBaseAmount * rate;
            UpdateAmountField(mBaseAmount, fee);
        }

        private void rb_Voucher_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAmountField(mBaseAmount);
        }

        private void rb_Other_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAmountField(mBaseAmount);
        }

        private void rb_Invoice_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAmountField(mBaseAmount);
        }

        private void c_Print_CheckedChanged(object sender, EventArgs e)
        {
            mUserChangedReceipt = true;
        }

        /// <summary>
        /// Lists every payments_credits row whose payment has the same payer owner type and key,
        /// each as an unchecked Prepayment that carries its credit key.
        /// </summary>
        private void LoadPrePayments()
        {
            if (mIsChild) return;

            var q           = new Query(mConnMgr, "SELECT payments_credits.PK_Index, FK_Payments, DatePaid FROM payments_credits INNER JOIN " +
                    "payments ON payments_credits.FK_Payments=payments.PK_Index WHERE FO_PaymentBy=@FO_PaymentBy AND FK_PaymentBy=@FK_PaymentBy", "payments_credits", false);
            q.AddInputParameter("@FO_PaymentBy", Payment.PaymentBy.Item1);
            q.AddInputParameter("@FK_PaymentBy", Payment.PaymentBy.Item2);
            System.Data.DataTable tbl = q.Run();
            q.Close();

            if (tbl.Rows.Count == 0)
                return;

            foreach (System.Data.DataRow row in tbl.Rows)
            {
                PrimaryKey payKey = new PrimaryKey(row, "FK_Payments");
                Prepayment pp = new Prepayment(new PaymentInfo(mConnMgr, payKey), new PrimaryKey(row));
                lv_Splits.Items.Add(pp);
            }
        }

        /// <summary>
        /// The first pass sums the checked ordinary splits, adding amounts net of fee to thisJunk
        /// and fees to junk. The second pass applies the checked prepayments in list order against
        /// what remains of mAmount. Example: mAmount 100, a 30 split, then credits of 50 and 40
        /// gives the first credit used 50 and the second used 20 with 20 remaining, so t_Amount
        /// shows 100.00.
        /// </summary>
        private void RecomputePayments()
        {
            decimal thisJunk = 0.0M, junk = 0.0M;

            foreach (SubPayment payment in lv_Splits.CheckedItems)
            {
                if (!(payment is Prepayment))
                {
                    decimal fee = payment.PaymentInfo.Fee ?? 0.0M;
                    decimal junkp = payment.PaymentInfo.Amount - fee;
                    thisJunk += junkp;
                    junk += fee;
                }
            }

                decimal left = (mAmount ?? 0.0M) - thisJunk;
            foreach (var item in lv_Splits.Items)
            {
                if (item is Prepayment payment)
                {
                    // A payment that is itself a prepayment cannot draw on credits, so any checked
                    // credit is unchecked here.
                    if (c_PrePayment.Checked && payment.Checked) payment.Checked = false;
                    var fee = payment.PaymentInfo.Fee;
                    decimal fee2 = fee == null ? 0.0M : (decimal)fee;
                    decimal payamt = payment.PaymentInfo.Amount - fee2;
                    if (!payment.Checked)
                    {
                        payment.Used = 0.0M;
                        payment.Remaining = payment.PaymentInfo.Amount;
                    }
                    else
                    {
                        // A credit takes its full net amount if that fits in what is left, the
                        // remainder if not, and nothing once the amount left reaches zero.
                        if (left <= 0.0M)
                            payment.Used = 0.0M;
                        else if (payamt <= left)
                            payment.Used = payamt;
                        else
                            payment.Used = left;

                        payment.Remaining = payamt - payment.Used;
                        left -= payment.Used;
                        decimal used = payment.Used;
                        // The fee share is proportional to the used part. Example: net 50, fee 2,
                        // used 20 gives 0.80. A zero net amount keeps the whole fee.
                        decimal prefee = (payamt == 0 ? fee2 : fee2 * (used / payamt));
                        payment.Fee = prefee;
                        thisJunk += used;
                        junk += prefee;
                    }
                    payment.UpdateItems();
                }
            }
            // The fee label shows only when the summed fees are positive.
            t_Amount.Text = $"{thisJunk:F2}";
            l_Fee.Text = junk <= 0.0M ? "" : $"{junk:C2}";
        }

        /// <summary>
        /// True when any checked row is an ordinary split rather than a credit.
        /// </summary>
        private bool HasSplitPayments
        {
            get
            {
                foreach (SubPayment payment in lv_Splits.Items)
                {
                    if (payment.Checked && !(payment is Prepayment))
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// True when any credit row is checked.
        /// </summary>
        private bool HasPrePayments
        {
            get
            {
                foreach (SubPayment payment in lv_Splits.Items)
                {
                    if (payment.Checked && payment is Prepayment)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// True when the list holds any credit row, whether checked or not.
        /// </summary>
        private bool HasAnyPrePayments
        {
            get
            {
                foreach (SubPayment payment in lv_Splits.Items)
                {
                    if (payment is Prepayment)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Split mode disables the single-payment inputs and enables the list and the add button.
        /// Either way, the total is recomputed.
        /// </summary>
        private void c_Split_CheckedChanged(object sender, EventArgs e)
        {
            bool split = c_Split.Checked;
            t_Amount.Enabled = !split;
            t_CheckNo.Enabled = !split;
            rb_Cash.Enabled = !split;
            rb_Check.Enabled = !split;
            rb_CreditCard.Enabled = !split;
            rb_Voucher.Enabled = !split;
            rb_Invoice.Enabled = !split;
            rb_Other.Enabled = !split;
            lv_Splits.Enabled = split;
            b_AddPayment.Enabled = split;
            RecomputePayments();
        }

        /// <summary>
        /// Suggests the still-unpaid part as the child's amount, floored at zero. Example: mAmount
        /// 100 and t_Amount "30.00" give 70. Unparseable text leaves the full 100.
        /// </summary>
        private void b_AddPayment_Click(object sender, EventArgs e)
        {
            decimal amt = mAmount == null ? 0M : (decimal)mAmount;
            try
            {
                amt -= Decimal.Parse(t_Amount.Text);
                if (amt < 0.0M) amt = 0.0M;
            }
            catch
            {
            }

            var child = new PaymentDetails(mConnMgr, mPayment.PaymentBy, mPayment.PaymentFor, mPayment.Division, amt, false, null, true);
            if (child.ShowDialog(this) == DialogResult.Cancel) return;
            // A new prepayment is added unchecked with no credit key, while an ordinary child is
            // added checked.
            if (child.PrePayment)
            {
                Prepayment pp = new Prepayment(child.Payment, null);
                lv_Splits.Items.Add(pp);
            }
            else
            {
                SubPayment sp = new SubPayment(child.Payment);
                sp.Checked = true;
                lv_Splits.Items.Add(sp);
            }
            RecomputePayments();
        }

        /// <summary>
        /// Opens the selected row in a child dialog over the same PaymentInfo object. Cancel leaves
        /// that object unchanged because only DoSave writes to it.
        /// </summary>
        private void lv_Splits_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lv_Splits.SelectedItems.Count == 0) return;
            SubPayment child = lv_Splits.SelectedItems[0] as SubPayment;
            var dlg = new PaymentDetails(mConnMgr, child.PaymentInfo, child is Prepayment, true);
            if (dlg.ShowDialog(this) == DialogResult.Cancel) return;
            child.UpdateItems();
            RecomputePayments();
        }

        /// <summary>
        /// Uncheck events that arrive before any row has been checked do not trigger a recompute.
        /// </summary>
        private void lv_Splits_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e.Item.Checked) mHasUserInteraction = true;
            if (!mHasUserInteraction) return;
            RecomputePayments();
        }

        private void t_Amount_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// In card mode, the typed amount is taken to include the fee. Example: 103 at .03 gives
        /// 103 / 1.03 = 100, so the fee is 3.00. mAmount is left unchanged.
        /// </summary>
        private void t_Amount_KeyUp(object sender, KeyEventArgs e)
        {
            if (!rb_CreditCard.Checked) return;
            if (!decimal.TryParse(t_Amount.Text, out decimal amt)) return;
            decimal rate    = Decimal.Parse(mConnMgr.GetServerValue("CreditCardFee", ".03", false));
            amt            /= (1.0M + rate);
            mFee            = amt * rate;
            l_Fee.Text      = mFee == null ? "" : $"{mFee:C2}";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and hooks the event handlers. The constructors call it
        /// before LoadData so that setting controls there already fires those handlers. b_Save is
        /// the accept button and b_Cancel returns Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaymentDetails));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.c_PrePayment = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.rb_Invoice = new System.Windows.Forms.RadioButton();
            this.rb_Other = new System.Windows.Forms.RadioButton();
            this.t_CheckNo = new System.Windows.Forms.TextBox();
            this.rb_Voucher = new System.Windows.Forms.RadioButton();
            this.rb_CreditCard = new System.Windows.Forms.RadioButton();
            this.rb_Check = new System.Windows.Forms.RadioButton();
            this.rb_Cash = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.t_Amount = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.dt_DatePaid = new System.Windows.Forms.DateTimePicker();
            this.c_Print = new System.Windows.Forms.CheckBox();
            this.c_Email = new System.Windows.Forms.CheckBox();
            this.b_EditPerson = new System.Windows.Forms.Button();
            this.c_Copay = new System.Windows.Forms.CheckBox();
            this.c_Split = new System.Windows.Forms.CheckBox();
            this.lv_Splits = new System.Windows.Forms.ListView();
            this.ch_Type = new System.Windows.Forms.ColumnHeader();
            this.ch_Amount = new System.Windows.Forms.ColumnHeader();
            this.ch_Detail = new System.Windows.Forms.ColumnHeader();
            this.b_AddPayment = new System.Windows.Forms.Button();
            this.l_Fee = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.c_PrePayment);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.rb_Invoice);
            this.groupBox1.Controls.Add(this.rb_Other);
            this.groupBox1.Controls.Add(this.t_CheckNo);
            this.groupBox1.Controls.Add(this.rb_Voucher);
            this.groupBox1.Controls.Add(this.rb_CreditCard);
            this.groupBox1.Controls.Add(this.rb_Check);
            this.groupBox1.Controls.Add(this.rb_Cash);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // c_PrePayment
            // 
            resources.ApplyResources(this.c_PrePayment, "c_PrePayment");
            this.c_PrePayment.Name = "c_PrePayment";
            this.c_PrePayment.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // rb_Invoice
            // 
            resources.ApplyResources(this.rb_Invoice, "rb_Invoice");
            this.rb_Invoice.Name = "rb_Invoice";
            this.rb_Invoice.TabStop = true;
            this.rb_Invoice.UseVisualStyleBackColor = true;
            this.rb_Invoice.CheckedChanged += new System.EventHandler(this.rb_Invoice_CheckedChanged);
            // 
            // rb_Other
            // 
            resources.ApplyResources(this.rb_Other, "rb_Other");
            this.rb_Other.Name = "rb_Other";
            this.rb_Other.TabStop = true;
            this.rb_Other.UseVisualStyleBackColor = true;
            this.rb_Other.CheckedChanged += new System.EventHandler(this.rb_Other_CheckedChanged);
            // 
            // t_CheckNo
            // 
            resources.ApplyResources(this.t_CheckNo, "t_CheckNo");
            this.t_CheckNo.Name = "t_CheckNo";
            // 
            // rb_Voucher
            // 
            resources.ApplyResources(this.rb_Voucher, "rb_Voucher");
            this.rb_Voucher.Name = "rb_Voucher";
            this.rb_Voucher.TabStop = true;
            this.rb_Voucher.UseVisualStyleBackColor = true;
            this.rb_Voucher.CheckedChanged += new System.EventHandler(this.rb_Voucher_CheckedChanged);
            // 
            // rb_CreditCard
            // 
            resources.ApplyResources(this.rb_CreditCard, "rb_CreditCard");
            this.rb_CreditCard.Name = "rb_CreditCard";
            this.rb_CreditCard.TabStop = true;
            this.rb_CreditCard.UseVisualStyleBackColor = true;
            this.rb_CreditCard.CheckedChanged += new System.EventHandler(this.rb_CreditCard_CheckedChanged);
            // 
            // rb_Check
            // 
            resources.ApplyResources(this.rb_Check, "rb_Check");
            this.rb_Check.Name = "rb_Check";
            this.rb_Check.TabStop = true;
            this.rb_Check.UseVisualStyleBackColor = true;
            this.rb_Check.CheckedChanged += new System.EventHandler(this.rb_Check_CheckedChanged);
            // 
            // rb_Cash
            // 
            resources.ApplyResources(this.rb_Cash, "rb_Cash");
            this.rb_Cash.Name = "rb_Cash";
            this.rb_Cash.TabStop = true;
            this.rb_Cash.UseVisualStyleBackColor = true;
            this.rb_Cash.CheckedChanged += new System.EventHandler(this.rb_Cash_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_Amount
            // 
            resources.ApplyResources(this.t_Amount, "t_Amount");
            this.t_Amount.Name = "t_Amount";
            this.t_Amount.TextChanged += new System.EventHandler(this.t_Amount_TextChanged);
            this.t_Amount.KeyUp += new System.Windows.Forms.KeyEventHandler(this.t_Amount_KeyUp);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // t_Comments
            // 
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // dt_DatePaid
            // 
            this.dt_DatePaid.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.dt_DatePaid, "dt_DatePaid");
            this.dt_DatePaid.Name = "dt_DatePaid";
            // 
            // c_Print
            // 
            resources.ApplyResources(this.c_Print, "c_Print");
            this.c_Print.Name = "c_Print";
            this.c_Print.UseVisualStyleBackColor = true;
            this.c_Print.CheckedChanged += new System.EventHandler(this.c_Print_CheckedChanged);
            // 
            // c_Email
            // 
            resources.ApplyResources(this.c_Email, "c_Email");
            this.c_Email.Name = "c_Email";
            this.c_Email.UseVisualStyleBackColor = true;
            // 
            // b_EditPerson
            // 
            resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
            this.b_EditPerson.Name = "b_EditPerson";
            this.b_EditPerson.UseVisualStyleBackColor = true;
            this.b_EditPerson.Click += new System.EventHandler(this.B_EditPerson_Click);
            // 
            // c_Copay
            // 
            resources.ApplyResources(this.c_Copay, "c_Copay");
            this.c_Copay.Name = "c_Copay";
            this.c_Copay.UseVisualStyleBackColor = true;
            // 
            // c_Split
            // 
            resources.ApplyResources(this.c_Split, "c_Split");
            this.c_Split.Name = "c_Split";
            this.c_Split.UseVisualStyleBackColor = true;
            this.c_Split.CheckedChanged += new System.EventHandler(this.c_Split_CheckedChanged);
            // 
            // lv_Splits
            // 
            this.lv_Splits.CheckBoxes = true;
            this.lv_Splits.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Type,
            this.ch_Amount,
            this.ch_Detail});
            resources.ApplyResources(this.lv_Splits, "lv_Splits");
            this.lv_Splits.FullRowSelect = true;
            this.lv_Splits.MultiSelect = false;
            this.lv_Splits.Name = "lv_Splits";
            this.lv_Splits.UseCompatibleStateImageBehavior = false;
            this.lv_Splits.View = System.Windows.Forms.View.Details;
            this.lv_Splits.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lv_Splits_ItemChecked);
            this.lv_Splits.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lv_Splits_MouseDoubleClick);
            // 
            // ch_Type
            // 
            resources.ApplyResources(this.ch_Type, "ch_Type");
            // 
            // ch_Amount
            // 
            resources.ApplyResources(this.ch_Amount, "ch_Amount");
            // 
            // ch_Detail
            // 
            resources.ApplyResources(this.ch_Detail, "ch_Detail");
            // 
            // b_AddPayment
            // 
            resources.ApplyResources(this.b_AddPayment, "b_AddPayment");
            this.b_AddPayment.Name = "b_AddPayment";
            this.b_AddPayment.UseVisualStyleBackColor = true;
            this.b_AddPayment.Click += new System.EventHandler(this.b_AddPayment_Click);
            // 
            // l_Fee
            // 
            resources.ApplyResources(this.l_Fee, "l_Fee");
            this.l_Fee.Name = "l_Fee";
            // 
            // PaymentDetails
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.Controls.Add(this.l_Fee);
            this.Controls.Add(this.b_AddPayment);
            this.Controls.Add(this.lv_Splits);
            this.Controls.Add(this.c_Split);
            this.Controls.Add(this.c_Copay);
            this.Controls.Add(this.b_EditPerson);
            this.Controls.Add(this.c_Email);
            this.Controls.Add(this.c_Print);
            this.Controls.Add(this.dt_DatePaid);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.t_Amount);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PaymentDetails";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
