/*
 * A PolyShape polygon; only the stroke-color constructor creates its empty point lists.
 */
namespace HQ
{
    public class Shape_Polygon : PolyShape
    {
        public Shape_Polygon()
            : base()
        {
        }

        public Shape_Polygon(System.Drawing.Color inStrokeColor)
            : base(inStrokeColor)
        {
        }
    }
}
