/*
 * Captures the reports the equipment and vehicle print calls send, by pointing the program's
 * report client at a TCP listener on the loopback address. CaptureReport opens the listener on a
 * free port and starts a task that reads zero-terminated UTF-8 messages in pairs of type name and
 * JSON, echoing each pair until one is a ReportCommand. It then saves that port as the report
 * server setting, connects the client, runs the report and waits for it. The tests check the
 * report's name, rows in mDT and subreports against rows they seeded.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using HQ.Reports;
using HQ.Tests.Payroll;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HQ.Tests.Equipment
{
    /// <summary>
    /// J162 and J163: the equipment and vehicle reports the Equipment menu prints. The program
    /// hands each report to the report server; here a listener on this machine takes that place
    /// (the address and port are the program's local settings) and the test reads the report's
    /// name and rows as they were sent.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ReportJobTests
    {
        private readonly TestDatabase mDb;

        public ReportJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        private static string ReadMessage(NetworkStream inStream)
        {
            MemoryStream ms = new MemoryStream();
            // A message ends at a zero byte; ReadByte gives -1 at end of stream, which also ends
            // the loop, so a closed connection yields whatever was read, possibly an empty string.
            for (int b = inStream.ReadByte(); b > 0; b = inStream.ReadByte())
            {
                ms.WriteByte((byte)b);
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>
        /// Runs inReport with the report server's address pointed at a listener here and gives
        /// back the report it was sent.
        /// </summary>
        internal static JObject CaptureReport(ConnMgr inConnMgr, Action inReport)
        {
            // Port 0 lets the system choose a free port; LocalEndpoint gives the chosen one after
            // Start.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // Accepting and reading run on a worker task because AcceptTcpClient blocks until
                // the client below connects.
                Task<JObject> received = Task.Run(() =>
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        // A read waiting past 20 seconds throws, faulting the task instead of
                        // hanging it; the fault shows when Wait or Result is called.
                        client.ReceiveTimeout = 20000;
                        NetworkStream stream = client.GetStream();
                        while (true)
                        {
                            string type = ReadMessage(stream);
                            string json = ReadMessage(stream);
                            // A ReportCommand carries the report under its Report property, and
                            // that object is what the tests check.
                            if (type.EndsWith("ReportCommand"))
                                return (JObject)JObject.Parse(json)["Report"];
                            // the client's ping on connecting comes back as it went
                            foreach (string message in new[] { type, json })
                            {
                                byte[] bytes = Encoding.UTF8.GetBytes(message);
                                stream.Write(bytes, 0, bytes.Length);
                                stream.WriteByte(0);
                            }
                        }
                    }
                });
                // The client is shut down before the address and port change, and GlobalClient is
                // asked for it only after both are saved.
                ReportClient.Shutdown();
                inConnMgr.SaveLocalSetting("REPORT_SERVER_IP", "127.0.0.1");
                inConnMgr.SaveLocalSetting("REPORT_SERVER_PORT", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
                // connected first, so the report never meets the program's no-connection message box
                ReportClient client = ReportClient.GlobalClient(inConnMgr);
                // A client with a Writer has connected; the report call runs only after this
                // check.
                Assert.True(client != null && client.Writer != null, "the report client did not connect");
                inReport();
                // Waits up to 20 seconds for the listener task; Result then gives the captured
                // report, or throws if the task faulted.
                Assert.True(received.Wait(20000), "no report was sent");
                return received.Result;
            }
            finally
            {
                ReportClient.Shutdown();
                // Null values clear the local report server settings, and the finally block also
                // shuts the client down, so neither outlasts the test.
                inConnMgr.SaveLocalSetting("REPORT_SERVER_IP", null);
                inConnMgr.SaveLocalSetting("REPORT_SERVER_PORT", null);
                listener.Stop();
            }
        }

        [Fact]
        public void J162_CurrentCheckoutsReport_ListsWhoHoldsTheChosenEquipment()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Baton");
            string clientName = PayrollData.Unique("Holder");
            PrimaryKey type = EquipmentJobTests.NewType(connMgr, descr, HQ.Equipment.EBaseTypes.eGeneral, false, 5, 3);
            PrimaryKey other = EquipmentJobTests.NewType(connMgr, PayrollData.Unique("Other"), HQ.Equipment.EBaseTypes.eGeneral, false, 5, 4);
            PrimaryKey client = PayrollData.NewClient(connMgr, clientName);
            // Two check-outs for one client of different types; the report for type must list only
            // the first, with its quantity 2.
            PayrollData.Insert(connMgr, "eq_checkout", "FK_Equipment", type, "FK_Clients", client, "Quantity", 2, "Date", DateTime.Today);
            PayrollData.Insert(connMgr, "eq_checkout", "FK_Equipment", other, "FK_Clients", client, "Quantity", 1, "Date", DateTime.Today);

            JObject report = CaptureReport(connMgr, () => HQ.Equipment.CurrentCheckoutsReport(connMgr, type));

            // mReportName, mDT and mSubReports are the report's field names as serialised to JSON.
            Assert.EndsWith(".CurrentCheckouts", (string)report["mReportName"]);
            JObject row = Assert.Single(((JArray)report["mDT"]).Cast<JObject>());
            Assert.Equal(descr, (string)row["Descr"]);
            Assert.Equal(clientName, (string)row["ClientName"]);
            Assert.Equal(2, (int)row["Quantity"]);
        }

        [Fact]
        public void J163_MasterVehicleList_GivesEachVehicleItsStatusAndWhereItIs()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string unit = PayrollData.Unique("V");
            string clientName = PayrollData.Unique("Fleet client");
            PrimaryKey vehicle = VehicleJobTests.NewVehicle(connMgr, unit);
            PrimaryKey serial = new PrimaryKey(PayrollData.Row(connMgr, "eq_vehicles", vehicle), "FK_SerialNumbers");
            PrimaryKey client = PayrollData.NewClient(connMgr, clientName);
            // The check-out points at the vehicle's serial number, read from its eq_vehicles row,
            // with no FK_Equipment.
            PayrollData.Insert(connMgr, "eq_checkout", "FK_SerialNumbers", serial, "FK_Clients", client, "Quantity", 1, "Date", DateTime.Today);
            string spare = PayrollData.Unique("V");
            VehicleJobTests.NewVehicle(connMgr, spare);

            JObject report = CaptureReport(connMgr, () => HQ.Equipment.PrintMasterVehicleList(connMgr));

            JObject[] rows = ((JArray)report["mDT"]).Cast<JObject>().ToArray();
            JObject out_ = rows.Single(r => (string)r["UnitID"] == unit);
            Assert.Equal(clientName, (string)out_["Location"]);
            // The checked-out vehicle is expected to show status 0 through VehStatus, the client
            // as its location and VIN- plus its unit ID as the VIN.
            Assert.Equal(HQ.Equipment.VehStatus((HQ.Equipment.EVehStatus)0), (string)out_["StatusDescr"]);
            Assert.Equal("VIN-" + unit, (string)out_["VIN"]);
            // The second vehicle has no check-out, so its location reads <unassigned>.
            Assert.Equal("<unassigned>", (string)rows.Single(r => (string)r["UnitID"] == spare)["Location"]);
        }
            [Fact]
        public void J163_VehiclePMReport_ListsWhatIsDueAndTheOpenProblemReports()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string due = PayrollData.Unique("D");
            PrimaryKey dueVehicle = VehicleJobTests.NewVehicle(connMgr, due);
            // Inspection three days past and last oil change a month ago at odometer 11900;
            // WhereClause with AddWhereParms limits the update to this vehicle.
            NonQuery update = new NonQuery(connMgr, "UPDATE eq_vehicles SET Inspection=@I, LastOilOdo=11900, LastOilDate=@O WHERE " + PrimaryKey.WhereClause);
            dueVehicle.AddWhereParms(update);
            update.AddInputParameter("@I", DateTime.Today.AddDays(-3));
            update.AddInputParameter("@O", DateTime.Today.AddMonths(-1));
            update.Run();
            update.Close();
            // A maintenance entry of type 0 with a problem report attached; its Descr ends with
            // the unit ID so the row can be told apart from others in the database.
            PrimaryKey entry = PayrollData.Insert(connMgr, "eq_vehmaint", "FK_EqVehicles", dueVehicle, "MaintType", 0, "ActionDate", DateTime.Today, "Summary", "Problem");
            PayrollData.Insert(connMgr, "eq_vehreport", "FK_VehMaint", entry, "Descr", "Brake light out " + due);

            JObject report = CaptureReport(connMgr, () => HQ.Equipment.PrintVehiclePMReport(connMgr));

            JObject subreports = (JObject)report["mSubReports"];
            // Each subreport carries its own mDT rows under its name in mSubReports.
            Func<string, JObject[]> rows = name => ((JArray)subreports[name]["mDT"]).Cast<JObject>().ToArray();
            // inspection past: listed; oil changed a month ago 100 miles back and registration a year out: not listed
            Assert.Contains(rows("InspectionsReport"), r => (string)r["UnitID"] == due);
            Assert.DoesNotContain(rows("OilChangeReport"), r => (string)r["UnitID"] == due);
            Assert.DoesNotContain(rows("RegistrationsReport"), r => (string)r["UnitID"] == due);
            // Single throws if no problem row, or more than one, ends with this unit ID.
            JObject problem = rows("ProblemReport").Single(r => ((string)r["Descr"]).EndsWith(due));
            Assert.Equal("<unassigned>", (string)problem["Location"]);
            Assert.Equal("Normal", (string)problem["StatusDescr"]);
        }
    }
}
