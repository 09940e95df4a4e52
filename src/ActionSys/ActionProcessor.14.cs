/*
 * Handles action-system events that send notification messages and build result rows for matching
 * triggers. Contact lookups read names, email addresses and phone numbers by owner type through
 * parameterized queries on the shared connection manager. The temporary-password flow gets a
 * password from OpenAI, or makes a random one if that fails. It stores the password with a
 * 15-minute expiry, then emails and texts it to every address and number found for the event's
 * foreign owner. Password-reset emails carry a newly generated code that is stored in its own
 * table. Document and group-member events become a TriggerResult row only when their record is
 * found and the trigger's conditions pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Forge.OpenAI;
using Forge.OpenAI.Interfaces.Services;
using System.Text.Json.Nodes;
using HQ.App;
using HQ.Data_Access;
using HQ.ActionSys;
using System.Net.Mail;
using static HQ.ActionSys.ActionSys;
using HQ.RalleVia;



namespace HQ.ActionSys {
    public partial class ActionProcessor : IDisposable
    {
        #region DB helpers
        /// <summary>
        /// Returns (full name, number, description, country code) for each phone number of one
        /// employee whose Valid flag is null or true. The tuple element names are set only inside
        /// the loop and are not in the return type, so callers see Item1 to Item4.
        /// </summary>
        async private Task<List<(string,string,string,CountryCode)>> GetPhoneNumsForEmployee(PrimaryKey personkey ) 
        {
            // The join repeats the employee's name on every phone row. The Valid test lets rows
            // with no flag through along with rows flagged true.
            string cmd = "SELECT FirstName, LastName, Number, Descr, FK_CountryCode FROM phonenums INNER JOIN employees ON phonenums.FK_Employees=employees.PK_Index WHERE FK_Employees=@FK_Employees AND (Valid IS NULL || Valid=@Valid)";
            Query q = new Query(mConnMgr, cmd, "phonenums");
            q.AddInputParameter("@FK_Employees", personkey);
            q.AddInputParameter("@Valid", true);
            DataTable dt = await q.RunAsync();
            q.Close();
            List<(string, string, string, CountryCode)> res = new List<(string, string, string, CountryCode)>();
            foreach (DataRow r in dt.Rows) {
                // A CountryCode is built for every row from the FK_CountryCode column, with no
                // check for a null key.
                var tup = (personName: $"{r["FirstName"]} {r["LastName"]}", number: r["Number"] as string, descr: r["Descr"] as string, countrycode: new CountryCode(mConnMgr, new PrimaryKey(r, "FK_CountryCode")));
                res.Add(tup);
            }
            return res;
        }

        /// <summary>
        /// Sends the lookup to the owner-specific reader, and each reader returns (name, address)
        /// pairs. Any owner type not listed here returns null, not an empty list, so callers must
        /// test for null before they iterate.
        /// </summary>
        async private Task<List<(string, string)>> GetEmails(PrimaryKey personkey, PrimaryKey.EOwner owner) 
        {
            switch (owner) 
            {
                case PrimaryKey.EOwner.eContact:
                    return await GetEmailsForContact(personkey);

                case PrimaryKey.EOwner.eEmployee:
                    return await GetEmailsForEmployee(personkey);
                    
                case PrimaryKey.EOwner.eUser:
                    return await GetEmailsForUser(personkey);

                case PrimaryKey.EOwner.ePPTAddress:
                    return await GetEmailsForPPTAddress(personkey);

                case PrimaryKey.EOwner.eSchPolygraph:
                    return await GetEmailsForSchPolygraph(personkey);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Looks up a polygraph schedule record by its full primary key. That is one row at most,
        /// so the list holds zero or one entry, and its address may be null.
        /// </summary>
        async private Task<List<(string, string)>> GetEmailsForSchPolygraph(PrimaryKey schkey)
        {
            List<(string, string)> addrs = new List<(string, string)>();

            // get notification email for the polygraph
            string cmd = "SELECT FirstName, LastName, EmailAddr FROM sch_polygraph WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, cmd, "sch_polygraph");
            schkey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            // The name is built as "First Last". A null column still formats, so a missing first
            // name gives a leading space and no exception.
            foreach (DataRow r in dt.Rows) {
                (string name, string address) t = ($"{r["FirstName"]} {r["LastName"]}",r["EmailAddr"] as string);
                addrs.Add(t);
            }
            return addrs;
        }
        
        /// <summary>
        /// A contact can have several rows in emails, and each becomes its own entry. The contact's
        /// name is repeated on each one.
        /// </summary>
        async private Task<List<(string, string)>> GetEmailsForContact(PrimaryKey recipkey)
        {
            List<(string,string)> addrs = new List<(string, string)>();
            
            // get notification email for the contact
            string cmd = "SELECT FName, LName, Address FROM emails INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index WHERE FK_Contacts=@FK_Contacts";
            Query q = new Query(mConnMgr, cmd, "emails");
            q.AddInputParameter("@FK_Contacts", recipkey);
            DataTable dt = await q.RunAsync();
            q.Close();
            foreach (DataRow r in dt.Rows) {
                (string name, string address) t = ($"{r["FName"]} {r["LName"]}",r["Address"] as string);
                addrs.Add(t);
            }
            return addrs;
        }

        /// <summary>
        /// This mirrors the contact lookup but joins employees and reads the FirstName/LastName
        /// columns. An employee with no email rows gives an empty list.
        /// </summary>
        async private Task<List<(string, string)>> GetEmailsForEmployee(PrimaryKey recipkey)
        {
            List<(string,string)> addrs = new List<(string, string)>();

            // get notification email for the employee
            string cmd = "SELECT FirstName, LastName, Address FROM emails INNER JOIN employees ON emails.FK_Employees=employees.PK_Index WHERE FK_Employees=@FK_Employees";
            Query q = new Query(mConnMgr, cmd, "emails");
            q.AddInputParameter("@FK_Employees", recipkey);
            DataTable dt = await q.RunAsync();
            q.Close();
            foreach (DataRow r in dt.Rows) {
                (string name, string address) t = ($"{r["FirstName"]} {r["LastName"]}",r["Address"] as string);
                addrs.Add(t);
            }
            return addrs;
        }

        /// <summary>
        /// Users keep a single Email column, so this returns at most one pair, and FullName alone
        /// is used as the display name.
        /// </summary>
        async private Task<List<(string, string)>> GetEmailsForUser(PrimaryKey recipkey)
        {
            List<(string,string)> addrs = new List<(string, string)>();

            // get notification email for the user
            string cmd = "SELECT FullName, Email FROM users WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, cmd, "users");
            recipkey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            foreach (DataRow r in dt.Rows) {
                (string name, string address) t = ($"{r["FullName"]}",r["Email"] as string);
                addrs.Add(t);
            }
            return addrs;
        }

        /// <summary>
        /// PPT addresses hold their own friendly name and address, so no join is needed. Both
        /// values may be null when the columns are empty.
        /// </summary>
        async private Task<List<(string, string)>> GetEmailsForPPTAddress(PrimaryKey recipkey) 
        {
            List<(string, string)> addrs = new List<(string, string)>();

            // get notification email for the ppt address
            string cmd = "SELECT FriendlyName, EmailAddress " +
                "FROM ppt_addrs " +
                "WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, cmd, "ppt_addrs");
            recipkey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            foreach (DataRow r in dt.Rows) {
                (string name, string address) t = (r["FriendlyName"] as string, r["EmailAddress"] as string);
                addrs.Add(t);
            }
            return addrs;
        }

        #endregion

        #region message handlers

        private TriggerResult ProcessPPTNewMessage(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            return null;
        }

        /// <summary>
        /// Issues a temporary password for the event's foreign owner. The steps run in a fixed
        /// order: get a password, replace the stored row, then send by email and by SMS. It returns
        /// false only when SetupOpenAI fails, and in that case nothing is stored or sent. Every
        /// later OpenAI failure is logged, and the code falls back to a random password.
        /// </summary>
        async private Task<bool> ProcessTempPwdEvent(IUserInterface ui, Event e, Logger logger)
        {
            // OpenAI is read right after setup succeeds, but each nested null check below still
            // guards a missing service.
            if (!await SetupOpenAI(mConnMgr))
                return false;

            IOpenAIService openAI = OpenAI;
            string pwd = "";
            if (openAI != null)
            {
                var cco = openAI.ChatCompletionService;
                if(cco != null)
                {
                    try
                    {
                        // The prompt asks for a JSON reply. The parsing below expects the object
                        // to have a "password" property.
                        var ccr = new Forge.OpenAI.Models.ChatCompletions.ChatCompletionRequest(new[]
                      {
                        Forge.OpenAI.Models.ChatCompletions.ChatMessage.CreateFromUser("Create a password using English words with a total length less than 26 characters. Reply with JSON.")
                    });
                        // JSON-object response format makes the model return a parseable object
                        // instead of free text.
                        ccr.SetResponseFormatWithEnum = Forge.OpenAI.Models.Shared.ResponseFormats.Json_Object;
                        // The model name comes from the server setting CHATGPT_MODEL, and "gpt-4o"
                        // is used when that setting is absent.
                        ccr.Model = mConnMgr.GetServerValue("CHATGPT_MODEL", "gpt-4o");
                        var response = await cco.GetAsync(ccr); 
                        if (response != null && response.IsSuccess)
                        {
                            try
                            {
                                // Only the first choice is read. An empty Choices list throws
                                // here, the catch below logs it, and pwd stays empty.
                                var responseMessage = response.Result.Choices[0].Message.Content.ToString();
                                logger.Debug("Received OpenAI response");
                                var jsonObject = JsonObject.Parse(responseMessage);
                                // If the reply has no "password" key, the indexer returns null and
                                // ToString throws. The catch below logs it, and pwd stays empty,
                                // which sends control to the random fallback.
                                pwd = jsonObject["password"].ToString().Trim();
                            }
                            catch(Exception ex) 
                            {
                                logger.Error(ex, "Error parsing OpenAI response");
                            }
                        }
                        else
                        {
                            // A failed response may carry no ErrorResponse. The null-conditional
                            // then gives a null message, and the log line ends after the colon.
                            string error = response == null ? "chat.GetAsync response is null" : response.ErrorResponse?.Error.Message;
                            logger.Error("OpenAI request failed: " + error);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Error calling OpenAI");
                    }
                }
                else
                {
                    logger.Error("OpenAI ChatCompletionService is not available");
                }
            }
            else
            {
                logger.Error("OpenAI is not available");
            }

            // if the password is still not set, just generate random junk
            if (pwd == null || pwd.Length == 0) {
                // Each draw is 10000 to 99998 and is written as lowercase hex, so 4 or 5 digits.
                // For example, 10000 becomes "2710" and 65535 becomes "ffff", giving a password
                // like "2710-ffff".
                int t = RandomNumberGenerator.GetInt32(10000, 99999);
                pwd = t.ToString("X").ToLower();
                t = RandomNumberGenerator.GetInt32(10000, 99999);
                pwd += "-" + t.ToString("X").ToLower();
            }

            // update the database for the temp password
            string cmd = "DELETE FROM pwd_temp WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
            // Any earlier temporary password for this owner and key is deleted first, so the
            // insert below leaves just one row for them as far as this method goes.
            NonQuery db = new NonQuery(mConnMgr, cmd);
            db.AddInputParameter("@OwnerKey", e.ForeignKey);
            db.AddInputParameter("@Owner", (int)e.ForeignOwner);
            db.Run();
            // The same NonQuery object is reused through Reset, which requires the parameters to
            // be added again.
            cmd = "INSERT INTO pwd_temp SET Owner=@Owner, OwnerKey=@OwnerKey, Code=@Code, CodeExp=@CodeExp";
            db.Reset(cmd);
            db.AddInputParameter("@OwnerKey", e.ForeignKey);
            db.AddInputParameter("@Owner", (int)e.ForeignOwner);
            db.AddInputParameter("@Code", pwd);
            // The expiry uses local time, 15 minutes ahead, which matches the wording of the
            // email.
            db.AddInputParameter("@CodeExp", DateTime.Now.AddMinutes(15));
            db.Run();
            db.Close();

            // locate email
            cmd = "SELECT Address FROM emails WHERE ";
            // The query is chosen by the type of the event's foreign owner. Employees and contacts
            // read the emails table, users read their own Email column, and any other type sets
            // cmd to null and skips the email step.
            switch (e.ForeignOwner) {
                case PrimaryKey.EOwner.eEmployee:
                    cmd += "FK_Employees=@Key";
                    break;
                case PrimaryKey.EOwner.eContact:
                    cmd += "FK_Contacts=@Key";
                    break;
                case PrimaryKey.EOwner.eUser:
                    // The column is aliased to Address so the same reading loop below works for
                    // every owner type.
                    cmd = "SELECT Email AS Address FROM users WHERE PK_Index=@Key";
                    break;
                default:
                    cmd = null;
                    break;
            }
            if (cmd != null) {
                Query q = new Query(mConnMgr, cmd, "emails");
                q.AddInputParameter("@Key", e.ForeignKey);
                DataTable dt = q.Run();
                q.Close();
                // The HTML is built once and reused for every address. Rows with a null or empty
                // address are skipped.
                if (dt.Rows.Count > 0) {
                    // prepare the html data
                    string html = PrepareTempPwdResponse(pwd, e, logger);
                    foreach (DataRow r in dt.Rows) {
                        string? em = r["Address"] as string;
                        if(!string.IsNullOrEmpty(em))
                            SendTempPwdResponse(ui, e, logger, em, html);
                    }
                }
            }

            // locate phone numers
            cmd = "SELECT Number, FK_CountryCode FROM phonenums WHERE ";
            // Phone lookup follows the same owner switch. For users it goes from the user to the
            // linked employee, and only a user with a linked employee that has phone rows gets an
            // SMS.
            switch (e.ForeignOwner)
            {
                case PrimaryKey.EOwner.eEmployee:
                    cmd += "FK_Employees=@Key";
                    break;
                case PrimaryKey.EOwner.eContact:
                    cmd += "FK_Contacts=@Key";
                    break;
                case PrimaryKey.EOwner.eUser:
                    // The LEFT JOIN to employees is followed by an INNER JOIN on phonenums, so
                    // users with no linked employee drop out and return no rows.
                    cmd = "SELECT Number, phonenums.FK_CountryCode FROM users LEFT JOIN employees ON users.FK_Employees=employees.PK_Index INNER JOIN phonenums ON phonenums.FK_Employees=employees.PK_Index WHERE users.PK_Index=@Key";
                    break;
                default:
                    cmd = null;
                    break;
            }
            if (cmd != null)
            {
                Query q = new Query(mConnMgr, cmd, "phonenums");
                q.AddInputParameter("@Key", e.ForeignKey);
                DataTable dt = q.Run();
                q.Close();
                if (dt.Rows.Count > 0)
                {
                    // prepare the code data
                    string sms = PrepareTempPwdResponseSMS(pwd, e, logger);
                    foreach (DataRow r in dt.Rows)
                    {
                        string? em = r["Number"] as string;
                        if (!string.IsNullOrEmpty(em))
                        {
                            // The country code is null when FK_CountryCode is null, and that null
                            // is passed on to SMSManager.
                            CountryCode cc = r.IsNull("FK_CountryCode") ? null : new CountryCode(mConnMgr, new PrimaryKey(r, "FK_CountryCode"));
                            SendTempPwdResponseSMS(ui, e, logger, em, cc, sms);
                        }
                    }
                }
            }

            // True is returned whether or not any email or SMS was found or sent. Send failures
            // are handled inside the send helpers.
            return true;
        }

        /// <summary>
        /// Builds the temporary-password email: a header table using the site background and logo
        /// images, then the message text and the password. The e and logger parameters are not used
        /// in the body.
        /// </summary>
        private string PrepareTempPwdResponse(string inPassword, Event e, Logger logger)
        {
            string background = "https://portal.contoso.example/images/hback.gif";
            string logo = "https://portal.contoso.example/images/hleft.gif";
            string html = "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' " + 
                "'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'><html " + 
                "xmlns='http://www.w3.org/1999/xhtml' ><head>" + 
                "    <title>Temporary Password</title></head><body>" + 
                "    <form id='headerimage' action=''>" + 
                "        <table cellpadding='0' cellspacing='0' background='" + background + "' style='width: 100%; height: 100px'>" + 
                "            <tr>" + 
                "                <td width='100'> <img src='" + logo + "' width='411px' " + 
                "alt='' style='height:100px' />  </td>" + 
                "                <td width='90%'> </td>" + 
                "            </tr>" + "        </table>" + 
                "    </form>";
            // The password is HTML-encoded, so characters in a model-made password such as < or &
            // show as written and cannot change the markup.
            html += "<p>Thank you for choosing Contoso Security, Inc.  Your temporary password is provided below. " +
                    "This password is valid for 15 minutes from the time it was requested. If you did not request this password, " +
                    "you may ignore this message.</p>" +
                "<b>Be sure to enter the password exactly as shown.</b><br /><br />" +
                "Temporary Password: <b>" + WebUtility.HtmlEncode(inPassword) + "</b>";

            html += "</body></html>";

            return html;
        }

        /// <summary>
        /// The SMS text is plain, with newline-separated lines and the password placed as is, with
        /// no encoding.
        /// </summary>
        private string PrepareTempPwdResponseSMS(string inPassword, Event e, Logger logger)
        {
            string sms = "Contoso Security\nTemporary Password\n" + inPassword +
                "\n\nDo not share this password with anyone. Contoso will never request this password from you. " +
                "\n\nIf you did not request this password, " +
                "you may ignore this message.";
            return sms;
        }

        /// <summary>
        /// Sends one HTML email. If the send throws, an event that has no fire time gets FireTime
        /// set five minutes ahead and a retry message is logged. An event that already has a fire
        /// time is only logged with a no-retry message.
        /// </summary>
        private void SendTempPwdResponse(IUserInterface ui, Event e, Logger logger, string inEmailAddr, string html)
        {
            string from = "it@contoso.example";
            string subject = "Temporary Password";

            try
            {
                // A null body skips sending without touching the event's fire time.
                if (html == null)
                    return;
                MailMessage msg = new MailMessage(from, inEmailAddr, subject, html);
                msg.IsBodyHtml = true;
                EmailManager.Send(mConnMgr, logger, msg);                
            }
            catch (Exception ex)
            {
                if (e.HasFireTime)
                    logger.Error(ex, "Error Sending " + subject + ".  Will NOT retry.");
                else
                {
                    e.FireTime = DateTime.Now.AddMinutes(5);
                    logger.Error(ex, "Error Sending " + subject + ".  Will retry in 5 minutes.");
                }
            }
        }

        /// <summary>
        /// Sends one SMS through SMSManager. Unlike the email sender, it has no try/catch, so an
        /// exception from Send reaches the caller and stops the loop over the other numbers.
        /// </summary>
        private void SendTempPwdResponseSMS(IUserInterface ui, Event e, Logger logger, string inPhoneNum, CountryCode inCountryCode, string sms)
        {
            logger.Log("SendTempPwdResponseSMS - sending temporary password");
            SMSManager.Send(mConnMgr, logger, sms, inPhoneNum, inCountryCode);
        }

        /// <summary>
        /// Sends password-reset emails to the event's foreign owner. It returns false for an owner
        /// type other than employee, contact or user, and also when no email rows are found.
        /// Otherwise it returns true, even when every address is empty.
        /// </summary>
        private bool ProcessPwdResetEvent(IUserInterface ui, Event e, Logger logger)
        {
            // locate email
            string cmd = "SELECT Address FROM emails WHERE ";
            switch (e.ForeignOwner)
            {
                case PrimaryKey.EOwner.eEmployee:
                    cmd += "FK_Employees=@Key";
                    break;
                case PrimaryKey.EOwner.eContact:
                    cmd += "FK_Contacts=@Key";
                    break;
                case PrimaryKey.EOwner.eUser:
                    cmd = "SELECT Email AS Address FROM users WHERE PK_Index=@Key";
                    break;
                default:
                    return false;
            }
            Query q = new Query(mConnMgr, cmd, "emails");
            q.AddInputParameter("@Key", e.ForeignKey);
            DataTable dt = q.Run();
            q.Close();
            // The HTML is prepared only after rows are found. Preparing it makes a new reset code
            // and database row, so none is created when there is no address.
            if (dt.Rows.Count == 0)
                return false;

            // prepare the html data
            string html = PreparePwdResetResponse(e, logger);
            foreach(DataRow r in dt.Rows)
            {
                string? em = r["Address"] as string;
                if (!string.IsNullOrEmpty(em))
                    SendPwdResetResponse(ui, e, logger, em, html);
            }

            return true;
        }

        /// <summary>
        /// Makes a reset code from four random hex groups and retries until it finds one that is
        /// not already in pwd_reset. It then inserts the code with the owner and a 16-minute expiry
        /// and returns it. It returns null after ten collisions.
        /// </summary>
        private string? GenPwdResetCode(PrimaryKey inKey, PrimaryKey.EOwner inOwner, Logger logger)
        {
            // generate a unique code
            string cmd = "SELECT COUNT(*) FROM pwd_reset WHERE ResetCode=@ResetCode";
            Query q = new Query(mConnMgr, cmd, "pwd_reset");
            int lim = 0;
            // With lim++ < 10, lim goes 0 to 9 before the check fails, which gives exactly ten
            // tries.
            while (lim++ < 10)
            {
                // Each group is GetInt32(int.MaxValue), a value from 0 to 2147483646, written as 1
                // to 8 uppercase hex digits with no leading zeros. For example, 255 becomes "FF".
                string code = $"{RandomNumberGenerator.GetInt32(int.MaxValue).ToString("X")}-{RandomNumberGenerator.GetInt32(int.MaxValue).ToString("X")}-{RandomNumberGenerator.GetInt32(int.MaxValue).ToString("X")}-{RandomNumberGenerator.GetInt32(int.MaxValue).ToString("X")}";
                q.Reset(cmd);
                q.AddInputParameter("@ResetCode", code);
                // The COUNT(*) result is unboxed as long, so the provider must return a 64-bit
                // integer here or the cast throws.
                if ((long)q.Run().Rows[0][0] == 0)
                {
                    q.Close();
                    // create the database record
                    cmd = "INSERT pwd_reset SET " +
                        "Owner=@Owner, OwnerKey=@OwnerKey, ResetCode=@ResetCode, Exp=@Exp";
                    NonQuery qn = new NonQuery(mConnMgr, cmd);
                    qn.AddInputParameter("@Owner", (int)inOwner);
                    qn.AddInputParameter("@OwnerKey", inKey);
                    qn.AddInputParameter("@ResetCode", code);
                    // The stored expiry is 16 minutes ahead, while the email text states 15
                    // minutes.
                    qn.AddInputParameter("@Exp", DateTime.Now.AddMinutes(16));
                    qn.Run();
                    qn.Close();

                    logger.Debug($"Created password reset code for {inOwner} {inKey}");
                    return code;
                }
            }
            q.Close();

            // unable to create a unique code, so just fail this
            logger.Error($"Could not create password reset code for {inOwner} {inKey}");
            return null;
        }

        /// <summary>
        /// Builds the reset email with owner-specific wording. Users get a code to paste for a
        /// one-time login, employees get a portal link, and contacts get a link to their own
        /// company's site along with that company's header images. It returns null if no code could
        /// be made or the owner type is not one of these.
        /// </summary>
        private string PreparePwdResetResponse(Event e, Logger logger)
        {
            // Every call stores a new reset code, so each call leaves its own pwd_reset row.
            string code = GenPwdResetCode(e.ForeignKey, e.ForeignOwner, logger);
            if (code == null)
                return null;

            string access = "";
            string background = "https://portal.contoso.example/images/hback.gif";
            string logo = "https://portal.contoso.example/images/hleft.gif";

            switch (e.ForeignOwner)
            {
                case PrimaryKey.EOwner.eUser:
                    access = "<p>To reset your password, copy the following code and paste it into the field in HQ for a one-time login. Then, use the Change Password menu item to create a new password.</p>" +
                        $"<h2>Access Code: {code}</h2>";
                    break;
                case PrimaryKey.EOwner.eEmployee:
                    access = "<p>To reset your password, click the following link and follow the instructions on the website.</p>" +
                        $"<a href='https://portal.contoso.example/?ResetPwd={code}'>Access Polygraph Web App</a>";
                    break;
                case PrimaryKey.EOwner.eContact:
                    {
                        // For contacts, the background, logo and link host all come from the
                        // CompanyInfo tied to the contact, replacing the defaults above.
                        CompanyInfo ci = GetCompanyInfoForContact(mConnMgr, e.ForeignKey);
                        background = ci.TitleImageBack;
                        logo = ci.TitleImageL;
                        access = "<p>To reset your password, click the following link and follow the instructions on the website.</p>" +
                        $"<a href='{ci.CreateURL("clienthq", "https")}?ResetPwd={code}'>Access ClientHQ</a>";
                    }
                    break;

                // Other owner types return null after a code has already been inserted.
                default:
                    return null;
            }

            string html = "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' " +
                "'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'><html " +
                "xmlns='http://www.w3.org/1999/xhtml' ><head>" +
                "    <title>Password Reset</title></head><body>" +
                "    <form id='headerimage' action=''>" +
                "        <table cellpadding='0' cellspacing='0' background='" + background + "' style='width: 100%; height: 100px'>" +
                "            <tr>" +
                "                <td width='100'> <img src='" + logo + "' width='411px' " +
                "alt='' style='height:100px' />  </td>" +
                "                <td width='90%'> </td>" +
                "            </tr>" + "        </table>" +
                "    </form>" +
                "<p>Thank you for choosing Contoso Security, Inc.  Please follow the instructions below to reset your password. " +
                    "This information is valid for 15 minutes.</p>" +
                access +
                "</body></html>";

            return html;
        }

        /// <summary>
        /// Uses the same retry-on-failure rule as the temporary-password sender. It also accepts a
        /// null body and tries once to build it again, which makes another reset code.
        /// </summary>
        private void SendPwdResetResponse(IUserInterface ui, Event e, Logger logger, string inEmailAddr, string html)
        {
            string from = "it@contoso.example";
            string subject = "Password Reset Request";

            try
            {
                // This second try helps only if the first code failed by chance. An owner type
                // with no reset wording still gives null, and the method returns without sending.
                if (html == null) 
                    html = PreparePwdResetResponse(e, logger);
                if(html == null)
                    return;
                MailMessage msg = new MailMessage(from, inEmailAddr, subject, html);
                msg.IsBodyHtml = true;
                EmailManager.Send(mConnMgr, logger, msg);
            }
            catch (Exception ex)
            {
                if (e.HasFireTime)
                    logger.Error(ex, "Error Sending " + subject + ".  Will NOT retry.");
                else
                {
                    e.FireTime = DateTime.Now.AddMinutes(5);
                    logger.Error(ex, "Error Sending " + subject + ".  Will retry in 5 minutes.");
                }
            }
        }

        /// <summary>
        /// Turns a document event into one TriggerResult row. The row holds filename, description,
        /// expiration, category and a blank Actions cell. It returns null when the document key
        /// does not match exactly one row, and also when the trigger's conditions fail.
        /// </summary>
        private TriggerResult ProcessDocumentEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            // The event code is cast through int into the document-event enum so it can be shown
            // by name.
            string strEvent = ActionSys.EventMessage((ActionSys.EDocumentEvents)(int)e.EventCode);
            logger.Debug("Processing Document Event: " + strEvent);
            ui.ShowMessage("Processing Document Event: " + strEvent);

            // first, get the record information
            string cmd = "SELECT documents.Descr, Filename, Expiration, doctypes.Descr AS DocType " +
                "FROM documents LEFT JOIN doctypes ON documents.FK_DocTypes=doctypes.PK_Index " +
                "WHERE documents." + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, cmd, "documents");
            e.OwnerKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();

            // validate
            if (dt.Rows.Count != 1)
            {
                // Zero rows means the document is gone, and more than one means the key was not
                // unique. Both end processing with null.
                logger.Error("Could not process document event " + e.OwnerKey.Index.ToString() + ": count=" + dt.Rows.Count.ToString());
                ui.ShowMessage("Error Processing event");
                return null;
            }
            DataRow row = dt.Rows[0];

            // check conditions
            if(!TriggerConditions.MeetsConditions(mConnMgr, (EDocumentEvents)e.EventCode, e.OwnerKey, trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner, e.ForeignKey, e.ForeignOwner))
            {
                // conditions don't match
                ui.ClearMessage();
                logger.Debug("Conditions test failed");
                return null;
            }

            string[] Columns = new string[] { "Filename", "Description", "Expiration", "Category", "Actions" };
            string[] Fields = null;
            string divName = null;
            PrimaryKey divKey = null;
            PrimaryKey[] eDivisions = null;
            // The result ties back to the document through OwnerKey and Owner, so a consumer can
            // act on the record in that row.
            TriggerResult res = new TriggerResult {
                EventName = strEvent,
                EventDetails = divName,
                Division = divKey,
                Divisions = eDivisions,
                Row = new TriggerResultRow {
                    Key = e.OwnerKey,
                    KeyOwner = e.Owner
                },
                Columns=Columns
            };
            if (Fields == null)
            {
                // A null Expiration shows as "None". Otherwise the date uses the current culture's
                // short date format. The final empty string is the Actions cell.
                res.Row.Fields = new string[] { row["FileName"] as string,
                                            row["Descr"] as string,
                                            (row.IsNull("Expiration")) ? "None" : ((DateTime)row["Expiration"]).ToShortDateString(),
                                            row["DocType"] as string,
                                            ""};
            }
            else
            {
                res.Row.Fields = Fields;
            }
            // ActionsField points at the last column. With five fields, that is index 4, the
            // trailing empty cell.
            res.Row.ActionsField = res.Row.Fields.Length - 1;

            ui.ClearMessage();
            logger.Debug("Completed processing event");
            return res;
        }

        /// <summary>
        /// Uses the same pattern as the document handler for group-membership events. It looks up
        /// the group name through the membership row, checks the trigger conditions, and returns a
        /// two-column row of group name and Actions.
        /// </summary>
        private TriggerResult ProcessGroupMemberEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            string strEvent = ActionSys.Event((ActionSys.EGeneralEvents)e.EventCode);
            logger.Debug("Processing Group Member Event: " + strEvent);
            ui.ShowMessage("Processing Group Member Event: " + strEvent);

            // first, get the record information
            string cmd = "SELECT empgroups.Name FROM empgroupmems LEFT JOIN empgroups ON empgroupmems.FK_Groups=empgroups.PK_Index " +
                "WHERE empgroupmems." + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, cmd, "empgroupmems");
            e.OwnerKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();

            // validate
            if (dt.Rows.Count != 1)
            {
                // The event code is included in the log so a failed lookup can be linked to the
                // kind of membership change.
                logger.Error("Could not process group member event " + e.OwnerKey.Index.ToString() + ": count=" + dt.Rows.Count.ToString() +
                    "  Event=" + e.EventCode.ToString());
                ui.ShowMessage("Error Processing event");
                return null;
            }
            DataRow row = dt.Rows[0];

            // check conditions
            if (!TriggerConditions.MeetsConditions(mConnMgr, (EGeneralEvents)e.EventCode, e.OwnerKey, trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner, e.ForeignKey, e.ForeignOwner))
            {
                // conditions don't match
                ui.ClearMessage();
                logger.Debug("Conditions test failed");
                return null;
            }

            string[] Columns = new string[] { "Group", "Actions" };
            string[] Fields = null;
            string divName = null;
            PrimaryKey divKey = null;
            PrimaryKey[] eDivisions = null;
            TriggerResult res = new TriggerResult {
                EventName = strEvent,
                EventDetails = divName,
                Division = divKey,
                Divisions = eDivisions,
                Row = new TriggerResultRow {
                    Key = e.OwnerKey,
                    KeyOwner = e.Owner
                },
                Columns = Columns
            };
            if (Fields == null)
            {
                // The LEFT JOIN gives a null Name when the group row is missing, and that shows as
                // a null cell, not an error.
                res.Row.Fields = new string[] { row["Name"] as string, ""};
            }
            else
            {
                res.Row.Fields = Fields;
            }
            // With two fields, ActionsField is 1, the empty Actions cell.
            res.Row.ActionsField = res.Row.Fields.Length - 1;

            ui.ClearMessage();
            logger.Debug("Completed processing event");
            return res;
        }

        /// <summary>
        /// Runs before normal user-event handling. It always returns true and only adds the
        /// checklist-assignment email for one event code.
        /// </summary>
        bool PreProcessUserEvent(IUserInterface ui, Event e, Logger logger)
        {
            if(e.EventCode == (uint)HQ.Users.User.EUserEvents.eAssignedToChecklistItem)
            {
                // send an email so they know
                SendUserAssignedToChecklistNotification(ui, e, logger);
            }
            return true;
        }

        /// <summary>
        /// Emails a user about a checklist assignment. The event's ForeignKey points at the
        /// checklist row and its OwnerKey at the user. The method returns quietly when there is no
        /// ForeignKey, no checklist, no user row or an empty address.
        /// </summary>
        private void SendUserAssignedToChecklistNotification(IUserInterface ui, Event e, Logger logger)
        {
            if (e.ForeignKey == null)
                return;

            // get data about the checklist
            string cmd = "SELECT checklist.Comments, checklist.CustomName, checklist.DueDate,checklist_templates.Name FROM checklist LEFT JOIN checklist_templates ON checklist.FK_CLTemplate=checklist_templates.PK_Index WHERE checklist." + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, cmd, "checklist");
            e.ForeignKey.AddWhereParms(q);
            DataTable dt = q.Run();
            // The query is closed on this early return. On the main path it is kept open and
            // reused for the user lookup below.
            if (dt.Rows.Count == 0) {
                q.Close();
                return;
            }
            DataRow row = dt.Rows[0];
            // A custom name takes priority over the template name. A null template name from the
            // LEFT JOIN leaves the name null, and it then encodes to an empty string.
            string name = row.IsNull("CustomName") ? (row["Name"] as string) : (row["CustomName"] as string);
            // The due date becomes nullable, and a missing date shows as an empty table cell
            // because of the null-conditional below.
            DateTime? due = row.IsNull("DueDate") ? null : (DateTime?)row["DueDate"];
            string comments = row["Comments"] as string;
            // Event comments are appended after the stored comments with "; ". For example, "Call
            // vendor" and "urgent" become "Call vendor; urgent". If the stored comments are empty,
            // only the event's comments are used.
            if(e.Comments != null)
                comments = string.IsNullOrEmpty(comments) ? e.Comments : comments + "; " + e.Comments;

            string html = "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' " +
                "'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'><html " +
                "xmlns='http://www.w3.org/1999/xhtml' ><style>table { border: 1px solid black; border-collapse: collapse; }td { border: 1px solid grey; }</style><head>" +
                "    <title>Assigned to Checklist Item</title></head><body>" +
                "    <form id='headerimage' action=''>" +
                "        <table cellpadding='0' cellspacing='0' background='https://portal.contoso.example/images/hback.gif' style='width: 100%; height: 100px'>" +
                "            <tr>" +
                "                <td width='100' style='border:none;'> <img src='https://portal.contoso.example/images/hleft.gif' width='411px' " +
                "alt='' style='height:100px' />  </td>" +
                "                <td width='90%' style='border:none;'> </td>" +
                "            </tr>" + "        </table>" +
                "    </form>" +
                "<p>You have been assigned to the following checklist item:</p>" + 
                "<table>" +
                $"  <tr><td><b>Checklist</b></td><td>{WebUtility.HtmlEncode(name)}</td></tr>" +
                $"  <tr><td><b>Comments</b></td><td>{WebUtility.HtmlEncode(comments)}</td></tr>" +
                $"  <tr><td><b>Due Date</b></td><td>{due?.ToShortDateString()}</td></tr>" +
                $"</table>" +
               "</body></html>";

            // get assigned user email
            cmd = "SELECT Email FROM users WHERE " + PrimaryKey.WhereClause;
            // Reset replaces the checklist query on the same Query object. The user key's WHERE
            // parameters must be added after the reset.
            q.Reset(cmd);
            e.OwnerKey.AddWhereParms(q);
            dt = q.Run();
            q.Close();
            if (dt.Rows.Count == 0)
                return;
            // Only the first user row is used, because a full primary key matches at most one row.
            string address = dt.Rows[0]["Email"] as string;
            if (string.IsNullOrEmpty(address))
                return;
            MailMessage msg = new MailMessage("polygraph@contoso.example", address, "Assigned to Checklist", html);
            msg.IsBodyHtml = true;
            // BCC for notification
            msg.Bcc.Add("assignments@contoso.example");

            // The assigned user and the fixed BCC address get the same message in a single send.
            // No exception is caught here, unlike the password senders.
            EmailManager.Send(mConnMgr, logger, msg);

        }
        #endregion

    }
}
