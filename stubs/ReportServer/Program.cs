// Stands for ReportServer.exe, the separate report host that HQ's Reports.ReportClient starts
// ("%ProgramFiles%\Report Server\ReportServer.exe") and talks to over TCP on 127.0.0.1:51210. The
// real host draws the report designs (HQReports.*), which are not in the tree; this stand-in
// draws none. It speaks the client's wire format (src/TCPServer.cs: zero-terminated UTF-8
// messages, an object as its type name then its JSON) and answers each command the client sends:
// a ping is echoed; a grammar check comes back checked with its text unchanged; a report is laid
// out as text (its title, name and the rows of its data tables) on PDF pages, which go to a
// file - the export path it names, or the output folder for screen, printer and mail - or, for a
// stream export, back to the client as a StreamCommand.
//
//   mono ReportServer.exe [PORT [OUTPUT-FOLDER]]     (defaults 51210 and $TMPDIR/HQReports)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Syncfusion.HtmlConverter;

namespace ReportServer
{
    internal static class Program
    {
        private const string kPing = "HQ.Reports.PingCommand";
        private const string kGrammar = "HQ.Reports.GrammarCommand";
        private const string kReport = "HQ.Reports.ReportCommand";
        private const string kStream = "HQ.Reports.StreamCommand";

        // ReportProxy.EDest
        private enum EDest { onscreen, printer, file, stream, email }

        private static string sOutputFolder;

        private static int Main(string[] inArgs)
        {
            int port = inArgs.Length > 0 ? int.Parse(inArgs[0]) : 51210;
            sOutputFolder = inArgs.Length > 1 ? inArgs[1] : Path.Combine(Path.GetTempPath(), "HQReports");
            Directory.CreateDirectory(sOutputFolder);

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            // The client reuses a running server by its process name, which Mono does not report
            // (every managed process is "mono-sgen"), so it starts another one. While a server
            // already holds the port, this one waits, alive, so the client connects to that one;
            // it takes the port over when the other goes, or ends with the program that started it.
            int parent = ParentId();
            while (true)
            {
                try
                {
                    listener.Start();
                    break;
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    if (parent > 1 && !Directory.Exists("/proc/" + parent))
                        return 0;
                    Thread.Sleep(1000);
                }
            }
            Log($"listening on 127.0.0.1:{port}, reports go to {sOutputFolder}");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// The process that started this one (Linux /proc), or 0 where that can't be read.
        /// </summary>
        private static int ParentId()
        {
            try
            {
                string stat = File.ReadAllText("/proc/self/stat");
                // pid (name) state ppid ...; the name may hold spaces and parentheses
                return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static void Log(string inText)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} ReportServer: {inText}");
        }

        private static void Serve(TcpClient inClient)
        {
            using (inClient)
            {
                NetworkStream stream = inClient.GetStream();
                try
                {
                    while (true)
                    {
                        string type = ReadMessage(stream);
                        if (type == null)
                            break;
                        if (type.Length == 0)
                            continue;
                        string json = ReadMessage(stream);
                        if (json == null)
                            break;
                        JObject command = JObject.Parse(json);
                        switch (type)
                        {
                            case kPing:
                                Send(stream, kPing, command);
                                break;
                            case kGrammar:
                                command["Checked"] = true;
                                Send(stream, kGrammar, command);
                                break;
                            case kReport:
                                DoReport(stream, command);
                                break;
                            default:
                                Log($"unknown command {type}");
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log("client dropped: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// One message: the bytes up to the next zero, as UTF-8; null once the client has gone.
        /// </summary>
        private static string ReadMessage(NetworkStream inStream)
        {
            MemoryStream ms = new MemoryStream();
            while (true)
            {
                int b = inStream.ReadByte();
                if (b < 0)
                    return null;
                if (b == 0)
                    return Encoding.UTF8.GetString(ms.ToArray());
                ms.WriteByte((byte)b);
            }
        }

        private static void WriteMessage(NetworkStream inStream, string inText)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(inText);
            inStream.Write(bytes, 0, bytes.Length);
            inStream.WriteByte(0);
        }

        private static void Send(NetworkStream inStream, string inType, JObject inCommand)
        {
            lock (inStream)
            {
                WriteMessage(inStream, inType);
                WriteMessage(inStream, inCommand.ToString());
            }
        }

        private static void DoReport(NetworkStream inStream, JObject inCommand)
        {
            JObject report = inCommand["Report"] as JObject;
            if (report == null)
                return;
            string name = (string)report["mReportName"] ?? "Report";
            EDest dest = (EDest)((int?)report["Destination"] ?? 0);
            byte[] pdf = RenderPdf(report);

            if (dest == EDest.stream)
            {
                JObject reply = new JObject
                {
                    ["mCommandID"] = inCommand["mCommandID"],
                    ["mBuffer"] = Convert.ToBase64String(pdf)
                };
                Send(inStream, kStream, reply);
                Log($"{name}: {pdf.Length} bytes of PDF sent back");
                return;
            }

            string path = (string)report["FilePath"];
            if (dest != EDest.file || string.IsNullOrEmpty(path))
                path = Path.Combine(sOutputFolder, $"{SafeName(name)}-{DateTime.Now:yyyyMMdd-HHmmss-fff}-{dest}.pdf");
            File.WriteAllBytes(path, pdf);
            Log($"{name} ({dest}): written to {path}");
        }

        private static string SafeName(string inName)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                inName = inName.Replace(c, '_');
            return inName;
        }

        /// <summary>
        /// The report as text: title, report name, then each data table (the report's, then its
        /// subreports') as a header line of column names and a line per row.
        /// </summary>
        private static byte[] RenderPdf(JObject inReport)
        {
            List<string> lines = new List<string>();
            string title = (string)inReport["ReportTitle"];
            if (!string.IsNullOrEmpty(title))
                lines.Add(title);
            lines.Add((string)inReport["mReportName"] ?? "");
            lines.Add("");
            AddTable(lines, inReport["mDT"] as JArray);
            if (inReport["mSubReports"] is JObject subs)
            {
                foreach (JProperty sub in subs.Properties())
                {
                    lines.Add("");
                    lines.Add(sub.Name);
                    AddTable(lines, (sub.Value as JObject)?["mDT"] as JArray);
                }
            }

            StringBuilder html = new StringBuilder("<html><body>");
            foreach (string line in lines)
                html.Append(WebUtility.HtmlEncode(line)).Append("<br>");
            html.Append("</body></html>");

            HtmlToPdfConverter converter = new HtmlToPdfConverter(HtmlRenderingEngine.Blink);
            Syncfusion.Pdf.PdfDocument doc = converter.Convert(html.ToString(), "");
            MemoryStream ms = new MemoryStream();
            doc.Save(ms);
            return ms.ToArray();
        }

        private static void AddTable(List<string> inLines, JArray inRows)
        {
            if (inRows == null || inRows.Count == 0)
                return;
            List<string> columns = new List<string>();
            foreach (JProperty p in ((JObject)inRows[0]).Properties())
                columns.Add(p.Name);
            inLines.Add(string.Join(" | ", columns));
            foreach (JObject row in inRows)
            {
                List<string> values = new List<string>();
                foreach (string c in columns)
                {
                    JToken v = row[c];
                    // Pictures and other binary columns travel as base64; only their size is shown.
                    string text = v == null || v.Type == JTokenType.Null ? "" : v.ToString();
                    if (v != null && v.Type == JTokenType.String && text.Length > 200)
                        text = $"[{text.Length} characters]";
                    values.Add(text);
                }
                inLines.Add(string.Join(" | ", values));
            }
        }
    }
}
