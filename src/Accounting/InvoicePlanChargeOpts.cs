/*
 * Dialog that edits a ChargeOption's flags through a single Duplex check box. The constructor sets
 * the box from the passed option, and Save writes the rebuilt flags back to that same object.
 * Cancel closes with Cancel and leaves the object unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Accounting
{
    public class InvoicePlanChargeOpts : Form
    {
        private ChargeOption mChargeOption;

        private IContainer components;
        private Button b_Save;
        private CheckBox c_Duplex;
        private Button b_Cancel;

        public InvoicePlanChargeOpts(ChargeOption inChargeOption)
        {
            InitializeComponent();
            mChargeOption = inChargeOption;
            c_Duplex.Checked = (mChargeOption.options & ChargeOption.EChargeOptions.Duplex) != 0;
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            // The flags are rebuilt from None, so after Save the stored value holds only what the
            // check box shows.
            ChargeOption.EChargeOptions opts = ChargeOption.EChargeOptions.None;

            if (c_Duplex.Checked)
                opts |= ChargeOption.EChargeOptions.Duplex;

            mChargeOption.options = opts;
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InvoicePlanChargeOpts));
            b_Save = new Button();
            c_Duplex = new CheckBox();
            b_Cancel = new Button();
            SuspendLayout();

            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.UseVisualStyleBackColor = true;
            b_Save.Click += new EventHandler(b_Save_Click);

            resources.ApplyResources(c_Duplex, "c_Duplex");
            c_Duplex.Name = "c_Duplex";
            c_Duplex.UseVisualStyleBackColor = true;

            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.UseVisualStyleBackColor = true;

            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(b_Cancel);
            Controls.Add(c_Duplex);
            Controls.Add(b_Save);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "InvoicePlanChargeOpts";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
