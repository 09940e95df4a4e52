/*
 * Base type for map shapes. Each instance gets a process-wide sequential ID and ARGB integer
 * colors, and has a zero bounding box until SetLLBoundingRect replaces it.
 */
using System.Drawing;

namespace HQ
{
    public class Shape
    {
        public string Name;
        public string Comments;
        public PrimaryKey Key;
        public string ID;
        public int StrokeColor;
        public int FillColor;
        public LLBoundingBox LLBoundingRect { get; set; }
        /// <summary>
        /// Shared by all shapes: the first gets "1000", the next "1001", and so on.
        /// </summary>
        private static int sNextID = 1000;

        protected Shape() : this(Color.Black, Color.Transparent)
        {
        }
        
        protected Shape(Color inStrokeColor) : this(inStrokeColor, Color.Transparent)
        {
        }

        protected Shape(Color inStrokeColor, Color inFillColor)
        {
            ID = sNextID++.ToString();
            StrokeColor = inStrokeColor.ToArgb();
            FillColor = inFillColor.ToArgb();
            LLBoundingRect = new LLBoundingBox(0, 0, 0, 0);
        }

        public virtual void SetLLBoundingRect(LLBoundingBox inRect)
        {
            LLBoundingRect = inRect;
        }

        /// <summary>
        /// Goes through the virtual overload, so subclass overrides also see boxes built from four
        /// numbers, with each axis sorted.
        /// </summary>
        public void SetLLBoundingRect(double inLat1, double inLon1, double inLat2, double inLon2)
        {
            SetLLBoundingRect(new LLBoundingBox(inLat1, inLon1, inLat2, inLon2));
        }
    }
}
