/*
 * Runs an event-driven action server whose threads share the flags mStop and mPause. Start
 * launches an SMS listener, a command-line listener, an event-polling processor, a timer thread
 * and four worker threads, and Stop raises mStop, interrupts sleepers and closes sockets. The
 * processor polls actions_events for rows that are newly modified or due, skips keys already
 * waiting or active, and enqueues the rest. Dequeue moves a waiting event into the active list and
 * defers event reports while three are already active. The two event collections are guarded by
 * locks on themselves, always taken waiting-queue first.
 */
using HQ.RalleVia;
namespace HQ.ActionSys;

public partial class ActionProcessor : System.IDisposable
{
    /// <summary>
    /// Looks up the badge schedule row owned by the event, checks the trigger's two conditions, and
    /// builds a one-row TriggerResult whose fields line up with the localized column headers;
    /// returns null when the lookup does not find exactly one row or the conditions fail.
    /// </summary>
    private TriggerResult ProcessBadgeScheduleEvent(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
    {
        // The numeric event code is reinterpreted as an ETestEvents value only to get its display
        // text for the log, the UI and EventName.
        string evtStr = Tests.EventMessage((Tests.ETestEvents)(int)e.EventCode);
        logger.Debug($"{ActionSysLocalization.s_ProcBadgeSchEvt}: {evtStr}");
        ui.ShowMessage($"{ActionSysLocalization.s_ProcBadgeSchEvt}: {evtStr}");
        // prepare query
        string sqlCommand = "SELECT users.FullName, badge_schedule.Status, ApptStart, ApptEnd, BadgeCount, badge_schedule.Task, clients.Name, clients.Prefix " +
            "FROM badge_schedule " +
            "LEFT JOIN clients ON badge_schedule.Owner=clients.PK_Index " +
            "LEFT JOIN users ON testseries.FK_Examiner=users.PK_Index " +
            "WHERE badge_schedule." + PrimaryKey.WhereClause;
        // PrimaryKey.WhereClause supplies the key condition text, and AddWhereParms on the event's
        // owner key binds the matching parameters, so the two must stay paired.
        Query q = new Query(mConnMgr, sqlCommand, "badge_schedule");
        // add parameters
        e.OwnerKey.AddWhereParms(q);
        // run
        System.Data.DataTable t = q.Run();
        // The DataTable returned by Run is still read after the query is closed.
        q.Close();
        // Zero rows and several rows are treated alike: the count is logged, a generic error is
        // shown and the caller gets null.
        if (t.Rows.Count != 1)
        {
            logger.Error($"{ActionSysLocalization.s_FailedProcBadgeSch} {e.OwnerKey.Index}: count={t.Rows.Count}", null);
            ui.ShowMessage(ActionSysLocalization.s_ErrProcEvent);
            return null;
        }

        // check conditions
        if (!TriggerConditions.MeetsConditions(mConnMgr, (Tests.ETestEvents)(int)e.EventCode, e.OwnerKey, trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner, e.ForeignKey, e.ForeignOwner))
        {
            // A failed condition is not an error; the progress message from the start of the
            // method is cleared and null is returned, the same value a failed lookup gives.
            ui.ClearMessage();
            logger.Debug(ActionSysLocalization.s_CondFailed);
            return null;
        }

        // The row is read only after both the single-row check and the condition check have
        // passed.
        System.Data.DataRow r = t.Rows[0];

        // Eight headers; the Fields array built below must keep this order and length, with the
        // empty Actions column last.
        string[] columns = new string[] { ActionSysLocalization.s_ColDate, ActionSysLocalization.s_ColStart, ActionSysLocalization.s_ColEnd, ActionSysLocalization.s_ColClient, ActionSysLocalization.s_ColBadges, ActionSysLocalization.s_ColTask, ActionSysLocalization.s_ColStatus, ActionSysLocalization.s_ColActions };
        string[] fields = null;
        string fieldsStr = e.Comments;

        string eventDetails = null;
        PrimaryKey div = null;
        PrimaryKey[] divisions = null;
        int ec = (int)e.EventCode;

        // The result row is keyed by the event's owner key and owner, not by the event's own key.
        TriggerResult triggerResult =
        new TriggerResult { EventName = evtStr, EventDetails = eventDetails, Division = div, Divisions = divisions, Row = new TriggerResultRow { Key = e.OwnerKey, KeyOwner = e.Owner }, Columns = columns }; // set up trigger result
        if (fields == null)
        {
            // Date and start time both come from ApptStart. The direct casts throw if a column
            // holds DBNull; Task uses "as", so a null Task becomes null. Example: Prefix "AB" and
            // Name "Main" give "AB: Main".
            triggerResult.Row.Fields = new string[] {
                    ((System.DateTime)r["ApptStart"]).ToShortDateString(),
                    ((System.DateTime)r["ApptStart"]).ToShortTimeString(),
                    ((System.DateTime)r["ApptEnd"]).ToShortTimeString(),
                    $"{r["Prefix"]}: {r["Name"]}", ((int)r["BadgeCount"]).ToString(),
                    r["Task"] as string,
                    Tests.BadgeScheduleStatus((Tests.EBadgeScheduleStatus)(int)r["Status"]),
                    ""};
        }
        else
        {
            triggerResult.Row.Fields = fields;
        }
        // Points ActionsField at the last field; with the eight fields above that is index 7, the
        // empty Actions entry.
        triggerResult.Row.ActionsField = triggerResult.Row.Fields.Length - 1;

        ui.ClearMessage();
        logger.Debug(ActionSysLocalization.s_ProcCompleted);
        return triggerResult;
    }

    /// <summary>
    /// Created with one free slot out of a maximum of one, so at most one holder can be inside at a
    /// time.
    /// </summary>
    private System.Threading.Semaphore mScheduleAnalysisSemaphore = new(1, 1);

    /// <summary>
    /// Progress dots shown one step per idle poll in the waiting message, wrapping after the fifth.
    /// </summary>
    private readonly string[] kIndicators = new string[] { ".", "..", "...", "....", "....." };

    /// <summary>
    /// Starts at DateTime.MinValue, the earliest value a DateTime can hold.
    /// </summary>
    private System.DateTime mNextSlaveCheck = System.DateTime.MinValue;

    #region Construction
    /// <summary>
    /// Stores the shared dependencies and creates empty event collections and four empty worker
    /// slots; no thread runs until Start. The ApplicationExit hook makes a Windows Forms exit call
    /// Stop.
    /// </summary>
    public ActionProcessor(ConnMgr inConnMgr, HQ.App.Logger inLogger, IUserInterface inMainUI)
    {
        mConnMgr = inConnMgr;
        mLogger = inLogger;
        mMainUI = inMainUI;

        mWaitingEvents = new();
        mActiveEvents = new();
        mWorkers = new System.Threading.Thread[4];

        mTimerPaused = false;

        System.Windows.Forms.Application.ApplicationExit += Application_ApplicationExit;

        mMainUI.ShowMessage(ActionSysLocalization.s_NotStarted);
    }

    void Application_ApplicationExit(object sender, System.EventArgs e)
    {
        Stop();
    }
    #endregion

    #region Control
    public bool IsRunning => mRunning;
    public bool IsPaused => mPause;
    public bool IsTimerPaused => mTimerPaused;
    /// <summary>
    /// Resets the idle counter so the processor's back-off restarts at its shortest sleep, and
    /// interrupts the processor only while mProcessorWaiting shows it inside its guarded sleep, so
    /// the interrupt does not land elsewhere.
    /// </summary>
    public void Wake()
    {
        mZeroCount = 0;
        if (mProcessor != null && this.IsRunning && mProcessor.ThreadState == System.Threading.ThreadState.WaitSleepJoin && mProcessorWaiting)
        {
            mProcessor.Interrupt();
        }
    }
    /// <summary>
    /// Does nothing before Start has created the timer thread; otherwise flips the flag and
    /// interrupts the timer thread so it notices the change without waiting out its sleep.
    /// </summary>
    public void PauseTimers()
    {
        if (mTimerProcessor is null)
        {
            return;
        }

        mTimerPaused = !mTimerPaused;

        mTimerProcessor.Interrupt();
    }
    /// <summary>
    /// Toggles pause while running. Resetting mLastMod to MinValue makes the next unpaused poll
    /// match every row by modification time again, minus keys already waiting or active. Every
    /// thread is interrupted so its sleep ends and it sees the new state.
    /// </summary>
    public void Pause()
    {
        if (!this.mRunning)
        {
            return;
        }

        this.mPause = !this.mPause;

        mLastMod = System.DateTime.MinValue;

        if (mProcessor != null)
        {
            mProcessor.Interrupt();
        }

        if (mTimerProcessor != null)
        {
            mTimerProcessor.Interrupt();
        }

        foreach (System.Threading.Thread w in mWorkers)
        {
            if (w != null)
            {
                w.Interrupt();
            }
        }
    }
    /// <summary>
    /// Ignored while already running. Queues are cleared first so no events from an earlier run
    /// survive. mRunning becomes true only after every thread has been started. The processor,
    /// timer and worker bodies go through Interruptible; the SMS and CLI listeners do not.
    /// </summary>
    public virtual void Start()
    {
        if (this.mRunning)
        {
            return;
        }

        mMainUI.ShowMessage(ActionSysLocalization.s_Starting);
        mLogger.Log(ActionSysLocalization.s_Starting);

        this.mStop = false;
        this.mPause = false;

        mLastMod = System.DateTime.MinValue;

        mWaitingEvents.Clear();
        mActiveEvents.Clear();

        // email manager
        this.mEmailManager = EmailManager.Start(mConnMgr, mLogger);

        // sms manager
        this.mSMSManager = SMSManager.Start(mConnMgr, mLogger);

        mSMSClientThreads = new();
        mSMSClientSockets = new();
        mSMSProcessor = new System.Threading.Thread(RunSMS);
        mSMSProcessor.Name = "SMSProcessor";
        mSMSProcessor.Start();

        mClientThreads = new();
        mClientSockets = new();
        mCLIProcessor = new System.Threading.Thread(RunCLI);
        mCLIProcessor.Start();

        // start event processor
        mProcessor = new System.Threading.Thread(() => Interruptible(RunProcessor));
        mProcessor.Name = "Processor";
        mProcessor.Start();

        // start timers
        mTimerProcessor = new System.Threading.Thread(() => Interruptible(RunTimers));
        mTimerProcessor.Name = "Timers";
        mTimerProcessor.Start();

        // start worker threads
        for (int i = 0; i < 4; i++)
        {
            // Each worker gets a numbered name such as "Worker 2", which the thread loggers can
            // use.
            mWorkers[i] = new System.Threading.Thread(() => Interruptible(RunWorker));
            mWorkers[i].Name = $"Worker {i}";
            mWorkers[i].Start();
        }

        this.mRunning = true;
        mLogger.Log(ActionSysLocalization.s_ThreadsStarted);
        mMainUI.ShowMessage("Ready");
    }
    /// <summary>
    /// Sets mStop and interrupts the processor, which ends its loop and stops the timer and worker
    /// threads through DoStopAll. Closing the listening sockets makes their blocked Accept calls
    /// throw, which ends both listener loops. Closing each tracked command-line client ends its
    /// receive loop.
    /// </summary>
    public virtual void Stop()
    {
        if (!this.mRunning)
        {
            return;
        }

        mMainUI.ShowMessage(ActionSysLocalization.s_Stopping);
        mLogger.Log(ActionSysLocalization.s_Stopping);

        this.mStop = true;

        if (mProcessor != null)
        {
            mProcessor.Interrupt();
        }

        if (mSMSProcessor != null)
        {
            mSMSProcessor.Interrupt();
        }

        // Close errors are ignored so that one failed close does not skip the remaining shutdown
        // steps.
        try
        {
            if (mServerSocket != null)
            {
                mServerSocket.Close();
            }
        }
        catch { }
        try
        {
            mSMSServerSocket?.Close();
        }
        catch { }
        foreach (System.Net.Sockets.Socket client in mClientSockets)
        {
            try
            {
                client.Close();
            }
            catch { }
        }

        // The mail and SMS managers are stopped after the sockets, and mRunning is cleared last.
        this.mEmailManager.Stop();
        this.mSMSManager.Stop();

        this.mRunning = false;
    }
    #endregion
    #region CLI
    /// <summary>
    /// Reads the port from the "AES Server Port" setting, defaulting to "1501"; a bad number or a
    /// bind failure is logged and ends this thread with no listener. Each accepted client runs on
    /// its own thread and is recorded in the tracking lists, from which its handler removes it when
    /// done.
    /// </summary>
    private void RunCLI()
    {
        try
        {
            string strPort = mConnMgr.GetServerValue("AES Server Port", "1501", false);

            mServerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.IP);
            System.Net.EndPoint point = new System.Net.IPEndPoint(System.Net.IPAddress.Any, int.Parse(strPort));
            mServerSocket.Bind(point);
            mServerSocket.Listen(10);
        }
        catch (System.Exception e)
        {
            mLogger.Error(e, ActionSysLocalization.s_CLIStartError);
            return;
        }

        while (!mStop)
        {
            try
            {
                System.Net.Sockets.Socket client = mServerSocket.Accept();
                if (client != null)
                {
                    System.Threading.Thread processor = new System.Threading.Thread(ProcessCLIConnection);
                    mClientThreads.Add(processor);
                    mClientSockets.Add(client);
                    processor.Start(client);
                }
            }
            catch (System.Exception e)
            {
                // Once mStop is set, the exception from Accept on the closed socket is expected
                // and not logged.
                if (!mStop)
                {
                    mLogger.Error(e, ActionSysLocalization.s_CLIError);
                }
            }
        }

        try
        {
            mServerSocket.Close();
        }
        catch { }

        mServerSocket = null;
    }
    /// <summary>
    /// Same accept loop as RunCLI, but the port comes from "AES SMS Port" (default "3000") and each
    /// connection runs ProcessSMSMessage.
    /// </summary>
    private void RunSMS()
    {
        try
        {
            string strPort = mConnMgr.GetServerValue("AES SMS Port", "3000", false);

            mLogger.Log($"{ActionSysLocalization.s_SMSStarting} {strPort}");

            mSMSServerSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.IP);
            System.Net.EndPoint point = new System.Net.IPEndPoint(System.Net.IPAddress.Any, int.Parse(strPort));
            mSMSServerSocket.Bind(point);
            mSMSServerSocket.Listen(10);
        }
        catch (System.Exception e)
        {
            mLogger.Error(e, ActionSysLocalization.s_SMSFailedToStart);
            return;
        }

        while (!mStop)
        {
            try
            {
                System.Net.Sockets.Socket client = mSMSServerSocket.Accept();
                if (client != null)
                {
                    System.Threading.Thread processor = new System.Threading.Thread(ProcessSMSMessage);
                    mSMSClientThreads.Add(processor);
                    mSMSClientSockets.Add(client);
                    processor.Start(client);
                }
            }
            catch (System.Exception e)
            {
                if (!mStop)
                {
                    mLogger.Error(e, ActionSysLocalization.s_SMSRunError);
                }
            }
        }

        try
        {
            mSMSServerSocket.Close();
        }
        catch { }

        mSMSServerSocket = null;
    }

    /// <summary>
    /// Reads one chunk of up to 10000 bytes and hands it to the SMS manager, first decoded as UTF-8
    /// and then as ASCII. A receive returning 0 costs one of two tries with a 100 ms pause; the
    /// first non-empty read ends the loop. Example: 0 bytes, a pause, then 512 bytes gives a
    /// 512-byte message.
    /// </summary>
    private void ProcessSMSMessage(object o)
    {
        System.Net.Sockets.Socket client = (System.Net.Sockets.Socket)o;

        const int iMessageMaxLength = 10000;
        byte[] message = new byte[iMessageMaxLength];
        string tmp = null;
        mLogger.Log($"{ActionSysLocalization.s_SMSNewMsg} {client.RemoteEndPoint}");
        bool dataSent = false;
        try
        {
            int messageLength = 0;
            int msgRetryCount = 2;
            while (msgRetryCount > 0)
            {
                int returnVal = client.Receive(message, messageLength, iMessageMaxLength - messageLength, System.Net.Sockets.SocketFlags.None);
                if (returnVal == 0)
                {
                    msgRetryCount--;
                    System.Threading.Thread.Sleep(100);
                }
                else
                {
                    msgRetryCount = 0;
                    messageLength += returnVal;
                }
            }
            // An empty decoded string counts as handled; the ASCII decoding is tried only when
            // ProcessSMS rejected the UTF-8 text.
            if (messageLength > 0)
            {
                mLogger.Debug("  SMS: trying UTF8");
                tmp = System.Text.Encoding.UTF8.GetString(message, 0, messageLength);
                if (tmp is null || tmp.Length == 0 || mSMSManager.ProcessSMS(tmp))
                {
                    dataSent = true;
                }
                if (!dataSent)
                {
                    mLogger.Debug("  SMS: trying ASCII");
                    tmp = System.Text.Encoding.ASCII.GetString(message, 0, messageLength);
                    if (tmp is null || tmp.Length == 0 || mSMSManager.ProcessSMS(tmp))
                    {
                        dataSent = true;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Errors are logged only at debug level, and not at all once the text was accepted or
            // the server is stopping.
            if (!dataSent && !mStop)
            {
                mLogger.Debug(e, $"{ActionSysLocalization.s_SMSError}\r\n\r\nCMD: {tmp}\r\n\r\n");
            }
        }

        // The sender always gets a small HTTP 200 JSON reply, whether or not the message was
        // processed, followed by a one-second pause and a shutdown; any send error is ignored and
        // the socket is closed in finally.
        try
        {
            string strData = "{res:'OK'}";

            byte[] bcontent = System.Text.Encoding.UTF8.GetBytes(strData);
            // Content-Length counts the UTF-8 bytes of the body.
            string content = $"HTTP/1.1 200 OK\r\nContent-Type: application/json; charset=UTF-8\r\nContent-Length: {bcontent.Length}\r\nDate:{System.DateTime.UtcNow}\r\nServer: AEMonitor\r\n\r\n{strData}";

            byte[] notsent = System.Text.Encoding.UTF8.GetBytes(content);
            System.Net.Sockets.SocketError ret = System.Net.Sockets.SocketError.NotSocket;
            client.Send(notsent, 0, notsent.Length, System.Net.Sockets.SocketFlags.None, out ret);
            System.Threading.Thread.Sleep(1000);
            client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
        }
        catch
        { }
        finally
        {
            client.Close();
        }

        // Removes this connection's thread and socket from the lists RunSMS added them to.
        mSMSClientThreads.Remove(System.Threading.Thread.CurrentThread);
        mSMSClientSockets.Remove(client);
        mLogger.Log(ActionSysLocalization.s_ConnectionClosed);
    }

    /// <summary>
    /// Appends CRLF, encodes as ASCII and swallows any send failure, so a vanished client does not
    /// break command handling.
    /// </summary>
    private void Send(System.Net.Sockets.Socket client, string msg)
    {
        try
        {
            string s = $"{msg}\r\n";
            byte[] data = System.Text.Encoding.ASCII.GetBytes(s);
            client.Send(data);
        }
        catch { }
    }
    /// <summary>
    /// Each receive of up to 1000 bytes is split on carriage returns and each piece is trimmed,
    /// which also drops line feeds. Example: "WAKE\r\nQUIT\r\n" yields "WAKE", "QUIT" and an empty
    /// piece that is skipped. A command split across two receives arrives as two fragments. The
    /// loop ends on exit commands, peer close or mStop.
    /// </summary>
    private void ProcessCLIConnection(object o)
    {
        System.Net.Sockets.Socket client = (System.Net.Sockets.Socket)o;

        byte[] message = new byte[1000];
        char[] delimeters = { '\r' };

        mLogger.Log($"{ActionSysLocalization.s_CLINewConnection} {client.RemoteEndPoint}");
        bool exit = false;
        try
        {
            while (!mStop && !exit)
            {
                int returnVal = client.Receive(message);

                if (returnVal == 0)
                {
                    break;
                }

                string buf = System.Text.Encoding.ASCII.GetString(message, 0, returnVal);
                string[] lines = buf.Split(delimeters);
                foreach (string line in lines)
                {
                    string cmd = line.Trim();
                    if (cmd.Length == 0)
                    {
                        continue;
                    }

                    if (ProcessCommand(client, cmd))
                    {
                        exit = true;
                        break;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            if (!exit && !mStop)
            {
                mLogger.Error(e, ActionSysLocalization.s_CLIRunError);
            }
        }
        try
        {
            client.Close();
        }
        catch { }
        mClientThreads.Remove(System.Threading.Thread.CurrentThread);
        mClientSockets.Remove(client);
        mLogger.Log(ActionSysLocalization.s_ConnectionClosed);
    }
    /// <summary>
    /// Only the first space-separated word matters, compared in upper case, so "wake now" acts as
    /// WAKE. Returns true only for EXIT, QUIT or BYE, which makes the caller close the connection.
    /// </summary>
    private bool ProcessCommand(System.Net.Sockets.Socket client, string cmd)
    {
        bool ret = false;
        char[] delimeters = { ' ' };
        string[] parts = cmd.Split(delimeters);
        if (parts.Length == 0)
        {
            return false;
        }
        string keyword = parts[0].ToUpper();

        mLogger.Debug($"{ActionSysLocalization.s_CLIReceivedCmd}: '{cmd}'");
        if (keyword.CompareTo("WAKE") == 0)
        {
            Wake();
            mLogger.Log($"CLI: WAKE {ActionSysLocalization.s_Processed}", null);
            Send(client, "Done");
        }
        else if (keyword.CompareTo("STATUS") == 0)
        {
            mLogger.Log($"CLI: STATUS {ActionSysLocalization.s_Processed}", null);
            Send(client, "Not Supported");
        }
        else if (keyword.CompareTo("EXIT") == 0 || keyword.CompareTo("QUIT") == 0 || keyword.CompareTo("BYE") == 0)
        {
            ret = true;
            mLogger.Log($"CLI: EXIT {ActionSysLocalization.s_Processed}", null);
            Send(client, "bye");
        }
        else
        {
            if (keyword.CompareTo("\r") != 0 && keyword.CompareTo("\n") != 0 && keyword.CompareTo("\r\n") != 0)
            {
                mLogger.Log($"CLI: {ActionSysLocalization.s_CLIUnknownCmd}: {keyword}", null);
                Send(client, "Unknown command");
            }
        }
        return ret;
    }
    #endregion




    #region Run Processes
    /// <summary>
    /// Stop and DoStopAll interrupt the server's threads to cut their sleeps short. A thread busy
    /// elsewhere at that moment gets the interrupt at its next lock, join or log line outside the
    /// guarded sleeps (often in its closing lines); that ends the thread, not the whole process.
    /// </summary>
    private static void Interruptible(System.Action inRun)
    {
        try
        {
            inRun();
        }
        catch (System.Threading.ThreadInterruptedException)
        {
        }
    }

    /// <summary>
    /// Runs on the processor thread after its loop. The timer and each worker are interrupted and
    /// waited for up to 10 seconds apiece, so this can take up to 50 seconds before their
    /// references are cleared.
    /// </summary>
    private void DoStopAll()
    {
        // stop timer thread
        if (mTimerProcessor is not null)
        {
            mTimerProcessor.Interrupt();
            mTimerProcessor.Join(10000);
            mTimerProcessor = null;
        }

        // stop worker
        for (int i = 0; i < 4; i++)
        {
            if (mWorkers[i] is not null)
            {
                mWorkers[i].Interrupt();
                mWorkers[i].Join(10000);
                mWorkers[i] = null;
            }
        }

        // stop processor
        mProcessor = null;
    }

    /// <summary>
    /// The outer loop re-enters the polling loop after any exception escapes it, logging the error
    /// and any inner exception, so one failed query does not stop processing. Only mStop ends it,
    /// and then DoStopAll stops the other threads.
    /// </summary>
    public void RunProcessor()
    {
        HQ.App.Logger logger = mLogger.GetThreadLogger(System.Threading.Thread.CurrentThread.Name);
        logger.Log(ActionSysLocalization.s_ProcStarting);
        IUserInterface ui = this.mMainUI;
        ui.ShowMessage(ActionSysLocalization.s_ProcReady);
        while (!mStop)
        {
            try
            {
                RunProcessor(ui, logger);
            }
            catch (System.Exception e)
            {
                logger.Error(e, ActionSysLocalization.s_ProcRunError);
                if (e.InnerException is not null)
                {
                    logger.Error(e.InnerException, "Inner Exception");
                }
            }
        }

        DoStopAll();

        logger.Log(ActionSysLocalization.s_ProcStopped);
        logger.Close();
        ui.ShowMessage(ActionSysLocalization.s_ProcStopped);
    }

    /// <summary>
    /// mZeroCount counts consecutive empty polls and drives the back-off; lastEvtKey remembers the
    /// key of the row that last moved mLastMod forward.
    /// </summary>
    private void RunProcessor(IUserInterface ui, HQ.App.Logger logger)
    {
        Query evtQ = null;
        mZeroCount = 0;
        int indicatori = 0;
        long lastEvtKey = 0L;
        // prep query
        string query = "SELECT actions_events.*, users.FullName AS UserName FROM actions_events " +
            "LEFT JOIN users ON actions_events.PK_User=users.PK_Index WHERE actions_events.PK_Modified>@LastMod " +
            " OR (actions_events.PK_Modified=@LastMod AND actions_events.PK_Index <> @lastEvtKey) " +
            " OR FireTime<=@Now";
        string notInQ = " AND actions_events.PK_Index NOT IN {KEYS}";
        // The localized texts hold a literal backslash-r-backslash-n, which is turned into a real
        // line break.
        string pausedMsg = ActionSysLocalization.s_ProcMessagePaused.Replace("\\r\\n", "\r\n");
        string jammedMsg = ActionSysLocalization.s_ProcMessageNormal.Replace("\\r\\n", "\r\n");
        string workingMsg = ActionSysLocalization.s_ProcMessageWaiting.Replace("\\r\\n", "\r\n");

        while (!mStop)
        {
            // While paused, the status refreshes once a minute; Pause's interrupt cuts the sleep
            // short, and the empty catch absorbs it.
            if (this.mPause)
            {
                try
                {
                    mZeroCount = 0;
                    ui.ShowMessage(string.Format(pausedMsg, mWaitingEvents.Count, mEventsProcessed, mNotificationsSent, logger.Errors > 0 ? $"   {ActionSysLocalization.s_Errors}: {logger.Errors}" : "", mEmailManager.QueuedMessageCount));
                    System.Threading.Thread.Sleep(1000 * 60); // every minute
                }
                catch { }
            }
            else
            {
                // get events in need of processing
                string Q = "";
                bool first = true;
                // Collects the keys of waiting and active events under each lock in turn. Example:
                // waiting 12 and 15, active 20 appends " AND actions_events.PK_Index NOT IN
                // (12,15,20)".
                lock (mWaitingEvents)
                {
                    foreach (Event e in mWaitingEvents)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            Q += ",";
                        }
                        Q += e.Key.Index;
                    }
                }
                lock (mActiveEvents)
                {
                    foreach (Event e in mActiveEvents)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            Q += ",";
                        }
                        Q += e.Key.Index;
                    }
                }
                string q = query;
                if (Q.Length > 0)
                {
                    q += notInQ.Replace("{KEYS}", $"({Q})");
                }
                // The query object is reused through Reset while it exists; it is rebuilt after a
                // long sleep has closed it.
                if (evtQ is null)
                {
                    evtQ = new(mConnMgr, q, "actions_events");
                }
                else
                {
                    evtQ.Reset(q);
                }
                evtQ.AddInputParameter("@LastMod", mLastMod);
                evtQ.AddInputParameter("@lastEvtKey", lastEvtKey);
                evtQ.AddInputParameter("@Now", System.DateTime.Now);
                System.Data.DataTable t = evtQ.Run();
                // Snapshot of the waiting count, used for the display and the sleep cap below.
                int evtCt = mWaitingEvents.Count;
                double sleepSeconds;
                // Back-off for empty polls. At weekends: 10 s for the first ten, 60 s for the next
                // ten, then 300 s. On weekdays it climbs 0.05, 0.5, 1, 5, 20 and 60 s, then 120 s
                // from 08:00 and 300 s before. Example: a weekday at 10:00 with mZeroCount 45
                // sleeps 20 s.
                if (t.Rows.Count == 0)
                {
                    sleepSeconds = 1;
                    if (System.DateTime.Now.DayOfWeek == System.DayOfWeek.Sunday || System.DateTime.Now.DayOfWeek == System.DayOfWeek.Saturday)
                    {
                        if (mZeroCount < 10) { sleepSeconds = 10; }
                        else if (mZeroCount < 20) { sleepSeconds = 60; }
                        else
                        {
                            if (mZeroCount == 20)
                            {
                                logger.Debug("Starting max sleep cycle due to no events");
                            }
                            sleepSeconds = 300;
                        }
                    }
                    else
                    {
                        if (mZeroCount < 10) { sleepSeconds = 0.05; }
                        else if (mZeroCount < 20) { sleepSeconds = 0.5; }
                        else if (mZeroCount < 30) { sleepSeconds = 1; }
                        else if (mZeroCount < 40) { sleepSeconds = 5; }
                        else if (mZeroCount < 100) { sleepSeconds = 20; }
                        else if (mZeroCount < 150) { sleepSeconds = 60; }
                        else if (System.DateTime.Now.Hour >= 8) { sleepSeconds = 120; }
                        else { sleepSeconds = 300; }
                    }

                    // While events are still waiting, no idle sleep is longer than 10 seconds.
                    if (sleepSeconds > 10 && evtCt > 0) { sleepSeconds = 10; }
                    // Before a sleep of 300 seconds or more, the query is closed and dropped, so a
                    // new one is built on the next pass.
                    if (sleepSeconds >= 300)
                    {
                        if (evtQ is not null)
                        {
                            evtQ.Close();
                        }
                        evtQ = null;
                    }

                    // The indicator index advances each idle poll and wraps to 0 after the fifth
                    // entry.
                    ui.ShowMessage(string.Format(workingMsg, evtCt, mEventsProcessed, mNotificationsSent, logger.Errors > 0 ? $"   {ActionSysLocalization.s_Errors}: {logger.Errors}" : "", mEmailManager.QueuedMessageCount, sleepSeconds, kIndicators[indicatori++]));
                    if (indicatori >= kIndicators.Length)
                    {
                        indicatori = 0;
                    }

                    // Every sleep chosen above is at least 0.05 s, so this sleep always runs;
                    // mProcessorWaiting marks the window in which Wake may interrupt it.
                    if (sleepSeconds > 0.005)
                    {
                        try
                        {
                            mProcessorWaiting = true;
                            System.Threading.Thread.Sleep((int)(sleepSeconds * 1000));
                        }
                        catch { }
                    }
                    mProcessorWaiting = false;
                    ui.ClearMessage();
                    mZeroCount++; // we've done nothing toward sleep count
                }
                else
                {
                    // Events found, so the idle counter resets and the busy message is shown.
                    mZeroCount = 0;
                    ui.ShowMessage(string.Format(jammedMsg, evtCt, mEventsProcessed, mNotificationsSent, logger.Errors > 0 ? $"   {ActionSysLocalization.s_Errors}: {logger.Errors}" : "", mEmailManager.QueuedMessageCount));
                    logger.Debug($"Found events: {t.Rows.Count}");
                    foreach (System.Data.DataRow r in t.Rows)
                    {
                        Event evt = new(r);
                        // mLastMod only moves forward. Example: rows stamped 10:00:01 (key 7) and
                        // 10:00:03 (key 9) leave mLastMod at 10:00:03 and lastEvtKey at 9.
                        System.DateTime mod = (System.DateTime)r["PK_Modified"];
                        if (this.mLastMod < mod)
                        {
                            mLastMod = mod;
                            lastEvtKey = evt.Key.Index;
                        }

                        // Rows not yet due are skipped but have still advanced mLastMod; the
                        // FireTime<=@Now condition brings them back once due.
                        if (evt.FireTime.HasValue && evt.FireTime.Value > System.DateTime.Now)
                        {
                            continue;
                        }

                        // Enqueue skips any event whose key is already waiting or active.
                        Enqueue(evt);
                    }
                    // Short 100 ms pause between busy polls, which Wake can cut short.
                    try
                    {
                        mProcessorWaiting = true;
                        System.Threading.Thread.Sleep(100);
                    }
                    catch { }
                    mProcessorWaiting = false;
                    ui.ClearMessage();
                }
            }
        }
        try
        {
            evtQ?.Close();
        }
        catch { }
    }
    /// <summary>
    /// Under the waiting-queue lock, checks that the key is neither waiting nor active and then
    /// queues the event; the nested lock taken by IsActiveEvent is fine because Monitor locks are
    /// re-entrant. Returns true only when queued.
    /// </summary>
    protected bool Enqueue(Event inEvent)
    {
        lock (mWaitingEvents)
        {
            try
            {
                if (!IsActiveEvent(inEvent))
                {
                    mWaitingEvents.Enqueue(inEvent);
                    mLogger.Debug($"{ActionSysLocalization.s_EnqueuedEvent} {inEvent.Key.Index}");
                    return true;
                }
            }
            catch (System.Exception e)
            {
                mLogger.Error(e, ActionSysLocalization.s_EnqueuedEventError);
            }
        }
        return false;
    }
    /// <summary>
    /// Matches by Key using ==, first in the waiting queue and then in the active list, taking each
    /// lock in turn.
    /// </summary>
    protected bool IsActiveEvent(Event inEvent)
    {
        lock (mWaitingEvents)
        {
            foreach (Event e in mWaitingEvents)
            {
                if (e.Key == inEvent.Key)
                {
                    return true;
                }
            }
        }

        lock (mActiveEvents)
        {
            foreach (Event e in mActiveEvents)
            {
                if (e.Key == inEvent.Key)
                {
                    return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Add errors are logged rather than thrown, so Dequeue still returns the event.
    /// </summary>
    protected void ActiveEvent(Event inEvent)
    {
        lock (mActiveEvents)
        {
            try
            {
                mActiveEvents.Add(inEvent);
            }
            catch (System.Exception e)
            {
                mLogger.Error(e, ActionSysLocalization.s_ActiveEventError);
            }
        }
    }
    /// <summary>
    /// Counts active events with the given owner under the active-list lock.
    /// </summary>
    protected int CountActiveEvents(PrimaryKey.EOwner inOwner)
    {
        int ret = 0;
        lock (mActiveEvents)
        {
            foreach (Event e in mActiveEvents)
            {
                if (e.Owner == inOwner)
                {
                    ret++;
                }
            }
        }

        return ret;
    }
    /// <summary>
    /// Removes the given event instance under the active-list lock, ending its exclusion from
    /// polling.
    /// </summary>
    protected void EventNoLongerActive(Event inEvent)
    {
        lock (mActiveEvents)
        {
            mActiveEvents.Remove(inEvent);
        }
    }
    /// <summary>
    /// Returns null when the queue is empty, when an event report is deferred, or on error.
    /// Otherwise the event is recorded as active before being returned. The waiting-queue lock is
    /// held while the active-list lock is taken, the same order Enqueue uses.
    /// </summary>
    protected Event Dequeue()
    {
        lock (mWaitingEvents)
        {
            try
            {
                if (mWaitingEvents.Count == 0)
                {
                    return null;
                }

                Event ret = mWaitingEvents.Dequeue();
                // With three or more event reports already active, this one gets FireTime set five
                // minutes ahead and is passed to Complete with a NullUserInterface instead of
                // being returned.
                if (ret.Owner == PrimaryKey.EOwner.eEventReport)
                {
                    try
                    {
                        int count = CountActiveEvents(PrimaryKey.EOwner.eEventReport);
                        if (count >= 3)
                        {
                            mLogger.Debug(ActionSysLocalization.s_Requeued);
                            ret.FireTime = System.DateTime.Now.AddMinutes(5);
                            Complete(new NullUserInterface(), ret, mLogger);
                            return null;
                        }
                    }
                    catch (System.Exception e)
                    {
                        // If counting or deferring throws, the error is logged and the event still
                        // proceeds as active.
                        mLogger.Error(e, ActionSysLocalization.s_RescheduleError);
                    }
                }

                this.ActiveEvent(ret);
                return ret;
            }
            catch (System.Exception e)
            {
                mLogger.Error(e, ActionSysLocalization.s_DequeueError);
                return null;
            }
        }
    }
    #endregion
}
