// Stands for the Syncfusion PDF library (Syncfusion.Pdf, .Parsing, .Graphics, .Interactive), a
// paid library that no registry serves. The work is handed on to served packages: PDFsharp 6.2.4
// loads, draws on, merges, imports pages and saves; PdfPig extracts page text; Docnet.Core
// (PDFium) renders pages to bitmaps. Only the members the project's files call are here.
// PDFsharp saves a document once; each save here writes the bytes and opens them again, so a
// document can be saved, changed and saved again as the callers do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Stubs.Shared;
using SharpDocument = PdfSharp.Pdf.PdfDocument;
using SharpPage = PdfSharp.Pdf.PdfPage;

namespace Syncfusion.Pdf
{
    /// <summary>
    /// What both kinds of document share: a live PDFsharp document, its saved bytes while it is
    /// unchanged, and the graphics open on its pages.
    /// </summary>
    public abstract class PdfDocumentBase
    {
        private SharpDocument mDoc;
        private byte[] mBytes;
        private SharpDocument mImportCopy;
        private readonly Dictionary<int, XGraphics> mGraphics = new Dictionary<int, XGraphics>();
        private readonly List<Stream> mDisposeOnClose = new List<Stream>();

        internal PdfDocumentBase(SharpDocument inDoc, byte[] inBytes)
        {
            SystemFontResolver.Install();
            mDoc = inDoc;
            mBytes = inBytes;
        }

        internal SharpDocument Doc => mDoc ?? throw new ObjectDisposedException(GetType().Name);

        internal SharpPage Page(int inIndex) => Doc.Pages[inIndex];

        /// <summary>
        /// Called before every change: the saved bytes and the import copy no longer match.
        /// </summary>
        internal void Touch()
        {
            mBytes = null;
            mImportCopy = null;
        }

        internal XGraphics GraphicsOf(int inIndex)
        {
            Touch();
            if (!mGraphics.TryGetValue(inIndex, out XGraphics g))
            {
                g = XGraphics.FromPdfPage(Page(inIndex), XGraphicsPdfPageOptions.Append);
                mGraphics[inIndex] = g;
            }
            return g;
        }

        /// <summary>
        /// The document as PDF bytes. Saving ends a PDFsharp document, so it is opened again from
        /// the bytes for further changes.
        /// </summary>
        internal byte[] Bytes()
        {
            if (mBytes != null)
                return mBytes;

            foreach (XGraphics g in mGraphics.Values)
                g.Dispose();
            mGraphics.Clear();

            using (MemoryStream ms = new MemoryStream())
            {
                Doc.Save(ms, false);
                mBytes = ms.ToArray();
            }
            mDoc = PdfReader.Open(new MemoryStream(mBytes), PdfDocumentOpenMode.Modify);
            return mBytes;
        }

        /// <summary>
        /// PDFsharp takes pages only from a document opened for import: a copy of the bytes.
        /// </summary>
        internal SharpDocument ImportCopy()
        {
            if (mImportCopy == null)
                mImportCopy = PdfReader.Open(new MemoryStream(Bytes()), PdfDocumentOpenMode.Import);
            return mImportCopy;
        }

        internal void AddStreamToClose(Stream inStream)
        {
            mDisposeOnClose.Add(inStream);
        }

        public void Close()
        {
            mGraphics.Clear();
            mDoc = null;
            mImportCopy = null;
            mBytes = null;
            foreach (Stream s in mDisposeOnClose)
                s.Dispose();
            mDisposeOnClose.Clear();
        }
    }

    /// <summary>
    /// A new document, filled by appending or importing pages of loaded documents.
    /// </summary>
    public class PdfDocument : PdfDocumentBase
    {
        public PdfDocument()
            : base(new SharpDocument(), null)
        {
        }

        public PdfPageCollection Pages => new PdfPageCollection(this);

        public void Append(Syncfusion.Pdf.Parsing.PdfLoadedDocument inDoc)
        {
            SharpDocument src = inDoc.ImportCopy();
            Touch();
            foreach (SharpPage p in src.Pages)
                Doc.AddPage(p);
        }

        public void ImportPage(Syncfusion.Pdf.Parsing.PdfLoadedDocument inDoc, int inIndex)
        {
            SharpDocument src = inDoc.ImportCopy();
            Touch();
            Doc.AddPage(src.Pages[inIndex]);
        }

        public void Save(string inPath)
        {
            File.WriteAllBytes(inPath, Bytes());
        }

        public void Save(Stream inStream)
        {
            byte[] b = Bytes();
            inStream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// One document holding the pages of the given files in order.
        /// </summary>
        public static PdfDocument Merge(string[] inFiles)
        {
            PdfDocument result = new PdfDocument();
            foreach (string file in inFiles)
            {
                SharpDocument src = PdfReader.Open(file, PdfDocumentOpenMode.Import);
                foreach (SharpPage p in src.Pages)
                    result.Doc.AddPage(p);
            }
            return result;
        }
    }

    public static class PdfPageSize
    {
        /// <summary>
        /// US Letter in points (8.5 x 11 inches).
        /// </summary>
        public static readonly SizeF Letter = new SizeF(612, 792);
    }

    public class PdfPageCollection
    {
        private readonly PdfDocumentBase mOwner;

        internal PdfPageCollection(PdfDocumentBase inOwner)
        {
            mOwner = inOwner;
        }

        public int Count => mOwner.Doc.PageCount;

        public PdfPageBase this[int inIndex]
        {
            get
            {
                if (inIndex < 0 || inIndex >= Count)
                    throw new ArgumentOutOfRangeException(nameof(inIndex));
                return new PdfPageBase(mOwner, inIndex);
            }
        }
    }

    public class PdfPageBase
    {
        private readonly PdfDocumentBase mOwner;
        private readonly int mIndex;

        internal PdfPageBase(PdfDocumentBase inOwner, int inIndex)
        {
            mOwner = inOwner;
            mIndex = inIndex;
        }

        public PdfGraphics Graphics => new PdfGraphics(mOwner, mIndex);

        public PdfAnnotationCollection Annotations => new PdfAnnotationCollection(mOwner, mIndex);

        /// <summary>
        /// The page's words in reading order (PdfPig).
        /// </summary>
        public string ExtractText()
        {
            using (UglyToad.PdfPig.PdfDocument doc = UglyToad.PdfPig.PdfDocument.Open(mOwner.Bytes()))
            {
                return UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor.ContentOrderTextExtractor.GetText(doc.GetPage(mIndex + 1));
            }
        }
    }

    /// <summary>
    /// The document's information dictionary.
    /// </summary>
    public class PdfDocumentInformation
    {
        private readonly PdfDocumentBase mOwner;

        internal PdfDocumentInformation(PdfDocumentBase inOwner)
        {
            mOwner = inOwner;
        }

        public string Title
        {
            get { return mOwner.Doc.Info.Title; }
            set { mOwner.Touch(); mOwner.Doc.Info.Title = value ?? ""; }
        }
    }
}

namespace Syncfusion.Pdf.Parsing
{
    /// <summary>
    /// A document read from PDF bytes, a stream or a file.
    /// </summary>
    public class PdfLoadedDocument : PdfDocumentBase, IDisposable
    {
        public PdfLoadedDocument(byte[] inData)
            : base(PdfReader.Open(new MemoryStream(inData), PdfDocumentOpenMode.Modify), inData)
        {
        }

        public PdfLoadedDocument(Stream inStream)
            : this(ReadAll(inStream))
        {
        }

        public PdfLoadedDocument(string inPath)
            : this(File.ReadAllBytes(inPath))
        {
        }

        private static byte[] ReadAll(Stream inStream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                inStream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public PdfPageCollection Pages => new PdfPageCollection(this);

        public PdfDocumentInformation DocumentInformation => new PdfDocumentInformation(this);

        public void Save(Stream inStream)
        {
            byte[] b = Bytes();
            inStream.Write(b, 0, b.Length);
        }

        /// <summary>
        /// The stream is closed with the document.
        /// </summary>
        public void DisposeOnClose(Stream inStream)
        {
            AddStreamToClose(inStream);
        }

        public Bitmap ExportAsImage(int inPage)
        {
            return ExportAsImage(inPage, 96, 96);
        }

        /// <summary>
        /// The page rendered by PDFium at the given resolution, on white.
        /// </summary>
        public Bitmap ExportAsImage(int inPage, float inDpiX, float inDpiY)
        {
            return PageRenderer.Render(Bytes(), inPage, inDpiX);
        }

        public void Dispose()
        {
            Close();
        }
    }
}

namespace Stubs.Shared
{
    /// <summary>
    /// Renders PDF pages to bitmaps with PDFium (Docnet.Core).
    /// </summary>
    internal static class PageRenderer
    {
        internal static Bitmap Render(byte[] inPdf, int inPage, double inDpi)
        {
            using (var reader = DocLib.Instance.GetDocReader(inPdf, new PageDimensions(inDpi / 72.0)))
            using (var page = reader.GetPageReader(inPage))
            {
                int w = page.GetPageWidth();
                int h = page.GetPageHeight();
                byte[] bgra = page.GetImage(new NaiveTransparencyRemover(255, 255, 255), RenderFlags.RenderAnnotations);
                Bitmap bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (int y = 0; y < h; y++)
                        Marshal.Copy(bgra, y * w * 4, data.Scan0 + y * data.Stride, w * 4);
                }
                finally
                {
                    bmp.UnlockBits(data);
                }
                bmp.SetResolution((float)inDpi, (float)inDpi);
                return bmp;
            }
        }

        internal static int PageCount(byte[] inPdf)
        {
            using (var reader = DocLib.Instance.GetDocReader(inPdf, new PageDimensions(1)))
            {
                return reader.GetPageCount();
            }
        }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfTextAlignment
    {
        Left,
        Center,
        Right,
        Justify
    }

    public class PdfStringFormat
    {
        public PdfStringFormat()
        {
        }

        public PdfStringFormat(PdfTextAlignment inAlignment)
        {
            Alignment = inAlignment;
        }

        public PdfTextAlignment Alignment { get; set; }
    }

    public enum PdfFontFamily
    {
        Helvetica
    }

    [Flags]
    public enum PdfFontStyle
    {
        Underline = 4
    }

    public abstract class PdfFont
    {
        internal XFont mFont;

        internal PdfFont(string inFamily, double inSize, XFontStyleEx inStyle)
        {
            SystemFontResolver.Install();
            mFont = new XFont(inFamily, inSize, inStyle);
        }

        internal double LineHeight => mFont.GetHeight();

        public SizeF MeasureString(string inText, float inWidth, PdfStringFormat inFormat)
        {
            return MeasureString(inText, inWidth, inFormat, out int chars, out int lines);
        }

        /// <summary>
        /// Size of the text wrapped to the width; the count of lines it takes.
        /// </summary>
        public SizeF MeasureString(string inText, float inWidth, PdfStringFormat inFormat, out int outCharsFitted, out int outLinesFilled)
        {
            List<string> lines = TextLayout.Lines(inText, mFont, inWidth);
            outCharsFitted = (inText ?? "").Length;
            outLinesFilled = lines.Count;
            double w = lines.Count == 0 ? 0 : lines.Max(l => TextLayout.Width(l, mFont));
            return new SizeF((float)w, (float)(lines.Count * LineHeight));
        }
    }

    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily inFamily, float inSize)
            : base(inFamily.ToString(), inSize, XFontStyleEx.Regular)
        {
        }

        public PdfStandardFont(PdfFontFamily inFamily, float inSize, PdfFontStyle inStyle)
            : base(inFamily.ToString(), inSize, (inStyle & PdfFontStyle.Underline) != 0 ? XFontStyleEx.Underline : XFontStyleEx.Regular)
        {
        }
    }

    /// <summary>
    /// A font made from a GDI+ font: same family, size in points and style.
    /// </summary>
    public class PdfTrueTypeFont : PdfFont
    {
        public PdfTrueTypeFont(Font inFont)
            : base(inFont.Name, inFont.SizeInPoints, (XFontStyleEx)(int)inFont.Style)
        {
        }
    }

    public class PdfColor
    {
        public PdfColor(Color inColor)
        {
            Color = inColor;
        }

        internal Color Color { get; }
    }

    public class PdfBrush
    {
        internal XBrush mBrush;

        internal PdfBrush(Color inColor)
        {
            mBrush = new XSolidBrush(XColor.FromArgb(inColor.ToArgb()));
        }
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black { get; } = new PdfBrush(Color.Black);
        public static PdfBrush White { get; } = new PdfBrush(Color.White);
    }

    public class PdfPen
    {
        internal XPen mPen;

        public PdfPen(Color inColor)
        {
            mPen = new XPen(XColor.FromArgb(inColor.ToArgb()), 1);
        }
    }

    public class PdfImage
    {
        internal XImage mImage;

        private PdfImage(XImage inImage)
        {
            mImage = inImage;
        }

        /// <summary>
        /// Height at which the image is drawn, in points.
        /// </summary>
        public float Height => (float)mImage.PointHeight;

        public static PdfImage FromStream(Stream inStream)
        {
            MemoryStream ms = new MemoryStream();
            inStream.CopyTo(ms);
            ms.Position = 0;
            return new PdfImage(XImage.FromStream(ms));
        }

        public static PdfImage FromImage(Image inImage)
        {
            MemoryStream ms = new MemoryStream();
            inImage.Save(ms, ImageFormat.Png);
            ms.Position = 0;
            return new PdfImage(XImage.FromStream(ms));
        }
    }

    /// <summary>
    /// Drawing on one page, top-left origin, in points.
    /// </summary>
    public class PdfGraphics
    {
        private readonly PdfDocumentBase mOwner;
        private readonly int mIndex;

        internal PdfGraphics(PdfDocumentBase inOwner, int inIndex)
        {
            mOwner = inOwner;
            mIndex = inIndex;
        }

        private XGraphics G => mOwner.GraphicsOf(mIndex);

        public SizeF ClientSize
        {
            get
            {
                SharpPage p = mOwner.Page(mIndex);
                return new SizeF((float)p.Width.Point, (float)p.Height.Point);
            }
        }

        public void DrawImage(PdfImage inImage, RectangleF inRect)
        {
            G.DrawImage(inImage.mImage, inRect.X, inRect.Y, inRect.Width, inRect.Height);
        }

        public void DrawImage(PdfImage inImage, float inX, float inY)
        {
            G.DrawImage(inImage.mImage, inX, inY);
        }

        public void DrawLine(PdfPen inPen, float inX1, float inY1, float inX2, float inY2)
        {
            G.DrawLine(inPen.mPen, inX1, inY1, inX2, inY2);
        }

        public void DrawRectangle(PdfBrush inBrush, RectangleF inRect)
        {
            G.DrawRectangle(inBrush.mBrush, inRect.X, inRect.Y, inRect.Width, inRect.Height);
        }

        /// <summary>
        /// The text wrapped to the rectangle's width, from its top, aligned by the format.
        /// </summary>
        public void DrawString(string inText, PdfFont inFont, PdfBrush inBrush, RectangleF inRect, PdfStringFormat inFormat)
        {
            PdfTextAlignment align = inFormat?.Alignment ?? PdfTextAlignment.Left;
            double y = inRect.Y;
            foreach (string line in TextLayout.Lines(inText, inFont.mFont, inRect.Width))
            {
                double w = TextLayout.Width(line, inFont.mFont);
                double x = align == PdfTextAlignment.Right ? inRect.Right - w
                    : align == PdfTextAlignment.Center ? inRect.X + (inRect.Width - w) / 2
                    : inRect.X;
                G.DrawString(line, inFont.mFont, inBrush.mBrush, x, y, XStringFormats.TopLeft);
                y += inFont.LineHeight;
            }
        }

        public void DrawString(string inText, PdfFont inFont, PdfBrush inBrush, PointF inPoint)
        {
            G.DrawString(inText ?? "", inFont.mFont, inBrush.mBrush, inPoint.X, inPoint.Y, XStringFormats.TopLeft);
        }
    }
}
