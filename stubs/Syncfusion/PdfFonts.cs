// Part of the Syncfusion PDF stand-in (see Pdf.cs): fonts and line breaking for PDFsharp.
// PDFsharp needs a font resolver off Windows; this one serves the Liberation or DejaVu TrueType
// files of the machine (Debian: fonts-liberation, fonts-dejavu-core), sans, serif or mono by the
// family's name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Stubs.Shared
{
    /// <summary>
    /// Serves PDFsharp the TrueType files found under the system font folders, and breaks text into
    /// lines by measuring it with PDFsharp. Install sets this resolver only off Windows, and only
    /// when no resolver is set yet. The file index and the measuring context are each built on
    /// first use and then kept. A face missing in bold or italic falls back to the regular face,
    /// then to DejaVu Sans, and resolving throws when none of these is installed.
    /// </summary>
    internal class SystemFontResolver : IFontResolver
    {
        private static readonly object sLock = new object();
        private static Dictionary<string, string> sFiles;

        internal static void Install()
        {
            lock (sLock)
            {
                if (GlobalFontSettings.FontResolver != null || Environment.OSVersion.Platform == PlatformID.Win32NT)
                    return;
                GlobalFontSettings.FontResolver = new SystemFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string inFamily, bool inBold, bool inItalic)
        {
            string f = (inFamily ?? "").ToLowerInvariant();
            string kind = f.Contains("mono") || f.Contains("courier") || f.Contains("consol") ? "Mono"
                : (f.Contains("serif") && !f.Contains("sans")) || f.Contains("times") || f.Contains("georgia") || f.Contains("roman") ? "Serif"
                : "Sans";
            string[] liberation = { "Regular", "Bold", "Italic", "BoldItalic" };
            string[] dejavu = { "", "-Bold", "-Oblique", "-BoldOblique" };
            int style = (inBold ? 1 : 0) + (inItalic ? 2 : 0);
            string dejavuKind = kind == "Mono" ? "SansMono" : kind;
            if (dejavuKind == "Serif")
                dejavu = new[] { "", "-Bold", "-Italic", "-BoldItalic" };

            foreach (string name in new[] { "Liberation" + kind + "-" + liberation[style], "DejaVu" + dejavuKind + dejavu[style],
                "Liberation" + kind + "-Regular", "DejaVu" + dejavuKind, "DejaVuSans" })
            {
                if (Files().ContainsKey(name))
                    return new FontResolverInfo(name);
            }
            throw new InvalidOperationException("No TrueType font was found under /usr/share/fonts for " + inFamily);
        }

        public byte[] GetFont(string inFaceName)
        {
            return File.ReadAllBytes(Files()[inFaceName]);
        }

        private static Dictionary<string, string> Files()
        {
            lock (sLock)
            {
                if (sFiles == null)
                {
                    sFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string dir in new[] { "/usr/share/fonts", "/usr/local/share/fonts" })
                    {
                        if (!Directory.Exists(dir))
                            continue;
                        foreach (string file in Directory.EnumerateFiles(dir, "*.ttf", SearchOption.AllDirectories))
                        {
                            string name = Path.GetFileNameWithoutExtension(file);
                            if (!sFiles.ContainsKey(name))
                                sFiles[name] = file;
                        }
                    }
                }
                return sFiles;
            }
        }
    }

    /// <summary>
    /// Breaks text into lines that fit a width: at spaces, and inside a word that is wider than
    /// the whole width.
    /// </summary>
    internal static class TextLayout
    {
        private static readonly object sLock = new object();
        private static XGraphics sMeasure;

        internal static double Width(string inText, XFont inFont)
        {
            lock (sLock)
            {
                if (sMeasure == null)
                    sMeasure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
                return sMeasure.MeasureString(inText, inFont).Width;
            }
        }

        internal static List<string> Lines(string inText, XFont inFont, double inWidth)
        {
            List<string> lines = new List<string>();
            foreach (string para in (inText ?? "").Replace("\r\n", "\n").Split('\n'))
            {
                string line = "";
                foreach (string word in para.Split(' '))
                {
                    string tryLine = line.Length == 0 ? word : line + " " + word;
                    if (inWidth <= 0 || Width(tryLine, inFont) <= inWidth)
                    {
                        line = tryLine;
                        continue;
                    }
                    if (line.Length > 0)
                        lines.Add(line);
                    line = word;
                    // a word wider than the line is cut where it no longer fits
                    while (line.Length > 1 && Width(line, inFont) > inWidth)
                    {
                        int n = line.Length - 1;
                        while (n > 1 && Width(line.Substring(0, n), inFont) > inWidth)
                            n--;
                        lines.Add(line.Substring(0, n));
                        line = line.Substring(n);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }
    }
}
