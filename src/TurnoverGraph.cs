using System;
using System.Drawing;
using System.Windows.Forms;

using HQ.Scheduling;

namespace HQ
{
	/// <summary>
	/// The graph page of TurnoverAnalysis: per week of the period, the employees working, the new
	/// ones and those gone inactive, summed over the clients of that week.
	/// </summary>
	public class TurnoverGraph : UserControl
	{
		private ConnMgr mConnMgr;
		private SchedulingReports.TO_Period mData;

		private static readonly Color[] sColors = { Color.RoyalBlue, Color.SeaGreen, Color.Firebrick };
		private static readonly string[] sNames = { "Employees", "New", "Inactive" };

		public TurnoverGraph()
		{
			DoubleBuffered = true;
			BackColor = Color.White;
			ResizeRedraw = true;
		}

		public void Setup(ConnMgr inConnMgr)
		{
			mConnMgr = inConnMgr;
		}

		public SchedulingReports.TO_Period Data
		{
			get { return mData; }
			set
			{
				mData = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (mData == null || mData.Weeks.Count == 0)
				return;

			int weeks = mData.Weeks.Count;
			int[,] values = new int[3, weeks];
			int max = 1;
			for (int w = 0; w < weeks; w++)
			{
				foreach (SchedulingReports.TO_Element client in mData.Weeks[w].Clients)
				{
					values[0, w] += client.TotalEmployees;
					values[1, w] += client.NewEmployees;
					values[2, w] += client.InactiveEmployees;
				}
				max = Math.Max(max, values[0, w]);
			}

			Graphics g = e.Graphics;
			Rectangle plot = new Rectangle(50, 20, Math.Max(10, Width - 70), Math.Max(10, Height - 60));
			g.DrawRectangle(Pens.Gray, plot);
			g.DrawString(max.ToString(), Font, Brushes.Black, 5, plot.Top - 6);
			g.DrawString("0", Font, Brushes.Black, 30, plot.Bottom - 6);
			g.DrawString(mData.Weeks[0].StartDate.ToShortDateString(), Font, Brushes.Black, plot.Left, plot.Bottom + 4);
			string last = mData.Weeks[weeks - 1].StartDate.ToShortDateString();
			g.DrawString(last, Font, Brushes.Black, plot.Right - g.MeasureString(last, Font).Width, plot.Bottom + 4);

			for (int series = 0; series < 3; series++)
			{
				PointF[] points = new PointF[weeks];
				for (int w = 0; w < weeks; w++)
				{
					float x = plot.Left + (weeks == 1 ? plot.Width / 2f : w * plot.Width / (float)(weeks - 1));
					float y = plot.Bottom - values[series, w] * plot.Height / (float)max;
					points[w] = new PointF(x, y);
				}
				using (Pen pen = new Pen(sColors[series], 2))
				{
					if (weeks > 1)
						g.DrawLines(pen, points);
					else
						g.DrawEllipse(pen, points[0].X - 2, points[0].Y - 2, 4, 4);
				}
				float legendX = plot.Left + series * 100;
				using (Brush brush = new SolidBrush(sColors[series]))
					g.FillRectangle(brush, legendX, plot.Bottom + 22, 10, 10);
				g.DrawString(sNames[series], Font, Brushes.Black, legendX + 14, plot.Bottom + 20);
			}
		}
	}
}
