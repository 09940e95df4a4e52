/*
 * Runs the main window's update checks, the download and launch of installers, logger setup, and
 * the opening and tracking of child windows. Two timers drive periodic checks for HQ and Report
 * Server updates. Each check shows a label and, when the user agrees or a patron session is
 * active, hands the label's stored URL to one shared WebClient download. Its progress and result
 * come back through SetStatus on the UI thread, and a pause counter stops both timers while it
 * runs. After connection and an MFA check, StartApp loads the toolbar, runs importers, starts the
 * timers and fires one Report Server check at once, while a static list of open forms lets the
 * Show methods reuse a window of the same type.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;

using HQ.App;
using System.Net;

namespace HQ
{
	public partial class MainForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Acts as a nesting counter rather than a flag: each true adds one and each false takes
        /// one away, and both timers run only while the count is zero. The count is clamped at
        /// zero, so an extra false leaves it at zero with the timers enabled. For example, two
        /// pauses followed by one release still reports true and keeps the timers off. Hidden from
        /// designer serialization so the form designer never writes the value into generated code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool PauseUpdateChecks
        {
            get
            {
                return UpdateChecksPauseCount > 0;
            }
            set
            {
                if (value)
                {
                    UpdateChecksPauseCount++;
                    Logger.Debug($"Increasing UpdateChecksPauseCount count to {UpdateChecksPauseCount}");
                }
                else
                {
                    UpdateChecksPauseCount--;
                    Logger.Debug($"Decreasing UpdateChecksPauseCount count to {UpdateChecksPauseCount}");
                }
                if (UpdateChecksPauseCount <= 0)
                {
                    UpdateChecksPauseCount = 0;
                    Logger.Debug($"Enabling update timer");
                    mUpdateTimer.Enabled = true;
                    mRSUpdateTimer.Enabled = true;
                }
                else
                {
                    Logger.Debug($"Disabling update timer");
                    mUpdateTimer.Enabled = false;
                    mRSUpdateTimer.Enabled = false;
                }
            }
        }

        /// <summary>
        /// When the pause count is above zero, the HQ timer's interval is reset to ten minutes
        /// instead of checking, so the doubling in CheckForHQUpdates starts again from the short
        /// interval.
        /// </summary>
        private void UpdateTime_Tick(object sender, System.EventArgs e)
		{
            if (PauseUpdateChecks)
            {
                Logger.Debug("Checking for HQ updates - updates are paused");
                mUpdateTimer.Interval = 10 * 60000;
                Logger.Log($"Update interval set to {mUpdateTimer.Interval / 60000} minutes");
            }
            else
                CheckForHQUpdates(false);
        }

        /// <summary>
        /// Returns true when the server reports an HQ update, whether or not the user takes it. The
        /// timer is stopped for the check so that a modal message box, which keeps pumping
        /// messages, cannot let another tick start a second check. It is enabled again on every
        /// path that returns.
        /// </summary>
        private bool CheckForHQUpdates(bool isManualCheck)
        {
            mUpdateTimer.Enabled = false;
            Logger.Debug(Properties.Resources.s_CheckingUpdHQ);
            (bool hqCheckedSuccess, bool required, string url) = ConnectDialog.CheckForHQUpdate(mConnMgr);

            // When no update is reported, the label is hidden so an earlier update notice
            // disappears, and the interval is left unchanged.
            if (!hqCheckedSuccess)
            {
                l_HQUpdate.Visible = false;
                mUpdateTimer.Enabled = true;
                Logger.Debug(Properties.Resources.s_NoUpdates);
                return false;
            }
            else
            {
                // The label keeps the download URL in Tag; UpdateHQ reads it back when the user
                // double-clicks the label or accepts the prompt.
                l_HQUpdate.Tag = url;
                l_HQUpdate.Visible = true;
                Logger.Log(Properties.Resources.s_Found + " " + (required? " " + Properties.Resources.s_Required + "" : "") + Properties.Resources.s_Update);
            }

            DialogResult result = 0;           

            // Required updates escalate only with automatic checks. Each timer check increments
            // the counter: the first (count 1) shows the initial prompt, the second (count 2)
            // shows the final warning, and the third (count 3) shows a notice and exits the app. A
            // manual check leaves the counter alone and never reaches the forced exit: with count
            // 0 or 1 it gets the initial prompt, otherwise the final warning.
            if (required) // check for a RQD update
            {
                // The title suffix is appended only while the counter is still zero, before this
                // check increments it, so repeated automatic checks do not stack the suffix.
                if (UpdateChecksPauseRequiredCount == 0)
                    Text += " - " + Properties.Resources.s_UpdRequired;
                l_HQUpdate.Text = Properties.Resources.s_HQUpdate + "\r\n" + Properties.Resources.s_RequiredCaps;
                l_HQUpdate.ForeColor = System.Drawing.Color.Red;
                if (!isManualCheck)
                    UpdateChecksPauseRequiredCount++;
                UsageLog.RecordAction(sGoodbyeConnMgr, UsageLog.EAction.eRequiredUpdate);

                if (UpdateChecksPauseRequiredCount < 2)
                {
                    Logger.Warning($"Checking for HQ updates - initial dialog warning for required update");
                    result = System.Windows.Forms.MessageBox.Show(this, Properties.Resources.s_UpdateNowReq, Properties.Resources.s_UpdateNowReqTitle,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                }
                else if (UpdateChecksPauseRequiredCount == 2 || isManualCheck)
                {
                    Logger.Warning($"Checking for HQ updates - final warning for required update");
                    result = System.Windows.Forms.MessageBox.Show(this, Properties.Resources.s_UpdateReqWillExit, Properties.Resources.s_UpdateNowReqTitle,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                }
                else //force the update
                {
                    Logger.Error($"Checking for HQ updates - required update forced");
                    System.Windows.Forms.MessageBox.Show(this, Properties.Resources.s_UpdateReqExit, Properties.Resources.s_UpdateNowReqTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Application.Exit asks the message loops to end and then returns, so this
                    // method keeps running, logs, re-enables the timer and returns true.
                    Application.Exit();
                }

                Logger.Log("Notified user of required update");
            }
            else
            { // need to show the 'You have a good update' message}
                UsageLog.RecordAction(sGoodbyeConnMgr, UsageLog.EAction.eAvailableUpdate);
                l_HQUpdate.Text = Properties.Resources.s_HQUpdate + "\r\n" + Properties.Resources.s_Available;
                // With a patron session active no prompt is shown and result stays 0, so an
                // optional HQ update is only announced on the label and is not downloaded from
                // here.
                if (!HQ.Patron.PatronController.IsPatronActive)
                {
                    result = System.Windows.Forms.MessageBox.Show(this, Properties.Resources.s_UpdateAvailable, Properties.Resources.s_UpdateAvailableTitle,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                }
                Logger.Log("Notified user of available update");
            }

            //give them a chance to not download the update             
            if (result == DialogResult.Yes)
            {
                UpdateHQ();
            }
            // Backs off after each found update by doubling the interval while it is below
            // 14,400,000 ms (240 minutes). Starting from 10 minutes, it goes to 20, 40, 80, 160
            // and then 320 minutes, where it stops growing.
            if (mUpdateTimer.Interval < 14400000)//4 hours
            {
                mUpdateTimer.Interval *= 2;
                Logger.Log($"Update interval set to {mUpdateTimer.Interval / 60000} minutes");
            }
            mUpdateTimer.Enabled = true;

            return true;
        }

        /// <summary>
        /// Mirrors UpdateTime_Tick for the Report Server timer. StartApp also calls it directly
        /// with a null sender to run a first check without waiting for a tick.
        /// </summary>
        private void UpdateRSTime_Tick(object sender, System.EventArgs e)
        {
            if (PauseUpdateChecks)
            {
                Logger.Debug("Checking for Report Server updates - updates are paused");
                mRSUpdateTimer.Interval = 10 * 60000;
                Logger.Log($"Update interval set to {mRSUpdateTimer.Interval / 60000} minutes");
            }
            else
                CheckForRSUpdates();
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the HQ check runs only when no Report Server update is
        /// found, and the no-updates box appears only when both checks report nothing.
        /// </summary>
        private void mi_CheckForUpdates_Click(object sender, EventArgs e)
        {
            if (!CheckForRSUpdates() && !CheckForHQUpdates(true))
            {
                System.Windows.Forms.MessageBox.Show(this, Properties.Resources.s_NoUpdates, Properties.Resources.s_NoUpdatesTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Follows the same pattern as CheckForHQUpdates but has no escalating counter or forced
        /// exit. With a patron session active, both required and optional Report Server updates are
        /// accepted without asking, so the download starts directly.
        /// </summary>
        private bool CheckForRSUpdates()
        {
            mRSUpdateTimer.Enabled = false;
            Logger.Debug("Checking for Report Server updates");
            (bool hqCheckedSuccess, bool required, string url) = ConnectDialog.CheckForReportServerUpdate(mConnMgr);

            if (!hqCheckedSuccess)
            {
                l_RSUpdate.Visible = false;
                mRSUpdateTimer.Enabled = true;
                Logger.Debug("No updates available");
                return false;
            }
            else
            {
                l_RSUpdate.Tag = url;
                l_RSUpdate.Visible = true;
            }

            DialogResult result = 0;
            Logger.Log(Properties.Resources.s_Found + " " + (required ? " " + Properties.Resources.s_Required + "" : "") + Properties.Resources.s_Update);
            if (required) {
                l_RSUpdate.Text = Properties.Resources.s_RptServerUpd + "\r\n" + Properties.Resources.s_RequiredCaps;
                l_RSUpdate.ForeColor = System.Drawing.Color.Red;
                UsageLog.RecordAction(sGoodbyeConnMgr, UsageLog.EAction.eRequiredUpdate);

                Logger.Warning($"Checking for Report Server updates - initial dialog warning for required update");
				if (HQ.Patron.PatronController.IsPatronActive)
                {
                    result = DialogResult.Yes;
                }
                else
                {
                    result = System.Windows.Forms.MessageBox.Show(this, Properties.Resources.s_UpdateNowReq, Properties.Resources.s_RptServerUpdReq,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                }

                Logger.Log("Notified user of required update");
            }
            else
            {
                UsageLog.RecordAction(sGoodbyeConnMgr, UsageLog.EAction.eAvailableUpdate);
                l_RSUpdate.Text = Properties.Resources.s_RptServerUpd + "\r\n" + Properties.Resources.s_Available;
                if (HQ.Patron.PatronController.IsPatronActive)
                {
                    result = DialogResult.Yes;
                }
                else
                {
                    result = System.Windows.Forms.MessageBox.Show(this, Properties.Resources.s_UpdateAvailable, Properties.Resources.s_RptServerUpdAvail,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                }
                Logger.Log("Notified user of available update");
            }

            //give them a chance to not download the update             
            if (result == DialogResult.Yes)
            {
                UpdateRS();
            }
            // Same back-off as the HQ timer, applied to the Report Server timer's own interval.
            if (mRSUpdateTimer.Interval < 14400000)//4 hours
            {
                mRSUpdateTimer.Interval *= 2;
                Logger.Log($"Update interval set to {mRSUpdateTimer.Interval / 60000} minutes");
            }
            mRSUpdateTimer.Enabled = true;
            return true;
        }

        private void L_HQUpdate_DoubleClick(object sender, EventArgs e)
        {
            UpdateHQ();
        }

        /// <summary>
        /// If a finished download exists and belongs to this label, the installer is run again
        /// instead of being downloaded. Otherwise a download starts from the URL in the label's
        /// Tag; that is null until an update has been found, and DoDownload then returns at once.
        /// </summary>
        private void UpdateHQ()
        {
            if (mDownloadFileReady && this.mDownloadMessageHolder == this.l_HQUpdate)
                RunDownloadedFile();
            else
                DoDownload(l_HQUpdate.Tag as string, "HQ", l_HQUpdate);
        }

        private void L_RSUpdate_DoubleClick(object sender, EventArgs e)
        {
            UpdateRS();
        }

        /// <summary>
        /// Same as UpdateHQ for the Report Server label. mDownloadMessageHolder records which label
        /// started the download, so a finished HQ download is not launched from the Report Server
        /// label.
        /// </summary>
        private void UpdateRS()
        {
            if (mDownloadFileReady && this.mDownloadMessageHolder == this.l_RSUpdate)
                RunDownloadedFile();
            else
                DoDownload(l_RSUpdate.Tag as string, "Report Server", l_RSUpdate);
        }

        /// <summary>
        /// EnableRaisingEvents must be true for Exited to fire, and Proc_Exited then hides the
        /// label on a zero exit code. mDownloadFilename is the path that DoDownload built.
        /// </summary>
        private void RunDownloadedFile()
        {
            mDownloadProcess = Process.Start(mDownloadFilename);
            mDownloadProcess.Exited += Proc_Exited;
            mDownloadProcess.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Exited is raised on a worker thread, so the call is re-sent to the UI thread through
        /// Invoke before the label is touched. A zero exit code hides the label that started the
        /// download; any other code leaves it visible so the user can double-click it again.
        /// </summary>
        private void Proc_Exited(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                Proc_ExitedDelegate d = new Proc_ExitedDelegate(Proc_Exited);
                Invoke(d, new object[] { sender, e});
            }
            else
            {
                if (mDownloadProcess.ExitCode == 0)
                    mDownloadMessageHolder.Visible = false;
                mDownloadProcess = null;
            }
        }

        /// <summary>
        /// Returns at once for a null URL, which is what an unset label Tag gives.
        /// </summary>
        private void DoDownload(string url, string inMessageTag, ToolStripLabel inMessageHolder)
        {
            if (url == null)
                return;

            // A non-null client means a download is already in progress. The new request is
            // dropped, with a notice unless a patron session is active.
            if (this.mDownloadClient != null)
            {
				if (!HQ.Patron.PatronController.IsPatronActive)
                {
                    System.Windows.Forms.MessageBox.Show(this, Properties.Resources.s_DownloadWait, Properties.Resources.s_DownloadUpdate,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return;
            }

            // Taken before the async call so the timers stay off for the whole download. The
            // matching release is in client_DownloadFileCompleted, which runs on success and on
            // failure.
            PauseUpdateChecks = true;
            mDownloadFileReady = false;

            // These fields tell SetStatus which label to update and what prefix to show, and tell
            // UpdateHQ and UpdateRS which label a ready file belongs to.
            mDownloadMessageTag = inMessageTag;
            mDownloadMessageHolder = inMessageHolder;

            // Keeps the part after the last '/', so a URL ending in /Setup.exe is saved as
            // Setup.exe in the temp folder. Any older file with that name is deleted first.
            string fileName = url.Substring(url.LastIndexOf("/") + 1);
            mDownloadFilename = System.IO.Path.GetTempPath() + fileName;

            FileInfo fi = new FileInfo(mDownloadFilename);

            if (fi.Exists)
                fi.Delete();

            System.Uri uri = new System.Uri(url);

            // The client stays in this field until the completion handler clears it, which is what
            // blocks a second download.
            mDownloadClient = new WebClient();
            mDownloadClient.DownloadProgressChanged += client_DownloadProgressChanged;
            mDownloadClient.DownloadFileCompleted += client_DownloadFileCompleted;
            mDownloadClient.DownloadFileAsync(uri, mDownloadFilename);            
        }

        /// <summary>
        /// Reads inProgressValue as a code. A value of -1 means the download failed and inStatus
        /// holds the message. A value of -2 means the file is ready, so it is launched. Any other
        /// value is a percentage shown as progress, and inStatus is unused. Calls from other
        /// threads are re-sent through Invoke, and every exception is swallowed, so a status update
        /// cannot break the download callbacks.
        /// </summary>
        public void SetStatus(string inStatus, int inProgressValue)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    SetStatusCallback ssc = new SetStatusCallback(SetStatus);
                    Invoke(ssc, new object[] { inStatus, inProgressValue});
                }
                else if (inProgressValue == -1)
                {//some sort of error
                    mDownloadMessageHolder.ForeColor = System.Drawing.Color.Red;
                    mDownloadMessageHolder.Text = inStatus;
					if (!HQ.Patron.PatronController.IsPatronActive)
                        System.Windows.Forms.MessageBox.Show(this, Properties.Resources.s_DownloadErr + "\n\n" + inStatus, Properties.Resources.s_DownloadFailed);
                }
                else if (inProgressValue == -2)//downloaded ready
                {
                    mDownloadMessageHolder.ForeColor = System.Drawing.Color.Black;
                    mDownloadMessageHolder.Text = mDownloadMessageTag + "\r\n" + inStatus;
                    // The installer starts here as soon as the download completes, with no further
                    // prompt.
                    RunDownloadedFile();
                }
                else
                {
                    mDownloadMessageHolder.Text = $"{mDownloadMessageTag}\r\n{Properties.Resources.s_Downloading} {inProgressValue}%";
                }
            }
            catch { }
        }

        /// <summary>
        /// Clearing the client first lets a new download start, and setting PauseUpdateChecks to
        /// false releases the pause taken in DoDownload. mDownloadFileReady is set only on success,
        /// after SetStatus has already launched the file, so later double-clicks run the same file
        /// again.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            mDownloadClient = null;

            PauseUpdateChecks = false;
            if (e.Cancelled)//can't happen
                return;
            if (e.Error != null)
            {
                string msg = Properties.Resources.s_DownloadFail + ": " + e.Error.Message;
                SetStatus(msg, -1);
                return;
            }
            SetStatus(Properties.Resources.s_DownloadComplete, -2);
            mDownloadFileReady = true;
        }

        /// <summary>
        /// Progress events carry no text, so only the percentage is passed and SetStatus builds the
        /// label text from mDownloadMessageTag.
        /// </summary>
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            SetStatus(null, e.ProgressPercentage);
        }

        /// <summary>
        /// Reads and writes the process-wide logger held in Logger.gLogger, so every caller shares
        /// one logger instance.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static HQ.App.Logger AppLogger
        {
            get { return HQ.App.Logger.gLogger; }
            set { HQ.App.Logger.gLogger = value; }
        }

        /// <summary>
        /// Forwards to the static AppLogger, so setting it through any form replaces the logger for
        /// the whole app.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HQ.App.Logger Logger
        {
            get { return AppLogger; }
            set { AppLogger = value; }
        }

        /// <summary>
        /// The first call creates the log window at error level. It adds the window as an output of
        /// the app logger only if that logger is a MultiLogger. Later calls show the window, unless
        /// inDelayWindow is set, and mark it active.
        /// </summary>
        public static void UseWindowLogger(bool inDelayWindow = false)
        {
            if (sWindowLogger == null)
            {
                HQ.App.Logger.ELogLevel levels = HQ.App.Logger.ELogLevel.eError;
                sWindowLogger = new WindowLogger(Properties.Resources.s_HQLogTitle, inDelayWindow, levels);
                HQ.App.MultiLogger ml = AppLogger as HQ.App.MultiLogger;
                if (ml != null)
                    ml.AddOutputLogger(sWindowLogger);
            }
            else
            {
                if (!inDelayWindow)
                    sWindowLogger.Show();

                sWindowLogger.Active = true;
            }
        }

        /// <summary>
        /// Replaces a missing logger or a NullLogger with a MultiLogger that emails error-level
        /// entries, and points the connection watcher at it; an existing logger of any other kind
        /// is kept. The window logger, if any, is deactivated and closed, but the field keeps its
        /// reference, so a later UseWindowLogger takes its show-and-activate path.
        /// </summary>
        public static void UseDefaultLogger()
        {
            if ((AppLogger == null) || (AppLogger is HQ.App.NullLogger))
            {
                HQ.App.EmailLogger dEmail = new HQ.App.EmailLogger("HQ Report", HQ.App.Logger.ELogLevel.eError);
                HQ.App.MultiLogger ml = new HQ.App.MultiLogger();
                ml.AddOutputLogger(dEmail);
                AppLogger = ml;
                Connection.gConnWatcher.SetLogger(AppLogger, 1, true);
            }

            if (sWindowLogger != null)
            {
                sWindowLogger.Active = false;
                sWindowLogger.Close();
            }
        }

        /// <summary>
        /// Starts the process and blocks the caller until it exits or about ten minutes pass,
        /// waiting in 5-second slices. The counter is checked after each timed-out wait while
        /// counting down from 120, so the loop gives up after 121 timeouts, about 605 seconds. The
        /// return value only says whether the process started, not how it ended.
        /// </summary>
        private bool RunInstallerProcess(Process proc, HQ.App.Logger logger)
        {
            if (proc == null)
            {
                logger.Error("Cannot run null process");
                return false;
            }

            bool started = proc.Start();

            if (!started)
            {
                logger.Error($"Could not start installer.  ExitCode={proc.ExitCode}");
            }
            else
            {
                logger.Log("Running installer");
                int tryFor10Minutes = 120;
                while (!proc.WaitForExit(5000))
                {
                    if (proc.HasExited)
                        break;
                    if (tryFor10Minutes-- <= 0)
                        break;
                }
                logger.Log("Installer exited");
            }

            return started;
        }

        /// <summary>
        /// StartInfo.Verbs lists the shell verbs registered for the file type of
        /// StartInfo.FileName, so FileName must be set before calling. Matching ignores case.
        /// </summary>
        private bool CheckForProcessVerb(Process proc, string verb)
        {
            foreach (string anVerb in proc.StartInfo.Verbs)
            {
                if (anVerb.Equals(verb, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a shell-executed process but does not start it. Uninstall needs the file type to
        /// offer an 'uninstall' verb and returns null otherwise. For admin, 'runas' is used when
        /// offered. Otherwise the path is wrapped in cmd.exe /C, and the method recurses once with
        /// inUseCmdShellIfNeeded false so the wrapper cannot wrap again; the wrapper gets 'runas'
        /// only if cmd.exe offers it. With neither flag the process is returned as built.
        /// </summary>
        private Process GetProcessForInstall(string path, bool admin, bool uninstall, string args, HQ.App.Logger logger, bool inUseCmdShellIfNeeded = true)
        {
            Process proc = new Process();

            proc.StartInfo.FileName = path;
            proc.StartInfo.Arguments = args;
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.ErrorDialog = true;
            if (uninstall)
            {
                if (!CheckForProcessVerb(proc, "uninstall"))
                {
                    logger.Log("'uninstall' is not available; cannot proceed");
                    return null;
                }

                proc.StartInfo.Verb = "uninstall";
            }
            else if (admin)
            {
                if (CheckForProcessVerb(proc, "runas"))
                    proc.StartInfo.Verb = "runas";
                else if (inUseCmdShellIfNeeded)
                {
                    logger.Log("'runas' is not available; checking for cmd shell access");
                    Process cmdshell = GetProcessForInstall("cmd.exe", admin, uninstall, $"/C \"{path}\"", logger ,false);
                    if (admin)
                        proc = cmdshell;
                }
                else
                {
                    logger.Log($"'runas' is not available; proceeding without admin");
                }
            }


            return proc;
        }

        /// <summary>
        /// Removes the form from the tracked list so GetWindow no longer returns it, and unhooks
        /// the shared close handler added in WindowOpened.
        /// </summary>
        public static void WindowClosed(Form inForm)
        {
            mTrackedWindows.Remove(inForm);
            inForm.Closed -= mCloseHandler;
        }

        private void inForm_Closed(object sender, EventArgs e)
        {
            if (sender is Form)
                WindowClosed((Form)sender);
        }

        /// <summary>
        /// Tracks the form before showing it, so GetWindow finds it at once, and hooks the close
        /// handler that later removes it. A null inMDI leaves the form as a top-level window rather
        /// than an MDI child.
        /// </summary>
        public static void WindowOpened(Form inForm, Form inMDI)
        {
            mTrackedWindows.Add(inForm);
            inForm.Closed += mCloseHandler;
            inForm.MdiParent = inMDI;
            SetupEditMenu(inForm);
            inForm.Show();
        }

        /// <summary>
        /// Opens the dialog as an MDI child centred horizontally at the top. For example, with a
        /// 1200-pixel-wide main form and a 400-pixel dialog, x = 600 - 200 = 400. The dialog is
        /// kept in mConnectDialog until StartApp disposes it.
        /// </summary>
        protected void ShowConnectDialog()
        {
            mConnectDialog = new ConnectDialog(mConnMgr, this);
            mConnectDialog.MdiParent = this;
            System.Drawing.Point p = new System.Drawing.Point(Size.Width/2 - mConnectDialog.Size.Width/2, 0);
            mConnectDialog.Location = p;
            mConnectDialog.Show();
        }

        // Called when the connection is complete and the app can be started
        public async Task ConnectionComplete()
        {
            // A refused or cancelled MFA check exits the app before any startup work runs.
            if (!await CheckMFA())
            {
                Application.Exit();
                return;
            }

            await StartApp();
        }

        /// <summary>
        /// Returns true straight away when the user has no MFA set up; otherwise the user must
        /// close the modal MFA dialog with OK.
        /// </summary>
        private async Task<bool> CheckMFA()
        {
            if (!(await HQ.App.CheckMFA.HasMFA(mConnMgr, mConnMgr.UserKey)))
                return true;

            HQ.App.CheckMFA dialog = new HQ.App.CheckMFA(mConnMgr, mConnMgr.UserKey);
            return dialog.ShowDialog(this) == DialogResult.OK;
        }

        /// <summary>
        /// Startup runs in a fixed order. The logger gets the user name and email options first.
        /// The toolbar loads and importers run next, and only then are the connect dialog disposed
        /// and the update timers started. Access control and the report client are set up before
        /// the first Report Server check.
        /// </summary>
        public async Task StartApp()
        {
            Logger.Username = mConnMgr.UserName;
            Logger.LoadDefaultEmailOptions(mConnMgr);

            await UpdateToolbar();

            ( bool startImporters, List<Task> importerTasks ) = Importers.RunImporters(mConnMgr);

            // Task.WaitAll blocks the calling thread until every importer task finishes, so
            // nothing below runs until then.
            if( startImporters && ( importerTasks != null ) )
                Task.WaitAll( importerTasks.ToArray() );

            if (mConnectDialog != null)
            {
                mConnectDialog.Dispose();
                mConnectDialog = null;
            }
            // The null-conditional calls skip a timer that does not exist.
            mUpdateTimer?.Start();
            mRSUpdateTimer?.Start();

            AccessControl.Init(mConnMgr);

            Reports.ReportClient.Setup(mConnMgr);

            // Runs one Report Server check right away instead of waiting a full interval; if
            // updates are paused it only resets the interval.
            UpdateRSTime_Tick(null, new EventArgs()); // kickstart sooner

            if (HQ.DocumentSup.GetSignature.AutoShowForm(mConnMgr))
            {
                HQ.DocumentSup.GetSignature.DisplayForm();
                BringToFront();
            }
        }

		/// <summary>
		/// Compares exact runtime types, so a subclass of inType is not matched. Returns the first
		/// match or null.
		/// </summary>
		public Form GetWindow(Type inType)
        {
            foreach (Form f in mTrackedWindows)
            {
                if (f.GetType() == inType)
                    return f;
            }
            return null;
        }

		/// <summary>
		/// Returns false when nothing of that type is tracked, which lets callers open a new
		/// window; otherwise the existing window is brought to the front.
		/// </summary>
		public bool ShowWindow(Type inType)
        {
            Form existingWindow = GetWindow(inType);
            if (existingWindow == null)
                return false;
            existingWindow.BringToFront();
            return true;
        }

		/// <summary>
		/// After opening, the window is looked up again through GetWindow, which finds it because
		/// WindowOpened adds it to the tracked list before returning.
		/// </summary>
		public BackgroundChecks.DoBackgroundChecks ShowBackgroundChecksWindow()
        {
            if (!ShowWindow(typeof(BackgroundChecks.DoBackgroundChecks)))
                WindowOpened(new BackgroundChecks.DoBackgroundChecks(mConnMgr), null);

            return (BackgroundChecks.DoBackgroundChecks)GetWindow(typeof(BackgroundChecks.DoBackgroundChecks));
        }

        /// <summary>
        /// Holding Shift opens an extra, untracked employee list as a separate top-level window in
        /// normal state. Without Shift, an open tracked list is reused or a new MDI child is
        /// opened.
        /// </summary>
        protected void ShowEmployeesMainWindow()
        {
            if (!mConnMgr.Allows(Permissions.kEmployee_View))
                return;

            if ((HQ.App.Utilities.IsShiftKeyDown()))
            {
                EmployeeList form = new EmployeeList(mConnMgr, this);
                form.WindowState = FormWindowState.Normal;
                form.Show();
            }
            else
            {
                if (!ShowWindow(typeof(EmployeeList)))
                    WindowOpened(new EmployeeList(mConnMgr, this), this);
            }
        }

        public void ShowClientsMainWindow()
        {
            if (!mConnMgr.Allows(Permissions.kClient_View))
                return;

            if (!ShowWindow(typeof(ClientList)))
                WindowOpened(new ClientList(mConnMgr, this), this);
        }

        protected void ShowEquipmentMainWindow()
        {
            if (!mConnMgr.Allows(Permissions.kEquipment_View))
                return;

            if (!ShowWindow(typeof(ViewEquipment)))
                WindowOpened(new ViewEquipment(mConnMgr), this);
        }

        protected void ShowOpenChecklistsWindow()
        {
            if (!mConnMgr.Allows(Permissions.kEmployee_View))
                return;

            if (!ShowWindow(typeof(OpenCheckLists)))
                WindowOpened(new OpenCheckLists(mConnMgr, this), null);
        }

        protected void ShowCCSettingsWindow()
        {
            if (!mConnMgr.Allows(Permissions.kCallCenter))
                return;

            if (!ShowWindow(typeof(CCSettings)))
                WindowOpened(new CCSettings(mConnMgr), null);
        }

        protected void ShowCCSiteStatusWindow()
        {
            if (!mConnMgr.Allows(Permissions.kCallCenter))
                return;

            if (!ShowWindow(typeof(CCSiteStatus)))
                WindowOpened(new CCSiteStatus(mConnMgr), null);
        }

        protected void ShowGuardsmanWindow()
        {
            if (!mConnMgr.Allows(Permissions.kGuardsman))
                return;

            if (!ShowWindow(typeof(Guardsman.GMMap)))
                WindowOpened(new Guardsman.GMMap(mConnMgr, this), null);
        }

		/// <summary>
		/// Unlike GetWindow, this matches with 'is', so any tracked Map subclass counts. With Shift
		/// held, a new untracked map opens every time; otherwise the first tracked map is brought
		/// forward, or a new top-level map is opened and tracked.
		/// </summary>
		public static Map GetMap(ConnMgr inConnMgr)
        {
            if (HQ.App.Utilities.IsShiftKeyDown())
            {
                Map form = new Map(inConnMgr);
                form.WindowState = FormWindowState.Normal;
                form.Show();
                return form;
            }
            foreach (Form f in mTrackedWindows)
            {
                if (f is Map)
                {
                    f.BringToFront();
                    return (Map)f;
                }
            }
            Map map = new Map(inConnMgr);
            WindowOpened(map, null);
            return map;
        }

        protected void ShowSchedulingWindow()
        {
            if (!mConnMgr.Allows(Permissions.kScheduling))
                return;

            if (!ShowWindow(typeof(Schedules)))
                WindowOpened(new Schedules(mConnMgr, this), this);
        }

        protected void ShowCCHistoryWindow()
        {
            if (!mConnMgr.Allows(Permissions.kCallCenter))
                return;

            if (!ShowWindow(typeof(CCHistory)))
                WindowOpened(new CCHistory(mConnMgr), null);
        }

        /// <summary>
        /// Add actions open a new editor after the permission check without looking for a tracked
        /// one, so several can be open at once.
        /// </summary>
        protected void DoAddEmployee()
        {
            if (!mConnMgr.Allows(Permissions.kEmployee_Create))
                return;

            WindowOpened(new EditEmployee(Employee.EClassification.eEmployee, mConnMgr, this), this);
        }

        protected void DoAddApplicant()
        {
            if (!mConnMgr.Allows(Permissions.kApplicants_Create))
                return;

            WindowOpened(new EditEmployee(Employee.EClassification.eApplicant, mConnMgr, this), this);
        }

        protected void DoAddClient()
        {
            if (!mConnMgr.Allows(Permissions.kClient_Create))
                return;

            WindowOpened(new EditClient(mConnMgr, this, Client.EClassification.eClient), this);
        }

        protected void DoAddVendor()
        {
            if (!mConnMgr.Allows(Permissions.kClient_Create))
                return;

            WindowOpened(new EditClient(mConnMgr, this, Client.EClassification.eVendor), this);
        }

        protected void ShowPayrollHelperWindow()
        {

        }

        /// <summary>
        /// Walks the menu tree and disables each item whose drop-down is empty, which covers leaf
        /// items. A NORDADEXMenuItem whose CanEnable is true is skipped along with its whole
        /// submenu, and a parent with children is not disabled itself. For example, a menu with a
        /// plain leaf and a NORDADEXMenuItem whose CanEnable is true ends with the leaf disabled
        /// and the other item untouched.
        /// </summary>
        protected void DisableMenus(ToolStripMenuItem inMenu)
        {
            if (inMenu.DropDown.Items.Count == 0)
                inMenu.Enabled = false;
            foreach (ToolStripItem f in inMenu.DropDown.Items)
            {
                ToolStripMenuItem mi = f as ToolStripMenuItem;
                if (mi != null)
                {
                    bool test = true;
                    NORDADEXMenuItem pim = mi as NORDADEXMenuItem;
                    if(pim!= null)
                    {
                        test = !pim.CanEnable;
                    }
                    if (test)
                        DisableMenus(mi);
                }
            }
        }
    }
}
