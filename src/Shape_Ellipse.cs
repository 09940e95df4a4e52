/*
 * Ellipse shape whose extent is the rectangle passed to the base SetLLBoundingRect, given either
 * as an LLBoundingBox or as two corners (inLat1, inLon1) and (inLat2, inLon2); the color overload
 * also passes stroke and fill colors to Shape.
 */
namespace HQ
{
    public class Shape_Ellipse : Shape
    {
        public Shape_Ellipse()
            : base()
        {
        }

        public Shape_Ellipse(LLBoundingBox inBox)
            : base()
        {
            SetLLBoundingRect(inBox);
        }

        public Shape_Ellipse(double inLat1, double inLon1, double inLat2, double inLon2)
            : base()
        {
            SetLLBoundingRect(inLat1, inLon1, inLat2, inLon2);
        }

        public Shape_Ellipse(System.Drawing.Color inStrokeColor, System.Drawing.Color inFillColor, double inLat1, double inLon1, double inLat2, double inLon2)
            : base(inStrokeColor, inFillColor)
        {
            SetLLBoundingRect(inLat1, inLon1, inLat2, inLon2);
        }
    }
}
