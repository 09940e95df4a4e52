using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Windows.Forms.Tools;

namespace HQ
{
    /// <summary>
    /// The document view of EditDocument: shows one page of a PDF or image file at a time and
    /// holds the page elements (text, dates, highlights, signatures) placed over each page. The
    /// elements are drawn into the file when its bytes are taken (GetFileData), and also when the
    /// document is printed. A page slider chooses the page; the tool panel holds the tools that
    /// templates name (FindTool). Mirrors (DocMirror) follow it through the Notify events.
    /// </summary>
    internal class EditablePictureBox : PictureBox
    {
        public delegate void NewImageHandler(Image inImage);
        public delegate void NewElementHandler(PageElement inElement);
        public delegate void RemoveElementHandler(PageElement inElement);
        public delegate void ElementChangedHandler(PageElement inElement);
        public delegate void FileLoadedHandler(string inFilename);

        public event NewImageHandler NotifyNewImage;
        public event NewElementHandler NotifyNewElement;
        public event RemoveElementHandler NotifyRemoveElement;
        public event ElementChangedHandler NotifyElementChanged;
        public event FileLoadedHandler OnFileLoaded;

        /// <summary>
        /// One page: its picture as shown (turned by mRotation quarter turns clockwise from the
        /// file's page) and the elements placed on it.
        /// </summary>
        public class PageInfo
        {
            public int mIndex;
            public Image mImage;
            public int mRotation;
            public List<PageElement> mElements = new List<PageElement>();
        }

        private enum ESource { eNone, eDisk, eStream, eReleaseForm }

        // PDF pages are shown at this resolution; a PDF point is 96/72 screen pixels.
        private const float kPdfDpi = 96f;

        private readonly Panel mTools;
        private readonly TrackBarEx mPageBar;
        private PageInfo[] mPages;
        private int mCurPage;
        private byte[] mData;
        private string mFilename;
        private ESource mSource = ESource.eNone;
        private PdfLoadedDocument mPdf;
        private ImageFormat mImageFormat;
        private bool mChanged;

        private PageElement mFocused;
        private PageElement mDragElement;
        private Point mDragStart;
        private Point mDragOrigin;
        private Size mDragSize;
        private bool mDragResize;
        private bool mDragged;

        public EditablePictureBox(Panel inTools, TrackBarEx inPageBar)
        {
            mTools = inTools;
            mPageBar = inPageBar;
            SizeMode = PictureBoxSizeMode.AutoSize;
            BackColor = Color.White;
            if (mPageBar != null)
                mPageBar.ValueChanged += PageBar_ValueChanged;
        }

        #region Pages

        public PageInfo[] Pages => mPages;

        public int CurPage => mCurPage;

        private PageInfo Current => mPages == null ? null : mPages[mCurPage];

        private IEnumerable<PageElement> AllElements => mPages == null ? Enumerable.Empty<PageElement>() : mPages.SelectMany(p => p.mElements);

        private void PageBar_ValueChanged(object sender, EventArgs e)
        {
            int page = mPageBar.Value - 1;
            if (mPages != null && page >= 0 && page < mPages.Length && page != mCurPage)
                ShowPage(page);
        }

        /// <summary>
        /// Editing stops on the page being left; the mirror gets the new picture and then the
        /// elements of the new page.
        /// </summary>
        private void ShowPage(int inPage)
        {
            Focus((PageElement)null);
            mCurPage = inPage;
            Image = mPages[inPage].mImage;
            if (mPageBar != null && mPageBar.Value != inPage + 1)
                mPageBar.Value = inPage + 1;
            NotifyNewImage?.Invoke(Image);
            foreach (PageElement e in mPages[inPage].mElements)
                NotifyNewElement?.Invoke(e);
            Invalidate();
        }

        public void InitialNotifications()
        {
            NotifyNewImage?.Invoke(Image);
            if (Current != null)
            {
                foreach (PageElement e in Current.mElements)
                    NotifyNewElement?.Invoke(e);
            }
        }

        #endregion Pages

        #region Loading

        public void Load(string inFilename)
        {
            // Scanned files arrive on the watcher's thread; the view is changed on its own.
            if (InvokeRequired)
            {
                Invoke(new Action(() => Load(inFilename)));
                return;
            }
            LoadData(File.ReadAllBytes(inFilename), inFilename, ESource.eDisk, true);
            OnFileLoaded?.Invoke(inFilename);
        }

        public void Load(MemoryStream inStream, string inFilename)
        {
            LoadData(inStream.ToArray(), inFilename, ESource.eStream, false);
        }

        /// <summary>
        /// Shows the release form's PDF and puts an element on each field it still has open: a
        /// signature over a signature line, a date on a date field, a text box on a text field.
        /// Each element carries its field's ID, so the form knows which fields were filled.
        /// </summary>
        public void Load(ConnMgr inConnMgr, ReleaseFormPDF inReleaseForm)
        {
            MemoryStream ms = new MemoryStream();
            inReleaseForm.PDF.Save(ms);
            LoadData(ms.ToArray(), inReleaseForm.Filename, ESource.eReleaseForm, false);
            mPdf = inReleaseForm.PDF;

            List<ReleaseFormPDF.FieldData> fields = inReleaseForm.GetFieldLocations();
            if (fields == null)
                return;
            float scale = kPdfDpi / 72f;
            foreach (ReleaseFormPDF.FieldData f in fields)
            {
                if (f.Used || f.X < 0)
                    continue;
                PageElement element;
                Point at = new Point((int)(f.X * scale), (int)(f.Y * scale));
                switch (f.Type)
                {
                    case ReleaseFormPDF.FieldData.EType.SigLine:
                        element = new SigElement();
                        // The signature sits on its line, as ReleaseFormPDF.DrawSignature centres it.
                        at.Y -= 50;
                        break;
                    case ReleaseFormPDF.FieldData.EType.DateField:
                        element = new DateTimeElement();
                        break;
                    case ReleaseFormPDF.FieldData.EType.TextField:
                        element = new TextElement { Text = "" };
                        break;
                    default:
                        continue;
                }
                element.ID = f.ID;
                element.Setup(inConnMgr, this, at, false);
            }
            Invalidate();
        }

        /// <summary>
        /// A PDF shows one picture per page; an image file one per frame (multi-page TIFF). A file
        /// with an image or PDF extension that can't be read throws (a scan may still be being
        /// written); any other file is kept as it is and shown as a page naming it.
        /// </summary>
        private void LoadData(byte[] inData, string inFilename, ESource inSource, bool inStrict)
        {
            ClearAllElements(false);
            mPdf = null;
            mImageFormat = null;
            List<PageInfo> pages = new List<PageInfo>();

            if (IsPdf(inData))
            {
                mPdf = new PdfLoadedDocument(inData);
                for (int i = 0; i < mPdf.Pages.Count; i++)
                    pages.Add(new PageInfo { mIndex = i, mImage = mPdf.ExportAsImage(i, kPdfDpi, kPdfDpi) });
            }
            else
            {
                Image img = null;
                try
                {
                    img = Image.FromStream(new MemoryStream(inData));
                }
                catch (Exception ex) when (ex is ArgumentException || ex is OutOfMemoryException || ex is System.Runtime.InteropServices.ExternalException)
                {
                    if (inStrict && IsImageOrPdfName(inFilename))
                        throw;
                }
                if (img != null)
                {
                    mImageFormat = img.RawFormat;
                    int frames = img.GetFrameCount(FrameDimension.Page);
                    for (int i = 0; i < frames; i++)
                    {
                        img.SelectActiveFrame(FrameDimension.Page, i);
                        pages.Add(new PageInfo { mIndex = i, mImage = new Bitmap(img) });
                    }
                }
                else
                {
                    pages.Add(new PageInfo { mIndex = 0, mImage = NamePage(Path.GetFileName(inFilename ?? "")) });
                }
            }

            mData = inData;
            mFilename = inFilename;
            mSource = inSource;
            mChanged = false;
            mPages = pages.ToArray();
            mCurPage = 0;
            if (mPageBar != null)
            {
                mPageBar.Minimum = 1;
                mPageBar.Maximum = Math.Max(1, mPages.Length);
            }
            ShowPage(0);
        }

        private static bool IsPdf(byte[] inData)
        {
            return inData.Length > 4 && inData[0] == '%' && inData[1] == 'P' && inData[2] == 'D' && inData[3] == 'F';
        }

        private static bool IsImageOrPdfName(string inFilename)
        {
            string ext = Path.GetExtension(inFilename ?? "").ToLowerInvariant();
            return new[] { ".pdf", ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" }.Contains(ext);
        }

        private Image NamePage(string inName)
        {
            Bitmap b = new Bitmap(816, 1056);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                g.DrawString(inName, Font, Brushes.Black, new RectangleF(40, 40, 736, 976));
            }
            return b;
        }

        #endregion Loading

        #region Elements

        public void Add(PageElement inElement)
        {
            // Fields can be placed before any file is shown; they wait on an empty first page.
            if (mPages == null)
            {
                mPages = new[] { new PageInfo { mIndex = 0 } };
                mCurPage = 0;
            }
            inElement.UseBackground = true;
            Current.mElements.Add(inElement);
            mChanged = true;
            NotifyNewElement?.Invoke(inElement);
            Invalidate();
        }

        public void Remove(PageElement inElement)
        {
            if (mPages == null)
                return;
            foreach (PageInfo p in mPages)
                p.mElements.Remove(inElement);
            if (mFocused == inElement)
                mFocused = null;
            mChanged = true;
            NotifyRemoveElement?.Invoke(inElement);
            Invalidate();
        }

        public void ClearAllElements()
        {
            ClearAllElements(true);
        }

        private void ClearAllElements(bool inNotify)
        {
            Focus((PageElement)null);
            foreach (PageElement e in AllElements.ToList())
            {
                e.EndEdit();
                e.RemoveControls();
                foreach (PageInfo p in mPages)
                    p.mElements.Remove(e);
                if (inNotify)
                    NotifyRemoveElement?.Invoke(e);
            }
            Invalidate();
        }

        /// <summary>
        /// Only one element is focused; the one losing focus closes its editor.
        /// </summary>
        public void Focus(PageElement inElement)
        {
            if (mFocused == inElement)
                return;
            if (mFocused != null)
            {
                mFocused.Focused = false;
                mFocused.EndEdit();
            }
            mFocused = inElement;
            if (mFocused != null)
                mFocused.Focused = true;
            Invalidate();
        }

        public void ElementChanged(PageElement inElement)
        {
            mChanged = true;
            NotifyElementChanged?.Invoke(inElement);
            Invalidate(inElement.ControlArea);
        }

        /// <summary>
        /// The tool in the tool panel with this ID, preferring the one with this title (several
        /// text tools share an ID).
        /// </summary>
        public ToolElementBase FindTool(int inID, string inName)
        {
            if (mTools == null)
                return null;
            List<ToolElementBase> tools = mTools.Controls.OfType<ToolElementBase>().Where(t => t.ID == inID).ToList();
            return tools.FirstOrDefault(t => t.Text == inName) ?? tools.FirstOrDefault();
        }

        /// <summary>
        /// New elements take this font; the focused one takes it at once.
        /// </summary>
        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                PageElement.SetDefaultFont(value);
                if (mFocused != null)
                {
                    mFocused.Font = value;
                    ElementChanged(mFocused);
                }
            }
        }

        #endregion Elements

        #region Mouse

        private PageElement HitElement(Point inPoint)
        {
            if (Current == null)
                return null;
            // The last placed is on top; selectable elements win over highlights.
            List<PageElement> hits = Current.mElements.Where(e => e.ControlArea.Contains(inPoint)).Reverse().ToList();
            return hits.FirstOrDefault(e => e.Selectable) ?? hits.FirstOrDefault();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            mDragElement = HitElement(e.Location);
            Focus(mDragElement);
            if (mDragElement == null)
                return;
            mDragStart = e.Location;
            mDragOrigin = mDragElement.Location;
            mDragSize = mDragElement.Size;
            Rectangle r = new Rectangle(mDragElement.Location, mDragElement.Size);
            // The bottom-right corner resizes; anywhere else moves.
            mDragResize = Math.Abs(e.X - r.Right) <= 6 && Math.Abs(e.Y - r.Bottom) <= 6;
            mDragged = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mDragElement == null || (e.Button & MouseButtons.Left) == 0)
                return;
            int dx = e.X - mDragStart.X;
            int dy = e.Y - mDragStart.Y;
            if (!mDragged && Math.Abs(dx) < 3 && Math.Abs(dy) < 3)
                return;
            mDragged = true;
            if (mDragResize)
                mDragElement.Size = new Size(Math.Max(20, mDragSize.Width + dx), Math.Max(10, mDragSize.Height + dy));
            else
                mDragElement.Location = new Point(mDragOrigin.X + dx, mDragOrigin.Y + dy);
            ElementChanged(mDragElement);
            Invalidate();
        }

        /// <summary>
        /// A click without a drag opens the element's editor and buttons.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (mDragElement != null && !mDragged)
                mDragElement.BeginEdit();
            mDragElement = null;
        }

        #endregion Mouse

        #region Drawing

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (Current == null)
                return;
            foreach (PageElement e in Current.mElements)
                e.Paint(pe);
            if (mFocused != null)
            {
                using (Pen p = new Pen(Color.Blue) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                    pe.Graphics.DrawRectangle(p, new Rectangle(mFocused.Location, mFocused.Size));
            }
        }

        public void RotateCW()
        {
            Rotate(1, RotateFlipType.Rotate90FlipNone);
        }

        public void RotateCCW()
        {
            Rotate(3, RotateFlipType.Rotate270FlipNone);
        }

        public void RotateCenter()
        {
            Rotate(2, RotateFlipType.Rotate180FlipNone);
        }

        private void Rotate(int inQuarters, RotateFlipType inFlip)
        {
            if (Current?.mImage == null)
                return;
            Current.mImage.RotateFlip(inFlip);
            Current.mRotation = (Current.mRotation + inQuarters) % 4;
            mChanged = true;
            ShowPage(mCurPage);
        }

        public Image GetCurrentImage()
        {
            return Current?.mImage;
        }

        public Image[] GetImages()
        {
            if (mPages == null || mPages.Any(p => p.mImage == null))
                return null;
            return mPages.Select(p => p.mImage).ToArray();
        }

        /// <summary>
        /// Prints every page with its elements, each page fitted to the paper.
        /// </summary>
        public void Print()
        {
            if (mPages == null)
                return;
            Focus((PageElement)null);
            PrintDocument doc = new PrintDocument { DocumentName = mFilename ?? "Document" };
            PrintDialog dlg = new PrintDialog { Document = doc, UseEXDialog = true };
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;
            int page = 0;
            doc.PrintPage += (s, e) =>
            {
                PageInfo p = mPages[page];
                if (p.mImage != null)
                {
                    double scale = Math.Min((double)e.MarginBounds.Width / p.mImage.Width, (double)e.MarginBounds.Height / p.mImage.Height);
                    e.Graphics.TranslateTransform(e.MarginBounds.Left, e.MarginBounds.Top);
                    e.Graphics.DrawImage(p.mImage, 0, 0, (float)(p.mImage.Width * scale), (float)(p.mImage.Height * scale));
                    foreach (PageElement el in p.mElements)
                        el.Draw(e.Graphics, scale);
                }
                e.HasMorePages = ++page < mPages.Length;
            };
            doc.Print();
        }

        #endregion Drawing

        #region Saving

        /// <summary>
        /// The field elements of the release form that the user left empty are not drawn; their
        /// fields stay open in the form (its hidden field marks), the filled ones are closed.
        /// </summary>
        public void StoreUnusedFields(ReleaseFormPDF inReleaseForm)
        {
            Focus((PageElement)null);
            foreach (PageElement e in AllElements.Where(e => !string.IsNullOrEmpty(e.ID)).ToList())
            {
                e.EndEdit();
                bool filled = e is SigElement sig ? sig.HasSignature : !string.IsNullOrEmpty(e.Text);
                if (filled)
                {
                    inReleaseForm.MarkFieldUsed(e.ID);
                }
                else
                {
                    e.RemoveControls();
                    foreach (PageInfo p in mPages)
                        p.mElements.Remove(e);
                }
            }
            inReleaseForm.EmbedFieldData();
            mChanged = true;
        }

        /// <summary>
        /// The file to store: null when nothing is loaded, or when a stored file was shown and not
        /// changed (the stored copy stays). An unchanged file from disk comes back as it was read
        /// (outIsNew false: it keeps its own date); a changed one with its elements drawn in and its
        /// turns applied (outIsNew true). Files that are neither PDF nor image keep their bytes.
        /// </summary>
        public byte[] GetFileData(out bool outIsNew, out bool outUsedConversion)
        {
            outIsNew = false;
            outUsedConversion = false;
            if (mData == null)
                return null;
            bool modified = mChanged || mSource == ESource.eReleaseForm;
            if (!modified)
                return mSource == ESource.eDisk ? mData : null;

            Focus((PageElement)null);
            byte[] result;
            if (mPdf != null)
                result = DrawIntoPdf();
            else if (mImageFormat != null)
                result = DrawIntoImages();
            else
                result = mData;
            outIsNew = true;
            return result;
        }

        /// <summary>
        /// Elements are drawn on the PDF's own pages (the text stays text), at their place on the
        /// unturned page: a page shown turned is stored unturned. A release form is drawn on in
        /// place (it holds the field marks just stored); any other file on a fresh copy of its
        /// bytes, so taking the bytes twice draws once.
        /// </summary>
        private byte[] DrawIntoPdf()
        {
            double scale = 72.0 / kPdfDpi;
            PdfLoadedDocument pdf = mSource == ESource.eReleaseForm ? mPdf : new PdfLoadedDocument(mData);
            foreach (PageInfo p in mPages)
            {
                if (p.mElements.Count == 0)
                    continue;
                Syncfusion.Pdf.Graphics.PdfGraphics g = pdf.Pages[p.mIndex].Graphics;
                foreach (PageElement e in p.mElements)
                {
                    Point shown = e.Location;
                    e.Location = Unturn(p, new Rectangle(e.Location, e.Size));
                    e.Draw(g, scale);
                    e.Location = shown;
                }
            }
            MemoryStream ms = new MemoryStream();
            pdf.Save(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Where an element's box, placed on the page as shown, starts on the page as filed.
        /// </summary>
        private static Point Unturn(PageInfo inPage, Rectangle inBox)
        {
            int w = inPage.mImage.Width;
            int h = inPage.mImage.Height;
            switch (inPage.mRotation)
            {
                case 1:
                    return new Point(inBox.Top, w - inBox.Right);
                case 2:
                    return new Point(w - inBox.Right, h - inBox.Bottom);
                case 3:
                    return new Point(h - inBox.Bottom, inBox.Left);
                default:
                    return inBox.Location;
            }
        }

        /// <summary>
        /// Each page's picture (already turned) gets its elements drawn in; the pages are written in
        /// the file's own format, all frames of a multi-page file together.
        /// </summary>
        private byte[] DrawIntoImages()
        {
            List<Bitmap> pages = new List<Bitmap>();
            foreach (PageInfo p in mPages)
            {
                Bitmap b = new Bitmap(p.mImage);
                using (Graphics g = Graphics.FromImage(b))
                {
                    foreach (PageElement e in p.mElements)
                        e.Draw(g, 1.0);
                }
                pages.Add(b);
            }

            MemoryStream ms = new MemoryStream();
            if (pages.Count == 1)
            {
                pages[0].Save(ms, mImageFormat.Guid == ImageFormat.MemoryBmp.Guid ? ImageFormat.Png : mImageFormat);
            }
            else
            {
                ImageCodecInfo tiff = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Tiff.Guid);
                EncoderParameters ep = new EncoderParameters(1);
                ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                pages[0].Save(ms, tiff, ep);
                ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                for (int i = 1; i < pages.Count; i++)
                    pages[0].SaveAdd(pages[i], ep);
                ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.Flush);
                pages[0].SaveAdd(ep);
            }
            return ms.ToArray();
        }

        #endregion Saving
    }
}
