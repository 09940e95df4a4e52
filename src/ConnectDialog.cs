/*
 * A login dialog that fills its user-name list from the chosen server on a background thread and
 * offers a server picker built from *.server files in a Servers folder beside the executable, with
 * an "Other..." entry for a custom address. It also compares the running build with version values
 * stored on the server, can download and launch an installer, and handles emailed password-reset
 * codes. The constructor loads the server list, then starts a 100 ms UI timer and the name thread.
 * The thread polls mCheckNames, which a server change sets, reloads the names, and then raises
 * mReadyToCheckForUpdates. The timer picks that flag up and runs the version check on the UI
 * thread. SetError ranks every status message by a level held in mMessageLevel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Net.Mail;
using System.IO;
using System.Threading;
using System.Web;
using System.Reflection;
using System.Net;
using System.Configuration;
using Google.Authenticator;
using HQ.ActionSys;

namespace HQ
{
	public class ConnectDialog : System.Windows.Forms.Form
	{
		#region Attributes

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_Name;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tb_Password;
		private System.Windows.Forms.CheckBox cb_Settings;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button b_Login;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Panel p_Settings;
		private System.Windows.Forms.TextBox tb_Server;
		private System.Windows.Forms.TextBox tb_Port;
		/// <summary>
		/// Single status line shared by connection messages, version warnings, errors, the Caps
		/// Lock warning and download text, all written through SetError or SetStatus.
		/// </summary>
		private System.Windows.Forms.Label l_Error;
		private System.Windows.Forms.PictureBox pb_Icon;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button b_Download;
		private System.Windows.Forms.Button b_Connect;
		/// <summary>
		/// Items are the sorted ServerInfo entries followed by one "Other..." string, so an index
		/// equal to mServerInfo.Length means a custom server.
		/// </summary>
		private System.Windows.Forms.ComboBox cb_Server;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ProgressBar pb_Download;
		private System.Windows.Forms.Timer t_Download;
		private System.Windows.Forms.Button b_ResetPwd;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#endregion


		#region Methods
		/// <summary>
		/// Fields are assigned before InitializeComponent because LoadServers, called further down,
		/// sets cb_Server.SelectedIndex, whose handler already uses mConnMgr and mServerInfo.
		/// </summary>
		public ConnectDialog(ConnMgr inConnMgr, MainForm inMainForm)
		{
			mConnMgr = inConnMgr;
			mMainForm = inMainForm;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Load basic information
			//
			cb_Name.Text = mConnMgr.LoginName;
			tb_Password.Text = mConnMgr.LoginPassword;
			Server defaultServer = mConnMgr.Server(false);
			tb_Server.Text = defaultServer.Address;
			if (defaultServer.Port.HasValue == true)
			{
				tb_Port.Text = defaultServer.Port.Value.ToString();
			}
			// With no stored server info, the settings panel opens and name and password stay
			// disabled until GetNameListComplete re-enables them after a successful load.
			bool serversLoaded = mConnMgr.HasServerInfo;
			cb_Settings.Checked = !serversLoaded;
			cb_Name.Enabled = serversLoaded;
			tb_Password.Enabled = serversLoaded;

			// Size to content
			UpdateWindowSize();

			LoadServers();

			cb_Name.DisplayMember = "FullName";
			cb_Name.ValueMember = "LoginName";

			// This is a process-wide static setting that turns off the cross-thread control access
			// check for every control, not only this dialog.
			Control.CheckForIllegalCrossThreadCalls = false;

			mMessageLevel = 0;
			mReadyToCheckForUpdates = false;
			// The timer runs on the UI thread, so the version check it triggers can set buttons
			// directly, while the flag it polls is raised by the name thread.
			mTimer = new System.Windows.Forms.Timer();
			mTimer.Interval = 100;
			mTickHandler = new EventHandler(DoCheckForUpdateOnServer);
			mTimer.Tick += mTickHandler;
			mTimer.Enabled = true;
			mTimer.Start();

			// Only jump into stuff that actually requires a network call
			// at the absolute end.
			mNameThread = new VALMEMEXThread(new ThreadStart(GetNamesList), "Connect", mConnMgr, this);
			mNameThread.Start();
		}

		/// <summary>
		/// Can be called to clear the error in the case where lower priorty errors can be ignored
		/// (eg, we can ignore "Connecting..." at the end.
		/// </summary>
		protected void ClearError()
		{
			// Passing the current level means the call always passes SetError's level check and
			// leaves the level unchanged. After a level-100 error, the label is blanked, but
			// level-0 messages are still dropped.
			SetError("", mMessageLevel, Color.Black);
		}

		/// <summary>
		/// The timer is stopped before the check and is not restarted anywhere in this class. The
		/// check therefore runs at most once per dialog, even when a later server change reloads
		/// the names and raises the flag again.
		/// </summary>
		protected void DoCheckForUpdateOnServer(object o, EventArgs e)
		{
			if (mReadyToCheckForUpdates == true)
			{
				mTimer.Stop();
				CheckForUpdateOnServer();
				mReadyToCheckForUpdates = false;
			}
		}

		protected void CheckForUpdateOnServer()
		{
			//
			// First, check the database for a new version
			//
			try
			{
				Connection scratchConn = mConnMgr.Connect(mConnMgr.UserListLogin, mConnMgr.UserListPassword, mConnMgr.UserDatabase, false);
				if (scratchConn != null && scratchConn.HasError == false)
				{
					string CurVerStr = ConnMgr.GetServerValue(scratchConn, "HQ2CLIENT_CURVERSION", null, false);
					if (CurVerStr == null)
					{
						// The connection is closed on this early return as well as at the end of
						// the success path.
						scratchConn.Close();
						return;
					}

					FileInfo f = new FileInfo(Application.ExecutablePath);
					System.Version runningVersion = Assembly.GetExecutingAssembly().GetName().Version;
					System.Version CurVer = new System.Version(CurVerStr);

					if (runningVersion < CurVer)
					{
						string MinVerStr = ConnMgr.GetServerValue(scratchConn, "HQ2CLIENT_MINVERSION", null, false);
						System.Version MinVer;
						if (MinVerStr == null)
						{
							MinVer = runningVersion;
						}
						else
						{
							MinVer = new System.Version(MinVerStr);
						}

						bool cantUseHQ = runningVersion < MinVer;

						b_Download.Enabled = true;
						b_Download.Visible = true;

						if (cantUseHQ == true)
						{
							// Setting mEnableLogin keeps the login and reset buttons disabled even
							// when a later name reload runs GetNameListComplete.
							mEnableLogin = false;
							b_Login.Enabled = false;

							SetError("This version of HQ is too old.  You must update before you can use HQ.");
						}
						else
						{
							SetError("A new version of HQ is available.  You should update as soon as possible.", 50, Color.Green);
						}
					}
					scratchConn.Close();
				}
			}
			catch
			{
				// Any exception, including a malformed version string thrown from System.Version,
				// leaves login enabled and shows no update message.
				b_Login.Enabled = true;
			}
		}

		/// <summary>
		/// Static form of the client check that needs no dialog. It returns (update available,
		/// update mandatory, download URL), and (false, false, null) when no version is published
		/// or the build is current. A malformed version string throws out of this method, because
		/// nothing here catches it.
		/// </summary>
		public static (bool, bool, string) CheckForHQUpdate(ConnMgr inConnMgr)
		{
			//
			// First, check the database for a new version
			//
			{
				{
					string CurVerStr = inConnMgr.GetServerValue("HQ2CLIENT_CURVERSION", null, true);
					if (CurVerStr == null)
					{
						return (false, false, null);
					}

					FileInfo f = new FileInfo(Application.ExecutablePath);
					System.Version runningVersion = Assembly.GetExecutingAssembly().GetName().Version;
					System.Version CurVer = new System.Version(CurVerStr);
					MainForm.AppLogger.Debug($"Available Version: {CurVer}   Running Version: {runningVersion}");
					
					if (runningVersion < CurVer)
					{
						string MinVerStr = inConnMgr.GetServerValue("HQ2CLIENT_MINVERSION", null, false);
						System.Version MinVer;
						if (MinVerStr == null)
						{
							MinVer = runningVersion;
						}
						else
						{
							MinVer = new System.Version(MinVerStr);
						}

						bool cantUseHQ = runningVersion < MinVer;
						string url = inConnMgr.GetServerURL("HQ2CLIENT_CURVERSION", null, false);

						return (true, cantUseHQ, url);
					}
				}
			}

			return (false, false, null);
		}
		/// <summary>
		/// Same comparison for the report server, except that the installed version comes from the
		/// machine setting, falling back to the local setting. When neither is stored, the result
		/// is (true, true, url), so an unknown install is treated as a mandatory update.
		/// </summary>
		public static (bool, bool, string) CheckForReportServerUpdate(ConnMgr inConnMgr)
		{
			//
			// First, check the database for a new version
			//
			{
				string CurVerStr = inConnMgr.GetServerValue("REPORTSERVER_CURVERSION", null, true);
				if (CurVerStr == null)
					return (false, false, null);

				string instVer = inConnMgr.ReadMachineSetting("INSTALLED_VERSION", null);
				if (instVer == null)
				{
					instVer = inConnMgr.ReadLocalSetting("INSTALLED_VERSION", null);

					// If we don't know the version, install this one.
					if (instVer == null)
						return (true, true, inConnMgr.GetServerURL("REPORTSERVER_CURVERSION", null, false));
				}

				System.Version runningVersion = new System.Version(instVer);
				System.Version CurVer = new System.Version(CurVerStr);

				MainForm.AppLogger.Debug($"Available Version: {CurVer}   Running Version: {runningVersion}");

				if (runningVersion < CurVer)
				{
					string MinVerStr = inConnMgr.GetServerValue("REPORTSERVER_MINVERSION", null, false);
					System.Version MinVer;
					if (MinVerStr == null)
					{
						MinVer = runningVersion;
					}
					else
					{
						MinVer = new System.Version(MinVerStr);
					}

					bool cantUseRS = runningVersion < MinVer;
					string url = inConnMgr.GetServerURL("REPORTSERVER_CURVERSION", null, false);

					return (true, cantUseRS, url);
				}
			}

			return (false, false, null);
		}
		private delegate void SetNameListDTCallback(DataTable inDT);
		/// <summary>
		/// Called from the name thread. Invoke is synchronous, so the thread waits until the combo
		/// box is bound on the UI thread. The display and value members are set again after each
		/// rebinding.
		/// </summary>
		private void SetNameListDT(DataTable inDT)
		{
			if (this.InvokeRequired == true)
			{
				SetNameListDTCallback d = new SetNameListDTCallback(SetNameListDT);
				this.Invoke(d, new object[] { inDT });
			}
			else
			{
				cb_Name.DataSource = inDT;
				cb_Name.DisplayMember = "FullName";
				cb_Name.ValueMember = "LoginName";
			}
		}
		private delegate void SetNameCallback(object inFieldValue);
		/// <summary>
		/// The cancel check comes first so that a closing dialog is not asked to Invoke.
		/// SelectedValue is matched against the LoginName column set as ValueMember.
		/// </summary>
		private void SetName(object inFieldValue)
		{
			if (mNameThread.Cancel == true)
			{
				return;
			}
			if (this.InvokeRequired == true)
			{
				SetNameCallback d = new SetNameCallback(SetName);
				this.Invoke(d, new object[] { inFieldValue });
			}
			else
			{
				cb_Name.SelectedValue = inFieldValue;
				tb_Password.Focus();
			}
		}
		private delegate void GetNameListCompleteCallback();
		/// <summary>
		/// Runs after the names are bound. It restores the login and reset buttons according to
		/// mEnableLogin and reports the server in use at level 0. Any exception, for example from a
		/// missing server, is swallowed, leaving the status unchanged.
		/// </summary>
		private void GetNameListComplete()
		{
			if (mNameThread.Cancel == true)
			{
				return;
			}
			if (this.InvokeRequired == true)
			{
				GetNameListCompleteCallback d = new GetNameListCompleteCallback(GetNameListComplete);
				this.Invoke(d);
			}
			else
			{
				try
				{
					//
					// Refresh re-enable Login Button
					//
					b_Login.Enabled = mEnableLogin;
					b_ResetPwd.Enabled = mEnableLogin;
					// The names are there now, also on a first start that had no server yet.
					cb_Name.Enabled = tb_Password.Enabled = true;

					Server defaultServer = mConnMgr.Server(true);
					if (defaultServer == null)
					{
						defaultServer = mConnMgr.Server(false);
					}
					SetError(Properties.Resources.s_ConnectedTo + " " + defaultServer.Name, 0, Color.Blue);
				}
				catch
				{ }
			}
		}

		private delegate void PrepareToGetNamesListCallback();
		/// <summary>
		/// DataSource must be cleared before Items.Clear, because WinForms refuses to modify Items
		/// while the combo box is data-bound.
		/// </summary>
		private void PrepareToGetNamesList()
		{


			if (cb_Name.InvokeRequired == true)
			{
				PrepareToGetNamesListCallback d = new PrepareToGetNamesListCallback(PrepareToGetNamesList);
				cb_Name.Invoke(d);
			}
			else
			{
				ClearError();
				cb_Name.DataSource = null;
				try
				{ cb_Name.Items.Clear(); }
				catch
				{}
				Server defaultServer = mConnMgr.Server(true);
				if (defaultServer == null)
				{
					defaultServer = mConnMgr.Server(false);
				}

				// Shown at level 0, so it does not appear while a higher-level message such as an
				// update warning holds the label.
				SetError("Connecting to " + defaultServer.Name + "...", 0, Color.Blue);
			}
		}

		/// <summary>
		/// The first pass waits 1 s, then loads names only if server info already exists. Later
		/// passes reload whenever a server selection sets mCheckNames, polling every 500 ms until
		/// cancelled.
		/// </summary>
		protected void GetNamesList()
		{
			Thread.Sleep(1000);
			mCheckNames = mConnMgr.HasServerInfo;

			while (mNameThread.Cancel == false)
			{
				if (mCheckNames == true && mConnMgr.HasServerInfo)
				{
					PrepareToGetNamesList();
					Connection scratchConn = mConnMgr.Connect(mConnMgr.UserListLogin, mConnMgr.UserListPassword, mConnMgr.UserDatabase, false);
					if (scratchConn != null && scratchConn.HasError == false)
					{
						string SQLStr = "SELECT users.PK_Index, LoginName, FullName, UserPassword IS NOT NULL AS HasUserPasswordSet FROM users INNER JOIN divisions ON users.FK_Divisions=divisions.PK_Index WHERE users.Active=@Active AND divisions.FK_Agencies=@FK_Agencies ORDER BY FullName";
						Query sqlStmt = new Query(scratchConn, SQLStr, "users");
						sqlStmt.ReportAllErrors = true;
						sqlStmt.AddInputParameter("@Active", true);
						// Only active users whose division belongs to agency key 1 are listed,
						// ordered by full name so row order matches the combo order that
						// b_Login_Click relies on.
						sqlStmt.AddInputParameter("@FK_Agencies", 1);
						DataTable t = null;
						try
						{
							t = sqlStmt.Run();
						}
						catch
						{
							// This continue leaves mCheckNames true and skips the 500 ms sleep, so
							// the next pass reconnects and retries at once.
							continue;
						}
						
						// The dialog may have closed while the query ran. Returning here avoids
						// binding data to disposed controls.
						if (mNameThread.Cancel == true)
						{
							return;
						}
						SetNameListDT(t);
						foreach (DataRow tR in t.Rows)
						{
							// Preselects the user whose primary key matches the one remembered in
							// the connection manager from a previous login.
							if (new PrimaryKey(tR, PrimaryKey.EOwner.eUnknown) == mConnMgr.UserKey)
							{
								SetName(tR["LoginName"]);
								break;
							}
						}

						GetNameListComplete();

						// Hands the version check to the UI timer, now that a user-list connection
						// has been shown to work.
						mReadyToCheckForUpdates = true;
						try
						{
							scratchConn.Kill();
						}
						catch
						{
						}
					}
					else
					{
						if (scratchConn != null)
						{
							SetError(scratchConn.Error);
						}
						else
						{
							SetError("Error connecting to server.");
						}
					}
					// This is reached on success and on a failed connection alike, so after a
					// failure nothing is retried until the user picks a server or presses Connect.
					mCheckNames = false;
				}
				if (mNameThread.Cancel == false)
				{
					Thread.Sleep(500);
				}
			}
		}
		private void SetError(string inText)
		{
			SetError(inText, 100, Color.Red);
		}
		private delegate void SetErrorDelegateWithColor(string inText, int inMessageLevel, Color inColor);
		/// <summary>
		/// Priority gate for the status line: messages with a level lower than the current one are
		/// dropped, while equal or higher levels replace the text and become the new level. Levels
		/// in use are 0 for status and Caps Lock, 50 for an optional update, and 100 for errors and
		/// downloads.
		/// </summary>
		private void SetError(string inText, int inMessageLevel, Color inColor)
		{
			if (mMessageLevel > inMessageLevel)
			{
				return;
			}
			if (this.InvokeRequired == true)
			{
				SetErrorDelegateWithColor d = new SetErrorDelegateWithColor(SetError);
				this.Invoke(d, new object[] { inText, inMessageLevel, inColor });
			}
			else
			{
				l_Error.Text = inText;
				l_Error.ForeColor = inColor;
				mMessageLevel = inMessageLevel;
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The tick handler was kept in mTickHandler so it can be detached here.
			if (mTimer != null)
			{
				mTimer.Stop();
				mTimer.Tick -= mTickHandler;
			}
			// Cancels the name thread and waits up to 1 s for it to leave its loop before the
			// controls it updates are disposed.
			if (mNameThread != null && mNameThread.IsRunning == true)
			{
				mNameThread.Cancel = true;
				mNameThread.Thread.Join(1000);
			}
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectDialog));
			this.label1 = new Label();
			this.cb_Name = new ComboBox();
			this.label2 = new Label();
			this.tb_Password = new TextBox();
			this.cb_Settings = new CheckBox();
			this.p_Settings = new Panel();
			this.b_Connect = new Button();
			this.tb_Port = new TextBox();
			this.label4 = new Label();
			this.tb_Server = new TextBox();
			this.label3 = new Label();
			this.b_Login = new Button();
			this.b_Cancel = new Button();
			this.l_Error = new Label();
			this.pb_Icon = new PictureBox();
			this.imageList1 = new ImageList(components);
			this.b_Download = new Button();
			this.cb_Server = new ComboBox();
			this.label5 = new Label();
			this.pb_Download = new ProgressBar();
			this.t_Download = new System.Windows.Forms.Timer(components);
			this.b_ResetPwd = new Button();
			this.p_Settings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pb_Icon)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_Name
			// 
			resources.ApplyResources(this.cb_Name, "cb_Name");
			this.cb_Name.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_Name.Name = "cb_Name";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// tb_Password
			// 
			resources.ApplyResources(this.tb_Password, "tb_Password");
			this.tb_Password.Name = "tb_Password";
			this.tb_Password.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.tb_Password_PreviewKeyDown);
			// 
			// cb_Settings
			// 
			resources.ApplyResources(this.cb_Settings, "cb_Settings");
			this.cb_Settings.Name = "cb_Settings";
			this.cb_Settings.CheckedChanged += new EventHandler(this.cb_Settings_CheckedChanged);
			// 
			// p_Settings
			// 
			resources.ApplyResources(this.p_Settings, "p_Settings");
			this.p_Settings.Controls.Add(this.b_Connect);
			this.p_Settings.Controls.Add(this.tb_Port);
			this.p_Settings.Controls.Add(this.label4);
			this.p_Settings.Controls.Add(this.tb_Server);
			this.p_Settings.Controls.Add(this.label3);
			this.p_Settings.Name = "p_Settings";
			// 
			// b_Connect
			// 
			resources.ApplyResources(this.b_Connect, "b_Connect");
			this.b_Connect.Name = "b_Connect";
			this.b_Connect.Click += new EventHandler(this.b_Connect_Click);
			// 
			// tb_Port
			// 
			resources.ApplyResources(this.tb_Port, "tb_Port");
			this.tb_Port.Name = "tb_Port";
			this.tb_Port.Leave += new EventHandler(this.tb_Port_Leave);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// tb_Server
			// 
			resources.ApplyResources(this.tb_Server, "tb_Server");
			this.tb_Server.Name = "tb_Server";
			this.tb_Server.Leave += new EventHandler(this.tb_Server_Leave);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// b_Login
			// 
			resources.ApplyResources(this.b_Login, "b_Login");
			this.b_Login.Name = "b_Login";
			this.b_Login.Click += new EventHandler(this.b_Login_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Click += new EventHandler(this.b_Cancel_Click);
			// 
			// l_Error
			// 
			resources.ApplyResources(this.l_Error, "l_Error");
			this.l_Error.BorderStyle = BorderStyle.Fixed3D;
			this.l_Error.Name = "l_Error";
			// 
			// pb_Icon
			// 
			resources.ApplyResources(this.pb_Icon, "pb_Icon");
			this.pb_Icon.Name = "pb_Icon";
			this.pb_Icon.TabStop = false;
			this.pb_Icon.DoubleClick += new EventHandler(this.pb_Icon_DoubleClick);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = ColorDepth.Depth8Bit;
			this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			// 
			// b_Download
			// 
			resources.ApplyResources(this.b_Download, "b_Download");
			this.b_Download.Name = "b_Download";
			this.b_Download.Click += new EventHandler(this.b_Download_Click);
			// 
			// cb_Server
			// 
			resources.ApplyResources(this.cb_Server, "cb_Server");
			this.cb_Server.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_Server.Name = "cb_Server";
			this.cb_Server.SelectedIndexChanged += new EventHandler(this.cb_Server_SelectedIndexChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// pb_Download
			// 
			resources.ApplyResources(this.pb_Download, "pb_Download");
			this.pb_Download.Name = "pb_Download";
			this.pb_Download.Style = ProgressBarStyle.Continuous;
			// 
			// b_ResetPwd
			// 
			resources.ApplyResources(this.b_ResetPwd, "b_ResetPwd");
			this.b_ResetPwd.Name = "b_ResetPwd";
			this.b_ResetPwd.UseVisualStyleBackColor = true;
			this.b_ResetPwd.Click += new EventHandler(this.b_ResetPwd_Click);
			// 
			// ConnectDialog
			// 
			this.AcceptButton = this.b_Login;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Download);
			this.Controls.Add(this.pb_Download);
			this.Controls.Add(this.b_ResetPwd);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cb_Server);
			this.Controls.Add(this.pb_Icon);
			this.Controls.Add(this.l_Error);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Login);
			this.Controls.Add(this.p_Settings);
			this.Controls.Add(this.cb_Settings);
			this.Controls.Add(this.tb_Password);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_Name);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "ConnectDialog";
			this.Load += new EventHandler(this.ConnectDialog_Load);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConnectDialog_MouseMove);
			this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.tb_Password_PreviewKeyDown);
			this.p_Settings.ResumeLayout(false);
			this.p_Settings.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pb_Icon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Cancels any running download, whose completion handler then ignores the cancelled
		/// result. This ends the whole application, not just the dialog.
		/// </summary>
		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			// Assuming the file didn't close in the midst of us trying to download it...
			try
			{
				if ( mDownloadClient != null )
					mDownloadClient.CancelAsync();
			}
			catch
			{ }
			
			mNameThread.Cancel = true;
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
			Application.Exit();
		}

		/// <summary>
		/// Requires the name list to be bound, since the selected row is fetched from the DataTable
		/// by SelectedIndex. A test connection is made and closed first, and the login permission
		/// is checked before the dialog closes.
		/// </summary>
		private async void b_Login_Click(object sender, System.EventArgs e)
		{
			DataTable t = cb_Name.DataSource as DataTable;
			DataRow userRow = t.Rows[cb_Name.SelectedIndex];
			mConnMgr.UserKey = new PrimaryKey(userRow, PrimaryKey.EOwner.eUnknown);
			mConnMgr.UserName = cb_Name.Text;
			mConnMgr.LoginName = cb_Name.SelectedValue as string;
			mConnMgr.LoginPassword = tb_Password.Text;
			
			// Only when SSL is currently on is the server's CONN_USESSL value read. bool.TryParse
			// writes false for unparsable text, which turns the global SSL flag off.
			if (Connection.gUseSSL == true)
			{
				var useSSL = await mConnMgr.GetServerValueAsync("CONN_USESSL", Connection.gUseSSL.ToString(), false);
				bool.TryParse(useSSL, out Connection.gUseSSL);
			}

			Connection scratchConn = mConnMgr.Connect(false);
			if ((scratchConn != null) && (scratchConn.Connected == true))
			{
				scratchConn.Close();
				if (mConnMgr.Allows(Permissions.kLogin) == false)
				{
					MessageBox.Show(this, "Login failed.  You do not have permission to login to this server.", "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					mNameThread.Cancel = true;
					mConnMgr.LoggedIn();
					UsageLog.RecordAction(mConnMgr, UsageLog.EAction.eLogIn);
					// The main form's completion task starts before the password upgrade and
					// before the dialog closes, and is awaited only at the end.
					var task = mMainForm.ConnectionComplete();
					if (Query.ExtractBool(userRow, "HasUserPasswordSet", false) == false)
					{
						UpdateUserPassword(userRow);
					}
					this.DialogResult = System.Windows.Forms.DialogResult.OK;
					this.Close();
					if (mConnMgr.ReadOnly == true)
					{
						mMainForm.Text += " [READ ONLY MODE]";
					}
					await task;
				}
			}
			else
			{
				MessageBox.Show(this, "Login failed.  Please check your username and password.\n\n" + ((scratchConn != null) ? scratchConn.Error : ""), "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Stores a BCrypt hash of the password just used to log in for the logged-in user's key.
		/// It is called only when the user row reported no stored password.
		/// </summary>
		private void UpdateUserPassword(DataRow userRow)
		{
			string hashPwd = BCrypt.Net.BCrypt.HashPassword(mConnMgr.LoginPassword);
			string strSQL = "UPDATE users SET UserPassword=@UserPassword WHERE " + PrimaryKey.WhereClause;
			var nonQuery = new NonQuery(mConnMgr, strSQL);
			nonQuery.AddInputParameter("@UserPassword", hashPwd);
			mConnMgr.UserKey.AddWhereParms(nonQuery);
			nonQuery.Run();
			nonQuery.Close();
		}
		/// <summary>
		/// Hides or shows the settings panel by cutting the client height at its top edge. Example:
		/// with the panel at Y=200 and height 80, the height becomes 280 when checked and 199 when
		/// unchecked.
		/// </summary>
		protected void UpdateWindowSize()
		{
			Size s = this.ClientSize;
			if (cb_Settings.Checked == true)
			{
				s.Height = p_Settings.Location.Y + p_Settings.Size.Height;
			}
			else
			{
				s.Height = p_Settings.Location.Y - 1;
			}
			this.ClientSize = s;
		}

		private void cb_Settings_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateWindowSize();
		}

		private void tb_Server_Leave(object sender, System.EventArgs e)
		{
		}

		private void tb_Port_Leave(object sender, System.EventArgs e)
		{
		}

		private void pb_Icon_DoubleClick(object sender, System.EventArgs e)
		{
		}

		private void b_Download_Click(object sender, System.EventArgs e)
		{
			HandleDownload();
		}

		/// <summary>
		/// Reads the download URL from the hq row keyed HQ2CLIENT_CURVERSION. The file name is the
		/// text after the last '/', so a URL ending in /Setup.exe saves to Setup.exe in the temp
		/// folder. Any earlier copy is deleted, and every input is disabled before downloading.
		/// </summary>
		private void HandleDownload()
		{
			Connection scratchConn = mConnMgr.Connect(mConnMgr.UserListLogin, mConnMgr.UserListPassword, mConnMgr.UserDatabase, false);
			string SQLStr = "SELECT Value,FileName,URL FROM hq WHERE Setting=@Key";
			Query sqlStmt = new Query(scratchConn, SQLStr, "hq");
			sqlStmt.AddInputParameter("@Key", "HQ2CLIENT_CURVERSION");
			DataTable t = sqlStmt.Run();
			sqlStmt.Close();
			if (t.Rows.Count > 0)
			{
				mDownloadURL = t.Rows[0]["URL"] as string;
			}
			else
			{
				mDownloadURL = null;
			}
			string filename = (mDownloadURL == null) ? "" : mDownloadURL.Substring(mDownloadURL.LastIndexOf("/") + 1);
			mFilename = Path.GetTempPath() + filename;
			FileInfo f = new FileInfo(mFilename);
			if (f.Exists == true)
			{
				f.Delete();
			}

			cb_Name.Enabled = false;
			tb_Password.Enabled = false;
			cb_Settings.Enabled = false;
			b_Login.Enabled = false;
			p_Settings.Enabled = false;
			tb_Server.Enabled = false;
			tb_Port.Enabled = false;
			b_Connect.Enabled = false;
			cb_Server.Enabled = false;
			b_Download.Enabled = false;
			b_Download.Visible = false;
			b_ResetPwd.Visible = false;

			if (mDownloadURL != null && mDownloadURL.Length > 0)
			{
				DoURLDownload();
			}
			else
			{
				SetError("Download URL is not set.  Cannot download update.");
			}
		}

		/// <summary>
		/// Asynchronous download; the progress and completion events both report through SetStatus
		/// with the progress codes it understands.
		/// </summary>
		private void DoURLDownload()
		{
			pb_Download.Minimum = 0;
			pb_Download.Maximum = 100;
			pb_Download.Step = 1;
			pb_Download.Visible = true;
			// Set at level 100, so later SetStatus text, which is shown only at level 0, stays
			// hidden during the download. Failure details appear in the message box.
			SetError("Download in progress.  Please wait...");
			var inputURI = new Uri(mDownloadURL);
			mDownloadClient = new System.Net.WebClient();
			mDownloadClient.DownloadProgressChanged += client_DownloadProgressChanged;
			mDownloadClient.DownloadFileCompleted += client_DownloadFileCompleted;
			mDownloadClient.DownloadFileAsync(inputURI, mFilename);
		}

		/// <summary>
		/// Progress codes: -1 means failure, which restores the download button; -2 means done,
		/// which starts the downloaded file and exits the application; any other value is a 0–100
		/// percentage. Any exception is swallowed.
		/// </summary>
		public void SetStatus(string inStatus, int inProgressValue)
		{
			try
			{
				if (this.pb_Download.InvokeRequired == true)
				{
					SetStatusCallback d = new SetStatusCallback(SetStatus);
					this.Invoke(d, new object[] { inStatus, inProgressValue });
				}
				else
				{
					if (inStatus != null && mMessageLevel == 0)
					{
						l_Error.Text = inStatus;
					}

					if (inProgressValue == -1)	// Error occurred
					{
						pb_Download.Visible = false;
						b_Download.Visible = true;
						b_Download.Enabled = true;
						b_ResetPwd.Visible = false;
						MessageBox.Show(this, "An error occurred while downloading the update.  The new version has NOT been downloaded.\n\n" + inStatus, "Download Failed");
					}
					else if (inProgressValue == -2)	// Complete
					{
						pb_Download.Visible = false;
						Process.Start(mFilename);
						Application.Exit();
					}
					else
					{
						pb_Download.Value = inProgressValue;
					}
				}
			}
			catch
			{ }
		}


		private void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// A cancellation from b_Cancel_Click lands here, and the dialog is already closing, so
			// nothing is reported.
			if (e.Cancelled)
			{
				return;
			}
			if (e.Error != null)
			{
				string errMsg = "Download failed: " + e.Error.Message;
				SetStatus(errMsg, -1);
			}
			else
			{
				SetStatus("Download complete.", -2);
			}
		}

		private void client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
		{
			SetStatus(null, e.ProgressPercentage);
		}


		/// <summary>
		/// Blocking form of the download that writes the same file, then starts it and exits. It
		/// stops t_Download on both outcomes.
		/// </summary>
		private void URLDownloadThread()
		{
			try
			{
				System.Net.WebClient downloadClient = new System.Net.WebClient();
				downloadClient.DownloadFile(mDownloadURL, mFilename);
				t_Download.Stop();
				SetError("Download complete.");
				pb_Download.Visible = false;
				Process.Start(mFilename);
				Application.Exit();
			}
			catch (System.Exception e)
			{
				t_Download.Stop();
				SetError("Download failed: " + e.Message);
				pb_Download.Visible = false;
				b_Download.Visible = true;
				b_Download.Enabled = true;
				MessageBox.Show(this, "An error occurred while downloading the update.  The new version has NOT been downloaded.\n\n" + e.Message, "Download Failed");
			}
		}

		/// <summary>
		/// Advances the bar one step and wraps it back to the minimum at the maximum, giving a
		/// looping display when no real progress is known.
		/// </summary>
		private void ProgressThread(object sender, EventArgs e)
		{
			pb_Download.PerformStep();
			if (pb_Download.Value == pb_Download.Maximum)
			{
				pb_Download.Value = pb_Download.Minimum;
			}
		}

		private void b_Connect_Click(object sender, System.EventArgs e)
		{
			// Builds a custom server from the raw text boxes and sets mCheckNames, so the name
			// thread reconnects within about 500 ms.
			mConnMgr.SetDefServer(new Server("Custom Server", tb_Server.Text, tb_Port.Text, false));
			mCheckNames = true;
		}

		/// <summary>
		/// Each file holds up to five lines: name, default flag (T or t in the first character),
		/// address, port, and SSL as true or false. Missing lines take fixed defaults, and later
		/// lines are skipped. Any exception, such as an unparsable SSL line or an empty flag line,
		/// empties the whole list, leaving only "Other...".
		/// </summary>
		protected void LoadServers()
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(Application.StartupPath + "\\Servers");

				FileInfo[] files = di.GetFiles("*.server");

				mServerInfo = new ServerInfo[files.Length];

				for (int f = 0; f < files.Length; f++)
				{
					StreamReader sr = files[f].OpenText();

					string name = sr.ReadLine();
					if (name == null)
					{
						name = "<error>";
					}
					string temp = sr.ReadLine();
					if (temp == null)
					{
						temp = "F";
					}
					string address = sr.ReadLine();
					if (address == null)
					{
						address = "hq.server.example";
					}
					string port = sr.ReadLine();
					if (port == null)
					{
						port = "";
					}
					string tempSSL = sr.ReadLine();
					if (tempSSL == null)
					{
						tempSSL = "false";
					}
					var useSSL = bool.Parse(tempSSL);

					ServerInfo si = new ServerInfo(name, char.ToUpper(temp[0]) == 'T', address, port, useSSL);
					mServerInfo[f] = si;
				
					while (!sr.EndOfStream)
					{
						sr.ReadLine();
					}
					sr.Close();
				}			
			}
			catch
			{
				mServerInfo = new ServerInfo[0];
			}

			// ServerInfo.CompareTo sorts the entries by name. "Other..." is appended last, so its
			// index equals mServerInfo.Length.
			Array.Sort(mServerInfo);
			cb_Server.Items.AddRange(mServerInfo);
			cb_Server.Items.Add("Other...");

			bool found = false;
			// The stored ServerLocation wins. Otherwise the last entry flagged as default is used,
			// and with none the selection falls to "Other..." with the settings panel open.
			// Setting SelectedIndex also raises cb_Server_SelectedIndexChanged.
			int defIndex = mServerInfo.Length;
			for (int s = 0; s < mServerInfo.Length; s++)
			{
				if (mConnMgr.ServerLocation == mServerInfo[s].Name)
				{
					found = true;
					cb_Server.SelectedIndex = s;
					break;
				}
				else if (mServerInfo[s].IsDefault == true)
				{
					defIndex = s;
				}
			}
			if (found == false)
			{
				cb_Server.SelectedIndex = defIndex;
				cb_Settings.Checked = defIndex == mServerInfo.Length;

				UpdateWindowSize();
			}
		}

		private void cb_Server_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// "Other..." opens the settings panel and turns global SSL off, leaving the connection
			// to b_Connect_Click. A listed server is applied at once and triggers a name reload
			// with its own SSL flag.
			if (cb_Server.SelectedIndex >= mServerInfo.Length)
			{
				mConnMgr.ServerLocation = "Other...";
				cb_Settings.Checked = true;
				Connection.gUseSSL = false;
				UpdateWindowSize();
			}
			else
			{
				cb_Settings.Checked = false;
				UpdateWindowSize();
				ServerInfo si = mServerInfo[cb_Server.SelectedIndex];
				mConnMgr.SetDefServer(si.Server);
				mConnMgr.ServerLocation = si.Name;
				mCheckNames = true;
				Connection.gUseSSL = si.Server.SSL;
			}
		}

		/// <summary>
		/// Read-only wrapper around a Server for the picker. A port that is not an integer becomes
		/// null, ToString supplies the combo text, and CompareTo orders entries by name.
		/// </summary>
		private class ServerInfo : IComparable
		{
			private Server mServer;
			private bool mDefault;

			public ServerInfo(string inName, bool inDefault, string inAddr, string inPort, bool useSSL)
			{
				int? iPort = null;
				if (inPort != null && inPort.Length > 0)
				{
					try
					{
						iPort = int.Parse(inPort);
					}
					catch
					{
					}
				}
				mServer = new Server(inName, inAddr, iPort, useSSL);
				mServer.Writeable = false;
				mDefault = inDefault;
			}

			public Server Server
			{
				get
				{
					return mServer;
				}
			}

			public string Name
			{
				get
				{
					return mServer.Name;
				}
			}
			public string Addr
			{
				get
				{
					return mServer.Address;
				}
			}
			public string Port
			{
				get
				{
					if (mServer.Port.HasValue == false)
					{
						return "";
					}
					return mServer.Port.ToString();
				}
			}
			public bool ReadOnly
			{
				get
				{
					return mServer.Writeable == false;
				}
			}
			public bool IsDefault
			{
				get
				{
					return mDefault;
				}
			}

			public override string ToString()
			{
				return mServer.Name;
			}

			public int CompareTo(Object obj)
			{
				return Name.CompareTo(((ServerInfo)obj).Name);
			}
		}

		#region Capslock Check
		private delegate void SetStatusCallback(string inStatus, int inProgressValue);

		private void ConnectDialog_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			CheckCapslock();
		}

		/// <summary>
		/// mCapsError records whether the warning is showing, so the label changes only when the
		/// Caps Lock state flips. Both calls use level 0, so neither overrides an error or update
		/// message.
		/// </summary>
		private void CheckCapslock()
		{
			bool capslockDown = Control.IsKeyLocked(Keys.CapsLock);
			if (capslockDown == true && mCapsError == false)
			{
				mCapsError = true;
				SetError("WARNING: Capslock is ON", 0, Color.Orange);
			}
			else if (capslockDown == false && mCapsError == true)
			{
				mCapsError = false;
				SetError("", 0, Color.Orange);
			}
		}

		private void tb_Password_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			CheckCapslock();
		}

		private void ConnectDialog_Load(object sender, System.EventArgs e)
		{
			CheckCapslock();
		}

		private void ConnectDialog_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			CheckCapslock();
		}
		#endregion
		#region Password Resets
		/// <summary>
		/// Each access builds a new MySQL connection manager with the ResetHelper login and a
		/// password read from the machine settings, so the reset works before any user has logged
		/// in.
		/// </summary>
		private ConnMgr PwdResetConnMgr
		{
			get
			{
				return new ConnMgr(Connection.EConnProtocol.eMySQL) { LoginName = "ResetHelper", LoginPassword = mConnMgr.ReadMachineSetting("ResetHelperPassword", null)};
			}
		}

		/// <summary>
		/// Defaults to No. The request is saved as a password-reset event tied to the selected
		/// user's key, and the code the user types is then checked by CheckPwdReset.
		/// </summary>
		private void b_ResetPwd_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(this, "Do you want to reset your password? Be sure that your login name is selected before proceeding.",
					"Reset Password?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 ) == DialogResult.No)
				return;

			DataTable dt = cb_Name.DataSource as DataTable;
			DataRow userRow = dt.Rows[cb_Name.SelectedIndex];
			PrimaryKey userKey = new PrimaryKey(userRow, PrimaryKey.EOwner.eUnknown);
			var evt = new HQ.ActionSys.Event(ActionSys.ActionSys.EGeneralEvents.ePasswordResetRequest, null, PrimaryKey.EOwner.eUnknown);
			evt.SetForeignKey(userKey, PrimaryKey.EOwner.eUser);
			evt.Save(PwdResetConnMgr);

			GetString dlg = new GetString(GetString.EButtonStyle.eOKCancel, "Password Reset", "You should receive a password reset email within a few minutes. Enter the Access Code here:", "");
			DialogResult result = dlg.ShowDialog(this);
			if (result == DialogResult.Cancel)
				return;

			if (dlg.Text.Length == 0)
				return;

			CheckPwdReset(dlg.String, userKey);
		}

		/// <summary>
		/// Looks up reset rows for this code and user. Expired rows are deleted as they are met,
		/// and the first unexpired row is deleted before the change-password dialog opens, so a
		/// code works only once. Any exception ends the check silently.
		/// </summary>
		private void CheckPwdReset(string resetCode, PrimaryKey userKey)
		{
			try
			{
				if (string.IsNullOrEmpty(resetCode))
					return;

				string sql = "SELECT pwd_reset.PK_Index, Exp, LoginName FROM pwd_reset INNER JOIN users ON pwd_reset.Owner=@Owner AND pwd_reset.OwnerKey=users.PK_Index WHERE ResetCode=@ResetCode AND users.PK_Index=@UserKey";
				var query = new Query(PwdResetConnMgr, sql, "pwd_reset", false);
				query.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eUser);
				query.AddInputParameter("@ResetCode", resetCode);
				query.AddInputParameter("@UserKey", userKey);
				DataTable dtResets = query.Run();
				query.Close();
				foreach (DataRow row in dtResets.Rows)
				{
					PrimaryKey matchKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
					if ((DateTime)row["Exp"] < DateTime.Now)
						KillPwdReset(matchKey);
					else						// This is the one
					{
						KillPwdReset(matchKey);
                        ChangePassword dlg = new ChangePassword(PwdResetConnMgr, row["LoginName"] as string);
						dlg.ShowDialog(this);
						return;
					}

				}
				MessageBox.Show(this, "Invalid Password Reset Request. Be sure to enter the complete code.", "Reset Password Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch
			{

			}
		}
		/// <summary>
		/// Deletes one reset row by its primary key and ignores any error.
		/// </summary>
		private void KillPwdReset(PrimaryKey inKey)
		{
			try
			{
				string sql = "DELETE FROM pwd_reset WHERE " + PrimaryKey.WhereClause;
				var query = new NonQuery(PwdResetConnMgr, sql);
				inKey.AddWhereParms(query);
				query.Run();
				query.Close();
			}
			catch
			{
			}
		}
		#endregion
		#endregion

		#region Attributes
		/// <summary>
		/// Becomes false only when the running build is below the server's minimum version.
		/// </summary>
		private bool mEnableLogin = true;
		private VALMEMEXThread mNameThread;
		/// <summary>
		/// Set by server selection or Connect on the UI thread, and read and cleared by the name
		/// thread.
		/// </summary>
		private bool mCheckNames = false;
		private ConnMgr mConnMgr;
		private MainForm mMainForm;
		private bool mCapsError = false;
		private string mDownloadURL;
		/// <summary>
		/// Indices line up with cb_Server items, and it is empty when the Servers folder cannot be
		/// read.
		/// </summary>
		private ServerInfo[] mServerInfo;
		/// <summary>
		/// Level of the message now on l_Error; see SetError.
		/// </summary>
		private int mMessageLevel = 0;
		private string mFilename = "";
		/// <summary>
		/// Raised by the name thread after a successful load and consumed by
		/// DoCheckForUpdateOnServer.
		/// </summary>
		private bool mReadyToCheckForUpdates = false;
		private System.Net.WebClient mDownloadClient = null;
		private System.Windows.Forms.Timer mTimer = null;
		private System.EventHandler mTickHandler = null;
		#endregion
	}
}
