using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace HQ.Tests.Documents
{
    /// <summary>
    /// J182: a number is dialled through the phone system, the web address the server value
    /// VOIPDialURL names (here a listener on this machine).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class VOIPDialTests
    {
        private readonly TestDatabase mDb;

        public VOIPDialTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void DialAsksThePhoneSystemToCallTheNumber()
        {
            ConnMgr connMgr = mDb.AdminSession();
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener phone = new HttpListener();
            phone.Prefixes.Add($"http://127.0.0.1:{port}/");
            phone.Start();
            try
            {
                connMgr.SetServerValue("VOIPDialURL", $"http://127.0.0.1:{port}/dial?to={{2}}&from={{3}}&owner={{4}}&key={{5}}");
                // with all three set the call goes out at once, without the dial window
                Settings.GetSetting(connMgr, "VOIP USERID", "");
                Settings.SaveSetting(connMgr, "VOIP USERID", "ext21");
                Settings.SaveSetting(connMgr, "VOIP PASSWORD", "pin21");
                Settings.SaveSetting(connMgr, "VOIP DEF NUMBER", "5550001111");

                Task<HttpListenerContext> call = phone.GetContextAsync();
                Task<bool> dial = VOIPDial.DialAsync(connMgr, "555 123-4567", PrimaryKey.EOwner.eEmployee, new PrimaryKey(42));
                // a failed call shows a message box on the dialling task: it fails here, not hangs
                Assert.True(call.Wait(10000), "the phone system was not called");
                HttpListenerContext context = call.Result;
                Assert.Equal("555 123-4567", context.Request.QueryString["to"]);
                Assert.Equal("5550001111", context.Request.QueryString["from"]);
                Assert.Equal(((int)PrimaryKey.EOwner.eEmployee).ToString(), context.Request.QueryString["owner"]);
                Assert.Equal("42", context.Request.QueryString["key"]);
                byte[] answer = System.Text.Encoding.UTF8.GetBytes("OK");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
                Assert.True(dial.Wait(10000) && dial.Result, "the dial did not report success");
            }
            finally
            {
                phone.Stop();
                connMgr.SetServerValue("VOIPDialURL", null);
            }
        }
    }
}
