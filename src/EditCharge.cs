/*
 * Loads one charge by key and fills the dialog: a deduplicated list of charge types, the
 * divisions, and the charge's fields. Save checks the amount, keeps every option bit except
 * unbillable, writes all edited columns in one parameterised UPDATE and then closes with OK.
 * Cancel closes through its DialogResult without writing anything.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.Accounting;

namespace HQ
{
    /// <summary>
    /// Edits one charge row: order date, type, amount, reason, comments, division and the
    /// unbillable and voided marks. The list form EditCharges and the invoice windows open it and
    /// reload the charge after an OK result.
    /// </summary>
    public class EditCharge : Form
    {
        private ConnMgr mConnMgr;
        private Charge mCharge;

        private Label l_Client;
        private Label label1;
        private DateTimePicker dt_OrderDate;
        private Label label2;
        private ComboBox cb_ChargeType;
        private Label label3;
        private TextBox t_Amount;
        private Label label4;
        private TextBox t_Reason;
        private Label label5;
        private TextBox t_Comments;
        private Label label6;
        private ComboBox cb_Division;
        private CheckBox c_Unbillable;
        private CheckBox c_Voided;
        private Button b_Save;
        private Button b_Cancel;

        /// <summary>
        /// inDivisionKey is the division offered when the charge has none of its own.
        /// </summary>
        public EditCharge(ConnMgr inConnMgr, PrimaryKey inChargeKey, PrimaryKey inDivisionKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mCharge = Charge.Load(inConnMgr, inChargeKey);

            // Values that stand under two names (the _Min markers) are listed once.
            System.Collections.Generic.HashSet<Badges.EChargeType> seen = new System.Collections.Generic.HashSet<Badges.EChargeType>();
            foreach (Badges.EChargeType type in Enum.GetValues(typeof(Badges.EChargeType)))
            {
                // Types named "Unknown" are listed only when the charge already has that type, so
                // such a type can be shown but not newly chosen.
                string name = Badges.Charge(type);
                if (!seen.Add(type) || (name == "Unknown" && type != mCharge.ChargeType))
                    continue;
                PKListItem<Badges.EChargeType> item = new PKListItem<Badges.EChargeType>(name, type);
                cb_ChargeType.Items.Add(item);
                if (type == mCharge.ChargeType)
                    cb_ChargeType.SelectedItem = item;
            }

            // The charge's own division takes precedence. If neither key matches a loaded
            // division, nothing is selected and Save writes a null division.
            PrimaryKey division = mCharge.Division ?? inDivisionKey;
            foreach (App.Division div in App.Division.LoadDivisions(inConnMgr))
            {
                PKListItem item = new PKListItem(div.Key, div.Name);
                cb_Division.Items.Add(item);
                if (division != null && div.Key == division)
                    cb_Division.SelectedItem = item;
            }

            l_Client.Text = Query.QuickQuery(inConnMgr, mCharge.ClientKey, "clients", "Name", "");
            // Assigning a date below the picker's minimum would throw, so an unset date leaves the
            // picker at its default of today.
            if (mCharge.ChargeDate > DateTimePicker.MinimumDateTime)
                dt_OrderDate.Value = mCharge.ChargeDate;
            // Shown with two decimals, for example 12.5 becomes "12.50"; a null amount leaves the
            // box empty.
            t_Amount.Text = mCharge.Amount.HasValue ? mCharge.Amount.Value.ToString("0.00") : "";
            // The Reason box maps to the Comments column and the Comments box maps to Comments2.
            t_Reason.Text = mCharge.Comments;
            t_Comments.Text = mCharge.Comments2;
            c_Unbillable.Checked = (mCharge.Options & Charge.EOptions.eUnbillable) != 0;
            c_Voided.Checked = mCharge.Voided;
            // A charge already on an invoice keeps its amount; the invoice total was built from it.
            t_Amount.ReadOnly = mCharge.InvoiceKey != null;
        }

        public PrimaryKey ChargeKey
        {
            get { return mCharge.Key; }
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            decimal? amount = null;
            // An empty amount is saved as NULL. A leading dollar sign is accepted, so " $7 " is
            // trimmed to "$7" and parsed as 7.
            if (t_Amount.Text.Trim().Length > 0)
            {
                decimal value;
                if (!decimal.TryParse(t_Amount.Text.Trim().TrimStart('$'), out value))
                {
                    MessageBox.Show(this, "The amount is not a number.", "Edit Charge", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    t_Amount.Focus();
                    return;
                }
                amount = value;
            }
            // With no type selected, Save returns silently and the dialog stays open.
            if (cb_ChargeType.SelectedItem == null)
                return;

            // Only the unbillable bit comes from the check box. For example, if the options are
            // unbillable plus another bit and the box is cleared, only the other bit is saved.
            Charge.EOptions options = mCharge.Options & ~Charge.EOptions.eUnbillable;
            if (c_Unbillable.Checked)
                options |= Charge.EOptions.eUnbillable;

            // Every editable column is written, even if unchanged; the row is picked by the charge
            // key's WHERE clause and parameters.
            string sql = "UPDATE charges SET OrderDate=@OrderDate, ChargeType=@ChargeType, ChargeAmount=@ChargeAmount, Comments=@Comments," +
                " Comments2=@Comments2, Options=@Options, Voided=@Voided, FK_Divisions=@FK_Divisions WHERE " + PrimaryKey.WhereClause;
            NonQuery query = new NonQuery(mConnMgr, sql);
            mCharge.Key.AddWhereParms(query);
            // Only the date part is stored; any time of day is dropped.
            query.AddInputParameter("@OrderDate", dt_OrderDate.Value.Date);
            query.AddInputParameter("@ChargeType", (int)((PKListItem<Badges.EChargeType>)cb_ChargeType.SelectedItem).Data);
            query.AddInputParameter("@ChargeAmount", amount);
            query.AddInputParameter("@Comments", t_Reason.Text);
            query.AddInputParameter("@Comments2", t_Comments.Text);
            query.AddInputParameter("@Options", (int)options);
            query.AddInputParameter("@Voided", c_Voided.Checked);
            query.AddInputParameter("@FK_Divisions", (cb_Division.SelectedItem as PKListItem)?.Key);
            query.Run();
            query.Close();

            // This is reached only after the UPDATE has run, so an OK result always follows a
            // write.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            l_Client = new Label();
            label1 = new Label();
            dt_OrderDate = new DateTimePicker();
            label2 = new Label();
            cb_ChargeType = new ComboBox();
            label3 = new Label();
            t_Amount = new TextBox();
            label4 = new Label();
            t_Reason = new TextBox();
            label5 = new Label();
            t_Comments = new TextBox();
            label6 = new Label();
            cb_Division = new ComboBox();
            c_Unbillable = new CheckBox();
            c_Voided = new CheckBox();
            b_Save = new Button();
            b_Cancel = new Button();
            SuspendLayout();

            l_Client.Location = new Point(12, 9);
            l_Client.Size = new Size(376, 20);
            l_Client.Font = new Font(Font, FontStyle.Bold);
            l_Client.Name = "l_Client";

            label1.Location = new Point(12, 38);
            label1.Size = new Size(90, 20);
            label1.Text = "Order Date:";
            dt_OrderDate.Location = new Point(108, 35);
            dt_OrderDate.Size = new Size(120, 20);
            dt_OrderDate.Format = DateTimePickerFormat.Short;
            dt_OrderDate.Name = "dt_OrderDate";

            label2.Location = new Point(12, 66);
            label2.Size = new Size(90, 20);
            label2.Text = "Charge Type:";
            cb_ChargeType.Location = new Point(108, 63);
            cb_ChargeType.Size = new Size(280, 21);
            cb_ChargeType.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_ChargeType.Name = "cb_ChargeType";

            label3.Location = new Point(12, 94);
            label3.Size = new Size(90, 20);
            label3.Text = "Amount:";
            t_Amount.Location = new Point(108, 91);
            t_Amount.Size = new Size(100, 20);
            t_Amount.Name = "t_Amount";

            label4.Location = new Point(12, 122);
            label4.Size = new Size(90, 20);
            label4.Text = "Reason:";
            t_Reason.Location = new Point(108, 119);
            t_Reason.Size = new Size(280, 20);
            t_Reason.Name = "t_Reason";

            label5.Location = new Point(12, 150);
            label5.Size = new Size(90, 20);
            label5.Text = "Comments:";
            t_Comments.Location = new Point(108, 147);
            t_Comments.Size = new Size(280, 20);
            t_Comments.Name = "t_Comments";

            label6.Location = new Point(12, 178);
            label6.Size = new Size(90, 20);
            label6.Text = "Division:";
            cb_Division.Location = new Point(108, 175);
            cb_Division.Size = new Size(280, 21);
            cb_Division.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Division.Name = "cb_Division";

            c_Unbillable.Location = new Point(108, 204);
            c_Unbillable.Size = new Size(120, 20);
            c_Unbillable.Text = "Unbillable";
            c_Unbillable.Name = "c_Unbillable";
            c_Voided.Location = new Point(240, 204);
            c_Voided.Size = new Size(120, 20);
            c_Voided.Text = "Voided";
            c_Voided.Name = "c_Voided";

            b_Save.Location = new Point(232, 236);
            b_Save.Size = new Size(75, 23);
            b_Save.Text = "Save";
            b_Save.Name = "b_Save";
            b_Save.Click += new EventHandler(b_Save_Click);
            b_Cancel.Location = new Point(313, 236);
            b_Cancel.Size = new Size(75, 23);
            b_Cancel.Text = "Cancel";
            b_Cancel.Name = "b_Cancel";
            b_Cancel.DialogResult = DialogResult.Cancel;

            AcceptButton = b_Save;
            CancelButton = b_Cancel;
            ClientSize = new Size(400, 271);
            Controls.AddRange(new Control[] { l_Client, label1, dt_OrderDate, label2, cb_ChargeType, label3, t_Amount, label4, t_Reason,
                label5, t_Comments, label6, cb_Division, c_Unbillable, c_Voided, b_Save, b_Cancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "EditCharge";
            Text = "Edit Charge";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
