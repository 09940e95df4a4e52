using System.Drawing;

namespace HQ.DocumentSup
{
    /// <summary>
    /// A measuring grid over one page (SigDocument.Grid), for placing the items of a template:
    /// lines every inSpacing points over the given area. It asks the signer nothing.
    /// </summary>
    public class SigGrid : SigItem
    {
        private readonly float mSpacing;
        private readonly Color mColor;

        public SigGrid(int inX, int inY, float inWidth, float inHeight, float inSpacing, Color inColor, SigDocumentSection inSection, int inPage)
            : base(inSection, EItemType.eGrid, inPage, new RectangleF(inX, inY, inWidth, inHeight))
        {
            mSpacing = inSpacing;
            mColor = inColor;
        }

        public override void Prepare(SigDocument inDocument)
        {
        }

        public override void Draw(SigDocument inDocument)
        {
            RectangleF r = Location;
            for (float x = r.Left; x <= r.Right; x += mSpacing)
                inDocument.Line(mColor, new RectangleF(x, r.Top, 0, r.Height), Page);
            for (float y = r.Top; y <= r.Bottom; y += mSpacing)
                inDocument.Line(mColor, new RectangleF(r.Left, y, r.Width, 0), Page);
        }
    }
}
