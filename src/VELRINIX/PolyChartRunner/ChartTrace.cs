/*
 * Holds one trace's source, colour, vertical centre and height, and draws it on a Graphics.
 * SetColor stores the colour but builds the Pen only on Win32NT platforms. Draw returns early on
 * other platforms, so it never uses a Pen that was not made.
 */
using System;

namespace HQ.PolyChartRunner
{
    public class ChartTrace
    {
        #region Properties

        public TraceSource TraceSource { get; private set; }
        /// <summary>
        /// The Pen is private and is rebuilt from Color on each SetColor call on Win32NT.
        /// </summary>
        private System.Drawing.Pen Pen { get; set; }
        public System.Drawing.Color Color { get; private set; }

        public int Center { get; set; }
        public int Height { get; set; }

        #endregion 

        #region Initializers

        public ChartTrace(TraceSource inSource, System.Drawing.Color inColor, int inCenter, int inHeight)
        {
            this.TraceSource = inSource;
            SetColor(inColor);
            this.Center = inCenter;
            this.Height = inHeight;
        }

        public void SetColor(System.Drawing.Color inColor)
        {
            Color = inColor;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            Pen = new System.Drawing.Pen(Color);
        }

        #endregion Initializers


        #region Display

        public void Draw(System.Drawing.Graphics e, TraceData d)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;

            var clipBound = e.ClipBounds;
            // Draws one line from the clip's X at y 0 to an x equal to the clip width at y 1.
            e.DrawLine(this.Pen, clipBound.X, 0.0F, clipBound.Width, 1);
            
            int p1 = 0;             // first point

            int oldY = 0;
            int newX = 1;
            int newY = 1;

            // p1 starts at 0 and goes up by one for each point, so each segment's start x is that
            // point's index.
            foreach(TraceData.TracePoint p in d.Points)
            {
                
                e.DrawLine(this.Pen, p1, oldY, newX, newY);
                p1++;
            }
        }

        #endregion
    }


}
