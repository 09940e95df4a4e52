/*
 * Shows log entries in a tool window as five-column list rows (mark, time, level, message,
 * thread), coloured by level, and lets the user mark, delete, clear, export or email them. The
 * public AddEntry builds the row and passes it to the private AddEntry, which moves the add onto
 * the UI thread when needed; the checked state of the scroll button decides whether the new row
 * becomes the top row. Export and Send both go through Write, which turns the rows into CSV text.
 * Marks are image indices into il_Mark, set by the context-menu handlers through Mark and read
 * back by Write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Drawing.Drawing2D;
using System.Threading;

namespace HQ.App
{
    public class LogWindow : Form
    {
        private IContainer components;
        private ListView lv_Log;
        private ColumnHeader ch_Time;
        private ColumnHeader ch_Level;
        private ColumnHeader ch_Message;
        private ColumnHeader ch_Thread;
        private ToolStripContainer toolStripContainer1;
        private ToolStrip toolStrip1;
        private ToolStripButton b_Scroll;
        private ToolStripButton b_Export;
        private ToolStripButton b_Clear;
        private SaveFileDialog sfd_Export;
        private ColumnHeader ch_Mark;
        private ImageList il_Mark;
        private ContextMenuStrip cm_Log;
        private ToolStripMenuItem cm_MarkClear;
        private ToolStripMenuItem cm_MarkCheck;
        private ToolStripMenuItem cm_MarkStar;
        private ToolStripMenuItem cm_MarkHot;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem cm_Delete;
        private ToolStripButton b_Send;

        public LogWindow(string inTitle)
        {
            InitializeComponent();

            MultiSorter lSorter = new MultiSorter(this.lv_Log, 0, new DateSorter(new int[1]), 2, new StringSorter(true));

            Text = inTitle;
        }

        /// <summary>
        /// Put at the head of the mailed log; null is shown as "unknown".
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Username { set; get; }

        /// <summary>
        /// The mail server the log is sent through; WindowLogger hands on the application's
        /// (hq MAIL_SMTPServer).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SMTPServer { set; get; } = "mail.zalravo.com";

        public void AddEntry(DateTime inTimestamp, string inThread, Logger.ELogLevel inLevel, string inMessage)
        {
            // Sub-item 0 is the empty mark column, then time, level, message and thread at 1 to 4;
            // Write and the double-click handler read these indices. The time keeps five
            // fractional digits, e.g. 14:03:07.12345.
            PKListItem lPKLVI = new PKListItem(new string[] { "", inTimestamp.ToString("HH:mm:ss.fffff"), inLevel.ToString(), inMessage, inThread});
            // Levels not listed keep the default colours; fatal entries change the background
            // rather than the text colour.
            switch(inLevel)
            {
                case Logger.ELogLevel.eDebug:
                    lPKLVI.ForeColor = Color.Gray;
                    break;
                case Logger.ELogLevel.eError:
                    lPKLVI.ForeColor = Color.DarkRed;
                    break;
                case Logger.ELogLevel.eWarning:
                    lPKLVI.ForeColor = Color.DarkOrange;
                    break;
                case Logger.ELogLevel.eFatal:
                    lPKLVI.BackColor = Color.Salmon;
                    break;
            }

            // Any exception from adding or scrolling is swallowed, so logging never throws into
            // the caller.
            try
            {
                AddEntry(lPKLVI);
                if(b_Scroll.Checked)
                {
                    lv_Log.TopItem = lPKLVI;
                }
            }
            catch
            {
                // Just eat any errors...
            }
        }

        private delegate void AddEntryDelegate(PKListItem lvi);
        /// <summary>
        /// Off the UI thread, a new Task performs the Invoke, so the calling thread returns at once
        /// and the row is added later on the UI thread.
        /// </summary>
        private void AddEntry(PKListItem lvi)
        {
            if(lv_Log.InvokeRequired)
            {
                Task lTask = new Task(() =>
                {
                   lv_Log.Invoke(new AddEntryDelegate(AddEntry), new object[] { lvi });
                });

                lTask.Start();
                return;
            }

            lock(lv_Log)
            {
                lv_Log.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Shows the full message (sub-item 3) of the first selected row, which the list cuts off
        /// in its column.
        /// </summary>
        private void lv_Log_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Log.SelectedItems.Count == 0)
                return;

            PKListItem lPKLVI = (PKListItem)lv_Log.SelectedItems[0];

            MessageBox.Show(this, lPKLVI.SubItems[3].Text, "Entry Detail");
        }

        private void b_Export_Click(object sender, EventArgs e)
        {
            // OpenFile creates or overwrites the file chosen in the dialog.
            if (sfd_Export.ShowDialog(this) == DialogResult.Cancel)
                return;

            StreamWriter lOS = new StreamWriter(sfd_Export.OpenFile());

            Write(lOS);

            lOS.Close();
        }

        private void b_Send_Click(object sender, EventArgs e)
        {
            // The dialog has only Yes and No buttons, so every answer but No goes on to send.
            if (MessageBox.Show(this, "Are you sure want to email this log to it@zalravo.com?", "Send Log?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            MemoryStream lMS = new MemoryStream();

            StreamWriter lOS = new StreamWriter(lMS);

            Write(lOS);
            // The flush has to come before the rewind, or text still buffered in the writer would
            // be missing from what is read back.
            lOS.Flush();
            lMS.Seek(0, SeekOrigin.Begin);

            string lCSV = new StreamReader(lMS).ReadToEnd();

            // Closing the writer also closes the memory stream; the text has already been copied
            // out.
            lOS.Close();

            try
            {
                SmtpClient lClient = new SmtpClient(SMTPServer);

                // Body layout: user line, local time, a blank line, then the CSV.
                string lMessage = $"User: {Username ?? "unknown"}\r\n{DateTime.Now}\r\n\r\n{lCSV}";

                // SendAsync returns before the mail is sent, so the confirmation means only that
                // sending has begun; the catch sees only errors raised while starting.
                lClient.SendAsync("it@zalravo.com", "it@zalravo.com", "Log File", lMessage, null);

                MessageBox.Show(this, "The log is being emailed to it@zalravo.com", "Send Log");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes a header of five names, then one record per row in the same column order.
        /// </summary>
        private void Write(StreamWriter output)
        {
            Utilities.WriteCSVField(output, "Mark", false);
            Utilities.WriteCSVField(output, "Time", false);
            Utilities.WriteCSVField(output, "Level", false);
            Utilities.WriteCSVField(output, "Message", false);
            Utilities.WriteCSVField(output, "Thread", false);
            Utilities.EndCSVRecord(output);

            foreach(PKListItem lPKLVI in lv_Log.Items)
            {
                string lMark = "";

                // Index 0 gives X, 1 gives *, 2 gives @; -1 (cleared) or any other index leaves
                // the field empty.
                switch(lPKLVI.ImageIndex)
                {
                    case 0:
                        lMark = "X";
                        break;
                    case 1:
                        lMark = "*";
                        break;
                    case 2:
                        lMark = "@";
                        break;
                }

                Utilities.WriteCSVField(output, lMark, false);
                Utilities.WriteCSVField(output, lPKLVI.SubItems[1].Text, false);
                Utilities.WriteCSVField(output, lPKLVI.SubItems[2].Text, false);
                Utilities.WriteCSVField(output, lPKLVI.SubItems[3].Text, false);
                Utilities.WriteCSVField(output, lPKLVI.SubItems[4].Text, false);
                Utilities.EndCSVRecord(output);
            }
        }

        private void b_Clear_Click(object sender, EventArgs e)
        {
            lv_Log.Items.Clear();
        }

        /// <summary>
        /// CheckOnClick already toggles the button, and AddEntry reads Checked directly, so the
        /// click needs nothing more.
        /// </summary>
        private void b_Scroll_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// level is an image index into il_Mark: 0 confirm, 1 star, 2 hotlist, and -1 shows no
        /// image.
        /// </summary>
        private void Mark(int level)
        {
            if (lv_Log.SelectedItems.Count == 0)
                return;

            foreach(PKListItem lPKLVI in lv_Log.SelectedItems)
            {
                lPKLVI.ImageIndex = level;
            }
        }

        private void cm_MarkClear_Click(object sender, EventArgs e)
        {
            Mark(-1);
        }

        private void cm_MarkCheck_Click(object sender, EventArgs e)
        {
            Mark(0);
        }

        private void cm_MarkStar_Click(object sender, EventArgs e)
        {
            Mark(1);
        }

        private void cm_MarkHot_Click(object sender, EventArgs e)
        {
            Mark(2);
        }

        /// <summary>
        /// The list view has MultiSelect off, so at most one row is removed.
        /// </summary>
        private void cm_Delete_Click(object sender, EventArgs e)
        {
            if (lv_Log.SelectedItems.Count == 0)
                return;

            foreach (PKListItem lPKLVI in lv_Log.SelectedItems)
            {
                lv_Log.Items.Remove(lPKLVI);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the handlers; most sizes, texts and positions come from
        /// the form's resources, and the scroll button starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogWindow));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.lv_Log = new System.Windows.Forms.ListView();
            this.ch_Mark = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.ch_Time = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.ch_Level = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.ch_Message = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.ch_Thread = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.cm_Log = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cm_MarkClear = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_MarkCheck = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_MarkStar = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_MarkHot = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.cm_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.il_Mark = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_Scroll = new System.Windows.Forms.ToolStripButton();
            this.b_Export = new System.Windows.Forms.ToolStripButton();
            this.b_Send = new System.Windows.Forms.ToolStripButton();
            this.b_Clear = new System.Windows.Forms.ToolStripButton();
            this.sfd_Export = new System.Windows.Forms.SaveFileDialog();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.cm_Log.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Log);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // lv_Log
            // 
            resources.ApplyResources(this.lv_Log, "lv_Log");
            this.lv_Log.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Mark,
            this.ch_Time,
            this.ch_Level,
            this.ch_Message,
            this.ch_Thread});
            this.lv_Log.ContextMenuStrip = this.cm_Log;
            this.lv_Log.FullRowSelect = true;
            this.lv_Log.MultiSelect = false;
            this.lv_Log.Name = "lv_Log";
            this.lv_Log.SmallImageList = this.il_Mark;
            this.lv_Log.UseCompatibleStateImageBehavior = false;
            this.lv_Log.View = System.Windows.Forms.View.Details;
            this.lv_Log.DoubleClick += new System.EventHandler(this.lv_Log_DoubleClick);
            // 
            // ch_Mark
            // 
            resources.ApplyResources(this.ch_Mark, "ch_Mark");
            // 
            // ch_Time
            // 
            resources.ApplyResources(this.ch_Time, "ch_Time");
            // 
            // ch_Level
            // 
            resources.ApplyResources(this.ch_Level, "ch_Level");
            // 
            // ch_Message
            // 
            resources.ApplyResources(this.ch_Message, "ch_Message");
            // 
            // ch_Thread
            // 
            resources.ApplyResources(this.ch_Thread, "ch_Thread");
            // 
            // cm_Log
            // 
            resources.ApplyResources(this.cm_Log, "cm_Log");
            this.cm_Log.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cm_MarkClear,
            this.cm_MarkCheck,
            this.cm_MarkStar,
            this.cm_MarkHot,
            this.toolStripMenuItem1,
            this.cm_Delete});
            this.cm_Log.Name = "cm_Log";
            // 
            // cm_MarkClear
            // 
            resources.ApplyResources(this.cm_MarkClear, "cm_MarkClear");
            this.cm_MarkClear.Name = "cm_MarkClear";
            this.cm_MarkClear.Click += new System.EventHandler(this.cm_MarkClear_Click);
            // 
            // cm_MarkCheck
            // 
            resources.ApplyResources(this.cm_MarkCheck, "cm_MarkCheck");
            this.cm_MarkCheck.Name = "cm_MarkCheck";
            this.cm_MarkCheck.Click += new System.EventHandler(this.cm_MarkCheck_Click);
            // 
            // cm_MarkStar
            // 
            resources.ApplyResources(this.cm_MarkStar, "cm_MarkStar");
            this.cm_MarkStar.Name = "cm_MarkStar";
            this.cm_MarkStar.Click += new System.EventHandler(this.cm_MarkStar_Click);
            // 
            // cm_MarkHot
            // 
            resources.ApplyResources(this.cm_MarkHot, "cm_MarkHot");
            this.cm_MarkHot.Name = "cm_MarkHot";
            this.cm_MarkHot.Click += new System.EventHandler(this.cm_MarkHot_Click);
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // cm_Delete
            // 
            resources.ApplyResources(this.cm_Delete, "cm_Delete");
            this.cm_Delete.Name = "cm_Delete";
            this.cm_Delete.Click += new System.EventHandler(this.cm_Delete_Click);
            // 
            // il_Mark
            // 
            this.il_Mark.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Mark.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Mark.ImageStream")));
            this.il_Mark.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Mark.Images.SetKeyName(0, "confirm.png");
            this.il_Mark.Images.SetKeyName(1, "star.png");
            this.il_Mark.Images.SetKeyName(2, "hotlist.png");
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Scroll,
            this.b_Export,
            this.b_Send,
            this.b_Clear});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_Scroll
            // 
            resources.ApplyResources(this.b_Scroll, "b_Scroll");
            this.b_Scroll.Checked = true;
            this.b_Scroll.CheckOnClick = true;
            this.b_Scroll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.b_Scroll.Name = "b_Scroll";
            this.b_Scroll.Click += new System.EventHandler(this.b_Scroll_Click);
            // 
            // b_Export
            // 
            resources.ApplyResources(this.b_Export, "b_Export");
            this.b_Export.Name = "b_Export";
            this.b_Export.Click += new System.EventHandler(this.b_Export_Click);
            // 
            // b_Send
            // 
            resources.ApplyResources(this.b_Send, "b_Send");
            this.b_Send.Image = global::HQ.Properties.Resources.mail;
            this.b_Send.Name = "b_Send";
            this.b_Send.Click += new System.EventHandler(this.b_Send_Click);
            // 
            // b_Clear
            // 
            resources.ApplyResources(this.b_Clear, "b_Clear");
            this.b_Clear.Name = "b_Clear";
            this.b_Clear.Click += new System.EventHandler(this.b_Clear_Click);
            // 
            // sfd_Export
            // 
            this.sfd_Export.FileName = "Log.csv";
            resources.ApplyResources(this.sfd_Export, "sfd_Export");
            // 
            // LogWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "LogWindow";
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.cm_Log.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
