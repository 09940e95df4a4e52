/*
 * Shows a dialog that adds a manual payroll line item or edits an existing one. The edit
 * constructor fills the controls from the base item, and the new-entry constructor starts from
 * blank fields. Both constructors then hook change events into two flags: editing pay or details
 * calls for a correction, and any other edit calls for an in-place update. On save, the code
 * inserts a row, writes a correcting row and marks the original as corrected, or overwrites the
 * original. Each path then recomputes the employee's total pay, and NewItem exposes the inserted
 * item to the caller.
 */
using HQ;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace HQ.Accounting
{
    /// <summary>
    /// Edit Payroll entry
    /// </summary>
    public class EditPayrollEntry : Form
    {
        /// <summary>
        /// Data connection
        /// </summary>
        ConnMgr mConnMgr;
        /// <summary>
        /// True if adding a new entry
        /// </summary>
        bool mIsNew;
        /// <summary>
        /// True if we need a correction
        /// </summary>
        bool mNeedsCorrection;
        /// <summary>
        /// True if we need to update the existing entry
        /// </summary>
        bool mNeedsUpdate;
        /// <summary>
        /// If correcting, the item being corrected
        /// </summary>
        PRLineItem mBaseItem;
        /// <summary>
        /// Payroll being updated
        /// </summary>
        PrimaryKey mPayrollKey;
        /// <summary>
        /// Employee being paid
        /// </summary>
        PREmployee mEmployee;

        /// <summary>
        /// Get the new item (used for new and corrections only)
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PRLineItem NewItem { get; private set; }

        private Label label1;
        private DateTimePicker dt_EntryDate;
        private Label label2;
        private TextBox t_Pay;
        private TextBox t_Notes;
        private Label label3;
        private Button b_Save;
        private Button b_Cancel;
        private TextBox t_Details;
        private Label label4;
        private CheckBox c_Voided;
        private CheckBox c_Withheld;
        private CheckBox c_Disputed;
        private CheckBox c_DepositReq;
        private IContainer components;
        private TextBox t_Value;
        private Label label5;
        /// <summary>
        /// Builds the controls from localized resources and hooks only b_Save.Click. The Cancel
        /// button closes the dialog because it is the form's CancelButton, and Enter triggers Save
        /// because b_Save is the AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditPayrollEntry));
            label1 = new Label();
            dt_EntryDate = new DateTimePicker();
            label2 = new Label();
            t_Pay = new TextBox();
            t_Notes = new TextBox();
            label3 = new Label();
            b_Save = new Button();
            b_Cancel = new Button();
            t_Details = new TextBox();
            label4 = new Label();
            c_Voided = new CheckBox();
            c_Withheld = new CheckBox();
            c_Disputed = new CheckBox();
            c_DepositReq = new CheckBox();
            t_Value = new TextBox();
            label5 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // dt_EntryDate
            // 
            dt_EntryDate.Format = DateTimePickerFormat.Short;
            resources.ApplyResources(dt_EntryDate, "dt_EntryDate");
            dt_EntryDate.Name = "dt_EntryDate";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // t_Pay
            // 
            resources.ApplyResources(t_Pay, "t_Pay");
            t_Pay.Name = "t_Pay";
            // 
            // t_Notes
            // 
            resources.ApplyResources(t_Notes, "t_Notes");
            t_Notes.Name = "t_Notes";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.UseVisualStyleBackColor = true;
            b_Save.Click += b_Save_Click;
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.Name = "b_Cancel";
            b_Cancel.UseVisualStyleBackColor = true;
            // 
            // t_Details
            // 
            resources.ApplyResources(t_Details, "t_Details");
            t_Details.Name = "t_Details";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // c_Voided
            // 
            resources.ApplyResources(c_Voided, "c_Voided");
            c_Voided.Name = "c_Voided";
            c_Voided.UseVisualStyleBackColor = true;
            // 
            // c_Withheld
            // 
            resources.ApplyResources(c_Withheld, "c_Withheld");
            c_Withheld.Name = "c_Withheld";
            c_Withheld.UseVisualStyleBackColor = true;
            // 
            // c_Disputed
            // 
            resources.ApplyResources(c_Disputed, "c_Disputed");
            c_Disputed.Name = "c_Disputed";
            c_Disputed.UseVisualStyleBackColor = true;
            // 
            // c_DepositReq
            // 
            resources.ApplyResources(c_DepositReq, "c_DepositReq");
            c_DepositReq.Name = "c_DepositReq";
            c_DepositReq.UseVisualStyleBackColor = true;
            // 
            // t_Value
            // 
            resources.ApplyResources(t_Value, "t_Value");
            t_Value.Name = "t_Value";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // EditPayrollEntry
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = b_Cancel;
            Controls.Add(t_Value);
            Controls.Add(label5);
            Controls.Add(c_DepositReq);
            Controls.Add(c_Disputed);
            Controls.Add(c_Withheld);
            Controls.Add(c_Voided);
            Controls.Add(t_Details);
            Controls.Add(label4);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(t_Notes);
            Controls.Add(label3);
            Controls.Add(t_Pay);
            Controls.Add(label2);
            Controls.Add(dt_EntryDate);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EditPayrollEntry";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();

        }

        /// <summary>
        /// Constructor for editing an existing entry
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inBaseItem"></param>
        public EditPayrollEntry(ConnMgr inConnMgr, PRLineItem inBaseItem)
        {
            InitializeComponent();
            new DollarFilter(t_Pay);
            new DollarFilter(t_Value);
            mConnMgr = inConnMgr;
            mBaseItem = inBaseItem;
            mEmployee = mBaseItem.Employee;
            mPayrollKey = mBaseItem.PayrollKey;

            dt_EntryDate.Value = mBaseItem.Date;
            // C2 formats with the current culture, so 1234.5 shows as "$1,234.50" under en-US;
            // NewValue and DoNew strip the symbol again when reading.
            t_Pay.Text = $"{mBaseItem.Pay:C2}";
            // A null Value is shown as an empty box, which NewValue reads back as null.
            t_Value.Text = !mBaseItem.Value.HasValue ? "" : $"{mBaseItem.Value:C2}";
            t_Details.Text = mBaseItem.Detail;
            t_Notes.Text = mBaseItem.Notes;
            // Status is a bit set, so each checkbox reflects one bit independently of the others.
            c_Disputed.Checked = (mBaseItem.Status & PRLineItem.EStatus.Disputed) != 0;
            c_Voided.Checked = (mBaseItem.Status & PRLineItem.EStatus.Voided) != 0;
            c_Withheld.Checked = (mBaseItem.Status & PRLineItem.EStatus.Withheld) != 0;
            c_DepositReq.Checked = mBaseItem.DepositStatus == PaymentInfo.EDepositStatus.NotDeposited;

            // The deposit checkbox can be used only when the item is linked to a payment, but it
            // is hidden here in either case.
            c_DepositReq.Enabled = mBaseItem.PaymentKey != null;
            c_DepositReq.Visible = false;
            // The handlers are attached only after the controls are filled, so loading the item's
            // values does not mark the form dirty.
            SetupDirtyFlag();
        }

        /// <summary>
        /// CTOR for entering a new payroll item
        /// </summary>
        /// <param name="inPayroll"></param>
        /// <param name="inEmployee"></param>
        public EditPayrollEntry(ConnMgr inConnMgr, NewPayroll inPayroll, PREmployee inEmployee)
        {
            InitializeComponent();
            Text = AccountingLocalization.s_AddPayrolllEntry;
            // The dirty handlers return at once when mIsNew is set, so Save is enabled here
            // directly.
            b_Save.Enabled = true;
            new DollarFilter(t_Pay);
            new DollarFilter(t_Value);
            c_DepositReq.Enabled = false;
            c_DepositReq.Visible = false;
            c_Voided.Enabled = false;
            // Starting at a formatted zero gives DoNew's decimal.Parse a value even if the user
            // never touches the pay box.
            t_Pay.Text = $"{decimal.Zero:C2}";
            mIsNew = true;
            mConnMgr = inConnMgr;
            mPayrollKey = inPayroll.Key;
            mEmployee = inEmployee;
            SetupDirtyFlag();
        }
        /// <summary>
        /// Setup handlers to tell when data has changed
        /// </summary>
        private void SetupDirtyFlag()
        {
            dt_EntryDate.ValueChanged += SetNeedsUpdate;
            t_Details.TextChanged += SetNeedsCorrection;
            t_Notes.TextChanged += SetNeedsUpdate;
            t_Pay.TextChanged += SetNeedsCorrection;
            t_Value.TextChanged += SetNeedsUpdate;
            c_DepositReq.CheckedChanged += SetNeedsUpdate;
            c_Disputed.CheckedChanged += SetNeedsUpdate;
            c_Voided.CheckedChanged += SetNeedsUpdate;
            c_Withheld.CheckedChanged += SetNeedsUpdate;
        }
        /// <summary>
        /// Need to correct the original item
        /// </summary>
        private void SetNeedsCorrection(object sender, EventArgs e)
        {
            // In new mode every save inserts, so neither flag is tracked.
            if (mIsNew)
                return;
            if (mNeedsCorrection)
                return;
            // Correction takes priority over update, so the button switches to the red Correct
            // label even if an update label was set earlier.
            mNeedsCorrection = true;
            b_Save.Enabled = true;
            b_Save.Text = AccountingLocalization.s_BtnCorrect;
            b_Save.ForeColor = Color.Red;
        }
        /// <summary>
        /// We can update the original item
        /// </summary>
        private void SetNeedsUpdate(object sender, EventArgs e)
        {
            if (mIsNew)
                return;
            if (mNeedsUpdate)
                return;
            mNeedsUpdate = true;
            // If pay or details were already edited, a later notes edit leaves the Correct label
            // in place; with the reverse order the Update label is replaced.
            if (!mNeedsCorrection)
            {
                b_Save.Enabled = true;
                b_Save.Text = AccountingLocalization.s_BtnUpdate;
            }
        }
        /// <summary>
        /// Save the info
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            // The first matching case wins: new, then correction, then update. If neither flag was
            // set, nothing is written, but the dialog still returns OK.
            if (mIsNew)
                DoNew();
            else if (mNeedsCorrection || mBaseItem == null)
                DoCorrection();
            else if (mNeedsUpdate)
                DoUpdate();
            DialogResult = DialogResult.OK;
            Close();
        }
        /// <summary>
        /// Get the status flags
        /// </summary>
        private PRLineItem.EStatus Status
        {
            get
            {
                // Flags are ORed onto Open, so checking Disputed and Withheld yields
                // Open|Disputed|Withheld.
                PRLineItem.EStatus flags = PRLineItem.EStatus.Open;
                if (c_Disputed.Checked)
                    flags |= PRLineItem.EStatus.Disputed;
                if (c_Voided.Checked)
                    flags |= PRLineItem.EStatus.Voided;
                if (c_Withheld.Checked)
                    flags |= PRLineItem.EStatus.Withheld;
                return flags;
            }
        }
        /// <summary>
        /// Get the value
        /// </summary>
        private decimal? NewValue
        {
            get
            {
                // The culture's currency symbol is stripped before parsing, so "$12.50" becomes
                // 12.50. Blank or unparsable text gives null rather than an error.
                string val = t_Value.Text.Replace(CLang.Default.Culture.NumberFormat.CurrencySymbol, "").Trim();
                if (val.Length == 0)
                    return null;
                if (!decimal.TryParse(val, out decimal v))
                    return null;
                return v;
            }
        }
        /// <summary>
        /// Create a new item
        /// </summary>
        private void DoNew()
        {
            // Only "$" is removed before parsing, and decimal.Parse throws FormatException on text
            // it cannot read.
            decimal pay = decimal.Parse(t_Pay.Text.Replace("$", "").Trim());
            decimal? value = NewValue;

            // Every inserted row is recorded as Manual with no reference, and Flags is copied from
            // the base item when one exists, otherwise 0.
            string ins = "INSERT payroll_lineitems SET RecordType=@RecordType, Status=@Status,EntryDate=@EntryDate, Detail=@Detail, Notes=@Notes, Pay=@Pay, Value=@Value, Flags=@Flags,FK_Payrolls=@FK_Payrolls, FK_Users=@FK_Users, RefOwner=@RefOwner, RefKey=@RefKey";

            NonQuery cmd = new NonQuery(mConnMgr, ins);
            cmd.AddInputParameter("@Status", Status);
            cmd.AddInputParameter("@EntryDate", dt_EntryDate.Value);
            cmd.AddInputParameter("@Detail", t_Details.Text);
            cmd.AddInputParameter("@Notes", t_Notes.Text);
            cmd.AddInputParameter("@Pay", pay);
            cmd.AddInputParameter("@Value", value);
            cmd.AddInputParameter("@Flags", mBaseItem?.Flags ?? 0);
            cmd.AddInputParameter("@FK_Users", mEmployee.UserKey);
            cmd.AddInputParameter("@RecordType", PRLineItem.ERecordType.Manual);
            cmd.AddInputParameter("@FK_Payrolls", mPayrollKey);
            cmd.AddInputParameter("@RefOwner", PrimaryKey.EOwner.eUnknown);
            cmd.AddInputParameter("@RefKey", (PrimaryKey)null);
            // Run with a null key performs the insert and returns the new row's key, which is then
            // used to reload the full item.
            PrimaryKey insKey = cmd.Run((PrimaryKey)null);
            cmd.Close();

            // The reloaded item is attached to the employee's in-memory list so the total-pay
            // recomputation includes it.
            NewItem = PRLineItem.Create(mConnMgr, insKey);
            NewItem.Employee = mEmployee;
            mEmployee.LineItems.Add(NewItem);
            mEmployee.ComputeTotalPay(mConnMgr);
        }
        /// <summary>
        /// Do correction
        /// </summary>
        private void DoCorrection()
        {
            // DoNew runs first so the correcting row has a key before it is linked to the original
            // and saved again.
            DoNew();
            // Status comes from the original, minus Corrected and Needs_Correction, which replaces
            // the checkbox status set by DoNew. For example, Disputed|Needs_Correction becomes
            // Disputed.
            NewItem.Status = (mBaseItem.Status & ~PRLineItem.EStatus.Corrected) & ~PRLineItem.EStatus.Needs_Correction;
            NewItem.OriginalLineItem = mBaseItem;
            NewItem.OriginalLineItemKey = mBaseItem.Key;
            NewItem.RecordType = mBaseItem.RecordType;
            NewItem.PaymentKey = mBaseItem.PaymentKey;
            NewItem.Save(mConnMgr);
            // The original row is kept and only flagged as Corrected, so both rows remain in the
            // payroll.
            mBaseItem.Status |= PRLineItem.EStatus.Corrected;
            mBaseItem.Save(mConnMgr);
            mEmployee.ComputeTotalPay(mConnMgr);
        }
        /// <summary>
        /// Do update
        /// </summary>
        private void DoUpdate()
        {
            // Pay is not written here; a pay edit always routes through DoCorrection, and Detail
            // reaches this path only when it is unchanged.
            mBaseItem.Status = Status;
            mBaseItem.Date = dt_EntryDate.Value;
            mBaseItem.Detail = t_Details.Text;
            mBaseItem.Notes = t_Notes.Text;
            mBaseItem.Value = NewValue;
            mBaseItem.Save(mConnMgr);
            //Update existing payments
            mBaseItem.UpdateItems();
            mEmployee.ComputeTotalPay(mConnMgr);
        }
        /// <summary>
        /// Clean up resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it was created, then the base Form releases the
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
