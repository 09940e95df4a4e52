// Part of the Syncfusion PDF stand-in (see Pdf.cs): text markup annotations of a page
// (Syncfusion.Pdf.Interactive), written into and read from the page's /Annots array with PDFsharp.
// Locations are top-left based, in points, as the callers use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Pdf;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Stubs.Shared;

namespace Syncfusion.Pdf.Interactive
{
    [Flags]
    public enum PdfAnnotationFlags
    {
        Hidden = 2
    }

    public enum PdfTextMarkupAnnotationType
    {
        StrikeOut
    }

    /// <summary>
    /// An annotation of a page, known by its kind, text, subject and place.
    /// </summary>
    public class PdfAnnotation
    {
        internal string mSubtype;

        internal PdfAnnotation(string inSubtype)
        {
            mSubtype = inSubtype;
        }

        public string Subject { get; set; }
        public string Text { get; set; }
        public PointF Location { get; set; }

        internal bool Matches(PdfDictionary inDict, double inPageHeight)
        {
            PdfAnnotation other = PdfAnnotationCollection.Read(inDict, inPageHeight);
            return other.mSubtype == mSubtype && other.Subject == Subject && other.Text == Text
                && Math.Abs(other.Location.X - Location.X) < 0.01 && Math.Abs(other.Location.Y - Location.Y) < 0.01;
        }
    }

    /// <summary>
    /// A new text markup annotation; its bounds are the markup text measured in the font.
    /// </summary>
    public class PdfTextMarkupAnnotation : PdfAnnotation
    {
        public PdfTextMarkupAnnotation(string inTitle, string inText, string inMarkupText, PointF inLocation, PdfFont inFont)
            : base("/StrikeOut")
        {
            Title = inTitle;
            Text = inText;
            Location = inLocation;
            Size = inFont.MeasureString(inMarkupText ?? "", 0, null);
        }

        internal string Title { get; }
        internal SizeF Size { get; }

        public PdfAnnotationFlags AnnotationFlags { get; set; }
        public PdfColor TextMarkupColor { get; set; }

        public PdfTextMarkupAnnotationType TextMarkupAnnotationType
        {
            get { return PdfTextMarkupAnnotationType.StrikeOut; }
            set { mSubtype = "/StrikeOut"; }
        }
    }

    /// <summary>
    /// A text markup annotation read from a page.
    /// </summary>
    public class PdfLoadedTextMarkupAnnotation : PdfAnnotation
    {
        internal PdfLoadedTextMarkupAnnotation(string inSubtype)
            : base(inSubtype)
        {
        }
    }

    public class PdfAnnotationCollection : IEnumerable
    {
        private static readonly string[] sMarkupTypes = { "/StrikeOut", "/Underline", "/Highlight", "/Squiggly" };
        private readonly PdfDocumentBase mOwner;
        private readonly int mIndex;

        internal PdfAnnotationCollection(PdfDocumentBase inOwner, int inIndex)
        {
            mOwner = inOwner;
            mIndex = inIndex;
        }

        private PdfPage Page => mOwner.Page(mIndex);

        private List<PdfDictionary> Dictionaries()
        {
            List<PdfDictionary> list = new List<PdfDictionary>();
            PdfArray annots = Page.Elements.GetArray("/Annots");
            if (annots == null)
                return list;
            for (int i = 0; i < annots.Elements.Count; i++)
            {
                if (annots.Elements.GetObject(i) is PdfDictionary d)
                    list.Add(d);
            }
            return list;
        }

        internal static PdfAnnotation Read(PdfDictionary inDict, double inPageHeight)
        {
            string subtype = inDict.Elements.GetName("/Subtype");
            // Subtypes other than the four markup kinds come back as a plain PdfAnnotation, unlike
            // Syncfusion, which gives a loaded annotation class for each kind, such as links or
            // popups.
            PdfAnnotation a = Array.IndexOf(sMarkupTypes, subtype) >= 0 ? new PdfLoadedTextMarkupAnnotation(subtype) : new PdfAnnotation(subtype);
            a.Subject = inDict.Elements.GetString("/Subj");
            a.Text = inDict.Elements.GetString("/Contents");
            PdfArray rect = inDict.Elements.GetArray("/Rect");
            if (rect != null && rect.Elements.Count == 4)
            {
                double x = Math.Min(rect.Elements.GetReal(0), rect.Elements.GetReal(2));
                double top = Math.Max(rect.Elements.GetReal(1), rect.Elements.GetReal(3));
                a.Location = new PointF((float)x, (float)(inPageHeight - top));
            }
            return a;
        }

        /// <summary>
        /// Each enumeration reads /Annots again and yields new objects, so setting Subject or Text
        /// on them changes nothing in the page, unlike Syncfusion, where a loaded annotation writes
        /// such changes to its dictionary.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            double h = Page.Height.Point;
            List<PdfAnnotation> list = new List<PdfAnnotation>();
            foreach (PdfDictionary d in Dictionaries())
                list.Add(Read(d, h));
            return list.GetEnumerator();
        }

        public void Add(PdfTextMarkupAnnotation inAnnotation)
        {
            mOwner.Touch();
            PdfSharp.Pdf.PdfDocument doc = mOwner.Doc;
            double h = Page.Height.Point;
            double x1 = inAnnotation.Location.X, x2 = x1 + inAnnotation.Size.Width;
            double y2 = h - inAnnotation.Location.Y, y1 = y2 - inAnnotation.Size.Height;

            PdfDictionary d = new PdfDictionary(doc);
            d.Elements.SetName("/Type", "/Annot");
            d.Elements.SetName("/Subtype", inAnnotation.mSubtype);
            d.Elements["/Rect"] = new PdfArray(doc, new PdfReal(x1), new PdfReal(y1), new PdfReal(x2), new PdfReal(y2));
            d.Elements["/QuadPoints"] = new PdfArray(doc, new PdfReal(x1), new PdfReal(y2), new PdfReal(x2), new PdfReal(y2),
                new PdfReal(x1), new PdfReal(y1), new PdfReal(x2), new PdfReal(y1));
            d.Elements.SetString("/T", inAnnotation.Title ?? "");
            d.Elements.SetString("/Contents", inAnnotation.Text ?? "");
            if (inAnnotation.Subject != null)
                d.Elements.SetString("/Subj", inAnnotation.Subject);
            d.Elements.SetInteger("/F", (int)inAnnotation.AnnotationFlags);
            if (inAnnotation.TextMarkupColor != null)
            {
                Color c = inAnnotation.TextMarkupColor.Color;
                d.Elements["/C"] = new PdfArray(doc, new PdfReal(c.R / 255.0), new PdfReal(c.G / 255.0), new PdfReal(c.B / 255.0));
            }
            doc.Internals.AddObject(d);

            PdfArray annots = Page.Elements.GetArray("/Annots");
            if (annots == null)
            {
                annots = new PdfArray(doc);
                Page.Elements["/Annots"] = annots;
            }
            annots.Elements.Add(d.Reference);
        }

        /// <summary>
        /// Removes the page's annotation of the same kind, text, subject and place.
        /// </summary>
        public void Remove(PdfAnnotation inAnnotation)
        {
            PdfArray annots = Page.Elements.GetArray("/Annots");
            if (annots == null)
                return;
            double h = Page.Height.Point;
            for (int i = 0; i < annots.Elements.Count; i++)
            {
                // Only the first dictionary whose values match within 0.01 points is taken out,
                // even if another annotation holds the same values; Syncfusion removes the given
                // annotation object itself.
                if (annots.Elements.GetObject(i) is PdfDictionary d && inAnnotation.Matches(d, h))
                {
                    mOwner.Touch();
                    annots.Elements.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
