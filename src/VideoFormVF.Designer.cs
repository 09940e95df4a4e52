namespace HQ;

partial class VideoFormVF
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoFormVF));
        this.cb_Cameras = new System.Windows.Forms.ComboBox();
        this.b_Start = new System.Windows.Forms.Button();
        this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
        this.l_Path = new System.Windows.Forms.Label();
        this.b_Options = new System.Windows.Forms.Button();
        this.cam_VFView = new VisioForge.Core.UI.WinForms.VideoView();
        this.p_Monitor = new System.Windows.Forms.Panel();
        this.pb_Monitor = new System.Windows.Forms.PictureBox();
        this.b_Normal = new System.Windows.Forms.Button();
        this.l_Monitor = new System.Windows.Forms.Label();
        this.b_Monitor = new System.Windows.Forms.Button();
        this.p_Main = new System.Windows.Forms.Panel();
        this.p_Monitor.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pb_Monitor)).BeginInit();
        this.p_Main.SuspendLayout();
        this.SuspendLayout();
        //
        // cb_Cameras
        //
        resources.ApplyResources(this.cb_Cameras, "cb_Cameras");
        this.cb_Cameras.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cb_Cameras.FormattingEnabled = true;
        this.cb_Cameras.Name = "cb_Cameras";
        this.cb_Cameras.SelectedIndexChanged += new System.EventHandler(this.cb_Cameras_SelectedIndexChanged);
        //
        // b_Start
        //
        resources.ApplyResources(this.b_Start, "b_Start");
        this.b_Start.Name = "b_Start";
        this.b_Start.UseVisualStyleBackColor = true;
        this.b_Start.Click += new System.EventHandler(this.b_Start_Click);
        //
        // saveFileDialog1
        //
        this.saveFileDialog1.DefaultExt = "avi";
        resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
        //
        // l_Path
        //
        resources.ApplyResources(this.l_Path, "l_Path");
        this.l_Path.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.l_Path.Name = "l_Path";
        //
        // b_Options
        //
        resources.ApplyResources(this.b_Options, "b_Options");
        this.b_Options.Name = "b_Options";
        this.b_Options.UseVisualStyleBackColor = true;
        this.b_Options.Click += new System.EventHandler(this.b_Options_Click);
        //
        // cam_VFView
        //
        resources.ApplyResources(this.cam_VFView, "cam_VFView");
        this.cam_VFView.BackColor = System.Drawing.Color.Black;
        this.cam_VFView.Name = "cam_VFView";
        //
        // p_Monitor
        //
        resources.ApplyResources(this.p_Monitor, "p_Monitor");
        this.p_Monitor.BackColor = System.Drawing.Color.White;
        this.p_Monitor.Controls.Add(this.pb_Monitor);
        this.p_Monitor.Controls.Add(this.b_Normal);
        this.p_Monitor.Controls.Add(this.l_Monitor);
        this.p_Monitor.Name = "p_Monitor";
        //
        // pb_Monitor
        //
        resources.ApplyResources(this.pb_Monitor, "pb_Monitor");
        this.pb_Monitor.Name = "pb_Monitor";
        this.pb_Monitor.TabStop = false;
        //
        // b_Normal
        //
        resources.ApplyResources(this.b_Normal, "b_Normal");
        this.b_Normal.Name = "b_Normal";
        this.b_Normal.UseVisualStyleBackColor = true;
        this.b_Normal.Click += new System.EventHandler(this.b_Normal_Click);
        //
        // l_Monitor
        //
        resources.ApplyResources(this.l_Monitor, "l_Monitor");
        this.l_Monitor.Name = "l_Monitor";
        this.l_Monitor.UseMnemonic = false;
        //
        // b_Monitor
        //
        resources.ApplyResources(this.b_Monitor, "b_Monitor");
        this.b_Monitor.Name = "b_Monitor";
        this.b_Monitor.UseVisualStyleBackColor = true;
        this.b_Monitor.Click += new System.EventHandler(this.b_Monitor_Click);
        //
        // p_Main
        //
        resources.ApplyResources(this.p_Main, "p_Main");
        this.p_Main.Controls.Add(this.b_Monitor);
        this.p_Main.Controls.Add(this.cb_Cameras);
        this.p_Main.Controls.Add(this.b_Start);
        this.p_Main.Controls.Add(this.b_Options);
        this.p_Main.Controls.Add(this.l_Path);
        this.p_Main.Name = "p_Main";
        //
        // VideoFormVF
        //
        this.AcceptButton = this.b_Start;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.p_Monitor);
        this.Controls.Add(this.p_Main);
        this.Controls.Add(this.cam_VFView);
        this.MaximizeBox = false;
        this.Name = "VideoFormVF";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VideoFormVF_FormClosing);
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.VideoFormVF_FormClosed);
        this.Load += new System.EventHandler(this.VideoFormVF_Load);
        this.LocationChanged += new System.EventHandler(this.VideoFormVF_LocationChanged);
        this.SizeChanged += new System.EventHandler(this.VideoFormVF_SizeChanged);
        this.p_Monitor.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.pb_Monitor)).EndInit();
        this.p_Main.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.ComboBox cb_Cameras;
    private System.Windows.Forms.Button b_Start;
    private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    private System.Windows.Forms.Label l_Path;
    private System.Windows.Forms.Button b_Options;
    private VisioForge.Core.UI.WinForms.VideoView cam_VFView;
    private System.Windows.Forms.Button b_Monitor;
    private System.Windows.Forms.Panel p_Main;
    private System.Windows.Forms.Panel p_Monitor;
    private System.Windows.Forms.Button b_Normal;
    private System.Windows.Forms.Label l_Monitor;
    private System.Windows.Forms.PictureBox pb_Monitor;
}
