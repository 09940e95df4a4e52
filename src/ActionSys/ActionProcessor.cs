/*
 * Part of the action processor that turns stored events into report results (TriggerResult) and
 * carries out the database and network side effects those events call for. Billing and payroll
 * events first adjust the event table for ready and not-ready codes, then each yields a one-row
 * result built from its accounting record. Client events produce either a client summary row or a
 * dump of a registration request. The badge pickup pass emails each client's report contacts and
 * builds one result per division. Maintenance passes expire badges and remove old test codes, and
 * door events go out as base64 text lines over TCP. All database work goes through mConnMgr, and
 * progress is shown on the passed user interface.
 */
using System;
using System.IO;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using HQ.App;

using System.Net.Sockets;
using HQ.RalleVia;


namespace HQ.ActionSys
{
	public partial class ActionProcessor : System.IDisposable
	{
		/// <summary>
		/// Sets the length of mWorkers, so changing it changes how many worker slots exist.
		/// </summary>
		protected const int kWorkerThreadCount = 4;

		/// <summary>
		/// Connection manager passed to every Query, NonQuery, Event and TriggerConditions call in
		/// this part of the class.
		/// </summary>
		protected ConnMgr	mConnMgr;
		protected HQ.App.Logger	mLogger;
		protected IUserInterface mMainUI;

		protected Thread	mProcessor;
		protected Thread	mTimerProcessor;
		/// <summary>
		/// Allocated at construction with kWorkerThreadCount empty slots.
		/// </summary>
		protected Thread[]	mWorkers	= new Thread[kWorkerThreadCount];

		protected EmailManager	mEmailManager;
		protected SMSManager	mSMSManager;

		private DateTime	mLastMod;

		private Queue<Event>		mWaitingEvents;
		private List<Event>		mActiveEvents;
		private int				mNotificationsSent	= 0;

		protected Thread		mSMSProcessor;
		protected List<Thread>	mSMSClientThreads;
		protected List<Socket>	mSMSClientSockets;
		protected Socket		mSMSServerSocket;

		protected Thread		mCLIProcessor;
		protected List<Thread>	mClientThreads;
		protected List<Socket>	mClientSockets;
		protected Socket		mServerSocket;

		protected bool			mRunning;
		protected bool			mStop;
		protected bool			mPause;
		protected int			mEventsProcessed;
		protected bool			mTimerPaused;
		protected int			mZeroCount;
		protected bool			mProcessorWaiting;

		private string mCompanyID;

		#region Billing Events

		/// <summary>
		/// Ready and not-ready codes first run their side effect, and then fall through, so every
		/// billing event, including those two, still gets the default one-row result.
		/// </summary>
		private TriggerResult ProcessBillingEvent(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			switch ((Billing.EBillingEvents)e.EventCode)
			{
				case Billing.EBillingEvents.eReady:
					ProcessBillingReady(ui, e, trigger, logger);
					break;
				case Billing.EBillingEvents.eNotReady:
					ProcessBillingNotReady(ui, e, trigger, logger);
					break;
			}

			return ProcessBillingEvent_Default(ui, e, trigger, logger);
		}

		/// <summary>
		/// Removes the pending not-ready event for the same owner key and owner, then saves a new
		/// process event for that key, so the ready signal is replaced by a process step in the
		/// event table.
		/// </summary>
		private void ProcessBillingReady(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			Event.DeleteEvent(mConnMgr, (uint)Billing.EBillingEvents.eNotReady, e.OwnerKey, e.Owner);

			Event process	= new Event(Billing.EBillingEvents.eProcess, e.OwnerKey);
			process.Save(mConnMgr);
		}

		/// <summary>
		/// Deletes the stored event that matches this event's own code, owner key and owner.
		/// </summary>
		private void ProcessBillingNotReady(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			Event.DeleteEvent(mConnMgr, e.EventCode, e.OwnerKey, e.Owner);
		}

		/// <summary>
		/// Loads the single acct_billing row named by the event's owner key and turns it into a
		/// result. Zero or several matching rows are logged and give null, and in that case the
		/// user interface message is left showing the error.
		/// </summary>
		private TriggerResult ProcessBillingEvent_Default(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			string	eventName	= Billing.EventMessage((Billing.EBillingEvents)e.EventCode);
			logger.Debug("Processing Billing Event: " + eventName);
			ui.ShowMessage("Processing Billing Event: " + eventName);

			string select	= "SELECT StartDate, EndDate, Comments FROM acct_billing WHERE " + PrimaryKey.WhereClause;

			Query qryBilling	= new Query(mConnMgr, select, "acct_billing");
			e.OwnerKey.AddWhereParms(qryBilling);
			DataTable billingTbl	= qryBilling.Run();
			qryBilling.Close();

			if (billingTbl.Rows.Count != 1)
			{
				logger.Error("Could not process billing " + e.OwnerKey.Index.ToString() + ": count=" + billingTbl.Rows.Count.ToString());
				ui.ShowMessage("Error Processing event");
				return null;
			}

			DataRow	billingRow	= billingTbl.Rows[0];

			// The last column, Actions, pairs with the empty last field below, which ActionsField
			// points at.
			string[] cols = new string[] { "Start Date", "End Date", "Comments", "Actions" };
			string[] outfields = null;

			string divName = null;
			PrimaryKey divKey = null;
			PrimaryKey[] divKeys = null;

			TriggerResult result = null;
			// Only a default branch exists, so outfields, divName and the division keys all stay
			// null and the row is always built from the billing record.
			switch ((Billing.EBillingEvents)e.EventCode)
			{
				default:
				{
					result = new TriggerResult();
					result.EventName = eventName;
					result.EventDetails = divName;
					result.Division = divKey;
					result.Divisions = divKeys;
					result.Row = new TriggerResultRow();
					result.Row.Key = e.OwnerKey;
					result.Row.KeyOwner = e.Owner;
					result.Columns = cols;
					if (outfields == null)
					{
						result.Row.Fields = new string[]
							{
								((DateTime)billingRow["StartDate"]).ToShortDateString(),
								((DateTime)billingRow["EndDate"]).ToShortDateString(),
								billingRow["Comments"] as string,
								""
							};
					}
					else
					{
						result.Row.Fields = outfields;
					}
					// Four fields give ActionsField 3, the index of the trailing empty Actions
					// cell.
					result.Row.ActionsField = result.Row.Fields.Length - 1;

					ui.ClearMessage();
					logger.Debug("Completed processing event");
					break;
				}
			}
			return result;
		}

		#endregion

		#region Payroll Events

		/// <summary>
		/// Same shape as the billing dispatch: the ready and not-ready side effects run first, and
		/// the default result is returned for every payroll code.
		/// </summary>
		private TriggerResult ProcessPayrollEvent(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			switch ((Payroll.EPayrollEvents)e.EventCode)
			{
				case Payroll.EPayrollEvents.eReady:
					ProcessPayrollReady(ui, e, trigger, logger);
					break;
				case Payroll.EPayrollEvents.eNotReady:
					ProcessPayrollNotReady(ui, e, trigger, logger);
					break;
			}

			return ProcessPayrollEvent_Default(ui, e, trigger, logger);
		}

		private void ProcessPayrollReady(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			// The delete uses the billing not-ready code value with this payroll owner key; the
			// new event saved next uses the payroll process code.
			Event.DeleteEvent(mConnMgr, (uint)Billing.EBillingEvents.eNotReady, e.OwnerKey, e.Owner);

			Event process	= new Event(Payroll.EPayrollEvents.eProcess, e.OwnerKey);
			process.Save(mConnMgr);
		}

		private void ProcessPayrollNotReady(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			Event.DeleteEvent(mConnMgr, e.EventCode, e.OwnerKey, e.Owner);
		}

		/// <summary>
		/// Same flow as the billing default, over acct_payroll, with the PayDay column added in
		/// front, so there are five fields and ActionsField is 4.
		/// </summary>
		private TriggerResult ProcessPayrollEvent_Default(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			string	eventName	= Payroll.EventMessage((Payroll.EPayrollEvents)e.EventCode);
			logger.Debug("Processing Payroll Event: " + eventName);
			ui.ShowMessage("Processing Payroll Event: " + eventName);

			string select	= "SELECT PayDay, StartDate, EndDate, Comments FROM acct_payroll WHERE " + PrimaryKey.WhereClause;

			Query qryPayroll	= new Query(mConnMgr, select, "acct_payroll");
			e.OwnerKey.AddWhereParms(qryPayroll);
			DataTable payrollTbl	= qryPayroll.Run();
			qryPayroll.Close();

			if (payrollTbl.Rows.Count != 1)
			{
				logger.Error("Could not process payroll " + e.OwnerKey.Index.ToString() + ": count=" + payrollTbl.Rows.Count.ToString());
				ui.ShowMessage("Error Processing event");
				return null;
			}

			DataRow	payrollRow	= payrollTbl.Rows[0];

			string[] cols = new string[] { "Payday", "Start Date", "End Date", "Comments", "Actions" };
			string[] outfields = null;

			string divName = null;
			PrimaryKey divKey = null;
			PrimaryKey[] divKeys = null;

			TriggerResult result = null;
			switch ((Payroll.EPayrollEvents)e.EventCode)
			{
				default:
				{
					result = new TriggerResult();
					result.EventName = eventName;
					result.EventDetails = divName;
					result.Division = divKey;
					result.Divisions = divKeys;
					result.Row = new TriggerResultRow();
					result.Row.Key = e.OwnerKey;
					result.Row.KeyOwner = e.Owner;
					result.Columns = cols;
					if (outfields == null)
					{
						result.Row.Fields = new string[]
							{
								((DateTime)payrollRow["PayDay"]).ToShortDateString(),
								((DateTime)payrollRow["StartDate"]).ToShortDateString(),
								((DateTime)payrollRow["EndDate"]).ToShortDateString(),
								payrollRow["Comments"] as string,
								""
							};
					}
					else
					{
						result.Row.Fields = outfields;
					}
					result.Row.ActionsField = result.Row.Fields.Length - 1;

					ui.ClearMessage();
					logger.Debug("Completed processing event");
					break;
				}
			}
			return result;
		}

		#endregion

		#region Client Events

		/// <summary>
		/// Has no per-code work, so every client event passes pre-processing.
		/// </summary>
		private bool PreProcessClientEvent(IUserInterface ui, Event e, HQ.App.Logger logger)
		{
			switch ((Client.EEvents)e.EventCode)
			{
				default:
					break;
			}

			return true;
		}

		/// <summary>
		/// Registration requests get their own column layout; every other client code uses the
		/// generic client summary.
		/// </summary>
		private TriggerResult[] ProcessClientEvents(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			switch ((Client.EEvents)e.EventCode)
			{
				case Client.EEvents.eRegistrationRequest:
					return ProcessClientEvent_RegRequest(ui, e, trigger, logger);
				default:
					return ProcessClientEvent_Default(ui, e, trigger, logger);
			}
		}

		/// <summary>
		/// Marks active or issued badges whose expiration is before today as expired, one update
		/// per badge. StartTask is matched by StopTask on both the empty and the normal return
		/// paths.
		/// </summary>
		private void ProcessBadgeExpirations(IUserInterface ui, HQ.App.Logger logger)
		{
			ui.StartTask("Processing Badge Expirations", true);
			string select	= "SELECT PK_Index, BadgeNum FROM Badges WHERE (Status=@Status1 OR Status=@Status2) AND Expiration<@Today";

			Query qryUpdate	= new Query(mConnMgr, select, "badges");
			qryUpdate.AddInputParameter("@Status1", (int)Badges.EBadgeStatus.eActive);
			qryUpdate.AddInputParameter("@Status2", (int)Badges.EBadgeStatus.eIssued);
			qryUpdate.AddInputParameter("@Today", DateTime.Today);
			DataTable badgeTbl	= qryUpdate.Run();
			qryUpdate.Close();

			if (badgeTbl.Rows.Count == 0)
			{
				ui.StopTask();
				return;
			}
			
			select	= "UPDATE badges SET Status=@Status WHERE " + PrimaryKey.WhereClause;

			// One NonQuery is reused: Reset clears it for each badge before that badge's
			// parameters are added.
			NonQuery nqUpdate	= new NonQuery(mConnMgr);
			foreach (DataRow badgeRow in badgeTbl.Rows)
			{
				nqUpdate.Reset(select);
				nqUpdate.AddInputParameter("@PK_Index", badgeRow["PK_Index"]);
				nqUpdate.AddInputParameter("@Status", (int)Badges.EBadgeStatus.eExpired);
				nqUpdate.Run();

				logger.Log(string.Format("Expired Badge {0}", badgeRow["BadgeNum"]));
			}

			nqUpdate.Close();
			ui.StopTask();
		}

		/// <summary>
		/// Deletes expired test codes whose employee record has not been modified for 18 months.
		/// LIMIT 20 caps each call at twenty deletions, so a larger backlog is cleared over
		/// repeated calls.
		/// </summary>
		private void ProcessPTSCExpirations(IUserInterface ui, HQ.App.Logger logger)
		{
			ui.StartTask("Processing PTSC Expirations", true);

			string select	= "SELECT testcodes.PK_Index, Code, FirstName, LastName "
				+ " FROM testcodes INNER JOIN employees ON employees.PK_Index=testcodes.FK_Employees "
				+ " WHERE Exp IS NOT NULL AND Exp<@Today AND employees.PK_Modified<@Mod LIMIT 20";

			Query qryUpdate	= new Query(mConnMgr, select, "badges");
			qryUpdate.AddInputParameter("@Today", DateTime.Today);
			// Employees modified within the last 18 months keep their expired codes.
			qryUpdate.AddInputParameter("@Mod", DateTime.Today.AddMonths(-18));
			DataTable ptscTbl	= qryUpdate.Run();
			qryUpdate.Close();

			if (ptscTbl.Rows.Count == 0)
			{
				ui.StopTask();
				return;
			}
			
			select	= "DELETE FROM testcodes WHERE " + PrimaryKey.WhereClause;

			NonQuery nqUpdate	= new NonQuery(mConnMgr);
			foreach (DataRow ptscRow in ptscTbl.Rows)
			{
				nqUpdate.Reset(select);
				nqUpdate.AddInputParameter("@PK_Index", ptscRow["PK_Index"]);
				nqUpdate.Run();

				logger.Log(string.Format("Expired PTSC {0}: {1}, {2}", ptscRow["Code"], ptscRow["LastName"], ptscRow["FirstName"]));
			}

			nqUpdate.Close();
			ui.StopTask();
		}

		/// <summary>
		/// Sends one uncollected-badge email for a client and appends that client's badge numbers,
		/// destroy dates and recipient addresses to the caller's builders. It reuses the caller's
		/// open Query through Reset, so the caller must not close q before calling. When the
		/// client's authorization has no active report contacts it returns at once, and the
		/// builders stay empty.
		/// </summary>
		private void CompleteClientPickupReport(Query q, System.Data.DataRow inClientRow, PickupReport[] inItems, int inCount, HQ.App.Logger logger,
			System.Text.StringBuilder outBadges, System.Text.StringBuilder outDates, System.Text.StringBuilder outEmails)
		{
			string select	= "SELECT emails.Address AS ToAddr, badgetypes.ReportFaxTo AS FromAddr, badgetypes.Descr AS BadgeType,emails.PK_Index AS ToAddrKey "
				+ " FROM badge_reportvia "
				+ " INNER JOIN emails ON badge_reportvia.FK_Emails=emails.PK_Index "
				+ " INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index "
				+ " INNER JOIN badge_clientauth ON badge_reportvia.FK_ClientAuth=badge_clientauth.PK_Index "
				+ " INNER JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index "
				+ " WHERE badge_reportvia.FK_ClientAuth=@FK_ClientAuth AND contacts.Active=@Active";

			q.Reset(select);
			q.AddInputParameter("@FK_ClientAuth", inClientRow["FK_ClientAuth"]);
			q.AddInputParameter("@Active", true);
			DataTable addrTbl	= q.Run();

			if (addrTbl.Rows.Count == 0)
			{
				return;
			}

			// Subject and sender are taken from the first address row, so every row is assumed to
			// share the badge type and sender.
			string subject	= "Uncollected Badges: " + (addrTbl.Rows[0]["BadgeType"] as string);

			string email	= "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' 'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'><html xmlns='http://www.w3.org/1999/xhtml' ><head>    <title>" + subject + "</title></head><body>    <form id='headerimage' action=''>        <table cellpadding='0' cellspacing='0' background='https://badges.example/images/hback.gif' style='width: 100%; height: 100px'>            <tr>                <td width='100'> <img src='https://badges.example/images/hleft.gif' width='411px' alt='' style='height:100px' />  </td>                <td width='90%'> </td>            </tr>        </table>    </form><p>The following badges are ready to be picked up.  These must be collected by the listed date or the badges will be destroyed. Destroyed badges require the pre-payment of a fee to have a new badge printed.  If you cannot make it by the collection date, please contact us immediately.<p>If you have any questions on how to collect the badges, please contact Northwind Security at our general office (555-010-0100) or via one of our project specific numbers.    <br /><br />\t<table style='border: thin inset #C0C0C0; width:100%;'>\t<tr><td>Badge Number</td><td>Name</td><td>Issue Date</td><td>Last Pickup Date</td></tr>\t{SECTIONS}\t</table></body></html>";
			string section	= "<tr><td>{0}</td><td>{1} {2} {3}</td><td>{4}</td><td>{5}</td></tr>";

			StringBuilder	sb	= new StringBuilder();

			// Only the first inCount slots are read, and null slots are skipped.
			for (int i = 0; i < inCount; ++i)
			{
				PickupReport addItem	= inItems[i];
				if (addItem != null)
				{
					sb.AppendFormat(section, addItem.BadgeNum, addItem.FName, addItem.MName, addItem.LName, addItem.IssueDate.ToShortDateString(), addItem.DestroyDate.ToShortDateString());
					// The separator depends on the slot index, so item 0 has no leading line break
					// and later items are each put on their own line.
					outBadges.AppendFormat("{0}{1}", i == 0 ? "" : "\r\n", addItem.BadgeNum);
					outDates.AppendFormat("{0}{1}", i == 0 ? "" : "\r\n", addItem.DestroyDate.ToShortDateString());
				}
			}

			// The {SECTIONS} placeholder becomes one table row per badge.
			email	= email.Replace("{SECTIONS}", sb.ToString());

			string from		= addrTbl.Rows[0]["FromAddr"] as string;
			string to		= addrTbl.Rows[0]["ToAddr"] as string;

			// The plain body is a fallback, and the HTML report is attached as an alternate view.
			System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage(from, to, subject, "This message should be viewed as HTML.");

			System.Net.Mail.AlternateView altView = System.Net.Mail.AlternateView.CreateAlternateViewFromString(email, new System.Net.Mime.ContentType("text/html"));

			mail.AlternateViews.Add(altView);

			// The message was created addressed to the first row, so the first non-empty address
			// is only recorded, and each later non-empty address is added as an extra recipient.
			bool first = true;
			foreach (System.Data.DataRow dr in addrTbl.Rows)
			{
				to  = dr["ToAddr"] as string;
				if (to == null || to.Length == 0)
				{
					logger.Warning("CompleteClientPickupReport: Could not add empty address (" + ((long)dr["ToAddrKey"]).ToString() + ")");
				}
				else
				{
					logger.Log("Sending Badge Collection email to " + to);
					outEmails.AppendFormat("{0}{1}", first ? "" : "\r\n", to);
					if (first)
					{
						first = false;
					}
					else
					{
						// The first address was already set as the recipient
						mail.To.Add(to);
					}
				}
			}
			// Sent once, after all recipients are gathered.
			EmailManager.Send(mConnMgr, logger, mail, EmailManager.EMsgPriority.eNormal, false);
		}

		/// <summary>
		/// Makes one pass over uncollected badges, ordered by division and then client, and groups
		/// consecutive rows by client. Each client with qualifying badges gets one email and one
		/// result row, and each new division starts a new result. Returns null when no badge is
		/// waiting, otherwise an array sized to the division count in which only the first
		/// resultCount entries are filled.
		/// </summary>
		private TriggerResult[] ProcessBadgePickups(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			ui.StartTask("Processing Badge Pickups", true);

			string select	= "SELECT badges.PK_Index, badges.IssueDate, badges.LastPickupNotice, badges.BadgeNum,"
								+ "employees.FirstName, employees.LastName, employees.MiddleName,"
								+ "badge_clientauth.FK_Clients, FK_ClientAuth, clients.FK_Divisions, clients.Name AS ClientName "
								+ "FROM badges "
								+ "INNER JOIN badge_activelist ON badge_activelist.FK_Badges=badges.PK_Index "
								+ "INNER JOIN employees ON badges.FK_Employees=employees.PK_Index "
								+ "INNER JOIN badge_clientauth ON badges.FK_ClientAuth=badge_clientauth.PK_Index "
								+ "INNER JOIN clients ON badge_clientauth.FK_Clients=clients.PK_Index "
								+ "INNER JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index "
								+ "WHERE badgetypes.Sides>0 AND (badges.Status=@Status1 OR badges.Status=@Status2) "
								+ "AND PickupDate IS NULL "
								+ "ORDER BY clients.FK_Divisions, badge_clientauth.FK_Clients";

			Query qryPickups	= new Query(mConnMgr, select, "badges");
			qryPickups.AddInputParameter("@Status1", (int)Badges.EBadgeStatus.eActive);
			qryPickups.AddInputParameter("@Status2", (int)Badges.EBadgeStatus.eIssued);
			DataTable pickupTbl	= qryPickups.Run();
			if (pickupTbl.Rows.Count == 0)
			{
				qryPickups.Close();
				ui.StopTask();
				return null;
			}

			select	= "UPDATE badges SET LastPickupNotice=@NoticeDate WHERE " + PrimaryKey.WhereClause;

			NonQuery nqPickups	= new NonQuery(mConnMgr);

			// Allocate enough for all
			int			clientItemCount	= 0;
			// A single client can hold at most every row, so sizing to the row count means the
			// array never overflows.
			PickupReport[]	clientItems	= new PickupReport[pickupTbl.Rows.Count];

			DateTime	now				= DateTime.Now;
			DateTime	minDestroy		= new DateTime(2012, 8, 15);		// On or after 8/15

			DataRow		lastClientRow	= pickupTbl.Rows[0];
			PrimaryKey	lastClientKey	= new PrimaryKey(lastClientRow["FK_Clients"], PrimaryKey.EOwner.eUnknown);
			int			resultCount			= 0;
			PrimaryKey	lastDivisionKey		= new PrimaryKey(lastClientRow["FK_Divisions"], PrimaryKey.EOwner.eUnknown);
			int			badgeEventDays		= 0;
			int			noticeReminderDays	= 0;

			// Option 0 is the minimum badge age in days before it is reported, and option 1 is the
			// minimum gap in days between notices. Stored as decimal, they are cast to int, and
			// when an option is absent it stays 0, so no badge is held back.
			List<TriggerConditions.CTriggerOptions> options	= TriggerConditions.GetTriggerOptions(mConnMgr, PrimaryKey.EOwner.eEventReport, e.EventCode, trigger.Category, trigger.Key,
				true);

			object optionval	= TriggerConditions.GetTriggerOptionValue(options, 0);
			if (optionval != null)
			{
				badgeEventDays	= (int)(decimal)optionval;
			}

			optionval	= TriggerConditions.GetTriggerOptionValue(options, 1);
			if (optionval != null)
			{
				noticeReminderDays	= (int)(decimal)optionval;
			}

			string[]		divNames	= null;
			// Only the length of the divisions array is used here, to size the result.
			TriggerResult[] result		= new TriggerResult[this.GetDivisions(out divNames).Length];

			string[] columns = new string[] { "Client", "Badges", "Destroy", "Emails", "Actions" };

			StringBuilder sbBadges		= new StringBuilder();
			StringBuilder sbDestroy		= new StringBuilder();
			StringBuilder sbEmails		= new StringBuilder();

			// The first division result is created before the loop, from the first row's division.
			TriggerResult divResult = new TriggerResult();
			divResult.Rows				= new List<TriggerResultRow>();
			divResult.Columns			= columns;
			divResult.Division			= lastDivisionKey;
			divResult.EventDetails		= "";
			divResult.EventName			= "Badge Collection Notification Report";
			result[resultCount++]		= divResult;

			foreach (DataRow pickupRow in pickupTbl.Rows)
			{
				long checkClientID	= (long)pickupRow["FK_Clients"];
				// A change of client ID means the previous client's group is complete.
				if (lastClientKey != checkClientID)
				{
					// A client whose badges were all filtered out produces no email and no row.
					if (clientItemCount > 0)
					{
						// lastClientRow still holds the previous client's row here, which supplies
						// the authorization key and the client name.
						CompleteClientPickupReport(qryPickups, lastClientRow, clientItems, clientItemCount, logger, sbBadges, sbDestroy, sbEmails);

						TriggerResultRow row	= new TriggerResultRow();
						divResult.Rows.Add(row);
						row.Key					= lastClientKey;
						row.KeyOwner			= PrimaryKey.EOwner.eClient;
						row.Fields				= new string[] { lastClientRow["ClientName"] as string, sbBadges.ToString(), sbDestroy.ToString(), sbEmails.ToString(), "" };
						row.ActionsField		= row.Fields.Length - 1;
					}

					//next client
					lastClientKey		= new PrimaryKey(checkClientID, PrimaryKey.EOwner.eUnknown);
					lastClientRow		= pickupRow;
					clientItemCount		= 0;
					// Clearing the builders keeps one client's badges, dates and emails out of the
					// next client's row.
					sbBadges.Length		= 0;
					sbDestroy.Length	= 0;
					sbEmails.Length		= 0;

					// A division change is only checked on a client change; the rows are sorted by
					// division first, so this check is enough.
					if (lastDivisionKey != (long)pickupRow["FK_Divisions"])
					{
						divResult				= new TriggerResult();
						divResult.Rows			= new List<TriggerResultRow>();
						divResult.Columns		= columns;
						divResult.Division		= new PrimaryKey(pickupRow["FK_Divisions"], PrimaryKey.EOwner.eUnknown);
						divResult.EventDetails	= "";
						divResult.EventName		= "Badge Collection Notification Report";
						result[resultCount++]	= divResult;

						lastDivisionKey			= new PrimaryKey(lastClientRow["FK_Divisions"], PrimaryKey.EOwner.eUnknown);
					}
				}

				// Badges with no issue date are skipped entirely and are never noticed.
				if (!pickupRow.IsNull("IssueDate"))
				{
					DateTime issueDate	= (DateTime)pickupRow["IssueDate"];

					// With badgeEventDays 14, a badge issued 10 days ago is skipped until a later
					// run.
					if ((now - issueDate).TotalDays < badgeEventDays)
					{
						// Badge is too new to start reporting on

						continue;
					}

					if (!pickupRow.IsNull("LastPickupNotice"))
					{
						DateTime noticeDate	= (DateTime)pickupRow["LastPickupNotice"];
						// With noticeReminderDays 7, a badge noticed 3 days ago is skipped, so
						// reminders go out at most once per interval.
						if ((now - noticeDate).TotalDays < noticeReminderDays)
						{
							// Last Notice is too new to notice again

							continue;
						}
					}

					PickupReport addItem		= new PickupReport();
					addItem.BadgeNum			= pickupRow["BadgeNum"] as string;
					addItem.FName				= pickupRow["FirstName"] as string;
					addItem.MName				= pickupRow["MiddleName"] as string;
					addItem.LName				= pickupRow["LastName"] as string;
					addItem.IssueDate			= (DateTime)pickupRow["IssueDate"];
					// The destroy date starts one month after issue, is raised to the fixed floor,
					// and then to now if it has already passed. A badge issued three months ago
					// therefore shows today as its destroy date.
					addItem.DestroyDate			= addItem.IssueDate.AddMonths(1);
					if (addItem.DestroyDate < minDestroy)
					{
						addItem.DestroyDate	= minDestroy;
					}
					if (addItem.DestroyDate < now)
					{
						addItem.DestroyDate	= now;
					}

					clientItems[clientItemCount++]	= addItem;

					// Update last notification date
					nqPickups.Reset(select);
					nqPickups.AddInputParameter("@PK_Index", pickupRow["PK_Index"]);
					nqPickups.AddInputParameter("@NoticeDate", now);
					nqPickups.Run();
				}
			}

			//do the last one
			if (clientItemCount > 0)
			{
				// The last client never sees a following key change, so it is flushed here.
				CompleteClientPickupReport(qryPickups, lastClientRow, clientItems, clientItemCount, logger, sbBadges, sbDestroy, sbEmails);

				TriggerResultRow row	= new TriggerResultRow();
				divResult.Rows.Add(row);
				row.Key					= lastClientKey;
				row.KeyOwner			= PrimaryKey.EOwner.eClient;
				row.Fields				= new string[] { lastClientRow["ClientName"] as string, sbBadges.ToString(), sbDestroy.ToString(), sbEmails.ToString(), "" };
				row.ActionsField		= row.Fields.Length - 1;
			}

			// Closed only after the final flush, because CompleteClientPickupReport reuses this
			// query.
			qryPickups.Close();
			nqPickups.Close();

			ui.StopTask();
			return result;
		}

		/// <summary>
		/// Loads the single client row for the event's owner key, then runs the trigger's condition
		/// test. A wrong row count or a failed condition gives null, and otherwise a one-element
		/// array with the client name and the event comments.
		/// </summary>
		private TriggerResult[] ProcessClientEvent_Default(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			string	eventName	= Client.EventMessage((Client.EEvents)e.EventCode);
			logger.Debug("Processing Client Event: " + eventName);
			ui.ShowMessage("Processing Client Event: " + eventName);

			string select	= "SELECT Name, FK_Divisions FROM clients WHERE " + PrimaryKey.WhereClause;

			Query qryClient	= new Query(mConnMgr, select, "clients");
			e.OwnerKey.AddWhereParms(qryClient);
			DataTable clientTbl	= qryClient.Run();
			qryClient.Close();

			if (clientTbl.Rows.Count != 1)
			{
				logger.Error("Could not process client " + e.OwnerKey.Index.ToString() + ": count=" + clientTbl.Rows.Count.ToString());
				ui.ShowMessage("Error Processing event");
				return null;
			}

			DataRow	clientRow	= clientTbl.Rows[0];

			if (!TriggerConditions.MeetsConditions(mConnMgr, (Client.EEvents)e.EventCode, e.OwnerKey,
					trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner,
					e.ForeignKey, e.ForeignOwner))
			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}

			string[] cols = new string[] { "Client", "Comments", "Actions" };
			string[] outfields = null;

			string details = e.Comments;
			string divName = null;
			PrimaryKey divKey = null;
			PrimaryKey[] divKeys = null;

			Client.EEvents evt = (Client.EEvents)e.EventCode;
			// Only a default branch exists, so divKey stays null and the division is taken from
			// the client's FK_Divisions below.
			switch (evt)
			{
				default:
					break;
			}

			TriggerResult result = new TriggerResult();
			result.EventName = eventName;
			result.EventDetails = divName;
			result.Division = divKey == null ? new PrimaryKey(clientRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown) : divKey;
			result.Divisions = divKeys;
			result.Row = new TriggerResultRow();
			result.Row.Key = e.OwnerKey;
			result.Row.KeyOwner = e.Owner;
			result.Columns = cols;
			if (outfields == null)
			{
				result.Row.Fields = new string[] { clientRow["Name"] as string, details, "" };
			}
			else
			{
				result.Row.Fields = outfields;
			}
			result.Row.ActionsField = result.Row.Fields.Length - 1;

			ui.ClearMessage();
			logger.Debug("Completed processing event");
			return new TriggerResult[] { result };
		}

		#endregion

		#region Client Requests

		/// <summary>
		/// Shows every column of the registration request row by its column name, turning each
		/// value into text according to its runtime type.
		/// </summary>
		private TriggerResult[] ProcessClientEvent_RegRequest(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			string eventName	= Client.EventMessage((Client.EEvents)e.EventCode);
			logger.Debug("Processing Client Registration Request Event: " + eventName);
			ui.ShowMessage("Processing Client Registration Request Event: " + eventName);

			string[] cols		= new string[] { "Client", "Comments", "Actions" };
			string[] outfields	= null;

			string select	= "SELECT * FROM ppt_regreqs WHERE " + PrimaryKey.WhereClause;

			Query qryClient	= new Query(mConnMgr, select, "ppt_regreqs");
			e.OwnerKey.AddWhereParms(qryClient);
			DataTable clientTbl	= qryClient.Run();
			qryClient.Close();

			cols	= new string[clientTbl.Columns.Count];
			// There is one extra field slot for the empty Actions cell that ActionsField points
			// at.
			outfields	= new string[clientTbl.Columns.Count + 1];
			outfields[outfields.Length-1]	= "";

			for (int i = 0; i < clientTbl.Columns.Count; ++i)
			{
				cols[i]	= clientTbl.Columns[i].ColumnName;

				// Strings are kept as they are, dates become short dates, booleans become Yes or
				// No, and any other type uses ToString.
				Type	itemT	= clientTbl.Rows[0][i].GetType();
				if (itemT == typeof(string))
				{
					outfields[i]	= clientTbl.Rows[0][i] as string;
				}
				else if (itemT == typeof(DateTime))
				{
					outfields[i]	= ((DateTime)clientTbl.Rows[0][i]).ToShortDateString();
				}
				else if (itemT == typeof(bool))
				{
					outfields[i]	= ((bool)clientTbl.Rows[0][i]) ? "Yes" : "No";
				}
				else if (itemT == typeof(Int32))
				{
					outfields[i]	= ((Int32)clientTbl.Rows[0][i]).ToString();
				}
				else if (itemT == typeof(Int64))
				{
					outfields[i]	= ((Int64)clientTbl.Rows[0][i]).ToString();
				}
				else
				{
					outfields[i]	= clientTbl.Rows[0][i].ToString();
				}
			}

			TriggerResult result	= new TriggerResult();
			result.EventName		= eventName;
			result.EventDetails		= null;
			result.Division			= null;
			result.Divisions		= null;
			result.Row				= new TriggerResultRow();
			result.Row.Key			= e.OwnerKey;
			result.Row.KeyOwner		= e.Owner;
			result.Columns			= cols;
			result.Row.Fields		= outfields;
			result.Row.ActionsField = result.Row.Fields.Length - 1;

			ui.ClearMessage();
			logger.Debug("Completed processing event");
			return new TriggerResult[] { result };
		}

		#endregion

		#region Door Events

		/// <summary>
		/// Raw code entries, lock requests and unlock requests run their handler; lock passes true
		/// and unlock passes false. Every door event passes pre-processing, including other codes.
		/// </summary>
		private bool PreProcessDoorEvent(IUserInterface ui, Event e, HQ.App.Logger logger)
		{
			HQ.EntryControl.EntryControlPoint.EDoorEvents doorEvent	= (HQ.EntryControl.EntryControlPoint.EDoorEvents)e.EventCode;
			switch (doorEvent)
			{
				case HQ.EntryControl.EntryControlPoint.EDoorEvents.eRawCodeEntry:
					ProcessDoorRawCodeEvent(ui, e, logger);
					break;
				case HQ.EntryControl.EntryControlPoint.EDoorEvents.eLockRequest:
					ProcessDoorActivationEvent(ui, e, logger, true);
					break;
				case HQ.EntryControl.EntryControlPoint.EDoorEvents.eUnlockRequest:
					ProcessDoorActivationEvent(ui, e, logger, false);
					break;
			}

			return true;
		}

		/// <summary>
		/// Sends one command line to a door controller over TCP and reports whether it was sent. A
		/// null address gives false with no connection, and a null port falls back to a fixed
		/// default.
		/// </summary>
		private bool SendDoorCommand(string inAddress, string inPort, string inCommand, string inDoorCode, PrimaryKey inEmpKey, HQ.App.Logger logger)
		{
			if (inAddress == null)
			{
				return false;
			}
			if (inPort == null)
			{
				inPort = "1502";
			}

			Socket	clientSocket	= new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.IP);
			// int.Parse throws on a non-numeric port, and Connect throws when the host cannot be
			// reached; neither is caught here.
			clientSocket.Connect(inAddress, int.Parse(inPort));

			if (clientSocket.Connected)
			{
				// The text is the command, the door code and the employee index separated by
				// spaces. For example, command X, code 7 and index 42 give "X 7 42", which is
				// ASCII-encoded, base64-encoded and ended with CRLF.
				string	code	= string.Format("{0} {1} {2}", inCommand, inDoorCode, inEmpKey.Index);
				byte[]	outVal	= System.Text.Encoding.ASCII.GetBytes(code);
				string	b64Val	= System.Convert.ToBase64String(outVal);
				code	= string.Format("{0}\r\n", b64Val);
				outVal	= System.Text.Encoding.ASCII.GetBytes(code);
				clientSocket.Send(outVal);

				// One line per connection: the socket is shut down and closed straight after the
				// send.
				clientSocket.Shutdown(SocketShutdown.Both);
				clientSocket.Close();

				return true;
			}

			return false;
		}

		#endregion
	}
}
