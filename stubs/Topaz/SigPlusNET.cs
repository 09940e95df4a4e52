// Stands for Topaz SigPlusNET, the control of a Topaz signature pad (a USB device whose SDK no
// registry serves). The stand-in finds no pad: it shows that on the control, raises no pen
// events and gives a blank white signature image of the size asked for.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Topaz
{
    public class SigPlusNET : UserControl
    {
        private int mImageWidth = 500;
        private int mImageHeight = 150;
        private int mTabletState;

        public event EventHandler PenMove;
        public event EventHandler PenUp;

        public void SetAntiAliasEnable(bool inEnable)
        {
        }

        /// <summary>
        /// 1 starts the tablet, 0 stops it; with no pad nothing is captured either way.
        /// </summary>
        public void SetTabletState(int inState)
        {
            mTabletState = inState;
            Invalidate();
        }

        public void SetJustifyMode(int inMode)
        {
        }

        public void SetImageXSize(int inWidth)
        {
            mImageWidth = Math.Max(1, inWidth);
        }

        public void SetImageYSize(int inHeight)
        {
            mImageHeight = Math.Max(1, inHeight);
        }

        public void ClearTablet()
        {
            Invalidate();
        }

        /// <summary>
        /// No pad, so no strokes: a blank white image.
        /// </summary>
        public Image GetSigImage()
        {
            Bitmap b = new Bitmap(mImageWidth, mImageHeight);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
            }
            return b;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mTabletState == 0)
                return;
            TextRenderer.DrawText(e.Graphics, "No signature pad connected", Font, ClientRectangle, SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
