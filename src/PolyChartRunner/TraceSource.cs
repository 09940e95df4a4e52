using System.Collections.Generic;

namespace HQ.PolyChartRunner
{
    /// <summary>
    /// The samples of one channel of a chart source (a named trace), in the order they came.
    /// Sources add from their own thread while the view reads.
    /// </summary>
    public class TraceSource
    {
        private readonly List<TraceData.TracePoint> mPoints = new List<TraceData.TracePoint>();

        public TraceSource(string inName)
        {
            Name = inName;
        }

        public string Name { get; private set; }

        public void Add(double inTime, long inValue)
        {
            lock (mPoints)
            {
                mPoints.Add(new TraceData.TracePoint(inTime, inValue));
            }
        }

        /// <summary>
        /// The samples numbered inStart up to (not including) inEnd: one sample a pixel.
        /// </summary>
        public TraceData Data(int inStart, int inEnd)
        {
            lock (mPoints)
            {
                int start = System.Math.Max(0, System.Math.Min(inStart, mPoints.Count));
                int end = System.Math.Max(start, System.Math.Min(inEnd, mPoints.Count));
                return new TraceData(mPoints.GetRange(start, end - start));
            }
        }
    }

    /// <summary>
    /// A stretch of one trace's samples, to be drawn.
    /// </summary>
    public class TraceData
    {
        public class TracePoint
        {
            public TracePoint(double inTime, long inValue)
            {
                Time = inTime;
                Value = inValue;
            }

            public double Time { get; private set; }
            public long Value { get; private set; }
        }

        public TraceData(List<TracePoint> inPoints)
        {
            Points = inPoints;
        }

        public IEnumerable<TracePoint> Points { get; private set; }
    }
}
