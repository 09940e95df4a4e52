/*
 * Sends mail over SMTP, either directly or through one background queue that retries failed sends
 * and keeps pending messages in the actions_msgcache and documents tables. The static Start
 * creates the shared manager and launches its worker thread. Until that happens, the static Send
 * overloads fall back to DirectSend, which builds a fresh SmtpClient and sends at once. Once
 * running, Run loads cached rows into the queue and then loops: it dequeues a message, puts it
 * back if its SendTime is still ahead, and otherwise hands it to the private Send. A failed send
 * gets a retry delay based on its priority, is cached and is queued again. A sent message, or one
 * rejected for its recipients, has its attachments disposed and its cache rows deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using HQ.App;

namespace HQ.ActionSys
{
	public class EmailManager
	{
		/// <summary>
		/// Values are ordered so the retry delay in Send(Message) can compare them with &lt; and
		/// &gt;. The integer value is what goes into the Priority column.
		/// </summary>
		public enum EMsgPriority
		{
			eMinimum = 0,
			eNormal = 10,
			eMaximum = 100,
		}

		/// <summary>
		/// Set by the static Start, and each call replaces it with a new manager. While it is null,
		/// the static Send paths skip the queue.
		/// </summary>
		private static EmailManager sManager;
		private ConnMgr mConnMgr;
		private Logger mLogger;
		private VALMEMEXThread mThread;
		private SmtpClient mSMTP;
		/// <summary>
		/// Caller threads add to this queue and the worker thread takes from it. The queue object
		/// itself is the lock for both.
		/// </summary>
		private Queue<Message> mMessages;

		//=============================================================================================
		public static EmailManager Start(ConnMgr inConnMgr, Logger inLogger)
		{
			// A NullLogger stands in for a missing logger so the manager can call mLogger without
			// null checks.
			if (inLogger == null)
				inLogger = new NullLogger();

			sManager = new EmailManager(inConnMgr, inLogger);
			sManager.Start();
			return sManager;
		}
		//---------------------------------
		public static string Sender(ConnMgr inConnMgr)
		{
			return inConnMgr.GetServerValue("MAIL_Username", "mailer@company.example");
		}
		//---------------------------------
		public static void Send(ConnMgr inConnMgr, Logger inLogger, MailMessage inMessage, EMsgPriority inPriority = EMsgPriority.eNormal, bool inCache = false)
		{
			// With no running manager the message goes out synchronously, and inPriority and
			// inCache are ignored.
			if (sManager == null)
			{
				DirectSend(inConnMgr,inLogger,inMessage);
				return;
			}

			sManager.Send(inMessage, inPriority, inCache);
		}
		//---------------------------------
		public static void Send(ConnMgr inConnMgr, Logger inLogger, string inFrom, string inTo, string inSubject, string inBody, EMsgPriority inPriority = EMsgPriority.eNormal, bool inCache = false)
		{
			MailMessage msg = new MailMessage(inFrom, inTo, inSubject, inBody);
			Send(inConnMgr, inLogger, msg, inPriority, inCache);
		}
		//---------------------------------
		public static void SendToEmployee(ConnMgr inConnMgr, Logger inLogger, string subject, string body, PrimaryKey inEmployeeKey, string from = null)
		{
			try
			{
				if (inLogger == null)
					inLogger = new NullLogger();

				// Addresses ending in @staff.example are excluded. Each remaining address gets its
				// own message, so an employee with two addresses receives two separate mails.
				string sql = "SELECT Address FROM emails WHERE FK_Employees=@FK_Employee AND Address NOT LIKE '%@staff.example'";
				Query otsOut = new Query(inConnMgr, sql, "emails");
				otsOut.AddInputParameter("@FK_Employee", inEmployeeKey);
				DataTable dt = otsOut.Run();
				otsOut.Close();

				if(from == null)
					from = Sender(inConnMgr);

				foreach (DataRow row in dt.Rows)
				{
					// The inner catch stops one malformed address from blocking the rest. The
					// outer catch swallows query failures, so the caller gets no sign that
					// anything failed.
					try
					{
						string address = row["Address"] as string;
						MailMessage msg = new MailMessage(from, address, subject, body);
						Send(inConnMgr, inLogger, msg);
					}
					catch
					{ }
				}
			}
			catch (System.Exception)
			{
			}
		}
		//---------------------------------
		public static bool DirectSend(ConnMgr inConnMgr, Logger inLogger, MailMessage inMessage)
		{
			try
			{
				// The recipient count adds To, CC and Bcc; for example, 2 To and 1 CC logs 3.
				inLogger.Log($"{ActionSysLocalization.s_SendingEmail} '{inMessage.Subject}' {ActionSysLocalization.s_DirectTo} {inMessage.To.Count + inMessage.CC.Count + inMessage.Bcc.Count} {ActionSysLocalization.s_RecipientsWith} {inMessage.Attachments.Count} {ActionSysLocalization.s_Attachments}");
				SmtpClient smtp = GetSMTPServer(inConnMgr);
				if(smtp == null)
				{
					inLogger.Error(ActionSysLocalization.s_NoSMTP);
					return false;
				}

				// Any exception from sending is logged and turned into false, so callers only see
				// the bool.
				smtp.Send(inMessage);
				return true;
			}
			catch(System.Exception e)
			{
				inLogger.Error(e, "Could not send email");
				return false;
			}
		}
		//---------------------------------
		public static SmtpClient GetSMTPServer(ConnMgr inConnMgr)
		{
			// The port starts at 25. A value int.Parse rejects leaves 25 in place because the
			// exception is swallowed; for example, "abc" gives port 25.
			int port = 25;
			try
			{
				string port_str = inConnMgr.GetServerValue("MAIL_SMTPPort", "25");
				if (port_str != null)
				{
					port = int.Parse(port_str);
				}
			}
			catch
			{ }

			SmtpClient smtp = new SmtpClient(inConnMgr.GetServerValue("MAIL_SMTPServer", "smtp.company.example"), port);
			smtp.Credentials = new NetworkCredential(inConnMgr.GetServerValue("MAIL_Username", "mailer@company.example"), inConnMgr.GetServerValue("MAIL_Password", "YOUR_SMTP_PASSWORD"));
			// SSL is enabled on every client this method returns.
			smtp.EnableSsl = true;

			return smtp;
		}
		//=============================================================================================
		private EmailManager(ConnMgr inConnMgr,  Logger inLogger)
		{
			mConnMgr = inConnMgr;
			mLogger = inLogger;
			mMessages = new Queue<Message>();
		}
		//---------------------------------
		public int QueuedMessageCount
		{
			get
			{
				 // Reads the count under the same lock as Enqueue and Dequeue.
				 lock(mMessages)
				{
					return mMessages.Count;
				}
			}
		}
		//---------------------------------
		public bool Start()
		{
			// A second Start on a running instance returns false instead of launching another
			// worker. Run clears mThread when it exits, so the instance can be started again after
			// it stops.
			if (mThread != null)
				return false;

			try
			{
				mThread = new VALMEMEXThread(Run, "Email Manager", mConnMgr);
				mThread.Start();
				return true;
			}
			catch (System.Exception e)
			{
				mLogger.Error(e, ActionSysLocalization.s_StartEmailMgrErr);
				return false;
			}
		}
		//---------------------------------
		public void Stop()
		{
			// Only sets the cancel flag. The worker sees it at its next loop check, which can be
			// up to a second later when idle. It then caches what is still queued and clears
			// mThread.
			if(mThread != null)
				mThread.Cancel = true;
		}
		//=============================================================================================
		private class Message
		{
			/// <summary>
			/// Key is the actions_msgcache row once the message is cached; null means it is not yet
			/// stored. A null SendTime means the message is due as soon as it is dequeued.
			/// ErrorCount is only used in the retry log line.
			/// </summary>
			public MailMessage MailMessage { get; set; } = null;
			public EMsgPriority Priority { get; set; } = EMsgPriority.eNormal;
			public PrimaryKey Key { get; set; } = null;
			public DateTime? SendTime { get; set; } = null;
			public int ErrorCount = 0;

		}
		//---------------------------------
		private void Run()
		{
			mLogger.Log(ActionSysLocalization.s_StartingEmailMgr);

			// One client is created per worker run and reused for every queued send.
			mSMTP = GetSMTPServer(mConnMgr);
			if(mSMTP == null)
			{
				mLogger.Error(ActionSysLocalization.s_EmailMgrSMTPErr);
				return;
			}

			string credstate = mSMTP.UseDefaultCredentials ? ActionSysLocalization.s_Without : ActionSysLocalization.s_With;
			mLogger.Log($"{ActionSysLocalization.s_EmailMgrgUsing} {mSMTP.Host} on port {mSMTP.Port} {credstate} {ActionSysLocalization.s_Credentials}");

			mLogger.Log(ActionSysLocalization.s_LoadingCachedMsgs);
			// Cached messages are queued before the loop starts, so messages left from an earlier
			// run are sent again.
			LoadMessages();

			while(!mThread.Cancel)
			{
				try
				{
					// The empty check and the dequeue use separate locks. This is fine because
					// only this thread dequeues, so the queue cannot empty in between.
					bool empty = false;
					lock (mMessages)
					{
						empty = mMessages.Count == 0;
					}
					if (empty)
					{
						// Waiting 1000 ms while idle keeps the loop from spinning.
						mThread.Wait(1000);
						continue;
					}

					Message message = null;
					lock (mMessages)
					{
						message = mMessages.Dequeue();
					}

					if (message == null)
						continue;

					// A message that is not yet due goes to the back of the queue. If only delayed
					// messages are queued, the loop keeps cycling through them until one is due.
					if (message.SendTime != null && message.SendTime > DateTime.Now)
					{
						//Hasn't reached SendTime yet. Re-queue it
						lock (mMessages)
						{
							mMessages.Enqueue(message);
						}
						continue;
					}

					Send(message);
				}
				catch(System.Exception e)
				{
					mLogger.Error(e, "Unexpected error while running Email Manager");
				}
			}

			mLogger.Log(ActionSysLocalization.s_CachingMsgs);
			// Everything still queued is cached on stop. CacheMessage skips messages that already
			// have a Key, so loaded or retried messages are not inserted twice.
			foreach(Message row in mMessages)
			{
				CacheMessage(row);
			}

			mThread = null;
			mLogger.Log(ActionSysLocalization.s_EmailMgrStopped);
		}
		//---------------------------------
		public void Send(MailMessage inMessage, EMsgPriority inPriority, bool inCache)
		{

			mLogger.Log(ActionSysLocalization.s_EnqEmailMsg + " '" + inMessage.Subject + "'");
			Message message = new Message();
			message.MailMessage = inMessage;
			message.Priority = inPriority;

			// Caching before queuing means the message survives a stop before it is sent. It then
			// carries a Key, so a successful send deletes its row.
			if (inCache)
			{
				CacheMessage(message);
			}

			lock (mMessages)
			{
				mMessages.Enqueue(message);
			}
		}
		//---------------------------------
		private void Send(Message inMessage)
		{
			if (mSMTP == null)
			{
				mLogger.Error(ActionSysLocalization.s_NoSMTPAvail);
				return;
			}

			MailMessage msg = inMessage.MailMessage;
			// Set both on success and on a recipient failure, so neither kind of message is
			// retried.
			bool cleanup = false;

			try
			{
				mLogger.Log($"{ActionSysLocalization.s_SendingEmail} '{msg.Subject}' to {msg.To.Count + msg.CC.Count + msg.Bcc.Count} {ActionSysLocalization.s_RecipientsWith} {msg.Attachments.Count} {ActionSysLocalization.s_Attachments}");
				mLogger.StartSection();
				foreach (MailAddress addr in msg.To)
				{
					mLogger.Log(addr.Address);
				}
				foreach (MailAddress addr in msg.CC)
				{
					mLogger.Log($"{addr.Address} (CC)");
				}
				foreach (MailAddress addr in msg.Bcc)
				{
					mLogger.Log($"{addr.Address} (BCC)");
				}
				mLogger.StopSection();
				mSMTP.Send(msg);
				cleanup = true;
			}
			catch(SmtpFailedRecipientsException fre)
			{
				cleanup = true;  //remove queue item with recipient issue.
				mLogger.Warning($"{ActionSysLocalization.s_RecipErr} '{inMessage.MailMessage.Subject}': {fre.Message}");
			}
			catch(System.Exception e)
			{
				// The retry delay depends on priority: 10 minutes below normal, 5 at normal, 1
				// above normal. For example, an eMaximum message that fails at 12:00 is due again
				// at 12:01.
				++inMessage.ErrorCount;

				if(inMessage.Priority < EMsgPriority.eNormal)
					inMessage.SendTime = DateTime.Now.AddMinutes(10);
				else if(inMessage.Priority == EMsgPriority.eNormal)
					inMessage.SendTime = DateTime.Now.AddMinutes(5);
				else if(inMessage.Priority > EMsgPriority.eNormal)
					inMessage.SendTime = DateTime.Now.AddMinutes(1);

				// The first failure stores the message. Later failures skip the insert because its
				// Key is already set.
				CacheMessage(inMessage);
				mLogger.Error(e, $"{ActionSysLocalization.s_SendFailedWillRetry} {ActionSysLocalization.s_Subject}: '{inMessage.MailMessage.Subject}'  {ActionSysLocalization.s_Attempts}: {inMessage.ErrorCount}");
				lock (mMessages)
				{
					mMessages.Enqueue(inMessage);
				}
			}

			if (cleanup)
			{
				// Releases the attachment streams once the message is finished, including the
				// MemoryStreams LoadMessage creates.
				foreach (Attachment att in msg.Attachments)
				{
					att.Dispose();
				}

				ClearCache(inMessage);
			}
		}
		//---------------------------------
		private void LoadMessages()
		{
			string sql = "SELECT PK_Index FROM actions_msgcache WHERE Status=0";
			Query qry = new Query(mConnMgr, sql, "actions_msgcache");
			DataTable dt = qry.Run();
			qry.Close();

			mLogger.Log($"{ActionSysLocalization.s_Found} {dt.Rows.Count} {ActionSysLocalization.s_MsgsInCache}");

			mLogger.StartSection();
			// Each row is loaded on its own, so one bad row is logged and skipped without stopping
			// the rest.
			foreach(DataRow row in dt.Rows)
			{
				try
				{
					LoadMessage(new PrimaryKey(row));
				}
				catch(System.Exception e)
				{
					mLogger.Error(e, $"{ActionSysLocalization.s_FailedToLoadMsg}: {row["PK_Index"]}");
				}
			}
			mLogger.StopSection();

			mLogger.Log(ActionSysLocalization.s_LoadComplete);
		}
		//---------------------------------
		private void LoadMessage(PrimaryKey inKey)
		{
			// A key already in the queue is not loaded a second time.
			lock (mMessages)
			{
				foreach (Message queued in mMessages)
				{
					if (queued.Key != null && queued.Key == inKey)
						return;
				}
			}

			string sql = "SELECT * FROM actions_msgcache WHERE PK_Index=@PK_Index";
			Query qry = new Query(mConnMgr, sql, "actions_msgcache");
			qry.AddInputParameter("@PK_Index", inKey);
			DataTable dt =qry.Run();
			qry.Close();
			// A key that no longer matches exactly one row is skipped without logging.
			if (dt.Rows.Count != 1)
				return;

			DataRow row = dt.Rows[0];
			MailMessage msg = new MailMessage();
			msg.Subject = row["Subject"] as string;
			msg.Body = row["Body"] as string;
			msg.IsBodyHtml = Query.ExtractBool(row, "BodyIsHTML", false);
			msg.From = new MailAddress(row["From"] as string);

			List<MailAddress> addrs = UnpackAddresses(row["To"] as string);
			if(addrs != null)
			{
				foreach (MailAddress addr in addrs)
				{
					msg.To.Add(addr);
				}
			}

			addrs = UnpackAddresses(row["CC"] as string);
			if (addrs != null)
			{
				foreach (MailAddress addr in addrs)
				{
					msg.CC.Add(addr);
				}
			}

			addrs = UnpackAddresses(row["BCC"] as string);
			if (addrs != null)
			{
				foreach (MailAddress addr in addrs)
				{
					msg.Bcc.Add(addr);
				}
			}

			// Attachments are looked up by the eMsgCache owner and this message's key, the same
			// way CacheMessage stores them.
			if (Query.ExtractBool(row, "HasAttachments", false))
			{
				sql = "SELECT Descr,FileName,FileData FROM documents WHERE FK_DocTypes=@FK_DocTypes AND Owner=@Owner AND OwnerKey=@OwnerKey";
				qry = new Query(mConnMgr, sql, "documents");
				qry.AddInputParameter("@FK_DocTypes", (int)DocType.EOwners.eGeneric);
				qry.AddInputParameter("@Owner", (int)DocType.EOwners.eMsgCache);
				qry.AddInputParameter("@OwnerKey", inKey);
				dt = qry.Run();
				qry.Close();

				foreach(DataRow a in dt.Rows)
				{
					// The attachment keeps reading from this stream until Send disposes it.
					MemoryStream ms = new MemoryStream((byte[])a["FileData"]);
					ms.Seek(0, SeekOrigin.Begin);
			
					Attachment att = new Attachment(ms, a["FileName"] as string, a["Descr"] as string);
					msg.Attachments.Add(att);
				}
			}

			Message message = new Message();
			message.Key = inKey;
			message.MailMessage = msg;
			// The loaded message has its Key set and no SendTime. It is due at once, is not cached
			// again, and its rows are deleted when it is sent.
			message.Priority = (EMsgPriority)(int)row["Priority"];
			lock (mMessages)
			{
				mMessages.Enqueue(message);
			}
		}
		//---------------------------------
		private string PackAddresses(MailAddressCollection inAddrs)
		{
			// The format uses ';' between entries and "address,display name" inside each one. For
			// example, a@x named Ann plus b@y with no name gives "a@x,Ann;b@y,". An empty
			// collection gives "".
			if (inAddrs.Count == 0)
				return "";

			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (MailAddress addr in inAddrs)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					sb.Append(';');
				}

				sb.Append(addr.Address);
				sb.Append(',');
				sb.Append(addr.DisplayName);
			}
			return sb.ToString();
		}
		//---------------------------------
		private List<MailAddress> UnpackAddresses(string inAddrs)
		{
			// Returns null for no addresses, and LoadMessage checks for that before adding.
			if (inAddrs == null || inAddrs.Length == 0)
				return null;

			char[] sep = new char[] { ';' };
			string[] addrs = inAddrs.Split(sep);
			if (addrs.Length == 0)
				return null;

			sep[0] = ',';

			List<MailAddress> ret = new List<MailAddress>();
			foreach (string addr in addrs)
			{
				string[] parts = addr.Split(sep);
				// An empty or missing display name uses the one-argument constructor; for example,
				// "b@y," splits into "b@y" and "" and gives just the address.
				MailAddress ma = parts.Length == 1 || parts[1].Length == 0 ? new MailAddress(parts[0]) : new MailAddress(parts[0], parts[1]);

				ret.Add(ma);
			}

			return ret;
		}
		//---------------------------------
		private void CacheMessage(Message inMessage)
		{
			// Messages that already have a Key are never written again, so retries and shutdown
			// caching do not add duplicate rows.
			if (inMessage.Key != null)
				return;

			MailMessage msg = inMessage.MailMessage;
			try
			{
				string sql = "INSERT actions_msgcache SET Subject=@Subject, Body=@Body, BodyIsHTML=@BodyIsHTML,`From`=@From, `To`=@To, `CC`=@CC, `BCC`=@BCC, `Status`=@Status,`Priority`=@Priority, HasAttachments=@HasAttachments";
				NonQuery nqry = new NonQuery(mConnMgr, sql);
				nqry.AddInputParameter("@Subject", msg.Subject);
				nqry.AddInputParameter("@Body", msg.Body);
				nqry.AddInputParameter("@BodyIsHTML", msg.IsBodyHtml);
				nqry.AddInputParameter("@From", msg.From);
				nqry.AddInputParameter("@To", PackAddresses(msg.To));
				nqry.AddInputParameter("@CC", PackAddresses(msg.CC));
				nqry.AddInputParameter("@BCC", PackAddresses(msg.Bcc));
				nqry.AddInputParameter("@HasAttachments", msg.Attachments.Count > 0);
				nqry.AddInputParameter("@Status", (int)Query.EStatus.Good);
				nqry.AddInputParameter("@Priority", (int)inMessage.Priority);

				// The value Run returns becomes the message's Key, which is also the OwnerKey of
				// every attachment row below.
				inMessage.Key = nqry.Run(inMessage.Key);
				nqry.Close();

				//Save attachments
				if (msg.Attachments.Count == 0)
					return;

				sql = "INSERT documents SET Filename=@Filename, Descr=@Descr, FileDate=@FileDate, FileData=@FileData, FK_DocTypes=@FK_DocTypes, Owner=@Owner, OwnerKey=@OwnerKey";
				nqry = new NonQuery(mConnMgr, sql);
				foreach (Attachment att in msg.Attachments)
				{
					// The stream is rewound before reading and again afterwards, so the attachment
					// can still be sent from its start.
					att.ContentStream.Seek(0, SeekOrigin.Begin);
					byte[] data = new byte[att.ContentStream.Length];
					att.ContentStream.Read(data, 0, (int)att.ContentStream.Length);
					att.ContentStream.Seek(0, SeekOrigin.Begin);

					// The same NonQuery object is reused for each attachment row.
					nqry.Reset(sql);
					nqry.AddInputParameter("@Filename", att.Name);
					nqry.AddInputParameter("@Descr", att.ContentType.ToString());
					nqry.AddInputParameter("@FileDate", DateTime.Today);
					nqry.AddInputParameter("@FileData", data);
					nqry.AddInputParameter("@FK_DocTypes", (int)DocType.EOwners.eGeneric);
					nqry.AddInputParameter("@Owner", (int)DocType.EOwners.eMsgCache);
					nqry.AddInputParameter("@OwnerKey", inMessage.Key);
					nqry.Run();
				}
				nqry.Close();
			}
			catch (System.Exception e)
			{
				mLogger.Error(e, $"{ActionSysLocalization.s_CouldNotCache}: {inMessage.MailMessage.Subject}");
			}
		}
		//---------------------------------
		private void ClearCache(Message inMessage)
		{
			// A message that was never cached has no rows to delete.
			if (inMessage.Key == null)
				return;

			try
			{
				string sql = "DELETE FROM actions_msgcache WHERE PK_Index=@PK_Index";
				NonQuery nqry = new NonQuery(mConnMgr, sql);
				nqry.AddInputParameter("@PK_Index", inMessage.Key);
				nqry.Exec();

				// Attachment rows are matched only by Owner and OwnerKey, which is the same key as
				// the message row deleted above.
				sql = "DELETE FROM documents WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
				nqry.Reset(sql);
				nqry.AddInputParameter("@Owner", (int)DocType.EOwners.eMsgCache);
				nqry.AddInputParameter("@OwnerKey", inMessage.Key);
				nqry.Exec();
				nqry.Close();
			}
			catch(System.Exception e)
			{
				mLogger.Error(e, $"{ActionSysLocalization.s_CoudlNotClearCache}: {inMessage.Key.Index}");
			}
		}
	}
}
