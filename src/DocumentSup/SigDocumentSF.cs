using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;

namespace HQ.DocumentSup
{
    /// <summary>
    /// A signature form kept as a PDF and drawn on with the Syncfusion PDF library: the drawing
    /// goes on a PDF opened from the display copy, and is written back into the display bytes
    /// when the document commits.
    /// </summary>
    public class SigDocumentSF : SigDocument
    {
        private PdfLoadedDocument mPdf;

        public SigDocumentSF(ConnMgr inConnMgr, PrimaryKey inSigTemplateKey, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner)
            : base(inConnMgr, inSigTemplateKey, inOwnerKey, inOwner)
        {
        }

        public SigDocumentSF(ConnMgr inConnMgr, PrimaryKey inSigDocKey, bool inEditable)
            : base(inConnMgr, inSigDocKey, inEditable)
        {
        }

        /// <summary>
        /// The display copy as a PDF to draw on, opened once per display copy.
        /// </summary>
        private PdfLoadedDocument DisplayPdf
        {
            get
            {
                if (mPdf == null)
                    mPdf = new PdfLoadedDocument(mDisplayData ?? DocumentForDisplay);
                return mPdf;
            }
        }

        public override int Pages => DisplayPdf.Pages.Count;

        protected override void ResetDisplayDocument()
        {
            base.ResetDisplayDocument();
            mPdf = null;
        }

        protected override void CommitDisplayChanges()
        {
            if (mPdf != null)
            {
                MemoryStream ms = new MemoryStream();
                mPdf.Save(ms);
                mDisplayData = ms.ToArray();
            }
            base.CommitDisplayChanges();
        }

        private PdfGraphics Page(int inPage)
        {
            PdfGraphics g = DisplayPdf.Pages[inPage].Graphics;
            DisplayIsDirty = true;
            return g;
        }

        public override void Line(Color inColor, RectangleF inLocation, int inPage)
        {
            Page(inPage).DrawLine(new PdfPen(inColor), inLocation.Left, inLocation.Top, inLocation.Right, inLocation.Bottom);
        }

        public override void Outline(Color inColor, RectangleF inLocation, int inPage)
        {
            PdfGraphics g = Page(inPage);
            PdfPen pen = new PdfPen(inColor);
            g.DrawLine(pen, inLocation.Left, inLocation.Top, inLocation.Right, inLocation.Top);
            g.DrawLine(pen, inLocation.Right, inLocation.Top, inLocation.Right, inLocation.Bottom);
            g.DrawLine(pen, inLocation.Right, inLocation.Bottom, inLocation.Left, inLocation.Bottom);
            g.DrawLine(pen, inLocation.Left, inLocation.Bottom, inLocation.Left, inLocation.Top);
        }

        /// <summary>
        /// The library's brushes are black and white only; other colours (with their transparency)
        /// are laid on as an image of the colour.
        /// </summary>
        public override void Fill(Color inColor, RectangleF inLocation, int inPage)
        {
            if (inColor.ToArgb() == Color.White.ToArgb())
            {
                Page(inPage).DrawRectangle(PdfBrushes.White, inLocation);
                return;
            }
            using (Bitmap b = new Bitmap(8, 8))
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(inColor);
                Page(inPage).DrawImage(PdfImage.FromImage(b), inLocation);
            }
        }

        /// <summary>
        /// Text is written in black (white on a white request), wrapped to the box, at the given
        /// height in points.
        /// </summary>
        public override void Draw(string inString, RectangleF inLocation, int inTextHeight, Color inColor, int inPage)
        {
            PdfBrush brush = inColor.ToArgb() == Color.White.ToArgb() ? PdfBrushes.White : PdfBrushes.Black;
            PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, inTextHeight);
            Page(inPage).DrawString(inString, font, brush, inLocation, new PdfStringFormat());
        }

        public override void Draw(Image inImage, RectangleF inLocation, int inPage)
        {
            Page(inPage).DrawImage(PdfImage.FromImage(inImage), inLocation);
        }

        /// <summary>
        /// Signatures come on white; the white is made clear so the form shows through.
        /// </summary>
        public override void DrawTransparent(Image inImage, RectangleF inLocation, int inPage)
        {
            using (Bitmap b = new Bitmap(inImage))
            {
                b.MakeTransparent(Color.White);
                Draw(b, inLocation, inPage);
            }
        }

        /// <summary>
        /// Prints the document as shown, each page fitted to the paper.
        /// </summary>
        public override void Print()
        {
            PdfLoadedDocument pdf = new PdfLoadedDocument(DocumentForDisplay);
            PrintDocument doc = new PrintDocument { DocumentName = DocumentName };
            PrintDialog dlg = new PrintDialog { Document = doc, UseEXDialog = true };
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            int page = 0;
            doc.PrintPage += (s, e) =>
            {
                using (Bitmap b = pdf.ExportAsImage(page, 150, 150))
                {
                    double scale = Math.Min((double)e.MarginBounds.Width / b.Width, (double)e.MarginBounds.Height / b.Height);
                    e.Graphics.DrawImage(b, e.MarginBounds.Left, e.MarginBounds.Top, (float)(b.Width * scale), (float)(b.Height * scale));
                }
                e.HasMorePages = ++page < pdf.Pages.Count;
            };
            doc.Print();
        }
    }
}
