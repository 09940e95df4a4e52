using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using VisioForge.Core;
using VisioForge.Core.Types;
using VisioForge.Core.Types.VideoCapture;
using VisioForge.Core.Types.Events;
using VisioForge.Core.UI;
using VisioForge.Core.UI.WinForms;
using VisioForge.Core.VideoCapture;
using VisioForge.Core.VideoCapture.Session;

namespace HQ {
    partial class CameraFormVF {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraFormVF));
			this.cb_Images = new System.Windows.Forms.ComboBox();
			this.c_FindPeople = new System.Windows.Forms.CheckBox();
			this.cam_VFView = new VisioForge.Core.UI.WinForms.VideoView();
			this.t_Zoom = new System.Windows.Forms.TrackBar();
			this.cb_Cameras = new System.Windows.Forms.ComboBox();
			this.b_SnapPhoto = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.pb_Snapshot = new System.Windows.Forms.PictureBox();
			this.cb_DeviceFormat = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.t_Zoom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pb_Snapshot)).BeginInit();
			this.SuspendLayout();
			// 
			// cb_Images
			// 
			resources.ApplyResources(this.cb_Images, "cb_Images");
			this.cb_Images.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Images.FormattingEnabled = true;
			this.cb_Images.Name = "cb_Images";
			this.cb_Images.SelectedIndexChanged += new System.EventHandler(this.cb_Images_SelectedIndexChanged);
			// 
			// c_FindPeople
			// 
			resources.ApplyResources(this.c_FindPeople, "c_FindPeople");
			this.c_FindPeople.Checked = true;
			this.c_FindPeople.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_FindPeople.Name = "c_FindPeople";
			this.c_FindPeople.UseVisualStyleBackColor = true;
			// 
			// cam_VFView
			// 
			this.cam_VFView.BackColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.cam_VFView, "cam_VFView");
			this.cam_VFView.Name = "cam_VFView";
			this.cam_VFView.StatusOverlay = null;
			// 
			// t_Zoom
			// 
			resources.ApplyResources(this.t_Zoom, "t_Zoom");
			this.t_Zoom.LargeChange = 100;
			this.t_Zoom.Maximum = 600;
			this.t_Zoom.Minimum = 10;
			this.t_Zoom.Name = "t_Zoom";
			this.t_Zoom.SmallChange = 10;
			this.t_Zoom.TickFrequency = 5;
			this.t_Zoom.Value = 10;
			this.t_Zoom.ValueChanged += new System.EventHandler(this.t_Zoom_ValueChanged);
			// 
			// cb_Cameras
			// 
			resources.ApplyResources(this.cb_Cameras, "cb_Cameras");
			this.cb_Cameras.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Cameras.FormattingEnabled = true;
			this.cb_Cameras.Name = "cb_Cameras";
			this.cb_Cameras.SelectedIndexChanged += new System.EventHandler(this.cb_Cameras_SelectedIndexChanged);
			// 
			// b_SnapPhoto
			// 
			resources.ApplyResources(this.b_SnapPhoto, "b_SnapPhoto");
			this.b_SnapPhoto.Name = "b_SnapPhoto";
			this.b_SnapPhoto.UseVisualStyleBackColor = true;
			this.b_SnapPhoto.Click += new System.EventHandler(this.b_SnapPhoto_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// pb_Snapshot
			// 
			resources.ApplyResources(this.pb_Snapshot, "pb_Snapshot");
			this.pb_Snapshot.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pb_Snapshot.Name = "pb_Snapshot";
			this.pb_Snapshot.TabStop = false;
			// 
			// cb_DeviceFormat
			// 
			resources.ApplyResources(this.cb_DeviceFormat, "cb_DeviceFormat");
			this.cb_DeviceFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DeviceFormat.FormattingEnabled = true;
			this.cb_DeviceFormat.Name = "cb_DeviceFormat";
			this.cb_DeviceFormat.SelectedIndexChanged += new System.EventHandler(this.cb_DeviceFormat_SelectedIndexChanged);
			// 
			// CameraFormVF
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cb_DeviceFormat);
			this.Controls.Add(this.cb_Images);
			this.Controls.Add(this.c_FindPeople);
			this.Controls.Add(this.cam_VFView);
			this.Controls.Add(this.t_Zoom);
			this.Controls.Add(this.cb_Cameras);
			this.Controls.Add(this.b_SnapPhoto);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.pb_Snapshot);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CameraFormVF";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CameraFormVF_FormClosing);
			this.Load += new System.EventHandler(this.CameraFormVF_Load);
			((System.ComponentModel.ISupportInitialize)(this.t_Zoom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pb_Snapshot)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
		#endregion

		#region ICameraForm Members

		DialogResult ICameraForm.ShowDialog(IWin32Window inWindow) {
			return ShowDialog(inWindow);
		}

		#endregion

		private System.Windows.Forms.ComboBox cb_Images;
		private System.Windows.Forms.CheckBox c_FindPeople;
		private VideoView cam_VFView;
		private TrackBar t_Zoom;
		private ComboBox cb_Cameras;
		private Button b_SnapPhoto;
		private Button b_Cancel;
		private Button b_Save;
		private PictureBox pb_Snapshot;
		private ComboBox cb_DeviceFormat;
	}
}
