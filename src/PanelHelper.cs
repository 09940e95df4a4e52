using System.Windows.Forms;

namespace HQ
{
	public class PanelHelper
	{
		private delegate void ControlAddDelegate(Control inControl);

		public PanelHelper()
		{
		}

		/// <summary>
		/// With AutoScroll on, 25 pixels are left for the vertical scroll bar. For example, a
		/// 300-pixel panel gives 275.
		/// </summary>
		public static int WidthForControl(Panel inParent)
		{
			if(inParent.AutoScroll)
			{
				return inParent.Width - 25;
			} // end if

			return inParent.Width;
		}

		// Helper function to reorder the controls in a panel (based on visiblity)
		public static void ReorderControls(Panel inPanel)
		{
			int yLoc = 0;
			foreach(Control control in inPanel.Controls)
			{
				if(control.Visible)
				{
					System.Drawing.Point loc = control.Location;
					loc.Y = yLoc;
					control.Location = loc;
					yLoc = yLoc + control.Height;
				} // end if
			} // end foreach
		}

		/// <summary>
		/// Adds a control to a panel's vertical stack (at the end, or at the top when inAtEnd is
		/// false), as wide as the panel allows; inFocus scrolls to it and focuses it. Safe to call
		/// from another thread.
		/// </summary>
		public static void InsertNewControl(Control inControl, Panel inPanel, bool inFocus = false, bool inAtEnd = true)
		{
			Insert(inControl, inPanel, inAtEnd ? -1 : 0, inFocus);
		}

		public static void InsertNewControlAtTop(Control inControl, Panel inPanel)
		{
			Insert(inControl, inPanel, 0, false);
		}

		/// <summary>
		/// Adds a control right below inAfter (at the top when inAfter is null or not in the panel).
		/// </summary>
		public static void InsertNewControlAfter(Control inControl, Panel inPanel, Control inAfter, bool inFocus, bool inAtEnd)
		{
			int index = inAfter == null ? -1 : inPanel.Controls.GetChildIndex(inAfter, false);
			Insert(inControl, inPanel, index + 1, inFocus);
		}

		private static void Insert(Control inControl, Panel inPanel, int inIndex, bool inFocus)
		{
			if (inPanel.InvokeRequired)
			{
				inPanel.Invoke(new ControlAddDelegate(c => Insert(c, inPanel, inIndex, inFocus)), inControl);
				return;
			}
			inControl.Width = WidthForControl(inPanel);
			// The stack is laid out from the top, so the scroll position must not shift it.
			System.Drawing.Point scroll = inPanel.AutoScrollPosition;
			inPanel.AutoScrollPosition = new System.Drawing.Point(0, 0);
			inPanel.Controls.Add(inControl);
			inPanel.Controls.SetChildIndex(inControl, inIndex < 0 ? inPanel.Controls.Count - 1 : inIndex);
			if (inPanel.Visible)
			{
				ReorderControls(inPanel);
			}
			else
			{
				// Before the panel is shown every control reports Visible false, so all are stacked.
				int yLoc = 0;
				foreach (Control control in inPanel.Controls)
				{
					control.Top = yLoc;
					yLoc += control.Height;
				}
			}
			inPanel.AutoScrollPosition = new System.Drawing.Point(-scroll.X, -scroll.Y);
			if (inFocus)
			{
				inPanel.ScrollControlIntoView(inControl);
				inControl.Focus();
			}
		}

		/// <summary>
		/// Makes every visible control as wide as the panel allows; position and height are kept.
		/// </summary>
		public static void ResizeControls(Panel inPanel)
		{
			foreach(Control control in inPanel.Controls)
			{
				if(control.Visible)
				{
					System.Drawing.Rectangle bounds = control.Bounds;
					bounds.Width = WidthForControl(inPanel);
					control.Bounds = bounds;
				} // end if
			} // end foreach
		}
	}
}
