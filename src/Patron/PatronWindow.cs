using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace HQ.Patron
{
    /// <summary>
    /// The visitor screen of the patron kiosk, shown full screen on a second monitor when there is
    /// one: the three messages PatronController compiles (top, middle, lower), the menu of requests
    /// a visitor can press, and for a while after a press the notice that the request was sent.
    /// </summary>
    public class PatronWindow : Form
    {
        private const int kTransientSeconds = 15;

        private ConnMgr mConnMgr;
        private Label l_Top;
        private Label l_Middle;
        private Label l_Menu;
        private Label l_Lower;
        private Label l_Transient;
        private System.Windows.Forms.Timer mTransientTimer;

        /// <summary>
        /// Menu entries by id, in the order they were first set; PatronController sets one entry
        /// per language of each menu item.
        /// </summary>
        private List<string> mMenuOrder = new List<string>();
        private Dictionary<string, (string Button, string Text, bool Show)> mMenu = new Dictionary<string, (string, string, bool)>();

        public PatronWindow(ConnMgr inConnMgr)
        {
            mConnMgr = inConnMgr;
            InitializeComponent();
            mTransientTimer = new System.Windows.Forms.Timer { Interval = kTransientSeconds * 1000 };
            mTransientTimer.Tick += MTransientTimer_Tick;
        }

        public void SetMessages(string inTop, string inMiddle, string inLower)
        {
            l_Top.Text = inTop;
            l_Middle.Text = inMiddle;
            l_Lower.Text = inLower;
        }

        public void SetMenu(string inID, string inButton, string inText, bool inShow)
        {
            if (!mMenu.ContainsKey(inID))
                mMenuOrder.Add(inID);
            mMenu[inID] = (inButton, inText, inShow);

            StringBuilder sb = new StringBuilder();
            foreach (string id in mMenuOrder)
            {
                var entry = mMenu[id];
                if (!entry.Show)
                    continue;
                if (string.IsNullOrEmpty(entry.Button) && string.IsNullOrEmpty(entry.Text))
                    sb.AppendLine();
                else
                    sb.AppendLine($"{entry.Button}    {entry.Text}");
            }
            l_Menu.Text = sb.ToString();
        }

        /// <summary>
        /// Shows the notice over the menu for a while; a newer notice replaces it and restarts the
        /// time.
        /// </summary>
        public void ShowTransientMessage(string inMessage)
        {
            mTransientTimer.Stop();
            l_Transient.Text = inMessage;
            l_Transient.Visible = true;
            l_Transient.BringToFront();
            mTransientTimer.Start();
        }

        private void MTransientTimer_Tick(object sender, EventArgs e)
        {
            mTransientTimer.Stop();
            l_Transient.Visible = false;
        }

        private void PatronWindow_Load(object sender, EventArgs e)
        {
            // The visitor screen is the first monitor that is not the primary one.
            foreach (Screen scr in Screen.AllScreens)
            {
                if (!scr.Primary)
                {
                    FormBorderStyle = FormBorderStyle.None;
                    StartPosition = FormStartPosition.Manual;
                    Bounds = scr.Bounds;
                    TopMost = true;
                    break;
                }
            }
        }

        private void PatronWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            mTransientTimer.Stop();
        }

        private void InitializeComponent()
        {
            l_Top = new Label();
            l_Middle = new Label();
            l_Menu = new Label();
            l_Lower = new Label();
            l_Transient = new Label();
            SuspendLayout();
            Font big = new Font(FontFamily.GenericSansSerif, 20F);
            foreach (Label l in new[] { l_Top, l_Middle, l_Menu, l_Lower })
            {
                l.Dock = DockStyle.Top;
                l.Font = big;
                l.TextAlign = ContentAlignment.MiddleCenter;
                l.AutoSize = false;
                l.Height = 150;
            }
            l_Top.Font = new Font(FontFamily.GenericSansSerif, 28F, FontStyle.Bold);
            l_Menu.Height = 300;
            l_Menu.TextAlign = ContentAlignment.MiddleLeft;
            l_Menu.Padding = new Padding(80, 0, 0, 0);
            l_Lower.Dock = DockStyle.Fill;
            l_Transient.Dock = DockStyle.Fill;
            l_Transient.Font = new Font(FontFamily.GenericSansSerif, 28F, FontStyle.Bold);
            l_Transient.TextAlign = ContentAlignment.MiddleCenter;
            l_Transient.BackColor = Color.LightYellow;
            l_Transient.Visible = false;
            // Docked controls are laid out from the last added: Fill ones go in first.
            Controls.Add(l_Transient);
            Controls.Add(l_Lower);
            Controls.Add(l_Menu);
            Controls.Add(l_Middle);
            Controls.Add(l_Top);
            BackColor = Color.White;
            ClientSize = new Size(1024, 768);
            ShowInTaskbar = false;
            Text = "Welcome";
            Load += PatronWindow_Load;
            FormClosed += PatronWindow_FormClosed;
            ResumeLayout(false);
        }
    }
}
