/*
 * Runs a modal dialog for editing a post order's name, comment text and optional attached file.
 * The constructor takes a connection manager and a PO, and LoadData copies the PO into the
 * controls. Attaching only remembers a local file in mFile, and DoSave writes the text boxes and
 * that file back onto the PO before closing with OK, so the caller reads the result through
 * PostOrder. Save File fetches the stored bytes from the post_orders table by the PO's primary key
 * and writes them to a path the user picks. The nested PO class holds the record and flags whether
 * it is new, changed or deleted.
 */
namespace HQ {
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;

    public class EditPostOrder : Form {
        /// <summary>
        /// The record being edited. When the caller passes a PO, DoSave changes that same object,
        /// because PO is a class and the reference is shared.
        /// </summary>
        private PO mPO;
        /// <summary>
        /// Used only by b_SaveFile_Click to query the stored file.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// A file chosen for attaching, held here until DoSave copies it onto mPO.File. Null means
        /// no local file is pending.
        /// </summary>
        private FileInfo mFile;
        private TextBox t_Name;
        private Label label3;
        private TextBox t_PostOrder;
        private Label label1;
        private Button b_Cancel;
        private Button b_Save;
        private Button b_AttachFile;
        private Button b_SaveFile;
        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;
        private Label l_Filename;
        private Container components = null;

        public EditPostOrder(ConnMgr inConnMgr, PO inPO) {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            mPO = inPO;
            // A null input becomes a blank PO with a null key, so New reports true.
            if (mPO == null) mPO = new PO(null, "", "", false, null);

            mConnMgr = inConnMgr;


            if (mPO == null) PrepareForNew();
            else LoadData();
        }

        /// <summary>
        /// Callers read this after the dialog returns OK to get the edited record.
        /// </summary>
        public PO PostOrder {
            get {
                return mPO;
            }
        }

        /// <summary>
        /// The stored-file download button is disabled because a blank PO has nothing in the
        /// database.
        /// </summary>
        protected void PrepareForNew() {
            b_SaveFile.Enabled = false;
            b_AttachFile.Enabled = true;
            mPO = new PO(null, "", "", false, null);

            SetupFilename();
        }

        /// <summary>
        /// Picks one name to show, in priority order: pending local file, then stored file name,
        /// then the PO's own File. For example, with stored "a.pdf" and a newly attached "b.pdf",
        /// the label shows "b.pdf".
        /// </summary>
        protected void SetupFilename() {
            if (mPO == null)
                l_Filename.Text = "";
            else if (mFile != null)
                l_Filename.Text = mFile.Name;
            else if (mPO.HasFile)
                l_Filename.Text = mPO.FileName;
            else if (mPO.HasNewFile)
                l_Filename.Text = mPO.File.Name;
            else
                l_Filename.Text = "";
        }

        protected void LoadData() {
            t_Name.Text = mPO.Name;
            t_PostOrder.Text = mPO.Comments;

            // Download is offered only when the database already holds a file for this record.
            b_SaveFile.Enabled = mPO.HasFile;
            b_AttachFile.Enabled = true;

            // For a new or changed PO, an earlier unsaved attachment is carried into mFile so
            // DoSave does not overwrite it with null. For an unchanged record, mFile stays null.
            if (mPO.New || mPO.Changed) mFile = mPO.File;

            SetupFilename();
        }
        /// <summary>
        /// Each setter marks the PO changed, so saving always flags it changed even when nothing
        /// was edited. File is replaced by mFile, which may be null.
        /// </summary>
        protected void DoSave() {
            mPO.Name = t_Name.Text;
            mPO.Comments = t_PostOrder.Text;
            mPO.File = mFile;

            DialogResult = DialogResult.OK;
            Close();
        }


        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Texts, layout and dialog settings come from the form's resource file via ApplyResources.
        /// The Cancel button closes the form with DialogResult.Cancel and skips DoSave.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditPostOrder));
            t_Name = new TextBox();
            label3 = new Label();
            t_PostOrder = new TextBox();
            label1 = new Label();
            b_AttachFile = new Button();
            b_Cancel = new Button();
            b_Save = new Button();
            b_SaveFile = new Button();
            openFileDialog1 = new OpenFileDialog();
            saveFileDialog1 = new SaveFileDialog();
            l_Filename = new Label();
            SuspendLayout();
            //
            // t_Name
            //
            resources.ApplyResources(t_Name, "t_Name");
            t_Name.Name = "t_Name";
            //
            // label3
            //
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            //
            // t_PostOrder
            //
            t_PostOrder.AcceptsReturn = true;
            t_PostOrder.AcceptsTab = true;
            resources.ApplyResources(t_PostOrder, "t_PostOrder");
            t_PostOrder.Name = "t_PostOrder";
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            //
            // b_AttachFile
            //
            resources.ApplyResources(b_AttachFile, "b_AttachFile");
            b_AttachFile.Name = "b_AttachFile";
            b_AttachFile.Click += new EventHandler(b_AttachFile_Click);
            //
            // b_Cancel
            //
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            //
            // b_Save
            //
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += new EventHandler(b_Save_Click);
            //
            // b_SaveFile
            //
            resources.ApplyResources(b_SaveFile, "b_SaveFile");
            b_SaveFile.Name = "b_SaveFile";
            b_SaveFile.Click += new EventHandler(b_SaveFile_Click);
            //
            // openFileDialog1
            //
            resources.ApplyResources(openFileDialog1, "openFileDialog1");
            //
            // saveFileDialog1
            //
            resources.ApplyResources(saveFileDialog1, "saveFileDialog1");
            //
            // l_Filename
            //
            resources.ApplyResources(l_Filename, "l_Filename");
            l_Filename.Name = "l_Filename";
            //
            // EditPostOrder
            //
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            Controls.Add(l_Filename);
            Controls.Add(b_SaveFile);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(b_AttachFile);
            Controls.Add(t_PostOrder);
            Controls.Add(t_Name);
            Controls.Add(label1);
            Controls.Add(label3);
            Name = "EditPostOrder";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion


        private void b_SaveFile_Click(object sender, EventArgs e) {
            // Nothing to download unless a stored file exists.
            if (mPO == null || !mPO.HasFile) return;

            if (mPO.FileName != null) saveFileDialog1.FileName = mPO.FileName;

            if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel) return;


            // The WHERE text comes from PrimaryKey, and its parameter values are added from this
            // PO's key on the next step.
            string SQL = @"SELECT File FROM post_orders WHERE " + PrimaryKey.WhereClause;

            Query Q = new(mConnMgr, SQL, "post_orders", false);
            mPO.Key.AddWhereParms(Q);

            System.Data.DataTable Table = Q.Run();
            Q.Close();

            // Only the first returned row is read.
            System.Data.DataRow Row = Table.Rows[0];

            try {
                byte[] bytes = (byte[])Row["File"];
                // Opens the path chosen in the save dialog for writing.
                Stream stream = saveFileDialog1.OpenFile();
                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
            } catch (Exception ex) {
                // Stream and cast failures are reported to the user instead of propagating.
                _ = MessageBox.Show("Could not save file.\n\n" + ex.Message, "Error Saving File");
                return;
            }

        }

        private void b_AttachFile_Click(object sender, EventArgs e) {

            if (openFileDialog1.ShowDialog(this) == DialogResult.Cancel) return;

            // Only records the choice. The file's contents are not read here.
            mFile = new FileInfo(openFileDialog1.FileName);
            SetupFilename();
        }

        private void b_Save_Click(object sender, EventArgs e) {
            DoSave();
            DialogResult = DialogResult.OK;
            Close();
        }

        public class PO {
            private PrimaryKey mKey;
            private string mName;
            private string mComments;
            private FileInfo mFile;
            private string mFileName;
            private bool mHasFile = false;
            private bool mChanged = false;
            private bool mDeleted = false;

            private ListViewItem mLVI = null;

            /// <summary>
            /// Built from loaded data: only the stored-file flag and name are kept, mFile starts
            /// null, and the record starts unchanged.
            /// </summary>
            public PO(PrimaryKey inKey, string inName, string inComments, bool inHasFile, string inFileName) {
                mKey = inKey;
                mComments = inComments;
                mName = inName;
                mFile = null;
                mFileName = inFileName;
                mHasFile = inHasFile;
                mChanged = false;
                mDeleted = false;

                mLVI = null;
            }

            /// <summary>
            /// Copies all state except the list item, so the copy is not tied to the original's
            /// list row.
            /// </summary>
            public PO(PO inPO) {
                mKey = inPO.mKey;
                mName = inPO.mName;
                mComments = inPO.mComments;
                mFile = inPO.mFile;
                mFileName = inPO.mFileName;
                mHasFile = inPO.mHasFile;
                mChanged = inPO.mChanged;
                mDeleted = inPO.mDeleted;
                mLVI = null;
            }




            public PrimaryKey Key {
                get {
                    return mKey;
                }
                // Assigning a key clears Changed, so the record then counts as saved and no longer
                // new.
                set {
                    mKey = value;
                    mChanged = false;
                }
            }

            public bool New {
                get {
                    return mKey == null;
                }
            }

            public bool Changed {
                get {
                    return mChanged;
                }
            }

            public bool Deleted {
                get {
                    return mDeleted;
                }
            }

            public string Name {
                get {
                    return mName;
                }
                set {
                    mName = value;
                    mChanged = true;
                }
            }

            public string Comments {
                get {
                    return mComments;
                }
                set {
                    mComments = value;
                    mChanged = true;
                }
            }


            public FileInfo File {
                get {
                    return mFile;
                }
                set {
                    // Marks the record changed even when set to null.
                    mFile = value;
                    mChanged = true;
                }
            }

            public string FileName {
                get {
                    return mFileName;
                }
            }

            /// <summary>
            /// Reflects the stored file as given at construction. It is independent of HasNewFile,
            /// which means a local file is pending.
            /// </summary>
            public bool HasFile {
                get {
                    return mHasFile;
                }
            }

            public bool HasNewFile {
                get {
                    return mFile != null;
                }
            }

            /// <summary>
            /// Flags the record for deletion and drops its list item link.
            /// </summary>
            public void Delete() {
                mDeleted = true;
                mLVI = null;
            }

            /// <summary>
            /// Clears the change flag without touching the key.
            /// </summary>
            public void Updated() {
                mChanged = false;
            }

            public ListViewItem LVI {
                get {
                    return mLVI;
                }
                set {
                    mLVI = value;
                }
            }

        }
    }
}
