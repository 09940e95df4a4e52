/*
 * Edits one camera's capture settings in a modal dialog, and applies the same stored settings to a
 * capture object through the static ConfigureCamera. Each setting is read and written through
 * ConnMgr under a key built from the prefix plus the area; the polygraph storage path is the one
 * key without that prefix. The constructor stops capture and remembers whether it was playing.
 * LoadData fills the combo boxes from the capture library's device and codec lists and selects the
 * stored values, Save writes each control's text back under the same key names, and closing the
 * form restarts capture if it had been running. Output formats are stored as assembly-qualified
 * type names and created by reflection. Codecs are probed and set through reflection, trying
 * either a plain or a Custom_ property, because the output classes differ in which codec property
 * they expose.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NodaTime;

namespace HQ.Camera
{
	public class CameraOptionsVF : System.Windows.Forms.Form
	{
		/// <summary>
		/// Source and sink of every stored setting; both LoadData/Save and ConfigureCamera go
		/// through it, so key names must stay identical in all three.
		/// </summary>
		ConnMgr								mConnMgr = null;

		/// <summary>
		/// Capture object shared with the caller: stopped in the constructor, queried for devices
		/// and codecs, and restarted in CameraOptionsVF_FormClosing.
		/// </summary>
		VisioForge.Core.VideoCapture.VideoCaptureCore				mVideoCapture = null;		
		/// <summary>
		/// Device whose name matches the capture object's current device; null when there is no
		/// current device or no match, in which case the resolution and frame-rate lists use fixed
		/// fallbacks.
		/// </summary>
		VisioForge.Core.Types.VideoCapture.VideoCaptureDeviceInfo	mDeviceItem = null;
		String						mPrefix;
		String						mArea;
		/// <summary>
		/// Changed only by the folder picker in c_Debug_CheckedChanged and written back on Save
		/// unchanged otherwise, so unchecking Debug keeps the stored folder.
		/// </summary>
		String						mDebugFolder;
		/// <summary>
		/// True only if capture was playing when the dialog opened; read once at close to decide
		/// whether to restart.
		/// </summary>
		bool						mWasStarted = false;
		/// <summary>
		/// Set during LoadData so that checking c_Debug from a stored TRUE does not pop up the
		/// folder picker.
		/// </summary>
		bool						mLoading = false;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_Resolution;
		private System.Windows.Forms.ComboBox cb_VideoCodec;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cb_AudioCodec;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.CheckBox c_Debug;
		private System.Windows.Forms.ComboBox cb_FrameRate;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cb_OutputFormat;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button b_AudioSettings;
		private System.Windows.Forms.Button b_VideoOptions;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.ComboBox cb_AudioInput;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label l_PolyPath;
		private System.Windows.Forms.TextBox t_PolyPath;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// InitializeComponent must run first so the controls exist before LoadData fills them.
		/// </summary>
		public CameraOptionsVF(ConnMgr inConnMgr, VisioForge.Core.VideoCapture.VideoCaptureCore inVideoCapture, String inPrefix, String inArea)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;
			mVideoCapture = inVideoCapture;
			mPrefix = inPrefix;
			mArea = inArea;
			// The null-conditional yields a null match instead of an exception when no device is
			// current.
			mDeviceItem = mVideoCapture.Video_CaptureDevices().FirstOrDefault(device => device.Name == mVideoCapture.Video_CaptureDevice?.Name);
				
			// Read before Stop, since Stop changes the state that this line records.
			mWasStarted = mVideoCapture.State() == VisioForge.Core.Types.PlaybackState.Play;		
			mVideoCapture.Stop();
			LoadData();
			
		}
		
		private void LoadData()
		{
  			mLoading = true;

			String regKeyBase = mPrefix + mArea;

			// An unset value shows as an empty box; Save writes the box text back even when it is
			// empty.
			t_PolyPath.Text = mConnMgr.ReadLocalSetting("PolygraphVideoStorage", null) ?? "";
			
			String s = "FALSE";
			// Only the exact text TRUE checks the box; any other stored value, such as true or 1,
			// leaves it unchecked.
			s = mConnMgr.ReadLocalSetting(regKeyBase + "Debug", s);
			if(s != null && s.Length > 0)
			{
				c_Debug.Checked = s.CompareTo("TRUE") == 0;
			}
			mDebugFolder = mConnMgr.ReadLocalSetting(regKeyBase + "DebugFolder", "");		

			// Video Codec
			foreach (String codecName in mVideoCapture.Video_Codecs())
			{
				cb_VideoCodec.Items.Add(codecName);
			}

			s = "MJPEG Compressor";
			// s was just set, so the conditional always passes MJPEG Compressor as the default for
			// a missing setting.
			s = mConnMgr.ReadLocalSetting(regKeyBase + "VideoCodec", s == null || s.Length == 0? "MJPEG Compressor" : s);
			if (s != null && s.Length > 0)
			{
				// FindStringExact returns -1 when the stored codec is not installed, which leaves
				// nothing selected.
				cb_VideoCodec.SelectedIndex = cb_VideoCodec.FindStringExact(s);
			}

			// Output Formats
			cb_OutputFormat.Items.Add(new OutputFormat("ACM", typeof(VisioForge.Core.Types.Output.ACMOutput), "acm"));
			cb_OutputFormat.Items.Add(new OutputFormat("Animated GIF", typeof(VisioForge.Core.Types.Output.AnimatedGIFOutput), "gif"));
			cb_OutputFormat.Items.Add(new OutputFormat("AVI", typeof(VisioForge.Core.Types.Output.AVIOutput), "avi"));
			cb_OutputFormat.Items.Add(new OutputFormat("Direct Capture AVI", typeof(VisioForge.Core.Types.Output.DirectCaptureAVIOutput), "avi"));
			cb_OutputFormat.Items.Add(new OutputFormat("Direct Capture DV", typeof(VisioForge.Core.Types.Output.DirectCaptureDVOutput), "dv"));
			cb_OutputFormat.Items.Add(new OutputFormat("Direct Capture MP4", typeof(VisioForge.Core.Types.Output.DirectCaptureMP4Output), "mp4"));
			cb_OutputFormat.Items.Add(new OutputFormat("Direct Capture MPEG", typeof(VisioForge.Core.Types.Output.DirectCaptureMPEGOutput), "mpg"));
			cb_OutputFormat.Items.Add(new OutputFormat("DV", typeof(VisioForge.Core.Types.Output.DVOutput), "dv"));
			cb_OutputFormat.Items.Add(new OutputFormat("FFMPEG DLL", typeof(VisioForge.Core.Types.Output.FFMPEGOutput), "mpg"));
			cb_OutputFormat.Items.Add(new OutputFormat("FFMPEG EXE", typeof(VisioForge.Core.Types.Output.FFMPEGEXEOutput), "mpg"));
			cb_OutputFormat.Items.Add(new OutputFormat("FLAC", typeof(VisioForge.Core.Types.Output.FLACOutput), "flc"));
			cb_OutputFormat.Items.Add(new OutputFormat("M4A", typeof(VisioForge.Core.Types.Output.M4AOutput), "m4a"));
			cb_OutputFormat.Items.Add(new OutputFormat("MP3", typeof(VisioForge.Core.Types.Output.MP3Output), "mp3"));
			cb_OutputFormat.Items.Add(new OutputFormat("MP4", typeof(VisioForge.Core.Types.Output.MP4Output), "mp4"));
			cb_OutputFormat.Items.Add(new OutputFormat("Ogg-Vorbis", typeof(VisioForge.Core.Types.Output.OGGVorbisOutput), "ogg"));
			cb_OutputFormat.Items.Add(new OutputFormat("VLC", typeof(VisioForge.Core.Types.Output.VLCEXEOutput), "vlc"));
			cb_OutputFormat.Items.Add(new OutputFormat("WebM", typeof(VisioForge.Core.Types.Output.WebMOutput), "mpg"));
			cb_OutputFormat.Items.Add(new OutputFormat("WMA", typeof(VisioForge.Core.Types.Output.WMAOutput), "wma"));
			cb_OutputFormat.Items.Add(new OutputFormat("WMV", typeof(VisioForge.Core.Types.Output.WMVOutput), "wmv"));

			// The match is an exact string comparison on the full assembly-qualified name, so a
			// stored name with different assembly details selects nothing.
			s = mConnMgr.ReadLocalSetting(regKeyBase + "OutputFormat", typeof(VisioForge.Core.Types.Output.MP4Output).AssemblyQualifiedName);
			if(s != null && s.Length > 0)
			{
				foreach(OutputFormat outputFormatItem in cb_OutputFormat.Items)
				{
					if(s == outputFormatItem.VFType.AssemblyQualifiedName)
					{
						// Setting SelectedItem raises cb_OutputFormat_SelectedIndexChanged, which
						// enables or disables the codec controls and fills the resolutions before
						// the next step runs.
						cb_OutputFormat.SelectedItem = outputFormatItem;
						break;
					}
				}  
			}

			// Runs after the output format handler may already have filled the list;
			// SetupResolutions keeps an existing selection.
			SetVideoOptions();

			s = mConnMgr.ReadLocalSetting(regKeyBase + "AudioInput", null);
			cb_AudioInput.Items.Clear();
			// Stays -1 when no device name equals the stored one; with duplicate names the last
			// match wins.
			int nSelIndex = -1;
			foreach(VisioForge.Core.Types.VideoCapture.AudioCaptureDeviceInfo audioCaptureDeviceInfo in mVideoCapture.Audio_CaptureDevices())
			{
				cb_AudioInput.Items.Add(audioCaptureDeviceInfo.Name);
				if(s != null && s == audioCaptureDeviceInfo.Name)
				{
					nSelIndex = cb_AudioInput.Items.Count - 1;
				}
			}
			if(nSelIndex != -1)
			{
				cb_AudioInput.SelectedIndex = nSelIndex;
			}
			// A list of zero or one device is shown disabled because there is nothing to choose.
			cb_AudioInput.Enabled = cb_AudioInput.Items.Count > 1;

			foreach (String codecName in mVideoCapture.Audio_Codecs())
			{
				cb_AudioCodec.Items.Add(codecName);
			}

			s = mConnMgr.ReadLocalSetting(regKeyBase + "AudioCodec", "Microsoft ADPCM");
			if (s != null && s.Length > 0)
			{
				cb_AudioCodec.SelectedIndex = cb_AudioCodec.FindStringExact(s);
			}
			// This count-based value overrides what the output format handler set earlier, so the
			// block below reapplies the format's own audio capability.
			cb_AudioCodec.Enabled = cb_AudioCodec.Items.Count > 1;

			OutputFormat item = cb_OutputFormat.SelectedItem as OutputFormat;
			if (item != null)
			{
				HQ.App.Logger logger = App.Logger.gLogger;
				var outputFormat = CreateOutputFormat(item.VFType, logger);;
				if (outputFormat != null)
				{
					// A writable Audio_Codec or Custom_Audio_Codec is enough, matching the two
					// properties ConfigureCamera tries in that order.
					bool bCodec = HasProperty(outputFormat, "Audio_Codec", true, logger) || HasProperty(outputFormat, "Custom_Audio_Codec", true, logger);
					cb_AudioCodec.Enabled = bCodec;
				}
			}
  			mLoading = false;
		}

		/// <summary>
		/// Writes every control's current text, including empty text, under the same keys that
		/// LoadData and ConfigureCamera read.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			String regKeyBase = mPrefix + mArea;
			string s = null;

			if (c_Debug.Checked)
			{
				s = "TRUE";
			}
			else
			{
				s = "FALSE";
			}
			mConnMgr.SaveLocalSetting(regKeyBase + "Debug", s);
			mConnMgr.SaveLocalSetting(regKeyBase + "DebugFolder", mDebugFolder);

			s = cb_VideoCodec.Text;
			mConnMgr.SaveLocalSetting(regKeyBase + "VideoCodec", s);

			// With no output format selected, AVIOutput with extension avi is stored.
			OutputFormat outputFormatItem = (cb_OutputFormat.SelectedItem != null) ? (OutputFormat)cb_OutputFormat.SelectedItem : new OutputFormat("", typeof(VisioForge.Core.Types.Output.AVIOutput), "avi");
			s = outputFormatItem.VFType.AssemblyQualifiedName;
			mConnMgr.SaveLocalSetting(regKeyBase + "OutputFormat", s);
			mConnMgr.SaveLocalSetting(regKeyBase + "OutputExt", outputFormatItem.VFExtension);			

			// Saves the resolution display name; ConfigureCamera assigns this text directly to the
			// device's Format.
			s = cb_Resolution.Text;
			mConnMgr.SaveLocalSetting(regKeyBase + "VideoRes", s);

			// Saves frame-rate text; ConfigureCamera parses it as a double and uses 20 if parsing
			// fails.
			s = cb_FrameRate.Text;
			mConnMgr.SaveLocalSetting(regKeyBase + "VideoRate", s);

			s = cb_AudioInput.Text;
			mConnMgr.SaveLocalSetting(regKeyBase + "AudioInput", s);

			s = cb_AudioCodec.Text;
			mConnMgr.SaveLocalSetting(regKeyBase + "AudioCodec", s);

			mConnMgr.SaveLocalSetting("PolygraphVideoStorage", t_PolyPath.Text);

			// Close raises FormClosing, which restarts capture if it was playing; Cancel reaches
			// the same handler through the form's CancelButton.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Returns true only if obj's type has a public property with that name and a public setter
		/// (or a getter when inNeedsSetter is false). Any exception, such as an ambiguous name, is
		/// logged at debug level and reported as false.
		/// </summary>
		static private bool HasProperty(Object obj, string inProperty, bool inNeedsSetter, HQ.App.Logger inLogger)
		{
			try
			{
				Type objType = obj.GetType();
				inLogger.Debug($"HasProperty: obj is of type {objType.ToString()}");

				// Set/Get Property Value
				PropertyInfo propInfo = obj.GetType().GetProperty(inProperty);
				if (propInfo == null)
				{
					inLogger.Debug($"HasProperty: Could not get {inProperty}");
					return false;
				}

				if(inNeedsSetter)
				{
					MethodInfo setter = propInfo.GetSetMethod();
					if (setter == null)
					{
						inLogger.Debug($"HasProperty: Could not find setter for {inProperty}");
						return false;
					}
				}
				else
				{
					MethodInfo getter = propInfo.GetGetMethod();
					if (getter == null)
					{
						inLogger.Debug($"HasProperty: Could not find getter for {inProperty}");
						return false;
					}
				}
				inLogger.Debug($"HasProperty: Property {inProperty} is available");
			
			}
			catch(Exception ex)
			{
				inLogger.Debug("Could not get or use " + inProperty + "; " + ex.Message);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Reads a public property by reflection and returns (true, value) on success. A missing
		/// property or getter, a value that does not cast to T, or any other exception returns
		/// (false, default) instead of throwing.
		/// </summary>
		static private (bool,T) GetPropertyValue<T>(Object obj, string inProperty, HQ.App.Logger inLogger)
		{
			try
			{
				Type objType = obj.GetType();
				inLogger.Debug($"GetPropertyValue: obj is of type {objType.ToString()}");

				// Set/Get Property Value
				PropertyInfo propInfo = obj.GetType().GetProperty(inProperty);
				if (propInfo == null)
				{
					inLogger.Debug($"GetPropertyValue: Could not get {inProperty}");
					return (false, default);
				}

				MethodInfo getter = propInfo.GetGetMethod();
				if (getter == null)
				{
					inLogger.Debug($"GetPropertyValue: Could not find getter for {inProperty}");
					return (false, default);
				}
				var value = (T)getter.Invoke(obj, null);
				inLogger.Debug($"GetPropertyValue: Property {inProperty} value is {value.ToString()}");
				return (true, value);
			}
			catch(Exception ex)
			{
				inLogger.Debug("Could not get or use " + inProperty + "; " + ex.Message);
				return (false, default);
			}
		}

		/// <summary>
		/// Copies one stored setting into a property of obj as a string. A missing or empty setting
		/// returns false before obj is touched. A property that does not accept a string makes
		/// Invoke throw, which is caught and reported as false.
		/// </summary>
		static private bool SetPropertyValue(ConnMgr inConnMgr, string inRegKeyBase, string inRegKey, string inDefaultValue, Object obj, string inProperty, HQ.App.Logger inLogger)
		{
			try
			{
				string s = inConnMgr.ReadLocalSetting(inRegKeyBase + inRegKey, null);
				if (string.IsNullOrEmpty(s))
				{
					inLogger.Debug($"SetPropertyValue: Could not get value {inRegKey}");
					return false;
				}

				Type objType = obj.GetType();
				inLogger.Debug($"SetPropertyValue: obj is of type {objType.ToString()}");
				
				// Set/Get Property Value
				PropertyInfo propInfo = obj.GetType().GetProperty(inProperty);
				if (propInfo == null)
				{
					inLogger.Debug($"SetPropertyValue: Could not get {inProperty}");
					return false;
				}

				MethodInfo setter = propInfo.GetSetMethod();
				if (setter == null)
				{
					inLogger.Debug($"SetPropertyValue: Could not find setter for {inProperty}");
					return false;
				}
				// The raw setting text is passed unconverted, e.g. a stored AudioCodec of
				// Microsoft ADPCM becomes the property value as-is.
				setter.Invoke(obj, new Object[] {s});
				inLogger.Debug($"SetPropertyValue: Property {inProperty} set to {s}");
			}
			catch(Exception ex)
			{
				inLogger.Debug("Could not get or use " + inProperty + "; " + ex.Message);
				return false;
			}
			return true;

		}
		
		/// <summary>
		/// Resolves the stored output type name and assigns a new instance to Output_Format. Any
		/// name containing MP4Output is rewritten to this process's MP4Output name and saved. A
		/// name that does not resolve is replaced by MP4Output and saved as well.
		/// </summary>
		static private void SetOutputFormat(ConnMgr inConnMgr, string key, VisioForge.Core.VideoCapture.VideoCaptureCore inVideoCapture, HQ.App.Logger inLogger)
		{
			bool bSet = false;
			string formatString = inConnMgr.ReadLocalSetting(key + "OutputFormat", typeof(VisioForge.Core.Types.Output.MP4Output).AssemblyQualifiedName);
			if (formatString.Contains("MP4Output"))
			{
				formatString = typeof(VisioForge.Core.Types.Output.MP4Output).AssemblyQualifiedName;
				inConnMgr.SaveLocalSetting(key + "OutputFormat", formatString);
			}
			if (formatString != null)
			{
				try
				{
					// Passing false makes GetType return null instead of throwing when the type
					// cannot be loaded.
					Type type = System.Type.GetType(formatString,false);
					if (type == null)
					{
						type = typeof(VisioForge.Core.Types.Output.MP4Output);
						formatString = type.AssemblyQualifiedName; 
						inConnMgr.SaveLocalSetting(key + "OutputFormat", formatString);
					}
					if (type != null)
					{
						// CreateOutputFormat returns null on failure, which leaves bSet false and
						// triggers the fallback below.
						inVideoCapture.Output_Format = CreateOutputFormat(type, inLogger);
						if (inVideoCapture.Output_Format != null)
						{
							bSet = true;
						}
					}
					else
					{
						inLogger.Error("Could not find output format Type: " + formatString);
					}
				}
				catch(Exception ex)
				{
					inLogger.Error("SetOutputFormat - " + ex.Message);
				}
			}
			// After this method, Output_Format is never null: it is either the created instance or
			// a new MP4Output, and the setting is rewritten to match.
			if (!bSet)
			{
				inVideoCapture.Output_Format = new VisioForge.Core.Types.Output.MP4Output();
				formatString = typeof(VisioForge.Core.Types.Output.MP4Output).AssemblyQualifiedName; 
				inConnMgr.SaveLocalSetting(key + "OutputFormat", formatString);

			}
		}
		
		/// <summary>
		/// Uses the parameterless constructor. A type without one yields a null constructor, and
		/// invoking it throws; that exception and any cast failure are logged and give null.
		/// </summary>
		static private VisioForge.Core.Types.Output.IVideoCaptureBaseOutput CreateOutputFormat(Type inOutputFormatType, HQ.App.Logger inLogger)
		{
			try
			{
				var constructor = inOutputFormatType.GetConstructor(System.Type.EmptyTypes);
				var outputFormat = (VisioForge.Core.Types.Output.IVideoCaptureBaseOutput)constructor.Invoke(null);
				return outputFormat;
			}
			catch (Exception exc)
			{
				inLogger.Error("CreateOutputFormat - " + exc.Message);
			}
			return null;
		}

		/// <summary>
		/// Order matters: the output format must be set before the video and audio codec steps,
		/// because those set properties on Output_Format. A null logger is replaced so the helpers
		/// can log unconditionally.
		/// </summary>
		public static void ConfigureCamera(ConnMgr inConnMgr, VisioForge.Core.VideoCapture.VideoCaptureCore inVideoCapture, VisioForge.Core.Types.VideoCapture.VideoCaptureDeviceInfo deviceInfo, string inPrefix, string inArea, HQ.App.Logger inLogger)
		{
			if (inLogger == null)
			{
				inLogger = new App.NullLogger();
			}
			String s;
			string regKeyBase = inPrefix + inArea;

			if (deviceInfo == null)
			{
				// Requires a current capture device whose name is in the device list; otherwise
				// First throws.
				deviceInfo = inVideoCapture.Video_CaptureDevices().First(device => device.Name == inVideoCapture.Video_CaptureDevice.Name);
			}

			// Video Debug Mode
			string debugMode = inConnMgr.ReadLocalSetting(regKeyBase + "Debug", "FALSE");
			// As in LoadData, only the exact text TRUE turns debug on.
			bool bDebug = debugMode.CompareTo("TRUE") == 0;
			if (bDebug)
			{
				// Video Debug Folder
				debugMode = inConnMgr.ReadLocalSetting(regKeyBase + "DebugFolder", null);
				// Debug stays off when no folder is stored, even if the flag is TRUE.
				if (string.IsNullOrEmpty(debugMode))
				{
					bDebug = false;
				}
				else
				{
					inVideoCapture.Debug_Dir = debugMode;
				}
				// Assigned only when the stored flag is TRUE, so a FALSE flag leaves the capture
				// object's existing Debug_Mode as it was.
				inVideoCapture.Debug_Mode = bDebug;
			}

			// Video Output Format
			SetOutputFormat(inConnMgr, regKeyBase, inVideoCapture, inLogger);

			// Custom_Video_Codec is tried whenever the first call fails for any reason, including
			// a missing setting, in which case it also returns false.
			if (!SetPropertyValue(inConnMgr, regKeyBase, "VideoCodec", null, inVideoCapture.Output_Format, "Video_Codec", inLogger))
			{
				SetPropertyValue(inConnMgr, regKeyBase, "VideoCodec", null, inVideoCapture.Output_Format, "Custom_Video_Codec", inLogger);
			}
			
			// Video/Capture Resolution
			s = inConnMgr.ReadLocalSetting(regKeyBase + "VideoRes", null);
			// With no stored resolution, the first format 640 wide is used, else 800, else 1024.
			// For example, a device offering only 1280 and 800 widths gets the 800 format's name.
			if(s == null && deviceInfo != null)
			{
				var videoFormat = deviceInfo.VideoFormats.FirstOrDefault(format => format.Width == 640);
				if(videoFormat == null) videoFormat = deviceInfo.VideoFormats.FirstOrDefault(format => format.Width == 800);
				if(videoFormat == null) videoFormat = deviceInfo.VideoFormats.FirstOrDefault(format => format.Width == 1024);
				if(videoFormat != null) s = videoFormat.Name;
			}
			if (s != null)
			{
				// Format_UseBest must be turned off for the explicit Format to be used; when no
				// format was found, the library picks one.
				inVideoCapture.Video_CaptureDevice.Format_UseBest = false;
				inVideoCapture.Video_CaptureDevice.Format = s;
			}
			else
			{
				inVideoCapture.Video_CaptureDevice.Format_UseBest = true;
			}
			
			// Video/Capture Framerate
			s = inConnMgr.ReadLocalSetting(regKeyBase + "VideoRate", "20");
			double d = 20d;
			// TryParse uses the current culture; text such as abc gives 20.
			if (!double.TryParse(s, out d)) d = 20d;
			inVideoCapture.Video_CaptureDevice.FrameRate = new VisioForge.Core.Types.VideoFrameRate(d);
			
			// Audio Input		
			s = inConnMgr.ReadLocalSetting(regKeyBase + "AudioInput", null);
			if (s != null)
			{
				// An exact name match is required; if none is found, the capture object's audio
				// device is left unchanged.
				var selectedAudioCaptureDeviceInfo = inVideoCapture.Audio_CaptureDevices().FirstOrDefault(ac => ac.Name == s);
				if (selectedAudioCaptureDeviceInfo != null)
				{
					inVideoCapture.Audio_CaptureDevice = new VisioForge.Core.Types.VideoCapture.AudioCaptureSource(selectedAudioCaptureDeviceInfo);
				}
			}
			
			// Audio Codec
			if (!SetPropertyValue(inConnMgr, regKeyBase, "AudioCodec", null, inVideoCapture.Output_Format, "Audio_Codec", inLogger))
			{
				SetPropertyValue(inConnMgr, regKeyBase, "AudioCodec", null, inVideoCapture.Output_Format, "Custom_Audio_Codec", inLogger);
			}
		}
		private void SetVideoOptions()
		{
			SetupResolutions();

		}

		/// <summary>
		/// Rebuilds the resolution list from the device's formats. The selection is chosen in this
		/// order: the current selection, then the stored VideoRes, then the first item starting
		/// with 640 (FindString is a prefix match), then the first item.
		/// </summary>
		private void SetupResolutions()
		{

			// The current selection is captured before Clear discards it.
			string selectedItem1 = cb_Resolution.SelectedValue == null ? null : cb_Resolution.SelectedItem.ToString();

			cb_Resolution.Items.Clear();

			if (mDeviceItem != null)
			{
				foreach (var videoCaptureDeviceFormat in mDeviceItem.VideoFormats)
				{
					cb_Resolution.Items.Add(videoCaptureDeviceFormat.Name);
				}
			}

			// Used when there is no matched device or the device reports no formats.
			if (cb_Resolution.Items.Count == 0)
			{
				cb_Resolution.Items.Add("640x480 RGB, 16 bit");
				cb_Resolution.Items.Add("640x480 RGB, 24 bit");
				cb_Resolution.Items.Add("640x480 YUY2, 16 bit");
				cb_Resolution.Items.Add("640x480 YUY2, 24 bit");
			}

			String s = selectedItem1;
			if (s == null)
			{
				s = mConnMgr.ReadLocalSetting(mPrefix + mArea + "VideoRes", null);
			}
			if (s == null)
			{
				int nSelectIndex = cb_Resolution.FindString("640");
				if (nSelectIndex != -1)
				{
					s = cb_Resolution.Items[nSelectIndex].ToString();
				}
				else
				{
					if (cb_Resolution.Items.Count > 0)
					{
						s = cb_Resolution.Items[0].ToString();
					}
				}
			}
			if (s != null && s.Length > 0)
			{
				// A stored resolution absent from the list gives -1, leaving nothing selected and
				// the frame-rate list unfilled until the user picks one.
				cb_Resolution.SelectedIndex = cb_Resolution.FindStringExact(s);
			}
		}

		/// <summary>
		/// Runs on each resolution change and looks up the device format at the same index as the
		/// selected resolution. That lookup relies on cb_Resolution having been filled from
		/// VideoFormats in order.
		/// </summary>
		private void SetupFrameRates()
		{
			string selectedItem1 = cb_FrameRate.SelectedValue == null ? null : cb_FrameRate.SelectedValue.ToString();

			cb_FrameRate.Items.Clear();

			if (mDeviceItem != null && cb_Resolution.SelectedIndex >= 0)
			{
				VisioForge.Core.Types.VideoCapture.VideoCaptureDeviceFormat videoCaptureDeviceFormat = mDeviceItem.VideoFormats[cb_Resolution.SelectedIndex];
				if(videoCaptureDeviceFormat != null)
				{
					foreach(VisioForge.Core.Types.VideoFrameRate videoFrameRate in videoCaptureDeviceFormat.FrameRates)
					{
						// Only non-empty rates from 10 to 30 inclusive are listed; for a format
						// offering 5, 15 and 60 only 15 appears.
						if (!videoFrameRate.IsEmpty && videoFrameRate.Value >= 10 && videoFrameRate.Value <= 30)
						{
							cb_FrameRate.Items.Add(videoFrameRate);
						}
                    }
				}
			}

			// The fallback offers the same 10–30 range as fixed text entries.
			if (cb_FrameRate.Items.Count == 0)
			{
				cb_FrameRate.Items.Add("10");
				cb_FrameRate.Items.Add("15");
				cb_FrameRate.Items.Add("20");
				cb_FrameRate.Items.Add("25");
				cb_FrameRate.Items.Add("30");
			}

			String s = selectedItem1;
			if (s == null)
			{
				// When there is no current selection, the stored rate or 10 is matched against
				// each item's display text.
				s = mConnMgr.ReadLocalSetting(mPrefix + mArea + "VideoRate", "10");
			}
			if (s != null && s.Length > 0)
			{
				cb_FrameRate.SelectedIndex = cb_FrameRate.FindStringExact(s);
			}
		}

		private void cb_Resolution_SelectedIndexChanged_1(object sender, System.EventArgs e)
		{
			this.SetupFrameRates();
		}

		private void cb_AudioCodec_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Keeps the settings button usable only when a codec is selected and the codec list is
			// enabled; this is also called directly after Enabled changes.
			if (this.cb_AudioCodec.SelectedIndex >= 0 && cb_AudioCodec.Enabled)
			{
				b_AudioSettings.Enabled = true;
			}
			else
			{
				b_AudioSettings.Enabled = false;
			}
		}

		private void b_AudioSettings_Click(object sender, System.EventArgs e)
		{
			if (this.cb_AudioCodec.SelectedIndex < 0) return;
			// Opens the library's settings dialog for the named codec, owned by this form.
			mVideoCapture.Audio_CaptureDevice_SettingsDialog_Show(this.Handle, cb_AudioCodec.Text);
		}

		private void cb_VideoCodec_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.cb_VideoCodec.SelectedIndex >= 0 && cb_VideoCodec.Enabled)
			{
				b_VideoOptions.Enabled = true;
			}
			else
			{
				b_VideoOptions.Enabled = false;
			}
		}

		private void b_VideoOptions_Click(object sender, System.EventArgs e)
		{
			if (this.cb_VideoCodec.SelectedIndex < 0) return;
			this.mVideoCapture.Video_CaptureDevice_SettingsDialog_Show(this.Handle, cb_VideoCodec.Text, default(VisioForge.Core.Types.PropertyPageType));
		}

		private void cb_OutputFormat_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With no format selected, both codec lists and their settings buttons are disabled.
			if(cb_OutputFormat.SelectedIndex < 0)
			{
				cb_AudioCodec.Enabled = false;
				b_AudioSettings.Enabled = false;
				cb_VideoCodec.Enabled = false;
				b_VideoOptions.Enabled = false;
			}
			else
			{
				HQ.App.Logger logger = HQ.App.Logger.gLogger;
				var outputFormat = (OutputFormat)cb_OutputFormat.SelectedItem;
				if (outputFormat == null) return;
				// Creates a throwaway instance only to probe which codec properties the format
				// class exposes.
				var vf = CreateOutputFormat(outputFormat.VFType, logger);
				if (vf == null) return;

				var bCodec = HasProperty(vf, "Audio_Codec", true, logger) || HasProperty(vf, "Custom_Audio_Codec", true, logger);
				cb_AudioCodec.Enabled = bCodec;
				// Called directly because changing Enabled does not raise SelectedIndexChanged, so
				// the button state would otherwise be stale.
				cb_AudioCodec_SelectedIndexChanged(this, null);

				bCodec = HasProperty(vf, "Video_Codec", true, logger) || HasProperty(vf, "Custom_Video_Codec", true, logger);
				cb_VideoCodec.Enabled = bCodec;
				cb_VideoCodec_SelectedIndexChanged(this, null);

				// Rebuilds the resolutions; the current selection is kept if still present.
				SetupResolutions();
			}
		}

		private void c_Debug_CheckedChanged(object sender, System.EventArgs e)
		{
			// The folder picker opens only when the box becomes checked by the user; Cancel keeps
			// the previous folder.
			if (!c_Debug.Checked) return;
			if (mLoading) return;

			DialogResult result = folderBrowserDialog1.ShowDialog();
			if(result == DialogResult.Cancel)
			{
				return;
			}
			mDebugFolder = folderBrowserDialog1.SelectedPath;
		}

		/// <summary>
		/// Runs for both Save and Cancel; a restart failure is shown to the user instead of
		/// propagating out of the close.
		/// </summary>
		private void CameraOptionsVF_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{				
			try
			{
  				if(mWasStarted)
				{
					mVideoCapture.Start();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "Could not restart video camera.  " + ex.Message, "Camera Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}  				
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraOptionsVF));
			this.label1 = new System.Windows.Forms.Label();
			this.cb_Resolution = new System.Windows.Forms.ComboBox();
			this.cb_VideoCodec = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cb_AudioCodec = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.c_Debug = new System.Windows.Forms.CheckBox();
			this.cb_FrameRate = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cb_OutputFormat = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.b_AudioSettings = new System.Windows.Forms.Button();
			this.b_VideoOptions = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.cb_AudioInput = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.l_PolyPath = new System.Windows.Forms.Label();
			this.t_PolyPath = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_Resolution
			// 
			resources.ApplyResources(this.cb_Resolution, "cb_Resolution");
			this.cb_Resolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Resolution.FormattingEnabled = true;
			this.cb_Resolution.Name = "cb_Resolution";
			this.cb_Resolution.SelectedIndexChanged += new System.EventHandler(this.cb_Resolution_SelectedIndexChanged_1);
			// 
			// cb_VideoCodec
			// 
			resources.ApplyResources(this.cb_VideoCodec, "cb_VideoCodec");
			this.cb_VideoCodec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_VideoCodec.FormattingEnabled = true;
			this.cb_VideoCodec.Name = "cb_VideoCodec";
			this.cb_VideoCodec.SelectedIndexChanged += new System.EventHandler(this.cb_VideoCodec_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// cb_AudioCodec
			// 
			resources.ApplyResources(this.cb_AudioCodec, "cb_AudioCodec");
			this.cb_AudioCodec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_AudioCodec.FormattingEnabled = true;
			this.cb_AudioCodec.Name = "cb_AudioCodec";
			this.cb_AudioCodec.SelectedIndexChanged += new System.EventHandler(this.cb_AudioCodec_SelectedIndexChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// c_Debug
			// 
			resources.ApplyResources(this.c_Debug, "c_Debug");
			this.c_Debug.Name = "c_Debug";
			this.c_Debug.UseVisualStyleBackColor = true;
			this.c_Debug.CheckedChanged += new System.EventHandler(this.c_Debug_CheckedChanged);
			// 
			// cb_FrameRate
			// 
			resources.ApplyResources(this.cb_FrameRate, "cb_FrameRate");
			this.cb_FrameRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_FrameRate.FormattingEnabled = true;
			this.cb_FrameRate.Name = "cb_FrameRate";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// cb_OutputFormat
			// 
			resources.ApplyResources(this.cb_OutputFormat, "cb_OutputFormat");
			this.cb_OutputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_OutputFormat.FormattingEnabled = true;
			this.cb_OutputFormat.Name = "cb_OutputFormat";
			this.cb_OutputFormat.SelectedIndexChanged += new System.EventHandler(this.cb_OutputFormat_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// b_AudioSettings
			// 
			resources.ApplyResources(this.b_AudioSettings, "b_AudioSettings");
			this.b_AudioSettings.Name = "b_AudioSettings";
			this.b_AudioSettings.UseVisualStyleBackColor = true;
			this.b_AudioSettings.Click += new System.EventHandler(this.b_AudioSettings_Click);
			// 
			// b_VideoOptions
			// 
			resources.ApplyResources(this.b_VideoOptions, "b_VideoOptions");
			this.b_VideoOptions.Name = "b_VideoOptions";
			this.b_VideoOptions.UseVisualStyleBackColor = true;
			this.b_VideoOptions.Click += new System.EventHandler(this.b_VideoOptions_Click);
			// 
			// folderBrowserDialog1
			// 
			resources.ApplyResources(this.folderBrowserDialog1, "folderBrowserDialog1");
			// 
			// cb_AudioInput
			// 
			resources.ApplyResources(this.cb_AudioInput, "cb_AudioInput");
			this.cb_AudioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_AudioInput.FormattingEnabled = true;
			this.cb_AudioInput.Name = "cb_AudioInput";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// l_PolyPath
			// 
			resources.ApplyResources(this.l_PolyPath, "l_PolyPath");
			this.l_PolyPath.Name = "l_PolyPath";
			// 
			// t_PolyPath
			// 
			resources.ApplyResources(this.t_PolyPath, "t_PolyPath");
			this.t_PolyPath.Name = "t_PolyPath";
			// 
			// CameraOptionsVF
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.t_PolyPath);
			this.Controls.Add(this.l_PolyPath);
			this.Controls.Add(this.cb_AudioInput);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.b_VideoOptions);
			this.Controls.Add(this.b_AudioSettings);
			this.Controls.Add(this.cb_OutputFormat);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_FrameRate);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.c_Debug);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.cb_AudioCodec);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cb_VideoCodec);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cb_Resolution);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CameraOptionsVF";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CameraOptionsVF_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// List entry for the output format combo: the display name goes to the PKListItem base
		/// constructor, VFType is matched and stored by its assembly-qualified name, and
		/// VFExtension is saved as OutputExt.
		/// </summary>
		class OutputFormat : PKListItem
		{
			public OutputFormat(string inDisplayName, System.Type inVFType, string inExtension)
				: base(inDisplayName)
			{
				this.VFName = inDisplayName;
				this.VFExtension = inExtension;
				this.VFType = inVFType;
			}

			public string VFName { get; set; }

			public System.Type VFType { get; set; }

			public string VFExtension { get; set; }

		}

	}
}
