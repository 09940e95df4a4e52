using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
    /// <summary>
    /// The surface a signer signs on in GetSignature, set up in the panel it is given.
    /// </summary>
    public abstract class SigTablet
    {
        public abstract Image GetSignature();
        public abstract void Clear();
        public abstract void Stop();

        /// <summary>
        /// The signature form stands on the signer's screen (a touch screen where there is one),
        /// so the signature is written on the panel itself with a finger, pen or mouse.
        /// </summary>
        public static SigTablet CreateTabletInterface(Panel inPanel)
        {
            return new ScreenSigTablet(inPanel);
        }
    }

    /// <summary>
    /// Collects strokes drawn on a panel and gives them back as a black-on-white image of the
    /// panel's size.
    /// </summary>
    internal class ScreenSigTablet : SigTablet
    {
        private readonly Panel mPanel;
        private readonly List<List<Point>> mStrokes = new List<List<Point>>();
        private List<Point> mStroke;
        private bool mStopped;

        public ScreenSigTablet(Panel inPanel)
        {
            mPanel = inPanel;
            mPanel.BackColor = Color.White;
            mPanel.Cursor = Cursors.Cross;
            mPanel.MouseDown += Panel_MouseDown;
            mPanel.MouseMove += Panel_MouseMove;
            mPanel.MouseUp += Panel_MouseUp;
            mPanel.Paint += Panel_Paint;
        }

        private void Panel_MouseDown(object sender, MouseEventArgs e)
        {
            if (mStopped || e.Button != MouseButtons.Left)
                return;
            mStroke = new List<Point> { e.Location };
            mStrokes.Add(mStroke);
        }

        private void Panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (mStroke == null)
                return;
            mStroke.Add(e.Location);
            mPanel.Invalidate();
        }

        private void Panel_MouseUp(object sender, MouseEventArgs e)
        {
            mStroke = null;
        }

        private void Panel_Paint(object sender, PaintEventArgs e)
        {
            DrawStrokes(e.Graphics);
        }

        private void DrawStrokes(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen pen = new Pen(Color.Black, 3) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
            {
                foreach (List<Point> stroke in mStrokes)
                {
                    if (stroke.Count > 1)
                        g.DrawLines(pen, stroke.ToArray());
                    else
                        g.FillEllipse(Brushes.Black, stroke[0].X - 1, stroke[0].Y - 1, 3, 3);
                }
            }
        }

        /// <summary>
        /// The tablet is reused for every signature item, so taking a signature leaves it blank
        /// for the next.
        /// </summary>
        public override Image GetSignature()
        {
            Bitmap b = new Bitmap(System.Math.Max(1, mPanel.Width), System.Math.Max(1, mPanel.Height));
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                DrawStrokes(g);
            }
            Clear();
            return b;
        }

        public override void Clear()
        {
            mStrokes.Clear();
            mStroke = null;
            mPanel.Invalidate();
        }

        public override void Stop()
        {
            mStopped = true;
            mStroke = null;
        }
    }
}
