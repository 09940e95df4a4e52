/*
 * Shows one signing section as a row with its name, a status and Sign/Cancel buttons. A Sign click
 * makes this row the document control's active section and passes it to SigDocControl.Sign. Events
 * from the section then set the status and switch which button is enabled. The row listens to its
 * section from construction until Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
    /// <summary>
    /// One section of a document in SigDocControl: its name, how its signing goes, and Sign and
    /// Cancel buttons that hand the section to the signature form or take it back.
    /// </summary>
    public class SigSecControl : UserControl
    {
        private SigDocControl mDocControl;
        private Label l_Name;
        private Label l_Status;
        private Button b_Sign;
        private Button b_Cancel;

        public SigSecControl(SigDocControl inDocControl, SigDocumentSection inSection)
        {
            mDocControl = inDocControl;
            Section = inSection;
            InitializeComponent();
            // A null or empty section name is shown as "Section".
            l_Name.Text = string.IsNullOrEmpty(inSection.Name) ? "Section" : inSection.Name;
            Section.ListenToEvents(this);
        }

        public SigDocumentSection Section { get; }

        public bool ActiveSection
        {
            // Write-only: light yellow marks the active row and white marks the others.
            set { BackColor = value ? Color.FromArgb(255, 255, 192) : Color.White; }
        }

        private void ShowStatus(string inStatus)
        {
            l_Status.Text = inStatus;
        }

        #region Section events
        public void SigSectionStarted(SigDocumentSection inSection)
        {
            // While signing, only Cancel is enabled, so the section cannot be started twice.
            ShowStatus("Signing...");
            b_Sign.Enabled = false;
            b_Cancel.Enabled = true;
        }

        public void SigSectionComplete(SigDocumentSection inSection)
        {
            ShowStatus("Signed");
            b_Sign.Enabled = true;
            b_Cancel.Enabled = false;
        }
        #endregion Section events

        private void b_Sign_Click(object sender, EventArgs e)
        {
            // The row is marked active before Sign so the highlight is already in place when
            // signing begins.
            mDocControl.ActiveSection = this;
            mDocControl.Sign(this);
        }

        private void b_Cancel_Click(object sender, EventArgs e)
        {
            // The buttons are reset directly here because the cancel path raises no completion
            // event.
            mDocControl.Cancel(this);
            ShowStatus("Cancelled");
            b_Sign.Enabled = true;
            b_Cancel.Enabled = false;
        }

        private void SigSecControl_Click(object sender, EventArgs e)
        {
            mDocControl.ActiveSection = this;
        }

        protected override void Dispose(bool disposing)
        {
            // Listening stops only on an explicit dispose, matching the ListenToEvents call in the
            // constructor.
            if (disposing)
                Section.StopListeningToEvents(this);
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            l_Name = new Label();
            l_Status = new Label();
            b_Sign = new Button();
            b_Cancel = new Button();
            SuspendLayout();
            l_Name.Location = new Point(4, 6);
            l_Name.Size = new Size(150, 18);
            l_Name.AutoEllipsis = true;
            l_Status.Location = new Point(158, 6);
            l_Status.Size = new Size(80, 18);
            b_Sign.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_Sign.Location = new Point(240, 2);
            b_Sign.Size = new Size(56, 24);
            b_Sign.Text = "Sign";
            b_Sign.Click += b_Sign_Click;
            b_Cancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_Cancel.Location = new Point(300, 2);
            b_Cancel.Size = new Size(56, 24);
            b_Cancel.Text = "Cancel";
            b_Cancel.Enabled = false;
            b_Cancel.Click += b_Cancel_Click;
            BackColor = Color.White;
            Size = new Size(360, 28);
            Controls.Add(l_Name);
            Controls.Add(l_Status);
            Controls.Add(b_Sign);
            Controls.Add(b_Cancel);
            Click += SigSecControl_Click;
            ResumeLayout(false);
        }
    }
}
