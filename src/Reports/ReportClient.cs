/*
 * Keeps one shared TCP connection to the report server. Setup reads the port and address from
 * local settings, falling back to loopback. For loopback, Connect first finds or starts a local
 * ReportServer process. It then opens the socket, confirms the peer with a ping, and starts a
 * thread that reads commands. Each incoming command is offered to Command.Process to match a
 * pending request. Unclaimed ones run their own Process, and every read command is then raised
 * through CommandReceived.
 */
using System.Net;
using System.Net.Sockets;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace HQ.Reports
{
	public class ReportClient
	{
		/// <summary>
		/// This is the default port. Setup replaces it with the REPORT_SERVER_PORT setting, and
		/// Int32.Parse throws if that setting is not numeric.
		/// </summary>
		public static int kReportServerPort = 51210;
		private static ReportClient sClient;
		private TcpClient mClient;
		private bool mUseLocalProcess;
		private Process mProcess;

		private IPEndPoint mServerEP;
		private bool mRetryingConnect;
		private VALMEMEXThread mThread;


		public static void Setup(ConnMgr inConnMgr)
		{
			// Setup runs once. Later calls do nothing until Shutdown clears sClient.
			if (sClient != null) return;
			string port = inConnMgr.ReadLocalSetting("REPORT_SERVER_PORT");
			if (port != null)
			{
				kReportServerPort = Int32.Parse(port);
			}

			IPAddress ip = IPAddress.Loopback;
			string addr = inConnMgr?.ReadLocalSetting("REPORT_SERVER_IP");
			if (addr != null)
			{
				try
				{
					// Resolve server address from string (hostname or IP).
					// Note: Never *ever* call .AddressList[0] anywhere, because this will fail if the
					// return byte length is not correct, e.g. IPv6.
					var hostAddresses = Dns.GetHostAddresses(addr).Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToArray();
					if (hostAddresses.Length > 0)
					{
						// The loop takes only the first IPv4 address. For example, a host
						// resolving to two IPv4 addresses uses the first one listed.
						foreach (var gip in hostAddresses)
						{
							ip = gip;
							break;
						}
					}
					else
					{
						// This is caught by the catch just below, so an unresolvable name is
						// logged and the client keeps the loopback address.
						throw new Exception("No valid IPs for ReportServer using " + addr);
					}
				}
				catch (Exception ex)
				{
					App.Logger.gLogger.Error(ex, "Failed to resolve " + addr);
				}
			}
			sClient = new ReportClient(ip, kReportServerPort);
		}

		public static ReportClient GlobalClient(ConnMgr inConnMgr)
		{
			if (sClient == null) Setup(inConnMgr);
			// Connect runs on every call, but it returns quickly when the process and socket are
			// already live.
			sClient.Connect();
			return sClient;
		}

		public static void Shutdown()
		{
			// Close also kills whatever server process this client tracks, including one it
			// attached to rather than started.
			sClient?.Close();
			sClient = null;
		}

		public bool Connected
		{
			get
			{
				if (mClient == null) return false;
				return mClient.Connected;
			}
		}

		public TCPReader Reader { get; set; }
		public TCPWriter Writer { get; set; }

		public bool Send(Command inCommand)
		{
			// Send connects if needed and writes the command. If the write leaves the socket
			// disconnected, it reconnects and resends once; a second failure returns false.
			if (!Connected) Connect();
			if (!Connected)
			{
				Logger.Error(ReportsLocalization.s_RSConnError);
				return false;
			}
			inCommand.Send(Writer);
			if (!Connected)
			{
				Connect();    /* reconnect if necessary */
				if (!Connected)
				{
					Logger.Error(ReportsLocalization.s_RSConnErrorReCon);
					return false;
				}
				inCommand.Send(Writer);
			}
			return true;
		}


		private App.Logger Logger { get { return App.Logger.gLogger; } }

		public ReportClient(IPAddress inServerIP, int inServerPort)
		{
			SetServer(inServerIP, inServerPort);
		}

		public void SetServer(IPAddress inServerIP, int inServerPort)
		{
			// Only a loopback server address turns on local process handling. Any other address is
			// assumed to have a server already running.
			mUseLocalProcess = inServerIP == IPAddress.Loopback;
			mServerEP = new IPEndPoint(inServerIP, inServerPort);
		}

		private bool Connect()   /* call from UI */
		{
			// The process must be up before the socket connects. When the network step fails,
			// everything is closed and Connect runs once more; mRetryingConnect stops deeper
			// recursion.
			bool result = EstablishProcess();
			if (!result) return false;

			result = EstablishNetConn();
			if (!result && !mRetryingConnect)
			{
				mRetryingConnect = true;
				Close();
				result = Connect();
				mRetryingConnect = false;
			}

			return result;
		}

		protected void Close()
		{
			try
			{
				// Setting Cancel lets the Run loop exit at its next check.
				if (mThread != null) mThread.Cancel = true;
				mClient?.Client?.Shutdown(SocketShutdown.Both);
				mClient?.Close();
				mClient = null;
			}
			catch (SocketException ex)
			{
				// This will happen when mClient times out.
				Logger.Debug("Socket exception while closing connection: " + ex.Message);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to close ReportClient connection");
			}
			try
			{
				// Killing the tracked process means the next Connect will either find another
				// ReportServer process or start a new one.
				mProcess?.Kill();
				mProcess = null;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to kill ReportServer process");
			}
		}

		private bool EstablishProcess()
		{
			if (!mUseLocalProcess) return true;  /* not local - just assume it exists */
			if (mProcess != null && !mProcess.HasExited) return true;

			// Attaches to the first ReportServer process that has not exited. HasExited can throw
			// for a process that cannot be inspected, and such entries are logged and skipped.
			var procs = Process.GetProcessesByName("ReportServer");
			if (procs != null && procs.Length > 0)
			{
				foreach (var proc in procs)
				{
					try
					{
						if (proc.HasExited) continue;
						mProcess = proc;
						Logger.Debug($"Using existing Report Server process: {mProcess.Id}");
						return true;
					}
					catch (Exception ex)
					{
						Logger.Error(ex, $"Could not get process info: {proc.ProcessName}: {proc.Id}");
						continue;
					}
				}
			}
			try
			{
				// Any stale socket is dropped before a new server starts.
				Close();     /* make sure everything is closed */
				string pathToApp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Report Server\ReportServer.exe");
				ProcessStartInfo i = new ProcessStartInfo(pathToApp);		// create a new one
				i.ErrorDialog = false;
				mProcess = Process.Start(i);
				// The one-second pause gives the new server time to start listening before
				// EstablishNetConn connects.
				Thread.Sleep(1000);
				Logger.Debug($"Created new Report Server process: {mProcess.Id}");
			}
			catch (Exception ex)
			{
				Logger.Error(ex, ReportsLocalization.s_RSFailedStart);
			}
			// The result is true only if a process is tracked and still running.
			return mProcess != null && !mProcess.HasExited;
		}

		private bool EstablishNetConn()
		{
			if (mClient != null && mClient.Connected) return true;
			try
			{
				// Binds to any local address and lets the system pick the local port.
				var localIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
				mClient = new TcpClient(localIpEndPoint);
				mClient.Connect(mServerEP);
				if (mClient.Connected == false)
				{
					Logger.Error(ReportsLocalization.s_RSFailedNetwork);
					mClient = null;
					return false;
				}

				Logger.Log(ReportsLocalization.s_RSConnTest);

				var stream = mClient.GetStream();
				Writer = new TCPWriter(stream);
				Reader = new TCPReader(stream, mClient);

				// Send a ping to ReportServer to see if something comes back
				// Means it's the right server attached to the socket.
				PingCommand command = new PingCommand();
				command.Send(Writer);
				// This read blocks until one object arrives, and it must deserialize as a
				// PingCommand. It happens before the watcher thread starts, so Run cannot consume
				// the ping reply.
				var reply = Reader.ReadObject() as PingCommand;

				if (reply == null)
				{
					Logger.Error(ReportsLocalization.s_RSFailedComm);
					Reader = null;
					Writer = null;

					mClient.Close();
					return false;
				}

				// A new watcher thread is started for each successful connection.
				mThread = new VALMEMEXThread(Run, "Response Watcher", null);
				mThread.Start();

				return true;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, ReportsLocalization.s_RSFailedNetwork);
			}
			return false;
		}

		public delegate void CommandReceivedDelegate(Command inCommand);

		public event CommandReceivedDelegate CommandReceived;

		private void Run()
		{
			Logger.Log("Starting response thread");
			// The loop ends when Cancel is set or the socket reports it is disconnected.
			while (!mThread.Cancel && mClient.Connected)
			{
				try
				{
					// Block until we get a command
					var c = Reader.ReadObject() as Command;

					if (c == null)
					{
						// A null or non-Command read yields the thread or, if nothing else is
						// ready, sleeps one second to avoid spinning.
						if (!Thread.Yield()) Thread.Sleep(1000);
						continue;
					}
					Logger.Log($"Command: {c.GetType()}");
					// Replies matching a pending request go to that request. Anything else runs
					// its own Process, which for PingCommand writes the ping back.
					if (!Command.Process(c))
					{
						c.Process(Writer, Reader);
					}
					// The event fires for claimed and unclaimed commands alike, on this background
					// thread.
					CommandReceived?.Invoke(c);
				}
				catch (Exception ex)
				{
					// Errors are logged and reading continues while the socket stays connected.
					Logger.Error(ex, "Error processing client");
				}
			}
			Logger.Log("Stopping response thread");
		}
	}
}
