/*
 * Opens one modeless window per request that lists a person's signature documents in a left-hand
 * panel and shows the active one in a PDF viewer. Each document registers itself with the form,
 * and each document gets a SigDocControl. Choosing a control makes it active, which highlights it
 * and loads its display PDF. Signing and cancelling are handed to the static GetSignature form.
 * Closing the window unregisters every document and cancels any signature still in progress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Windows.Forms.PdfViewer;

namespace HQ.DocumentSup
{
    /// <summary>
    /// The signature forms that apply to one person (SigDocument.GetDocuments), one SigDocControl
    /// each, with the active one shown beside them. Sections are signed through the signature form
    /// (GetSignature), and a completed form is saved, printed or deleted from its control.
    /// </summary>
    public class SigDocuments : Form
    {
        private ConnMgr mConnMgr;
        private SigDocControl mActiveDocument;
        private Panel p_Documents;
        private PdfViewerControl pdfViewer;

        /// <summary>
        /// Opens the forms of the category for the document owner, as templates of the template
        /// owner define them; signed copies completed since inEarliestDate (default today) are
        /// reopened instead of new copies.
        /// </summary>
        public static void ProcessDocuments(ConnMgr inConnMgr, PrimaryKey.EOwner inCategory,
            PrimaryKey inTemplateOwnerKey, PrimaryKey.EOwner inTemplateOwner,
            PrimaryKey inDocOwnerKey, PrimaryKey.EOwner inDocOwner, DateTime? inEarliestDate = null)
        {
            // The call passes the owner enum before its key, which is the reverse of this method's
            // own parameter order.
            List<SigDocument> docs = SigDocument.GetDocuments(inConnMgr, inCategory, inTemplateOwner, inTemplateOwnerKey,
                inDocOwner, inDocOwnerKey, inEarliestDate);
            if (docs.Count == 0)
            {
                MessageBox.Show("There are no signature documents for this person.", "Signature Documents",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Show rather than ShowDialog, so ProcessDocuments returns at once and the window
            // stays open until the user closes it.
            new SigDocuments(inConnMgr, docs).Show();
        }

        public SigDocuments(ConnMgr inConnMgr, List<SigDocument> inDocuments)
        {
            mConnMgr = inConnMgr;
            InitializeComponent();
            foreach (SigDocument doc in inDocuments)
            {
                // The registration is undone in SigDocuments_FormClosed for the document of every
                // control in the panel.
                doc.ListenToEvents(this);
                SigDocControl ctl = new SigDocControl(this, doc);
                ctl.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                PanelHelper.InsertNewControl(ctl, p_Documents);
            }
        }

        public SigDocControl ActiveDocument
        {
            get { return mActiveDocument; }
            set
            {
                // Choosing the control that is already active returns here, so the PDF is not
                // loaded again.
                if (mActiveDocument == value)
                    return;
                SigDocControl old = mActiveDocument;
                mActiveDocument = value;
                // Setting null only removes the highlight; the viewer keeps showing the last
                // document.
                if (old != null)
                    old.ActiveDocument = false;
                if (mActiveDocument != null)
                {
                    mActiveDocument.ActiveDocument = true;
                    ReloadDocument(mActiveDocument.Document);
                }
            }
        }

        /// <summary>
        /// Read from GetSignature on each access rather than stored on this form.
        /// </summary>
        public SigDocumentSection SigningSection => GetSignature.GetSigningSection();

        public void Sign(SigDocControl inDocument, SigSecControl inSection)
        {
            // Making the control active first loads its PDF, so the signer sees the document
            // before the signature form asks for anything.
            ActiveDocument = inDocument;
            GetSignature.SignDocument(inDocument.Document, inSection.Section);
        }

        public void Cancel(SigDocControl inDocument, SigSecControl inSection)
        {
            // The signature form is cancelled only when it is working on this section. In every
            // case the document is restarted with Start(null) and its control loses its active
            // section.
            if (SigningSection == inSection.Section)
                GetSignature.CancelSignature(mConnMgr, false);
            inDocument.Document.Start(null);
            inDocument.ActiveSection = null;
        }

        public void Print(SigDocument inDocument)
        {
            inDocument?.Print();
        }

        public void Save(SigDocument inDocument)
        {
            if (inDocument == null)
                return;
            // A false result is reported as a warning and is not retried.
            if (!inDocument.Save())
                MessageBox.Show(this, "The document could not be saved. A \"General\" document type is needed for its owner.",
                    "Signature Documents", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void Delete(SigDocument inDocument)
        {
            if (inDocument == null)
                return;
            if (!inDocument.Delete())
                MessageBox.Show(this, "The document could not be deleted.", "Signature Documents",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Shows the document as it now stands.
        /// </summary>
        public void ReloadDocument(SigDocument inDocument)
        {
            try
            {
                // Unload runs before the null check, so passing null empties the viewer. Any
                // exception from Unload is swallowed.
                pdfViewer.Unload();
            }
            catch { }
            if (inDocument == null)
                return;
            try
            {
                // If loading fails, the error is logged with the document's name and the viewer
                // stays empty.
                pdfViewer.Load(new PdfLoadedDocument(inDocument.DocumentForDisplay));
            }
            catch (Exception ex)
            {
                App.Logger.gLogger.Error(ex, $"Could not show signature document {inDocument.DocumentName}");
            }
        }

        public void SigDocumentUpdated(SigDocument inDocument)
        {
            // Updates to documents that are not active are ignored here; the ActiveDocument setter
            // loads them when they are chosen.
            if (mActiveDocument?.Document == inDocument)
                ReloadDocument(inDocument);
        }

        private void SigDocuments_FormClosed(object sender, FormClosedEventArgs e)
        {
            foreach (SigDocControl ctl in p_Documents.Controls)
                ctl.Document?.StopListeningToEvents(this);
            GetSignature.CancelSignature(mConnMgr, false);
        }

        private void InitializeComponent()
        {
            p_Documents = new Panel();
            pdfViewer = new PdfViewerControl();
            SuspendLayout();
            p_Documents.Dock = DockStyle.Left;
            p_Documents.Width = 380;
            p_Documents.AutoScroll = true;
            p_Documents.BackColor = Color.White;
            pdfViewer.Dock = DockStyle.Fill;
            pdfViewer.ShowToolBar = true;
            Controls.Add(pdfViewer);
            Controls.Add(p_Documents);
            ClientSize = new Size(1100, 700);
            Text = "Signature Documents";
            StartPosition = FormStartPosition.CenterScreen;
            FormClosed += SigDocuments_FormClosed;
            ResumeLayout(false);
        }
    }
}
