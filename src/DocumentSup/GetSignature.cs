/*
 * Runs one shared signing window that shows a PDF document and collects input for one item at a
 * time. The static methods create, reuse, clear or close the single instance held in
 * sSignatureForm, and SignDocument loads a document and section before starting the document. The
 * document and section call back through the event-receiver methods. An update reloads the PDF,
 * and a ready item builds a tablet pad, text box or option buttons in the content panel. The
 * accept button then copies what the user entered back into the item's data. A one-second timer
 * loads the PDF if no update arrives first.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Syncfusion.Windows.Forms.PdfViewer;
using Syncfusion.Pdf.Parsing;

namespace HQ.DocumentSup {
    public class GetSignature : Form {

        /// <summary>
        /// Reads the local setting with a default of "false". Only a case-insensitive "true" turns
        /// it on, so any other value, such as "yes", counts as false.
        /// </summary>
        public static bool AutoShowForm(ConnMgr inConnMgr) {
            return inConnMgr.ReadLocalSetting("ShowSigFormOnStartup", "false").ToLower().CompareTo("true") == 0;
        }

        /// <summary>
        /// Opens the idle window only when more than one screen is attached and no instance exists
        /// yet, so a second call does nothing.
        /// </summary>
        public static void DisplayForm() {
            if (Screen.AllScreens.Length <= 1) {
                return;
            }
            if (sSignatureForm != null) {
                return;
            }
            sSignatureForm = new GetSignature();
            sSignatureForm.Show();
        }

        /// <summary>
        /// Reuses the shared window or creates it. LoadDocument runs before Start so the form is
        /// already subscribed to the document and section, and can receive their events, by the
        /// time Start runs.
        /// </summary>
        public static void SignDocument(SigDocument inDocument, SigDocumentSection inSection) {
            if (sSignatureForm == null) {
                sSignatureForm = new GetSignature();
            }
            sSignatureForm.LoadDocument(inDocument, inSection);
            inDocument.Start(inSection);
            sSignatureForm.Show();
        }

        /// <summary>
        /// When the caller wants the window kept open, or the startup setting is on, the window is
        /// emptied and retitled but stays as the shared instance. Otherwise it is closed and the
        /// static reference dropped, so the next call creates a fresh window.
        /// </summary>
        public static void CancelSignature(ConnMgr inConnMgr, bool inPreferRemainOpen) {
            if (sSignatureForm == null) {
                return;
            }
            if (inPreferRemainOpen || AutoShowForm(inConnMgr)) {
                sSignatureForm.ClearDocument();
                sSignatureForm.Text = "Document Completion Interface";
            }
            else {
                sSignatureForm.Close();
                sSignatureForm = null;
            }
        }

        /// <summary>
        /// Falls back to the shared window when none is passed. Returns null when neither exists,
        /// or when no section is loaded.
        /// </summary>
        public static SigDocumentSection GetSigningSection(GetSignature inSigForm = null) {
            if (inSigForm == null) {
                inSigForm = sSignatureForm;
            }
            if (inSigForm == null) {
                return null;
            }
            return inSigForm.SigningSection;
        }

        private GetSignature() {
            InitializeComponent();
        }

        /// <summary>
        /// Unload errors are swallowed so closing still goes on to stop the tablet and clear the
        /// static reference. The reference is cleared only if it still points at this form, so a
        /// closing older instance cannot drop a newer one.
        /// </summary>
        private void GetSignature_FormClosing(object sender, FormClosingEventArgs e) {
            try {
                pdfViewer.Unload();
            }
            catch { }
            if (mTablet != null) {
                mTablet.Stop();
            }
            if (sSignatureForm == this) {
                sSignatureForm = null;
            }
        }

        public SigDocumentSection SigningSection {
            get { return mSection; }
        }

        /// <summary>
        /// Unsubscribes before nulling the fields so the old document and section stop calling into
        /// this form. The viewer and content panel are hidden and the accept and clear buttons
        /// disabled until the next item is ready.
        /// </summary>
        private void ClearDocument() {
            if (mDocument != null) {
                mDocument.StopListeningToEvents(this);
            }
            if (mSection != null) {
                mSection.StopListeningToEvents(this);
            }
            try {
                pdfViewer.Unload();
            }
            catch { }
            pdfViewer.Hide();
            p_ItemContent.Hide();
            b_AcceptSig.Enabled = false;
            b_ClearSig.Enabled = false;
            mDocument = null;
            mSection = null;
        }

        /// <summary>
        /// Subscribes to both objects and shows the status as a one-based position; for example,
        /// ItemIndex 0 with ItemCount 3 shows "Item 1 of 3".
        /// </summary>
        private void LoadDocument(SigDocument inDocument, SigDocumentSection inSection) {
            mDocument = inDocument;
            mSection = inSection;
            mDocument.ListenToEvents(this);
            mSection.ListenToEvents(this);
            this.Text = mDocument.DocumentName;
            l_Status.Text = String.Format("Item {0} of {1}", mSection.ItemIndex + 1, mSection.ItemCount);
            try {
                pdfViewer.Unload();
            }
            catch { }
            pdfViewer.Show();
            p_ItemContent.Show();
            b_AcceptSig.Enabled = false;
            b_ClearSig.Enabled = false;
            // The PDF is not loaded here. The timer loads it after one second, unless
            // SigDocumentUpdated loads it first and stops the timer.
            mForceLoadDocTimer = new Timer();
            mForceLoadDocTimer.Interval = 1000;
            mForceLoadDocTimer.Tick += MForceLoadDocTimer_Tick;
            mForceLoadDocTimer.Start();
        }

        /// <summary>
        /// Fires once: the timer is stopped and dropped first so it never ticks again, then the
        /// document's display content is loaded into the viewer.
        /// </summary>
        private void MForceLoadDocTimer_Tick(object sender, EventArgs e) {
            mForceLoadDocTimer.Stop();
            mForceLoadDocTimer = null;
            try {
                pdfViewer.Unload();
            }
            catch { }
            PdfLoadedDocument PDFDoc = new PdfLoadedDocument(mDocument.DocumentForDisplay);
            pdfViewer.Load(PDFDoc);
        }

        /// <summary>
        /// Picks the widest non-primary screen whose working area is at least 800 pixels wide and
        /// also wider than the primary's. If none qualifies, the form stays on the primary screen.
        /// </summary>
        private void GetSignature_Load(object sender, EventArgs e) {
            // Normally go on the primary screen
            Screen target = Screen.PrimaryScreen;
            // Run on the newest, largest, non-Primary screen (so long as it's wider than 800 pixels)
            if (Screen.AllScreens.Length > 1) {
                foreach (Screen scr in Screen.AllScreens) {
                    if (!scr.Primary) {
                        if (scr.WorkingArea.Width >= 800) {
                            if (scr.WorkingArea.Width > target.WorkingArea.Width) {
                                target = scr;
                            }
                        }
                    }
                }
            }
            if (!target.Primary) {
                // On a secondary screen wider than 1200 pixels the form is 1200 wide, at least 800
                // tall, and centred; a 1920x1040 working area gives 1200x1040 at offset (360, 0).
                // Narrower secondary screens get a borderless, topmost, maximised window with no
                // taskbar entry.
                if (target.WorkingArea.Size.Width > 1200) {
                    this.Size = new System.Drawing.Size(1200, target.WorkingArea.Height <= 800 ? 800 : target.WorkingArea.Height);
                    this.Location = new System.Drawing.Point(
                        target.WorkingArea.Left + ((target.WorkingArea.Width - Width) / 2),
                        target.WorkingArea.Top + ((target.WorkingArea.Height - Height) / 2));
                }
                else {
                    this.ControlBox = false;
                    this.FormBorderStyle = FormBorderStyle.None;
                    this.TopMost = true;
                    this.Location = target.WorkingArea.Location;
                    this.WindowState = FormWindowState.Maximized;
                    this.ShowInTaskbar = false;
                }
            }
            else {
                // The primary screen uses the same 1200-wide centred layout. For example, a
                // 1366x728 working area gives a 1200x800 form at offset (83, -36).
                this.Size = new System.Drawing.Size(1200, target.WorkingArea.Height <= 800 ? 800 : target.WorkingArea.Height);
                this.Location = new System.Drawing.Point(
                    target.WorkingArea.Left + ((target.WorkingArea.Width - Width) / 2),
                    target.WorkingArea.Top + ((target.WorkingArea.Height - Height) / 2));
            }
        }

        #region ISigDocumentEventReceiver implementation

        public void SigDocumentStarted(SigDocument inDocument) {
            b_CancelSig.Enabled = true;
        }
        /// <summary>
        /// Stops any pending force-load timer so the document is not loaded twice. The viewer is
        /// then reloaded and the previous vertical scroll offset restored, so the reader keeps
        /// their place.
        /// </summary>
        public void SigDocumentUpdated(SigDocument inDocument) {
            if (mForceLoadDocTimer != null) {
                mForceLoadDocTimer.Stop();
                mForceLoadDocTimer = null;
            }
            int scrollPos = pdfViewer.VerticalScrollOffset;
            try {
                pdfViewer.Unload();
            }
            catch { }
            PdfLoadedDocument PDFDoc = new PdfLoadedDocument(inDocument.DocumentForDisplay);
            pdfViewer.Load(PDFDoc);
            pdfViewer.VerticalScrollOffset = scrollPos;
        }

        /// <summary>
        /// Rebuilds the content panel for the new item. One item can combine a tablet pad, a text
        /// box and option buttons, each added only when its data field calls for it.
        /// </summary>
        public void SigItemReady(SigItem inItem) {
            mCurSigItem = inItem;
            b_AcceptSig.Enabled = true;
            b_ClearSig.Enabled = true;
            p_ItemContent.Controls.Clear();
            p_ItemContent.Enabled = true;
            l_Status.Text = $"Item {mSection.ItemIndex + 1} of {mSection.ItemCount}";
            SigItem.ItemData data = mCurSigItem.Data;
            if (data.UseTablet) {
                CreateTabletInterface();
            }
            if (data.Text != null) {
                CreateTextInterface();
            }
            if (data.Options != null) {
                CreateButtonInterface(data);
            }
        }

        public void SigDocumentComplete(SigDocument inDocument) {
            p_ItemContent.Controls.Clear();
            b_AcceptSig.Enabled = false;
            b_CancelSig.Enabled = false;
            b_ClearSig.Enabled = false;
        }
        #endregion

        #region User interactions
        /// <summary>
        /// Copies the user's input back into the item's data: the tablet image, the first text
        /// box's text, and each option's Selected flag read from the button tagged with that
        /// option. Assigning Data back at the end hands the updated data to the item.
        /// </summary>
        private void acceptSignature_Click(object sender, EventArgs e) {
            SigItem.ItemData data = mCurSigItem.Data;
            if (data.UseTablet) {
                data.Image = mTablet.GetSignature();
            }
            if (data.Text != null) {
                data.Text = (p_ItemContent.Controls.OfType<TextBox>().First())?.Text;
            }
            if (data.Options != null) {
                foreach (object obj in p_ItemContent.Controls) {
                    if (obj is ButtonBase btn) {
                        if (btn.Tag is SigItem.ItemData.SOption option) {
                            if (btn is CheckBox cbtn) {
                                option.Selected = cbtn.Checked;
                            }
                            else if (btn is RadioButton rbtn) {
                                option.Selected = rbtn.Checked;
                            }
                            else if (btn is Syncfusion.Windows.Forms.ButtonAdv abtn) {
                                // A push-style ButtonAdv counts as selected only while its state
                                // is Pushed.
                                option.Selected = abtn.State.Equals(Syncfusion.Windows.Forms.ButtonAdvState.Pushed);
                            }
                        }
                    }
                }
            }
            mCurSigItem.Data = data;
        }

        private void b_ClearSig_Click(object sender, EventArgs e) {
            mTablet.Clear();
        }

        /// <summary>
        /// Closing runs GetSignature_FormClosing, which stops the tablet and clears the shared
        /// reference.
        /// </summary>
        private void b_CancelSig_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The signature panel and tablet are created once and reused for later items. Each call
        /// only re-adds the panel, because SigItemReady clears the content panel first.
        /// </summary>
        private void CreateTabletInterface() {
            if (p_Sig == null) {
                p_Sig = new Panel();
                p_Sig.Size = p_ItemContent.Size;
                p_Sig.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                p_Sig.Location = new System.Drawing.Point(0, 0);
                p_Sig.Visible = true;
                mTablet = SigTablet.CreateTabletInterface(p_Sig);
            }
            p_ItemContent.Controls.Add(p_Sig);
        }

        /// <summary>
        /// The monospace font is created on first use and kept for later text boxes. The box fills
        /// the content panel and takes focus so typing goes straight into it.
        /// </summary>
        private void CreateTextInterface() {
            if (sTextBoxFont == null) {
                sTextBoxFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 16);
            }
            TextBox text = new TextBox() {
                Multiline = true,
                Location = new System.Drawing.Point(0, 0),
                Size = p_ItemContent.ClientSize
            };
            p_ItemContent.Controls.Add(text);
            text.Font = sTextBoxFont;
            text.Focus();
        }

        /// <summary>
        /// The vertical layout stacks radio buttons for single selection, or check boxes otherwise.
        /// It starts 5 pixels down and advances by each control's height; each control is 20 pixels
        /// narrower than the panel and preselected from its option.
        /// </summary>
        private void CreateButtonInterface(SigItem.ItemData itemData) {
            if (itemData.VerticalDisplay) {
                int ypos = 5;
                foreach (SigItem.ItemData.SOption o in itemData.Options) {
                    ButtonBase ckBtn;
                    if (itemData.SingleSelection) {
                        ckBtn = new RadioButton() {
                            Checked = o.Selected
                        };
                    }
                    else {
                        ckBtn = new CheckBox() {
                            Checked = o.Selected
                        };
                    }
                    ckBtn.Text = o.Title;
                    ckBtn.Tag = o;
                    ckBtn.Location = new System.Drawing.Point(10, ypos);
                    ckBtn.Width = p_ItemContent.ClientSize.Width - 20;
                    p_ItemContent.Controls.Add(ckBtn);
                    ypos += ckBtn.Height;
                }
            }
            else {
                // The horizontal layout splits the panel width evenly with 5-pixel gaps. For
                // example, a 620-wide panel with 3 options gives (620 - 20) / 3 - 5 = 195 pixels
                // each, at x = 10, 210 and 410.
                int xpos = 10;
                int ypos = 25;
                int height = p_ItemContent.Height - 50;
                int width = (p_ItemContent.Width - 20) / itemData.Options.Count - 5;
                foreach (SigItem.ItemData.SOption o in itemData.Options) {
                    ButtonBase ckBtn;
                    if (itemData.SingleSelection) {
                        Syncfusion.Windows.Forms.ButtonAdv b = new Syncfusion.Windows.Forms.ButtonAdv() {
                            PushButton = true
                        };
                        ckBtn = b;
                        // Single-selection push buttons get a handler that resets the other
                        // buttons, giving radio-like behaviour.
                        b.Click += new EventHandler(unpushRadioButtons);
                    }
                    else {
                        ckBtn = new Syncfusion.Windows.Forms.ButtonAdv() {
                            PushButton = true
                        };
                    }
                    ckBtn.Text = o.Title;
                    ckBtn.Tag = o;
                    ckBtn.Location = new System.Drawing.Point(xpos, ypos);
                    ckBtn.Width = width;
                    ckBtn.Height = height;
                    xpos += width + 5;
                }
            }
        }

        /// <summary>
        /// Resets every other ButtonAdv in the content panel to Normal. The sender's own state is
        /// left untouched.
        /// </summary>
        private void unpushRadioButtons(object sender, EventArgs e) {
            foreach (object obj in p_ItemContent.Controls) {
                if (!obj.Equals(sender)) {
                    if (obj is Syncfusion.Windows.Forms.ButtonAdv btn) {
                        btn.State = Syncfusion.Windows.Forms.ButtonAdvState.Normal;
                    }
                }
            }
        }

        #endregion User interactions

        #region Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetSignature));
            Syncfusion.Windows.Forms.PdfViewer.MessageBoxSettings messageBoxSettings1 = new Syncfusion.Windows.Forms.PdfViewer.MessageBoxSettings();
            Syncfusion.Windows.PdfViewer.PdfViewerPrinterSettings pdfViewerPrinterSettings1 = new Syncfusion.Windows.PdfViewer.PdfViewerPrinterSettings();
            Syncfusion.Windows.Forms.PdfViewer.TextSearchSettings textSearchSettings1 = new Syncfusion.Windows.Forms.PdfViewer.TextSearchSettings();
            this.b_AcceptSig = new System.Windows.Forms.Button();
            this.b_ClearSig = new System.Windows.Forms.Button();
            this.b_CancelSig = new System.Windows.Forms.Button();
            this.p_ItemContent = new System.Windows.Forms.Panel();
            this.l_Status = new System.Windows.Forms.Label();
            this.pdfViewer = new Syncfusion.Windows.Forms.PdfViewer.PdfViewerControl();
            this.SuspendLayout();
            // 
            // b_AcceptSig
            // 
            resources.ApplyResources(this.b_AcceptSig, "b_AcceptSig");
            this.b_AcceptSig.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.b_AcceptSig.Name = "b_AcceptSig";
            this.b_AcceptSig.UseVisualStyleBackColor = false;
            this.b_AcceptSig.Click += new System.EventHandler(this.acceptSignature_Click);
            // 
            // b_ClearSig
            // 
            resources.ApplyResources(this.b_ClearSig, "b_ClearSig");
            this.b_ClearSig.Name = "b_ClearSig";
            this.b_ClearSig.UseVisualStyleBackColor = true;
            this.b_ClearSig.Click += new System.EventHandler(this.b_ClearSig_Click);
            // 
            // b_CancelSig
            // 
            resources.ApplyResources(this.b_CancelSig, "b_CancelSig");
            this.b_CancelSig.Name = "b_CancelSig";
            this.b_CancelSig.UseVisualStyleBackColor = true;
            this.b_CancelSig.Click += new System.EventHandler(this.b_CancelSig_Click);
            // 
            // p_ItemContent
            // 
            resources.ApplyResources(this.p_ItemContent, "p_ItemContent");
            this.p_ItemContent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.p_ItemContent.Name = "p_ItemContent";
            // 
            // l_Status
            // 
            resources.ApplyResources(this.l_Status, "l_Status");
            this.l_Status.Name = "l_Status";
            // 
            // pdfViewer
            // 
            resources.ApplyResources(this.pdfViewer, "pdfViewer");
            this.pdfViewer.CursorMode = Syncfusion.Windows.Forms.PdfViewer.PdfViewerCursorMode.Default;
            this.pdfViewer.EnableContextMenu = true;
            this.pdfViewer.EnableNotificationBar = true;
            this.pdfViewer.HorizontalScrollOffset = 0;
            this.pdfViewer.IsBookmarkEnabled = true;
            this.pdfViewer.IsTextSearchEnabled = true;
            this.pdfViewer.IsTextSelectionEnabled = true;
            messageBoxSettings1.EnableNotification = true;
            this.pdfViewer.MessageBoxSettings = messageBoxSettings1;
            this.pdfViewer.MinimumZoomPercentage = 50;
            this.pdfViewer.Name = "pdfViewer";
            this.pdfViewer.PageBorderThickness = 1;
            pdfViewerPrinterSettings1.PageOrientation = Syncfusion.Windows.PdfViewer.PdfViewerPrintOrientation.Auto;
            pdfViewerPrinterSettings1.PageSize = Syncfusion.Windows.PdfViewer.PdfViewerPrintSize.ActualSize;
            pdfViewerPrinterSettings1.PrintLocation = ((System.Drawing.PointF)(resources.GetObject("pdfViewerPrinterSettings1.PrintLocation")));
            pdfViewerPrinterSettings1.ShowPrintStatusDialog = true;
            this.pdfViewer.PrinterSettings = pdfViewerPrinterSettings1;
            this.pdfViewer.ReferencePath = null;
            this.pdfViewer.ScrollDisplacementValue = 0;
            this.pdfViewer.ShowHorizontalScrollBar = true;
            this.pdfViewer.ShowToolBar = true;
            this.pdfViewer.ShowVerticalScrollBar = true;
            this.pdfViewer.SpaceBetweenPages = 8;
            textSearchSettings1.CurrentInstanceColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(255)))), ((int)(((byte)(171)))), ((int)(((byte)(64)))));
            textSearchSettings1.HighlightAllInstance = true;
            textSearchSettings1.OtherInstanceColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(254)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))));
            this.pdfViewer.TextSearchSettings = textSearchSettings1;
            this.pdfViewer.ThemeName = "Default";
            this.pdfViewer.VerticalScrollOffset = 0;
            this.pdfViewer.VisualStyle = Syncfusion.Windows.Forms.PdfViewer.VisualStyle.Default;
            this.pdfViewer.ZoomMode = Syncfusion.Windows.Forms.PdfViewer.ZoomMode.Default;
            // 
            // GetSignature
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pdfViewer);
            this.Controls.Add(this.l_Status);
            this.Controls.Add(this.p_ItemContent);
            this.Controls.Add(this.b_CancelSig);
            this.Controls.Add(this.b_ClearSig);
            this.Controls.Add(this.b_AcceptSig);
            this.DoubleBuffered = true;
            this.Name = "GetSignature";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GetSignature_FormClosing);
            this.Load += new System.EventHandler(this.GetSignature_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Designer generated code

        #region private variables
        /// <summary>
        /// The one shared window used by the static methods; null when none is open.
        /// </summary>
        private static GetSignature? sSignatureForm = null;

        private IContainer components;

        private SigDocument? mDocument = null;
        private SigDocumentSection? mSection = null;
        private SigTablet? mTablet = null;

        // controls
        private Button b_AcceptSig;
        private Button b_ClearSig;
        private Button b_CancelSig;
        private Panel p_ItemContent;
        private Panel p_Sig;
        private Label l_Status;
        private PdfViewerControl pdfViewer;
        /// <summary>
        /// One-shot timer set by LoadDocument; null once it has fired or been stopped by an update.
        /// </summary>
        private Timer mForceLoadDocTimer;
        /// <summary>
        /// Item currently shown, set by SigItemReady and read back when the accept button is
        /// clicked.
        /// </summary>
        private SigItem? mCurSigItem = null;
        #endregion private variables

        /// <summary>
        /// Font for text boxes, created on first use by CreateTextInterface.
        /// </summary>
        private System.Drawing.Font sTextBoxFont;
    }
}
