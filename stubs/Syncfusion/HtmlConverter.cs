// Stands for the Syncfusion HTML-to-PDF converter, which drives a Blink (Chromium) browser that
// is neither served nor fetched here. The stand-in renders no layout, styles or images: it takes
// the HTML's text (line breaks kept) and sets it on pages of the chosen size with PDFsharp, so a
// mail body still becomes a readable PDF.
using System;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using Syncfusion.Pdf;
using Stubs.Shared;

namespace Syncfusion.HtmlConverter
{
    public enum HtmlRenderingEngine
    {
        Blink
    }

    public class BlinkConverterSettings
    {
        public SizeF PdfPageSize { get; set; } = Syncfusion.Pdf.PdfPageSize.Letter;
        public Size ViewPortSize { get; set; }
        public string BlinkPath { get; set; }
        public string TempPath { get; set; } = Path.GetTempPath();
    }

    public class HtmlToPdfConverter
    {
        private const double mMargin = 36;
        private const double mFontSize = 10;

        public HtmlToPdfConverter(HtmlRenderingEngine inEngine)
        {
        }

        public BlinkConverterSettings ConverterSettings { get; set; } = new BlinkConverterSettings();

        /// <summary>
        /// The HTML's text on as many pages as it needs. The base URL would resolve images and
        /// style sheets, which the stand-in does not draw.
        /// </summary>
        public PdfDocument Convert(string inHtml, string inBaseUrl)
        {
            SizeF size = ConverterSettings?.PdfPageSize ?? Syncfusion.Pdf.PdfPageSize.Letter;
            if (size.Width <= 0 || size.Height <= 0)
                size = Syncfusion.Pdf.PdfPageSize.Letter;

            PdfDocument doc = new PdfDocument();
            XFont font = new XFont("Helvetica", mFontSize);
            double lineHeight = font.GetHeight();
            double width = size.Width - 2 * mMargin;

            XGraphics g = null;
            double y = 0;
            foreach (string line in TextLayout.Lines(HtmlText.ToPlain(inHtml), font, width))
            {
                if (g == null || y + lineHeight > size.Height - mMargin)
                {
                    g?.Dispose();
                    PdfSharp.Pdf.PdfPage page = doc.Doc.AddPage();
                    page.Width = XUnit.FromPoint(size.Width);
                    page.Height = XUnit.FromPoint(size.Height);
                    g = XGraphics.FromPdfPage(page);
                    y = mMargin;
                }
                g.DrawString(line, font, XBrushes.Black, mMargin, y, XStringFormats.TopLeft);
                y += lineHeight;
            }
            g?.Dispose();
            return doc;
        }
    }
}
