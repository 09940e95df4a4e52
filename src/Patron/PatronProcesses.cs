using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Patron
{
    /// <summary>
    /// Staff window of the patron kiosk: one row for each visitor request (a PatronProcess) that
    /// PatronController is texting staff about, with its progress. Stop ends the selected request,
    /// so no more texts go out for it.
    /// </summary>
    public class PatronProcesses : Form
    {
        /// <summary>
        /// One visitor request. PatronController fills it and sends the texts; NotifyUpdate tells
        /// listeners (the controller and this window) that its state moved on.
        /// </summary>
        public class PatronProcess
        {
            public DateTime Start { get; set; }
            public DateTime Next { get; set; }
            public bool SingleShot { get; set; }
            public string Message { get; set; }
            public int NextPerson { get; set; }
            public int Count { get; set; }
            public string Status { get; set; }
            public bool Active { get; set; } = true;
            public PatronController.PatronMenuItem Menu { get; set; }
            public List<PatronController.PatronPerson> People { get; } = new List<PatronController.PatronPerson>();

            public event EventHandler Update;

            public void NotifyUpdate()
            {
                Update?.Invoke(this, EventArgs.Empty);
            }
        }

        private ConnMgr mConnMgr;
        private ListView lv_Processes;
        private Button b_Stop;

        public PatronProcesses(ConnMgr inConnMgr)
        {
            mConnMgr = inConnMgr;
            InitializeComponent();
        }

        public void Add(PatronProcess inProcess)
        {
            ListViewItem item = new ListViewItem(new string[] { inProcess.Menu?.MenuText?.Text ?? "", inProcess.Start.ToShortTimeString(), "", "" });
            item.Tag = inProcess;
            lv_Processes.Items.Insert(0, item);
            inProcess.Update += Process_Update;
            ShowProcess(item);
        }

        private void Process_Update(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lv_Processes.Items)
            {
                if (item.Tag == sender)
                {
                    ShowProcess(item);
                    break;
                }
            }
            if (!((PatronProcess)sender).Active)
                ((PatronProcess)sender).Update -= Process_Update;
        }

        private static void ShowProcess(ListViewItem inItem)
        {
            PatronProcess pp = (PatronProcess)inItem.Tag;
            inItem.SubItems[2].Text = pp.Active ? "Active" : "Ended";
            inItem.SubItems[3].Text = (pp.Status ?? "").Replace("\r\n", "; ");
            inItem.ForeColor = pp.Active ? SystemColors.WindowText : SystemColors.GrayText;
        }

        private void b_Stop_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lv_Processes.SelectedItems)
            {
                PatronProcess pp = (PatronProcess)item.Tag;
                if (!pp.Active)
                    continue;
                pp.Active = false;
                pp.Status = $"{DateTime.Now.ToShortTimeString()}: stopped by {mConnMgr.UserName}\r\nNotifications: {pp.Count}";
                pp.NotifyUpdate();
            }
        }

        /// <summary>
        /// Closing by the user only hides the window; the controller reuses it for the next
        /// request and closes it when the kiosk stops.
        /// </summary>
        private void PatronProcesses_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void InitializeComponent()
        {
            lv_Processes = new ListView();
            b_Stop = new Button();
            SuspendLayout();
            lv_Processes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lv_Processes.Location = new Point(8, 8);
            lv_Processes.Size = new Size(584, 220);
            lv_Processes.View = View.Details;
            lv_Processes.FullRowSelect = true;
            lv_Processes.HideSelection = false;
            lv_Processes.Columns.Add("Request", 140);
            lv_Processes.Columns.Add("Started", 70);
            lv_Processes.Columns.Add("State", 60);
            lv_Processes.Columns.Add("Last notice", 300);
            b_Stop.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            b_Stop.Location = new Point(492, 236);
            b_Stop.Size = new Size(100, 26);
            b_Stop.Text = "Stop";
            b_Stop.Click += b_Stop_Click;
            ClientSize = new Size(600, 270);
            Controls.Add(lv_Processes);
            Controls.Add(b_Stop);
            Text = "Patron Requests";
            StartPosition = FormStartPosition.CenterParent;
            FormClosing += PatronProcesses_FormClosing;
            ResumeLayout(false);
        }
    }
}
