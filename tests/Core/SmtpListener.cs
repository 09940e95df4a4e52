/*
 * Runs a small SMTP server inside the test process to catch mail. The constructor makes a
 * certificate with openssl, listens on a loopback port the system picks, and starts a background
 * thread. Serve takes one connection at a time, and Talk answers it command by command, switching
 * the same socket to TLS when asked. Recipients and message bodies are appended under the Messages
 * lock, which WaitFor also takes while it polls. Dispose stops the listener, which ends the accept
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace HQ.Tests
{
    /// <summary>
    /// An SMTP listener on 127.0.0.1 for the mail the event server sends: EHLO, STARTTLS (the
    /// EmailManager always asks for it) with a certificate made by openssl, AUTH, MAIL, RCPT,
    /// DATA. Each message's text lands in Messages. The test process accepts its certificate.
    /// </summary>
    public sealed class SmtpListener : IDisposable
    {
        private readonly TcpListener mListener;
        private readonly X509Certificate2 mCert;
        private readonly Thread mThread;
        private volatile bool mStop;

        public List<string> Messages { get; } = new List<string>();
        public List<string> Recipients { get; } = new List<string>();
        public int Port { get; }

        public SmtpListener()
        {
            // A new temp directory per instance keeps the key and certificate files of separate
            // listeners apart.
            string dir = Path.Combine(Path.GetTempPath(), "hq-smtp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=127.0.0.1 -keyout key.pem -out cert.pem", dir);
            Run("openssl", "pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -passout pass:hq -inkey key.pem -in cert.pem -out cert.pfx", dir);
            mCert = new X509Certificate2(Path.Combine(dir, "cert.pfx"), "hq");
            // This callback is process-wide and accepts any server certificate, so clients in this
            // process take the self-made one.
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;

            // Port 0 lets the system choose a free port, which Port reads back after Start.
            mListener = new TcpListener(IPAddress.Loopback, 0);
            mListener.Start();
            Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            // As a background thread it does not keep the process alive if Dispose is never
            // called.
            mThread = new Thread(Serve) { IsBackground = true };
            mThread.Start();
        }

        private static void Run(string inFile, string inArgs, string inDir)
        {
            ProcessStartInfo psi = new ProcessStartInfo(inFile, inArgs) { WorkingDirectory = inDir, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                // Standard error is read to the end before WaitForExit so openssl cannot stall on
                // a full pipe.
                p.StandardError.ReadToEnd();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Waits until inCount messages arrived (or the time is up).
        /// </summary>
        public bool WaitFor(int inCount, int inSeconds = 30)
        {
            // Polls every 100 ms until the count is reached. For example, WaitFor(2) with only one
            // message returns false after about 30 seconds.
            DateTime end = DateTime.Now.AddSeconds(inSeconds);
            while (DateTime.Now < end)
            {
                lock (Messages)
                {
                    if (Messages.Count >= inCount)
                    {
                        return true;
                    }
                }
                Thread.Sleep(100);
            }
            return false;
        }

        private void Serve()
        {
            while (!mStop)
            {
                TcpClient client;
                try
                {
                    // Stopping the listener in Dispose makes this call throw, and returning here
                    // ends the thread.
                    client = mListener.AcceptTcpClient();
                }
                catch
                {
                    return;
                }
                try
                {
                    // A session that throws is swallowed so the next client is still served, and
                    // the client is closed in either case.
                    Talk(client);
                }
                catch
                {
                }
                client.Close();
            }
        }

        private void Talk(TcpClient inClient)
        {
            Stream stream = inClient.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            // CRLF endings and AutoFlush send each reply at once, since the client waits for it
            // before its next command.
            StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("220 127.0.0.1 ESMTP");
            bool tls = false;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string cmd = line.ToUpperInvariant();
                if (cmd.StartsWith("EHLO") || cmd.StartsWith("HELO"))
                {
                    writer.WriteLine("250-127.0.0.1");
                    // Before TLS only STARTTLS is offered, and after it only AUTH, so a client
                    // must upgrade before it authenticates.
                    writer.WriteLine(tls ? "250 AUTH LOGIN PLAIN" : "250 STARTTLS");
                }
                else if (cmd == "STARTTLS")
                {
                    writer.WriteLine("220 Go ahead");
                    // After the 220 reply the handshake runs on the same socket, and no client
                    // certificate is asked for. The reader and writer are rebuilt over the
                    // SslStream, because the old ones would still use plain text.
                    SslStream ssl = new SslStream(stream, false);
                    ssl.AuthenticateAsServer(mCert, false, System.Security.Authentication.SslProtocols.Tls | System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12, false);
                    stream = ssl;
                    reader = new StreamReader(stream, Encoding.ASCII);
                    writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    tls = true;
                }
                else if (cmd.StartsWith("AUTH LOGIN"))
                {
                    // Each prompt's answer is read and discarded, and any credentials get 235.
                    writer.WriteLine("334 VXNlcm5hbWU6");
                    reader.ReadLine();
                    writer.WriteLine("334 UGFzc3dvcmQ6");
                    reader.ReadLine();
                    writer.WriteLine("235 OK");
                }
                else if (cmd.StartsWith("AUTH"))
                {
                    writer.WriteLine("235 OK");
                }
                else if (cmd.StartsWith("RCPT TO:"))
                {
                    lock (Messages)
                    {
                        // Substring(8) drops the command and the angle brackets are trimmed, so
                        // "RCPT TO:<a@b>" gives "a@b". The Messages lock also guards Recipients.
                        Recipients.Add(line.Substring(8).Trim().Trim('<', '>'));
                    }
                    writer.WriteLine("250 OK");
                }
                else if (cmd == "DATA")
                {
                    writer.WriteLine("354 End with .");
                    StringBuilder sb = new StringBuilder();
                    // Reads until a line holding a single dot. A line starting with two dots loses
                    // one, which undoes SMTP dot-stuffing.
                    while ((line = reader.ReadLine()) != null && line != ".")
                    {
                        sb.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                    }
                    lock (Messages)
                    {
                        Messages.Add(sb.ToString());
                    }
                    writer.WriteLine("250 OK");
                }
                else if (cmd == "QUIT")
                {
                    writer.WriteLine("221 Bye");
                    return;
                }
                else
                {
                    // Any other command, such as MAIL FROM or RSET, simply gets 250 OK.
                    writer.WriteLine("250 OK");
                }
            }
        }

        public void Dispose()
        {
            // mStop is set first, so the loop ends even if a client is being served when the
            // listener stops.
            mStop = true;
            mListener.Stop();
        }
    }
}
