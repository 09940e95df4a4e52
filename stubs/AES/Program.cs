// Stand-in for AES.exe, the host program of the event server (ActionSys.ActionProcessor, which
// names itself "AEMonitor" in its replies). The program that ran it is not in the tree; this is its
// shortest form: log in through ConnMgr with this machine's settings, run the processor, stop on EXIT.
using System;
using System.Data;
using System.Diagnostics;
using HQ.ActionSys;

namespace HQ.AES
{
	internal static class Program
	{
		/// <summary>
		/// The server, database and port come from ConnMgr's settings as for HQ itself; the AES's
		/// own account from the machine settings AESLoginName and AESLoginPassword. The console
		/// takes the CLI's words: WAKE, and EXIT (QUIT, BYE) to stop.
		/// </summary>
		[STAThread]
		private static int Main(string[] inArgs)
		{
			Trace.Listeners.Add(new ConsoleTraceListener());
			App.Logger logger = new App.TraceLogger();
			App.Logger.gLogger = logger;

			ConnMgr connMgr = new ConnMgr("HQ", Connection.EConnProtocol.eMySQL);
			connMgr.LoginName = connMgr.ReadMachineSetting("AESLoginName", null);
			connMgr.LoginPassword = connMgr.ReadMachineSetting("AESLoginPassword", null);
			Connection conn = connMgr.Connect(false);
			if (conn == null || !conn.Connected)
			{
				logger.Error("AES: cannot log in as " + connMgr.LoginName + ": " + connMgr.Error);
				return 1;
			}
			conn.Close();

			Query q = new Query(connMgr, "SELECT PK_Index, FullName FROM users WHERE LoginName=@LoginName", "users");
			q.AddInputParameter("@LoginName", connMgr.LoginName);
			DataTable users = q.Run();
			q.Close();
			if (users.Rows.Count == 0)
			{
				logger.Error("AES: no user " + connMgr.LoginName);
				return 1;
			}
			connMgr.UserKey = new PrimaryKey(users.Rows[0], PrimaryKey.EOwner.eUser);
			connMgr.UserName = users.Rows[0]["FullName"] as string;
			connMgr.LoggedIn();

			ActionProcessor processor = new ActionProcessor(connMgr, logger, new RalleVia.NullUserInterface());
			processor.Start();

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string keyword = line.Trim().ToUpper();
				if (keyword == "EXIT" || keyword == "QUIT" || keyword == "BYE")
				{
					break;
				}
				if (keyword == "WAKE")
				{
					processor.Wake();
				}
			}
			// Without a console (input closed) it runs until the process is ended.
			while (line == null && processor.IsRunning)
			{
				System.Threading.Thread.Sleep(1000);
			}

			// Stop ends the processor and its workers (each joined for up to 10 s); the timer thread
			// may sleep up to 10 minutes before it sees the stop, so the program ends itself.
			processor.Stop();
			System.Threading.Thread.Sleep(15000);
			Environment.Exit(0);
			return 0;
		}
	}
}
