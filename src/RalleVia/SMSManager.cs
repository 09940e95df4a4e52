/*
 * Sends and receives SMS through an HTTP messaging service and links those messages to employee
 * records. Outgoing text either goes straight to DirectSend on the caller's thread when no manager
 * instance has been started, or is queued by the instance Send and drained one message at a time
 * by the worker thread in Run. DirectSend normalizes line breaks, asks ProcessPhoneNumber for the
 * dialable number and which of two processors to use, builds that processor's JSON body and posts
 * it with Basic authentication. Incoming payloads go to ProcessSMS, which drops repeated ids,
 * matches the sender to an employee, lets qualifying employees issue "patron" commands, and
 * otherwise records a note and forwards the text by email. The static instance set by Start and
 * the static list of seen ids are shared by every caller.
 */
using HQ.App;
using HQ.Data_Access;
using HQ.HR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using HQ.ActionSys;

namespace HQ.RalleVia
{
    public class SMSManager {
        /// <summary>
        /// Set by the static Start; while it is non-null, the static Send queues onto this instance
        /// instead of sending at once.
        /// </summary>
        static SMSManager sManager = null;
        protected ConnMgr mConnMgr;
        protected Logger mLogger;
        /// <summary>
        /// Worker thread; the instance Start refuses to create a second one while this is set, and
        /// Run clears it when its loop ends.
        /// </summary>
        VALMEMEXThread mThread;
        /// <summary>
        /// Shared between callers of the instance Send and the worker thread; every access in this
        /// class locks on the queue object itself.
        /// </summary>
        Queue<Message> mMessages;
        /// <summary>
        /// Incoming messages that had a non-empty id, kept for duplicate detection in ProcessSMS;
        /// entries are only ever added.
        /// </summary>
        static List<SMSMessage> sSMSMessages = new List<SMSMessage>();

        /// <summary>
        /// Outgoing message; the destination country may be given as a CountryCode or as a key into
        /// phone_codes, and ProcessPhoneNumber prefers the code, looking up the key only when the
        /// code is null.
        /// </summary>
        public class Message {
            public string To { get; set; }
            public CountryCode ToCountryCode { get; set; }

            public PrimaryKey? ToCountryKey { get; set; }
            public string From { get; set; }
            public PrimaryKey? FromCountryKey { get; set; }

            public CountryCode FromCountryCode { get; set; }

            public string Msg { get; set; }
        }

        /// <summary>
        /// Shape of an incoming JSON payload, with fields filled by name by Json.NET; received
        /// keeps its creation time unless the JSON supplies a value.
        /// </summary>
        private class SMSMessage {
            public string? body;
            public string? to;
            public string? from;
            public string? id;
            public DateTime received = DateTime.Now;

        }


        /// <summary>
        /// These values are written to patron_cmds.Command by PatronCommand and named in the
        /// confirmation text.
        /// </summary>
        public enum EPatronCmds {
            Start = 1,
            Stop = 2
        }

        /// <summary>
        /// A null logger is replaced so the worker and DirectSend can log without null checks.
        /// </summary>
        public static SMSManager Start(ConnMgr inConnMgr, Logger inLogger){
            if (inLogger == null) {
                inLogger = new NullLogger();
            }
            sManager = new SMSManager(inConnMgr, inLogger);
            sManager.Start();
            return sManager;
        }

        /// <summary>
        /// When a manager exists, true means only that the message was queued, and only message, to
        /// and from are carried onto the queued Message; otherwise the result is the HTTP outcome
        /// of a synchronous send.
        /// </summary>
        public static bool Send(ConnMgr inConnMgr, Logger inLogger, string message, string to, CountryCode inCountry, string from = null) {
            if (sManager != null) {
                sManager.Send(message, to, from);
                return true;
            } else {
                Message m = new Message() {
                    To = to,
                    ToCountryCode = inCountry,
                    From = from,
                    Msg = message
                };

                if (inLogger == null) {
                    inLogger = Logger.gLogger;
                }
                // Runs on the caller's thread and blocks until the HTTP response arrives.
                return DirectSend(inConnMgr, inLogger, m);
            }
        }

        /// <summary>
        /// Sends SMS to all cells of a given employee (if any and if allowed to by employee)
        /// </summary>
        /// <param name="inEmployeeKey">primary key for employee</param>
        /// <param name="message">message</param>
        public static bool SendToEmployee(ConnMgr inConnMgr, Logger inLogger,
                                   string message, PrimaryKey? inEmployeeKey,
                                   string from = null) {
            // Becomes true as soon as any one cell number is sent to successfully; a note is
            // created for each successful number.
            bool success = false;
            try {
                if (inEmployeeKey == null) {
                    inLogger.Error("SMSManager:SendToEmployee - cannot send to null");
                    return false;
                }
                if (inLogger == null) {
                    inLogger = new NullLogger();
                }
                // Selects valid numbers for the employee whose description contains "cell" and
                // whose Options share no bit with the @Options mask.
                string cmd = @"SELECT Number FROM phonenums WHERE FK_Employees=@FK_Employee
                                    AND Valid=@Valid
                                    AND (Options & @Options) = 0
                                    AND Descr LIKE ""%cell%""";
                Query q = new Query(inConnMgr, cmd, "phonenums");
                q.AddInputParameter("@FK_Employee", inEmployeeKey);
                q.AddInputParameter("@Valid", true);
                q.AddInputParameter("@Options", 6);
                DataTable dt = q.Run();
                q.Close();
                bool found = false;
                foreach (DataRow row in dt.Rows) {
                    try {
                        found = true;
                        string to = row["Number"] as string;
                        // With no country code and no country key on the message,
                        // ProcessPhoneNumber falls back to country key 1 for numbers not starting
                        // with '+' or wrapped in '|'.
                        CountryCode countryCode = null;
                        // The per-row try/catch lets one failing number or note leave the
                        // remaining rows to be tried.
                        if(Send(inConnMgr, inLogger, message, to, countryCode, @from)){
                            success = true;
                            Sales.Notes.CreateNote(inConnMgr, $"{RalleViaLocalization.s_SMSSentTo} {to}:\r\n{message}", 
                                                   Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eEmployee, inEmployeeKey);
                        }
                    } catch {
                    }
                }
                // found only records that rows existed, not that any send succeeded.
                if (!found) {
                    inLogger.Log($"{RalleViaLocalization.s_NoUsableCell} {inEmployeeKey}");
                }
            } catch (Exception) {
            }
            return success;
        }

        /// <summary>
        /// Sends SMS to a given number
        /// </summary>
        /// <param name="inEmployeeKey">primary key for employee (can be null, and can be set to co-sign confirmation)</param>
        /// <param name="message">message</param>
        public static bool SendToEmployee(ConnMgr inConnMgr, Logger inLogger, string message, PrimaryKey? inEmployeeKey,
                                          string num, CountryCode country, string from = null) {
            try {
                if (inLogger == null) {
                    inLogger = new NullLogger();
                }
                // A false result ends here, so the confirmation note is written only after a
                // reported success.
                if (!Send(inConnMgr, inLogger, message, num, country, @from)) {
                    return false;
                }
                // optional confirmation note
                if (inEmployeeKey != null) {
                    Sales.Notes.CreateNote(inConnMgr, $"{RalleViaLocalization.s_SMSSentTo} {num}:\r\n{message}",
                                       Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eEmployee, inEmployeeKey);
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }


        protected SMSManager(ConnMgr inConnMgr, Logger inLogger) {
            mConnMgr = inConnMgr;
            mLogger = inLogger;
            mMessages = new Queue<Message>();
        }

        /// <summary>
        /// Returns false without side effects when a worker already exists; a thread start failure
        /// is logged and also returns false.
        /// </summary>
        protected bool Start() {
            if (mThread != null) {
                return false;
            }
            try {
                mThread = new VALMEMEXThread(new ThreadStart(Run), "SMS Manager", mConnMgr);
                mThread.Start();
                return true;
            } catch (Exception e) {
                mLogger.Error(e, RalleViaLocalization.s_CouldNotStartSMSMgr);
                return false;
            }
        }

        /// <summary>
        /// Only requests cancellation: Run notices at the top of its loop, after the current send
        /// or 1-second wait, and anything still queued stays unsent.
        /// </summary>
        public void Stop(){
            if(mThread != null){
                mThread.Cancel = true;
            }
        }

        public int QueuedMessageCount {
            get {
                lock (mMessages) { return mMessages.Count; }
            }
        }

        /// <summary>
        /// Polls the queue: waits a second when empty, otherwise sends one message per iteration,
        /// and logs any exception so the loop keeps running.
        /// </summary>
        private void Run() {
            mLogger.Log(RalleViaLocalization.s_StartingSMSMgr);
            while (!mThread.Cancel) {
                try {
                    // The emptiness check is made under the lock but the wait happens outside it,
                    // so callers can enqueue during the wait.
                    bool wait = false;
                    lock (mMessages) {
                        wait = (mMessages.Count == 0);
                    }
                    if (wait) {
                        mThread.Wait(1000);
                        continue;
                    }
                    Message message = null;
                    // Count cannot drop between the two locks because only Run dequeues from this
                    // private queue.
                    lock (mMessages) {
                        message = mMessages.Dequeue();
                    }
                    if (message == null) {
                        continue;
                    }
                    // The send result is discarded, so a failed message is neither retried nor
                    // requeued.
                    this.Send(message);
                } catch (Exception ex) {
                    mLogger.Error(ex, RalleViaLocalization.s_SMSUnexpectedErr);
                }
            }
            // Clearing the thread lets Start create a new worker later.
            mThread = null;
            mLogger.Log("SMS Manager stopped");
        }

        /// <summary>
        /// Use if you don't need/want confirmation of success
        /// </summary>
        /// <param name="message">the message to send</param>
        /// <param name="to">the number to send to</param>
        /// <param name="from">number to send from</param>
        public void Send(string message, string to, string from = null) {
            // The queued message has no country code or key, so ProcessPhoneNumber resolves it
            // with its defaults.
            Message m = new Message() {
                To = to,
                From = from,
                Msg = message
            };
            lock (mMessages) {
                mMessages.Enqueue(m);
            }
        }


        protected void Send(Message message) {
            DirectSend(mConnMgr, mLogger, message);
        }


        /// <summary>
        /// Returns true only for an HTTP 200 or 201 response; a null message, an unknown processor
        /// or any exception gives false.
        /// </summary>
        protected static bool DirectSend(ConnMgr inConnMgr, Logger inLogger, Message inMessage) {
            try {
                if (inMessage == null) {
                    return false;
                }
                string msg = inMessage.Msg;
                // CRLF is replaced first so each Windows line break becomes one "\n", then lone
                // CRs are converted; "a\r\nb\rc" becomes "a\nb\nc".
                msg = msg.Replace("\r\n", "\n");
                msg = msg.Replace('\r', '\n');
                ( string phone, string processor ) = ProcessPhoneNumber(inConnMgr, inMessage.To, inMessage.ToCountryCode, inMessage.ToCountryKey);
                
                // ProcessPhoneNumber has already chosen the processor; each branch below reads its
                // own server settings and builds its own body shape into dataObject.
                string baseUrl = "";
                string accessKey = "";
                string secretKey = "";
                Dictionary<string, object> dataObject = new Dictionary<string, object>();
                if (processor == "DIDWW") {
                    // With no sender, the default number and its country key come from server
                    // settings, and they are written back into inMessage.
                    if (inMessage.From == null) {
                        inMessage.From = inConnMgr.GetServerValue("SMS_PhoneNumber_DIDWW", "5555550100");
                        string ccode = inConnMgr.GetServerValue("SMS_PhoneNumberCC_DIDWW", "2");
                        inMessage.FromCountryKey = new PrimaryKey(ccode, PrimaryKey.EOwner.eUnknown);
                    }
                    (string myNum, _) = ProcessPhoneNumber(inConnMgr, inMessage.From, inMessage.FromCountryCode, inMessage.FromCountryKey);
                    baseUrl = inConnMgr.GetServerValue("SMS_URL_DIDWW", "https://us.sms-out.didww.com/outbound_messages");
                    secretKey = inConnMgr.GetServerValue("SMS_SecretKey_DIDWW", "YOUR_DIDWW_SECRET_KEY");
                    accessKey = inConnMgr.GetServerValue("SMS_AccessKey_DIDWW", "YOUR_DIDWW_ACCESS_KEY");
                    // Builds the nested body
                    // {"data":{"type":"outbound_messages","attributes":{"destination","source","content"}}}.
                    Dictionary<string, object> data1 = new Dictionary<string, object>();
                    dataObject.Add("data", data1);
                    data1.Add("type", "outbound_messages");
                    Dictionary<string, string> attributes = new Dictionary<string, string>();
                    data1.Add("attributes", attributes);
                    attributes.Add("destination", phone);        // The phone number to deliver the message to
                    attributes.Add("source", myNum);           // The number this message will be sent from.
                    attributes.Add("content", msg);
                }
                else if (processor == "FlowRoute"){
                // Same defaulting as the other branch, but read from this processor's own server
                // settings.
                if (inMessage.From == null) {
                        inMessage.From = inConnMgr.GetServerValue("SMS_PhoneNumber", "5555550101");
                        string ccode = inConnMgr.GetServerValue("SMS_PhoneNumberCC", "1");
                        inMessage.FromCountryKey = new PrimaryKey(ccode, PrimaryKey.EOwner.eUnknown);
                    }
                    (string myNum, _) = ProcessPhoneNumber(inConnMgr, inMessage.From, inMessage.FromCountryCode, inMessage.FromCountryKey);
                    baseUrl = inConnMgr.GetServerValue("SMS_URL", "https://api.flowroute.com/v2/messages");
                    secretKey = inConnMgr.GetServerValue("SMS_SecretKey", "YOUR_FLOWROUTE_SECRET_KEY");
                    accessKey = inConnMgr.GetServerValue("SMS_AccessKey", "YOUR_FLOWROUTE_ACCESS_KEY");
                    // This processor takes a flat body with to, from and body keys.
                    dataObject.Add("to", phone);        // The phone number to deliver the message to, in E-164 format.
                    dataObject.Add("from", myNum);           // The number this message will be sent from.
                    dataObject.Add("body", msg);        // Body of the message.
                }
                else {
                    // Reached when ProcessPhoneNumber returned "Unknown", meaning no country code
                    // could be resolved.
                    inLogger.Error($"Unknown processor for {inMessage.To} for country {inMessage.ToCountryCode?.Code}/{inMessage.ToCountryKey?.Index}");
                    return false;
                }
                JsonSerializer serializer = JsonSerializer.Create();
                StringWriter dataJson = new StringWriter();
                serializer.Serialize(dataJson, dataObject);
                HttpClient client = new HttpClient();

                // Basic authentication is the Base64 of the ASCII bytes of "access:secret".
                byte[] bytes = ASCIIEncoding.ASCII.GetBytes(accessKey + ":" + secretKey);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));

                HttpRequestMessage msgReq = new HttpRequestMessage(HttpMethod.Post, baseUrl);
                // Both processors receive the same application/vnd.api+json content type.
                msgReq.Content = new StringContent(dataJson.ToString()) { Headers = { ContentType = MediaTypeHeaderValue.Parse("application/vnd.api+json") } };
                // Blocks the current thread, either the worker or a direct caller, until the
                // response arrives.
                HttpResponseMessage response = client.SendAsync(msgReq).GetAwaiter().GetResult();

                client.Dispose();
                HttpStatusCode response_code = response.StatusCode;
                inLogger.Log($"SMS to {inMessage.To} status code {response_code}:  {msg}");
                // Any status other than 200 or 201 is logged above and reported as failure.
                return (response_code == HttpStatusCode.OK || response_code == HttpStatusCode.Created);

            } catch (Exception e) {
                // Also catches errors raised inside ProcessPhoneNumber, such as an empty number.
                inLogger.Error(e, "Could not send SMS to " + inMessage.To);
                return false;
            }
        }

        /// <summary>
        /// Returns the number to dial and the processor name. A number wrapped in '|' is used as
        /// is; one starting with "+1" just loses the '+'; any other '+' number becomes "011" plus
        /// the rest; a plain number gets the country code as prefix. Example: "5551234567" with no
        /// country data uses key 1, and if that phone_codes row's code is "1" the result is
        /// ("15551234567", the US processor).
        /// </summary>
        private static (string, string) ProcessPhoneNumber(ConnMgr inConnMgr, string inNumber, CountryCode inCountryCode, PrimaryKey? inCountryKey) {
            string prefix = "";
            inNumber = PhoneNumFilter.Strip(inNumber);
            bool intl;
            // An empty number after Strip makes inNumber[0] throw, which DirectSend catches and
            // reports as a failure.
            if (inNumber[0] == '|'  && inNumber[inNumber.Length - 1] == '|') {
                inNumber = inNumber.Substring(1, inNumber.Length - 2);
            }
            else if (inNumber[0] == '+') {
                if (inNumber.StartsWith("+1")) {
                    inNumber = inNumber.Substring(1);
                } else {
                    inNumber = "011" + inNumber.Substring(1);
                }
            } else {
                // always assume US!
                if (inCountryCode == null
                        && inCountryKey == null) {
                    // Key 1 is the default the code treats as US.
                    inCountryKey = new PrimaryKey(1, PrimaryKey.EOwner.eUnknown);
                }
                if (inCountryCode == null
                        && inCountryKey != null) {
                    // fill in the country code from the country key
                    string q = @"SELECT * FROM phone_codes
                                        WHERE PK_Index=@PK_Index";
                    Query query = new Query(inConnMgr, q, "phone_codes");
                    query.AddInputParameter("@PK_Index", inCountryKey);
                    DataTable table = query.Run();
                    query.Close();
                    // Exactly one matching row is required; zero rows leave the code null and the
                    // result becomes "Unknown".
                    if (table.Rows.Count == 1) {
                        inCountryCode = new CountryCode(table.Rows[0]);
                    }
                }
                if (inCountryCode == null) {
                    // no country code, so can't send at all
                    return (inNumber, "Unknown"); 
                }
                // Only this path sets a prefix, so the '|' and '+' paths keep an empty prefix.
                prefix = inCountryCode.Code;
            }
            inNumber = prefix + inNumber;
            // An empty prefix also counts as international, so "+15551234567" becomes
            // "15551234567" but still goes to the international processor.
            intl = prefix != "1";   // assume US has prefix of "1" in the phone_codes table
            return (inNumber, intl ? "DIDWW" : "FlowRoute");
        }

        /// <summary>
        /// Every normal path returns true, including ignored, duplicate and unmatched messages;
        /// exceptions from parsing or queries propagate to the caller.
        /// </summary>
        public bool ProcessSMS(string? data) {
            if (data == null) { return true; }
            // The Base64 copy keeps any control characters in the raw payload visible in the log.
            mLogger.Debug($"Received: {Convert.ToBase64String(Encoding.UTF8.GetBytes(data))}\r\n\r\n '{data}'");

            // Anything before the first '{' is skipped, so a payload with leading non-JSON text
            // still parses.
            int index = data.IndexOf('{');
            if (index<0) {
                mLogger.Debug(RalleViaLocalization.s_JSONErr);
                return true;
			}

			SMSMessage sms = JsonConvert.DeserializeObject<SMSMessage>(data.Substring(index));
            // The check is a linear scan over every id seen so far; messages without an id are
            // never deduplicated.
            if (!string.IsNullOrEmpty(sms.id)) {
                foreach (SMSMessage m in sSMSMessages) {
                    if (m.id!.Equals(sms.id)) {
                        // duplicate message
                        mLogger.Debug("Duplicate message " + sms.id);
                        return true;
                    }
                }
                sSMSMessages.Add(sms); // record id for future dupe check
            }
            mLogger.Log($"{sms.received.ToShortTimeString()}: {sms.body}   TO: {sms.to}   FROM: {sms.from}   ID: {sms.id}");

            string num = sms.from;
            if (num == null) {
                return true;
            }
            // The first code the sender starts with wins, so the list order decides between
            // overlapping codes; for example, "15551234567" with code "1" becomes "5551234567".
            List<CountryCode> countryCodes = CountryCode.CountryCodes(mConnMgr, false);
            CountryCode? countryCode = null;
            foreach (CountryCode cc in countryCodes) {
                if (num.StartsWith(cc.Code)) {
                    // strip the country code prefix from the number when searching since we don't store it like that
                    num = num.Substring(cc.Code.Length);
                    countryCode = cc;
                    mLogger.Debug($"Converting {sms.from} to {num} using Code {cc.Code} for {cc.Country}");
                    break;
                }
            }
            if (countryCode == null) {
                // couldn't find the code
                if (num.Length == 10) {
                    countryCode = countryCodes.Find(x => x.Code == "1");
                    mLogger.Debug($"Could not find country code for {num}. Assuming {countryCode.Country}.");
                } else {
                    // must be a full-specified country code
                    num = "+" + num;
                    mLogger.Debug($"Could not find country code for {num}. Assuming fully specified international number");
                }
            }

            // Matches on both number and country key; when several employees match, only the first
            // row is used.
            string q = @"SELECT phonenums.FK_Employees, FirstName, LastName,users.PK_Index AS UserKey, employees.Classification, employees.Status FROM phonenums INNER JOIN employees ON phonenums.FK_Employees=employees.PK_Index LEFT JOIN users ON users.FK_Employees=employees.PK_Index WHERE Number=@Number && phonenums.FK_CountryCode=@FK_CountryCode";
            Query query = new Query(mConnMgr, q, "phonenums");
            query.AddInputParameter("@Number", num);
            query.AddInputParameter("@FK_CountryCode", countryCode?.Key);
            DataTable dt = query.Run();
            query.Close();
            if (dt.Rows.Count == 0) {
                // not from employee...
                return true;
            }

            // Only employees with a user account, Active status and an employee or contractor
            // classification may issue control messages; the database values arrive as long and
            // are narrowed to int.
            if (!dt.Rows[0].IsNull("UserKey")) {
                Employee.EClassification eclass = (Employee.EClassification)(int)(long)dt.Rows[0]["Classification"];
                if ((int)(long)dt.Rows[0]["Status"] == (int)Employee.EStatus.eActive) {
                    if (eclass == Employee.EClassification.eEmployee || eclass == Employee.EClassification.eContractor) {
                        PrimaryKey userKey = new PrimaryKey(dt.Rows[0], "UserKey");
                        PrimaryKey? empKey = dt.Rows[0].IsNull("FK_Employees") ? null : new PrimaryKey(dt.Rows[0], "FK_Employees");
                        // A handled control message ends processing here, so no note is written
                        // and no email is sent.
                        if (ProcessUserControlMessage(userKey, empKey, sms.body)) {
                            return true;
                        }
                    }
                }
            }

            // The sender's full name is used only in the forwarded email subject.
            string from = (dt.Rows[0]["FirstName"] as string) + " " + (dt.Rows[0]["LastName"] as string);
            // Incoming text is recorded as a note on the employee when an employee key is present.
            PrimaryKey? key = dt.Rows[0].IsNull("FK_Employees") ? null : new PrimaryKey(dt.Rows[0], "FK_Employees");
            if (key != null) {
                Sales.Notes.CreateNote(mConnMgr, $"{RalleViaLocalization.s_SMSRecFrom} {num}:\r\n{sms.body}",
                                   Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eEmployee, key);
            }

            // Every message reaching this point is forwarded to this one fixed address.
            string forward = "sms-forward@customer.example";
            mLogger.Log(RalleViaLocalization.s_ForwardingTo + " " + forward);
            string subject = $"{RalleViaLocalization.s_SMSFrom} {from} ({sms.from})";

			// An email failure is logged but the method still reports the SMS as processed.
			try {
				EmailManager.Send(mConnMgr, mLogger, EmailManager.Sender(mConnMgr), forward, subject, sms.body);
			} catch (Exception ex) {
				mLogger.Error(ex, RalleViaLocalization.s_SMSEmailErr);
			}
			return true;
        }

        /// <summary>
        /// Reads the first two space-separated words case-insensitively and ignores the rest;
        /// "Patron pause now" maps to Stop. A double space produces an empty word, so the text is
        /// not treated as a command.
        /// </summary>
        private bool ProcessUserControlMessage(PrimaryKey inUserKey, PrimaryKey inEmployeeKey, string inMsg) {
            string[] parts = inMsg.Split(' ');
            if(parts.Length < 2){
                return false;
            }
            mLogger.Debug("Processing user control message '" + inMsg + "'");
            string noun = parts[0].ToLowerInvariant();
            string verb = parts[1].ToLowerInvariant();
            if(noun == "patron") {
                switch(verb) {
                    case "stop":
                    case "pause":
                        PatronCommand(inEmployeeKey, EPatronCmds.Stop);
                        return true;
                    case "start":
                    case "resume":
                        PatronCommand(inEmployeeKey, EPatronCmds.Start);
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Records the patron command and sends confirmation SMS
        /// </summary>
        private void PatronCommand(PrimaryKey? inEmployeeKey, EPatronCmds inCommand) {
            // With no employee key nothing is recorded and no confirmation is sent.
            try {
                if (inEmployeeKey == null) {
                    return;
                }
                mLogger.Log($"Recording patron command {inCommand} for employee {inEmployeeKey}");
                // REPLACE inserts the row and first deletes any existing row that collides on a
                // unique key of patron_cmds.
                string q = @"REPLACE patron_cmds
                                        SET RelevantDate=@RelevantDate,
                                        FK_Employees=@FK_Employees,
                                        Command=@Command";
                NonQuery query = new NonQuery(mConnMgr, q);
                query.AddInputParameter("@Command", inCommand);
                query.AddInputParameter("@FK_Employees", inEmployeeKey);
                query.AddInputParameter("@RelevantDate", DateTime.Now);
                query.Run();
                query.Close();
                // The confirmation goes to all of the employee's usable cell numbers through the
                // first SendToEmployee overload.
                SendToEmployee(mConnMgr, mLogger, $"Accepted Patron {inCommand} for {DateTime.Now.ToShortDateString()}", inEmployeeKey);
            } catch (Exception e) {
                mLogger.Error(e, $"Could not record patron command {inCommand} for employee {inEmployeeKey}");
            }
        }
	}
}
