namespace HQ
{
    public class Shape_Circle : Shape
    {
        public Shape_Circle()
            : base()
        {
        }

        // inLat, inLon for the bounding box that contains the circle
        public Shape_Circle(double radius, double inLat, double inLon)
            : base()
        {
            // inLat/inLon are the centre, and radius, in the same degrees, pads both axes: 0.5 at
            // (40, -75) gives (39.5, -75.5) to (40.5, -74.5).
            SetLLBoundingRect(inLat - radius, inLon - radius, inLat + radius, inLon + radius);
        }

        // inLat, inLon for the bounding box that contains the circle
        public Shape_Circle(System.Drawing.Color inStrokeColor, System.Drawing.Color inFillColor, double radius, double inLat, double inLon)
            : base(inStrokeColor, inFillColor)
        {
            SetLLBoundingRect(inLat - radius, inLon - radius, inLat + radius, inLon + radius);
        }
    }
}
