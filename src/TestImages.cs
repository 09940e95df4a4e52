/*
 * Shows the files attached to one test series, loaded from the testfiles table by the series key
 * or copied from a list supplied by the caller. Each file is wrapped in a FileListItem that shares
 * the form's temporary file collection. Selecting an item previews its image, and View opens a
 * temporary copy with the shell. Save and Cancel both delete the temporary files before closing,
 * and GetFiles hands the current items back to the caller.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	public class TestImages : System.Windows.Forms.Form
	{
		private ConnMgr					mConnMgr;
		private System.Boolean			mLocked;

		/// <summary>
		/// May be null. In that case, when no file list is passed either, the dialog starts empty.
		/// </summary>
		private PrimaryKey				mTestSeriesKey;
		/// <summary>
		/// One collection shared by every item on the form, so all temporary copies can be deleted
		/// together when the dialog closes.
		/// </summary>
		private TempFileCollection		mTempFiles;

		private System.Windows.Forms.ListView lv_Files;
		private System.Windows.Forms.ColumnHeader ch_Descr;
		private System.Windows.Forms.ColumnHeader ch_Filename;
		private System.Windows.Forms.Button b_AddFile;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button b_ViewFile;
		private System.Windows.Forms.PictureBox pb_Image;
		private System.Windows.Forms.ColumnHeader ch_Date;
		private System.ComponentModel.Container components;

		public TestImages(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, ArrayList inFileList, System.Boolean inLocked)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			mConnMgr = inConnMgr;
			mLocked = inLocked;

			mTestSeriesKey = inTestSeriesKey;

			// Temporary files go in the current directory. With keepFiles set to false, Delete
			// removes every file added to the collection.
			mTempFiles = new TempFileCollection( ".", false );

			if (inFileList == null)
			{
				if (mTestSeriesKey != null)
					LoadData();
			}
			else
				PrepareList( inFileList );
		}

		//**************************************************************
		protected void LoadData()
		{
			// The key is bound through AddWhereParms, not placed in the query text.
			string query = "SELECT " + PrimaryKey.KeyFields + ",Descr,Filename,FileDate FROM testfiles WHERE FK_TestSeries=@FK_TestSeries";

			Query sql = new Query(mConnMgr, query, "testfiles");
			mTestSeriesKey.AddWhereParms(sql, "@FK_TestSeries");
			DataTable ds = sql.Run();
			sql.Close();

			foreach(DataRow row in ds.Rows)
			{
				FileListItem lvi = new FileListItem(row, mTempFiles);
				this.lv_Files.Items.Add(lvi);
			}
		}

		//**************************************************************
		protected void PrepareList(ArrayList inFileList)
		{
			// Each caller item is rebuilt into a new FileListItem tied to this form's temp
			// collection, so temporary copies are cleaned up with this dialog.
			foreach (FileListItem fli in inFileList)
				this.lv_Files.Items.Add( new FileListItem( fli, mTempFiles ) );
		}

		//**************************************************************
		public void GetFiles(ref ArrayList outFiles)
		{
			// Reuses the caller's list when one is given, clearing it first. Otherwise it
			// allocates one sized to the item count.
			if (outFiles == null)
				outFiles = new System.Collections.ArrayList(this.lv_Files.Items.Count);
			else
				outFiles.Clear();

			// The items added are the same objects shown in the list, not copies.
			foreach(FileListItem fli in this.lv_Files.Items)
				outFiles.Add(fli);
		}

		//**************************************************************
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

	#region Windows Form
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestImages));
			this.lv_Files = new System.Windows.Forms.ListView();
			this.ch_Date = new System.Windows.Forms.ColumnHeader();
			this.ch_Descr = new System.Windows.Forms.ColumnHeader();
			this.ch_Filename = new System.Windows.Forms.ColumnHeader();
			this.pb_Image = new System.Windows.Forms.PictureBox();
			this.b_AddFile = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.b_ViewFile = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pb_Image)).BeginInit();
			this.SuspendLayout();
			// 
			// lv_Files
			// 
			resources.ApplyResources(this.lv_Files, "lv_Files");
			this.lv_Files.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Date,
            this.ch_Descr,
            this.ch_Filename});
			this.lv_Files.FullRowSelect = true;
			this.lv_Files.MultiSelect = false;
			this.lv_Files.Name = "lv_Files";
			this.lv_Files.UseCompatibleStateImageBehavior = false;
			this.lv_Files.View = System.Windows.Forms.View.Details;
			this.lv_Files.SelectedIndexChanged += new System.EventHandler(this.lv_Files_SelectedIndexChanged);
			// 
			// ch_Date
			// 
			resources.ApplyResources(this.ch_Date, "ch_Date");
			// 
			// ch_Descr
			// 
			resources.ApplyResources(this.ch_Descr, "ch_Descr");
			// 
			// ch_Filename
			// 
			resources.ApplyResources(this.ch_Filename, "ch_Filename");
			// 
			// pb_Image
			// 
			resources.ApplyResources(this.pb_Image, "pb_Image");
			this.pb_Image.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pb_Image.Name = "pb_Image";
			this.pb_Image.TabStop = false;
			// 
			// b_AddFile
			// 
			resources.ApplyResources(this.b_AddFile, "b_AddFile");
			this.b_AddFile.Name = "b_AddFile";
			this.b_AddFile.Click += new System.EventHandler(this.b_AddFile_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// openFileDialog1
			// 
			resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
			this.openFileDialog1.ReadOnlyChecked = true;
			// 
			// b_ViewFile
			// 
			resources.ApplyResources(this.b_ViewFile, "b_ViewFile");
			this.b_ViewFile.Name = "b_ViewFile";
			this.b_ViewFile.Click += new System.EventHandler(this.b_ViewFile_Click);
			// 
			// TestImages
			// 
			resources.ApplyResources(this, "$this");
			this.AcceptButton = this.b_Save;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_ViewFile);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_AddFile);
			this.Controls.Add(this.pb_Image);
			this.Controls.Add(this.lv_Files);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TestImages";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pb_Image)).EndInit();
			this.ResumeLayout(false);

		}
	#endregion

		//**************************************************************
		private void b_AddFile_Click(object sender, System.EventArgs e)
		{
			if (this.openFileDialog1.ShowDialog(this) == DialogResult.Cancel)
				return;

			foreach (string name in this.openFileDialog1.FileNames)
			{
				GetComment getComment = new GetComment(	GetComment.EButtonStyle.eOKCancel,
																"Description for File",
																"Enter a brief description for the file " + name,
																null, null );
				// Cancelling the description skips only that file; later selected files still
				// prompt.
				if (getComment.ShowDialog( this ) == DialogResult.Cancel)
					continue;

				FileListItem fli = new FileListItem( new FileInfo( name ), getComment.Comment, mTempFiles );
				this.lv_Files.Items.Add( fli );
			}
		}

		//**************************************************************
		protected FileListItem SelectedItem
		{
			get
			{
				if (this.lv_Files.SelectedItems.Count == 0)
					return null;

				return (FileListItem)this.lv_Files.SelectedItems[0];
			}
		}

		//**************************************************************
		private void lv_Files_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			FileListItem fli = this.SelectedItem;
			// Clearing the selection also clears the preview.
			if (fli != null)
				this.pb_Image.Image = fli.GetImage( mConnMgr );
			else
				this.pb_Image.Image = null;
		}

		//**************************************************************
		private void b_ViewFile_Click(object sender, System.EventArgs e)
		{
			try
			{
				FileListItem fli = this.SelectedItem;
				if (fli == null)
					return;

				FileInfo file = fli.GetTempFile( mConnMgr );
				if (file == null)
					return;

				// UseShellExecute lets the operating system open the file with its associated
				// program. Any exception here is swallowed, so a failure to open shows nothing.
				Process.Start( new ProcessStartInfo( file.FullName ) { UseShellExecute = true } );
			}
			catch {}
		}

		//**************************************************************
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Temp files are deleted on Save as well as Cancel, so none outlive the dialog along
			// either path.
			mTempFiles.Delete();

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		//**************************************************************
		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			mTempFiles.Delete();

			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
