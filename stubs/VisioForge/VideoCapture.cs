// Stands for the VisioForge Video Capture SDK (camera preview, capture, frame grab, barcode
// reading), a paid device SDK that no registry serves. The stand-in lets the camera forms run:
// it finds no capture devices and no codecs, so a preview never starts (Start reports "no video
// capture device" through OnError), no frame can be taken (Frame_GetCurrent gives null) and no
// barcode is read. SetLicenseKey accepts the call and checks nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VisioForge.Core.Types;
using VisioForge.Core.Types.Events;
using VisioForge.Core.Types.Output;
using VisioForge.Core.Types.VideoCapture;
using VisioForge.Core.UI.WinForms;

namespace VisioForge.Core { internal static class NamespacePlaceholder { } }
namespace VisioForge.Core.UI { internal static class NamespacePlaceholder { } }
namespace VisioForge.Core.VideoCapture.Session { internal static class NamespacePlaceholder { } }
namespace VisioForge.Libs.ZXing { internal static class NamespacePlaceholder { } }

namespace VisioForge.Core.Types
{
    public enum PlaybackState
    {
        Free,
        Play
    }

    public enum PropertyPageType
    {
        Default
    }

    /// <summary>
    /// Both spellings are the library's: some callers switch on one, some on the other.
    /// </summary>
    public enum DebugLevel
    {
        Debug,
        Info,
        WARNING,
        Error,
        ERROR = Error
    }

    public enum LicenseLevel
    {
        None
    }

    public struct Size
    {
        public Size(int inWidth, int inHeight)
        {
            Width = inWidth;
            Height = inHeight;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class VideoFrameRate
    {
        public VideoFrameRate(double inValue)
        {
            Value = inValue;
        }

        public double Value { get; }

        public bool IsEmpty => Value <= 0;

        public static VideoFrameRate FPS_10 { get; } = new VideoFrameRate(10);
    }
}

namespace VisioForge.Core.Types.Events
{
    public class ErrorsEventArgs : EventArgs
    {
        public ErrorsEventArgs(DebugLevel inLevel, string inMessage)
        {
            Level = inLevel;
            Message = inMessage;
        }

        public DebugLevel Level { get; }
        public string Message { get; }
    }

    public class LicenseEventArgs : EventArgs
    {
        public LicenseLevel Level { get; }
        public string Message { get; }
    }

    public class BarcodeEventArgs : EventArgs
    {
        public string Value { get; }
        public string BarcodeType { get; }
    }

    public class DeviceRemovedAddedEventArgs : EventArgs
    {
        public DeviceRemovedAddedType Type { get; }
    }

    public class VUMeterEventArgs : EventArgs
    {
    }
}

namespace VisioForge.Core.Types.VideoCapture
{
    public enum VideoCaptureMode
    {
        VideoPreview,
        VideoCapture
    }

    public enum DeviceRemovedAddedType
    {
        Video
    }

    public enum CameraControlProperty
    {
        Zoom
    }

    [Flags]
    public enum CameraControlFlags
    {
        Manual = 2
    }

    public class VideoCaptureDeviceFormat
    {
        public string Name { get; }
        public int Width { get; }
        public IEnumerable<VideoFrameRate> FrameRates { get; } = new List<VideoFrameRate>();
    }

    public class VideoCaptureDeviceInfo
    {
        public string Name { get; }
        public List<VideoCaptureDeviceFormat> VideoFormats { get; } = new List<VideoCaptureDeviceFormat>();
    }

    public class AudioCaptureDeviceInfo
    {
        public string Name { get; }
    }

    public class VideoCaptureSource
    {
        public VideoCaptureSource(string inName)
        {
            Name = inName;
        }

        public string Name { get; }
        public string Format { get; set; }
        public bool Format_UseBest { get; set; }
        public VideoFrameRate FrameRate { get; set; }
    }

    public class AudioCaptureSource
    {
        public AudioCaptureSource(string inName)
        {
            Name = inName;
        }

        public AudioCaptureSource(AudioCaptureDeviceInfo inDevice)
            : this(inDevice?.Name)
        {
        }

        public string Name { get; }
    }

    public class VideoCaptureDeviceCameraControlValue
    {
        public VideoCaptureDeviceCameraControlValue(int inValue, CameraControlFlags inFlags)
        {
            Value = inValue;
            Flags = inFlags;
        }

        public int Value { get; set; }
        internal CameraControlFlags Flags { get; }
    }
}

namespace VisioForge.Core.Types.Output
{
    /// <summary>
    /// An output format; the stand-in's formats have no codec settings.
    /// </summary>
    public interface IVideoCaptureBaseOutput
    {
    }

    public class ACMOutput : IVideoCaptureBaseOutput { }
    public class AnimatedGIFOutput : IVideoCaptureBaseOutput { }
    public class AVIOutput : IVideoCaptureBaseOutput { }
    public class DirectCaptureAVIOutput : IVideoCaptureBaseOutput { }
    public class DirectCaptureDVOutput : IVideoCaptureBaseOutput { }
    public class DirectCaptureMP4Output : IVideoCaptureBaseOutput { }
    public class DirectCaptureMPEGOutput : IVideoCaptureBaseOutput { }
    public class DVOutput : IVideoCaptureBaseOutput { }
    public class FFMPEGOutput : IVideoCaptureBaseOutput { }
    public class FFMPEGEXEOutput : IVideoCaptureBaseOutput { }
    public class FLACOutput : IVideoCaptureBaseOutput { }
    public class M4AOutput : IVideoCaptureBaseOutput { }
    public class MP3Output : IVideoCaptureBaseOutput { }
    public class MP4Output : IVideoCaptureBaseOutput { }
    public class OGGVorbisOutput : IVideoCaptureBaseOutput { }
    public class VLCEXEOutput : IVideoCaptureBaseOutput { }
    public class WebMOutput : IVideoCaptureBaseOutput { }
    public class WMAOutput : IVideoCaptureBaseOutput { }
    public class WMVOutput : IVideoCaptureBaseOutput { }
}

namespace VisioForge.Core.UI.WinForms
{
    /// <summary>
    /// The panel the video is shown on; with no device it stays blank.
    /// </summary>
    public class VideoView : Panel
    {
        public VideoView()
        {
            BackColor = Color.Black;
        }

        public object StatusOverlay { get; set; }

        public VisioForge.Core.Types.Size GetSize()
        {
            return new VisioForge.Core.Types.Size(Width, Height);
        }
    }
}

namespace VisioForge.Core.VideoCapture
{
    public class VideoCaptureCore
    {
        private readonly VideoView mView;
        private PlaybackState mState = PlaybackState.Free;

        public VideoCaptureCore(VideoView inView, bool inIsWinForms)
        {
            mView = inView;
        }

        public event EventHandler<ErrorsEventArgs> OnError;
        public event EventHandler<LicenseEventArgs> OnLicenseRequired;
        public event EventHandler<DeviceRemovedAddedEventArgs> OnDeviceAdded;
        public event EventHandler<DeviceRemovedAddedEventArgs> OnDeviceRemoved;
        public event EventHandler<BarcodeEventArgs> OnBarcodeDetected;

        public VideoCaptureMode Mode { get; set; }
        public VideoCaptureSource Video_CaptureDevice { get; set; }
        public AudioCaptureSource Audio_CaptureDevice { get; set; }
        public IVideoCaptureBaseOutput Output_Format { get; set; }
        public string Output_Filename { get; set; }
        public bool Audio_Effects_Enabled { get; set; }
        public bool Video_Effects_Enabled { get; set; }
        public bool Audio_PlayAudio { get; set; }
        public bool Audio_RecordAudio { get; set; }
        public bool Barcode_Reader_Enabled { get; set; }
        public bool Debug_Mode { get; set; }
        public string Debug_Dir { get; set; }

        /// <summary>
        /// Accepts the call; the stand-in makes and checks no licence.
        /// </summary>
        public void SetLicenseKey(string inKey, string inUserName, string inEmail)
        {
        }

        public List<VideoCaptureDeviceInfo> Video_CaptureDevices()
        {
            return new List<VideoCaptureDeviceInfo>();
        }

        public List<AudioCaptureDeviceInfo> Audio_CaptureDevices()
        {
            return new List<AudioCaptureDeviceInfo>();
        }

        public IEnumerable<string> Video_Codecs()
        {
            return new List<string>();
        }

        public IEnumerable<string> Audio_Codecs()
        {
            return new List<string>();
        }

        /// <summary>
        /// With no capture device there is nothing to start: the error is reported through OnError.
        /// </summary>
        public void Start()
        {
            mState = PlaybackState.Free;
            OnError?.Invoke(this, new ErrorsEventArgs(DebugLevel.Error, "No video capture device found" + (Video_CaptureDevice?.Name == null ? "" : ": " + Video_CaptureDevice.Name)));
        }

        public void Stop()
        {
            mState = PlaybackState.Free;
        }

        public PlaybackState State()
        {
            return mState;
        }

        /// <summary>
        /// No frame without a device.
        /// </summary>
        public Bitmap Frame_GetCurrent()
        {
            return null;
        }

        /// <summary>
        /// Null: the control is not supported (there is no device).
        /// </summary>
        public VideoCaptureDeviceCameraControlValue Video_CaptureDevice_CameraControl_Get(CameraControlProperty inProperty)
        {
            return null;
        }

        public void Video_CaptureDevice_CameraControl_Set(CameraControlProperty inProperty, VideoCaptureDeviceCameraControlValue inValue)
        {
        }

        public void Video_CaptureDevice_SettingsDialog_Show(IntPtr inOwner, string inName, PropertyPageType inPage)
        {
            MessageBox.Show("No video capture device is installed.", "Video Capture");
        }

        public void Audio_CaptureDevice_SettingsDialog_Show(IntPtr inOwner, string inName)
        {
            MessageBox.Show("No audio capture device is installed.", "Audio Capture");
        }

        public void Audio_Effects_Clear(int inIndex)
        {
        }

        public void Video_Effects_Clear()
        {
        }
    }
}
