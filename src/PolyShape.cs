/*
 * Base for shapes described by point lists, held both as integer Points and as floating-point
 * LLPoints.
 */
using System.Collections.Generic;

namespace HQ
{
    public class PolyShape : Shape
    {
        /// <summary>
        /// Leaves Points and LLPoints null; only the color constructor creates them.
        /// </summary>
        public PolyShape()
            : base()
        {
        }

        protected PolyShape(System.Drawing.Color inStrokeColor)
            : base(inStrokeColor)
        {
            Points = new List<System.Drawing.Point>();
            LLPoints = new List<System.Drawing.PointF>();
        }

        public List<System.Drawing.Point> Points { get; set; }
        public List<System.Drawing.PointF> LLPoints { get; set; }
    }
}
