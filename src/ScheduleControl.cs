/*
 * Builds a week-style schedule grid for one post over a date range, with one column per day and
 * one child ShiftControl per shift occurrence. The constructor loads holidays, turns each shift of
 * the post into controls (including overnight tails that spill into the next day or in from the
 * day before), and places them in day columns. Each column splits overlapping shifts into
 * side-by-side subcolumns. SetupGrid must run after all controls exist, because it sizes the grid
 * from subcolumn counts and shift lengths. The paint handler then draws headers, day lines and
 * hour lines behind the child controls.
 */
using System;

using System.Collections;
using System.Data;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace HQ
{
	/// <summary>
	/// Summary description for ScheduleControl.
	/// </summary>
	public class ScheduleControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Holds the shifts for one day and assigns each shift a subcolumn so that overlapping
		/// shifts sit side by side.
		/// </summary>
		private class DOWColumn
		{
			private System.DayOfWeek mDOW;
			private int mWidth;
			private int mSubColumns;
			private ArrayList mShifts; // a.k.a. ShiftControls, aka UserControls (not TimeSpans)

			public DOWColumn(System.DayOfWeek inDOW, int inWidth)
			{
				mDOW = inDOW;
				mWidth = inWidth;
				mSubColumns = 1;
			}

			public System.DayOfWeek DOW	{get {return mDOW;}}
			public string Name			{get {return mDOW.ToString();}}

			public int Width			{	get {return mWidth;}
											set {mWidth = value;}
										}

			/// <summary>
			/// The setter sets the whole column width from a per-subcolumn width; for example, 75
			/// with 2 subcolumns gives Width 150.
			/// </summary>
			public int SubColumnWidth	{   get {return mWidth / mSubColumns;}
											set {mWidth = value * mSubColumns;}
										}

			public int SubColumns		{	get {return mSubColumns;}
											set {mSubColumns = value;}
										}

			public void	Add ( ShiftControl	inShift )
			{
				// For each subcolumn i, every shift already in it is checked. On overlap the new
				// shift moves to i+1, and the break only leaves the inner foreach. A shift that
				// overlaps nothing in i keeps SubColumn equal to i, which ends the search.
				// Example: 08:00–16:00 sits in 0 and 12:00–20:00 arrives, so it overlaps, moves to
				// 1, finds nothing there and stays, and mSubColumns becomes 2.
				if (mShifts == null )
					mShifts = new ArrayList();
				else
				{
					// Find a subcolumn
					for ( int i = 0 ; i < mSubColumns ; i++ )
					{
						foreach ( ShiftControl control in mShifts )
						{
							if ( control.SubColumn == i )
							{
								if ( inShift.ActualEndTime <= control.ActualStartTime  ||
									 inShift.ActualStartTime >= control.ActualEndTime    )
									continue;

								// Overlap, so move.
								inShift.SubColumn = i + 1;
								break;
							}
						}

						if ( inShift.SubColumn == i )
							break;
					}
				}

				mShifts.Add ( inShift );

				// Grows the subcolumn count so SubColumnWidth and the layout make room for a newly
				// opened subcolumn.
				if ( inShift.SubColumn >= mSubColumns )
					mSubColumns = inShift.SubColumn + 1;
			}

			/// <summary>
			/// Places each shift by time: inSpacing is pixels per hour. With spacing 15, a shift
			/// from 08:00 to 16:00 gets y = inY + 120 and height 120. Width is one pixel less than
			/// the subcolumn so that neighbours don't touch.
			/// </summary>
			public void	CalcRects (int inX, int inY, int inSpacing)
			{
				if ( mShifts == null )
					return;

				int x = inX;
				int y = inY;
				int width = SubColumnWidth-1;
				int height = inSpacing;

				foreach ( ShiftControl control in mShifts )
				{
					x = inX + (control.SubColumn * SubColumnWidth);
					y = inY + (int)(control.ActualStartTime.TotalHours * inSpacing);
					height = (int)((control.ActualEndTime.TotalHours - control.ActualStartTime.TotalHours)*inSpacing);
					control.Location = new Point (x, y);
					control.Width = width;
					control.Height = height;
				}
			}

			/// <summary>
			/// Passes the highlight to every control in this column that shows the given shift.
			/// </summary>
			public void SetHighlight (Shift inShift, ShiftControl.EHighlight inHighlight, bool inOn)
			{
				if ( mShifts == null )
					return;

				foreach ( ShiftControl control in mShifts )
				{
					if ( control.Shift == inShift )
						control.SetHighlight (inHighlight, inOn);
				}
			}
		}
		/// <summary>
		/// The layout fields below are computed in SetupGrid and read by DrawGrid; mTimeHeight is
		/// pixels per hour and mTime0000Y is the top of the 00:00 row.
		/// </summary>
		private ConnMgr			mConnMgr;
		private Schedules		mSchedulesForm;
		private Post			mPost;
		private System.DateTime	mStartDate;
		private System.DateTime	mEndDate;

		private int				mTime0000X;
		private int				mTime0000Y;
		private int				mTimeHeight;
		private int				mTimeWidth;
		private int				mTimeLineOffset;
		private int				mTimeLineSkip;
		private Font			mTimeFont;

		/// <summary>
		/// One DOWColumn per day from the start date up to but not including the end date, in date
		/// order, so index 0 is the start date.
		/// </summary>
		private ArrayList		mDOWColumns;
		private int				mDOWY;
		private int				mDOWX;
		private int				mDOWHeight;
		private Font			mDOWFont;

		private int				mDateY;
		private int				mDateHeight;
		private Font			mDateFont;

		private ArrayList		mHolidays;

		private System.ComponentModel.Container components;

		public ScheduleControl(ConnMgr inConnMgr, Schedules inSchedulesForm, Post inPost, System.DateTime inStartDate, System.DateTime inEndDate, int inX, int inY, int inWidth)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Get parameters
			mConnMgr = inConnMgr;
			mSchedulesForm = inSchedulesForm;
			mPost = inPost;
			mStartDate = inStartDate;
			mEndDate = inEndDate;

			// Load holidays
			LoadHolidays();

			// DOW colums
			TimeSpan days = inEndDate.Subtract(inStartDate);
			// The loop below creates the columns; the capacity is only a size hint.
			mDOWColumns = new ArrayList(days.Days); // Number of DOW's

			for ( System.DateTime date = inStartDate ; date < inEndDate ; date = date.AddDays (1) )
				mDOWColumns.Add(new DOWColumn(date.DayOfWeek, 0));

			// Shifts: convert post to sets of shifts
			//Result: foreach DOW, li`st of shifts.
			// Potential conflict resolved in DOW Add by giving not preceedence.

			TimeSpan midnight = new TimeSpan(0,0,0);
			TimeSpan max = new TimeSpan(24,0,0);
			// The day before the start date, used to catch overnight shifts that began before the
			// grid and run into its first day.
			System.DateTime prevEnd = inStartDate.AddDays(-1);

			foreach ( Shift shift in mPost.Elements )
			{
				//-------------------------
				// Add shifts that are in progress when we started
				if ( shift.StartDate <= prevEnd && Shift.Includes(shift.DOW, prevEnd.DayOfWeek) )
				{
					// A shift whose end time is not after its start time runs past midnight. If
					// the post was active on the previous day, its tail from midnight to EndTime
					// goes into the first column.
					if ( shift.EndTime <= shift.StartTime )
					{
						if ( mPost.StartDate <= prevEnd && (!mPost.HasEndDate || mPost.EndDate >= prevEnd ))
						{
							// Need to split it.
							DOWColumn col = (DOWColumn)(mDOWColumns[0]);
							ShiftControl control = new ShiftControl(mConnMgr, this, shift, midnight,
								shift.EndTime, prevEnd, Shift.PrevDOW(col.DOW));
							col.Add (control);
							Controls.Add(control);
						}
					}
					else
					{
						// Check for ActualShifts
						if ( shift.ActualShifts != null )
						{
							// Otherwise the grid shows only actual shifts that started on the
							// previous day and, by the later of scheduled and actual end, ended on
							// the start date. Cancelled ones are skipped.
							foreach ( ActualShift actual in shift.ActualShifts )
							{
								if ( actual.Cancelled )
									continue;

								System.DateTime origStart = actual.OrigStart;
								if ( origStart.Date != prevEnd)
									continue;

								System.DateTime end = actual.ScheduledEnd;
								if ( actual.HasActualEnd && actual.ActualEnd > end )
									end = actual.ActualEnd;

								if ( inStartDate != end.Date )
									continue; // shift was changed

								DOWColumn col = (DOWColumn)(mDOWColumns[0]);
								ShiftControl control = new ShiftControl(mConnMgr, this, shift, midnight,
									end.TimeOfDay, prevEnd, Shift.PrevDOW(col.DOW));
								col.Add (control);
								Controls.Add(control);
							}								
						}
					}
				}

				//-------------------------
				// Add shifts
				// Split shifts into non-overlapping columns

				// Split it.
				Shift.EDOW shiftdow = shift.DOW;

				// endTime becomes 24:00 for overnight shifts so the first part fills the rest of
				// its day. A wraparound tail is needed only when the shift ends after midnight; an
				// end of exactly 00:00 leaves nothing for the next day.
				bool wraparound = false;
				TimeSpan beginTime = shift.StartTime;
				TimeSpan endTime = shift.EndTime <= shift.StartTime ? max : shift.EndTime;

				TimeSpan endTimeNextDay = midnight;
				TimeSpan endTime0 = shift.EndTime;

				if ( shift.EndTime <= shift.StartTime )
				{
					if ( shift.EndTime.TotalHours == 0 )
						wraparound = false;
					else
						wraparound = true;
				}

				// date moves in step with column, so every skip below must still advance it by one
				// day.
				System.DateTime date = mStartDate;

				for ( int column = 0 ; column < mDOWColumns.Count ; column++ )
				{
					// Skips days before the post or shift starts and days after either one ends.
					if ( mPost.StartDate > date )
					{
						date = date.AddDays(1);
						continue;
					}

					if ( mPost.HasEndDate && mPost.EndDate < date )
					{
						date = date.AddDays(1);
						continue;
					}

					if ( shift.StartDate > date )
					{
						date = date.AddDays(1);
						continue;
					}

					if ( shift.HasEndDate && shift.EndDate < date )
					{
						date = date.AddDays(1);
						continue;
					}

					DOWColumn col = (DOWColumn)mDOWColumns[column];
					// The next column receives the overnight tail; on the last column it is null
					// and the tail is dropped.
					DOWColumn ncol = column < mDOWColumns.Count-1 ? (DOWColumn)(mDOWColumns[column+1]) : null;

					//----------------------------
					// Main case: shift occurs that day.

					if ( Shift.Includes(shiftdow, col.DOW) )
					{
						//-------------------------
						// Add shift 

						if (mPost.HasEndDate && date == mPost.EndDate &&
						    beginTime >= mPost.EndTime)
							break;
						// On the last day of the post or the shift, an occurrence that starts at
						// or after the end time ends the loop for this shift.
						if (shift.HasEndDate && date == shift.EndDate &&
						    beginTime >= shift.EndTime)
							break;

						ShiftControl control = new ShiftControl(mConnMgr, this, shift,
							beginTime, endTime, date, col.DOW);
						col.Add (control);
						Controls.Add(control);

						if ( wraparound && ncol != null )
						{
							// The tail runs from midnight to the original end time in the next
							// column and is linked to the first part as its sister control.
							ShiftControl control2 = new ShiftControl(mConnMgr, this, shift,
								endTimeNextDay, endTime0, date, col.DOW);
							control.SetSisterControl(control2);
							ncol.Add (control2);
							Controls.Add(control2);
						}
					}
	
					//-------------------------
					// Increment

					date = date.AddDays(1);
					// Stops this shift once the next date passes the end of the post, its owning
					// site or that site's owning contract.
					if ( mPost.HasEndDate && date > mPost.EndDate )
						break;

					Site site = (Site)mPost.Owner;
					if ( site.EndDate.HasValue )
						if ( date > site.EndDate.Value )
							break;

					Contract contract = (Contract)site.Owner;
					if ( contract.EndDate.HasValue )
						if ( date > contract.EndDate.Value )
							break;
				} // for column
			}

			//-------------------------
			// Extra 15 points for pizzaz
			mTimeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(GraphicsUnit.Point)), ((System.Byte)(0)));
			mDOWFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), ((System.Drawing.GraphicsUnit)(GraphicsUnit.Point)), ((System.Byte)(0)));
			mDateFont = new System.Drawing.Font("Microsoft Sans Serif", 7F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), ((System.Drawing.GraphicsUnit)(GraphicsUnit.Point)), ((System.Byte)(0)));

			// Moves the control to the position given by the caller.
			Point p = Location;
			p.X = inX;
			p.Y = inY;
			Location = p;

			// Set the height and position dynamic geometry
			SetupGrid();

		} // ScheduleControl

		//------------------------------------------------------------------------
		// Miscellaneous callbacks

		public ConnMgr ConnMgr		{	get{return mConnMgr;}}
		public Schedules SchedulesForm		{	get{return mSchedulesForm;}}
		public ToolTip ToolTip		{	get{return mSchedulesForm.ToolTip;}}
		public Post Post			{	get{return mPost;}}
		public System.DateTime StartDate	{	get{return mStartDate;}}

		public override string ToString ()
		{
			return mPost.Name;
		}

		//------------------------------------------------------------------------
		// Tell shifts to update control when content changes

		public bool UpdateControl(Shift inShift)
		{
			// Refreshes only the first control found for the shift, along with its parent, and
			// returns true; returns false if no control shows it.
			foreach ( Control control in Controls )
			{
				if ( control is ShiftControl )
				{
					ShiftControl sc = (ShiftControl)control;
					if ( sc.Shift == inShift )
					{
						sc.Refresh();
						sc.Parent.Refresh();
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Finds the first control whose shift owns this actual shift and refreshes it through the
		/// thread-aware overload.
		/// </summary>
		public bool UpdateControl(ActualShift inShift)
		{
			foreach ( Control control in Controls )
			{
				if ( control is ShiftControl )
				{
					ShiftControl sc = (ShiftControl)control;
					if ( sc.Shift.ActualShifts == null )
						continue;
					foreach ( ActualShift actual in sc.Shift.ActualShifts )
					{
						if ( actual == inShift )
						{
							UpdateControl(sc);
							return true;
						}
					}
				}
			}
			return false;
		}

		// Deal with multithreading

        private delegate void UpdateControlDelegate( ShiftControl sc );

		/// <summary>
		/// When called off the UI thread, Invoke marshals this same method onto the control's
		/// thread, where the else branch does the refresh.
		/// </summary>
		private void UpdateControl(ShiftControl sc)
		{
			if ( sc.InvokeRequired )
			{
				UpdateControlDelegate d = new UpdateControlDelegate( UpdateControl );
				sc.Invoke( d, new object[] { sc } );
			}
			else
			{
				sc.Refresh();
				sc.Parent.Refresh();
			}
		}

		//------------------------------------------------------------------------
		// HelperFunctions

		// Holidays are special pseudo-shifts
		protected void LoadHolidays()
		{
			// Loads every holiday row whose Deprecated flag is false. Each Holiday is built
			// against mStartDate, and DrawGrid compares its NextDate with each column's date. The
			// query is closed once Run returns its table, before the rows are read.
			mHolidays = new ArrayList();
			string sql  = "SELECT * FROM holidays WHERE Deprecated=@Deprecated";
			Query query = new Query(mConnMgr, sql, "holidays", false);
			query.AddInputParameter("@Deprecated", false);
			DataTable table = query.Run();
			query.Close();

			foreach ( DataRow row in table.Rows )
			{
				Holiday holiday = new Holiday(row, mStartDate);
				mHolidays.Add(holiday);
			}
		}
		//------------------------------------------------------
		// SetupGrid does most positioning calculations

		protected void SetupGrid()
		{
			// Add up subcolumns for x positioning
			int subsum = 0;
			// The total subcolumn count across all days divides the available width.
			foreach ( DOWColumn col in mDOWColumns )
				subsum += col.SubColumns;

			//-------------------------
			// DOW Row

			// DOW header
			mDOWY = 3;
			mDOWX = 30; // mTimeWidth
			mDOWHeight = mDOWFont == null ? 16 : mDOWFont.Height;

			// DOW column width. Want someting readable
			int width = (Width - mDOWX)/subsum;
			if ( width < 75 )
				width = 75;
			foreach ( DOWColumn col in mDOWColumns )
				col.SubColumnWidth = width;

			// Dates
			mDateY = mDOWY + mDOWHeight;
			mDateHeight = mDateFont == null ? 12 : mDateFont.Height;

			//-------------------------
			// Vertical scale

			// Compute minimum scale over all shifts
			int minheight = 0;
			int maxheight = 15;
			foreach ( ShiftControl control in Controls )
			{
				// Compute minimum size
				int minsize = control.ComputeMinHeightPerHour();
				if ( minheight < minsize )
					minheight = minsize;

				double shiftTime = control.ActualEndTime.TotalHours - control.ActualStartTime.TotalHours;
				if ( shiftTime < 1 )
					maxheight = 30;
			}

			if ( minheight < mTimeFont.Height/2 )
				minheight = mTimeFont.Height/2;
			if ( minheight > maxheight )
				minheight = maxheight;

			// When an hour is shorter than a label, the hour labels and lines are drawn every two
			// hours.
			mTimeLineSkip = minheight < mTimeFont.Height ? 2 : 1;
			mTimeHeight = minheight;
			mTimeLineOffset = mTimeHeight/2; // So it is centered on the 0000
			mTime0000X = 0;
			mTime0000Y = mDateY + mDateHeight + 2; // Allow for horizontal line
			mTimeWidth = mDOWX;

			// Room for 25 hour rows, 00 through 24, below the headers.
			Height = mTime0000Y + mTimeHeight * 25 + mTimeLineOffset * (mTimeLineSkip -1); // Extra stuff for fine control lines

			//-------------------------
			// Compute actual DOW columns

			int x = mDOWX+1;
			// Lays out the columns left to right, each taking its full width including subcolumns.
			foreach ( DOWColumn col in mDOWColumns )
			{
				col.CalcRects(x, mTime0000Y, mTimeHeight);

				// Skip to next 
				x += col.Width;
			}

			// Final DOW
			Width = mDOWX + x;
		} // SetupGrid

		//------------------------------------------------------
		// DrawGrid

		protected void DrawGrid(Graphics inGraphics)
		{
			//-------------------------
			// Vertical lines indicating DOWs

			int x = mDOWX;
			int y;
			int left = x;
			int top = mTime0000Y + mTimeLineOffset;
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			format.Alignment = StringAlignment.Center;

			//-------------------------
			// Vertical lines
			System.DateTime date = mStartDate;
			Pen pen = Pens.Black;

			// Draws each day's name and date. Today is blue and a holiday is blue-violet with its
			// name in place of the date. If several holidays match a day, the last one wins.
			foreach ( DOWColumn col in mDOWColumns )
			{
				// Extra stuff for pizzaz
				bool today = System.DateTime.Today == date;

				Holiday holiday = null;
				foreach ( Holiday h in mHolidays )
					if ( h.NextDate == date )
						holiday = h;

				Brush brush = today ? Brushes.Blue : Brushes.Black;
				if ( holiday != null )
					brush = Brushes.BlueViolet;

				RectangleF	rect = new RectangleF(x, mDOWY, col.Width, mDOWHeight);
				inGraphics.DrawString(col.Name, mDOWFont, brush, rect, format);

				inGraphics.DrawLine(pen, left, 0, left, Height);
				// Sunday (DayOfWeek value 0) gets a doubled line to mark the week boundary.
				if ( col .DOW == 0 )
					inGraphics.DrawLine(pen, left+1, 0, left+1, Height);

				rect = new RectangleF(x, mDateY, col.Width, mDateHeight);
				if ( holiday == null )
					inGraphics.DrawString(date.ToShortDateString(), mDateFont, brush, rect, format);
				else
					inGraphics.DrawString(holiday.Name, mDateFont, brush, rect, format);

				x += col.Width;
				left += col.Width;
				date = date.AddDays(1);
			}

			// Last line
			inGraphics.DrawLine(pen, left, 0, left, Height);

			//-------------------------
			// Horizontal time lines

			x = mTime0000X;
			y = mTime0000Y;
			int height = mTimeHeight * mTimeLineSkip;

			top = y;
			left = mDOWX;

			// Labels are hour times 100 in four digits; for example, hour 13 gives "1300". Each
			// step moves down mTimeHeight times the skip.
			for ( int hour = 0 ; hour <= 24 ; hour += mTimeLineSkip )
			{
				string time = string.Format("{0:D4}", hour * 100);

				inGraphics.DrawString(time, mTimeFont, Brushes.Black, x, y);
				inGraphics.DrawLine(pen, left, top, Width, top);

				y += height;
				top += height;
			}
		} // DrawGrid
		
		/// <summary>
		/// Forwards the highlight to every day column, so each control showing the shift on any day
		/// is updated.
		/// </summary>
		public void SetHighlight(Shift inShift, ShiftControl.EHighlight inHighlight, bool inOn)
		{
			foreach ( DOWColumn col in mDOWColumns )
				col.SetHighlight(inShift, inHighlight, inOn);
		}
		
		/// <summary>
		/// Hands the selection to the owning Schedules form.
		/// </summary>
		public void Select ( ShiftControl inControl )
		{
			mSchedulesForm.Selected(inControl);
		}
		

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			// 
			// ScheduleControl
			// 
			BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
			Name = "ScheduleControl";
			Size = new System.Drawing.Size(496, 392);
			Paint += new PaintEventHandler(ScheduleControl_Paint);
			Scroll += new ScrollEventHandler(ScheduleControl_Scroll);
			Resize += new EventHandler(ScheduleControl_Resize);
			Enter += new EventHandler(ScheduleControl_Enter);
			ResumeLayout(false);
		}
		#endregion

		//--------------------------------------------------------
		// Event Handlers

		private void ScheduleControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Draws only the background grid; the shift controls are child controls and paint
			// themselves.
			DrawGrid(e.Graphics);
		}

		private void ScheduleControl_Resize(object sender, System.EventArgs e)
		{
		}

		//--------------------------------------------------------
		// Interactions with Schedules Form

		public Employee SelectedEmployee 	{	get{return mSchedulesForm.SelectedEmployee;}}

		/// <summary>
		/// Forwards the employee change to each ShiftControl among the child controls.
		/// </summary>
		public void SelectedEmployeeChanged ( Employee inEmployee )
		{
			foreach ( Control control in Controls )
				if ( control is ShiftControl )
				{
					ShiftControl sc = control as ShiftControl;
					sc.SelectedEmployeeChanged(inEmployee);
				}
		}

		private void ScheduleControl_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
		
		}

		private void ScheduleControl_Enter(object sender, System.EventArgs e)
		{
		
		}

	} // ScheduleControl
} // namespace
