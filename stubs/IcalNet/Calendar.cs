// Stands for Ical.Net (iCalendar, RFC 5545). The served Ical.Net 5.2.4 cannot be restored for
// .NET Framework: its netstandard2.0 build needs Portable.System.DateTimeOnly, which no registry
// serves. The stand-in holds a calendar of events and writes it as iCalendar text: one VEVENT per
// event with the properties the callers set, text escaped and lines folded as RFC 5545 asks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;

namespace Ical.Net
{
    public class Calendar
    {
        public IList<CalendarEvent> Events { get; } = new List<CalendarEvent>();
    }
}

namespace Ical.Net.DataTypes
{
    /// <summary>
    /// A date, or a date and time: UTC when the DateTime is UTC (local times are turned to UTC),
    /// else a floating time.
    /// </summary>
    public class CalDateTime
    {
        public CalDateTime(DateTime inValue, bool inHasTime)
        {
            Value = inValue.Kind == DateTimeKind.Local ? inValue.ToUniversalTime() : inValue;
            HasTime = inHasTime;
        }

        public DateTime Value { get; }
        public bool HasTime { get; }

        internal string ToICal(string inName)
        {
            if (!HasTime)
                return inName + ";VALUE=DATE:" + Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            return inName + ":" + Value.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + (Value.Kind == DateTimeKind.Utc ? "Z" : "");
        }
    }

    public class Organizer
    {
        public string CommonName { get; set; }
        public Uri Value { get; set; }
    }
}

namespace Ical.Net.CalendarComponents
{
    public class CalendarEvent
    {
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Transparency { get; set; }
        public Organizer Organizer { get; set; }
        public CalDateTime Start { get; set; }
        public CalDateTime End { get; set; }
        public Uri Url { get; set; }
        internal string Uid { get; } = Guid.NewGuid().ToString();
    }
}

namespace Ical.Net.Serialization
{
    public class CalendarSerializer
    {
        public string SerializeToString(Calendar inCalendar)
        {
            StringBuilder sb = new StringBuilder();
            Line(sb, "BEGIN:VCALENDAR");
            Line(sb, "VERSION:2.0");
            Line(sb, "PRODID:-//HQ//HQ//EN");
            foreach (CalendarEvent e in inCalendar.Events)
            {
                Line(sb, "BEGIN:VEVENT");
                Line(sb, "UID:" + e.Uid);
                Line(sb, "DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
                if (e.Start != null)
                    Line(sb, e.Start.ToICal("DTSTART"));
                if (e.End != null)
                    Line(sb, e.End.ToICal("DTEND"));
                Text(sb, "SUMMARY", e.Summary);
                Text(sb, "DESCRIPTION", e.Description);
                Text(sb, "LOCATION", e.Location);
                if (e.Organizer?.Value != null)
                    Line(sb, "ORGANIZER" + (string.IsNullOrEmpty(e.Organizer.CommonName) ? "" : ";CN=" + Param(e.Organizer.CommonName)) + ":" + e.Organizer.Value);
                if (!string.IsNullOrEmpty(e.Transparency))
                    Line(sb, "TRANSP:" + e.Transparency);
                if (e.Url != null)
                    Line(sb, "URL:" + e.Url);
                Line(sb, "END:VEVENT");
            }
            Line(sb, "END:VCALENDAR");
            return sb.ToString();
        }

        private static void Text(StringBuilder inOut, string inName, string inValue)
        {
            if (inValue == null)
                return;
            string v = inValue.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\n").Replace("\n", "\\n");
            Line(inOut, inName + ":" + v);
        }

        private static string Param(string inValue)
        {
            return inValue.IndexOfAny(new[] { ':', ';', ',' }) >= 0 ? "\"" + inValue.Replace("\"", "'") + "\"" : inValue;
        }

        /// <summary>
        /// A content line, folded to 75 octets with CRLF and a leading space.
        /// </summary>
        private static void Line(StringBuilder inOut, string inLine)
        {
            int start = 0;
            int limit = 75;
            while (Encoding.UTF8.GetByteCount(inLine.Substring(start)) > limit)
            {
                int n = 1;
                while (start + n < inLine.Length && Encoding.UTF8.GetByteCount(inLine.Substring(start, n + 1)) <= limit)
                    n++;
                if (char.IsHighSurrogate(inLine[start + n - 1]))
                    n--;
                inOut.Append(inLine, start, n).Append("\r\n ");
                start += n;
                limit = 74;
            }
            inOut.Append(inLine, start, inLine.Length - start).Append("\r\n");
        }
    }
}
