/*
 * Tracks pending licensing actions per employee, both by reading the mailbox and in the
 * tops_actions table. DoTOPSChecks logs into the IMAP inbox and runs three searches in a fixed
 * order: ready-to-pay, application-ready and missing-items messages. Each search goes through
 * CheckAESEmails. It matches recipient addresses to employees through the emails table, runs an
 * optional per-employee handler and upserts a tops_actions row. It then moves the message to Trash
 * so the next run does not see it again. Other code reads these rows back through GetTOPSActions
 * and GetActionsSince and clears them with RemoveAction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using Limilabs.Client.IMAP;
using Limilabs.Client.SMTP;
using Limilabs.Mail.Headers;
using HQ.ActionSys;
using HQ.App;
using HQ.Sales;
using XMail = Limilabs.Mail;

#nullable disable
namespace HQ
{
  internal class TOPSSupport
  {
    
    #region Private members

    private ConnMgr mConnMgr;
    /// <summary>
    /// Holds the one shared instance that GetTOPSSupport creates on its first call.
    /// </summary>
    private static TOPSSupport sTOPSSupport = null;

    #endregion

    #region Public members

    public TOPSSupport.NotifyActionChangedDelegate NotifyActionChanged;

    #endregion

    #region Static methods

    /// <summary>
    /// Maps each action to its display text. An empty string is returned for NoAction, and
    /// "&lt;unknown&gt;" for any value not listed.
    /// </summary>
    public static string Action(TOPSSupport.TOPSAction action)
    {
      switch (action)
      {
        case TOPSSupport.TOPSAction.NoAction:
          return "";
        case TOPSSupport.TOPSAction.Activate:
          return "Activate";
        case TOPSSupport.TOPSAction.ReadyToPay:
          return "Ready to Pay";
        case TOPSSupport.TOPSAction.MissingItems:
          return "Missing Items";
        default:
          return "<unknown>";
      }
    }

    #endregion

    #region Constructors and creation

    /// <summary>
    /// The ConnMgr from the first call is kept for the life of the process. Later arguments are
    /// ignored once the instance exists.
    /// </summary>
    public static TOPSSupport GetTOPSSupport(ConnMgr inConnMgr)
    {
      if (TOPSSupport.sTOPSSupport == null)
        TOPSSupport.sTOPSSupport = new TOPSSupport(inConnMgr);
      return TOPSSupport.sTOPSSupport;
    }

    protected TOPSSupport(ConnMgr inConnMgr)
    {
      this.mConnMgr = inConnMgr;
    }

    #endregion

    #region Update methods

    /// <summary>
    /// Rows stored with license type 0 match any requested license type. Results come back oldest
    /// email first, and the list is empty when no rows match. The ActionCode column is unboxed as a
    /// byte, so it must hold a byte-typed value or the cast throws.
    /// </summary>
    public System.Collections.Generic.List<TOPSSupport.TOPSAction> GetTOPSActions(
      PrimaryKey inEmployeeKey,
      PrimaryKey inLicenseType)
    {
      List<TOPSSupport.TOPSAction> actions = new();
      string QueryString = "SELECT ActionCode FROM tops_actions WHERE FK_Employees=@FK_Employees AND (FK_LicenseTypes=@FK_LicenseTypes OR FK_LicenseTypes=0) ORDER BY EmailDate ASC";
      Query query = new Query(this.mConnMgr, QueryString, "tops_actions", false);
      query.AddInputParameter("@FK_Employees", inEmployeeKey);
      query.AddInputParameter("@FK_LicenseTypes", inLicenseType);
      DataTable dataTable = query.Run();
      query.Close();
      foreach (DataRow row in dataTable.Rows)
        actions.Add((TOPSSupport.TOPSAction) (byte) row["ActionCode"]);
      return actions;
    }
    /// <summary>
    /// Returns the employee key of each action modified after ioDateTime, or after midnight today
    /// when it is null. On return, ioDateTime holds the latest PK_Modified seen, so the next call
    /// only picks up newer rows. If no rows match, it is left unchanged.
    /// </summary>
    public System.Collections.Generic.List<PrimaryKey> GetActionsSince(
      ref DateTime? ioDateTime)
    {
      List<PrimaryKey> result = new();
      string QueryString = "SELECT PK_Modified, FK_Employees FROM tops_actions WHERE PK_Modified>@PK_Modified ORDER BY EmailDate ASC";
      Query query = new Query(this.mConnMgr, QueryString, "tops_actions", false);
      query.AddInputParameter("@PK_Modified", ioDateTime ?? DateTime.Today);
      DataTable dataTable = query.Run();
      query.Close();
      foreach (DataRow row in dataTable.Rows)
      {
        result.Add(new PrimaryKey(row, "FK_Employees"));
        DateTime modified = (DateTime) row["PK_Modified"];
        // Rows arrive in EmailDate order, not PK_Modified order, so a later row may carry an older
        // timestamp. Example: starting from null with rows at 10:00 and then 09:00, the first row
        // sets 10:00 and the second is skipped, leaving 10:00.
        if (ioDateTime.HasValue)
        {
          DateTime? ioDateTime1 = ioDateTime;
          DateTime dateTime = modified;
          // Skips the assignment only when the current value is not earlier than this row's time.
          // Its employee key has already been added above.
          if (!(ioDateTime1.HasValue ? new bool?(ioDateTime1.GetValueOrDefault() < dateTime) : new bool?()).GetValueOrDefault())
            continue;
        }
        ioDateTime = new DateTime?(modified);
      }
      return result;
    }

    public bool IsTOPSReady(PrimaryKey inEmployeeKey)
    {
      // Check the local settings first. Validating a cookie takes a while and this speeds things up a bit.
      if (mConnMgr.ReadLocalSetting($"TOPS_ChromeCookie_{inEmployeeKey.Index}") != null)
        return true;

      string QueryString = "SELECT COUNT(*) FROM tops_cookies WHERE FK_Employees=@FK_Employees";
      Query query = new Query(this.mConnMgr, QueryString, "tops_actions", false);
      query.AddInputParameter("@FK_Employees", inEmployeeKey);
      DataTable dataTable = query.Run();
      query.Close();
      // The unboxing requires the provider to return COUNT(*) as a 64-bit integer.
      return (long) dataTable.Rows[0][0] > 0L;
    }

    /// <summary>
    /// Matches the license type exactly. A row stored with license type 0 is only removed when 0 is
    /// passed, although GetTOPSActions returns it for every license type.
    /// </summary>
    public void RemoveAction(
      PrimaryKey inEmployeeKey,
      PrimaryKey inLicenseType,
      TOPSSupport.TOPSAction inActionCode)
    {
      string QueryString = "DELETE FROM tops_actions WHERE FK_Employees=@FK_Employees AND FK_LicenseTypes=@FK_LicenseTypes AND ActionCode=@ActionCode";
      NonQuery nonQuery = new NonQuery(this.mConnMgr, QueryString);
      nonQuery.AddInputParameter("@FK_Employees", inEmployeeKey);
      nonQuery.AddInputParameter("@FK_LicenseTypes", inLicenseType);
      nonQuery.AddInputParameter("@ActionCode", (object) (int) inActionCode);
      nonQuery.Run();
      nonQuery.Close();
    }
    #endregion

    #region User Interface methods

    public void ShowEmployeeInfo(PrimaryKey inEmployeeKey)
    {
      new TOPSEmployeeInfo(this.mConnMgr, inEmployeeKey).Show();
    }

    /// <summary>
    /// Opens the portal in the default browser through the shell, then shows the employee window
    /// when a key is given. It returns true in every case.
    /// </summary>
    public bool OpenPSBWebsiteForEmployee(PrimaryKey inKey)
    {
      Process.Start(new ProcessStartInfo("http://tops.portal.texas.gov") { UseShellExecute = true });
      if (inKey != null)
        ShowEmployeeInfo(inKey);
      return true;
    }

    #endregion

    #region Email methods

    /// <summary>
    /// Mail settings come from server values, with the given defaults when they are unset. The IMAP
    /// session is disposed when the method ends.
    /// </summary>
    public void DoTOPSChecks(IUserInterface ui, App.Logger logger)
    {
      string server = mConnMgr.GetServerValue("MAIL_SMTPServer", "mail.example", false, null);
      string username = mConnMgr.GetServerValue("MAIL_Username", "mailbox@mail.example", false, null);
      string password = mConnMgr.GetServerValue("MAIL_Password", "<MAIL_PASSWORD>", false, null);

      // Establish the IMAP connection
      using var imap = new Imap();
      imap.Connect(server);
      imap.Login(username, password);
      imap.SelectInbox();

      Query q = null;
      NonQuery nq = null;
      CheckReadyToPayEmails(imap, ui, logger, q, nq);
      CheckApplicationReadyEmails(imap, ui, logger, q, nq);
      CheckMissingItemsEmails(imap, ui, logger, q, nq);
      q?.Close();
      nq?.Close();
    }

    /// <summary>
    /// Reads the text after "Application Type: " up to the next carriage return. Only an exact
    /// match sets a license type. Example: "Application Type: Unarmed Registration\r\n" gives
    /// "Unarmed Registration" and key 19. Any other text, or a missing label, leaves lictype null.
    /// </summary>
    void GetLicenseType(XMail.IMail email, string body, ref SActionData actionData)
    {
      string TransNumLabel = @"Application Type: ";
      int labelStart = body.IndexOf(TransNumLabel);
      if (labelStart < 0)
        return;
      labelStart += TransNumLabel.Length;
      int labelEnd = body.IndexOf("\r", labelStart);
      string transNum = body.Substring(labelStart, labelEnd - labelStart);

      // Always check for a full match as a substring
      // is often also a potential (incomplete / parial) match.
      // We don;t want to detect a pre-commission as this will be the first step.
      // It doesn't mean things aren't missing...
      if (transNum.CompareTo("Armed Registration") == 0)
      {
        actionData.lictype = new PrimaryKey(20L, PrimaryKey.EOwner.eUnknown);
        return;
      }

      if (transNum.CompareTo("Unarmed Registration") == 0)
      {
        actionData.lictype = new PrimaryKey(19L, PrimaryKey.EOwner.eUnknown);
        return;
      }
    }

    #region Ready to Pay

    /// <summary>
    /// Selects messages from the state sender with this subject sent in the last four days. No
    /// per-employee handler runs, so only the tops_actions row is written.
    /// </summary>
    private void CheckReadyToPayEmails(Imap imap, IUserInterface ui, App.Logger logger, Query q, NonQuery nq)
    {
      var crit = Expression.And(
        Expression.From("donotreply@dps.texas.gov"),
        Expression.Subject("Employer or Applicant ( Ready to Pay)"),
        Expression.SentSince(DateTime.Today.AddDays(-4))
        );

      if (ui != null)
        ui.StartTask("Checking TOPS Ready-To-Pay Emails");
      if (logger != null)
        logger.StartSection();
      if (logger != null)
        logger.Log("Checking AES EMails for TOPS Ready-To-Pay");
      CheckAESEmails(imap, crit, TOPSAction.ReadyToPay, GetLicenseType, null, ui, logger, q, nq);
      if (logger != null)
        logger.StopSection();
      if (ui != null)
        ui.StopTask();
    }

    #endregion

    #region Missing Items

    /// <summary>
    /// Any of the three phrases marks the message as actionable, and each phrase adds its own
    /// checklist flag. If none is present, nothing is changed.
    /// </summary>
    void ProcessMissingItemsEmployee(PrimaryKey empkey, XMail.IMail email,
      string body)
    {
      bool complete = false;
      bool prints = body.Contains("Reason(s): Prints Required");
      if (prints)
        complete = true;
      // We automatically submit these, since that mail chain takes forever.
      bool support = body.Contains("supporting documentation");
      if (support)
        complete = true;
      bool dd214 = body.Contains("DD 214 Form");
      if (dd214)
        complete = true;

      if (complete)
      {
        // Increment from sent to pending.
        // Check Fingerprints
        // Check Support Docs
        SActionData actionData = new SActionData();
        GetLicenseType(email, body, ref actionData);
        // Without a recognised license type, no license record can be looked up, so the message
        // only produces its tops_actions row.
        if (actionData.lictype == null)
          return;
        LicenseManagerSys.EmpInfo empInfo = LicenseManagerSys.GetCurrentInfo(mConnMgr, empkey, (LicenseManagerSys.ELicenseTypeKeys) actionData.lictype.Index);
        if (empInfo == null)
          return;
        if (prints)
          empInfo.ReqChecklist |= LicenseManagerSys.EPSB50Checklist.eFingerprints;
        if (support)
          empInfo.ReqChecklist |= LicenseManagerSys.EPSB50Checklist.eSupportDocs;
        if (dd214)
          empInfo.ReqChecklist |= LicenseManagerSys.EPSB50Checklist.eDD214;       
        // A record already marked complete is moved back to pending because new items are
        // required. Other statuses keep their value.
        if (empInfo.EmpStatus == LicenseManagerSys.EEmpStatus.eComplete)
          empInfo.EmpStatus = LicenseManagerSys.EEmpStatus.ePending;

        LicenseManagerSys.Save(mConnMgr, empInfo);

        // Attaches the full email body as a note on the employee's license record.
        Notes.CreateNote(mConnMgr, body, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.eLMEmp, empInfo.LMKey);
      }
    }

    private void CheckMissingItemsEmails(Imap imap, IUserInterface ui, App.Logger logger, Query q, NonQuery nq)
    {
      var crit = Expression.And(
        Expression.From("donotreply@dps.texas.gov"),
        Expression.Subject("Individual Application Issues"),
        Expression.SentSince(DateTime.Today.AddDays(-4))
        );

      if (ui != null)
        ui.StartTask("Checking TOPS Application Issues Emails");
      if (logger != null)
        logger.StartSection();
      if (logger != null)
        logger.Log("Checking AES EMails for TOPS Application Issues");

      CheckAESEmails(imap, crit, TOPSAction.MissingItems, GetLicenseType, ProcessMissingItemsEmployee, ui, logger, q, nq);

      if (logger != null)
        logger.StopSection();
      if (ui != null)
        ui.StopTask();
    }

    #endregion

    #region Application Ready

    /// <summary>
    /// Copies the transaction number into CheckNum only when CheckNum is still empty. This means
    /// the first message seen wins and re-processing never overwrites it.
    /// </summary>
    void ProcessApplicationReadyEmployee(PrimaryKey empkey, XMail.IMail email,
      string body)
    {
      SActionData actionData = new SActionData();
      GetLicenseType(email, body, ref actionData);
      if (actionData.lictype == null)
        return;

      string TransNumLabel = @"Transaction Number: ";
      int labelStart = body.IndexOf(TransNumLabel);
      if (labelStart < 0)
        return;
      labelStart += TransNumLabel.Length;
      int labelEnd = body.IndexOf("\r", labelStart);
      string transNum = body.Substring(labelStart, labelEnd - labelStart);
      LicenseManagerSys.EmpInfo empInfo = LicenseManagerSys.GetCurrentInfo(mConnMgr, empkey, (LicenseManagerSys.ELicenseTypeKeys) actionData.lictype.Index);
      if (empInfo == null)
        return;
      if (!string.IsNullOrEmpty(empInfo.CheckNum))
        return;
      empInfo.CheckNum = transNum;
      LicenseManagerSys.Save(mConnMgr, empInfo);
    }

    private void CheckApplicationReadyEmails(Imap imap, IUserInterface ui, App.Logger logger, Query q, NonQuery nq)
    {
      
      var crit = Expression.And(
        Expression.From("donotreply@dps.texas.gov"),
        Expression.Subject("Thank you for applying"),
        Expression.SentSince(DateTime.Today.AddDays(-4))
        );

      if (ui != null)
        ui.StartTask("Checking TOPS Application Pending Emails");
      if (logger != null)
        logger.StartSection();
      if (logger != null)
        logger.Log("Checking AES EMails for TOPS Application Pending");
      // Uses the MissingItems code, so these messages also produce MissingItems rows in
      // tops_actions.
      CheckAESEmails(imap, crit, TOPSAction.MissingItems, GetLicenseType, ProcessApplicationReadyEmployee, ui, logger, q, nq);
      if (logger != null)
        logger.StopSection();
      if (ui != null)
        ui.StopTask();
    }

    #endregion

    delegate void ProcessEmail(XMail.IMail email, string body, ref SActionData actionData);
    delegate void ProcessEmployee(PrimaryKey empkey, XMail.IMail email, string body);

    /// <summary>
    /// processEmail runs once per message to parse shared data into actionData. processEmp runs
    /// once per matched employee. q and nq are created on first use and reset for each later
    /// statement.
    /// </summary>
    private void CheckAESEmails(Imap imap, ICriterion crit, TOPSSupport.TOPSAction actionCode, ProcessEmail processEmail, ProcessEmployee processEmp, IUserInterface ui, App.Logger logger, Query q, NonQuery nq)
    {
      var uids = imap.Search(crit);

      int count = 0;

      foreach (var uid in uids)
      {
        if (ui != null)
          ui.UpdateTask((double) count / uids.Count);
        count++;

        // Fetch the email by UID
        var eml = imap.GetMessageByUID(uid);
        var email = new XMail.MailBuilder().CreateFromEml(eml);

        string body = email.GetBodyAsText();

        SActionData actionData = new SActionData();
        processEmail?.Invoke(email, body, ref actionData);

        // To -> person with emails, we want the earliest.
        foreach (var toAddress in email.To)
        {
          var mb = toAddress.GetMailboxes();
          // Only the first mailbox of each To entry is looked up.
          if (mb.Count >= 1)
          {
            var mbox = mb[0];
            if (logger != null)
              logger.Log("Found email for " + mbox.Address);
            
            if (q == null)
              q = new Query(this.mConnMgr, TOPSSupport.sEmpFromEmailSQL, "emails", false);
            else
              q.Reset(TOPSSupport.sEmpFromEmailSQL);
            q.AddInputParameter("@Address", (object) mbox.Address);
            DataTable dataTable = q.Run();
            if (dataTable.Rows.Count == 0)
            {
              // This employee is unknown, trash this email so we
              // don't re-process it next time.
              imap.MoveByNumber(imap.GetMessageInfoByUID(uid).MessageNumber, "Trash");
              // Returning here ends the whole scan, so any remaining matched messages are handled
              // on a later run.
              return;
            }

            if (dataTable.Rows.Count > 1 && logger != null)
              logger.Warning("Multiple entries for " + mbox.Address);

            // A given emails might be for multiple employees.
            foreach (DataRow row in dataTable.Rows)
            {
              PrimaryKey empkey = new PrimaryKey(row, "FK_Employees");
              processEmp?.Invoke(empkey, email, body);

              // With NoAction, the handlers still run but no tops_actions row is written.
              if (actionCode != TOPSAction.NoAction)
              {
                if (nq == null)
                  nq = new NonQuery(this.mConnMgr, TOPSSupport.sUpdateActionSQL);
                else
                  nq.Reset(TOPSSupport.sUpdateActionSQL);
                nq.AddInputParameter("@FK_Employees", empkey);
                nq.AddInputParameter("@ActionCode", (object) (int) actionCode);
                nq.AddInputParameter("@Url", (object) actionData.url);
                // A missing license type is stored as key 0, which GetTOPSActions treats as
                // matching every license type.
                nq.AddInputParameter("@FK_LicenseTypes", actionData.lictype ?? new PrimaryKey(0));
                nq.AddInputParameter("@EmailDate", (object) email.Date);
                nq.Run();
              }
            }

            // Runs after all employees for this address are handled, so the message is not found
            // by the same search again.
            imap.MoveByNumber(imap.GetMessageInfoByUID(uid).MessageNumber, "Trash");
          }
        }
      }
    }

    /// <summary>
    /// Carries the values parsed from one message into every tops_actions write for that message.
    /// </summary>
    struct SActionData
    {
      public string url;
      public PrimaryKey lictype;
    }

    # region Queries

    static string sEmpFromEmailSQL = "SELECT FK_Employees FROM emails WHERE Address=@Address";
    /// <summary>
    /// REPLACE inserts the row, or first deletes an existing row that collides with it on a unique
    /// key.
    /// </summary>
    static string sUpdateActionSQL = "REPLACE tops_actions SET FK_Employees=@FK_Employees, URL=@URL, EmailDate=@EmailDate, ActionCode=@ActionCode, FK_LicenseTypes=@FK_LicenseTypes";

    #endregion
    #endregion

    #region Data structs

    /// <summary>
    /// Values are written to ActionCode as int and read back as byte, so they must stay within byte
    /// range.
    /// </summary>
    public enum TOPSAction
    {
      NoAction,
      Activate,
      ReadyToPay,
      MissingItems
    }

    /// <summary>
    /// Receives the key of the employee whose actions changed.
    /// </summary>
    public delegate void NotifyActionChangedDelegate(PrimaryKey inEmployeeKey);
    #endregion
  }
}
