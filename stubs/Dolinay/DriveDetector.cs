// Stand-in for the Dolinay DriveDetector (outside code: USB drive arrival and removal notices
// taken from the Windows WM_DEVICECHANGE message). It is built into HQ (src/HQ.csproj) beside the delegate that
// src/Dolinay/DriveDetector.cs already holds, which names these types. Under Mono on Linux no window gets
// device-change messages, so this detector reports no drives: its events are never raised.
using System;
using System.Windows.Forms;

namespace Dolinay
{
    /// <summary>
    /// What a drive event tells its handler: the drive's root ("E:\"), and what the handler asks
    /// back (cancel a removal, be asked before the drive is removed).
    /// </summary>
    public class DriveDetectorEventArgs : EventArgs
    {
        public string Drive { get; set; } = "";

        public bool Cancel { get; set; }

        public bool HookQueryRemove { get; set; }
    }

    /// <summary>
    /// Watches the window it is given for drives that arrive or leave.
    /// </summary>
    public class DriveDetector : IDisposable
    {
        private Control mControl;

        public event DriveDetectorEventHandler DeviceArrived;

        public event DriveDetectorEventHandler DeviceRemoved;

        public event DriveDetectorEventHandler QueryRemove;

        public DriveDetector(Control inControl)
        {
            mControl = inControl;
        }

        /// <summary>
        /// Called from the window's WndProc with every message; no device-change message comes
        /// here, so nothing is reported.
        /// </summary>
        public void WndProc(ref Message m)
        {
        }

        public void Dispose()
        {
            mControl = null;
        }
    }
}
