// Stands for the Syncfusion Windows Forms PDF viewer control, a paid library that no registry
// serves. The stand-in is a scrolling panel that shows each page as an image rendered by PDFium
// (Docnet.Core, through the PDF stand-in in Pdf.cs), one below the other. Toolbar, search,
// selection, bookmarks and printing settings are kept but not offered.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Windows.PdfViewer;
using Stubs.Shared;

namespace Syncfusion.Windows.PdfViewer
{
    /// <summary>
    /// Shows a document as a column of page pictures in a scrolling panel. Each Load copies the
    /// document into a byte array and renders every page at 96 dpi. It then raises DocumentLoaded,
    /// or, when reading or rendering fails, clears the pages and raises ErrorOccurred. With
    /// FitPage, a page is rendered again at the scale that fits the panel, and all pages are
    /// redrawn whenever the panel is resized. Of the settings, only ZoomMode, SpaceBetweenPages,
    /// PageBorderThickness (any value above zero gives a single-line border), the scroll bars and
    /// the scroll offsets change what is shown. Unload drops the document and disposes the page
    /// pictures.
    /// </summary>
    public enum PdfViewerPrintOrientation
    {
        Auto
    }

    public enum PdfViewerPrintSize
    {
        ActualSize
    }

    public class PdfViewerPrinterSettings
    {
        public int Copies { get; set; } = 1;
        public PdfViewerPrintOrientation PageOrientation { get; set; }
        public PdfViewerPrintSize PageSize { get; set; }
        public PointF PrintLocation { get; set; }
        public bool ShowPrintStatusDialog { get; set; }
    }
}

namespace Syncfusion.Windows.Forms.PdfViewer
{
    public enum PdfViewerCursorMode
    {
        Default,
        SelectTool
    }

    public enum VisualStyle
    {
        Default
    }

    public enum ZoomMode
    {
        Default,
        FitPage
    }

    public class ErrorOccurredEventArgs : EventArgs
    {
        public ErrorOccurredEventArgs(Exception inException)
        {
            Exception = inException;
        }

        public Exception Exception { get; }
    }

    public class MessageBoxSettings
    {
        public bool EnableNotification { get; set; }
    }

    public class TextSearchSettings
    {
        public Color CurrentInstanceColor { get; set; }
        public Color OtherInstanceColor { get; set; }
        public bool HighlightAllInstance { get; set; }
    }

    public class PdfViewerControl : UserControl
    {
        private readonly Panel mPages = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = SystemColors.ControlDark };
        private byte[] mDocument;

        public PdfViewerControl()
        {
            Controls.Add(mPages);
            mPages.Resize += (s, e) => { if (ZoomMode == ZoomMode.FitPage) ShowPages(); };
        }

        public event EventHandler DocumentLoaded;
        public event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;

        public string ReferencePath { get; set; }
        public PdfViewerCursorMode CursorMode { get; set; }
        public bool EnableContextMenu { get; set; }
        public bool EnableNotificationBar { get; set; }
        public bool IsBookmarkEnabled { get; set; }
        public bool IsTextSearchEnabled { get; set; }
        public bool IsTextSelectionEnabled { get; set; }
        public bool ShowToolBar { get; set; }
        public int MinimumZoomPercentage { get; set; }
        public int PageBorderThickness { get; set; }
        public int ScrollDisplacementValue { get; set; }
        public int SpaceBetweenPages { get; set; } = 8;
        public MessageBoxSettings MessageBoxSettings { get; set; }
        public PdfViewerPrinterSettings PrinterSettings { get; set; }
        public TextSearchSettings TextSearchSettings { get; set; }
        public string ThemeName { get; set; }
        public VisualStyle VisualStyle { get; set; }
        public ZoomMode ZoomMode { get; set; }

        public bool ShowHorizontalScrollBar
        {
            get { return mPages.HorizontalScroll.Visible; }
            set { mPages.HorizontalScroll.Visible = value; }
        }

        public bool ShowVerticalScrollBar
        {
            get { return mPages.VerticalScroll.Visible; }
            set { mPages.VerticalScroll.Visible = value; }
        }

        public int VerticalScrollOffset
        {
            get { return -mPages.AutoScrollPosition.Y; }
            set { mPages.AutoScrollPosition = new Point(HorizontalScrollOffset, value); }
        }

        public int HorizontalScrollOffset
        {
            get { return -mPages.AutoScrollPosition.X; }
            set { mPages.AutoScrollPosition = new Point(value, VerticalScrollOffset); }
        }

        public new void Load(PdfLoadedDocument inDocument)
        {
            Show(() =>
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    inDocument.Save(ms);
                    return ms.ToArray();
                }
            });
        }

        public new void Load(Stream inStream)
        {
            Show(() =>
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    inStream.CopyTo(ms);
                    return ms.ToArray();
                }
            });
        }

        public void Unload()
        {
            mDocument = null;
            ClearPages();
        }

        private void Show(Func<byte[]> inRead)
        {
            try
            {
                mDocument = inRead();
                ShowPages();
            }
            catch (Exception ex)
            {
                mDocument = null;
                ClearPages();
                ErrorOccurred?.Invoke(this, new ErrorOccurredEventArgs(ex));
                return;
            }
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each page box is disposed (which takes it off the panel and ends its window) before its
        /// picture, so no paint can reach a box whose picture is gone.
        /// </summary>
        private void ClearPages()
        {
            foreach (Control c in mPages.Controls.Cast<Control>().ToList())
            {
                Image page = (c as PictureBox)?.Image;
                c.Dispose();
                page?.Dispose();
            }
        }

        private void ShowPages()
        {
            if (mDocument == null)
                return;
            ClearPages();
            int count = PageRenderer.PageCount(mDocument);
            int y = SpaceBetweenPages;
            for (int i = 0; i < count; i++)
            {
                Bitmap page = PageRenderer.Render(mDocument, i, 96);
                if (ZoomMode == ZoomMode.FitPage && page.Width > 0 && page.Height > 0)
                {
                    double scale = Math.Min((mPages.ClientSize.Width - 2.0 * SpaceBetweenPages) / page.Width, (mPages.ClientSize.Height - 2.0 * SpaceBetweenPages) / page.Height);
                    if (scale > 0 && Math.Abs(scale - 1) > 0.01)
                    {
                        Bitmap fitted = PageRenderer.Render(mDocument, i, 96 * scale);
                        page.Dispose();
                        page = fitted;
                    }
                }
                PictureBox pb = new PictureBox
                {
                    Image = page,
                    Size = page.Size,
                    Location = new Point(SpaceBetweenPages, y),
                    BorderStyle = PageBorderThickness > 0 ? BorderStyle.FixedSingle : BorderStyle.None
                };
                mPages.Controls.Add(pb);
                y += pb.Height + SpaceBetweenPages;
            }
        }
    }
}
