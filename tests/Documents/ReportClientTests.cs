using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using HQ.Reports;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HQ.Tests.Documents
{
    /// <summary>
    /// J199: reports go to the Report Server over TCP. Here the test is the server, at the address
    /// the local settings name (REPORT_SERVER_IP/PORT, so no server program is started); it answers
    /// the client's ping and reads what a report sends.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ReportClientTests
    {
        private readonly TestDatabase mDb;

        public ReportClientTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Serves one connection at the address the local settings name: answers the ping, then
        /// hands each later command (type name, JSON) to inHandle, which may answer through the
        /// writer; meanwhile runs inRun. A server fault fails the test (the socket is closed, so
        /// the client stops waiting).
        /// </summary>
        internal static void WithServer(ConnMgr inConnMgr, Action<string, JObject, TCPWriter> inHandle, int inCommands, Action inRun)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ReportClient.Shutdown();
            inConnMgr.SaveLocalSetting("REPORT_SERVER_IP", "127.0.0.1");
            inConnMgr.SaveLocalSetting("REPORT_SERVER_PORT", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            Exception error = null;
            Thread server = new Thread(() =>
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        TCPReader reader = new TCPReader(stream, client);
                        TCPWriter writer = new TCPWriter(stream);
                        string type = reader.ReadString();
                        JObject ping = reader.ReadJObject();
                        Assert.Equal("HQ.Reports.PingCommand", type);
                        writer.Write(type);
                        writer.Write(ping);
                        for (int i = 0; i < inCommands; i++)
                        {
                            inHandle(reader.ReadString(), reader.ReadJObject(), writer);
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            server.IsBackground = true;
            try
            {
                server.Start();
                inRun();
                Assert.True(server.Join(10000), "the server got no report");
                if (error != null)
                {
                    throw error;
                }
            }
            finally
            {
                ReportClient.Shutdown();
                ReportClient.kReportServerPort = 51210;
                inConnMgr.SaveLocalSetting("REPORT_SERVER_IP", null);
                inConnMgr.SaveLocalSetting("REPORT_SERVER_PORT", null);
                listener.Stop();
            }
        }

        private static DataTable Rows()
        {
            DataTable dt = new DataTable("cs");
            dt.Columns.Add("Name", typeof(string));
            dt.Rows.Add("Abbot, Ann");
            dt.Rows.Add("Baker, Bill");
            return dt;
        }

        [Fact]
        public void ShownReportIsSentWithItsNameAndRows()
        {
            ConnMgr connMgr = mDb.AdminSession();
            JObject sent = null;
            WithServer(connMgr, (type, json, writer) =>
            {
                Assert.Equal("HQ.Reports.ReportCommand", type);
                sent = json;
            }, 1, () =>
            {
                new ReportProxy("HQ.CSList", Rows(), connMgr).DisplayReport("CS List");
            });

            JObject report = (JObject)sent["Report"];
            Assert.Equal("HQReports.CSList", (string)report["mReportName"]);
            Assert.Equal("CS List", (string)report["ReportTitle"]);
            Assert.Equal((int)ReportProxy.EDest.onscreen, (int)report["Destination"]);
            Assert.Contains("Baker, Bill", report["mDT"].ToString());
        }

        [Fact]
        public void StreamExportGetsTheServersFile()
        {
            ConnMgr connMgr = mDb.AdminSession();
            byte[] pdf = { 0x25, 0x50, 0x44, 0x46, 0x2d, 0x31, 0x2e, 0x34 };
            WithServer(connMgr, (type, json, writer) =>
            {
                Assert.Equal((int)ReportProxy.EDest.stream, (int)json["Report"]["Destination"]);
                writer.Write("HQ.Reports.StreamCommand");
                writer.Write(new JObject { ["mCommandID"] = json["mCommandID"], ["mBuffer"] = Convert.ToBase64String(pdf) });
            }, 1, () =>
            {
                // ExportToStream waits on this task; a lost answer fails here instead of holding the run
                Task<Stream> export = new ReportProxy("HQ.CSList", Rows(), connMgr).BeginExportToStream(ReportProxy.EFormat.ePDF);
                Assert.True(export.Wait(10000), "no stream came back");
                MemoryStream ms = new MemoryStream();
                export.Result.CopyTo(ms);
                Assert.Equal(pdf, ms.ToArray());
            });
        }
    }
}
