/*
 * A fixed-size modal dialog that collects one credential. The caller passes base, site and card
 * codes to prefill, and the user types the serial number. Save closes with OK only when the serial
 * number and card code are filled in, and Enter runs the same check through AcceptButton. Cancel
 * or Escape closes with Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Collects one access card's serial number and its card, site and base codes, and stores
    /// nothing. Receive_Creds reads the properties after an OK result.
    /// </summary>
    public class Add_Credential : Form
    {
        private Label label1;
        private TextBox t_CardSN;
        private Label label2;
        private TextBox t_CardCode;
        private Label label3;
        private TextBox t_SiteCode;
        private Label label4;
        private TextBox t_BaseCode;
        private Button b_Save;
        private Button b_Cancel;

        /// <summary>
        /// The prefill must follow InitializeComponent, since the text boxes are created there; the
        /// serial number box starts empty.
        /// </summary>
        public Add_Credential(string inBaseCode, string inSiteCode, string inCardCode)
        {
            InitializeComponent();
            t_BaseCode.Text = inBaseCode;
            t_SiteCode.Text = inSiteCode;
            t_CardCode.Text = inCardCode;
        }

        public string CardSN
        {
            // Each getter trims, so a box holding only spaces reads as empty and fails the Save
            // check.
            get { return t_CardSN.Text.Trim(); }
        }

        public string CardCode
        {
            get { return t_CardCode.Text.Trim(); }
        }

        public string SiteCode
        {
            get { return t_SiteCode.Text.Trim(); }
        }

        public string BaseCode
        {
            get { return t_BaseCode.Text.Trim(); }
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            // A card is only taken with its serial number and card code.
            if (CardSN.Length == 0)
            {
                // Focus goes to the first required box that is empty, and the dialog stays open
                // with no result set.
                t_CardSN.Focus();
                return;
            }
            if (CardCode.Length == 0)
            {
                t_CardCode.Focus();
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            t_CardSN = new TextBox();
            label2 = new Label();
            t_CardCode = new TextBox();
            label3 = new Label();
            t_SiteCode = new TextBox();
            label4 = new Label();
            t_BaseCode = new TextBox();
            b_Save = new Button();
            b_Cancel = new Button();
            SuspendLayout();

            label1.Location = new Point(12, 15);
            label1.Size = new Size(80, 20);
            label1.Text = "Card SN:";
            t_CardSN.Location = new Point(98, 12);
            t_CardSN.Size = new Size(150, 20);
            t_CardSN.Name = "t_CardSN";
            label2.Location = new Point(12, 43);
            label2.Size = new Size(80, 20);
            label2.Text = "Card Code:";
            t_CardCode.Location = new Point(98, 40);
            t_CardCode.Size = new Size(150, 20);
            t_CardCode.Name = "t_CardCode";
            label3.Location = new Point(12, 71);
            label3.Size = new Size(80, 20);
            label3.Text = "Site Code:";
            t_SiteCode.Location = new Point(98, 68);
            t_SiteCode.Size = new Size(150, 20);
            t_SiteCode.Name = "t_SiteCode";
            label4.Location = new Point(12, 99);
            label4.Size = new Size(80, 20);
            label4.Text = "Base Code:";
            t_BaseCode.Location = new Point(98, 96);
            t_BaseCode.Size = new Size(150, 20);
            t_BaseCode.Name = "t_BaseCode";

            b_Save.Location = new Point(92, 130);
            b_Save.Size = new Size(75, 23);
            b_Save.Text = "Save";
            b_Save.Name = "b_Save";
            b_Save.Click += new EventHandler(b_Save_Click);
            b_Cancel.Location = new Point(173, 130);
            b_Cancel.Size = new Size(75, 23);
            b_Cancel.Text = "Cancel";
            b_Cancel.Name = "b_Cancel";
            b_Cancel.DialogResult = DialogResult.Cancel;

            AcceptButton = b_Save;
            CancelButton = b_Cancel;
            ClientSize = new Size(262, 165);
            Controls.AddRange(new Control[] { label1, t_CardSN, label2, t_CardCode, label3, t_SiteCode, label4, t_BaseCode, b_Save, b_Cancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "Add_Credential";
            Text = "Add Credential";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
