using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// A plain SMTP listener on this machine (127.0.0.1, a free port) that keeps every message it
    /// is given, so a test can point the hq settings MAIL_SMTPServer/MAIL_SMTPPort at it and read
    /// what the program sent. It takes any sender, recipient and login; no TLS.
    /// </summary>
    internal sealed class SmtpSink : IDisposable
    {
        public sealed class Message
        {
            public string From;
            public List<string> To = new List<string>();
            public string Data = "";
        }

        private readonly TcpListener mListener;
        private readonly Thread mThread;
        private readonly List<Message> mMessages = new List<Message>();
        private volatile bool mStopping;

        public SmtpSink()
        {
            mListener = new TcpListener(IPAddress.Loopback, 0);
            mListener.Start();
            mThread = new Thread(Serve) { IsBackground = true, Name = "SmtpSink" };
            mThread.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)mListener.LocalEndpoint).Port; }
        }

        public List<Message> Messages
        {
            get { lock (mMessages) return new List<Message>(mMessages); }
        }

        private void Serve()
        {
            while (!mStopping)
            {
                TcpClient client;
                try
                {
                    client = mListener.AcceptTcpClient();
                }
                catch
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        Talk(client.GetStream());
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void Talk(NetworkStream inStream)
        {
            StreamReader reader = new StreamReader(inStream, Encoding.ASCII);
            StreamWriter writer = new StreamWriter(inStream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("220 localhost SmtpSink");
            Message current = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                switch (verb)
                {
                    case "EHLO":
                        writer.WriteLine("250-localhost");
                        writer.WriteLine("250 8BITMIME");
                        break;
                    case "HELO":
                        writer.WriteLine("250 localhost");
                        break;
                    case "AUTH":
                        writer.WriteLine("235 ok");
                        break;
                    case "MAIL":
                        current = new Message { From = Address(line) };
                        writer.WriteLine("250 ok");
                        break;
                    case "RCPT":
                        if (current != null)
                            current.To.Add(Address(line));
                        writer.WriteLine("250 ok");
                        break;
                    case "DATA":
                        writer.WriteLine("354 end with <CRLF>.<CRLF>");
                        StringBuilder data = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\n");
                        if (current != null)
                        {
                            current.Data = data.ToString();
                            lock (mMessages) mMessages.Add(current);
                        }
                        current = null;
                        writer.WriteLine("250 queued");
                        break;
                    case "QUIT":
                        writer.WriteLine("221 bye");
                        return;
                    default:
                        writer.WriteLine("250 ok");
                        break;
                }
            }
        }

        private static string Address(string inLine)
        {
            int open = inLine.IndexOf('<'), close = inLine.IndexOf('>');
            return (open >= 0 && close > open) ? inLine.Substring(open + 1, close - open - 1) : inLine.Substring(inLine.IndexOf(':') + 1).Trim();
        }

        /// <summary>
        /// Waits (up to inSeconds) until at least inCount messages are in.
        /// </summary>
        public List<Message> WaitFor(int inCount, int inSeconds = 10)
        {
            DateTime until = DateTime.Now.AddSeconds(inSeconds);
            while (Messages.Count < inCount && DateTime.Now < until)
                Thread.Sleep(50);
            return Messages;
        }

        public void Dispose()
        {
            mStopping = true;
            mListener.Stop();
        }
    }
}
