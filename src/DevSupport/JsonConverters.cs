/*
 * Builds a JsonSerializer that writes a Printer as one flat JSON object and reads such an object
 * back into a new Printer. The object holds the printer name, orientation, duplex, copies, colour,
 * paper, paper source and margins, with enums written as their names. Reading fills
 * PrinterSettings first, creates the Printer from them, then sets the rest on that printer's own
 * PageSettings. Paper and source are written both by name and by kind, but on reading only the
 * names are matched against the named printer's own lists.
 */
using System;
using System.Drawing.Printing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HQ.DevSupport
{
    /// <summary>
    /// The one JSON set-up shared by the report wire (TCPReader/TCPWriter) and the stored printer
    /// choices (Printer.Serialize/Deserialize): DataTables go through Newtonsoft's own converter,
    /// and a Printer travels as its printer name and page settings, since PageSettings has no
    /// shape Newtonsoft can write or rebuild by itself.
    /// </summary>
    public static class JsonConverters
    {
        /// <summary>
        /// Each call makes a new serializer with the printer converter added, so the writing side
        /// and the reading side use the same shape.
        /// </summary>
        public static JsonSerializer CreateSerializer()
        {
            JsonSerializer serializer = new JsonSerializer();
            serializer.Converters.Add(new PrinterConverter());
            return serializer;
        }

        public class PrinterConverter : JsonConverter
        {
            public override bool CanConvert(Type inObjectType)
            {
                // IsAssignableFrom also takes subclasses of Printer, but reading always returns
                // whatever Printer.CreatePrinter makes.
                return typeof(Printer).IsAssignableFrom(inObjectType);
            }

            public override void WriteJson(JsonWriter inWriter, object inValue, JsonSerializer inSerializer)
            {
                Printer printer = (Printer)inValue;
                PageSettings ps = printer.PageSettings;
                // A null PaperSize or PaperSource writes null names and kinds and 0 for width and
                // height; margins are written left, top, right, bottom.
                JObject obj = new JObject
                {
                    ["Name"] = printer.Name,
                    ["Landscape"] = ps.Landscape,
                    ["Duplex"] = ps.PrinterSettings.Duplex.ToString(),
                    ["Copies"] = ps.PrinterSettings.Copies,
                    ["Color"] = ps.Color,
                    ["PaperName"] = ps.PaperSize?.PaperName,
                    ["PaperKind"] = ps.PaperSize?.Kind.ToString(),
                    ["PaperWidth"] = ps.PaperSize?.Width ?? 0,
                    ["PaperHeight"] = ps.PaperSize?.Height ?? 0,
                    ["SourceName"] = ps.PaperSource?.SourceName,
                    ["SourceKind"] = ps.PaperSource?.Kind.ToString(),
                    ["Margins"] = new JArray(ps.Margins.Left, ps.Margins.Top, ps.Margins.Right, ps.Margins.Bottom)
                };
                obj.WriteTo(inWriter);
            }

            public override object ReadJson(JsonReader inReader, Type inObjectType, object inExistingValue, JsonSerializer inSerializer)
            {
                // A JSON null reads back as a null Printer, not a default one.
                if (inReader.TokenType == JsonToken.Null)
                    return null;

                JObject obj = JObject.Load(inReader);
                PrinterSettings settings = new PrinterSettings();
                string name = (string)obj["Name"];
                // An empty or missing name leaves the settings on the default printer.
                if (!string.IsNullOrEmpty(name))
                    settings.PrinterName = name;
                // A missing or unknown Duplex name keeps the default; "Vertical" parses to
                // Duplex.Vertical.
                if (Enum.TryParse((string)obj["Duplex"], out Duplex duplex))
                    settings.Duplex = duplex;
                if (obj["Copies"] != null)
                    settings.Copies = (short)obj["Copies"];

                // The settings are complete before this call because the paper and source lists
                // searched below come from them, and so from the named printer.
                Printer printer = Printer.CreatePrinter(settings);
                PageSettings ps = printer.PageSettings;
                // A missing Landscape means portrait.
                ps.Landscape = (bool?)obj["Landscape"] ?? false;
                if (obj["Color"] != null)
                    ps.Color = (bool)obj["Color"];

                // The paper and source are taken from the printer's own lists where it has them, so
                // the printer gets its own kinds; otherwise a custom size of the stored measures.
                string paperName = (string)obj["PaperName"];
                if (paperName != null)
                {
                    PaperSize size = null;
                    foreach (PaperSize p in settings.PaperSizes)
                    {
                        if (p.PaperName == paperName)
                        {
                            size = p;
                            break;
                        }
                    }
                    // A name the printer lacks becomes a custom size, so a stored "Legal" of 850
                    // by 1100 that is not on the printer's list is set as a custom 850 by 1100.
                    ps.PaperSize = size ?? new PaperSize(paperName, (int)obj["PaperWidth"], (int)obj["PaperHeight"]);
                }
                string sourceName = (string)obj["SourceName"];
                // An unmatched source name keeps the printer's default source; no custom source is
                // made.
                if (sourceName != null)
                {
                    foreach (PaperSource s in settings.PaperSources)
                    {
                        if (s.SourceName == sourceName)
                        {
                            ps.PaperSource = s;
                            break;
                        }
                    }
                }
                // Margins are set only when all four values are present, read in the order
                // WriteJson wrote them.
                if (obj["Margins"] is JArray m && m.Count == 4)
                    ps.Margins = new Margins((int)m[0], (int)m[1], (int)m[2], (int)m[3]);
                return printer;
            }
        }
    }
}
