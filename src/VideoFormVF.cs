/*
 * Shows a live camera preview through a VisioForge capture core, records the chosen camera to a
 * numbered video file, and can instead act as a barcode scanner that passes decoded values to a
 * callback. Setup builds the controls, records the normal window geometry, works out a compact
 * monitor-mode strip and wires the capture-core events; loading the form lists the cameras, and
 * selecting one restarts the preview. StartRecording and StopRecording switch the core between
 * capture and preview modes, and IsRecording alone decides what SetupUI shows. The last camera
 * used is saved per area and globally through ConnMgr settings and preselected the next time
 * cameras are listed. A main-form termination notification, subscribed in Setup and removed on
 * closing, stops capture and closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Forge.OpenAI.Interfaces;
using HQ.App;
using VisioForge.Core;
using VisioForge.Core.Types;
using VisioForge.Core.Types.Events;
using IContainer = System.ComponentModel.IContainer;
using Size = System.Drawing.Size;

namespace HQ;

public partial class VideoFormVF : Form, IVideoForm
{
    /// <summary>
    /// Key prefix for ConnMgr settings: joined with the area name it stores the last camera for
    /// that area, and with the area name plus "OutputExt" it stores the file extension; it is also
    /// handed to CameraOptionsVF.
    /// </summary>
    private const string kRegistryPrefix = "VideoVF2_";

    private ConnMgr mConnMgr;
    private string mAreaName;
    private string mFileSavePath;
    private string mFileName;

    /// <summary>
    /// Callback for decoded barcodes, plus the last forwarded value and when it was forwarded, used
    /// to drop repeat reads of the same code within five seconds.
    /// </summary>
    private Action<string> mBarcodeResult;
    private string mLastScan;
    private DateTime mLastScanTime;

    private VisioForge.Core.VideoCapture.VideoCaptureCore cam_VF;
    MainForm.TerminationNotificationType mTermNotification = null;
    /// <summary>
    /// mSettingMonitorMode is true while a mode switch moves and resizes the form, so the
    /// SizeChanged and LocationChanged handlers don't store that geometry as the user's choice for
    /// either mode.
    /// </summary>
    private bool mIsInMonitorMode;
    private bool mSettingMonitorMode;
    private Color mNormalColor;
    private Point mNormalLocation;
    private Size mNormalSize;
    private Size mNormalCamSize;
    private Color mMonitorColor;
    private Point mMonitorLocation;
    private Size mMonitorSize;
    private Size mMonitorCamSize;

    /// <summary>
    /// While mirroring, the preview view's own location and size are kept here so StopMirror can
    /// put it back.
    /// </summary>
    private bool mIsMirroring;
    private Point mOrigLoc;
    private Size mOrigSize;

    public event RecordingStoppedDelegate NotifyRecordingStopped;
    public event RecordingStartedDelegate NotifyRecordingStarted;

    #region Ctors

    public VideoFormVF(ConnMgr inConnMgr, string inAreaName)
    {
         Setup(inConnMgr, inAreaName);
    }

    /// <summary>
    /// Setup runs first because SetupBarcodeScanner uses cam_VF and the buttons that
    /// InitializeComponent creates.
    /// </summary>
    public VideoFormVF(ConnMgr inConnMgr, string inAreaName, Action<string> inBarcodeResult)
    {
        Setup(inConnMgr, inAreaName);
        SetupBarcodeScanner(inBarcodeResult);
    }

    private void Setup(ConnMgr inConnMgr, string inAreaName)
    {
        // A failure here is logged and not rethrown, so the connection, area name and termination
        // subscription below are still set, but cam_VF may be left null if the failure came before
        // its construction.
        try
        {
            this.InitializeComponent();

            // Position and size when removing monitor mode
            this.mNormalColor = BackColor;
            this.mNormalLocation = Location;
            this.mNormalSize = ClientSize;
            this.mNormalCamSize = cam_VFView.Size;

            // Position and size when in monitor mode
            this.mMonitorCamSize = new Size(96, 72);
            // Worked example with a normal client width of 400: the camera shrinks to 96x72,
            // p_Monitor sits at (98, 0) and is 302x72, and the monitor-mode client size is 302 +
            // 98 = 400 by 72, so the strip is as wide as the normal window.
            p_Monitor.Location = new Point(this.mMonitorCamSize.Width + 2, 0);
            p_Monitor.Size = new Size(this.mNormalSize.Width - p_Monitor.Location.X, this.mMonitorCamSize.Height);
            this.mMonitorColor = Color.White;
            this.mMonitorLocation = new Point(0, 0);
            this.mMonitorSize = new Size(p_Monitor.Width + p_Monitor.Location.X, this.mMonitorCamSize.Height);

            // VisioForge setup
            cam_VF = new VisioForge.Core.VideoCapture.VideoCaptureCore(cam_VFView, true);
            cam_VF.OnError += this.Cam_VF_OnError;
            cam_VF.OnDeviceAdded += this.Cam_VF_OnDeviceAdded;
            cam_VF.OnDeviceRemoved += this.Cam_VF_OnDeviceRemoved;
            cam_VF.OnLicenseRequired += this.cam_VF_OnLicenseRequired;

            // Determine current state of UI components
            this.SetupUI();
        }

        catch (Exception ex)
        {
            Logger.Error(ex, "Could not setup UI");
        }

        mConnMgr = inConnMgr;
        mAreaName = inAreaName;

        // The delegate instance is kept in a field so that FormClosing can unsubscribe the same
        // instance.
        if (mTermNotification == null)
        {
            mTermNotification = new MainForm.TerminationNotificationType(MainForm_TerminationNotification);
        }
        MainForm.TerminationNotification += mTermNotification;
    }

    #endregion

    #region Monitor mode

    public bool IsInMonitorMode
    {
        get {return this.mIsInMonitorMode;}
    }

    public void ToggleMonitorMode()
    {
        if (this.mIsInMonitorMode)
        {
            this.RestoreFromMonitorMode();
        }

        else
        {
            this.SetMonitorMode();
        }
    }

    public void SetMonitorMode()
    {
        if (this.mIsInMonitorMode)
        {
            return;
        }

        // The form is hidden and the flag set before any geometry changes, so the Size and
        // Location events these changes raise are ignored and the saved normal geometry stays
        // intact.
        this.mSettingMonitorMode = true;
        this.Hide();

        this.ControlBox = false;
        this.p_Main.Visible = false;
        this.p_Monitor.Visible = true;

        // Set the position and size
        this.Location = this.mMonitorLocation;
        this.ClientSize = this.mMonitorSize;
        this.cam_VFView.Size = this.mMonitorCamSize;
        this.BackColor = this.mMonitorColor;
        this.Opacity = 0.9;

        this.TopMost = true;

        // Show the form
        this.mIsInMonitorMode = true;
        this.Show();
        this.mSettingMonitorMode = false;
    }

    public void RestoreFromMonitorMode()
    {
        if (!this.mIsInMonitorMode)
        {
            return;
        }

        // Mirrors SetMonitorMode step for step, restoring the normal geometry that the resize and
        // move handlers kept up to date.
        this.mSettingMonitorMode = true;
        this.Hide();

        // Restore general UI components
        this.ControlBox = true;
        this.p_Main.Visible = true;
        this.p_Monitor.Visible = false;

        // Set the position and size
        this.Location = this.mNormalLocation;
        this.ClientSize = this.mNormalSize;
        this.cam_VFView.Size = this.mNormalCamSize;
        this.BackColor = this.mNormalColor;
        this.Opacity = 1;

        this.TopMost = false;

        // Show the form
        this.mIsInMonitorMode = false;
        this.Show();
        this.mSettingMonitorMode = false;
    }

    #endregion

    #region VisioForge callbacks

    /// <summary>
    /// Only video device changes relist the cameras; audio device changes are ignored.
    /// EnumerateCameras marshals to the UI thread if this event arrives on another thread.
    /// </summary>
    private void Cam_VF_OnDeviceRemoved(object sender, DeviceRemovedAddedEventArgs e)
    {
        if (e.Type == VisioForge.Core.Types.VideoCapture.DeviceRemovedAddedType.Video)
        {
            EnumerateCameras();
        }
    }

    private void Cam_VF_OnDeviceAdded(object sender, DeviceRemovedAddedEventArgs e)
    {
        if (e.Type == VisioForge.Core.Types.VideoCapture.DeviceRemovedAddedType.Video)
        {
            EnumerateCameras();
        }
    }

    private void TestBarcode(string inValue)
    {
        Logger.Log("Barcode received: " + inValue);
    }

    /// <summary>
    /// Only swaps the callback; enabling the reader and subscribing to barcode events happen in
    /// SetupBarcodeScanner.
    /// </summary>
    public void AcceptBarcodes(Action<string> inBarcodeResult)
    {
        mBarcodeResult = inBarcodeResult;
    }

    private void SetupBarcodeScanner(Action<string> inBarcodeResult)
    {
        mBarcodeResult = inBarcodeResult;
        // With no callback the form stays a recorder with all its controls; otherwise recording
        // controls are hidden and the reader is turned on.
        if (mBarcodeResult == null)
        {
            return;
        }

        this.Text = "Barcode Scanner";
        this.b_Options.Visible = false;
        this.b_Start.Visible = false;
        this.l_Path.Visible = false;
        this.cam_VF.Barcode_Reader_Enabled = true;
        this.cam_VF.OnBarcodeDetected += this.Cam_VF_OnBarcodeDetected;
    }

    /// <summary>
    /// Same value within five seconds is dropped: a read at 0 s is forwarded, a repeat at 3 s is
    /// dropped, one at 6 s is forwarded. The time is updated only on forwarding, so dropped repeats
    /// don't extend the window. Callback exceptions are logged and not passed back to the capture
    /// core.
    /// </summary>
    private void Cam_VF_OnBarcodeDetected(object sender, BarcodeEventArgs e)
    {
        Logger.Log($"Read barcode '{e.Value}' of type {e.BarcodeType}");
        try
        {
            if (mLastScan == e.Value)
            {
                if (mLastScanTime > DateTime.Now.AddSeconds(-5))
                {
                    return;
                }
            }

            mLastScan = e.Value;
            mLastScanTime = DateTime.Now;
            mBarcodeResult(e.Value);
        }
        catch (Exception ex)
        {
            Logger.Error($"Cam_VF_OnBarcodeDetected - " + ex.Message);
        }
    }

    private App.Logger Logger
    {
        get {return App.Logger.gLogger;}
    }

    private void Cam_VF_OnError(object sender, ErrorsEventArgs e)
    {
        // Only Debug-level messages go to Logger.Debug; Info, Error and every other level are
        // written with Logger.Log.
        switch (e.Level)
        {
            case DebugLevel.Debug:
                Logger.Debug(e.Message);
                break;

            case DebugLevel.Info:
                Logger.Log(e.Message);
                break;

            case DebugLevel.Error:
                Logger.Log(e.Message);
                break;

            default:
                Logger.Log(e.Message);
                break;
        }
    }

    private void cam_VF_OnLicenseRequired(object sender, LicenseEventArgs e)
    {
        // License requests are answered by the shared CameraFormVF helper with this form's
        // connection and capture core.
        CameraFormVF.SetVisioForgeKey(mConnMgr, this, cam_VF, e);
    }

    #endregion

    private void VideoFormVF_Load(object sender, EventArgs e)
    {
        EnumerateCameras();
    }

    #region IVideoForm

    private void MainForm_TerminationNotification()
    {
        StopAll(true);
        Close();
    }

    public string AreaName
    {
        get {return mAreaName;}
    }

    public Form Form
    {
        get {return this;}
    }

    #endregion

    #region Cameras

    private delegate void EnumerateCamerasDelegate();

    /// <summary>
    /// Device events may come from a non-UI thread, so the listing is run on the combo box's thread
    /// with a blocking Invoke.
    /// </summary>
    private void EnumerateCameras()
    {
        if (cb_Cameras.InvokeRequired == true)
        {
            EnumerateCamerasDelegate d = new EnumerateCamerasDelegate(DoEnumerateCameras);
            cb_Cameras.Invoke(d);
        }

        else
        {
            DoEnumerateCameras();
        }
    }

    private void DoEnumerateCameras()
    {
        try
        {
            // The preselected camera comes from the area-specific key, then the global
            // "VideoVF2_LastCamera" key, then an empty name that matches nothing.
            int index = -1;
            string lastDevice = null;
            lastDevice = mConnMgr.ReadMachineSetting(kRegistryPrefix + mAreaName, lastDevice);

            if (lastDevice == null)
            {
                lastDevice = mConnMgr.ReadMachineSetting("VideoVF2_LastCamera", lastDevice);
            }

            if (lastDevice == null)
            {
                lastDevice = "";
            }

            // Clearing drops the selection to -1, for which ConfigureVideoCapture returns at once.
            cb_Cameras.Items.Clear();

            var videoDevices = cam_VF.Video_CaptureDevices();
            for (int i = 0; i < videoDevices.Count; i++)
            {
                VisioForge.Core.Types.VideoCapture.VideoCaptureDeviceInfo dInfo = videoDevices[i];
                string name = dInfo.Name;
                // Devices whose names start with "VisioForge" are left out of the list.
                if (name.StartsWith("VisioForge") == false)
                {
                    var listItem = new PKListItem<VisioForge.Core.Types.VideoCapture.VideoCaptureDeviceInfo>(name);
                    listItem.Data = dInfo;
                    cb_Cameras.Items.Add(listItem);
                    if (name.CompareTo(lastDevice) == 0)
                    {
                        index = cb_Cameras.Items.Count - 1;
                    }
                }
            }

            // Pick first one if last device not found.
            if (index == -1 && cb_Cameras.Items.Count > 0)
            {
                index = 0;
            }

            if (index >= 0)
            {
                cb_Cameras.SelectedIndex = index;
            }

            // The camera list can be changed only when there is more than one camera and nothing
            // is being recorded.
            cb_Cameras.Enabled = cb_Cameras.Items.Count > 1 && !IsRecording;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Could not enumerate cameras");
        }
    }

    /// <summary>
    /// Restarts the preview on the selected camera. Unless inForce is true it does nothing when
    /// that camera is already the core's device; with no device yet, CompareTo(null) is non-zero,
    /// so it goes ahead.
    /// </summary>
    private void ConfigureVideoCapture(bool inForce)
    {
        if (cb_Cameras.SelectedIndex < 0)
        {
            return;
        }

        if (inForce == false)
        {
            if (cb_Cameras.Text.CompareTo(cam_VF.Video_CaptureDevice?.Name) == 0)
            {
                return;
            }
        }

        try
        {
            VisioForge.Core.Types.VideoCapture.VideoCaptureSource vDevice = new((cb_Cameras.SelectedItem as PKListItem<VisioForge.Core.Types.VideoCapture.VideoCaptureDeviceInfo>).Data.Name);
            // The core is stopped before the device changes, then set to preview with effects and
            // audio playback off, saved camera options are applied, and preview starts again.
            cam_VF.Stop();
            cam_VF.Video_CaptureDevice = vDevice;
            cam_VF.Video_Effects_Enabled = false;
            cam_VF.Video_Effects_Clear();
            cam_VF.Mode = VisioForge.Core.Types.VideoCapture.VideoCaptureMode.VideoPreview;
            cam_VF.Audio_PlayAudio = false;
            Camera.CameraOptionsVF.ConfigureCamera(mConnMgr, cam_VF, null, kRegistryPrefix, mAreaName, Logger);
            cam_VF.Start();
        }

        catch (Exception ex)
        {
            // The error is logged, shown on the monitor label and shown in a message box.
            Logger.Error(ex, "Could not configure video capture");
            l_Monitor.Text = ex.Message;
            MessageBox.Show(ex.Message);
        }
    }

    #endregion

    private void cb_Cameras_SelectedIndexChanged(object sender, EventArgs e)
    {
        ConfigureVideoCapture(false);
    }

    private void cam_VF_OnError(object sender, ErrorsEventArgs e)
    {
    }

    /// <summary>
    /// Start and stop video capture.
    /// </summary>
    private void b_Start_Click(object sender, EventArgs e)
    {
        if (this.IsRecording)
        {
            this.StopRecording();
        }

        else
        {
            // The camera is saved under both the area key and the global key, which
            // DoEnumerateCameras reads back in that order.
            this.mConnMgr.SaveMachineSetting(kRegistryPrefix + this.mAreaName, this.cb_Cameras.Text);
            this.mConnMgr.SaveMachineSetting("VideoVF2_LastCamera", this.cb_Cameras.Text);
            this.StartRecording();
        }
    }

    private string FileExtension
    {
        // Extension from the local setting, "avi" by default; used for the dialog filter and for
        // generated file names.
        get {return this.mConnMgr.ReadLocalSetting(kRegistryPrefix + this.mAreaName + "OutputExt", "avi");}
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string FileSavePath
    {
        get {return this.mFileSavePath;}
        set {this.mFileSavePath = value;}
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string FileName
    {
        get {return this.mFileName;}
        set {this.mFileName = value;}
    }

    /// <summary>
    /// Sets the save folder to an "HQ Videos" folder under the user's Videos folder, creating it if
    /// needed; if creation fails the Videos folder itself is used. Any other failure clears the
    /// path, so the next recording asks for a file name.
    /// </summary>
    public bool SetDefaultPath()
    {
        try
        {
            this.mFileSavePath = string.Format("{0}{1}HQ Videos", Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), Path.DirectorySeparatorChar);
            var di = new DirectoryInfo(this.mFileSavePath);
            if (!di.Exists)
            {
                try
                {
                    di.Create();
                }
                catch
                {
                    this.mFileSavePath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                }
            }

            return true;
        }
        catch
        {
            this.mFileSavePath = null;
            return false;
        }
    }

    /// <summary>
    /// With no save folder, or when forced, the user picks a file (prefilled with mFileName) and
    /// cancelling returns null. Otherwise names are numbered: with folder C:\V, no file name and
    /// extension avi it tries "C:\V\HQ Video 1.avi", then "HQ Video 2.avi", and so on until a name
    /// is free.
    /// </summary>
    private string GetFileSavePath(bool inForceAsk = false)
    {
        string filename = null;
        if (this.mFileSavePath == null | inForceAsk)
        {
            if (this.mFileName != null)
            {
                this.saveFileDialog1.FileName = this.mFileName;
            }

            this.saveFileDialog1.Filter = string.Format("Video Files|*.{0}|All Files|*.*", FileExtension);
            if (this.saveFileDialog1.ShowDialog(this) == DialogResult.Cancel)
            {
                return null;
            }

            filename = this.saveFileDialog1.FileName;
        }

        else
        {
            try
            {
                if (!new DirectoryInfo(this.mFileSavePath).Exists)
                {
                    this.SetDefaultPath();
                }

                int index = 1;
                string name = (this.mFileName == null ? "HQ Video" : this.mFileName);
                do
                {
                    filename = string.Format("{0}{1}{2} {3}.{4}", this.mFileSavePath, Path.DirectorySeparatorChar, name, index++, this.FileExtension);
                } while(new FileInfo(filename).Exists);
            }

            catch(Exception ex)
            {
                if (filename != null)
                {
                    MessageBox.Show(this, "Error getting file name: " + filename + "\r\n\r\n" + ex.Message, "Error");
                }

                else
                {
                    MessageBox.Show(this, "Error getting file name: " + ex.Message, "Error");
                }

                // On error the method calls itself with inForceAsk true, which takes the dialog
                // branch, so it recurses at most once.
                return this.GetFileSavePath(true);
            }
        }

        return filename;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsRecording {get; set;}

    /// <summary>
    /// Returns true if already recording and false if no camera is selected or no file name was
    /// chosen. Audio is recorded from the first audio device when one exists; with none the user is
    /// told and recording goes on.
    /// </summary>
    public bool StartRecording()
    {
        if (this.IsRecording)
        {
            return true;
        }

        if (cb_Cameras.SelectedIndex < 0)
        {
            return false;
        }

        string filename = this.GetFileSavePath(false);
        if (filename == null)
        {
            return false;
        }

        try
        {
            cam_VF.Output_Filename = filename;
            var audioDevices = cam_VF.Audio_CaptureDevices();
            if (audioDevices.Count == 0)
            {
                MessageBox.Show("No audio devices found.  Audio recording is disabled.");
            }
            else
            {
                cam_VF.Audio_CaptureDevice = new VisioForge.Core.Types.VideoCapture.AudioCaptureSource(audioDevices[0].Name);
                cam_VF.Audio_Effects_Clear(0);
                cam_VF.Audio_Effects_Enabled = false;
                cam_VF.Audio_RecordAudio = true;
            }

            Camera.CameraOptionsVF.ConfigureCamera(mConnMgr, cam_VF, null, kRegistryPrefix, mAreaName, Logger);
            cam_VF.Mode = VisioForge.Core.Types.VideoCapture.VideoCaptureMode.VideoCapture;
            cam_VF.Start();
            // IsRecording is set before the notification because SendRecordingStartedNotification
            // only raises the event while IsRecording is true; if anything above throws, the flag
            // stays false.
            this.IsRecording = true;
            SendRecordingStartedNotification();
        }
        catch (Exception ex)
        {
            l_Monitor.Text = ex.Message;
            MessageBox.Show(ex.Message);
            return false;
        }

        // SetupUI clears l_Path only when not recording, so the file name set after it stays
        // shown.
        SetupUI();
        l_Path.Text = filename;
        return true;
    }

    /// <summary>
    /// Stops in preview mode are ignored, so switching preview on and off isn't reported as a
    /// recording stop; on the UI thread the UI is refreshed, the flag cleared and the stopped event
    /// raised.
    /// </summary>
    private void cam_VF_OnStop(object sender, EventArgs e)
    {
        if (cam_VF.Mode == VisioForge.Core.Types.VideoCapture.VideoCaptureMode.VideoPreview)
        {
            return;
        }

        if (this.cb_Cameras.InvokeRequired == true)
        {
            SetupUIDelegate d = new SetupUIDelegate(SetupUI);
            this.cb_Cameras.Invoke(d);
            if (NotifyRecordingStopped != null && IsRecording)
            {
                SendRecordingStoppedNotificationDelegate e2 = new SendRecordingStoppedNotificationDelegate(SendRecordingStoppedNotification);
                this.cb_Cameras.Invoke(e2);
            }
        }

        else
        {
            SetupUI();
            this.IsRecording = false;
            SendRecordingStoppedNotification();
        }
    }

    private void cam_VF_OnStart(object sender, EventArgs e)
    {
        if (cam_VF.Mode == VisioForge.Core.Types.VideoCapture.VideoCaptureMode.VideoPreview)
        {
            return;
        }

        if (this.cb_Cameras.InvokeRequired == true)
        {
            SetupUIDelegate d = new SetupUIDelegate(SetupUI);
            this.cb_Cameras.Invoke(d);
            if (NotifyRecordingStarted != null && !IsRecording)
            {
                SendRecordingStartedNotificationDelegate e2 = new SendRecordingStartedNotificationDelegate(SendRecordingStartedNotification);
                this.cb_Cameras.Invoke(e2);
            }
        }

        else
        {
            this.SetupUI();
            this.IsRecording = true;
            SendRecordingStartedNotification();
        }
    }

    /// <summary>
    /// Both senders raise their event only when IsRecording matches it, and they swallow any
    /// exception a subscriber throws.
    /// </summary>
    private void SendRecordingStoppedNotification()
    {
        try
        {
            if (NotifyRecordingStopped != null && !IsRecording)
            {
                NotifyRecordingStopped();
            }
        }
        catch
        {
        }
    }

    private void SendRecordingStartedNotification()
    {
        try
        {
            if (NotifyRecordingStarted != null && IsRecording)
            {
                NotifyRecordingStarted();
            }
        }
        catch
        {
        }
    }

    private delegate void SetupUIDelegate();

    private delegate void SendRecordingStoppedNotificationDelegate();
    public delegate void RecordingStoppedDelegate();

    private delegate void SendRecordingStartedNotificationDelegate();
    public delegate void RecordingStartedDelegate();

    /// <summary>
    /// All button, label and combo states come from IsRecording alone; when not recording the path
    /// label is cleared and the camera list is enabled only with more than one camera.
    /// </summary>
    private void SetupUI()
    {
        // Started
        if (this.IsRecording)
        {
            this.b_Start.Text = "Stop";
            this.b_Start.ForeColor = Color.Red;
            this.cb_Cameras.Enabled = false;
            this.l_Monitor.Text = "Video capture running";
            this.l_Monitor.ForeColor = Color.Green;
            this.pb_Monitor.Visible = false;
        }

        // NotRunning
        else
        {
            this.l_Path.Text = "";
            this.b_Start.Text = "Start";
            this.b_Start.ForeColor = Color.Black;
            this.cb_Cameras.Enabled = this.cb_Cameras.Items.Count > 1;
            this.l_Monitor.ForeColor = Color.Red;
            this.l_Monitor.Text = "Video capture stopped";
            this.pb_Monitor.Visible = true;
        }
    }

    public bool StopRecording()
    {
        if (!IsRecording)
        {
            return true;
        }

        // After the recording stops the core goes back to preview mode and restarts, so the view
        // stays live.
        try
        {
            this.cam_VF.Stop();
            this.IsRecording = false;
            cam_VF.Mode = VisioForge.Core.Types.VideoCapture.VideoCaptureMode.VideoPreview;
            cam_VF.Start();
        }

        catch(Exception ex)
        {
            MessageBox.Show(ex.Message);
            return false;
        }

        SetupUI();
        return true;
    }

    /// <summary>
    /// Stop anything that's currently happening (During a form closing, for instance).
    /// </summary>
    public bool StopAll(bool inSilent)
    {
        try
        {
            // The flag is cleared before stopping, so it is false even when Stop throws; Stop is
            // skipped when the view has no window handle.
            this.IsRecording = false;
            if (cam_VFView.IsHandleCreated)
            {
                cam_VF.Stop();
            }
        }

        catch(Exception ex)
        {
            if (!inSilent)
            {
                MessageBox.Show(ex.Message);
            }

            return false;
        }

        SetupUI();
        return true;
    }

    private void VideoFormVF_FormClosing(object sender, FormClosingEventArgs e)
    {
        // The stored delegate is removed and nulled before stopping, so a later termination
        // notification won't reach this form and a second closing won't unsubscribe again.
        if (mTermNotification != null)
        {
            MainForm.TerminationNotification -= mTermNotification;
            mTermNotification = null;
        }
        StopAll(true);
    }

    private void VideoFormVF_FormClosed(object sender, FormClosedEventArgs e)
    {
        // Tells CameraForm that this form has closed.
        CameraForm.VideoFormClosed(this);
    }

    /// <summary>
    /// Whether the options dialog is accepted or cancelled, the preview is reconfigured by force;
    /// when accepted during a recording, the recording restarts so the new options go into a
    /// freshly named file.
    /// </summary>
    private void b_Options_Click(object sender, EventArgs e)
    {
        Camera.CameraOptionsVF dlg = new Camera.CameraOptionsVF(mConnMgr, cam_VF, kRegistryPrefix, mAreaName);
        if (dlg.ShowDialog(this) == DialogResult.Cancel)
        {
            ConfigureVideoCapture(true);
            return;
        }

        ConfigureVideoCapture(true);
        if (IsRecording)
        {
            StopRecording();
            StartRecording();
        }
    }

    private void cam_VF_OnAudioVUMeter(object sender, VUMeterEventArgs e)
    {
    }

    /// <summary>
    /// Moves this form's preview view onto the given panel's parent, at that panel's position and
    /// size, and hides the panel; returns false if already mirroring or on error.
    /// </summary>
    public bool Mirror(VisioForge.Core.UI.WinForms.VideoView inCapturePanel)
    {
        if (this.mIsMirroring)
        {
            return false;
        }

        try
        {
            this.mOrigLoc = cam_VFView.Location;
            this.mOrigSize = cam_VFView.Size;
            cam_VFView.Parent = inCapturePanel.Parent;
            cam_VFView.Location = inCapturePanel.Location;

            VisioForge.Core.Types.Size size = inCapturePanel.GetSize();
            cam_VFView.Size = new Size(size.Width, size.Height);
            inCapturePanel.Hide();
            this.mIsMirroring = true;
            return true;
        }

        catch (Exception ex)
        {
            MessageBox.Show(this, "An error has occurred while mirroring the stream.\r\n\r\n" + ex.Message, "Error");
            return false;
        }
    }

    /// <summary>
    /// Puts the view back on this form at its saved place and size and shows the panel again;
    /// returns false when not mirroring or on error.
    /// </summary>
    public bool StopMirror(VisioForge.Core.UI.WinForms.VideoView inCapturePanel)
    {
        if (!this.mIsMirroring)
        {
            return false;
        }

        try
        {
            cam_VFView.Parent = this;
            cam_VFView.Location = this.mOrigLoc;
            cam_VFView.Size = this.mOrigSize;
            inCapturePanel.Show();
            this.mIsMirroring = false;
            return true;
        }

        catch (Exception ex)
        {
            MessageBox.Show(this, "An error has occurred while mirroring the stream.\r\n\r\n" + ex.Message, "Error");
            return false;
        }
    }

    /// <summary>
    /// Returns the core's current frame, or null after showing the error.
    /// </summary>
    public Bitmap SnapPhoto()
    {
        try
        {
            return cam_VF.Frame_GetCurrent();
        }

        catch (Exception ex)
        {
            MessageBox.Show(this, "An error has occurred while taking the snapshot.\r\n\r\n" + ex.Message, "Error");
            return null;
        }
    }

    private void b_Monitor_Click(object sender, EventArgs e)
    {
        this.SetMonitorMode();
    }

    private void b_Normal_Click(object sender, EventArgs e)
    {
        this.RestoreFromMonitorMode();
    }

    /// <summary>
    /// Resizes by the user outside a mode switch are kept for the current mode, so the next switch
    /// back to that mode restores them.
    /// </summary>
    private void VideoFormVF_SizeChanged(object sender, EventArgs e)
    {
        if (this.mSettingMonitorMode)
        {
            return;
        }

        if (this.mIsInMonitorMode)
        {
            this.mMonitorSize = ClientSize;
        }

        else
        {
            this.mNormalSize = ClientSize;
        }
    }

    /// <summary>
    /// Moves are handled like resizes: kept for the current mode, ignored during a mode switch.
    /// </summary>
    private void VideoFormVF_LocationChanged(object sender, EventArgs e)
    {
        if (this.mSettingMonitorMode)
        {
            return;
        }

        if (this.mIsInMonitorMode)
        {
            this.mMonitorLocation = Location;
        }

        else
        {
            this.mNormalLocation = Location;
        }
    }

    #region Shadow members

    /// <summary>
    /// Explicit IVideoForm members that forward to the Form's own ShowDialog and Show.
    /// </summary>
    DialogResult IVideoForm.ShowDialog(IWin32Window inWindow)
    {
        return this.ShowDialog(inWindow);
    }

    void IVideoForm.Show()
    {
        this.Show();
    }

    #endregion
}
