/*
 * Defines the base for messages exchanged with the report server. Each command gets a numeric
 * string ID when it is constructed. Commands that await a response are parked in a shared list
 * when sent. The static Process matches an incoming command to a parked one by that ID, removes
 * it, and hands the incoming object to ProcessResponse.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using System.Diagnostics.Eventing.Reader;

namespace HQ.Reports
{
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class Command
	{
		/// <summary>
		/// The next ID is shared by every Command subclass. It starts at 1000 and increases by one
		/// per construction.
		/// </summary>
		private static int sCommandID = 1000;
		/// <summary>
		/// Holds sent commands still awaiting a reply. It also serves as the lock that guards
		/// sCommandID.
		/// </summary>
		private static List<Command> sPendingResponse = new List<Command>();

		[JsonProperty] protected string mCommandID;
		public delegate void ResponseReceivedDelegate(Command inCommand);
		public ResponseReceivedDelegate ResponseReceived;

		protected HQ.App.Logger Logger { get { return HQ.App.Logger.gLogger; } }

		/// <summary>
		/// Property for app to store stuff
		/// </summary>
		public object Tag { get; set; }

		protected Command()
		{
			lock (sPendingResponse)
			{
				mCommandID = sCommandID.ToString();
				++sCommandID;
			}
		}

		public virtual void Send(TCPWriter inWriter)
		{
			if (AwaitResponse)
			{
				lock (sPendingResponse)
				{
					// The Contains check keeps a command that is resent, such as after a
					// reconnect, from being parked twice.
					if (!sPendingResponse.Contains(this)) sPendingResponse.Add(this);
				}
			}
			inWriter.Write(this);
		}

		public virtual bool Process(TCPWriter inWriter, TCPReader inReader)		/* called in RS thread */
		{
			return true;
		}

		public static bool Process(Command inReceivedCommand)
		{
			lock (sPendingResponse)
			{
				foreach (Command c in sPendingResponse)
				{
					// A reply is claimed only when it carries the request's ID. The method returns
					// right after Remove, so enumeration never continues over the changed list.
					if (c.mCommandID == inReceivedCommand.mCommandID)
					{
						sPendingResponse.Remove(c);
						// This runs on the thread that called Process while the lock is still
						// held.
						c.ProcessResponse(inReceivedCommand);
						return true;    /* claimed - handled */
					}
				}
			}
			return false;   /* not claimed - tell rs to handle */
		}

		public bool HasResponse { get; private set; }
		public Command Response { get; private set; }

		protected virtual bool AwaitResponse { get; set; }

		protected virtual void ProcessResponse(Command inResponseCommand)
		{
			Response = inResponseCommand;
			HasResponse = true;
			ResponseReceived?.Invoke(this);
		}
	}
}
