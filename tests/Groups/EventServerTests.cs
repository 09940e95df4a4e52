/*
 * Runs the event server end to end against the shared test database and checks what it does over
 * the network and in the tables. Helpers first build the inputs the way the forms would: a trigger
 * saved in Define Trigger, a notification action for the session's user, optional trigger options,
 * a user address with the receive-events permission, and division ticks on an action. Each test
 * then writes its rows and queued events before calling WithServer. WithServer points the server's
 * settings at loopback listeners, starts an ActionProcessor (timers paused unless asked for),
 * collects its threads and runs the test's work. The work usually sends WAKE to the command port
 * and polls the SMTP listener or a table until a deadline; assertions follow once the server is
 * stopped and its settings restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ.ActionSys;
using Xunit;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// J186, J188, J189, J194 (and J190, J195 below): a trigger and its e-mail action made in Define Trigger and Define
    /// Action, a phantom added to a group, and the event server (ActionProcessor, as the AES runs
    /// it) answering its command port, processing the event and mailing the user through an SMTP
    /// listener on this machine. Every host the server may call is pointed at this machine.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class EventServerTests
    {
        /// <summary>
        /// Shared database fixture for the collection; every test and every server instance takes
        /// its own admin session from it.
        /// </summary>
        private readonly TestDatabase mDb;

        /// <summary>
        /// xUnit hands in the collection fixture named by the class attribute.
        /// </summary>
        public EventServerTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Opens a loopback connection to the server's command port, sends one command and returns
        /// the first line of the answer. ReadLine gives null if the server closes the connection
        /// without writing a line.
        /// </summary>
        private static string Command(int inPort, string inCommand)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", inPort))
            {
                NetworkStream stream = client.GetStream();
                // With no answer within ten seconds the read throws an IOException, so a silent
                // server fails the test instead of hanging it.
                stream.ReadTimeout = 10000;
                // Commands are ASCII and ended with CRLF.
                byte[] bytes = Encoding.ASCII.GetBytes(inCommand + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
                // Only the first reply line is read; leaving the using block closes the
                // connection.
                return new StreamReader(stream, Encoding.ASCII).ReadLine();
            }
        }

        /// <summary>
        /// DefineTrigger with its options list in reach, as Options' EditTriggerOptions edits it.
        /// </summary>
        private sealed class TriggerWindow : DefineTrigger
        {
            /// <summary>
            /// Passes everything through to DefineTrigger; the category, event number and owner
            /// decide which kind of trigger the window defines.
            /// </summary>
            public TriggerWindow(ConnMgr inConnMgr, ActionSys.ActionSys.ECategories inCategory, uint inEvent, PrimaryKey.EOwner inOwner)
                : base(inConnMgr, inCategory, inEvent, inOwner)
            {
            }

            /// <summary>
            /// Options: in EditTriggerOptions the user types inText into the option inID, Save.
            /// </summary>
            public void SetOptions(Dictionary<int, string> inTexts)
            {
                // The dialog is built on the window's own mOptions list; the trigger's Save button
                // is pressed afterwards by DefineTriggerWithMail, after SetOptions returns.
                using (EditTriggerOptions edit = new EditTriggerOptions(mOptions))
                {
                    edit.Show();
                    // Each key is an option ID. Its Name is looked up in mOptions and matched
                    // against the l_Name label of the EditTriggerValue rows. An ID missing from
                    // mOptions, or a name with no row, makes First throw
                    // InvalidOperationException.
                    foreach (KeyValuePair<int, string> kv in inTexts)
                    {
                        string name = mOptions.First(o => o.ID == kv.Key).Name;
                        // Find searches all child controls; the rows are taken from the controls
                        // directly inside the p_Options panel.
                        EditTriggerValue row = edit.Controls.Find("p_Options", true)[0].Controls.OfType<EditTriggerValue>()
                            .First(v => GroupsData.Find<Label>(v, "l_Name").Text == name);
                        GroupsData.Find<TextBox>(row, "t_Value").Text = kv.Value;
                    }
                    // Saving the dialog ends the option editing before the trigger window itself
                    // is saved.
                    GroupsData.Find<Button>(edit, "b_Save").PerformClick();
                }
            }
        }

        /// <summary>
        /// The short form used by the phantom test: a general-category "phantom added to group"
        /// trigger owned by a group member, with no options. Internal so other test classes can
        /// reuse it.
        /// </summary>
        internal static PrimaryKey DefineTriggerWithMail(ConnMgr inConnMgr, string inName)
        {
            return DefineTriggerWithMail(inConnMgr, inName, ActionSys.ActionSys.ECategories.eGeneral,
                (uint)ActionSys.ActionSys.EGeneralEvents.ePhantomAddedToGroup, PrimaryKey.EOwner.eGroupMember, null);
        }

        /// <summary>
        /// Saves a trigger through the trigger window, reads its key back by name, then adds a
        /// notification action for the session's user through DefineAction. The name has to be new,
        /// since the key lookup returns the first row with that TriggerName; callers add a random
        /// tag for this reason.
        /// </summary>
        private static PrimaryKey DefineTriggerWithMail(ConnMgr inConnMgr, string inName, ActionSys.ActionSys.ECategories inCategory,
            uint inEvent, PrimaryKey.EOwner inOwner, Action<TriggerWindow> inOptions)
        {
            using (TriggerWindow trigger = new TriggerWindow(inConnMgr, inCategory, inEvent, inOwner))
            {
                trigger.Show();
                GroupsData.Find<TextBox>(trigger, "t_Name").Text = inName;
                // Runs between setting the name and pressing Save, so any option values typed here
                // are saved together with the trigger.
                inOptions?.Invoke(trigger);
                GroupsData.Find<Button>(trigger, "b_Save").PerformClick();
            }
            // [0] throws if the save wrote no row under this name.
            PrimaryKey key = new PrimaryKey(GroupsData.Rows(inConnMgr, "SELECT PK_Index FROM actions_triggers WHERE TriggerName=@N", "@N", inName)[0]);

            // Built with only the trigger key, the form adds a new action to that trigger rather
            // than editing an existing one.
            using (DefineAction action = new DefineAction(inConnMgr, key))
            {
                action.Show();
                GroupsData.Find<TextBox>(action, "t_Name").Text = "Mail admin";
                ComboBox actions = GroupsData.Find<ComboBox>(action, "cb_Action");
                // The item is matched on its eActions value, not on its display text.
                actions.SelectedItem = actions.Items.Cast<PKListItem<ActionSys.ActionSys.eActions>>().First(i => i.Data == ActionSys.ActionSys.eActions.eNotification);
                CheckedListBox users = GroupsData.Find<CheckedListBox>(action, "clb_Users");
                // Ticks every listed user whose key equals the session's user key; when the user
                // is not in the list, nothing is ticked and the action has no recipient.
                for (int i = 0; i < users.Items.Count; i++)
                {
                    if (((PKListItem)users.Items[i]).Key == inConnMgr.UserKey)
                    {
                        users.SetItemChecked(i, true);
                    }
                }
                GroupsData.Find<Button>(action, "b_Save").PerformClick();
            }
            // Returns the trigger's key, not the action's; ForTheUsersDivision looks the action up
            // again from it.
            return key;
        }

        /// <summary>
        /// The event server with its timers paused from the start (PauseTimers before Start finds
        /// no timer thread yet and does nothing).
        /// </summary>
        private sealed class TimersPaused : ActionProcessor
        {
            /// <summary>
            /// Same logger and user interface as the default server. The flag is set in the
            /// constructor, so it is already true when Start runs.
            /// </summary>
            public TimersPaused(ConnMgr inConnMgr) : base(inConnMgr, new App.TraceLogger(), new RalleVia.NullUserInterface())
            {
                mTimerPaused = true;
            }
        }

        /// <summary>
        /// Stops the server as the AES does (Stop; its processor then stops the timers and workers)
        /// and waits for all its threads to end, so none runs on into the next test.
        /// </summary>
        private static void StopAndWait(ActionProcessor inProcessor, List<Thread> inThreads)
        {
            // Stop comes first; then each collected thread is joined against one shared 90-second
            // deadline.
            inProcessor.Stop();
            // A single deadline covers all threads together: if the first join uses 85 seconds,
            // the remaining threads share the last 5.
            DateTime end = DateTime.Now.AddSeconds(90);
            foreach (Thread t in inThreads)
            {
                TimeSpan left = end - DateTime.Now;
                // Join throws ArgumentOutOfRangeException for a negative timeout, so once the
                // deadline has passed the remaining joins get zero and only check whether the
                // thread has ended.
                t.Join(left > TimeSpan.Zero ? left : TimeSpan.Zero);
            }
        }

        /// <summary>
        /// The event server as the AES runs it, with every host it may call pointed at this
        /// machine and mail going to inSmtp; inWork runs while it is up (command port, SMS port).
        /// </summary>
        private void WithServer(ConnMgr inConnMgr, SmtpListener inSmtp, Action<int, int> inWork, bool inTimers = false,
            Dictionary<string, string> inValues = null)
        {
            // Two free ports, one for the command listener and one for the SMS listener; both are
            // written into the server values below, so the server binds to them.
            int cliPort = GroupsData.FreePort();
            int smsPort = GroupsData.FreePort();
            // Target for every HTTP host the server may call, so those calls go to this machine
            // and fail there instead of reaching an outside service.
            const string nowhere = "http://127.0.0.1:9/";
            // Defaults for one run: mail goes to the SMTP listener, the server's listening ports
            // are the two chosen above, and every other host, FTP file and controller address is
            // on this machine.
            Dictionary<string, string> values = new Dictionary<string, string>
            {
                { "MAIL_SMTPServer", "127.0.0.1" }, { "MAIL_SMTPPort", inSmtp.Port.ToString() },
                { "MAIL_Username", "aes@hq.test" }, { "MAIL_Password", "local" },
                { "AES Server Port", cliPort.ToString() }, { "AES SMS Port", smsPort.ToString() },
                { "MAIL_SMTPServer_HP", "127.0.0.1" }, { "EyeDetect_URL", nowhere + "eyedetect?{0}{1}" },
                { "VerifEye_URL", nowhere }, { "SMS_URL", nowhere }, { "SMS_URL_DIDWW", nowhere },
                { "SDN_SDNFile", "ftp://127.0.0.1:9/sdn.csv" }, { "SDN_AliasFile", "ftp://127.0.0.1:9/alt.csv" },
                { "SDN_AddressFile", "ftp://127.0.0.1:9/add.csv" }, { "DenaliServer", "127.0.0.1" },
            };
            // Caller values replace defaults key by key; for example the patron-stop test swaps
            // SMS_URL for its own listener. A null dictionary changes nothing.
            foreach (KeyValuePair<string, string> kv in inValues ?? new Dictionary<string, string>())
            {
                values[kv.Key] = kv.Value;
            }
            // SetServerValues returns the action that puts the previous values back; it runs in
            // the outer finally, so the values are restored even when the server fails to start.
            Action restore = GroupsData.SetServerValues(inConnMgr, values);
            try
            {
                // the timed reports and checks are other jobs
                ActionProcessor server = inTimers
                    ? new ActionProcessor(mDb.AdminSession(), new App.TraceLogger(), new RalleVia.NullUserInterface())
                    : new TimersPaused(mDb.AdminSession());
                // The server gets its own admin session, separate from the test's connMgr that
                // keeps writing and reading rows while it runs.
                server.Start();
                List<Thread> threads = new List<Thread>();
                // Collects the server's threads by reflection. Each non-public instance field
                // declared on ActionProcessor is read; a Thread[] contributes its entries and a
                // single Thread contributes itself. Other fields yield one null, which the check
                // below skips.
                foreach (FieldInfo f in typeof(ActionProcessor).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    // When the field is not a Thread[], the `as Thread` cast yields the single
                    // thread or null.
                    foreach (Thread t in (f.GetValue(server) as Thread[]) ?? new[] { f.GetValue(server) as Thread })
                    {
                        if (t != null)
                        {
                            // one still busy after the wait below must not keep the run from ending
                            t.IsBackground = true;
                            // Taken once, right after Start, so threads the server creates later
                            // are not in this list and are not waited for.
                            threads.Add(t);
                        }
                    }
                }
                try
                {
                    // Gives the server a second after Start before the work connects to its ports.
                    Thread.Sleep(1000);
                    // The work gets the command port first and the SMS port second.
                    inWork(cliPort, smsPort);
                }
                finally
                {
                    // Runs even when an assertion inside the work throws, so the server is always
                    // stopped and waited for before the settings are restored.
                    StopAndWait(server, threads);
                }
            }
            finally
            {
                // Restores the earlier server values last, after the server's threads have been
                // waited for.
                restore();
            }
        }

        /// <summary>
        /// Waits (up to a minute) for a mail that inMatch accepts; the server may send others first.
        /// </summary>
        private static bool MailArrives(SmtpListener inSmtp, Func<string, bool> inMatch)
        {
            // Polls every 200 ms for up to 60 seconds and returns true at the first message the
            // predicate accepts, or false at the deadline. Callers wrap it in Assert.True with a
            // message. Messages is read under its own lock, the same lock the tests take when they
            // read Messages or Recipients.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < end)
            {
                lock (inSmtp.Messages)
                {
                    if (inSmtp.Messages.Any(inMatch))
                    {
                        return true;
                    }
                }
                Thread.Sleep(200);
            }
            return false;
        }

        /// <summary>
        /// The user has an address and the RECEIVE EVENTS permission, so notify actions mail it.
        /// </summary>
        private static void ReceivesMail(ConnMgr inConnMgr)
        {
            // Gives the session's user an address; the WHERE clause comes from PrimaryKey and is
            // filled by the key's own parameters.
            NonQuery nq = new NonQuery(inConnMgr, "UPDATE users SET Email=@Email WHERE " + PrimaryKey.WhereClause);
            nq.AddInputParameter("@Email", "admin@hq.test");
            inConnMgr.UserKey.AddWhereParms(nq);
            nq.Run();
            nq.Close();
            // The permission row is added only when the check fails, so repeated calls against the
            // shared database do not insert it twice.
            if (!inConnMgr.CheckPermission(Permissions.kReceiveEvents, inConnMgr.UserKey))
            {
                GroupsData.Insert(inConnMgr, "permissions", "FK_Users", inConnMgr.UserKey, "Name", Permissions.kReceiveEvents, "Type", 1);
            }
        }

        /// <summary>
        /// All setup comes before the server starts: mail enabled, trigger and action saved, group
        /// made and a null member added. The phantom event is already queued when WAKE arrives.
        /// </summary>
        [Fact]
        public void PhantomAdded_TriggerMailsTheUser_AndTheCommandPortAnswers()
        {
            ConnMgr connMgr = mDb.AdminSession();
            using (SmtpListener smtp = new SmtpListener())
            {
                ReceivesMail(connMgr);
                DefineTriggerWithMail(connMgr, "Phantom notice " + Guid.NewGuid().ToString("N").Substring(0, 6));
                PrimaryKey group = HQ.Groups.CreateGroup(connMgr, "Visitors " + Guid.NewGuid().ToString("N").Substring(0, 6), "", "");
                HQ.Groups.AddGroupMem(connMgr, group, null);

                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    // The command port answers STATUS with "Not Supported" and WAKE with "Done";
                    // both answers are checked before the mail is awaited.
                    Assert.Equal("Not Supported", Command(cliPort, "STATUS"));
                    Assert.Equal("Done", Command(cliPort, "WAKE"));
                    // The expected subject is built from the localized phantom-added text, so it
                    // follows the localization table.
                    Assert.True(MailArrives(smtp, m => m.Contains("Subject: AEMonitor - " + ActionSysLocalization.s_PhantomAdded)), "no phantom notice");
                });
                // Recipients is read under the Messages lock and after the server has stopped.
                lock (smtp.Messages)
                {
                    Assert.Contains("admin@hq.test", smtp.Recipients);
                }
            }
        }

        /// <summary>
        /// J190: an unlock request for a door sends the controller named in actions_doors the
        /// base64 line "UNLOCK code employee".
        /// </summary>
        [Fact]
        public void UnlockRequest_SendsTheDoorControllerItsCommand()
        {
            // Port 0 lets the operating system pick a free port; it is read back from
            // LocalEndpoint and stored on the door row as the controller's port.
            ConnMgr connMgr = mDb.AdminSession();
            TcpListener controller = new TcpListener(IPAddress.Loopback, 0);
            controller.Start();
            try
            {
                // The door whose code D7 and controller address the server uses when it handles
                // the unlock request.
                PrimaryKey door = GroupsData.Insert(connMgr, "actions_doors", "Descr", "Back door", "DoorCode", "D7",
                    "DoorControllerAddress", "127.0.0.1", "DoorControllerPort", ((IPEndPoint)controller.LocalEndpoint).Port.ToString());
                PrimaryKey emp = GroupsData.NewEmployee(connMgr, "Dora", "Door", Employee.EStatus.eActive);
                // An unlock-request event for this door, naming the employee as its foreign key,
                // is saved before the server starts.
                Event unlock = new Event(HQ.EntryControl.EntryControlPoint.EDoorEvents.eUnlockRequest, door);
                unlock.SetForeignKey(emp, PrimaryKey.EOwner.eEmployee);
                unlock.Save(connMgr);

                // Captured inside the work and checked after the server has stopped, so a decode
                // failure does not happen while the server is still running.
                string line = null;
                using (SmtpListener smtp = new SmtpListener())
                {
                    WithServer(connMgr, smtp, (cliPort, smsPort) =>
                    {
                        Command(cliPort, "WAKE");
                        // The accept starts after WAKE. A started TcpListener queues incoming
                        // connections, so a call that arrives before this line is still accepted.
                        Task<TcpClient> accept = controller.AcceptTcpClientAsync();
                        // Waits up to 30 seconds for the server to call the controller.
                        Assert.True(accept.Wait(30000), "the controller got no call");
                        using (TcpClient client = accept.Result)
                        {
                            client.GetStream().ReadTimeout = 10000;
                            // The command is expected as one line; the read times out after ten
                            // seconds.
                            line = new StreamReader(client.GetStream(), Encoding.ASCII).ReadLine();
                        }
                    });
                }
                // The line is base64; decoded it must read "UNLOCK", the door code and the
                // employee's index. For example, index 412 gives "UNLOCK D7 412". A null line
                // makes FromBase64String throw ArgumentNullException.
                Assert.Equal("UNLOCK D7 " + emp.Index, Encoding.ASCII.GetString(Convert.FromBase64String(line)));
            }
            finally
            {
                // Stops the controller listener whether or not the test passed.
                controller.Stop();
            }
        }

        /// <summary>
        /// J195: a text from an employee's phone posted to the SMS port is answered 200, noted on
        /// the employee and forwarded by mail.
        /// </summary>
        [Fact]
        public void InboundSMS_IsNotedOnTheEmployeeAndForwarded()
        {
            // Flow: an employee with a Mexican cell number, a JSON text posted to the SMS port,
            // then the HTTP answer, the forwarded mail and a note on the employee are all checked.
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey emp = GroupsData.NewEmployee(connMgr, "Sam", "Sender", Employee.EStatus.eActive);
            // The phone_codes row for country code 52; [0] requires that row to exist in the
            // database.
            DataRow mexico = GroupsData.Rows(connMgr, "SELECT PK_Index FROM phone_codes WHERE CountryCode='52'")[0];
            // A random eight-digit tail after "55", such as 5512345678, keeps this number apart
            // from numbers left by earlier runs.
            string number = "55" + new Random().Next(10000000, 99999999);
            // The number is stored without its country code; the text below sends it as "52"
            // followed by the number, for example 525512345678.
            GroupsData.Insert(connMgr, "phonenums", "FK_Employees", emp, "Number", number, "FK_CountryCode", new PrimaryKey(mexico));

            string answer = null;
            using (SmtpListener smtp = new SmtpListener())
            {
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    // A fresh id for each message, and the sender given as country code plus
                    // number.
                    string json = "{\"id\":\"" + Guid.NewGuid().ToString("N") + "\",\"from\":\"52" + number + "\",\"to\":\"15550000000\",\"body\":\"Running late\"}";
                    using (TcpClient client = new TcpClient("127.0.0.1", smsPort))
                    {
                        NetworkStream stream = client.GetStream();
                        stream.ReadTimeout = 10000;
                        // A hand-written HTTP request. Content-Length uses the string's length,
                        // which equals its byte count here because the JSON is all ASCII.
                        byte[] bytes = Encoding.UTF8.GetBytes("POST /sms HTTP/1.1\r\nContent-Type: application/json\r\nContent-Length: " + json.Length + "\r\n\r\n" + json);
                        stream.Write(bytes, 0, bytes.Length);
                        // Only the status line of the answer is read; it is asserted once the
                        // server has stopped.
                        answer = new StreamReader(stream, Encoding.ASCII).ReadLine();
                    }
                    // The forwarded mail must carry both the employee's full name and the text's
                    // body.
                    Assert.True(MailArrives(smtp, m => m.Contains("Sam Sender") && m.Contains("Running late")), "the text was not forwarded");
                });
            }
            Assert.Equal("HTTP/1.1 200 OK", answer);
            // Single requires exactly one note on this employee that contains the text.
            Assert.Single(GroupsData.Rows(connMgr, "SELECT * FROM notes WHERE Owner=@O AND OwnerKey=@K AND Note LIKE '%Running late%'",
                "@O", (int)PrimaryKey.EOwner.eEmployee, "@K", emp));
        }

        /// <summary>
        /// J191 (and J187's Run Now): a timed internal report, user-defined SQL with its options
        /// set, run now; the server runs the SQL and mails the user the rows.
        /// </summary>
        [Fact]
        public void UserDefinedSQLReport_RunNow_MailsTheRows()
        {
            // A user-defined SQL report trigger with three options, queued as Run Now queues it,
            // must mail the rows its query returns.
            ConnMgr connMgr = mDb.AdminSession();
            ReceivesMail(connMgr);
            // "Q" plus eight hex characters. It ends the employee's first name, and the report's
            // LIKE '%@TAG' pattern is paired with it through the Subs option, so only this run's
            // employee should match.
            string tag = "Q" + Guid.NewGuid().ToString("N").Substring(0, 8);
            GroupsData.NewEmployee(connMgr, "Quinn" + tag, "Report", Employee.EStatus.eActive);
            // The report's number is the trigger's event number and also the queued event's
            // number.
            uint report = (uint)ActionSys.ActionSys.EInternalReports.eUserDefinedSQL;
            PrimaryKey trigger = DefineTriggerWithMail(connMgr, "Staff list " + tag, ActionSys.ActionSys.ECategories.eInternalReports,
                report, PrimaryKey.EOwner.eEventReport, t =>
                {
                    // The options are typed into the trigger window before its Save, so they are
                    // stored with the trigger.
                    t.SetOptions(new Dictionary<int, string>
                    {
                        { (int)USQLOptions.USQLOptionIDs.eSection1, "Staff" },
                        { (int)USQLOptions.USQLOptionIDs.eSection1SQL, "SELECT FirstName FROM employees WHERE FirstName LIKE '%@TAG'" },
                        { (int)USQLOptions.USQLOptionIDs.eSection1Subs, "@TAG=" + tag },
                    });
                });
            // what Run Now queues (DefineTrigger.b_RunNow_Click, after its question)
            Event run = new Event(report, PrimaryKey.EOwner.eEventReport, null);
            // TriggerKey ties the queued run to this trigger; the event has the report owner and
            // no foreign key.
            run.TriggerKey = trigger;
            run.Save(connMgr);

            using (SmtpListener smtp = new SmtpListener())
            {
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    // WAKE makes the server take up the queued run; the assertion waits for a mail
                    // holding the tagged name.
                    Command(cliPort, "WAKE");
                    Assert.True(MailArrives(smtp, m => m.Contains("Quinn" + tag)), "the report's rows were not mailed");
                });
            }
        }

        /// <summary>
        /// A report made per division reaches an action's users for its divisions: edit the
        /// trigger's action, tick the user's division, Save.
        /// </summary>
        private static void ForTheUsersDivision(ConnMgr inConnMgr, PrimaryKey inTrigger)
        {
            // Reads the trigger's first action row and edits it; DefineAction given both keys
            // opens the existing action instead of adding a new one.
            PrimaryKey action = new PrimaryKey(GroupsData.Rows(inConnMgr, "SELECT PK_Index FROM actions WHERE FK_Triggers=@T", "@T", inTrigger)[0]);
            using (DefineAction edit = new DefineAction(inConnMgr, inTrigger, action))
            {
                edit.Show();
                CheckedListBox divisions = GroupsData.Find<CheckedListBox>(edit, "clb_Divisions");
                // FindIndex gives -1 when the session's division is not listed, and SetItemChecked
                // then throws ArgumentOutOfRangeException.
                divisions.SetItemChecked(divisions.Items.Cast<PKListItem>().ToList().FindIndex(d => d.Key == inConnMgr.GetDivision()), true);
                GroupsData.Find<Button>(edit, "b_Save").PerformClick();
            }
        }

        /// <summary>
        /// J189 employees: a termination recorded ahead of its date (pending) is carried out by
        /// the server once the date has come (status inactive, PIN cleared, then the Terminated
        /// event it raises suspends the granted authorizations); one dated later waits, its event
        /// set to fire on that date.
        /// </summary>
        [Fact]
        public void PendingTermination_IsCarriedOutOnItsDateOnly()
        {
            // Two pending terminations: one dated yesterday must be carried out, one dated five
            // days on must wait. A granted authorization on the first employee shows the later
            // suspension.
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey due = GroupsData.NewEmployee(connMgr, "Dan", "Due", Employee.EStatus.eActive);
            PrimaryKey later = GroupsData.NewEmployee(connMgr, "Lou", "Later", Employee.EStatus.eActive);
            PrimaryKey authType = GroupsData.Insert(connMgr, "authtypes", "Descr", "Gate access");
            // A granted authorization for the due employee, dated a year back.
            PrimaryKey auth = GroupsData.Insert(connMgr, "authorizations", "FK_AuthTypes", authType, "FK_Employees", due,
                "Permission", (int)HQ.Authorizations.EPermission.eGranted, "Date", DateTime.Today.AddYears(-1));
            // Kept in a variable because the waiting event's FireTime is compared with it exactly
            // at the end.
            DateTime laterDate = DateTime.Today.AddDays(5);
            // Both dates given here are yesterday, so this termination is already due when the
            // server runs.
            Employee.RecordEvent(due, connMgr, Employee.EEvents.ePendingTermination, "moving away", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1));
            Employee.RecordEvent(later, connMgr, Employee.EEvents.ePendingTermination, "contract ends", laterDate, laterDate);
            // Both lambdas query the database again on each call, so they see what the server has
            // written since.
            Func<PrimaryKey, long> status = k => Convert.ToInt64(GroupsData.Rows(connMgr, "SELECT Status FROM employees WHERE PK_Index=@K", "@K", k)[0]["Status"]);
            Func<int> permission = () => Convert.ToInt32(GroupsData.Rows(connMgr, "SELECT Permission FROM authorizations WHERE PK_Index=@K", "@K", auth)[0]["Permission"]);

            using (SmtpListener smtp = new SmtpListener())
            {
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    // After WAKE, polls every 200 ms for up to 60 seconds and stops as soon as the
                    // authorization reads suspended. Status, PIN and the later employee are
                    // checked once the server has stopped.
                    Command(cliPort, "WAKE");
                    DateTime end = DateTime.Now.AddSeconds(60);
                    while (permission() != (int)HQ.Authorizations.EPermission.eSuspended && DateTime.Now < end)
                    {
                        Thread.Sleep(200);
                    }
                });
            }
            Assert.Equal((long)Employee.EStatus.eInactive, status(due));
            Assert.True(GroupsData.Rows(connMgr, "SELECT PIN FROM employees WHERE PK_Index=@K", "@K", due)[0].IsNull("PIN"));
            Assert.Equal((int)HQ.Authorizations.EPermission.eSuspended, permission());
            Assert.Equal((long)Employee.EStatus.eActive, status(later));
            DataRow[] waiting = GroupsData.Rows(connMgr, "SELECT FireTime FROM actions_events WHERE Event=@E AND OwnerKey=@K",
                "@E", (long)Employee.EEvents.ePendingTermination, "@K", later);
            // waiting[0] requires the later employee's pending-termination event to exist; its
            // FireTime must be exactly the later date.
            Assert.Equal(laterDate, Convert.ToDateTime(waiting[0]["FireTime"]));
        }

        /// <summary>
        /// J189 users: a password reset asked at login (the event ConnectDialog's Reset Password
        /// saves) -> the server stores a reset code for the user and mails it to the user's address.
        /// </summary>
        [Fact]
        public void PasswordResetRequest_MailsTheUserTheStoredCode()
        {
            // The reset request is saved before the server starts; the mail and the pwd_reset row
            // must carry the same code.
            ConnMgr connMgr = mDb.AdminSession();
            ReceivesMail(connMgr);
            // Saved as ConnectDialog's reset would save it: an event with an unknown owner and the
            // user as its foreign key.
            Event evt = new Event(ActionSys.ActionSys.EGeneralEvents.ePasswordResetRequest, null, PrimaryKey.EOwner.eUnknown);
            evt.SetForeignKey(connMgr.UserKey, PrimaryKey.EOwner.eUser);
            evt.Save(connMgr);

            using (SmtpListener smtp = new SmtpListener())
            {
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    Command(cliPort, "WAKE");
                    // Waits for a mail to the user's address that contains "Access Code".
                    Assert.True(MailArrives(smtp, m => m.Contains("admin@hq.test") && m.Contains("Access Code")), "no reset mail");
                });
                // Newest row first, so codes[0] is the code stored most recently for this user.
                DataRow[] codes = GroupsData.Rows(connMgr, "SELECT ResetCode, Exp FROM pwd_reset WHERE Owner=@O AND OwnerKey=@K ORDER BY PK_Index DESC",
                    "@O", (int)PrimaryKey.EOwner.eUser, "@K", connMgr.UserKey);
                Assert.NotEmpty(codes);
                // The stored code must not have expired yet.
                Assert.True(Convert.ToDateTime(codes[0]["Exp"]) > DateTime.Now);
                lock (smtp.Messages)
                {
                    // Removing "=\r\n" undoes quoted-printable soft line breaks, which can split a
                    // long code across lines, before the code is searched for.
                    Assert.Contains(smtp.Messages, m => m.Contains("Access Code") && m.Replace("=\r\n", "").Contains((string)codes[0]["ResetCode"]));
                }
            }
        }

        /// <summary>
        /// J191: the indefinite leave report, run now, mails the user the division's employees
        /// whose leave has no end; a leave that ended is left out.
        /// </summary>
        [Fact]
        public void IndefiniteLeaveReport_RunNow_MailsOpenLeavesOnly()
        {
            // One open leave and one ended leave, each tagged in its Comments; the report must
            // mail the open one only.
            ConnMgr connMgr = mDb.AdminSession();
            ReceivesMail(connMgr);
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            PrimaryKey away = GroupsData.NewEmployee(connMgr, "Lena", "Away", Employee.EStatus.eActive);
            PrimaryKey back = GroupsData.NewEmployee(connMgr, "Ben", "Back", Employee.EStatus.eActive);
            // The open leave: started ten days ago with no EndDate.
            GroupsData.Insert(connMgr, "leaves", "FK_Employees", away, "StartDate", DateTime.Today.AddDays(-10), "Status", 1,
                "Type", (int)Leave.EType.eMilitaryLeave, "Comments", "Open " + tag);
            // The ended leave: same start, but it ended yesterday, so it must not be listed.
            GroupsData.Insert(connMgr, "leaves", "FK_Employees", back, "StartDate", DateTime.Today.AddDays(-10), "EndDate", DateTime.Today.AddDays(-1),
                "Status", 1, "Type", (int)Leave.EType.eMilitaryLeave, "Comments", "Ended " + tag);
            uint report = (uint)ActionSys.ActionSys.EInternalReports.eIndefinteLeaveReport;
            PrimaryKey trigger = DefineTriggerWithMail(connMgr, "Leaves " + tag, ActionSys.ActionSys.ECategories.eInternalReports,
                report, PrimaryKey.EOwner.eEventReport, null);
            // Division reports reach an action's users only for the divisions ticked on it, so the
            // session's division is ticked before the run is queued.
            ForTheUsersDivision(connMgr, trigger);
            Event run = new Event(report, PrimaryKey.EOwner.eEventReport, null);
            run.TriggerKey = trigger;
            run.Save(connMgr);

            using (SmtpListener smtp = new SmtpListener())
            {
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    Command(cliPort, "WAKE");
                    Assert.True(MailArrives(smtp, m => m.Contains("Open " + tag)), "the open leave was not mailed");
                });
                lock (smtp.Messages)
                {
                    string mail = smtp.Messages.First(m => m.Contains("Open " + tag));
                    // The open leave began ten days ago, so the mail must show "10 days".
                    Assert.Contains("10 days", mail);
                    // Only the mail that lists the open leave is checked for the ended one.
                    Assert.DoesNotContain("Ended " + tag, mail);
                }
            }
        }

        /// <summary>
        /// J191: the simple report of the Employee category, run now, mails the division's
        /// employees; terminated ones are left out.
        /// </summary>
        [Fact]
        public void SimpleEmployeeReport_RunNow_ListsTheDivisionsCurrentEmployees()
        {
            // A current and a terminated employee, both tagged; the roster must list the first and
            // no mail may name the second.
            ConnMgr connMgr = mDb.AdminSession();
            ReceivesMail(connMgr);
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            GroupsData.NewEmployee(connMgr, "Cora" + tag, "Current", Employee.EStatus.eActive);
            GroupsData.NewEmployee(connMgr, "Gus" + tag, "Gone", Employee.EStatus.eTerminated);
            uint report = (uint)ActionSys.ActionSys.EInternalReports.eSimpleReport;
            // Unlike the other reports, this trigger is in the Employee category, not the internal
            // reports.
            PrimaryKey trigger = DefineTriggerWithMail(connMgr, "Roster " + tag, ActionSys.ActionSys.ECategories.eEmployee,
                report, PrimaryKey.EOwner.eEventReport, null);
            ForTheUsersDivision(connMgr, trigger);
            Event run = new Event(report, PrimaryKey.EOwner.eEventReport, null);
            run.TriggerKey = trigger;
            run.Save(connMgr);

            using (SmtpListener smtp = new SmtpListener())
            {
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    Command(cliPort, "WAKE");
                    Assert.True(MailArrives(smtp, m => m.Contains("Cora" + tag)), "the report was not mailed");
                });
                lock (smtp.Messages)
                {
                    // No message at all may contain the terminated employee, not just the roster
                    // mail.
                    Assert.DoesNotContain(smtp.Messages, m => m.Contains("Gus" + tag));
                }
            }
        }

        /// <summary>
        /// J191: the applicant expiration report, run now: an application older than the cut-off
        /// (90 days) and untouched since is set to expired (260) and mailed; a recent one stays.
        /// (Its eAppExpired event is not checked: the running server processes and deletes it.)
        /// </summary>
        [Fact]
        public void ApplicantExpiration_RunNow_ExpiresOldApplicationsOnly()
        {
            // Two applicants, one 120 days old and one 10 days old; only the old one must be
            // expired and mailed.
            ConnMgr connMgr = mDb.AdminSession();
            ReceivesMail(connMgr);
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            PrimaryKey old = GroupsData.NewEmployee(connMgr, "Olga" + tag, "Oldapp", Employee.EStatus.eActive);
            PrimaryKey recent = GroupsData.NewEmployee(connMgr, "Rita" + tag, "Recent", Employee.EStatus.eActive);
            // Both rows get Classification 100 and Status 100; AppDate and PK_Modified are the
            // same date. With the 90-day cut-off, 120 days is past it and 10 days is within it.
            foreach (PrimaryKey app in new[] { old, recent })
            {
                DateTime when = DateTime.Today.AddDays(app == old ? -120 : -10);
                // PK_Modified is set to the application date too, so the old application counts as
                // untouched since then.
                NonQuery nq = new NonQuery(connMgr, "UPDATE employees SET Classification=100, Status=100, AppDate=@D, PK_Modified=@D WHERE " + PrimaryKey.WhereClause);
                nq.AddInputParameter("@D", when);
                app.AddWhereParms(nq);
                nq.Run();
                nq.Close();
            }
            uint report = (uint)ActionSys.ActionSys.EInternalReports.eApplicantExpiration;
            PrimaryKey trigger = DefineTriggerWithMail(connMgr, "Expire " + tag, ActionSys.ActionSys.ECategories.eInternalReports,
                report, PrimaryKey.EOwner.eEventReport, null);
            ForTheUsersDivision(connMgr, trigger);
            Event run = new Event(report, PrimaryKey.EOwner.eEventReport, null);
            run.TriggerKey = trigger;
            run.Save(connMgr);

            using (SmtpListener smtp = new SmtpListener())
            {
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    Command(cliPort, "WAKE");
                    Assert.True(MailArrives(smtp, m => m.Contains("Olga" + tag)), "the expired application was not mailed");
                });
                lock (smtp.Messages)
                {
                    Assert.DoesNotContain(smtp.Messages, m => m.Contains("Rita" + tag));
                }
            }
            // Status 260 is the expired value named in the summary; the recent applicant keeps
            // 100.
            Assert.Equal(260L, Convert.ToInt64(GroupsData.Rows(connMgr, "SELECT Status FROM employees WHERE PK_Index=@K", "@K", old)[0]["Status"]));
            Assert.Equal(100L, Convert.ToInt64(GroupsData.Rows(connMgr, "SELECT Status FROM employees WHERE PK_Index=@K", "@K", recent)[0]["Status"]));
        }

        /// <summary>
        /// J192: with its timers on, the server runs one round of the other timers (expirations,
        /// SDN, replicas, mail boxes, EyeDetect/VerifEye, reminders, mailing lists) to its end;
        /// the hosts they call are this machine's closed ports, and each failure is only logged.
        /// </summary>
        [Fact]
        public void OtherTimers_RunARoundToItsEnd()
        {
            // Trace output is captured in a StringWriter while the timed server runs, then
            // searched for the SDN check and the completion text.
            ConnMgr connMgr = mDb.AdminSession();
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            // Trace.Listeners is process-wide, so the listener is removed in finally and later
            // tests do not write into this log.
            System.Diagnostics.Trace.Listeners.Add(listener);
            try
            {
                using (SmtpListener smtp = new SmtpListener())
                {
                    // Passing true starts the full ActionProcessor with its timers on, not
                    // TimersPaused.
                    WithServer(connMgr, smtp, (cliPort, smsPort) =>
                    {
                        DateTime end = DateTime.Now.AddSeconds(120);
                        // Polls every 500 ms for up to two minutes, until the text logged when the
                        // other timers finish appears.
                        while (!Logged(log, listener, ActionSysLocalization.s_CompOtherTimers) && DateTime.Now < end)
                        {
                            Thread.Sleep(500);
                        }
                    }, true);
                }
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(listener);
            }
            // Read after the server has stopped; both the SDN check and the completion line must
            // have been logged.
            string text = log.ToString();
            Assert.Contains("Checking SDN", text);
            Assert.Contains(ActionSysLocalization.s_CompOtherTimers, text);
        }

        /// <summary>
        /// J195 out: "patron stop" texted by an employee who is a user is recorded for the day and
        /// confirmed by SMS to the employee's cell, posted to the provider (SMS_URL, here a
        /// listener on this machine).
        /// </summary>
        [Fact]
        public void PatronStopText_IsRecordedAndConfirmedBySMS()
        {
            // An employee who is also a user texts "patron stop"; the confirmation SMS is caught
            // by a local HTTP listener and the stored command is checked.
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey emp = GroupsData.NewEmployee(connMgr, "Pat", "Ron", Employee.EStatus.eActive);
            // The users row tied to the employee makes the employee a user.
            GroupsData.Insert(connMgr, "users", "LoginName", "patron" + emp.Index, "FK_Employees", emp);
            DataRow mexico = GroupsData.Rows(connMgr, "SELECT PK_Index FROM phone_codes WHERE CountryCode='52'")[0];
            string number = "55" + new Random().Next(10000000, 99999999);
            // A valid cell number with the Mexican country code.
            GroupsData.Insert(connMgr, "phonenums", "FK_Employees", emp, "Descr", "Cell", "Number", number, "Valid", 1,
                "FK_CountryCode", new PrimaryKey(mexico));

            // An HttpListener on a free port stands in for the SMS provider; SMS_URL is pointed at
            // its /messages path through the extra values.
            int providerPort = GroupsData.FreePort();
            HttpListener provider = new HttpListener();
            provider.Prefixes.Add("http://127.0.0.1:" + providerPort + "/");
            provider.Start();
            string posted = null;
            try
            {
                using (SmtpListener smtp = new SmtpListener())
                {
                    WithServer(connMgr, smtp, (cliPort, smsPort) =>
                    {
                        string json = "{\"id\":\"" + Guid.NewGuid().ToString("N") + "\",\"from\":\"52" + number + "\",\"to\":\"15550000000\",\"body\":\"patron stop\"}";
                        using (TcpClient client = new TcpClient("127.0.0.1", smsPort))
                        {
                            // This request has no Content-Type header. The connection closes right
                            // after writing, without reading the answer.
                            byte[] bytes = Encoding.UTF8.GetBytes("POST /sms HTTP/1.1\r\nContent-Length: " + json.Length + "\r\n\r\n" + json);
                            client.GetStream().Write(bytes, 0, bytes.Length);
                        }
                        // Once started, the HttpListener queues incoming requests, so a call made
                        // before this line is still handed out here.
                        Task<HttpListenerContext> call = provider.GetContextAsync();
                        Assert.True(call.Wait(30000), "no SMS was sent to the provider");
                        posted = new StreamReader(call.Result.Request.InputStream).ReadToEnd();
                        // Answers 201 and closes the response so the server's outgoing call
                        // completes.
                        call.Result.Response.StatusCode = 201;
                        call.Result.Response.Close();
                    }, false, new Dictionary<string, string> { { "SMS_URL", "http://127.0.0.1:" + providerPort + "/messages" } });
                }
            }
            finally
            {
                provider.Close();
            }
            // The posted body must carry the confirmation text and a "to" of "1" plus the stored
            // number, for example "to":"15512345678".
            Assert.Contains("Accepted Patron Stop", posted);
            Assert.Contains("\"to\":\"1" + number + "\"", posted);
            // Single requires exactly one patron command row for this employee, holding Stop.
            Assert.Equal((int)RalleVia.SMSManager.EPatronCmds.Stop, Convert.ToInt32(GroupsData.Rows(connMgr,
                "SELECT Command FROM patron_cmds WHERE FK_Employees=@E", "@E", emp).Single()["Command"]));
        }

        /// <summary>
        /// J196: a root mailing list that is due is sent by the server's timers to its contacts, and
        /// its run is recorded.
        /// </summary>
        [Fact]
        public void DueMailingList_IsSentByTheTimers()
        {
            // A client with one contact and one address, a one-time mailing list due yesterday
            // that names that contact, then the timers must send it and record the run.
            ConnMgr connMgr = mDb.AdminSession();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            // The client is in the session's division and active.
            PrimaryKey client = GroupsData.Insert(connMgr, "clients", "Name", "List client " + tag, "Status", 200L, "Classification", 0L,
                "FK_Divisions", connMgr.GetDivision(), "Active", 1);
            PrimaryKey contact = GroupsData.Insert(connMgr, "contacts", "FK_Clients", client, "FName", "Lena", "LName", "List", "Active", true);
            GroupsData.Insert(connMgr, "emails", "FK_Contacts", contact, "Address", "lena." + tag + "@client.example", "Descr", "Work");
            // a list as Mailing Lists saves it: specific contacts, sent one time, due yesterday
            PrimaryKey list = GroupsData.Insert(connMgr, "maillist", "Name", "Digest " + tag, "Subject", "Digest " + tag,
                "From", "office@hq.example", "HTML", "<p>Dear {FirstName},</p>", "Active", 1, "Source", 0x100000L | 0x8L,
                "Repeat", 0xA /* one time */, "NextRun", DateTime.Now.AddDays(-1));
            // Links the contact to the list as one of its specific recipients.
            GroupsData.Insert(connMgr, "maillist_items", "FK_MailList", list, "Owner", (int)PrimaryKey.EOwner.eContact, "OwnerKey", contact);

            using (SmtpListener smtp = new SmtpListener())
            {
                // No WAKE is sent; the list has to go out through the timers, so they are turned
                // on.
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    Assert.True(MailArrives(smtp, m => m.Contains("Digest " + tag)), "the list was not sent");
                }, true);
                lock (smtp.Messages)
                {
                    Assert.Contains("lena." + tag + "@client.example", smtp.Recipients);
                }
            }
            // LastRun must be filled once the list has been sent.
            Assert.False(GroupsData.Rows(connMgr, "SELECT LastRun FROM maillist WHERE PK_Index=@L", "@L", list).Single().IsNull("LastRun"));
        }

        /// <summary>
        /// J189 (checklist automation, J70's auto-complete rules): an employee event whose rule
        /// names a checklist template completes the open items of that template.
        /// </summary>
        [Fact]
        public void EmployeeEvent_CompletesTheChecklistItemsItsRuleNames()
        {
            // An open checklist item, an auto-complete rule naming its template, and an eOther
            // employee event; processing the event must mark the item complete.
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey emp = GroupsData.NewEmployee(connMgr, "Ari", "Auto", Employee.EStatus.eActive);
            // The template is owned by the employee, the same owner the rule and item name.
            PrimaryKey template = GroupsData.Insert(connMgr, "checklist_templates", "Name", "Drug screen",
                "FO_Owner", (int)PrimaryKey.EOwner.eEmployee, "FK_Owner", emp);
            // Starts incomplete, so any change the loop below sees comes from the server.
            PrimaryKey item = GroupsData.Insert(connMgr, "checklist", "FK_CLTemplate", template, "FO_Item", (int)PrimaryKey.EOwner.eEmployee,
                "FK_Item", emp, "Status", (int)DynamicChecklist.EStatus.eIncomplete, "DateAdded", DateTime.Now);
            // the rule as ChecklistAutoCompleteOptions saves it
            GroupsData.Insert(connMgr, "checklist_autocomplete", "FK_ChecklistTemplate", template, "Target", (int)PrimaryKey.EOwner.eEmployee,
                "EventCode", (int)Employee.EEvents.eOther, "DetailType", (int)PrimaryKey.EOwner.eEmployee, "DetailKey", emp,
                "NewStatus", (int)DynamicChecklist.EStatus.eComplete);
            // The employee event the rule's EventCode names, saved before the server starts.
            Event e = new Event(Employee.EEvents.eOther, emp);
            e.SetForeignKey(emp, PrimaryKey.EOwner.eEmployee);
            e.Save(connMgr);

            using (SmtpListener smtp = new SmtpListener())
            {
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    Command(cliPort, "WAKE");
                    DateTime end = DateTime.Now.AddSeconds(60);
                    // Polls every 500 ms for up to 60 seconds while the item is still incomplete.
                    while (Convert.ToInt32(GroupsData.Rows(connMgr, "SELECT Status FROM checklist WHERE PK_Index=@K", "@K", item)[0]["Status"])
                        == (int)DynamicChecklist.EStatus.eIncomplete && DateTime.Now < end)
                    {
                        Thread.Sleep(500);
                    }
                });
            }
            // Checked after the server stops; the status must be the rule's NewStatus value.
            Assert.Equal((int)DynamicChecklist.EStatus.eComplete,
                Convert.ToInt32(GroupsData.Rows(connMgr, "SELECT Status FROM checklist WHERE PK_Index=@K", "@K", item)[0]["Status"]));
        }

        /// <summary>
        /// J193: the SDN update report, run now, downloads the person, alias and address lists
        /// (a setting points them at files on this machine) and syncs them into the sdn tables.
        /// </summary>
        [Fact]
        public void SDNUpdate_RunNow_LoadsTheThreeLists()
        {
            // Three one-row CSV files in a temp folder stand in for the person, alias and address
            // lists; after the run each sdn table must hold its row.
            ConnMgr connMgr = mDb.AdminSession();
            // A random six-digit entity number ties the three rows together and keeps them apart
            // from earlier runs, which the Single calls below rely on.
            int ent = new Random().Next(100000, 999999);
            // A new folder for each run, deleted after the server stops.
            string dir = Path.Combine(Path.GetTempPath(), "hq-sdn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The same entity number starts each file's row; the alias and the address both carry
            // number 1.
            File.WriteAllText(Path.Combine(dir, "sdn.csv"), ent + ",\"VORTAN, Ilsebet\",\"individual\",\"SDGT\",-0- ,-0- ,-0- ,-0- ,-0- ,-0- ,-0- ,-0- \r\n");
            File.WriteAllText(Path.Combine(dir, "alt.csv"), ent + ",1,\"aka\",\"VORTANE, Ilse\",-0- \r\n");
            File.WriteAllText(Path.Combine(dir, "add.csv"), ent + ",1,\"1 Main St\",\"Springfield\",\"Freedonia\",-0- \r\n");
            // File URIs for the three files replace the FTP defaults set in WithServer.
            Dictionary<string, string> lists = new Dictionary<string, string>
            {
                { "SDN_SDNFile", new Uri(Path.Combine(dir, "sdn.csv")).AbsoluteUri },
                { "SDN_AliasFile", new Uri(Path.Combine(dir, "alt.csv")).AbsoluteUri },
                { "SDN_AddressFile", new Uri(Path.Combine(dir, "add.csv")).AbsoluteUri },
            };
            uint report = (uint)ActionSys.ActionSys.EInternalReports.eUpdateSDNDatabase;
            PrimaryKey trigger = DefineTriggerWithMail(connMgr, "SDN update " + ent, ActionSys.ActionSys.ECategories.eInternalReports,
                report, PrimaryKey.EOwner.eEventReport, null);
            ForTheUsersDivision(connMgr, trigger);
            Event run = new Event(report, PrimaryKey.EOwner.eEventReport, null);
            run.TriggerKey = trigger;
            run.Save(connMgr);

            using (SmtpListener smtp = new SmtpListener())
            {
                WithServer(connMgr, smtp, (cliPort, smsPort) =>
                {
                    Command(cliPort, "WAKE");
                    DateTime end = DateTime.Now.AddSeconds(60);
                    // Polls every 500 ms for up to 60 seconds until the address row for this
                    // entity appears.
                    while (GroupsData.Rows(connMgr, "SELECT * FROM sdn_addresses WHERE OFAC_EntNum=@E", "@E", ent).Length == 0 && DateTime.Now < end)
                    {
                        Thread.Sleep(500);
                    }
                }, false, lists);
            }
            Directory.Delete(dir, true);
            // Each table must hold exactly one row for this entity, with the name, alias name and
            // city from the files.
            Assert.Equal("VORTAN, Ilsebet", GroupsData.Rows(connMgr, "SELECT Name FROM sdn_persons WHERE OFAC_EntNum=@E", "@E", ent).Single()["Name"]);
            Assert.Equal("VORTANE, Ilse", GroupsData.Rows(connMgr, "SELECT Name FROM sdn_aliases WHERE OFAC_EntNum=@E AND OFAC_AltNum=1", "@E", ent).Single()["Name"]);
            Assert.Equal("Springfield", GroupsData.Rows(connMgr, "SELECT City FROM sdn_addresses WHERE OFAC_EntNum=@E", "@E", ent).Single()["City"]);
        }

        /// <summary>
        /// Flushes the listener so buffered trace text reaches the writer, then searches the text
        /// so far; the writer's lock is held for both steps.
        /// </summary>
        private static bool Logged(StringWriter inLog, TraceListener inListener, string inText)
        {
            lock (inLog)
            {
                inListener.Flush();
                return inLog.ToString().Contains(inText);
            }
        }
    }
}
