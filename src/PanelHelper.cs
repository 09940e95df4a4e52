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
