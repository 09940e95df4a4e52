/*
 * Shows one appointment block from the badge schedule as a painted control that sits on a day,
 * with a status-coloured fill, the client, the task, the badge counts and the time range. The
 * constructor copies a DataRow into the properties through Update, which can be called again later
 * from any thread because it moves itself onto the UI thread. For today's normal client
 * appointments a thread-pool timer counts rows in the badges table, stores the count, and once the
 * window has passed writes a final status to badge_schedule. The context menu and double-click
 * change the status or open the editor, and dragging with a Move result removes the element from
 * its day.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using static HQ.Tests;

namespace HQ
{
    /// <summary>
    /// A block on the day's grid whose data comes only from the DataRow given to Update and from
    /// its own status and count writes.
    /// </summary>
    public class BadgeSchElement : System.Windows.Forms.UserControl
    {
        private ConnMgr mConnMgr;
        private BadgeSchDay mDay;
        /// <summary>
        /// Created only by the constructor, and only for today's normal client appointments; it
        /// stays null otherwise and is set back to null once the window has passed.
        /// </summary>
        private System.Threading.Timer mTimer;
        /// <summary>
        /// True while the current time is between Start and End, which selects the salmon fill in
        /// Paint.
        /// </summary>
        private bool mActive;
        /// <summary>
        /// Set on the first tick inside the window, when the polling period drops from five minutes
        /// to one.
        /// </summary>
        private bool mFastTimer;
        /// <summary>
        /// Opaque state that the mouse handlers hand back and forth to DevSupport.VALMEMEXDragDrop
        /// to tell a click from a drag.
        /// </summary>
        private object mDragDropData;

        private PrimaryKey.EOwner mOwner;
        /// <summary>
        /// Set only for client owners with a non-null OwnerKey column; while it is null, no timer
        /// is started and no status is set automatically.
        /// </summary>
        private PrimaryKey mOwnerKey;
        private System.ComponentModel.IContainer components;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem editTaskToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem markAsCancelledToolStripMenuItem;
        private ToolStripMenuItem markAsCompletedToolStripMenuItem;
        private ToolStripMenuItem markAsNoShowToolStripMenuItem;
        private ToolStripMenuItem markAsNormalToolStripMenuItem;
        private ToolStripMenuItem markAsPartialNoShowToolStripMenuItem;
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrimaryKey Key
        {
            get;
            private set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime Start
        {
            get;
            private set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime End
        {
            get;
            private set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Task
        {
            get;
            private set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ClientName
        {
            get;
            private set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ClientPrefix
        {
            get;
            private set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int BadgeCount
        {
            get;
            private set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ApptCount
        {
            get;
            private set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EBadgeScheduleStatus Status
        {
            get;
            private set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BadgeSchDay Day
        {
            get { return mDay; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Column
        {
            get;
            set;
        }

        /// <summary>
        /// InitializeComponent and mDay must be set before Update runs, because Update calls
        /// mDay.ResizeElement and Invalidate on this control.
        /// </summary>
        public BadgeSchElement(ConnMgr inConnMgr, BadgeSchDay inDay, DataRow inRow)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mDay = inDay;
            Update(inRow);
            if (mDay.Date == DateTime.Today &&
                mOwnerKey != null &&                        // Not needed for time blocks.
                mOwner == PrimaryKey.EOwner.eClient &&      // Only for Client appointments
                Status == EBadgeScheduleStatus.eNormal)     // Monitor only normal appointments
            {
                // First tick after 5 seconds, then every 300000 ms (5 minutes) until
                // CheckForCompletion speeds it up or disposes it.
                mTimer = new System.Threading.Timer(new TimerCallback(CheckForCompletion), null, 5000, (long)(1000 * 60 * 5));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The watch window is padded by 15 minutes on each side; for
        /// a 10:00–11:00 appointment it is 09:45–11:15. Before 09:45 a tick does nothing, inside
        /// the window it refreshes the count, and after 11:15 it counts one last time, stops the
        /// timer and sets the final status.
        /// </summary>
        private void CheckForCompletion(object o)
        {
            DateTime now = DateTime.Now;
            DateTime localStart = Start.AddMinutes(-15);
            if (now < localStart)
            {
                return;
            }
            DateTime localEnd = End.AddMinutes(15);
            GetAppCount(localStart, localEnd);
            if (now > localEnd)
            {
                mTimer.Dispose();
                mTimer = null;
                mActive = false;
                if (Status == EBadgeScheduleStatus.eNormal && mOwnerKey !=null)
                {
                    EBadgeScheduleStatus status = EBadgeScheduleStatus.eComplete;
                    // With BadgeCount 3, a count of 0 gives NoShow, 1 or 2 gives PartialNoShow,
                    // and 3 or more leaves Complete.
                    if (ApptCount < BadgeCount)
                    {
                        status = ApptCount == 0 ? EBadgeScheduleStatus.eNoShow : EBadgeScheduleStatus.ePartialNoShow;
                    }
                    SetStatus(status);
                    this.Invalidate();
                }
                return;
            }

            if (!mActive)
            {
                // Uses the unpadded Start and End, so between 09:45 and 10:00 the block is polled
                // but not yet highlighted.
                mActive = (Start <= DateTime.Now && End > DateTime.Now);
                if (mActive)
                {
                    this.Invalidate();
                }
            }
            if (!mFastTimer)
            {
                // From here on ticks come every 60 seconds until the window ends.
                mTimer.Change(60000, 60000);
                mFastTimer = true;
            }
        }

        /// <summary>
        /// Counts badge rows for this client whose PK_Modified lies in the inclusive range st..et,
        /// and stores the count only when it differs from ApptCount.
        /// </summary>
        private void GetAppCount(DateTime st, DateTime et)
        {
            string Sql = "SELECT COUNT(*) FROM badges WHERE FK_Clients=@OwnerKey AND PK_Modified>=@Start AND PK_Modified<=@End";
            Query query = new Query(mConnMgr, Sql, "badges");
            query.AddInputParameter("@OwnerKey", mOwnerKey);
            query.AddInputParameter("@Start", st);
            query.AddInputParameter("@End", et);
            DataTable table = query.Run();
            query.Close();
            // COUNT(*) comes back boxed as a long, so it must be unboxed to long before narrowing;
            // a direct (int) unbox would throw InvalidCastException.
            int count = (int)(long)(table.Rows[0][0]);
            if (count != ApptCount)
            {
                SetCompBadges(count);
            }
        }

        /// <summary>
        /// Writes the count to the badge_schedule row matched by Key, then updates ApptCount so a
        /// later identical count is skipped.
        /// </summary>
        private void SetCompBadges(int inCompletedCount)
        {
            if (inCompletedCount == ApptCount)
            {
                return;
            }
            string Sql = "UPDATE badge_schedule SET CompBadgeCount=@CompBadgeCount";
            Sql += " WHERE " + PrimaryKey.WhereClause;
            NonQuery Command = new NonQuery(mConnMgr, Sql);
            Key.AddWhereParms(Command);
            Command.AddInputParameter("@CompBadgeCount", inCompletedCount);
            Command.Run();
            Command.Close();
            ApptCount = inCompletedCount;
            this.Invalidate();
        }

        private delegate void UpdateDelegate(DataRow inRow);
        /// <summary>
        /// When called off the UI thread, Invoke runs the same method synchronously on the UI
        /// thread and this call returns after it.
        /// </summary>
        public void Update(DataRow inRow)
        {
            if (this.InvokeRequired)
            {
                // We are being called from another thread so we need to use the
                // the windows invoker to ensure data integrity
                UpdateDelegate del = new UpdateDelegate(Update);
                object[] parms = new object[1] { inRow };
                this.Invoke(del, parms);
                return;
            }
            // The key is built with eUnknown as its owner type, separate from mOwner read below.
            Key = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
            Start = (DateTime)inRow["ApptStart"];
            End = (DateTime)inRow["ApptEnd"];
            Task = inRow["Task"] as string;
            BadgeCount = (int)inRow["BadgeCount"];
            if (!inRow.IsNull("CompBadgeCount"))
            {
                ApptCount = (int)inRow["CompBadgeCount"];
            }
            // Status and Owner are stored as ints, so they are unboxed to int before being cast to
            // the enums.
            Status = (EBadgeScheduleStatus)(int)inRow["Status"];
            mOwner = (PrimaryKey.EOwner)(int)inRow["Owner"];
            if (mOwner == PrimaryKey.EOwner.eClient)
            {
                if (!inRow.IsNull("OwnerKey"))
                {
                    mOwnerKey = new PrimaryKey(inRow, "OwnerKey");
                }
                ClientName = inRow["ClientName"] as string;
                ClientPrefix = inRow["ClientPrefix"] as string;
            }
            // Called after Start and End are set, so the day sees the new times for this element.
            mDay.ResizeElement(this);
            mActive = (Start <= DateTime.Now && End > DateTime.Now);
            this.Invalidate();
        }

        /// <summary>
        /// Fills the background by status, with normal appointments on today split into active
        /// (salmon), not yet started (green) and past (pink); normal ones on other days are powder
        /// blue. Text then runs top to bottom: the badge count right-aligned with the client on the
        /// first line, then the task, then the time range.
        /// </summary>
        private void BadgeSchElement_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            switch (Status)
            {
                case EBadgeScheduleStatus.eNormal:
                    if (Start.Date == DateTime.Today)
                    {
                        if (mActive)
                        {
                            e.Graphics.FillRectangle(Brushes.LightSalmon, this.ClientRectangle);
                        }
                        else if (Start >= DateTime.Now)
                        {
                            e.Graphics.FillRectangle(Brushes.LightGreen, this.ClientRectangle);
                        }
                        else
                        {
                            e.Graphics.FillRectangle(Brushes.Pink, this.ClientRectangle);
                        }
                    }
                    else
                    {
                        e.Graphics.FillRectangle(Brushes.PowderBlue, this.ClientRectangle);
                    }
                    break;
                case EBadgeScheduleStatus.eTentative:
                    e.Graphics.FillRectangle(Brushes.Lavender, this.ClientRectangle);
                    break;
                case EBadgeScheduleStatus.eComplete:
                    e.Graphics.FillRectangle(Brushes.LightSteelBlue, this.ClientRectangle);
                    break;
                case EBadgeScheduleStatus.eCancelled:
                    e.Graphics.FillRectangle(Brushes.LightGray, this.ClientRectangle);
                    break;
                case EBadgeScheduleStatus.eNoShow:
                    e.Graphics.FillRectangle(Brushes.LightCoral, this.ClientRectangle);
                    break;
                case EBadgeScheduleStatus.ePartialNoShow:
                    e.Graphics.FillRectangle(Brushes.LightCoral, this.ClientRectangle);
                    break;
            }
            PointF point = new PointF(2, 1);
            RectangleF rect = new RectangleF(point.X, point.Y, this.Width - 4, this.Font.Height);

            if (BadgeCount > 0)
            {
                bool showCompletedCount = false;
                switch (Status)
                {
                    case EBadgeScheduleStatus.eNormal:
                        // Normal blocks show "done/total" only once something is counted, and
                        // no-show states always do (for example "0/3"); other states show only the
                        // total.
                        showCompletedCount = ApptCount > 0;
                        break;
                    case EBadgeScheduleStatus.eNoShow:
                    case EBadgeScheduleStatus.ePartialNoShow:
                        showCompletedCount = true;
                        break;
                }
                string text = showCompletedCount ? string.Format("{0}/{1}", ApptCount, BadgeCount) : BadgeCount.ToString();
                StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
                format.Alignment = StringAlignment.Far;
                e.Graphics.DrawString(text, this.Font, Brushes.Black, rect, format);
                // Reserves 15 pixels on the right of the first line so the client text does not
                // run over the count.
                rect.Width -= 15;
            }

            if (ClientName != null && ClientName.Length > 0)
            {
                // Below 75 pixels wide only the prefix fits, otherwise "prefix: name".
                string text = this.Width < 75 ? ClientPrefix : string.Format("{0}: {1}", ClientPrefix, ClientName);
                e.Graphics.DrawString(text, this.Font, Brushes.Black, rect);
                point.Y += this.Font.Height + 2;
            }

            if (!string.IsNullOrEmpty(Task))
            {
                e.Graphics.DrawString(Task, this.Font, Brushes.Black, point);
                point.Y += this.Font.Height + 2;
            }

            // TimeSpan "hhmm" gives four digits, so 09:30 to 14:45 prints as "0930 - 1445".
            e.Graphics.DrawString(string.Format("{0} - {1}", Start.TimeOfDay.ToString("hhmm"), End.TimeOfDay.ToString("hhmm")), this.Font, Brushes.Black, point);

            // One pixel less than the size keeps the right and bottom edges of the border inside
            // the client area.
            Rectangle rc2 = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
            e.Graphics.DrawRectangle(Pens.Black, rc2);
        }

        private void BadgeSchElement_DoubleClick(object sender, EventArgs e)
        {
            DoEditTask();
        }

        private void editTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoEditTask();
        }

        private void DoEditTask()
        {
            // Opens the editor modally for this Key and the day's schedule; the dialog result is
            // not read here.
            BadgeSchEditElement element = new BadgeSchEditElement(mConnMgr, Key, mDay.Schedule);
            element.ShowDialog();
        }

        /// <summary>
        /// Writes to the database first and changes the local Status only after Run returns, so a
        /// failed write leaves the shown status as it was. It is called from the menu on the UI
        /// thread and from the timer thread.
        /// </summary>
        private void SetStatus(EBadgeScheduleStatus inStatus)
        {
            string Sql = "UPDATE badge_schedule SET Status=@Status";
            Sql += " WHERE " + PrimaryKey.WhereClause;
            NonQuery Command = new NonQuery(mConnMgr, Sql);
            Key.AddWhereParms(Command);
            Command.AddInputParameter("@Status", (int)inStatus);
            Command.Run();
            Command.Close();
            Status = inStatus;
            this.Invalidate();
        }

        private void markAsCancelledToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only cancelling asks for confirmation; answering No leaves the status unchanged.
            if (MessageBox.Show("Are you sure that you want to cancel this task?  This cannot be undone.", "Cancel Task", MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }
            SetStatus(EBadgeScheduleStatus.eCancelled);
        }

        private void markAsCompletedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetStatus(EBadgeScheduleStatus.eComplete);
        }

        private void markAsNoShowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetStatus(EBadgeScheduleStatus.eNoShow);
        }

        private void markAsPartialNoShowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetStatus(EBadgeScheduleStatus.ePartialNoShow);
        }

        private void markAsNormalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetStatus(EBadgeScheduleStatus.eNormal);
        }

        private void BadgeSchElement_MouseDown(object sender, MouseEventArgs e)
        {
            mDragDropData = DevSupport.VALMEMEXDragDrop.MouseDown(e);
        }

        private void BadgeSchElement_MouseUp(object sender, MouseEventArgs e)
        {
            mDragDropData = DevSupport.VALMEMEXDragDrop.MouseUp(mDragDropData, e);
        }

        private void BadgeSchElement_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only when the movement since MouseDown counts as one; DoDragDrop
            // blocks until the drop, and only a Move result takes this element off its day.
            if(DevSupport.VALMEMEXDragDrop.MouseMoved(mDragDropData, e))
            {
                DevSupport.VALMEMEXDragDrop dd = new DevSupport.VALMEMEXDragDrop(this, PrimaryKey.EOwner.eSchBadge, Key);
                if (this.DoDragDrop(dd, DragDropEffects.Copy | DragDropEffects.Move) == DragDropEffects.Move)
                {
                    mDay.RemoveElement(this);
                }
            }
        }

        private void BadgeSchElement_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = true;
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
        /// The context menu holds the edit item, a separator and five status items, and it is owned
        /// by components so that Dispose frees it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.markAsCancelledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.markAsCompletedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.markAsNoShowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.markAsNormalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.markAsPartialNoShowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editTaskToolStripMenuItem,
            this.toolStripMenuItem1,
            this.markAsCancelledToolStripMenuItem,
            this.markAsCompletedToolStripMenuItem,
            this.markAsNoShowToolStripMenuItem,
            this.markAsPartialNoShowToolStripMenuItem,
            this.markAsNormalToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(203, 164);
            // 
            // editTaskToolStripMenuItem
            // 
            this.editTaskToolStripMenuItem.Name = "editTaskToolStripMenuItem";
            this.editTaskToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.editTaskToolStripMenuItem.Text = "Edit Task...";
            this.editTaskToolStripMenuItem.Click += new System.EventHandler(this.editTaskToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(199, 6);
            // 
            // markAsCancelledToolStripMenuItem
            // 
            this.markAsCancelledToolStripMenuItem.Name = "markAsCancelledToolStripMenuItem";
            this.markAsCancelledToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.markAsCancelledToolStripMenuItem.Text = "Mark as Cancelled";
            this.markAsCancelledToolStripMenuItem.Click += new System.EventHandler(this.markAsCancelledToolStripMenuItem_Click);
            // 
            // markAsCompletedToolStripMenuItem
            // 
            this.markAsCompletedToolStripMenuItem.Name = "markAsCompletedToolStripMenuItem";
            this.markAsCompletedToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.markAsCompletedToolStripMenuItem.Text = "Mark as Completed";
            this.markAsCompletedToolStripMenuItem.Click += new System.EventHandler(this.markAsCompletedToolStripMenuItem_Click);
            // 
            // markAsNoShowToolStripMenuItem
            // 
            this.markAsNoShowToolStripMenuItem.Name = "markAsNoShowToolStripMenuItem";
            this.markAsNoShowToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.markAsNoShowToolStripMenuItem.Text = "Mark as No Show";
            this.markAsNoShowToolStripMenuItem.Click += new System.EventHandler(this.markAsNoShowToolStripMenuItem_Click);
            // 
            // markAsNormalToolStripMenuItem
            // 
            this.markAsNormalToolStripMenuItem.Name = "markAsNormalToolStripMenuItem";
            this.markAsNormalToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.markAsNormalToolStripMenuItem.Text = "Mark as Normal";
            this.markAsNormalToolStripMenuItem.Click += new System.EventHandler(this.markAsNormalToolStripMenuItem_Click);
            // 
            // markAsPartialNoShowToolStripMenuItem
            // 
            this.markAsPartialNoShowToolStripMenuItem.Name = "markAsPartialNoShowToolStripMenuItem";
            this.markAsPartialNoShowToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.markAsPartialNoShowToolStripMenuItem.Text = "Mark as Partial No Show";
            this.markAsPartialNoShowToolStripMenuItem.Click += new System.EventHandler(this.markAsPartialNoShowToolStripMenuItem_Click);
            // 
            // BadgeSchElement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(242, 255, 255);
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "BadgeSchElement";
            this.Size = new System.Drawing.Size(150, 138);
            this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.BadgeSchElement_GiveFeedback);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.BadgeSchElement_Paint);
            this.DoubleClick += new System.EventHandler(this.BadgeSchElement_DoubleClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BadgeSchElement_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BadgeSchElement_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BadgeSchElement_MouseUp);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
