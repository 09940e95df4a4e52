/*
 * Shows the logged-in user's quick list of documents in a form, kept as rows of the docsql link
 * table that point at rows in documents. The constructor loads the user's links into lv_Docs, and
 * each item carries two keys: the link row's key (Key) and the document's key (DocKey). Opening
 * fetches the stored bytes by DocKey, writes them to a read-only temp file and hands it to the
 * shell. Documents are added by dragging a PKListItem onto the list or by picking them in the
 * Documents dialog, and both paths go through AddDoc. Removing deletes only the link row by Key,
 * leaving the document itself untouched.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Data;
using HQ.DocumentSup;

namespace HQ
{
    public class DocumentsQuickList : Form
    {
        #region	members
        /// <summary>
        /// Supplies the database connection and the current UserKey for every query this form runs.
        /// </summary>
        private ConnMgr     mConnMgr;
        #endregion

        #region Windows Designer Form
        private System.ComponentModel.IContainer   components;
        private ToolStripContainer                 toolStripContainer1;
        private ListView                           lv_Docs;
        private ColumnHeader                       ch_Name;
        private ColumnHeader                       ch_Descr;
        private ContextMenuStrip                   contextMenuStrip1;
        private ToolStripMenuItem                  mi_Open;
        private ToolStripMenuItem                  mi_Remove;
        private ToolStripSeparator                 toolStripMenuItem1;
        private ToolStripMenuItem                  mi_Add;
        private ToolStripMenuItem                  mi_Edit;
        private ImageList                          imageList1;
        private ColumnHeader                       ch_Rec;

        /// <summary>
        /// InitializeComponent has to run first, because it creates lv_Docs, which the sorter and
        /// LoadData then use.
        /// </summary>
        public DocumentsQuickList(ConnMgr inConnMgr)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;

            new StringSorter( lv_Docs, 0, true );    // initialize the string sorter
            LoadData();
        }

        /// <summary>
        /// The INNER JOIN drops links whose document row is gone, and the LEFT JOIN keeps links
        /// with no receivable, where RecName comes back null and becomes an empty third column.
        /// </summary>
        private void LoadData()
        {
            string              lQuery;
            Query               qt;
            DataTable           tb;

            lQuery =
                // Display the Link table for the logged-in user
                "SELECT docsql.PK_Index, documents.FileName, documents.Descr, " +
                    "documents.PK_Index AS DocKey,documents.Deprecated, Owner, receivables.Descr AS RecName " +
                    "FROM docsql "  +
                        "INNER JOIN documents ON docsql.FK_Documents=documents.PK_Index "  +
                        "LEFT JOIN receivables ON docsql.FK_Receivables=receivables.PK_Index " +
                    "WHERE docsql.FK_Users=@FK_Users "  +
                    "ORDER BY FileName";

            qt = new Query( mConnMgr, lQuery, "docsql", false);
            // Limits the rows to links owned by the logged-in user.
            qt.AddInputParameter( "@FK_Users", mConnMgr.UserKey );

            tb = qt.Run();
            // The query is closed before the loop because the rows are already held in tb.
            qt.Close();

            foreach (DataRow row in tb.Rows)
            {
                QLListItem nli = new QLListItem(row);

                // Deprecated documents stay in the list but are drawn in gray.
                if ( Query.ExtractBool(row, "Deprecated", false) )
                {
                    nli.ForeColor = Color.Gray;
                }


                // Picks the row's icon from its owner kind; an owner value not listed here leaves
                // the item's default image index.
                switch ((PrimaryKey.EOwner)(int) row["Owner"])
                {
                    case PrimaryKey.EOwner.eUnknown:
                        nli.ImageIndex = 0;
                        break;
                    case PrimaryKey.EOwner.eEmployee:
                        nli.ImageIndex = 1;
                        break;
                    case PrimaryKey.EOwner.eClient:
                        nli.ImageIndex = 2;
                        break;
                    case PrimaryKey.EOwner.eContract:
                        nli.ImageIndex = 3;
                        break;
                    case PrimaryKey.EOwner.eSite:
                        nli.ImageIndex = 4;
                        break;
                }

                lv_Docs.Items.Add( nli );
            }
        }

        /// <summary>
        /// Runs only for the first selected item (the list allows a single selection); every step
        /// after that, including the database read, file write and shell launch, sits inside a try
        /// whose empty catch drops any exception.
        /// </summary>
        protected void DoOpen()
        {
            if (lv_Docs.SelectedItems.Count == 0)
            {
                return;
            }

            QLListItem  lvi = (QLListItem) lv_Docs.SelectedItems[0];

            try
            {
                string              query;
                Query               qt;
                DataTable           tb;

                query = "SELECT FileName,FileData "  +
                    "FROM documents WHERE " + PrimaryKey.WhereClause;

                qt = new Query( mConnMgr, query, "documents", false);
                // Uses DocKey, the key of the documents row, not the item's Key, which belongs to
                // the docsql link row.
                lvi.DocKey.AddWhereParms( qt );

                tb = qt.Run();
                qt.Close();
                // Zero rows or more than one row means the document can't be resolved, so nothing
                // is opened.
                if (tb.Rows.Count != 1)
                {	    
                    return;
                }

                DataRow     row = tb.Rows[0];
                if (row.IsNull("FileData"))
                {
                    return;
                }
		
                // extract raw data
                byte[]      bytes = (byte[]) row["FileData"];

                // save into a temp file with temp name
                string      fileName = Path.GetFileName(row["FileName"] as string);
                // Path.GetFileName strips any folder part from the stored name; rejecting empty,
                // "." and ".." keeps the result a plain file name inside the temp directory.
                if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                {
                    return;
                }
                // Two documents with the same FileName map to the same temp path, so opening the
                // second overwrites the first.
                string      tempFilename = Path.GetTempPath() + fileName;
		
                FileInfo



                   file = new FileInfo(tempFilename);
                // A file left by an earlier open was marked read-only, and FileMode.Create can't
                // overwrite it until that attribute is cleared.
                if ( file.Exists )
                {
                    file.Attributes = FileAttributes.Normal;
                }

                // write file
                FileStream      stream = new FileStream(tempFilename,FileMode.Create);
                stream.Write(bytes,0,bytes.Length);
                stream.Seek(0,SeekOrigin.Begin);	    
                stream.Close();

                // make it read-only
                file.Attributes = FileAttributes.ReadOnly;

                // Open application to view document
                Process.Start( new ProcessStartInfo( file.FullName ) { UseShellExecute = true } );
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes the selected link only after the user confirms; the dialog offers just Yes and
        /// No, so anything other than No goes ahead.
        /// </summary>
        private void DoRemove()
        {
            if (lv_Docs.SelectedItems.Count == 0)
            {
                return;
            }

            QLListItem      item = (QLListItem) lv_Docs.SelectedItems[0];

            if ( MessageBox.Show( this, 
                DocumentLocalization.s_RemoveQL,
                DocumentLocalization.s_RemoveConfTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question ) == DialogResult.No ) 
            {
                return;
            }

            string              q;
            NonQuery            qt;
			
            q = "DELETE FROM docsql WHERE " + PrimaryKey.WhereClause;

            qt = new NonQuery( mConnMgr, q );
            // item.Key is the docsql row key, so only the link is deleted and the documents row
            // stays.
            item.Key.AddWhereParms( qt );
            qt.Run();
            qt.Close();

            // The item is removed locally after the delete, so the list doesn't have to be
            // reloaded.
            lv_Docs.Items.Remove( item );
        }

        private void lv_Docs_DoubleClick(object sender, EventArgs e)
        {
            DoOpen();
        }

        /// <summary>
        /// lvi comes from another document list, so its Key is a documents key. The document's
        /// FK_Receivables is copied into the new link, and recKey stays null when the document row
        /// is missing or has no receivable.
        /// </summary>
        private void AddDoc( PKListItem lvi )
        {
            string          query = "SELECT FK_Receivables FROM documents WHERE " + PrimaryKey.WhereClause;
            Query           qt;
            DataTable       tb;
            NonQuery        nqt;
            PrimaryKey      recKey = null;

            qt = new Query( mConnMgr, query, "documents", false );
            lvi.Key.AddWhereParms( qt );

            tb = qt.Run();
            qt.Close();
            if (tb.Rows.Count == 1)
            {
                DataRow     row = tb.Rows[0];
                if (!row.IsNull("FK_Receivables"))
                {
                    recKey = new PrimaryKey( row, "FK_Receivables", PrimaryKey.EOwner.eUnknown );
                }
            }

            query = "INSERT INTO docsql SET FK_Documents=@FK_Documents, FK_Users=@FK_Users, " +
                "FK_Receivables=@FK_Receivables";

            nqt = new NonQuery( mConnMgr, query );
            nqt.AddInputParameter( "@FK_Documents", lvi.Key );
            nqt.AddInputParameter( "@FK_Users", mConnMgr.UserKey );
            nqt.AddInputParameter( "@FK_Receivables", recKey );
            // Run("docsql") returns the key of the inserted link row, which becomes the new item's
            // Key.
            PrimaryKey key = (PrimaryKey) nqt.Run( "docsql" );
            nqt.Close();

            // The new item gets only name and description, so its receivable column stays blank
            // until the list is loaded again.
            QLListItem newLvi = new QLListItem( key, lvi );
            lv_Docs.Items.Add( newLvi );
        }

        private void lv_Docs_DragDrop(object sender, DragEventArgs e)
        {
            // GetData gives null when the dragged data holds no PKListItem, and the null check
            // ends the drop there.
            PKListItem      lvi = (PKListItem) e.Data.GetData( typeof( PKListItem )); 

            if (lvi == null)
            {
                return;
            }

            AddDoc( lvi );
        }

        private void lv_Docs_DragEnter(object sender, DragEventArgs e)
        {
            // Without setting Copy the effect stays None, and the list won't accept the drop.
            if ( e.Data.GetDataPresent( typeof( PKListItem )))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void mi_Open_Click(object sender, EventArgs e)
        {
            DoOpen();
        }

        private void mi_Remove_Click(object sender, EventArgs e)
        {
            DoRemove();
        }

        /// <summary>
        /// Opens the document browser in selection mode; any result other than Cancel adds each
        /// selected document through AddDoc.
        /// </summary>
        private void Mi_Add_Click(object sender, EventArgs e)
        {
            Documents       dlg = new Documents(mConnMgr);

            dlg.AllowSelect = true;
            if ( dlg.ShowDialog( this ) == DialogResult.Cancel )
            {
                return;
            }

            foreach (PKListItem item in dlg.SelectedDocuments)
            {
                AddDoc( item );
            }
        }

        private void Mi_Edit_Click(object sender, EventArgs e)
        {

        }
        #region Disposal

        /// <summary>
        /// Disposes the designer's components container along with the form.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if ( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion
        #region Component Designer generated code

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentsQuickList));
            toolStripContainer1 = new ToolStripContainer();
            lv_Docs = new ListView();
            ch_Name = new ColumnHeader();
            ch_Descr = new ColumnHeader();
            ch_Rec = new ColumnHeader();
            contextMenuStrip1 = new ContextMenuStrip(components);
            mi_Open = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            mi_Add = new ToolStripMenuItem();
            mi_Edit = new ToolStripMenuItem();
            mi_Remove = new ToolStripMenuItem();
            imageList1 = new ImageList(components);
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            toolStripContainer1.ContentPanel.Controls.Add(lv_Docs);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            // 
            // lv_Docs
            // 
            resources.ApplyResources(lv_Docs, "lv_Docs");
            lv_Docs.AllowDrop = true;
            lv_Docs.Columns.AddRange(new ColumnHeader[] { ch_Name, ch_Descr, ch_Rec });
            lv_Docs.ContextMenuStrip = contextMenuStrip1;
            lv_Docs.FullRowSelect = true;
            lv_Docs.GridLines = true;
            lv_Docs.MultiSelect = false;
            lv_Docs.Name = "lv_Docs";
            lv_Docs.SmallImageList = imageList1;
            lv_Docs.UseCompatibleStateImageBehavior = false;
            lv_Docs.View = View.Details;
            lv_Docs.DragDrop += lv_Docs_DragDrop;
            lv_Docs.DragEnter += lv_Docs_DragEnter;
            lv_Docs.DoubleClick += lv_Docs_DoubleClick;
            // 
            // ch_Name
            // 
            resources.ApplyResources(ch_Name, "ch_Name");
            // 
            // ch_Descr
            // 
            resources.ApplyResources(ch_Descr, "ch_Descr");
            // 
            // ch_Rec
            // 
            resources.ApplyResources(ch_Rec, "ch_Rec");
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { mi_Open, toolStripMenuItem1, mi_Add, mi_Edit, mi_Remove });
            contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // mi_Open
            // 
            resources.ApplyResources(mi_Open, "mi_Open");
            mi_Open.Name = "mi_Open";
            mi_Open.Click += mi_Open_Click;
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // mi_Add
            // 
            resources.ApplyResources(mi_Add, "mi_Add");
            mi_Add.Name = "mi_Add";
            mi_Add.Click += Mi_Add_Click;
            // 
            // mi_Edit
            // 
            resources.ApplyResources(mi_Edit, "mi_Edit");
            mi_Edit.Name = "mi_Edit";
            mi_Edit.Click += Mi_Edit_Click;
            // 
            // mi_Remove
            // 
            resources.ApplyResources(mi_Remove, "mi_Remove");
            mi_Remove.Name = "mi_Remove";
            mi_Remove.Click += mi_Remove_Click;
            // 
            // imageList1
            // 
            imageList1.ColorDepth = ColorDepth.Depth8Bit;
            imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            imageList1.TransparentColor = Color.Transparent;
            imageList1.Images.SetKeyName(0, "report.png");
            imageList1.Images.SetKeyName(1, "user.png");
            imageList1.Images.SetKeyName(2, "client.png");
            imageList1.Images.SetKeyName(3, "proposal.png");
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(toolStripContainer1);
            Name = "DocumentsQuickList";
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion
        #endregion

        /// <summary>
        /// List item for one link row: the base Key holds the docsql key, and DocKey holds the
        /// documents key used to fetch the file.
        /// </summary>
        private class QLListItem : PKListItem
        {
            private PrimaryKey  mDocKey;

            /// <summary>
            /// Fills the columns with file name, description and receivable name (blank when null)
            /// from a LoadData row, and reads DocKey from the DocKey column.
            /// </summary>
            public QLListItem( DataRow inRow ) : base( inRow, new string[] {(inRow["FileName"] as string), (inRow["Descr"] as string), 
                ( inRow.IsNull("RecName") ? "" : (inRow["RecName"] as string) ) })
            {
                mDocKey = new PrimaryKey( inRow, "DocKey", PrimaryKey.EOwner.eUnknown );
            }

            /// <summary>
            /// Builds an item for a just-inserted link, copying the text of the first two columns
            /// from the dropped or selected document item and taking its Key as DocKey.
            /// </summary>
            public QLListItem( PrimaryKey inKey, PKListItem inDocItem )
				: base( inKey, new string[] { inDocItem.Text, inDocItem.SubItems[1].Text } )
            {
                mDocKey = inDocItem.Key;
            }

            public PrimaryKey DocKey
            {
                get { return mDocKey; }
            }
        }
    }
}
