/*
 * Shows a camera dialog that previews a VisioForge capture device, lets the user snap a photo, can
 * send that photo to Azure AI Vision to detect people and offer cropped versions, and hands back
 * the chosen image as JPEG bytes. Loading the form lists the devices, and selecting one runs
 * ConfigureVideoCapture. That method either mirrors the current VideoFormVF into a PictureBox
 * refreshed by a 100 ms timer, or starts a preview on the chosen device with its formats and zoom.
 * A snapshot fills mPhoto, FindPeopleShots fills cb_Images, and UseImage shows the pick. Save
 * encodes mPhoto into mPhotoBuffer, which Photo and FullPath expose once the dialog closes with
 * OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using VisioForge.Core.Types;
using VisioForge.Core.Types.VideoCapture;
using VisioForge.Core.Types.Events;
using VisioForge.Core.UI;
using VisioForge.Core.UI.WinForms;
using VisioForge.Core.VideoCapture;
using VisioForge.Core.VideoCapture.Session;
using VisioForge.Core;

namespace HQ {
    public partial class CameraFormVF : Form, ICameraForm {
        private ConnMgr				mConnMgr;
		/// <summary>
		/// Raised only while b_SnapPhoto_Click runs and lowered on each of its exit paths;
		/// cam_VF_OnError shows messages only while it is true.
		/// </summary>
		private bool				mReportErrors = false;
		private string				mAreaName = null;
		/// <summary>
		/// Holds the snapshot, and after UseImage, whichever entry of cb_Images is selected; Save
		/// encodes this image.
		/// </summary>
		private Image				mPhoto = null;
		/// <summary>
		/// Stays null until b_Save_Click runs.
		/// </summary>
		private byte[]				mPhotoBuffer = null;
		private VideoCaptureCore	cam_VF = null;
		private System.Windows.Forms.Timer	mMirrorTimer = null;
		private VideoFormVF			mVideoForm = null;
		/// <summary>
		/// Non-null only once MirrorViaTimer has laid its overlay over the live view.
		/// </summary>
		private PictureBox			mMirrorImage = null;



		public CameraFormVF(ConnMgr inConnMgr, string inAreaName) {
            InitializeComponent();

			// The capture core renders into the designer's VideoView, so it must be created after
			// InitializeComponent.
			cam_VF = new VideoCaptureCore(cam_VFView, true);
            cam_VF.OnError += new EventHandler<ErrorsEventArgs>(Cam_VF_OnError);
			cam_VF.OnLicenseRequired += cam_VF_OnLicenseRequired;
			mConnMgr = inConnMgr;
            mAreaName = inAreaName;
        }

        /// <summary>
        /// Reads the key, user name, e-mail and numeric licence level from server settings.
        /// Int32.Parse throws if the level setting is not a number, and a missing setting counts as
        /// 0. If the level the event requires is above the configured one, the error is logged and
        /// shown; for example, configured 1 and required 2 raise the message box. Otherwise the
        /// event is only logged at debug level.
        /// </summary>
        public static void SetVisioForgeKey(ConnMgr inConnMgr, Form inForm, VideoCaptureCore cam_VF, LicenseEventArgs e) {
            // Set license key & email
            string visioForgeKey = inConnMgr.GetServerValue("VisioForgeKey1", null);
            string username = inConnMgr.GetServerValue("VisioForgeUsername", null);
            string email = inConnMgr.GetServerValue("VisioForgeEmail", null);
            int licenseLevel = Int32.Parse(inConnMgr.GetServerValue("VisioForgeLicenseType", "0"));

            cam_VF.SetLicenseKey(visioForgeKey, username, email);

            if ((int)e.Level > licenseLevel) {
                MainForm.AppLogger.Error($"{e.Message}: {username}, {email}, {(LicenseLevel)licenseLevel}");
                MessageBox.Show(inForm, "The required VisioForge license level is higher than the license provided. " +
                    "Some features may not work or the video output may be tagged as unregistered.", "VisioForge License Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            } else {
                MainForm.AppLogger.Debug($"{e.Message}: {username}, {email}, {(LicenseLevel)licenseLevel}");
            }
        }


		private void cam_VF_OnLicenseRequired(object sender, LicenseEventArgs e) {
			SetVisioForgeKey(mConnMgr, this, cam_VF, e);
		}


		/// <summary>
		/// Both ERROR and WARNING events are logged as warnings; any other level is ignored.
		/// </summary>
		private void Cam_VF_OnError(object sender, ErrorsEventArgs e) {
            switch (e.Level) {
                case DebugLevel.ERROR: {
					HQ.App.Logger.gLogger.Warning(e.Message);
                    break;
                }
                case DebugLevel.WARNING: {
					HQ.App.Logger.gLogger.Warning(e.Message);
                    break;
                }
            }
        }

        private void CameraFormVF_Load(object sender, EventArgs e) {
            // Setting the selected camera here fires cb_Cameras_SelectedIndexChanged, so the
            // preview starts from form load.
            EnumerateCameras();
		}

        #region ICameraForm Members

        public string AreaName {
            get { return mAreaName; }
        }

        public Form Form {
            get { return this; }
        }

        public byte[] Photo {
            get { return mPhotoBuffer; }
        }

        public DateTime PhotoDateTime {
            // Returns the time of the read, not the time the photo was taken.
            get { return DateTime.Now; }
        }

        public string Ext {
            get { return ".jpg"; }
        }

        /// <summary>
        /// Each read writes the Photo bytes to a file named after the area in the user's Pictures
        /// folder, replacing any existing file. It throws if Photo is still null.
        /// </summary>
        public string FullPath {
            get {
                string fileOut = string.Format("{0}{1}{2}.{3}", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), 
                    System.IO.Path.DirectorySeparatorChar, mAreaName, this.Ext);

                System.IO.FileStream fs = new System.IO.FileStream(fileOut, System.IO.FileMode.Create, FileAccess.ReadWrite);
                var photo = this.Photo;
                fs.Write(this.Photo, 0, photo.Length);
                fs.Close();

                return fileOut;
            }
        }
        #endregion

        /*
         * Zoom on the camera does not affect mirrored images. To handle this, we take snapshots of a video form
         * running in mirrored mode, and display those snapshots into the original camera window, using a Picture Box.
         * Ugly, but effective.
         */

        private void EnumerateCameras() {
            // Add cameras to dropdown
            int selected = -1;
            // The camera is looked up first by the per-area key, then by the last-used key.
            // Failing both, it becomes an empty string, which no device name matches, so the first
            // device wins.
            string defaultCamera = null;
            defaultCamera = mConnMgr.ReadMachineSetting("CameraVF_" + mAreaName, defaultCamera);
            if (defaultCamera == null) {
                defaultCamera = mConnMgr.ReadMachineSetting("CameraVF_LastCamera", defaultCamera);
            }
            if (defaultCamera == null) {
                defaultCamera = "";
            }

            var cameras = cam_VF.Video_CaptureDevices();
            for (int i = 0; i < cameras.Count; ++i) {
                string cameraName = cameras[i].Name;
                cb_Cameras.Items.Add(cameraName);
                if (cameraName.CompareTo(defaultCamera) == 0) {
                    selected = i;
                }
            }

            // Falls back to the first device whenever the saved name is not present.
            if (selected == -1 && cb_Cameras.Items.Count >= 1) {
                selected = 0;
            }
            if (selected != -1) {
                cb_Cameras.SelectedIndex = selected;
            }

            // The user can switch only when two or more devices exist.
            cb_Cameras.Enabled = (cb_Cameras.Items.Count > 1);
		}

		private async void b_SnapPhoto_Click(object sender, EventArgs e) {
			mReportErrors = true;
			try {
				bool takeReg = true;
				// Sources are tried in order: the latest mirror frame, then a snapshot of the
				// current video form, then the capture core's current frame. Each is used only if
				// the one before gave null.
				if (mMirrorImage != null) {
					mPhoto = mMirrorImage.Image;
					takeReg = (mPhoto == null);
				}
				if ( takeReg) {
					var vf = CameraForm.CurrentVideoForm() as VideoFormVF;
					if ( vf != null) {
						mPhoto = vf.SnapPhoto();
						takeReg = (mPhoto == null);
					}
				}
				if ( takeReg) {
					mPhoto = cam_VF.Frame_GetCurrent();
					if ( mPhoto == null) {
						mReportErrors = false;
						MessageBox.Show(this, "Could not retrieve the photo.", "Error");
						return;
					}
				}

				await FindPeopleShots();
				// Index 1 is the first aspect-corrected person crop when detection added entries;
				// otherwise the original at index 0 is used.
				UseImage(cb_Images.Items.Count > 1 ? 1 : 0);

				b_Save.Enabled = true;
			} catch (Exception ex) {
				MessageBox.Show(this, "An error has occurred while taking the snapshot.\r\n\r\n" + ex.Message, "Error");
			}
			mReportErrors = false;
		}

		/// <summary>
		/// Rebuilds cb_Images with the original photo at index 0. If find-people is off or there is
		/// no photo, the list keeps only that entry and stays disabled. Otherwise the photo is sent
		/// as JPEG bytes for People analysis, and each detected person adds two entries. The list
		/// is re-enabled only when at least one person is found.
		/// </summary>
		async private Task FindPeopleShots() {
			cb_Images.Enabled = false;
			cb_Images.Items.Clear();
			PKListItem<Image> item = new PKListItem<Image>("Original Photo");
			item.Data = mPhoto;
			cb_Images.Items.Add(item);

			if (!c_FindPeople.Checked) {
				return;
			}
			if (mPhoto == null) {
				return;
			}

			// The analysis call takes raw bytes, so the in-memory image is encoded to JPEG first.
			MemoryStream ms = new MemoryStream();
			mPhoto.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

			byte[] buffer = new byte[ms.Length];
			ms.Position = 0;
			ms.Read(buffer, 0, buffer.Length);
			ms.Close();

			// Create an Image Analysis client.
			var endpoint = @"https://vision-service.example/";
			var credentials = @"YOUR_AZURE_VISION_KEY";
			var client = new Azure.AI.Vision.ImageAnalysis.ImageAnalysisClient(new System.Uri(endpoint), new Azure.AzureKeyCredential(credentials));
			if (client == null) {
				return;
			}
			var imageData = new System.BinaryData(buffer);

			// Analyze the image for people
			var result = await client.AnalyzeAsync(imageData, Azure.AI.Vision.ImageAnalysis.VisualFeatures.People);
			if (result == null) {
				return;
			}

			// Verify the image contains people:
			var people = result.Value.People;
			if (people == null || people.Values == null || people.Values.Count == 0) {
				return;
			}

			int index = 0;
			foreach (var personShot in people.Values) {
				// The pre-increment makes names start at "Option #1".
				ProcessPersonShot(personShot, $"Option #{++index}");
			}
			cb_Images.Enabled = true;
		}

		/// <summary>
		/// Adds the aspect-corrected crop and then the raw bounding-box crop. Two detected people
		/// therefore give five entries: the original plus four crops.
		/// </summary>
		private void ProcessPersonShot(Azure.AI.Vision.ImageAnalysis.DetectedPerson psc, string inImageName) {
			Bitmap cropped = ProcessPhoto(psc);
			PKListItem<Image> item = new PKListItem<Image>(inImageName);
			item.Data = cropped;
			cb_Images.Items.Add(item);

			cropped = ProcessPhotoNoAspect(psc);
			item = new PKListItem<Image>(inImageName + " (Orig AI)");
			item.Data = cropped;
			cb_Images.Items.Add(item);
		}

		/// <summary>
		/// Stretches exactly the detected bounding box into a bitmap the size of pb_Snapshot, so
		/// the person is distorted whenever the box's shape differs from the box control's.
		/// </summary>
		private Bitmap ProcessPhotoNoAspect(Azure.AI.Vision.ImageAnalysis.DetectedPerson psc) {
			var box = psc.BoundingBox;
			int x = box.X;
			int y = box.Y;
			Bitmap newImage = new Bitmap(pb_Snapshot.Width, pb_Snapshot.Height);
			Graphics gNew = Graphics.FromImage(newImage);

			// Keep the original width & height
			int width = box.Width;
			int height = box.Height;

			Rectangle destRect = pb_Snapshot.ClientRectangle;
			Rectangle srcRect = new Rectangle(x, y, width, height);
			gNew.DrawImage(mPhoto, destRect, srcRect, GraphicsUnit.Pixel);

			return newImage;
		}

		/// <summary>
		/// Keeps the box's top and height but resizes the width to the full photo's aspect ratio,
		/// centred on the box. Example: in a 1280x720 photo (ar 1.778), a box at x=600 with width
		/// 200 and height 360 gives outWidth 640 and x = 600 + (200-640)/2 = 380.
		/// </summary>
		private Bitmap ProcessPhoto(Azure.AI.Vision.ImageAnalysis.DetectedPerson psc) {
			var box = psc.BoundingBox;
			int x = box.X;
			int y = box.Y;
			Bitmap newImage = new Bitmap(pb_Snapshot.Width, pb_Snapshot.Height);
			Graphics gNew = Graphics.FromImage(newImage);

			float ar = (float)mPhoto.Width / (float)mPhoto.Height;

			// Initially keep the height and scale the width for the AR
			int width = box.Width;
			int height = box.Height;
			// The cast truncates toward zero.
			int outWidth = (int)(ar * height);
			x = x + (width - outWidth) / 2;
			width = outWidth;
			// A crop that starts left of the photo is pinned to the left edge.
			if (x < 0) {
				x = 0;
			}
			// A crop that runs past the right edge is shifted left. Example: x=870 with width 640
			// in a 1280-wide photo ends at 1510, so x becomes 640.
			if (width + x > mPhoto.Width) {
				x -= width + x - mPhoto.Width;
			}

			Rectangle destRect = pb_Snapshot.ClientRectangle;
			Rectangle srcRect = new Rectangle(x, y, width, height);
			gNew.DrawImage(mPhoto, destRect, srcRect, GraphicsUnit.Pixel);

			return newImage;
		}

		/// <summary>
		/// Setting SelectedIndex re-enters through cb_Images_SelectedIndexChanged with the same
		/// index, and the guard stops that recursion. mPhoto is replaced by the chosen entry, but
		/// the original stays reachable at index 0.
		/// </summary>
		private void UseImage(int inIndex) {
			if (cb_Images.SelectedIndex != inIndex) {
				cb_Images.SelectedIndex = inIndex;
			}
			var item = cb_Images.Items[inIndex] as PKListItem<Image>;
			mPhoto = item.Data;
			pb_Snapshot.Image = mPhoto;
		}

		private void CameraFormVF_FormClosing(object sender, FormClosingEventArgs e) {
			var vf = CameraForm.CurrentVideoForm() as VideoFormVF;
			// Detaches this view from the video form's mirror and stops the overlay refresh, so no
			// tick runs against a closed form.
			vf?.StopMirror(cam_VFView);
			mMirrorTimer?.Stop();
		}

		/// <summary>
		/// Lays a new PictureBox exactly over cam_VFView, borrowing pb_Snapshot's error image and
		/// size mode, and refreshes it from the video form every 100 ms, about ten frames a second.
		/// The live view is hidden only if the timer reports itself enabled; otherwise false lets
		/// StartMirror fall back.
		/// </summary>
		private bool MirrorViaTimer(VideoFormVF inVideoForm) {
			if (inVideoForm == null) {
				return false;
			}
			mMirrorImage = new PictureBox();
			mMirrorImage.Size = cam_VFView.Size;
			mMirrorImage.Location = cam_VFView.Location;
			mMirrorImage.BorderStyle = BorderStyle.Fixed3D;
			mMirrorImage.Visible = true;
			mMirrorImage.ErrorImage = pb_Snapshot.BackgroundImage;
			mMirrorImage.SizeMode = pb_Snapshot.SizeMode;
			this.Controls.Add(mMirrorImage);
			mMirrorImage.BringToFront();

			mVideoForm = inVideoForm;

			mMirrorTimer = new System.Windows.Forms.Timer();
			mMirrorTimer.Tick += MMirrorTimer_Tick;
			mMirrorTimer.Interval = 100;
			mMirrorTimer.Start();
			if (mMirrorTimer.Enabled) {
				cam_VFView.Visible = false;
				return true;
			}

			return false;
		}

		private void MMirrorTimer_Tick(object sender, EventArgs e) {
			// Each tick replaces the overlay image with a fresh snapshot of the video form.
			var img = mVideoForm.SnapPhoto();
			mMirrorImage.Image = img;
		}

		/// <summary>
		/// Returns false only when there is no current VideoFormVF or both mirroring methods fail.
		/// In that case the caller configures the local capture device instead.
		/// </summary>
		private bool StartMirror() {
			var vf = CameraForm.CurrentVideoForm() as VideoFormVF;
			if (vf == null) {
				return false;
			}

			// This is a special hack to show a timer-based snapshot when in "Mirror" mode.  Unfortunately, the visioforge bitmap
			// rendered in mirror mode does not reflect the zoom adjustments.
			if (MirrorViaTimer(vf)) {
				return true;
			}
			// If the above code somehow didn't equate to the correct behavior, resort to the old visioforge behavior
			else {
				if (vf.Mirror(cam_VFView)) {
					return true;
				}
			}
			return false;
		}

		private void ConfigureVideoCapture() {
            // The format list is hidden up front, so it shows only when a matching device's
            // formats are loaded below.
            cb_DeviceFormat.Enabled = false;
			cb_DeviceFormat.Visible = false;
            cb_DeviceFormat.Items.Clear();

            if (StartMirror()) {
                return;
            }

            if (cb_Cameras.SelectedIndex < 0) {
                return;
            }

			// Reselecting the device already in use returns without restarting the preview. Before
			// any device is set, the name is null, so the comparison falls through.
			if (cb_Cameras.Text.CompareTo(cam_VF.Video_CaptureDevice?.Name) == 0) {
				return;
			}

            try {
                cam_VF.Stop();

                int selectedFormat = -1;

                cam_VF.Video_CaptureDevice = new VideoCaptureSource(cb_Cameras.Text);

                // Fixes blurry image
                cam_VF.Video_CaptureDevice.Format_UseBest = true;
                
                foreach (VideoCaptureDeviceInfo camera in cam_VF.Video_CaptureDevices()) {
                    if (camera.Name == cam_VF.Video_CaptureDevice.Name) {
                        // Read name of stored format
                        string formatToSelect = mConnMgr.ReadLocalSetting("CAMERA_FORMAT", null);

                        foreach (VideoCaptureDeviceFormat format in camera.VideoFormats) {
                            cb_DeviceFormat.Items.Add(format.Name);
                            if (formatToSelect != null && formatToSelect == format.Name) {
                                selectedFormat = cb_DeviceFormat.Items.Count - 1;
                            }
                        }
                        cb_DeviceFormat.Enabled = true;
						cb_DeviceFormat.Visible = true;
						break;
                    }
                }

                VideoCaptureDeviceCameraControlValue zoomValue = cam_VF.Video_CaptureDevice_CameraControl_Get(CameraControlProperty.Zoom);
                // The slider is hidden when the device has no zoom control. Otherwise, a device
                // value outside the slider's 10–600 range throws, and the catch below reports it.
                if (zoomValue == null) {
                    t_Zoom.Visible = false;
                }
                else {
                    // Setting the value fires t_Zoom_ValueChanged, which writes the same zoom back
                    // to the device.
                    t_Zoom.Value = zoomValue.Value;
				}

                // According to visioforge forums, smaller frame rate gives better images.
                cam_VF.Video_CaptureDevice.FrameRate = VideoFrameRate.FPS_10;
                cam_VF.Mode = VideoCaptureMode.VideoPreview;

                // Calling PLAY produces a weird sound
                cam_VF.Audio_RecordAudio = false;
                cam_VF.Audio_PlayAudio = false;
                cam_VF.Start();
				// The format is selected only after Start. The selection event then restarts
				// capture with that format.
				if (selectedFormat != -1) {
					cb_DeviceFormat.SelectedIndex = selectedFormat;
				}
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        private void cb_DeviceFormat_SelectedIndexChanged(object sender, EventArgs e) {
            if (cb_DeviceFormat.SelectedIndex < 0) {
                return;
            }

            // Capture is stopped and restarted around the format change so the new format takes
            // effect.
            cam_VF.Stop();
            cam_VF.Video_CaptureDevice.Format = cb_DeviceFormat.Text;
            cam_VF.Video_CaptureDevice.Format_UseBest = false;
            cam_VF.Start();

            // Store name of format in registry
            mConnMgr.SaveLocalSetting("CAMERA_FORMAT", cb_DeviceFormat.Text);
        }

        private void cb_Cameras_SelectedIndexChanged(object sender, EventArgs e) {
            ConfigureVideoCapture();
        }

        private void cam_VF_OnError(object sender, ErrorsEventArgs e) {
            // Report error messages from video capture
            if (mReportErrors) {
                MessageBox.Show(e.Message);
            }
        }

        private void b_Save_Click(object sender, EventArgs e) {
            if (mPhoto == null) {
                return;
            }

            // Convert image to bytes for time stamper
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            mPhoto.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            // Photo returns this array to callers after the dialog closes.
            mPhotoBuffer = ms.GetBuffer();

            if (cb_Cameras.Text.Length > 0) {
                // These are the two keys EnumerateCameras reads, so the next opening preselects
                // this camera.
                mConnMgr.SaveMachineSetting("CameraVF_" + mAreaName, cb_Cameras.Text);
				mConnMgr.SaveMachineSetting("CameraVF_LastCamera", cb_Cameras.Text);
			}

            cam_VF.Stop();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void b_Cancel_Click(object sender, EventArgs e) {
            cam_VF.Stop();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void t_Zoom_ValueChanged(object sender, EventArgs e) {
            // The slider value is sent as a manual zoom setting.
            VideoCaptureDeviceCameraControlValue zoomValue = new VideoCaptureDeviceCameraControlValue(t_Zoom.Value, CameraControlFlags.Manual);
            cam_VF.Video_CaptureDevice_CameraControl_Set(CameraControlProperty.Zoom, zoomValue);
        }

		private void c_FindPeople_CheckedChanged(object sender, EventArgs e) {
			cb_Images.Visible = c_FindPeople.Checked;
		}

		private void cb_Images_SelectedIndexChanged(object sender, EventArgs e) {
			// Both user picks and programmatic selection in UseImage pass through here.
			UseImage(cb_Images.SelectedIndex);
		}
	}
}
