/*
 * Shows one day of a badge schedule as a column: each appointment row becomes a BadgeSchElement
 * child control, sized vertically by its start and end times and split into side-by-side columns
 * when appointments overlap. Update adds, refreshes or drops an element from a data row;
 * AddElement picks its column and ResizeElement positions it from the schedule's StartTime,
 * TimeSpacing and TimeDiv. Double-clicking opens an edit dialog at the clicked time slot. Dragging
 * an appointment onto the day copies or moves it to this date by inserting or updating the
 * database row. DragOver records the pointer in mDropMouseLoc, which Paint uses for the guide line
 * and DragDrop uses to snap the new time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using HQ.DevSupport;
using static HQ.Tests;

namespace HQ
{
	//----------------------------------------------------------------------------
	/// <summary>Summary description for BadgeSchDay.</summary>
	//----------------------------------------------------------------------------
	public class BadgeSchDay : UserControl
	{
		//------------------------------------------------------------------------
		// Private Data Members

		private	ConnMgr			mConnMgr;
		private	BadgeSchedule	mSchedule;
		private	DateTime			mDate;
		/// <summary>
		/// Column count used to divide the width for overlapping elements; it starts at 1 and only
		/// AddElement raises it.
		/// </summary>
		private	int				mColumns;
		private	List<BadgeSchElement>	mElements;
		/// <summary>
		/// Set by DragEnter and DragOver, cleared by DragLeave and DragDrop; while set, Paint fills
		/// the day yellow instead of its usual shading.
		/// </summary>
		private	bool				mShowDropTarget;
		/// <summary>
		/// Client coordinates of the last DragOver point.
		/// </summary>
		private	Point				mDropMouseLoc;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Lets the element methods re-run themselves on the control's own thread through Invoke.
		/// </summary>
		private delegate void ChangeElementDelegate(BadgeSchElement e);

		//------------------------------------------------------------------------
		// Methods

		//........................................................................
		public BadgeSchDay(ConnMgr inConnMgr, BadgeSchedule inSchedule, DateTime inDate)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mSchedule = inSchedule;
			mDate = inDate;
			mColumns = 1;
			mElements = new List<BadgeSchElement>();
		}	//	BadgeSchDay

		//........................................................................
		public static int	HeaderHeight
		{
			// Pixel band at the top that holds the day name; all time positions are offset below
			// it.
			get { return 20; }
		}	//	BadgeSchDay.HeaderHeight

		public DateTime Date
		{
			get { return mDate; }
		}	//	BadgeSchDay.Date

		public BadgeSchedule	Schedule
		{
			get { return mSchedule; }
		}	//	BadgeSchDay.Schedule

		//........................................................................
		public	void	ClearSchedule()
		{
			Controls.Clear();
			mElements.Clear();
		}	//	BadgeSchDay.ClearSchedule
		
		//........................................................................
        public void Update(DataRow inRow)
        {
	        // Set when the row's key matched an element here, whether that element was refreshed
	        // or removed.
	        bool		lAdded = false;
	        long		lKey = (long)inRow["PK_Index"];
	        DateTime	lStart = (DateTime)inRow["ApptStart"];

	        // The break after a match matters: RemoveElement changes mElements, and the foreach
	        // must not go on enumerating it.
	        foreach (BadgeSchElement e in mElements)
	        {
		        if (e.Key == lKey)
		        {
                    // A row whose start moved off this date is taken out of this day.
                    if (lStart.Date == mDate)
                    {
                        e.Update(inRow);
                    }
                    else
                    {
                        RemoveElement(e);
                    }
                    lAdded = true;
			        break;
		        }
	        }

	        if (!lAdded)
	        {
                // Unknown keys become new elements only when they start on this date; AddElement
                // does not position the element, so ResizeElement follows it.
                if (lStart.Date == mDate)
                {
                    BadgeSchElement e = new BadgeSchElement(mConnMgr, this, inRow);
                    AddElement(e);
                    ResizeElement(e);
                }
	        }
        }	//	BadgeSchDay.Update

        //........................................................................
		public	void	AddElement(BadgeSchElement e)
		{
			// Called off the UI thread, the method re-invokes itself synchronously on the
			// control's thread.
			if (InvokeRequired)
			{
				ChangeElementDelegate	lAddElement = new ChangeElementDelegate(AddElement);

				object[]	lArgs = { e };
				Invoke(lAddElement, lArgs);
			}
			else
			{
				// Ends as one more than the highest column among overlapping, non-cancelled
				// elements, or 0 when nothing overlaps (full width). Example: a new element
				// overlapping one at column 0 moves that one to column 1 and takes column 2; one
				// overlapping columns 1 and 2 takes 3. Hidden elements skip the search and get
				// column 0.
				int	lMaxColumn = 0;

				if (((Control)e).Visible)
				{
					foreach (BadgeSchElement lElement in mElements)
					{
						if (lElement.Status != EBadgeScheduleStatus.eCancelled)
						{
							// Half-open overlap test: an element ending exactly when another
							// starts does not overlap it.
							if ((e.End > lElement.Start) && (e.Start < lElement.End))
							{
								if ((lMaxColumn <= 0) || (lElement.Column >= lMaxColumn))
								{
									if (lElement.Column == 0)
									{
										lElement.Column = 1;
										ResizeElement(lElement);
									}

									lMaxColumn = lElement.Column + 1;
								}
							}
						}
					}

					if (lMaxColumn > mColumns)
					{
						mColumns = lMaxColumn;
					}
				}

				// RemoveElement neither shrinks mColumns nor renumbers the remaining elements'
				// columns.
				e.Column = lMaxColumn;
				mElements.Add(e);

				Controls.Add(e);
			}
		}	//	BadgeSchDay.AddElement

        //........................................................................
		public	void	RemoveElement(BadgeSchElement e)
		{
			if (InvokeRequired)
			{
				ChangeElementDelegate	lRemoveElement = new ChangeElementDelegate(RemoveElement);

				object[]	lArgs = { e };
				Invoke(lRemoveElement, lArgs);
			}
			else
			{
				mElements.Remove(e);
				Controls.Remove(e);
			}
		}	//	BadgeSchDay.RemoveElement

		//........................................................................
		internal	void	ResizeElements()
		{
			if (mElements == null)
			{
				return;
			}
			foreach (BadgeSchElement lElement in mElements)
			{
				ResizeElement(lElement);
			}
		}	//	BadgeSchDay.ResizeElements

		//........................................................................
		internal	void	ResizeElement(BadgeSchElement e)
		{
			// Marshals on the element's thread rather than this control's.
			if (((Control)e).InvokeRequired)
			{
				ChangeElementDelegate	lResizeElement = new ChangeElementDelegate(ResizeElement);

				object[]	lArgs = { e };
				((Control)e).Invoke(lResizeElement, lArgs);
			}
			else
			{
				double		f;
				int			lTop, lBottom;

				//	Hours * SlotsPerHour * Height = f
				double	lHeight = (double)mSchedule.TimeSpacing / mSchedule.TimeDiv.TotalMinutes;

				// Pixels per minute are TimeSpacing per TimeDiv slot. Example: spacing 20, slot 15
				// min, StartTime 8:00, start 9:30 gives 90 min × 1.333 = 120, plus the 20-pixel
				// header, top 140.
				f = (e.Start.TimeOfDay - mSchedule.StartTime).TotalMinutes;
				lTop = (int)(lHeight * f);
				lTop += HeaderHeight;
				// Column 0 spans the full width; column n gets Width / mColumns and sits at that
				// width × (n-1), e.g. width 222, two columns, column 2 → 111 wide at x 111.
				if (e.Column == 0)
				{
					((Control)e).Width = Width;
					((Control)e).Location = new Point(0, lTop);
				}
				else
				{
					((Control)e).Width = Width / mColumns;
					((Control)e).Location = new Point(((Control)e).Width * (e.Column-1), lTop);
				}

				// The bottom uses the same scale, so the height is the duration in pixels.
				f = (e.End.TimeOfDay - mSchedule.StartTime).TotalMinutes;
				lBottom = (int)(lHeight * f);
				lBottom += HeaderHeight;
				((Control)e).Height = lBottom-lTop;
			}
		}	//	BadgeSchDay.ResizeElement

		//........................................................................
		private void	BadgeSchDay_Paint(object sender, PaintEventArgs e)
		{
			// The drop highlight takes precedence over the today and weekend shading.
			if (mShowDropTarget)
			{
				e.Graphics.FillRectangle(Brushes.Yellow, ClientRectangle);

        // Draw Divider bars when dragging over to show where the new time will display on the schedule
				if (mDropMouseLoc.Y > HeaderHeight)
				{
					// Orange guide line across the day at the drag point, drawn only below the
					// header.
					Point	lStart	= new Point(0, mDropMouseLoc.Y);
					Point	lEnd	= new Point(Width, mDropMouseLoc.Y);

					e.Graphics.DrawLine(Pens.Orange, lStart, lEnd);
				}
			}
      // Show date background as cyan
			else if (Date == DateTime.Today)
			{
				e.Graphics.FillRectangle(Brushes.LightCyan, ClientRectangle);
			} 
      // Set Weekends to silvery
			else if ((Date.DayOfWeek == DayOfWeek.Saturday) || (Date.DayOfWeek == DayOfWeek.Sunday))
			{
				e.Graphics.FillRectangle(Brushes.LightGray, ClientRectangle);
			}

			// The day name is centred in the header strip and is drawn on every paint, whatever
			// the shading.
			StringFormat	lFormat = new StringFormat(StringFormatFlags.NoWrap);
			lFormat.Alignment = StringAlignment.Center;

			RectangleF	lLayout = new RectangleF(5, 2, Width-10, 20);

			e.Graphics.DrawString(Date.DayOfWeek.ToString(), this.Font, Brushes.DarkBlue, lLayout, lFormat);
 		}	//	BadgeSchDay.BadgeSchDay_Paint

		//........................................................................
		private	void	BadgeSchDay_DoubleClick(object sender, EventArgs e)
		{
 			// The default is a 15-minute slot at the start of Date, used when the click lands on
 			// the header.
 			BadgeSchEditElement	lEdit = new BadgeSchEditElement(mConnMgr, null, mSchedule);

			DateTime	lStart = Date;
			DateTime	lEnd = lStart.AddMinutes(15);

			//	Snap to double-click spot, if it's on the blank space.
			Point		lPoint = PointToClient(Control.MousePosition);
			if (lPoint.Y > HeaderHeight)
			{
				double		f;
				TimeSpan	lTimeDiff;
				TimeSpan	lTimeDelta;

				// Converts pixels to minutes, rounds to the nearest TimeDiv slot (lHours holds
				// minutes) and adds StartTime. Example: y 160, header 20, 1.333 px/min → 105 min;
				// floor((105+7.5)/15)=7 → 105 min → 9:45 from 8:00, duration kept.
				f = lPoint.Y - HeaderHeight;

				//	Time * Height * f = SlotsPerHour
				double	lHeight = (double)mSchedule.TimeSpacing / mSchedule.TimeDiv.TotalMinutes;
				f = f / lHeight;
				double	lHours = mSchedule.TimeDiv.TotalMinutes;
				f = Math.Floor((f + (lHours/2)) / lHours);
				f = f * lHours;
				lTimeDiff = lEnd - lStart;
				lTimeDelta = new TimeSpan(0, (int)(f), 0);
				lTimeDelta = lTimeDelta.Add(mSchedule.StartTime);
				lStart = Date.Add(lTimeDelta);
				lEnd = lStart.Add(lTimeDiff);
			}

			lEdit.StartDate = mDate;
			lEdit.StartTime = lStart.TimeOfDay;
			lEdit.EndTime = lEnd.TimeOfDay;

			// Modal; no element is added here.
			lEdit.ShowDialog();
		}	//	BadgeSchDay.BadgeSchDay_DoubleClick

		//........................................................................
		private	void	BadgeSchDay_DragDrop(object sender, DragEventArgs e)
		{
			// The highlight is cleared before any early return, so it disappears even when the
			// drop is refused.
			if (mShowDropTarget)
			{
				mShowDropTarget = false;
				Invalidate();
			}

			// A null result or an effect other than copy or move ends the drop without changes.
			VALMEMEXDragDrop	lDrag = VALMEMEXDragDrop.SetEffect(e, PrimaryKey.EOwner.eSchBadge, false);
			if (lDrag == null)
			{
				return;
			}

			if ((e.Effect & (DragDropEffects.Copy|DragDropEffects.Move)) == DragDropEffects.None)
			{
				return;
			}

			// Reads the dragged appointment by its key; anything but exactly one row ends the
			// drop.
			string	lSchCmd = "SELECT badge_schedule.*, clients.Prefix AS ClientPrefix, clients.Name AS ClientName FROM badge_schedule "
							+ "LEFT JOIN clients ON badge_schedule.OwnerKey=clients.PK_Index WHERE badge_schedule."+PrimaryKey.WhereClause;

			Query	lSchQuery = new Query(mConnMgr, lSchCmd, "badge_schedule", false);
			lDrag.OwnerKey.AddWhereParms(lSchQuery);
			DataTable	lTable = lSchQuery.Run();
			lSchQuery.Close();

			if (lTable.Rows.Count != 1)
			{
				return;
			}

			DataRow	lRow = lTable.Rows[0];
	
			// The original times of day are moved onto this date before snapping.
			DateTime	lStart	= (DateTime)lRow["ApptStart"];
			lStart = Date.Add(lStart.TimeOfDay);

			DateTime	lEnd = (DateTime)lRow["ApptEnd"];
			lEnd = Date.Add(lEnd.TimeOfDay);
								
			//	Snap to dropped spot.
			if (mDropMouseLoc.Y > HeaderHeight)
			{
				double		f;
				TimeSpan	lTimeDiff;
				TimeSpan	lTimeDelta;

				f = mDropMouseLoc.Y - HeaderHeight;

				//	Time * Height * f = SlotsPerHour
				double	lHeight = (double)mSchedule.TimeSpacing / mSchedule.TimeDiv.TotalMinutes;
				f = f / lHeight;
				double	lHours = mSchedule.TimeDiv.TotalMinutes;
				f = Math.Floor((f + (lHours/2)) / lHours);
				f = f * lHours;
				lTimeDiff = lEnd - lStart;
				lTimeDelta = new TimeSpan(0, (int)(f), 0);
				lTimeDelta = lTimeDelta.Add(mSchedule.StartTime);
				lStart = Date.Add(lTimeDelta);
				lEnd = lStart.Add(lTimeDiff);
			}

 			// Schedule updates are paused around the database write and the element add.
 			mSchedule.PauseUpdates();

			// Copy inserts a new row with the same owner, task, status, badge count and division,
			// then reuses the read row with the new key and times to build the element.
			if (e.Effect == DragDropEffects.Copy)
			{
				lSchCmd = "INSERT badge_schedule SET Owner=@Owner, OwnerKey=@OwnerKey, ApptStart=@ApptStart, ApptEnd=@ApptEnd, Task=@Task,FK_Divisions=@FK_Divisions, Status=@Status, BadgeCount=@BadgeCount";
				NonQuery		lInsCmd = new NonQuery(mConnMgr, lSchCmd);
				lInsCmd.AddInputParameter("@Owner", lRow["Owner"]);
				lInsCmd.AddInputParameter("@OwnerKey", lRow["OwnerKey"]);
				lInsCmd.AddInputParameter("@ApptStart", lStart);
				lInsCmd.AddInputParameter("@ApptEnd", lEnd);
				lInsCmd.AddInputParameter("@Task", lRow["Task"]);
				lInsCmd.AddInputParameter("@Status", lRow["Status"]);
				lInsCmd.AddInputParameter("@BadgeCount", lRow["BadgeCount"]);
				lInsCmd.AddInputParameter("@FK_Divisions", lRow["FK_Divisions"]);
				PrimaryKey	lKey = lInsCmd.Run((PrimaryKey)null);
				lSchQuery.Close();

				lRow["ApptStart"] = lStart;
				lRow["ApptEnd"] = lEnd;
				lRow["PK_Index"] = lKey.Index;

				BadgeSchElement	lElement = new BadgeSchElement(mConnMgr, this, lRow);
				AddElement(lElement);
			}
			else if (e.Effect == DragDropEffects.Move)
			{
				// Move rewrites only the times of the existing row, matched by the dragged key.
				lSchCmd = "UPDATE badge_schedule SET ApptStart=@ApptStart, ApptEnd=@ApptEnd WHERE "+PrimaryKey.WhereClause;
				NonQuery		lUpdCmd = new NonQuery(mConnMgr, lSchCmd);
				lDrag.OwnerKey.AddWhereParms(lUpdCmd);
				lUpdCmd.AddInputParameter("@ApptStart", lStart);
				lUpdCmd.AddInputParameter("@ApptEnd", lEnd);
				lUpdCmd.Run();

				lUpdCmd.Close();

				lRow["ApptStart"] = lStart;
				lRow["ApptEnd"] = lEnd;

				BadgeSchElement	lElement = new BadgeSchElement(mConnMgr, this, lRow);
				AddElement(lElement);
			}

			mSchedule.ResumeUpdates();
		}	//	BadgeSchDay.BadgeSchDay_DragDrop

		//........................................................................
		private	void	BadgeSchDay_DragEnter(object sender, DragEventArgs e)
		{
			VALMEMEXDragDrop	lDrag = VALMEMEXDragDrop.SetEffect(e, PrimaryKey.EOwner.eSchBadge, false);
			if (lDrag == null)
			{
				return;
			}

			mShowDropTarget = true;
			Invalidate();
		}	//	BadgeSchDay.BadgeSchDay_DragEnter

		//........................................................................
		private	void	BadgeSchDay_DragLeave(object sender, EventArgs e)
		{
			if (mShowDropTarget)
			{
				mShowDropTarget = false;
				Invalidate();
			}
		}	//	BadgeSchDay.BadgeSchDay_DragLeave

		//........................................................................
		private	void	BadgeSchDay_DragOver(object sender, DragEventArgs e)
		{
			VALMEMEXDragDrop	lDrag = VALMEMEXDragDrop.SetEffect(e, PrimaryKey.EOwner.eSchBadge, false);
			if (lDrag == null)
			{
				return;
			}

			// Invalidates the one-pixel strip of the previous guide line before the position
			// changes, so the old line is erased.
			Rectangle	lDirty = new Rectangle(0, mDropMouseLoc.Y, Width, 1);
			Invalidate(lDirty);

			// Drag coordinates arrive in screen space and are converted to client space.
			mDropMouseLoc.X = (int)e.X;
			mDropMouseLoc.Y = (int)e.Y;
			mDropMouseLoc = PointToClient(mDropMouseLoc);

			// The new strip is invalidated only below the header, where Paint draws the line.
			if (mDropMouseLoc.Y >= HeaderHeight)
			{
				lDirty.Y = mDropMouseLoc.Y;
				Invalidate(lDirty);
			}

			if (!mShowDropTarget)
			{
				mShowDropTarget = true;
				Invalidate();
			}
		}	//	BadgeSchDay.BadgeSchDay_DragOver
		
		//........................................................................
		private	void	BadgeSchDay_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// Escape cancels the drag; anything else lets it continue.
			if (e.EscapePressed)
			{
				e.Action = DragAction.Cancel;
			}
			else 
			{
				e.Action = DragAction.Continue;
			}
		}	//	BadgeSchDay.BadgeSchDay_QueryContinueDrag

		//........................................................................
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container only on an explicit dispose.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}	//	BadgeSchDay.Dispose

		//........................................................................
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AllowDrop = true;
			this.AutoScaleDimensions = new SizeF(9F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.Margin = new Padding(4);
			this.Name = "BadgeSchDay";
			this.Size = new Size(222, 329);
			this.DragDrop += new DragEventHandler(this.BadgeSchDay_DragDrop);
			this.DragEnter += new DragEventHandler(this.BadgeSchDay_DragEnter);
			this.DragOver += new DragEventHandler(this.BadgeSchDay_DragOver);
			this.DragLeave += new EventHandler(this.BadgeSchDay_DragLeave);
			this.Paint += new PaintEventHandler(this.BadgeSchDay_Paint);
			this.QueryContinueDrag += new QueryContinueDragEventHandler(this.BadgeSchDay_QueryContinueDrag);
			this.DoubleClick += new EventHandler(this.BadgeSchDay_DoubleClick);
			this.ResumeLayout(false);
		}	//	BadgeSchDay.InitializeComponent
	}	//	BadgeSchDay
}
