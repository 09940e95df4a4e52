/*
 * Rectangle shape whose extent is the rectangle passed to the base SetLLBoundingRect, given either
 * as an LLBoundingBox or as two corners (inLat1, inLon1) and (inLat2, inLon2); the color overload
 * also passes stroke and fill colors to Shape.
 */
namespace HQ
{
    public class Shape_Rectangle : Shape
    {
        public Shape_Rectangle()
            : base()
        {
        }

        public Shape_Rectangle(LLBoundingBox inBox)
            : base()
        {
            SetLLBoundingRect(inBox);
        }

        public Shape_Rectangle(double inLat1, double inLon1, double inLat2, double inLon2)
            : base()
        {
            SetLLBoundingRect(inLat1, inLon1, inLat2, inLon2);
        }

        public Shape_Rectangle(System.Drawing.Color inStrokeColor, System.Drawing.Color inFillColor, double inLat1, double inLon1, double inLat2, double inLon2)
            : base(inStrokeColor, inFillColor)
        {
            SetLLBoundingRect(inLat1, inLon1, inLat2, inLon2);
        }
    }
}
