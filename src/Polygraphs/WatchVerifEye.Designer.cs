namespace HQ.Polygraphs
  {
    partial class WatchVerifEye
      {
        private System.ComponentModel.IContainer components = null;

        //-------------------------------
        protected override void Dispose(bool disposing)
          {
            if (disposing && (components != null))
              {
                components.Dispose();
              }
            base.Dispose(disposing);
          }

        //-------------------------------
        private void InitializeComponent()
          {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WatchVerifEye));
            this.l_Examinee = new System.Windows.Forms.Label();
            this.l_Status = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.l_ExamType = new System.Windows.Forms.Label();
            this.pb_Complete = new System.Windows.Forms.PictureBox();
            this.pb_Timer = new System.Windows.Forms.ProgressBar();
            this.pb_Error = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Complete)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Error)).BeginInit();
            this.SuspendLayout();
            // 
            // l_Examinee
            // 
            this.l_Examinee.Location = new System.Drawing.Point(58, 9);
            this.l_Examinee.Name = "l_Examinee";
            this.l_Examinee.Size = new System.Drawing.Size(279, 15);
            this.l_Examinee.TabIndex = 0;
            // 
            // l_Status
            // 
            this.l_Status.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.l_Status.Location = new System.Drawing.Point(58, 56);
            this.l_Status.Name = "l_Status";
            this.l_Status.Size = new System.Drawing.Size(320, 31);
            this.l_Status.TabIndex = 1;
            this.l_Status.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.l_Status.UseMnemonic = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(10, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(35, 35);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // l_ExamType
            // 
            this.l_ExamType.Location = new System.Drawing.Point(58, 32);
            this.l_ExamType.Name = "l_ExamType";
            this.l_ExamType.Size = new System.Drawing.Size(279, 15);
            this.l_ExamType.TabIndex = 3;
            // 
            // pb_Complete
            // 
            this.pb_Complete.Image = ((System.Drawing.Image)(resources.GetObject("pb_Complete.Image")));
            this.pb_Complete.InitialImage = null;
            this.pb_Complete.Location = new System.Drawing.Point(343, 12);
            this.pb_Complete.Name = "pb_Complete";
            this.pb_Complete.Size = new System.Drawing.Size(35, 35);
            this.pb_Complete.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_Complete.TabIndex = 4;
            this.pb_Complete.TabStop = false;
            this.pb_Complete.Visible = false;
            // 
            // pb_Timer
            // 
            this.pb_Timer.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.pb_Timer.Location = new System.Drawing.Point(10, 50);
            this.pb_Timer.Maximum = 300;
            this.pb_Timer.Name = "pb_Timer";
            this.pb_Timer.Size = new System.Drawing.Size(35, 10);
            this.pb_Timer.TabIndex = 5;
            // 
            // pb_Error
            // 
            this.pb_Error.Image = ((System.Drawing.Image)(resources.GetObject("pb_Error.Image")));
            this.pb_Error.InitialImage = null;
            this.pb_Error.Location = new System.Drawing.Point(343, 12);
            this.pb_Error.Name = "pb_Error";
            this.pb_Error.Size = new System.Drawing.Size(35, 35);
            this.pb_Error.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pb_Error.TabIndex = 6;
            this.pb_Error.TabStop = false;
            this.pb_Error.Visible = false;
            // 
            // WatchVerifEye
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(390, 96);
            this.Controls.Add(this.pb_Error);
            this.Controls.Add(this.pb_Timer);
            this.Controls.Add(this.pb_Complete);
            this.Controls.Add(this.l_ExamType);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.l_Status);
            this.Controls.Add(this.l_Examinee);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "WatchVerifEye";
            this.Text = "Watch VerifEye";
            this.TopMost = true;
            this.Activated += new System.EventHandler(this.WatchVerifEye_Activated);
            this.Deactivate += new System.EventHandler(this.WatchVerifEye_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WatchVerifEye_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Complete)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Error)).EndInit();
            this.ResumeLayout(false);
          }

        //-------------------------------
        private System.Windows.Forms.Label l_Examinee;
        private System.Windows.Forms.Label l_Status;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label l_ExamType;
        private System.Windows.Forms.PictureBox pb_Complete;
        private System.Windows.Forms.ProgressBar pb_Timer;
        private System.Windows.Forms.PictureBox pb_Error;
      }
  }
