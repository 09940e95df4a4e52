/*
 * Shows a small borderless-close tool window with a title, a message and a progress bar that stays
 * hidden until a range is started. Each public setter checks whether it is running on the thread
 * that owns the control. If not, it re-invokes itself through a matching private delegate with
 * Invoke, which blocks the caller until the UI thread has run the update. Worker code can
 * therefore drive the window directly. Callers should call StartProgressBar before
 * UpdateProgressBar or IncProgressBar, so that Value is stepped within a range they set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    public class FloatingMessageBox : System.Windows.Forms.Form
    {
        #region Delegates
        /// <summary>
        /// Each delegate has the same signature as the public method that uses it, so the method
        /// can pass itself to Invoke and rerun on the UI thread.
        /// </summary>
        private delegate void        IncProgressBarDelegate();
        private delegate void        SetMessageDelegate(String inMessage);
        private delegate void        SetTitleDelegate(String inTitle);
        private delegate void        StartProgressBarDelegate(int inMin,int inMax);
        private delegate void        StopProgressBarDelegate();
        private delegate void        UpdateProgressBarDelegate(int inValue);
        #endregion
        #region Controls
        private System.Windows.Forms.Label                     l_Message;
        private Syncfusion.Windows.Forms.Tools.ProgressBarAdv  pb_Progress;
        #endregion
        private System.ComponentModel.Container components = null;

        public FloatingMessageBox(String inTitle,String inMessage)
        {
            InitializeComponent();

            this     .Text  = inTitle;
            l_Message.Text  = inMessage;
        }

        #region Set text and progress bar
        public void SetTitle(String inTitle)
        {
            // This method tests the form's own InvokeRequired, while the others test their
            // control's; both belong to the thread that created the form.
            if (this.InvokeRequired)
            {
                SetTitleDelegate D = new SetTitleDelegate(SetTitle);
                Object[]         P = new Object[]{inTitle};

                Invoke(D,P);
            }
            else
                this.Text = inTitle;
        }

        public void SetMessage(String inMessage)
        {
            if (l_Message.InvokeRequired)
            {
                SetMessageDelegate  D = new SetMessageDelegate(SetMessage);
                Object[]            P = new Object[]{inMessage};

                l_Message.Invoke(D, P);
            }
            else
                l_Message.Text = inMessage;
        }

        /// <summary>
        /// After this call the bar is shown with Value at inMin; for example, StartProgressBar(0,
        /// 10) followed by ten IncProgressBar calls ends at Value 10.
        /// </summary>
        public void StartProgressBar(int inMin,int inMax)
        {
            if (pb_Progress.InvokeRequired)
            {
                StartProgressBarDelegate   D = new StartProgressBarDelegate(StartProgressBar);
                Object[]                   P = new Object[]{inMin,inMax};

                pb_Progress.Invoke(D, P);
            }
            else
            {
                // Minimum and Maximum are set before Value, so the reset to inMin lands inside the
                // new range.
                pb_Progress.Minimum = inMin;
                pb_Progress.Maximum = inMax;
                pb_Progress.Value   = inMin;

                pb_Progress.Visible = true;
            }
        }

        public void StopProgressBar()
        {
            if (pb_Progress.InvokeRequired)
            {
                StopProgressBarDelegate D = new StopProgressBarDelegate(StopProgressBar);

                pb_Progress.Invoke(D);
            }
            else
                pb_Progress.Visible = false;
        }

        /// <summary>
        /// inValue is meant to lie within the Minimum..Maximum range given to StartProgressBar.
        /// </summary>
        public void UpdateProgressBar(int inValue)
        {
            if (pb_Progress.InvokeRequired)
            {
                UpdateProgressBarDelegate   D = new UpdateProgressBarDelegate(UpdateProgressBar);
                Object[]                    P = new Object[]{inValue};

                pb_Progress.Invoke(D, P);
            }
            else
            {
                pb_Progress.Value = inValue;
            }
        }

        /// <summary>
        /// Steps the bar by exactly one from its current Value, so repeated calls count up from the
        /// Minimum set by StartProgressBar.
        /// </summary>
        public void IncProgressBar()
        {
            if (pb_Progress.InvokeRequired)
            {
                IncProgressBarDelegate   D = new IncProgressBarDelegate(IncProgressBar);

                pb_Progress.Invoke(D);
            }
            else
            {
                pb_Progress.Value = pb_Progress.Value + 1;
            }
        }
        #endregion

        /// <summary>
        /// These hide Form.Show with new, so a call made through a plain Form reference runs the
        /// base method and skips the label Update.
        /// </summary>
        public new void Show()
        {
            base.Show();
            // Update repaints the label at once, so the message appears even if the caller keeps
            // the UI thread busy before returning to the message loop.
            l_Message.Update();
        }

        public new void Show(IWin32Window inOwner)
        {
            base.Show(inOwner);
            l_Message.Update();
        }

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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(FloatingMessageBox));
            this.l_Message = new System.Windows.Forms.Label();
            this.pb_Progress = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Progress)).BeginInit();
            this.SuspendLayout();
            // 
            // l_Message
            // 
            resources.ApplyResources(this.l_Message, "l_Message");
            this.l_Message.Name = "l_Message";
            // 
            // pb_Progress
            // 
            resources.ApplyResources(this.pb_Progress, "pb_Progress");
            this.pb_Progress.BackMultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.pb_Progress.BackSegments = false;
            this.pb_Progress.CustomText = null;
            this.pb_Progress.CustomWaitingRender = false;
            this.pb_Progress.ForeColor = System.Drawing.Color.Teal;
            this.pb_Progress.ForegroundImage = null;
            this.pb_Progress.MultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.pb_Progress.Name = "pb_Progress";
            this.pb_Progress.SegmentWidth = 12;
            this.pb_Progress.WaitingGradientWidth = 400;
            // 
            // FloatingMessageBox
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.pb_Progress);
            this.Controls.Add(this.l_Message);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FloatingMessageBox";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pb_Progress)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
