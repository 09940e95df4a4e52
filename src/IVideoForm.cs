using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Defines what the MainForm can expect from any Video Capture/Playback Form.
    /// </summary>
    public interface IVideoForm
    {
        DialogResult ShowDialog(IWin32Window inWindow);
        Form Form { get; }
        void Show();
        void ToggleMonitorMode();
        void SetMonitorMode();
        void RestoreFromMonitorMode();

        string AreaName { get; }
        bool IsRecording { get; }
        /// <summary>
        /// Returns false when recording could not be started.
        /// </summary>
        bool StartRecording();
        bool StopRecording();
        bool SetDefaultPath();
        string FileSavePath { get; set; }

        string FileName { get; set; }
    }
}
