/*
 * Shows a dialog that picks up photos by watching a folder set in the local setting
 * CameraFormPath. When a file there is created or changed, it is loaded into the picture box and
 * Accept is enabled. ICameraForm then exposes that file's bytes, extension, creation time and
 * path. The static factories try the VF-based camera, video and barcode forms first. Any VF
 * failure sets the shared sTryVF to false, so later calls skip VF for the rest of the process. One
 * video form is cached in sVideoForm per area name until VideoFormClosed releases it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using HQ;

namespace HQ
{
	public class CameraForm : Form, ICameraForm
	{
		public static ICameraForm CreateCamera(ConnMgr inConnMgr, string inAreaName)
		{
			string hr = "";
			// Holding Shift skips the VF camera and goes straight to the folder-watching form.
			if (sTryVF && !HQ.App.Utilities.IsShiftKeyDown())
			{
				try { return new CameraFormVF(inConnMgr, inAreaName); }
				catch (Exception ex)
				{
					// Clearing the static flag also stops CreateVideo and CreateBarcodeScanner
					// from trying VF again.
					sTryVF = false;
					hr = ex.Message;
				}
			}
			try
			{
				CameraForm camForm = new CameraForm(inConnMgr, inAreaName);
				// Starts with no image and Accept disabled, so nothing can be accepted until
				// LoadFile succeeds.
				camForm.pb_Photo.Image = null;
				camForm.b_Accept.Enabled = false;
				return camForm;
			}
			catch (Exception ex)
			{
				hr = ex.Message;
			}
			// Reached only when both the VF form and this form failed; hr holds the last exception
			// message.
			MessageBox.Show("The camera form could not be created.  Most likely, this is caused by the operating system not supporting the required APIs.  If you believe this is incorrect, please restart your computer and try again.\r\n\r\n" + hr, "Error");
			return null;
		}

		public static IVideoForm CreateVideo(ConnMgr inConnMgr, string inAreaName)
		{
			// The same area reuses and raises the cached form. A different area creates a new form
			// and overwrites the cached reference without closing the old one.
			if (sVideoForm != null && sVideoForm.AreaName.CompareTo(inAreaName) == 0)
			{
				sVideoForm.Form.BringToFront();
				return sVideoForm;
			}
			string hr = "";
			// Video has no non-VF fallback, so once sTryVF is false this always ends in the error
			// box and null.
			if (sTryVF)
			{
				try
				{
					sVideoForm = new VideoFormVF(inConnMgr, inAreaName);
					sVideoForm.Show();
					return sVideoForm;
				}
				catch (Exception ex)
				{
					sTryVF = false;
					hr = ex.ToString() + ": " + ex.Message;
				}
			}
			MessageBox.Show("The video form could not be created.  Most likely, this is caused by the operating system not supporting the required APIs.  If you believe this is incorrect, please restart your computer and try again.\r\n\r\n" + hr, "Error");
			return null;
		}

		public static IVideoForm CreateBarcodeScanner(ConnMgr inConnMgr, string inAreaName, Action<string> inBarcodeResult)
		{
			string hr = "";
			if (sTryVF)
			{
				try
				{
					IVideoForm vf = new VideoFormVF(inConnMgr, inAreaName, inBarcodeResult);
					vf.Show();
					return sVideoForm;
				}
				catch (Exception ex)
				{
					sTryVF = false;
					hr = ex.ToString() + ": " + ex.Message;
				}
			}
			MessageBox.Show("The barcode scanner could not be created.  Most likely, this is caused by the operating system not supporting the required APIs.  If you believe this is incorrect, please restart your computer and try again.\r\n\r\n" + hr, "Error");
			return null;
		}

		public static IVideoForm CurrentVideoForm() { return sVideoForm; }
		public static void VideoFormClosed(IVideoForm inVideoForm)
		{
			// Clears the cache only when the cached form is the one closing, so an older form
			// closing cannot drop a newer one.
			if (inVideoForm == sVideoForm) sVideoForm = null;
		}
		public static bool CanCreateVideoForm()
		{
			if (sVideoForm != null) return true;
			if (!sTryVF) return false;
			return true;
		}

		/// <summary>
		/// Static and shared by every factory call; it is set once to false and never set back to
		/// true.
		/// </summary>
		private static bool sTryVF = true;
		private static IVideoForm sVideoForm = null;
		private ConnMgr mConnMgr;
		private string mAreaName;
		/// <summary>
		/// Set at the start of each load attempt, before the file is opened. A failed attempt still
		/// leaves it pointing at that file.
		/// </summary>
		private FileInfo mPhotoInfo;
		private FileSystemWatcher fs_Watcher;
		private PictureBox pb_Photo;
		private Button b_Options;
		private Button b_Accept;
		private Button b_Cancel;
		private Label l_Msg;
		private FolderBrowserDialog folderBrowserDialog1;

		private CameraForm(ConnMgr inConnMgr, string inAreaName)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mAreaName = inAreaName;
			SetupWatcher();
		}

		#region ICameraForm Members

		public string AreaName
		{
			get { return mAreaName; }
		}
		public Form Form
		{
			get { return this; }
		}

		DialogResult ICameraForm.ShowDialog(IWin32Window inWindow)
		{
			return base.ShowDialog(inWindow);
		}

		#endregion

		/// <summary>
		/// An empty setting is treated the same as a missing one. The watcher is built once, with
		/// its handlers attached then, and later calls only retarget Path. Re-running this after
		/// Options therefore does not subscribe the handlers twice.
		/// </summary>
		private void SetupWatcher()
		{
			string fsrc = mConnMgr.ReadLocalSetting("CameraFormPath");
			if (fsrc != null && fsrc.Length == 0)
				fsrc = null;

			if (fsrc == null)
			{
				l_Msg.Text = "Path not set - please select Options...";
				if (fs_Watcher != null)
					fs_Watcher.EnableRaisingEvents = false;
				return;
			}
			if (fs_Watcher == null)
			{
				fs_Watcher = new FileSystemWatcher(fsrc);
				fs_Watcher.Created += new FileSystemEventHandler(fs_Watcher_Created);
				fs_Watcher.Changed += new FileSystemEventHandler(fs_Watcher_Changed);
			}
			else
				fs_Watcher.Path = fsrc;
			fs_Watcher.EnableRaisingEvents = true;
			l_Msg.Text = "Ready";
		}

		/// <summary>
		/// Both Created and Changed reload the file. No SynchronizingObject is set, so these events
		/// arrive off the UI thread.
		/// </summary>
		private void fs_Watcher_Changed(object sender, FileSystemEventArgs e)
		{
			LoadFile(e.FullPath);
		}

		private void fs_Watcher_Created(object sender, FileSystemEventArgs e)
		{
			LoadFile(e.FullPath);
		}

		delegate void SetMessageDelegate(string inMessage);
		/// <summary>
		/// Re-invokes itself through the label's Invoke when called from a watcher thread, so the
		/// Text assignment runs on the UI thread.
		/// </summary>
		private void SetMessage(string inMessage)
		{
			if (this.l_Msg.InvokeRequired)
			{
				SetMessageDelegate del = new SetMessageDelegate(SetMessage);
				l_Msg.Invoke(del, new object[] { inMessage });
				return;
			}
			l_Msg.Text = inMessage;
		}

		delegate void SetAcceptButtonDelegate(bool inAllow);
		private void SetAcceptButton(bool inAllow)
		{
			if (this.b_Accept.InvokeRequired)
			{
				SetAcceptButtonDelegate del = new SetAcceptButtonDelegate(SetAcceptButton);
				b_Accept.Invoke(del, new object[] { inAllow });
				return;
			}
			b_Accept.Enabled = inAllow;
		}

		/// <summary>
		/// Makes up to five attempts with no pause between them. Any exception, such as a file
		/// still locked by its writer, moves on to the next attempt, and only a success reaches the
		/// break.
		/// </summary>
		private void LoadFile(string inFile)
		{
			bool loaded = false;
			SetAcceptButton(false);
			SetMessage("Loading...");
			for (int i = 0; i < 5; i++)
			{
				try
				{
					mPhotoInfo = new FileInfo(inFile);
					FileStream fileStream = mPhotoInfo.OpenRead();
					Bitmap bm = new Bitmap(fileStream);
					this.pb_Photo.Image = bm;
					fileStream.Close();
					SetMessage("Loaded " + Path.GetFileName(inFile));
					SetAcceptButton(true);
					loaded = true;
				}
				catch { continue; }
				break;
			}
			// After five failures the message is blanked and Accept stays disabled.
			if (!loaded)
				SetMessage("");
		}

		#region ICameraForm Members

		/// <summary>
		/// Reads the whole file again on each access. Returns null if nothing was loaded or the
		/// file has since been deleted.
		/// </summary>
		public byte[] Photo
		{
			get
			{
				if (mPhotoInfo == null || !mPhotoInfo.Exists)
					return null;
				FileStream fileStream = mPhotoInfo.OpenRead();
				byte[] bytes = new byte[fileStream.Length];
				fileStream.Read(bytes, 0, (int)fileStream.Length);
				fileStream.Close();
				return bytes;
			}
		}

		/// <summary>
		/// Expects a file to have been loaded; with mPhotoInfo still null this and PhotoDateTime
		/// throw.
		/// </summary>
		public string Ext
		{
			get { return mPhotoInfo.Extension; }
		}

		public DateTime PhotoDateTime
		{
			get { return mPhotoInfo.CreationTime; }
		}

		public string FullPath
		{
			get
			{
				if (mPhotoInfo == null)
					return "";
				return mPhotoInfo.FullName;
			}
		}

		#endregion

		#region Windows Form Code
		private System.ComponentModel.IContainer components;

		private void CameraForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (fs_Watcher != null)
				fs_Watcher.EnableRaisingEvents = false;
		}

		/// <summary>
		/// Stops and drops the watcher before closing, so a late file event cannot replace the
		/// photo the caller is about to read.
		/// </summary>
		private void b_Accept_Click(object sender, EventArgs e)
		{
			if (fs_Watcher != null)
			{
				fs_Watcher.EnableRaisingEvents = false;
				fs_Watcher = null;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void b_Options_Click(object sender, EventArgs e)
		{
			// The options dialog edits the CameraFormPath setting; unless it is cancelled,
			// SetupWatcher rereads the setting and retargets the watcher.
			CheckInOptions options = new CheckInOptions(mConnMgr, "Camera Options", null, "CameraFormPath");
			if (options.ShowDialog(this) == DialogResult.Cancel)
				return;
			SetupWatcher();
		}

		private void b_Cancel_Click(object sender, EventArgs e)
		{
			if (fs_Watcher != null)
			{
				fs_Watcher.EnableRaisingEvents = false;
				fs_Watcher = null;
			}
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraForm));
			this.pb_Photo = new System.Windows.Forms.PictureBox();
			this.b_Options = new System.Windows.Forms.Button();
			this.b_Accept = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.l_Msg = new System.Windows.Forms.Label();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			((System.ComponentModel.ISupportInitialize)(this.pb_Photo)).BeginInit();
			this.SuspendLayout();
			// 
			// pb_Photo
			// 
			resources.ApplyResources(this.pb_Photo, "pb_Photo");
			this.pb_Photo.BackColor = System.Drawing.Color.Navy;
			this.pb_Photo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pb_Photo.Name = "pb_Photo";
			this.pb_Photo.TabStop = false;
			// 
			// b_Options
			// 
			resources.ApplyResources(this.b_Options, "b_Options");
			this.b_Options.Name = "b_Options";
			this.b_Options.UseVisualStyleBackColor = true;
			this.b_Options.Click += new System.EventHandler(this.b_Options_Click);
			// 
			// b_Accept
			// 
			resources.ApplyResources(this.b_Accept, "b_Accept");
			this.b_Accept.Name = "b_Accept";
			this.b_Accept.UseVisualStyleBackColor = true;
			this.b_Accept.Click += new System.EventHandler(this.b_Accept_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// l_Msg
			// 
			resources.ApplyResources(this.l_Msg, "l_Msg");
			this.l_Msg.Name = "l_Msg";
			// 
			// folderBrowserDialog1
			// 
			resources.ApplyResources(this.folderBrowserDialog1, "folderBrowserDialog1");
			// 
			// CameraForm
			// 
			this.AcceptButton = this.b_Accept;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.Controls.Add(this.l_Msg);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Accept);
			this.Controls.Add(this.b_Options);
			this.Controls.Add(this.pb_Photo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CameraForm";
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CameraForm_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.pb_Photo)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
