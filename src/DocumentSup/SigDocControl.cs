/*
 * Shows one signing document as a list entry with its name, one child control per section, and
 * print, save and delete buttons. It subscribes to the document's events, disabling those buttons
 * when signing starts and enabling them when it completes. Sign, cancel, print, save, delete and
 * reload requests are forwarded to the owning SigDocuments. Marking this control active highlights
 * it and registers it with the owner. Choosing a section makes its document active first, and
 * deactivating the document clears the section.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
    public class SigDocControl : UserControl
    {
        public SigDocControl(SigDocuments inSigDocuments, SigDocument inDocument) {
            InitializeComponent();
            mSigDocuments = inSigDocuments;
            mDocument = inDocument;
            mDocument.ListenToEvents(this);
            UpdateUI();
        }

        /// <summary>
        /// Runs when the parent changes. Each section control is inserted into p_Sections, and the
        /// panel grows to the lowest section bottom, never below its starting height. The control's
        /// own height then follows, with a 5-pixel margin.
        /// </summary>
        private void LoadSections() {
            int secYs = p_Sections.Height;
            foreach (SigDocumentSection sec in mDocument.Sections) {
                SigSecControl section = new SigSecControl(this, sec);
                section.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                PanelHelper.InsertNewControl(section, p_Sections, false, true);
                if (section.Location.Y + section.Height > secYs) {
                    secYs = section.Location.Y + section.Height;
                }
                section.Visible = true;
            }
            p_Sections.Height = secYs;
            this.Height = p_Sections.Height + p_Sections.Location.Y + 5;
        }

        private void SigDocControl_ParentChanged(object sender, EventArgs e) {
            LoadSections();
        }

        public SigDocument? Document {
            get { return mDocument; }
        }

        /// <summary>
        /// Delete and save start disabled; print keeps its designed state until a start or complete
        /// event arrives.
        /// </summary>
        private void UpdateUI() {
            l_DocName.Text = mDocument.DocumentName;
            b_Delete.Enabled = false;
            b_Save.Enabled = false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ActiveDocument {
            // Activating sets a light cyan background and tells the owner, but only if the owner
            // isn't already pointing at this control. Deactivating resets the background to white
            // and clears the active section.
            set {
                if (value) {
                    this.BackColor = Color.FromArgb(221, 255, 255);
                    if (mSigDocuments.ActiveDocument != this)
                        mSigDocuments.ActiveDocument = this;
                }
                else {
                    this.BackColor = Color.White;
                    ActiveSection = null;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SigSecControl? ActiveSection
        {
            get { return mActiveSection; }
            // Setting a section first makes this document active, then moves the highlight: the
            // old section is switched off before the new one is switched on. Setting null just
            // clears the highlight.
            set {
                if (value != null) {
                    ActiveDocument = true;
                }
                if (mActiveSection != null) {
                    mActiveSection.ActiveSection = false;
                }
                mActiveSection = value;
                if (mActiveSection != null) {
                    mActiveSection.ActiveSection = true;
                }
            }
        }

        /// <summary>
        /// Exposes the section currently being signed, as tracked by the owner.
        /// </summary>
        public SigDocumentSection? SigningSection
        {
            get { return mSigDocuments.SigningSection; }
        }

        #region ISigDocumentEventReceiver implementation
        public void SigDocumentStarted(SigDocument inDocument)
        {
            b_Delete.Enabled = false;
            b_Print.Enabled = false;
            b_Save.Enabled = false;
        }
        public void SigDocumentComplete(SigDocument inDocument)
        {
            b_Delete.Enabled = true;
            b_Print.Enabled = true;
            b_Save.Enabled = true;
        }

        #endregion

        public void Sign(SigSecControl inSection)
        {
            mSigDocuments.Sign(this, inSection);
        }

        public void Cancel(SigSecControl inSection)
        {
            mSigDocuments.Cancel(this, inSection);
        }

        private void b_Print_Click(object sender, EventArgs e)
        {
            mSigDocuments.Print(Document);
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            mSigDocuments.Save(Document);
        }

        private void b_Delete_Click(object sender, EventArgs e)
        {
            mSigDocuments.Delete(Document);
        }

        private void SigDocControl_Click(object sender, EventArgs e)
        {
            ActiveDocument = true;
        }

        /// <summary>
        /// Clicking the name also asks the owner to reload this document.
        /// </summary>
        private void l_DocName_Click(object sender, EventArgs e)
        {
            ActiveDocument = true;
            mSigDocuments.ReloadDocument(mDocument);
        }

        private void pb_Complete_Click(object sender, EventArgs e) {
            ActiveDocument = true;
        }

        private void SigDocControl_Load(object sender, EventArgs e)
        {

        }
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
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SigDocControl));
            this.l_DocName = new System.Windows.Forms.Label();
            this.p_Sections = new System.Windows.Forms.Panel();
            this.b_Save = new System.Windows.Forms.Button();
            this.pb_Complete = new System.Windows.Forms.PictureBox();
            this.b_Print = new System.Windows.Forms.Button();
            this.b_Delete = new System.Windows.Forms.Button();
            this.il_Status = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pb_Complete)).BeginInit();
            this.SuspendLayout();
            // 
            // l_DocName
            // 
            resources.ApplyResources(this.l_DocName, "l_DocName");
            this.l_DocName.Name = "l_DocName";
            this.l_DocName.Click += new System.EventHandler(this.l_DocName_Click);
            // 
            // p_Sections
            // 
            resources.ApplyResources(this.p_Sections, "p_Sections");
            this.p_Sections.Name = "p_Sections";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.BackColor = System.Drawing.SystemColors.Control;
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = false;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // pb_Complete
            // 
            resources.ApplyResources(this.pb_Complete, "pb_Complete");
            this.pb_Complete.Image = global::HQ.Properties.Resources.assign;
            this.pb_Complete.Name = "pb_Complete";
            this.pb_Complete.TabStop = false;
            this.pb_Complete.Click += new System.EventHandler(this.pb_Complete_Click);
            // 
            // b_Print
            // 
            resources.ApplyResources(this.b_Print, "b_Print");
            this.b_Print.BackColor = System.Drawing.SystemColors.Control;
            this.b_Print.Name = "b_Print";
            this.b_Print.UseVisualStyleBackColor = false;
            this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
            // 
            // b_Delete
            // 
            resources.ApplyResources(this.b_Delete, "b_Delete");
            this.b_Delete.BackColor = System.Drawing.SystemColors.Control;
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.UseVisualStyleBackColor = false;
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // il_Status
            // 
            this.il_Status.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Status.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Status.ImageStream")));
            this.il_Status.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Status.Images.SetKeyName(0, "arrow.png");
            this.il_Status.Images.SetKeyName(1, "addhotlist.png");
            this.il_Status.Images.SetKeyName(2, "checklist.png");
            this.il_Status.Images.SetKeyName(3, "confirm.png");
            // 
            // SigDocControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.p_Sections);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.pb_Complete);
            this.Controls.Add(this.b_Print);
            this.Controls.Add(this.l_DocName);
            this.Name = "SigDocControl";
            this.Load += new System.EventHandler(this.SigDocControl_Load);
            this.Click += new System.EventHandler(this.SigDocControl_Click);
            this.ParentChanged += new System.EventHandler(this.SigDocControl_ParentChanged);
            ((System.ComponentModel.ISupportInitialize)(this.pb_Complete)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Component Designer generated code

        #endregion Designer generated code

        #region private variables
        /// <summary>
        /// Owner that holds the active document and carries out sign, cancel, print, save, delete
        /// and reload.
        /// </summary>
        private SigDocuments mSigDocuments;
        private SigDocument mDocument;
        private SigSecControl? mActiveSection = null;

        // controls
        private System.ComponentModel.IContainer components;
        private Label l_DocName;
        private Button b_Print;
        private PictureBox pb_Complete;
        private Button b_Save;
        private Panel p_Sections;
        private Button b_Delete;
        private ImageList il_Status;
        #endregion private variables
    }
}
