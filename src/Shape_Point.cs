namespace HQ
{
    public class Shape_Point : Shape
    {
        public Shape_Point()
            : base()
        {
        }

        // inLat,inLon - for a shape around one point
        public Shape_Point(double inLat, double inLon)
            : base()
        {
            // A point is held as a zero-size bounding box, with both corners at the same latitude
            // and longitude.
            SetLLBoundingRect(inLat, inLon, inLat, inLon);
        }

        // inLat,inLon - for a shape around one point
        public Shape_Point(System.Drawing.Color inStrokeColor, System.Drawing.Color inFillColor, double inLat, double inLon)
            : base(inStrokeColor, inFillColor)
        {
            SetLLBoundingRect(inLat, inLon, inLat, inLon);
        }
    }
}
