/*
 * Draws one day of a week view as a WinForms control: a date label at the top, with entries placed
 * vertically by time of day between the week's start and end hours. LocationWeek supplies entries
 * through Update, EntryUpdated, EntryDeleted and SelectEntry. The control keeps them in a sorted
 * list of DayEntry wrappers and records each one's drawn rectangle during paint. MouseDown stores
 * the pointer position, then Click and DoubleClick hit-test those rectangles and report the entry
 * back to the week. mEntries is locked around most iteration and change, and hit-testing uses the
 * rectangles from the latest paint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using HQ.App;

namespace HQ.ExaminerLocation
{
    public class LocationDay : UserControl
    {
        /// <summary>
        /// Shared by all instances and created by the first constructor call.
        /// </summary>
        private static Font sFont;
        /// <summary>
        /// Alpha 128 makes reservation blocks half transparent, so whatever lies beneath them stays
        /// visible.
        /// </summary>
        private Brush sRegBrush = new SolidBrush(Color.FromArgb(128, Color.MediumPurple));
        private LocationWeek mWeek;
        private List<DayEntry> mEntries;
        /// <summary>
        /// Click and DoubleClick give no coordinates, so the position is captured on MouseDown.
        /// </summary>
        private Point mClickPoint;

        /// <summary>
        /// Pairs a week entry with its last drawn rectangle and selection state; sorting defers to
        /// the entry's own ordering.
        /// </summary>
        class DayEntry : IComparable<DayEntry>
        {
            public DayEntry(LocationWeek.Entry inEntry)
            {
                Entry = inEntry;
            }
            public LocationWeek.Entry Entry { get; set; }
            /// <summary>
            /// Set only in DoPaint and empty before the first paint, so hit-tests find nothing
            /// until then.
            /// </summary>
            public Rectangle Location { get; set; }
            public bool Selected { get; set; }
            public int CompareTo(DayEntry other)
            {
                return Entry.CompareTo(other.Entry);
            }
        }

        public LocationDay(DateTime inDate, LocationWeek inWeek)
        {
            if (sFont == null)
            {
                sFont = new Font(FontFamily.GenericSansSerif, 7.0f, FontStyle.Regular);
            }

            InitializeComponent();
            this.Font = sFont;

            Paint += new PaintEventHandler(LocationDay_Paint);
            MouseDown += new MouseEventHandler(LocationDay_MouseDown);
            Click += new EventHandler(LocationDay_Click);
            DoubleClick += new EventHandler(LocationDay_DoubleClick);
            GotFocus += new EventHandler(LocationDay_GotFocus);
            LostFocus += new EventHandler(LocationDay_LostFocus);


            mEntries = new List<DayEntry>();
            Date = inDate;
            mWeek = inWeek;
        }
        
        /// <summary>
        /// Walks backwards, so the entry drawn last, which is topmost, is tested first. Entries of
        /// the low-priority type are passed over in favour of any other entry under the point. For
        /// example, a point over a reservation and an exam returns the exam. If only reservations
        /// lie there, the topmost reservation is returned. With no priority given, the topmost
        /// entry of any type is returned.
        /// </summary>
        private DayEntry FindEntryAt(Point inPoint, LocationWeek.Entry.EEntryType? inLowestPriority)
        {
            DayEntry found = null;
            lock (mEntries)
            {
                for (int i = mEntries.Count - 1; i >= 0; i--)
                {
                    DayEntry entry = mEntries[i];
                    if (entry.Location.Contains(inPoint))
                    {
                        if (inLowestPriority.HasValue && entry.Entry.EntryType == inLowestPriority.Value)
                        {
                            if (found == null)
                            {
                                found = entry;
                            }

                            // continue looking for other entries that may be found on top
                            continue;
                        }

                        // Found the entry.  Return it as the entry type was never set as lowest
                        return entry;
                    }
                }
            }

            return found;
        }
    
        private void LocationDay_DoubleClick(object sender, EventArgs e)
        {
            Point p = mClickPoint;
            // Holding Shift removes the priority, so reservations can be picked even when other
            // entries overlap them.
            DayEntry entry = FindEntryAt(p, Utilities.IsShiftKeyDown() 
                                        ? (LocationWeek.Entry.EEntryType?)null
                                        : LocationWeek.Entry.EEntryType.eReservation);

            if (entry == null)
            {
                return;
            }

            mWeek.EntryDoubleClicked(entry.Entry);
        }

        public void EntryUpdated(LocationWeek.Entry entry)
        {
            // Matches on key only, unlike SelectEntry and Update, which also compare the entry
            // type.
            DayEntry r = mEntries.FirstOrDefault(e => e.Entry.EntryKey == entry.EntryKey);
            if (r == null) { return; }

            // Remove the entry if it starts before or ends after this day
            if (r.Entry.StartDate.Date < Date || r.Entry.EndDate > Date)
            {
                lock(mEntries)
                {
                    mEntries.Remove(r);
                }
            }

            // Refresh repaints at once, whether or not the entry was removed.
            Refresh();
        }

        public void EntryDeleted(LocationWeek.Entry entry)
        {
            DayEntry r = mEntries.FirstOrDefault(e => e.Entry.EntryKey == entry.EntryKey);
            if (r == null) { return; }

            lock (mEntries)
            {
                mEntries.Remove(r);
            }

            Refresh();
        }

        void LocationDay_LostFocus(object sender, EventArgs e)
        {
            // Focus changes the border and label colour to orange, so the control needs a repaint.
            Invalidate();
        }

        void LocationDay_GotFocus(object sender, EventArgs e)
        {
            Invalidate();
        }

        void LocationDay_MouseDown(object sender, MouseEventArgs e)
        {
            mClickPoint = e.Location;
        }

        void LocationDay_Click(object sender, EventArgs e)
        {
            // A single click takes the topmost entry of any type.
            DayEntry entry = FindEntryAt(mClickPoint, null);
            if (entry != null)
            {
                mWeek.EntrySelected(entry.Entry);
            }
        }

        /// <summary>
        /// Marks every entry matching both type and key as selected and clears every other
        /// selection, requesting a repaint for each change. It returns whether this day holds the
        /// entry.
        /// </summary>
        public bool SelectEntry(LocationWeek.Entry inEntry)
        {
            bool found = false;
            lock (mEntries)
            {
                foreach (DayEntry entry in mEntries)
                {
                    if (entry.Entry.EntryType == inEntry.EntryType && entry.Entry.EntryKey == inEntry.EntryKey)
                    {
                        found = true;
                        entry.Selected = true;
                        Invalidate();
                    }
                    else if (entry.Selected)
                    {
                        entry.Selected = false;
                        Invalidate();
                    }
                }
            }

            return found;
        }




        /// <summary>
        /// Hidden from designer serialization, so form designers do not write the date into
        /// generated code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Replaces an existing entry with the same type and key, or adds a new one.
        /// </summary>
        public void Update(LocationWeek.Entry inEntry)
        {
            lock (mEntries)
            {
                // Remove if existing
                foreach (DayEntry entry in mEntries)
                {
                    if (entry.Entry.EntryType == inEntry.EntryType && entry.Entry.EntryKey == inEntry.EntryKey)
                    {
                        mEntries.Remove(entry);
                        // Leaving the loop right after Remove avoids continuing a foreach over a
                        // list that has just changed, which would throw.
                        break;
                    }
                }

                // Add and sort
                mEntries.Add(new DayEntry(inEntry));
                // Sorting sets the paint order, and FindEntryAt relies on that order to treat
                // later entries as on top.
                mEntries.Sort();
            }
            Invalidate();
        }
        
        void LocationDay_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                DoPaint(e.Graphics);
            }
            catch (Exception ex)
            {
                // Paint errors are logged and swallowed so one bad entry does not break the
                // window's painting.
                MainForm.AppLogger.Error(ex, "Error painting LocationDay");
            }
        }

        /// <summary>
        /// Label and border colours are overridden in order. A past day is gray; otherwise a day
        /// with a reservation is magenta, and otherwise today is blue. An expired license turns the
        /// day red, and focus turns it orange above all, so a focused past day is orange.
        /// </summary>
        void DoPaint(Graphics g)
        {
            int labelHeight = (int)Font.GetHeight(g);

            g.FillRectangle(Brushes.White, new Rectangle(0, 0, Width, labelHeight));
            g.FillRectangle(Brushes.WhiteSmoke, new Rectangle(0, labelHeight, Width, Height));

            Brush b = Brushes.Black;
            Pen p = Pens.Black;
            bool hasReg = false;
            foreach (DayEntry e in mEntries)
            {
                if (e.Entry.EntryType == LocationWeek.Entry.EEntryType.eReservation)
                {
                    hasReg = true;
                    break;
                }
            }

            if (Date.Date < DateTime.Today)
            {
                b = Brushes.Gray;
                p = Pens.Gray; 
            }
            else if (hasReg)
            {
                b = Brushes.Magenta;
                p = Pens.Magenta;
            }
            else if (Date.Date == DateTime.Today)
            {
                b = Brushes.Blue;
                p = Pens.Blue; 
            }

            // Highlight invalid days for this examiner
            if (mWeek.Examiner.LicenseExp.HasValue && mWeek.Examiner.LicenseExp < Date)
            {
                b = Brushes.Red;
                p = Pens.Red;
            }

            if (Focused)
            {
                b = Brushes.Orange;
                p = Pens.Orange;
            }

            g.DrawRectangle(p, ClientRectangle);

            // Draw Date - format is dependent on user culture
            int x = 1;
            int y = 1;
            int width = Width - 1;
            int height = labelHeight;
            int areaTop = labelHeight + 2;

            string dateString = Date.ToShortDateString();
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Alignment = StringAlignment.Center;
            Rectangle rect = new Rectangle(x, y, width, height);

            g.DrawString(dateString, Font, b, rect, format);

            // TH and BH are the first and last hour shown; they start at the week's day bounds and
            // may be widened below.
            double TH = mWeek.StartOfDay.TotalHours;
            double BH = mWeek.EndOfDay.TotalHours;

            // Left edge for normal entries; it becomes 5 when a holiday or leave is visible, so
            // normal entries sit inset from the day-off block.
            int dayStart = 1;   // tests, etc
            
            // Find non-normal entries that would affect the display
            lock (mEntries)
            {
                foreach (DayEntry dentry in mEntries)
                {
                    LocationWeek.Entry entry = dentry.Entry;
                    if (mWeek.IsVisible(entry.EntryType))
                    {
                        switch (entry.EntryType)
                        {
                            // Each visible holiday or leave widens the range by one hour at each
                            // end, clamped to 0–24. For example, 8–17 with one leave becomes 7–18,
                            // and with two leaves 6–19.
                            case LocationWeek.Entry.EEntryType.eHoliday:
                            case LocationWeek.Entry.EEntryType.eLeave:
                                dayStart = 5;
                                TH--;  // allow for early-day entries
                                if (TH < 0)
                                {
                                    TH = 0;
                                }

                                BH++;  // allow for late-day entries
                                if (BH > 24)
                                {
                                    BH = 24;
                                }

                                break;
                        }
                    }
                }

                // Calc pixels per hour between labels and end
                double numH = BH - TH;
                height = Height - labelHeight;
                // For example, Height 130 and a 13-pixel label give 117 pixels over 9 hours, which
                // is 13 pixels per hour. The value is kept at 1 or more.
                double pixPerHour = (double)height / numH;
                if (pixPerHour < 1) 
                { 
                    pixPerHour = 1;
                }

                // The grid is drawn just before the first entry indented past x = 1. Full-width
                // entries painted earlier get grid lines over them, and later entries cover the
                // grid.
                bool didGrid = false;

                foreach (DayEntry dentry in mEntries)
                {
                    LocationWeek.Entry entry = dentry.Entry;
                    if (mWeek.IsVisible(entry.EntryType))
                    {

                        Brush textBrush = Brushes.White;
                        switch (entry.EntryType)
                        {
                            case LocationWeek.Entry.EEntryType.eNormal:
                                b = Brushes.CornflowerBlue;
                                x = dayStart;
                                break;

                            case LocationWeek.Entry.EEntryType.eReservation:
                                b = sRegBrush;
                                // Indented entries start at x = 25, leaving the left of any
                                // full-width block under them visible.
                                x = 25;
                                break;

                            case LocationWeek.Entry.EEntryType.eOffsiteEntry:
                                b = Brushes.CadetBlue;
                                x = 1;
                                break;

                            case LocationWeek.Entry.EEntryType.eAvailability:
                                b = Brushes.LightSkyBlue;
                                x = 1;
                                break;

                            case LocationWeek.Entry.EEntryType.eExamPlaceholder:
                                b = Brushes.LightGreen;
                                x = 25;
                                break;

                            case LocationWeek.Entry.EEntryType.eExam:
                                b = Brushes.DarkGreen;
                                x = 25;
                                break;

                            case LocationWeek.Entry.EEntryType.eLeave:
                                b = Brushes.Salmon;
                                x = 1;
                                break;

                            case LocationWeek.Entry.EEntryType.eHoliday:
                                b = Brushes.Yellow;
                                x = 1;
                                textBrush = Brushes.Black;
                                break;

                            default:
                                // Unknown types keep whatever x the previous entry set.
                                b = Brushes.Magenta;
                                break;

                        }

                        if (!didGrid && x > 1)
                        {
                            DrawGrid(g, areaTop, pixPerHour);
                            didGrid = true;
                        }

                        width = Width - x;

                        // Calc top and bottom of entry
                        double startHour = entry.StartDate.TimeOfDay.TotalHours - TH;
                        if (startHour < 0)
                        {
                            startHour = 0;  // Entry starts on a different day
                        }

                        double endHour = entry.EndDate.TimeOfDay.TotalHours - TH;
                        
                        // See if ends on next day
                        if (endHour <= 0 && entry.StartDate.Date != entry.EndDate.Date)
                        {
                            endHour = 24;
                        }

                        // See if ends on later day
                        if (endHour > BH)
                        {
                            endHour = BH;
                        }


                        // Fill full day if day off
                        if (entry.EntryType == LocationWeek.Entry.EEntryType.eLeave)
                        {
                            // Leave always fills from the top of the area down to BH, whatever its
                            // times.
                            startHour = 0;
                            endHour = BH;
                        }

                        // For example, with 13 pixels per hour, TH 8 and an entry from 10:30 to
                        // 12:00, startHour is 2.5. That gives y = areaTop + 32 and height
                        // (int)19.5 = 19.
                        y = areaTop + (int)(pixPerHour * startHour);
                        height = (int)(pixPerHour * (endHour - startHour));
                        rect = new Rectangle(x, y, width, height);

                        // Stored for hit-testing by FindEntryAt.
                        dentry.Location = rect;

                        g.FillRectangle(b, rect);

                        // Text appears only in the expanded view. Holidays and leave show just the
                        // name, and other entries prefix the name with the start time.
                        if (entry.Name != null && mWeek.IsExpanded)
                        {
                            // Fill day with text
                            if (entry.EntryType == LocationWeek.Entry.EEntryType.eHoliday || entry.EntryType == LocationWeek.Entry.EEntryType.eLeave)
                            {
                                g.DrawString(entry.Name, Font, textBrush, rect);
                            }
                            else
                            {
                                g.DrawString(entry.StartDate.ToString("HH:mm") + " " + entry.Name, Font, textBrush, rect);
                            }
                        }

                        if (dentry.Selected)
                        {
                            // The selection outline is drawn one pixel inside the block so it
                            // stays within the entry.
                            rect.Inflate(-1, -1);
                            g.DrawRectangle(Pens.Orange, rect);
                        }
                    }
                }

                // No entry triggered the grid, so it is drawn over everything.
                if (!didGrid)
                {
                    // Fill rest of day with grid
                    DrawGrid(g, areaTop, pixPerHour);
                }
            }
        }

        void DrawGrid(Graphics g, int areaStartY, double pixPerHour)
        {
            double totHours = mWeek.StartOfDay.TotalHours;

            
            int dayStart = 1;   
            // Find the nearest line above the mWeek.StartOfDay
            int y = areaStartY;

            // Partial hour?
            double remainder = totHours - Math.Floor(totHours);
            y += (int)(remainder * pixPerHour);

            int width = Width - 1;

            while (y < Height)
            {
                g.DrawLine(Pens.LightGray, dayStart, y, width, y);
                y += (int)pixPerHour;
            }
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Standard designer pattern: releases the component container before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
