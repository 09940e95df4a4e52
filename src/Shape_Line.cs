/*
 * A PolyShape line; only the stroke-color constructor creates its empty point lists.
 */
namespace HQ
{
    public class Shape_Line : PolyShape
    {
        public Shape_Line()
            : base()
        {
        }

        public Shape_Line(System.Drawing.Color inStrokeColor)
            : base(inStrokeColor)
        {
        }
    }
}
