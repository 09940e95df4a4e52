/*
 * A modal dialog that shows the server's current client version, its download URL and the minimum
 * client version, all read through a ConnMgr. Edits to the text boxes set change flags, and the
 * Upload button records a local file to send. On Save, the cached current-version entry is updated
 * and the hq table rows are written. A selected file is uploaded with the current-version row;
 * otherwise that row is written only if its value or URL changed. The minimum-version row is
 * written only if it changed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace HQ
{
	/// <summary>
	/// Summary description for ServerSettings.
	/// </summary>
	public class ServerSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_CurVersion;
		private System.Windows.Forms.Button b_Upload;
		private System.Windows.Forms.TextBox t_MinVersion;
		private System.Windows.Forms.Label label2;
		private OpenFileDialog openFileDialog1;
		/// <summary>
		/// Supplied by the caller; used both to read the initial values and to run every update
		/// query.
		/// </summary>
		private ConnMgr		mConnMgr;
		/// <summary>
		/// Stays null until a file is picked; a non-null value makes Save upload its bytes.
		/// </summary>
		private FileInfo	mFileToUpload			= null;
		/// <summary>
		/// Set by edits to either the current-version box or the URL box, since both are stored in
		/// the same row.
		/// </summary>
		private bool		mCurVersionChanged		= false;
		private bool		mMinVersionChanged		= false;
		private System.Windows.Forms.Label l_Filename;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_DownloadURL;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ServerSettings( 
			ConnMgr				inConnMgr )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Setting Text here fires the TextChanged handlers wired in InitializeComponent, so
			// the flags are reset afterwards.
			mConnMgr						= inConnMgr;
			t_CurVersion.Text				= mConnMgr.GetServerValue( "HQ2CLIENT_CURVERSION", null, false );
			t_DownloadURL.Text				= mConnMgr.GetServerURL( "HQ2CLIENT_CURVERSION", null, false );
			t_MinVersion.Text				= mConnMgr.GetServerValue( "HQ2CLIENT_MINVERSION", null, false );
			mCurVersionChanged				= false;
			mMinVersionChanged				= false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerSettings));
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.t_CurVersion = new System.Windows.Forms.TextBox();
			this.b_Upload = new System.Windows.Forms.Button();
			this.t_MinVersion = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.l_Filename = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.t_DownloadURL = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_CurVersion
			// 
			resources.ApplyResources(this.t_CurVersion, "t_CurVersion");
			this.t_CurVersion.Name = "t_CurVersion";
			this.t_CurVersion.TextChanged += new System.EventHandler(this.t_CurVersion_TextChanged);
			// 
			// b_Upload
			// 
			resources.ApplyResources(this.b_Upload, "b_Upload");
			this.b_Upload.Name = "b_Upload";
			this.b_Upload.Click += new System.EventHandler(this.b_Upload_Click);
			// 
			// t_MinVersion
			// 
			resources.ApplyResources(this.t_MinVersion, "t_MinVersion");
			this.t_MinVersion.Name = "t_MinVersion";
			this.t_MinVersion.TextChanged += new System.EventHandler(this.t_MinVersion_TextChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// openFileDialog1
			// 
			resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
			// 
			// l_Filename
			// 
			resources.ApplyResources(this.l_Filename, "l_Filename");
			this.l_Filename.Name = "l_Filename";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_DownloadURL
			// 
			resources.ApplyResources(this.t_DownloadURL, "t_DownloadURL");
			this.t_DownloadURL.Name = "t_DownloadURL";
			this.t_DownloadURL.TextChanged += new System.EventHandler(this.t_DownloadURL_TextChanged);
			// 
			// ServerSettings
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.t_DownloadURL);
			this.Controls.Add(this.t_MinVersion);
			this.Controls.Add(this.t_CurVersion);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.l_Filename);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.b_Upload);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ServerSettings";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Cancelling the file dialog keeps any earlier choice.
		/// </summary>
		private void b_Upload_Click(object sender, System.EventArgs e)
		{

			// Show the dialog and get result.
			if ( openFileDialog1.ShowDialog( this ) == DialogResult.OK )
			    mFileToUpload			= new FileInfo( openFileDialog1.FileName );
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			ConnMgr.CachedServerData			lData;

			// The cached current-version entry is updated on every Save, whether or not it was
			// edited.
			lData								= ConnMgr.CachedServerData.Find( "HQ2CLIENT_CURVERSION" );
			lData.UpdateValue( t_CurVersion.Text );
			lData.UpdateURL( t_DownloadURL.Text );

			if ( mFileToUpload != null )
			{
				string				lSQL;
				NonQuery			lNonQuery;
				FileStream			lInput;
				byte[]				lFileBytes;

				// Create a file stream for the file, open it readonly,
				// and get all its bytes into a byte array.
				lInput							= mFileToUpload.Open( FileMode.Open, FileAccess.Read );
				// The whole file is read at once into a buffer sized to its length.
				lFileBytes						= new byte[mFileToUpload.Length];
				if ( lInput.Read( lFileBytes, 0, (int) mFileToUpload.Length ) < 0 )
				{
					lInput.Close();
					MessageBox.Show( this, "An error occurred while reading the file.  The file could not be uploaded.", "Upload Failed" );
					return;
				}
				lInput.Close();

				lSQL							= "UPDATE hq SET Value=@Value,FileName=@FileName,Data=@Data,URL=@URL WHERE Setting=@Key";
				lNonQuery						= new NonQuery( mConnMgr, lSQL );
				lNonQuery.AddInputParameter( "@Key", lData.Key );
				lNonQuery.AddInputParameter( "@Value", lData.Value );
				// Clearing the flag stops the next block from writing this row a second time after
				// the upload.
				mCurVersionChanged				= false;
				lNonQuery.AddInputParameter( "@FileName", mFileToUpload.Name );
				lNonQuery.AddInputParameter( "@Data", lFileBytes );
				// An empty URL box is stored as NULL rather than an empty string; the casts choose
				// the AddInputParameter overload for the null value.
				if ( t_DownloadURL.Text.Length == 0 )
					((QueryBase)lNonQuery).AddInputParameter( "@URL", (PrimaryKey)null );
				else
					lNonQuery.AddInputParameter( "@URL", t_DownloadURL.Text );
				lNonQuery.Run();
				lNonQuery.Close();
			}

			if ( mCurVersionChanged )
			{
				string				lSQL;
				NonQuery			lNonQuery;

				lSQL							= "UPDATE hq SET Value=@Value, URL=@URL";
				// When this block runs without an upload, Data is set to NULL, so changing the
				// version or URL alone removes any stored file bytes.
				if ( mFileToUpload == null )
					lSQL						+= ",Data=@Data";
				lSQL							+= " WHERE Setting=@Key";

				lNonQuery						= new NonQuery( mConnMgr, lSQL );
				lNonQuery.AddInputParameter( "@Key", lData.Key );
				lNonQuery.AddInputParameter( "@Value", lData.Value );
				lNonQuery.AddInputParameter( "@URL", lData.URL );
				if ( mFileToUpload == null )
					((QueryBase)lNonQuery).AddInputParameter( "@Data", (PrimaryKey)null );
				lNonQuery.Run();
				lNonQuery.Close();
			}

			if ( mMinVersionChanged )
			{
				string				lSQL;
				NonQuery			lNonQuery;

				// Unlike the current version, the cached minimum-version entry is refreshed only
				// when its box was edited.
				lData							= ConnMgr.CachedServerData.Find( "HQ2CLIENT_MINVERSION" );
				lData.UpdateValue( t_MinVersion.Text );

				lSQL							= "UPDATE hq SET Value=@Value WHERE Setting=@Key";

				lNonQuery						= new NonQuery( mConnMgr, lSQL );
				lNonQuery.AddInputParameter( "@Key", lData.Key );
				lNonQuery.AddInputParameter( "@Value", lData.Value );
				lNonQuery.Run();
				lNonQuery.Close();
			}

			// Setting OK before closing lets the caller's ShowDialog report a save; Cancel gets
			// its result from the Cancel button.
			DialogResult						= DialogResult.OK;
			Close();
		}

		private void t_CurVersion_TextChanged(object sender, System.EventArgs e)
		{
			mCurVersionChanged		= true;
		}

		private void t_MinVersion_TextChanged(object sender, System.EventArgs e)
		{
			mMinVersionChanged		= true;
		}

		private void t_DownloadURL_TextChanged(object sender, System.EventArgs e)
		{
			mCurVersionChanged		= true;
		}
	}
}
