/*
 * Shows the traces of an IChartSource as horizontal bands stacked down the control. SetSource
 * builds one ChartTrace per trace source and splits the height into bands. Painting draws vertical
 * grid lines offset by the horizontal scroll bar. It then asks each trace source for the data
 * between the scroll value and the scroll value plus the width, and draws each trace around its
 * band centre. Scrolling and resizing both trigger a repaint, and resizing also recomputes the
 * bands.
 */
using HQ.PolyChartRunner;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace HQ.PolyChartRunner
{
    public class ChartView : UserControl
    {
        /// <summary>
        /// The palette is reused cyclically when there are more traces than colours.
        /// </summary>
        private Color[] mDefColors = [Color.Red, Color.Blue, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Black];
        private int mFreq;
        private ScrollBar? mScrollBar;
        private IChartSource? mChartSource;
        private List<ChartTrace>? mTraces;
        private IContainer? components;

        public ChartView()
        {
            InitializeComponent();
            SetupScrollBar();
            mFreq = 30;
        }

        public void SetSource(IChartSource inSource)
        {
            mChartSource = inSource;
            CreateTraces();
        }

        private void CreateTraces()
        {
            // This requires SetSource to have stored a source first.
            mTraces = new List<ChartTrace>(mChartSource!.TraceSources.Count);

            int pos = 0;
            foreach (var src in mChartSource.TraceSources)
            {
                ChartTrace trace = new ChartTrace(src, mDefColors[pos++], 0, 100);
                mTraces.Add(trace);
                // With seven colours, the eighth trace wraps back to Red.
                if (pos >= mDefColors.Length)
                {
                    pos = 0;
                }
            }
            ResizeTraces();
            Invalidate();
        }

        private void ResizeTraces()
        {
            if (mChartSource is null)
            {
                return;
            }

            int topGap = 25;
            // For example, Height 517 with three traces gives (517-25)/3 = 164, rounded down to
            // 160, so the centres are 80, 240 and 400.
            int height = (Height - topGap) / mChartSource.TraceSources.Count;
            height -= (height % 10);
            int center = (height / 2);
            foreach (var trace in mTraces!)
            {
                trace.Center = center;
                trace.Height = height;
                center += height;
            }
        }

        private void SetupScrollBar()
        {
            if (mScrollBar is not null)
            {
                return;
            }

            mScrollBar = new HScrollBar();
            // The bar is placed from the current size, and the anchor keeps it at the bottom edge
            // when the control resizes.
            mScrollBar.Location = new Point(0, Height - mScrollBar.Height);
            mScrollBar.Width = Width;
            mScrollBar.Anchor = AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
            mScrollBar.Minimum = 0;
            mScrollBar.Maximum = Width * 2;
            mScrollBar.Value = 0;
            mScrollBar.SmallChange = mFreq / 4;
            mScrollBar.LargeChange = mFreq * 2;
            mScrollBar.Enabled = true;
            mScrollBar.ValueChanged += MScrollBar_ValueChanged;
            Controls.Add(mScrollBar);
        }

        private void MScrollBar_ValueChanged(object? sender, EventArgs e)
        {
            Invalidate();
        }

        private void ChartView_Paint(object? sender, PaintEventArgs e)
        {
            // Nothing is painted on platforms other than Windows NT.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            Graphics g = e.Graphics;
            g.Clear(Color.White);

            // The visible window runs in scroll units from Value to Value plus Width.
            int minTime = mScrollBar!.Value;
            int maxTime = minTime + Width;

            int step = mFreq;
            // The grid scrolls with the bar: with Value 10, lines fall at x = 20, 50, 80 and so
            // on.
            int x = step - mScrollBar.Value;
            int top = 0;
            int bottom = Height;
            while (x < Width)
            {
                g.DrawLine(Pens.LightBlue, x, top, x, bottom);
                x += step;
            }

            if (mTraces is null)
            {
                return;
            }

            // For each trace, compute the data to be displayed, and draw the trace on the graphic.
            foreach (var trace in mTraces)
            {
                TraceData traceData = trace.TraceSource.Data(minTime, maxTime);
                // Each trace draws relative to its band centre, and ResetTransform stops the
                // translations from piling up across traces.
                g.TranslateTransform(0, trace.Center);
                trace.Draw(g, traceData);
                g.ResetTransform();
            }
        }

        private void ChartView_SizeChanged(object? sender, EventArgs e)
        {
            ResizeTraces();
            // Resizing sets the scroll range to the control width. Under Mono the font scaling at
            // the end of InitializeComponent resizes the view before the scroll bar is made.
            if (mScrollBar != null)
                mScrollBar.Maximum = Width;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enables double buffering, sets the default size and wires the SizeChanged and Paint
        /// handlers that drive layout and drawing.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            DoubleBuffered = true;
            Name = "ChartView";
            Size = new Size(976, 517);
            SizeChanged += ChartView_SizeChanged;
            Paint += ChartView_Paint;
            ResumeLayout(false);
        }
    }
}
