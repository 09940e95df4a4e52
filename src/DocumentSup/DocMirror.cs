/*
 * A borderless, topmost form that shows a MirrorImage of an EditablePictureBox, filling a screen
 * other than the one that holds it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
	internal class DocMirror : Form
	{
		protected EditablePictureBox mView;
		protected MirrorImage mMirror;
		private IContainer components;

		public DocMirror(string inTitle, EditablePictureBox inView)
		{
			this.InitializeComponent();
			this.Text = inTitle;
			mView = inView;

			MoveWindow();

			// Created after MoveWindow so ClientSize already matches the new bounds; the anchors
			// keep it filling the form.
			this.CreateMirror();
			this.BringToFront();
		}

		private void CreateMirror()
		{
			mMirror = new MirrorImage(mView);
			mMirror.Location = new Point(0, 0);
			mMirror.Size = this.ClientSize;
			mMirror.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			Controls.Add(mMirror);
		}

		/// <summary>
		/// With one screen the form keeps its designer size; otherwise it takes the bounds of the
		/// first screen that does not hold the view.
		/// </summary>
		protected void MoveWindow()
		{
			if (Screen.AllScreens.Length <= 1)
				return;

			Screen CurrentScreen = Screen.FromControl(mView);

			foreach (Screen NextScreen in Screen.AllScreens)
			{
				if (NextScreen.DeviceName == CurrentScreen.DeviceName)
					continue;

				Bounds = NextScreen.Bounds;
				break;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
			this.SuspendLayout();
			// 
			// DocMirror
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 442);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "DocMirror";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "DocMirror";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
