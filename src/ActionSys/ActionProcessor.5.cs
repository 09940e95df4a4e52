/*
 * Builds and sends "polygraph scheduled" notifications and resolves the division branding
 * (CompanyInfo) they use. SendPolygraphScheduledNotification reads the schedule's contact details
 * and contract options for a test series or schedule row. It may send an SMS, and then either
 * mails every test contact of the owner or mails the one contact in the event's foreign key.
 * Company info is looked up by division key or prefix and kept in a shared static cache, so later
 * lookups for the same division skip the database. GetMessageForScheduledPoly assembles the
 * plain-text body, HTML page, title and iCalendar event for a schedule from the schedule, fee,
 * site and server settings.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using HQ.Data_Access;
using static HQ.Polygraphs.PolyScheduler;
using static HQ.Tests;
using Ical.Net.CalendarComponents;
using Ical.Net;

namespace HQ.ActionSys
{
    public partial class ActionProcessor : IDisposable
    {
        /// <summary>
        /// Does nothing if the owner row is missing or the scheduled time has already passed.
        /// Recipients depend on e.ForeignKey: if it is null, all test contacts of the owner get the
        /// message; if it is a contact, only that contact does.
        /// </summary>
        private void SendPolygraphScheduledNotification(IUserInterface ui, Event e, HQ.App.Logger logger)
        {
            PrimaryKey schKey = null;
            PrimaryKey inspKey = null;
            string phoneNum = null;
            string email = null;
            HQ.Data_Access.CountryCode countryCode = null;
            DateTime? dtSch = null;
            // Stays eNone unless a query row is read, so neither restriction flag applies to an
            // owner type that matches no branch below.
            Contract.EContractOptions contractOptions = Contract.EContractOptions.eNone;

            // An empty prefix makes GetCompanyInfo skip the database and return (and cache) a
            // blank CompanyInfo. That is the result when e.Owner matches neither branch.
            string prefix = "";
            CLang lang = CLang.Default;

            // A test series reaches its schedule through sch_polygraph.FK_TestSeries. The contract
            // options and division prefix come from the poly authorization's contract, client and
            // division.
            if (e.Owner == PrimaryKey.EOwner.eTestSeries)
            {
                string selSQL = @"SELECT ContractOptions, sch_polygraph.PK_Index AS SchPolyKey, testseries.FK_Employees, testseries.Lang,sch_polygraph.PhoneNum, sch_polygraph.FK_CountryCode, sch_polygraph.EmailAddr, sch_polygraph.DateTime, divisions.Prefix "
                    + "FROM testseries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index "
                    + "INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index "
                    + "INNER JOIN clients ON clients.PK_Index=contracts.FK_Clients "
                    + "INNER JOIN divisions ON divisions.PK_Index=clients.FK_Divisions "
                    + "INNER JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index "
                    + "WHERE testseries.PK_Index=@PK_Index";
                Query qry = new Query(mConnMgr, selSQL, "testseries");
                qry.AddInputParameter("@PK_Index", e.OwnerKey);
                DataTable dtResults = qry.Run();
                qry.Close();

                // With inner joins on every table, a test series with no schedule row, or a broken
                // chain to its division, yields no row and ends the method silently. If several
                // schedule rows match, only the first is read.
                if (dtResults.Rows.Count == 0)
                    return;

                // The column is read as a long and then cast to the flags enum, so a column of
                // another integer type would throw InvalidCastException here.
                contractOptions = (Contract.EContractOptions)(long)dtResults.Rows[0]["ContractOptions"];

                if (!dtResults.Rows[0].IsNull("SchPolyKey"))
                    schKey = new PrimaryKey(dtResults.Rows[0], "SchPolyKey", PrimaryKey.EOwner.eUnknown);

                if (!dtResults.Rows[0].IsNull("FK_Employees"))
                    inspKey = new PrimaryKey(dtResults.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);

                phoneNum = dtResults.Rows[0]["PhoneNum"] as string;
                // The country code is loaded as its own object only when the foreign key is
                // present; otherwise it stays null.
                countryCode = dtResults.Rows[0].IsNull("FK_CountryCode") ? null : new HQ.Data_Access.CountryCode(mConnMgr, new PrimaryKey(dtResults.Rows[0], "FK_CountryCode", PrimaryKey.EOwner.eUnknown), false);
                email = dtResults.Rows[0]["EmailAddr"] as string;
                prefix = dtResults.Rows[0]["Prefix"] as string;
                // A null schedule time leaves dtSch empty, and the past-time check below then lets
                // the notification go ahead.
                if (!dtResults.Rows[0].IsNull("DateTime"))
                    dtSch = (DateTime)dtResults.Rows[0]["DateTime"];
                if (!dtResults.Rows[0].IsNull("Lang"))
                    lang = CLang.GetLanguage((CLang.ELang)(byte)dtResults.Rows[0]["Lang"]);
            }
            else if (e.Owner == PrimaryKey.EOwner.eSchPolygraph)
            {
                // Same data as the test-series query, but read directly from the schedule row,
                // whose own key becomes schKey.
                string selSQL = @"SELECT ContractOptions, FK_Employees, PhoneNum, sch_polygraph.FK_CountryCode, EmailAddr,sch_polygraph.Lang, sch_polygraph.DateTime, divisions.Prefix "
                    + "FROM sch_polygraph "
                    + "INNER JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index "
                    + "INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index "
                    + "INNER JOIN clients ON clients.PK_Index=contracts.FK_Clients "
                    + "INNER JOIN divisions ON divisions.PK_Index=clients.FK_Divisions "
                    + "WHERE sch_polygraph.PK_Index=@PK_Index";
                Query qry = new Query(mConnMgr, selSQL, "sch_polygraph");
                qry.AddInputParameter("@PK_Index", e.OwnerKey);
                DataTable dtResults = qry.Run();
                qry.Close();

                // Unlike the test-series branch, this one requires exactly one row; zero or
                // several rows end the method.
                if (dtResults.Rows.Count != 1)
                    return;

                contractOptions = (Contract.EContractOptions)(long)dtResults.Rows[0]["ContractOptions"];
                schKey = e.OwnerKey;
                if (!dtResults.Rows[0].IsNull("FK_Employees"))
                    inspKey = new PrimaryKey(dtResults.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);

                phoneNum = dtResults.Rows[0]["PhoneNum"] as string;
                countryCode = dtResults.Rows[0].IsNull("FK_CountryCode") ? null : new HQ.Data_Access.CountryCode(mConnMgr, new PrimaryKey(dtResults.Rows[0], "FK_CountryCode", PrimaryKey.EOwner.eUnknown), false);
                email = dtResults.Rows[0]["EmailAddr"] as string;
                prefix = dtResults.Rows[0]["Prefix"] as string;
                dtSch = (DateTime)dtResults.Rows[0]["DateTime"];
                if (!dtResults.Rows[0].IsNull("Lang"))
                    lang = CLang.GetLanguage((CLang.ELang)(byte)dtResults.Rows[0]["Lang"]);
            }

            // Compared against local time, e.g. a schedule at 09:00 today checked at 10:00 returns
            // here and sends nothing.
            if(dtSch.HasValue && dtSch.Value < DateTime.Now)
                return;

            CompanyInfo info = GetCompanyInfo(mConnMgr, prefix);
            if (e.ForeignKey == null)
            {
                // The SMS goes out before the general restriction check. A contract with only
                // eRestrictNotifications set still gets the SMS but no emails.
                if ((contractOptions & Contract.EContractOptions.eRestrictSMSNotifications) == 0)
                    SendPolygraphScheduledSMS(schKey, inspKey, lang, phoneNum, countryCode, email, logger);
                if ((contractOptions & Contract.EContractOptions.eRestrictNotifications) != 0)
                {
                    logger.Log($"{ActionSysLocalization.s_NotiRestricted} - SendPolygraphScheduledNotification cancelled");
                    return;
                }

                logger.Log($"{ActionSysLocalization.s_SendingToAllTC} ({e.Owner} {e.OwnerKey})");

                // Test contacts are linked to the same (Owner, OwnerKey) pair as the event, so
                // series-level and schedule-level contacts are kept apart.
                string selSQL = @"SELECT FK_Contacts FROM testcontacts WHERE testcontacts.Owner=@Owner AND testcontacts.OwnerKey=@OwnerKey";
                Query qry = new Query(mConnMgr, selSQL, "testcontacts");
                qry.AddInputParameter("@Owner", e.Owner);
                qry.AddInputParameter("@OwnerKey", e.OwnerKey);
                DataTable dtResults = qry.Run();
                qry.Close();

                logger.Debug($"Found {dtResults.Rows.Count} contacts");
                // Subject and body are built only once contacts exist, and always in
                // CLang.Default, not the examinee's language read above. The same text is then
                // reused for every contact.
                if (dtResults.Rows.Count == 0)
                    return;

                (string subject, string body) = PreparePolygraphScheduledNotification(e, logger, info, CLang.Default);

                foreach (DataRow row in dtResults.Rows)
                {
                    PrimaryKey contactKey = new PrimaryKey(row, "FK_Contacts", PrimaryKey.EOwner.eUnknown);
                    SendPolygraphScheduledNotification(ui, e, logger, contactKey, subject, body, info);
                }
            } else if (e.ForeignOwner == PrimaryKey.EOwner.eContact)
            {
                // Subject and body are passed as null here, so the per-contact overload receives
                // no prebuilt text in this case.
                logger.Log(ActionSysLocalization.s_SendingToOneTC);
                SendPolygraphScheduledNotification(ui, e, logger, e.ForeignKey, null, null, info);
            }
            return;
        }

        /// <summary>
        /// Linear scan of the shared cache. A match is either a case-insensitive prefix equal to
        /// inDiv, or, when inDiv parses as a long, a cached entry whose Key equals that number. For
        /// example, "12" matches the entry with key 12.
        /// </summary>
        private static CompanyInfo CheckCompanyInfoCache(string inDiv)
        {
            foreach (CompanyInfo ci in sCompanyInfoCache)
            {
                if (ci.Prefix.Equals(inDiv, StringComparison.OrdinalIgnoreCase))
                    return ci;
                if (long.TryParse(inDiv, out long val))
                    if (ci.Key == val)
                        return ci;
            }
            return null;
        }

        /// <summary>
        /// Converts the key's index to its decimal string so the string overload can match it
        /// against PK_Index in both the cache and the query.
        /// </summary>
        public static CompanyInfo GetCompanyInfo(ConnMgr inConnMgr, PrimaryKey inDiv)
        {
            return GetCompanyInfo(inConnMgr, inDiv.Index.ToString());
        }

        public static async Task<CompanyInfo> GetCompanyInfoAsync(ConnMgr inConnMgr, PrimaryKey inDiv)
        {
            return await GetCompanyInfoAsync(inConnMgr, inDiv.Index.ToString());
        }

        /// <summary>
        /// Returns a cached entry when one matches; otherwise it queries the division by key or
        /// prefix and caches the result.
        /// </summary>
        public static CompanyInfo GetCompanyInfo(ConnMgr inConnMgr, string inDiv)
        {
            CompanyInfo info = CheckCompanyInfoCache(inDiv);
            if (info != null)
                return info;

            // The new object is added to the cache even when inDiv is empty or no division row
            // matches, so the caller always gets a non-null CompanyInfo.
            info = new CompanyInfo();

            if (!string.IsNullOrEmpty(inDiv))
            {
                // The single @Div parameter is compared with both PK_Index and Prefix, so one
                // string serves either kind of lookup. If several rows match, only the first is
                // used.
                string selSQL = "SELECT PK_Index, Name, Prefix, TitleImageL, TitleImageR, TitleImageBack,PrimaryEmail, PrimaryPhone, Domain, Subcontractor, BackgroundColor FROM divisions WHERE PK_Index=@Div OR Prefix=@Div";
                Query qry = new Query(inConnMgr, selSQL, "divisions");
                qry.AddInputParameter("@Div", inDiv);
                DataTable dtResults = qry.Run();
                qry.Close();
                if (dtResults.Rows.Count > 0)
                {
                    DataRow row = dtResults.Rows[0];
                    info.Key = new PrimaryKey(row);
                    info.IsSubcontractor = Query.ExtractBool(row, "Subcontractor");
                    // Name is filled only for subcontractor divisions; for other divisions it
                    // keeps the CompanyInfo default.
                    if (!row.IsNull("Name") && info.IsSubcontractor)
                        info.Name = row["Name"] as string;
                    if (!row.IsNull("Prefix"))
                        info.Prefix = row["Prefix"] as string;
                    if (!row.IsNull("Domain"))
                        info.Domain = row["Domain"] as string;
                    if (!row.IsNull("PrimaryEmail"))
                        info.Email = row["PrimaryEmail"] as string;
                    if (!row.IsNull("PrimaryPhone"))
                        info.Phone = row["PrimaryPhone"] as string;
                    if (!row.IsNull("TitleImageL"))
                        info.TitleImageL = row["TitleImageL"] as string;
                    if (!row.IsNull("TitleImageR"))
                        info.TitleImageR = row["TitleImageR"] as string;
                    if (!row.IsNull("TitleImageBack"))
                        info.TitleImageBack = row["TitleImageBack"] as string;
                    if (!row.IsNull("BackgroundColor"))
                        info.BackgroundColor = row["BackgroundColor"] as string;
                }
            }
            // The cache is a shared static collection that this method adds to without any locking
            // shown here.
            sCompanyInfoCache.Add(info);
            return info;
        }

        /// <summary>
        /// Async twin of GetCompanyInfo with the same cache, query and field rules; only the query
        /// runs through RunAsync.
        /// </summary>
        public static async Task<CompanyInfo> GetCompanyInfoAsync(ConnMgr inConnMgr, string inDiv)
        {
            CompanyInfo info = CheckCompanyInfoCache(inDiv);
            if (info != null)
                return info;

            info = new CompanyInfo();

            if (!string.IsNullOrEmpty(inDiv))
            {
                string selSQL = "SELECT PK_Index, Name, Prefix, TitleImageL, TitleImageR, TitleImageBack,PrimaryEmail, PrimaryPhone, Domain, Subcontractor, BackgroundColor FROM divisions WHERE PK_Index=@Div OR Prefix=@Div";
                Query qry = new Query(inConnMgr, selSQL, "divisions");
                qry.AddInputParameter("@Div", inDiv);
                DataTable dtResults = await qry.RunAsync();
                qry.Close();
                if (dtResults.Rows.Count > 0)
                {
                    DataRow row = dtResults.Rows[0];
                    info.Key = new PrimaryKey(row);
                    info.IsSubcontractor = Query.ExtractBool(row, "Subcontractor");
                    if (!row.IsNull("Name") && info.IsSubcontractor)
                        info.Name = row["Name"] as string;
                    if (!row.IsNull("Prefix"))
                        info.Prefix = row["Prefix"] as string;
                    if (!row.IsNull("Domain"))
                        info.Domain = row["Domain"] as string;
                    if (!row.IsNull("PrimaryEmail"))
                        info.Email = row["PrimaryEmail"] as string;
                    if (!row.IsNull("PrimaryPhone"))
                        info.Phone = row["PrimaryPhone"] as string;
                    if (!row.IsNull("TitleImageL"))
                        info.TitleImageL = row["TitleImageL"] as string;
                    if (!row.IsNull("TitleImageR"))
                        info.TitleImageR = row["TitleImageR"] as string;
                    if (!row.IsNull("TitleImageBack"))
                        info.TitleImageBack = row["TitleImageBack"] as string;
                    if (!row.IsNull("BackgroundColor"))
                        info.BackgroundColor = row["BackgroundColor"] as string;
                }
            }
            sCompanyInfoCache.Add(info);
            return info;
        }

        /// <summary>
        /// Picks the division of the contact's primary link and resolves it through GetCompanyInfo.
        /// </summary>
        public static CompanyInfo GetCompanyInfoForContact(ConnMgr inConnMgr, PrimaryKey inContactKey)
        {
            // Each LEFT JOIN is gated on FO_LinkLoc, so only the chain for the link's actual kind
            // (site, contract or client) yields non-null division columns. The LinkOptions mask
            // keeps only links flagged Primary.
            string selSQL = @"SELECT FK_LinkLoc, FO_LinkLoc,sites.FK_Divisions AS SiteDiv, SiteContract.FK_Divisions AS SiteConDiv, SiteClient.FK_Divisions AS SiteCliDiv,contracts.FK_Divisions AS ConDiv, ConClient.FK_Divisions AS ConCliDiv,clients.FK_Divisions AS CliDiv "
                +"FROM contact_links "
                +"LEFT JOIN sites ON sites.PK_Index=FK_LinkLoc AND FO_LinkLoc=@Site "
                +"LEFT JOIN contracts AS SiteContract ON sites.FK_Contracts=SiteContract.PK_Index "
                +"LEFT JOIN clients AS SiteClient ON SiteContract.FK_Clients=SiteClient.PK_Index "
                +"LEFT JOIN contracts ON contracts.PK_Index=FK_LinkLoc AND FO_LinkLoc=@Contract "
                +"LEFT JOIN clients AS ConClient ON contracts.FK_Clients=ConClient.PK_Index "
                +"LEFT JOIN clients ON clients.PK_Index=FK_LinkLoc AND FO_LinkLoc=@Client "
                +"WHERE FK_Contacts=@FK_Contacts AND (LinkOptions & @LinkOptions) <> 0";
            Query qry = new Query(inConnMgr, selSQL, "contact_links");
            qry.AddInputParameter("@FK_Contacts", inContactKey);
            qry.AddInputParameter("@LinkOptions", ContactLink.EOptions.Primary);
            qry.AddInputParameter("@Site", PrimaryKey.EOwner.eSite);
            qry.AddInputParameter("@Contract", PrimaryKey.EOwner.eContract);
            qry.AddInputParameter("@Client", PrimaryKey.EOwner.eClient);
            DataTable dtResults = qry.Run();
            qry.Close();

            // Stays null if the contact has no primary link. GetCompanyInfo then returns a blank
            // cached CompanyInfo.
            string lowestDiv = null;
            if (dtResults.Rows.Count > 0)
            {
                DataRow dr = dtResults.Rows[0];
                // Only the first primary link row is examined. The division is taken from the most
                // specific level that has one: site, then the site's contract, then that
                // contract's client, then a linked contract, its client, and finally a linked
                // client.
                if (!dr.IsNull("SiteDiv"))
                    lowestDiv = ((long)dr["SiteDiv"]).ToString();
                else if (!dr.IsNull("SiteConDiv"))
                    lowestDiv = ((long)dr["SiteConDiv"]).ToString();
                else if(!dr.IsNull("SiteCliDiv"))
                    lowestDiv = ((long)dr["SiteCliDiv"]).ToString();
                else if (!dr.IsNull("ConDiv"))
                    lowestDiv = ((long)dr["ConDiv"]).ToString();
                else if (!dr.IsNull("ConCliDiv"))
                    lowestDiv = ((long)dr["ConCliDiv"]).ToString();
                else if(!dr.IsNull("CliDiv"))
                    lowestDiv = ((long)dr["CliDiv"]).ToString();
            }
            // The division key is passed as a string, so the lookup matches it against PK_Index
            // (or a numeric Prefix).
            return GetCompanyInfo(inConnMgr,lowestDiv);

        }

        /// <summary>
        /// Async twin of GetCompanyInfoForContact with the same query and division priority.
        /// </summary>
        public static async Task<CompanyInfo> GetCompanyInfoForContactAsync(ConnMgr inConnMgr, PrimaryKey inContactKey)
        {
            string selSQL = @"SELECT FK_LinkLoc, FO_LinkLoc,sites.FK_Divisions AS SiteDiv, SiteContract.FK_Divisions AS SiteConDiv, SiteClient.FK_Divisions AS SiteCliDiv,contracts.FK_Divisions AS ConDiv, ConClient.FK_Divisions AS ConCliDiv,clients.FK_Divisions AS CliDiv "
                + "FROM contact_links "
                + "LEFT JOIN sites ON sites.PK_Index=FK_LinkLoc AND FO_LinkLoc=@Site "
                + "LEFT JOIN contracts AS SiteContract ON sites.FK_Contracts=SiteContract.PK_Index "
                + "LEFT JOIN clients AS SiteClient ON SiteContract.FK_Clients=SiteClient.PK_Index "
                + "LEFT JOIN contracts ON contracts.PK_Index=FK_LinkLoc AND FO_LinkLoc=@Contract "
                + "LEFT JOIN clients AS ConClient ON contracts.FK_Clients=ConClient.PK_Index "
                + "LEFT JOIN clients ON clients.PK_Index=FK_LinkLoc AND FO_LinkLoc=@Client "
                + "WHERE FK_Contacts=@FK_Contacts AND (LinkOptions & @LinkOptions) <> 0";
            Query qry = new Query(inConnMgr, selSQL, "contact_links");
            qry.AddInputParameter("@FK_Contacts", inContactKey);
            qry.AddInputParameter("@LinkOptions", ContactLink.EOptions.Primary);
            qry.AddInputParameter("@Site", PrimaryKey.EOwner.eSite);
            qry.AddInputParameter("@Contract", PrimaryKey.EOwner.eContract);
            qry.AddInputParameter("@Client", PrimaryKey.EOwner.eClient);
            DataTable dtResults = await qry.RunAsync();
            qry.Close();

            string lowestDiv = null;
            if (dtResults.Rows.Count > 0)
            {
                DataRow dr = dtResults.Rows[0];
                if (!dr.IsNull("SiteDiv"))
                    lowestDiv = ((long)dr["SiteDiv"]).ToString();
                else if (!dr.IsNull("SiteConDiv"))
                    lowestDiv = ((long)dr["SiteConDiv"]).ToString();
                else if (!dr.IsNull("SiteCliDiv"))
                    lowestDiv = ((long)dr["SiteCliDiv"]).ToString();
                else if (!dr.IsNull("ConDiv"))
                    lowestDiv = ((long)dr["ConDiv"]).ToString();
                else if (!dr.IsNull("ConCliDiv"))
                    lowestDiv = ((long)dr["ConCliDiv"]).ToString();
                else if (!dr.IsNull("CliDiv"))
                    lowestDiv = ((long)dr["CliDiv"]).ToString();
            }
            return await GetCompanyInfoAsync(inConnMgr, lowestDiv);

        }


        /// <summary>
        /// Instance convenience that uses this processor's connection manager.
        /// </summary>
        private (string body, string html, string title, Ical.Net.Calendar ics, CompanyInfo info) GetMessageForScheduledPoly(PrimaryKey inKey, CLang inLang)
        {
            return GetMessageForScheduledPoly(mConnMgr, inKey, inLang);
        }

        /// <summary>
        /// Returns text body, HTML page, title, calendar and company info for one schedule row. A
        /// null key gives all nulls; a key that matches no row or several rows gives empty strings
        /// with null calendar and info.
        /// </summary>
        public static (string body, string html, string title, Ical.Net.Calendar ics, CompanyInfo info) GetMessageForScheduledPoly(ConnMgr inConnMgr, PrimaryKey inKey, CLang inLang)
        {
            if (inKey == null)
                return (null, null, null, null, null);

            // Inner joins on site, authorization, test type, contract, client and division mean a
            // schedule missing any of these links returns no row.
            string selSQL = "SELECT DateTime, sch_polygraph.Location, sch_polygraph.PaymentBy, FK_Employees,sch_polygraph.SchOptions, sch_polygraph.Fee_Override,poly_auths.EAC, poly_auths.Fee_SelfPay, poly_auths.Fee_Copay,testtypes.Name AS TestTypeName, divisions.Prefix, testtypes.Type AS SchType FROM sch_polygraph "
                + "INNER JOIN sites ON sites.PK_Index=sch_polygraph.Location "
                + "INNER JOIN poly_auths ON poly_auths.PK_Index=sch_polygraph.FK_PolyAuths "
                + "INNER JOIN testtypes ON testtypes.PK_Index=poly_auths.FK_TestTypes "
                + "INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index "
                + "INNER JOIN clients ON clients.PK_Index=contracts.FK_Clients "
                + "INNER JOIN divisions ON divisions.PK_Index=clients.FK_Divisions "
                + "WHERE " + PrimaryKey.WhereClauseForTable("sch_polygraph");
            Query qry = new Query(inConnMgr, selSQL, "sch_polygraph");
            inKey.AddWhereParms(qry);
            DataTable dtResults = qry.Run();
            if (dtResults.Rows.Count != 1)
            {
                // The query object is reused for the site lookup below, so it is closed only on
                // this early return and after the HTML is built.
                qry.Close();
                return ("", "", "", null, null);
            }

            DataRow row = dtResults.Rows[0];
            // The test type decides the product title used in the HTML title and calendar summary;
            // any other type keeps "Polygraph".
            ETestTypes schType = (ETestTypes)(long)row["SchType"];

            string title = "Polygraph";
            if (schType == ETestTypes.eEyeDetect)
                title = "EyeDetect";
            else if (schType == ETestTypes.eVerifEye)
                title = "VerifEye";

            // Branding is taken from the division prefix, so repeated schedules in one division
            // hit the cache.
            CompanyInfo info = GetCompanyInfo(inConnMgr, row["Prefix"] as string);

            EOptions schByOptions = (EOptions)(int)row["SchOptions"];
            DateTime schTime = (DateTime)row["DateTime"];
            // -1 is outside the enum's named values, so a null PaymentBy matches neither fee
            // branch and the fee stays zero.
            Contract.EPaymentBy paymentBy = (Contract.EPaymentBy)(-1);
            if (!row.IsNull("PaymentBy"))
                paymentBy = (Contract.EPaymentBy)(byte)row["PaymentBy"];
            decimal fee = decimal.Zero;
            // An examinee pays the override fee when the eOverrideFee option is set and a value
            // exists; otherwise the self-pay fee applies.
            if (paymentBy == Contract.EPaymentBy.eExaminee)
            {
                if (!row.IsNull("Fee_Override") && (schByOptions & EOptions.eOverrideFee) != 0)
                    fee = (decimal)(float)row["Fee_Override"];
                else if (!row.IsNull("Fee_SelfPay"))
                    fee = (decimal)(float)row["Fee_SelfPay"];
            }
            else if (paymentBy == Contract.EPaymentBy.eClient)
            {
                // When the client pays, the copay is shown only if it is not waived and the
                // USE_COPAY_SMS server setting parses as true (the default string is "False").
                if (!row.IsNull("Fee_Copay"))
                {
                    bool waiveCopay = (schByOptions & EOptions.eWaiveCopay) != 0;
                    bool useCopaySMSNotify = bool.Parse(inConnMgr.GetServerValue("USE_COPAY_SMS", bool.FalseString, false));

                    if (!waiveCopay && useCopaySMSNotify)
                        fee = (decimal)(float)row["Fee_Copay"];
                }
            }
            string sFeeLine = "";
            string sFeeHTML = "";
            // The card price adds the configured percentage, default ".03". For example, a fee of
            // 100 gives a credit price of 103, shown beside the cash price of 100.
            if (fee > decimal.Zero)
            {
                decimal feePercent = decimal.Parse(inConnMgr.GetServerValue("CreditCardFee", ".03", false));
                decimal ccFee = fee * (1 + feePercent);
                sFeeHTML = $"{ActionSysLocalization.s_Credit}: {ccFee:C2}<br />{ActionSysLocalization.s_Cash}: {fee:C2}";
                sFeeLine = $"\r\n{ActionSysLocalization.s_Fee}: {ActionSysLocalization.s_Credit} {ccFee:C2} ({ActionSysLocalization.s_Cash} {fee:C2})";
            }

            CTranslator tran = new CTranslator(inConnMgr, PrimaryKey.EOwner.eUnknown, inLang);
            // The flag is true when the eIlliterate option bit is clear. Only then are the EAC
            // code, web link and questionnaire line included, and only then does the calendar
            // event get a URL.
            bool illiterate = (schByOptions & EOptions.eIlliterate) == 0;
            string eacLine = !illiterate ? "" : $"\r\n{tran.Translate("Noti_EAC", "EAC")}: {row["EAC"]}\r\nhttps://polygraph.{info.Domain}/?EAC={row["EAC"]}\r\n{tran.Translate("Noti_CompQuestions", "If you have not already done so, please complete the questionnaire before your scheduled time.")}";
            // The HTML form uses <br /> instead of line breaks and shows the translated "not
            // required" text when no EAC is included.
            string eacHTML = !illiterate ? tran.Translate("Noti_NotReq", "not required").Translation : $"{tran.Translate("Noti_EAC", "EAC")}: {row["EAC"]}<br />https://polygraph.{info.Domain}/?EAC={row["EAC"]}<br />{tran.Translate("Noti_CompQuestions", "If you have not already done so, please complete the questionnaire before your scheduled time.")}";

            string locLine = null;
            string notificationMessage = null;
            // The site is read again with its addresses, one row per address, so a site without
            // any address row yields no location text from this query.
            if (!row.IsNull("Location"))
            {
                selSQL = "SELECT sites.Name, Address, City, State, Zip, NotificationMessage, addresses.Options FROM sites INNER JOIN addresses ON addresses.FK_Sites=sites.PK_Index WHERE sites.PK_Index=@PK_Index";
                // Reset reuses the open query object with a new statement; the schedule row
                // already read stays in the local row variable.
                qry.Reset(selSQL);
                qry.AddInputParameter("@PK_Index", row["Location"]);
                dtResults = qry.Run();
                if (dtResults.Rows.Count > 0)
                {
                    locLine = $"{dtResults.Rows[0]["Name"]}";
                    string addr = null;
                    // An address marked with the Shipping option wins and stops the scan.
                    // Otherwise the first non-null address is kept by ??=. For example, rows
                    // [plain A, shipping B] give B, and [plain A, plain C] give A.
                    foreach (DataRow aRow in dtResults.Rows)
                    {
                        if(!aRow.IsNull("Address"))
                        {
                            if (((int)aRow["Options"] & (int)SchedulingLocation.EOptions.Shipping) != 0)
                            {
                                addr = $"{aRow["Address"]}\r\n{aRow["City"]}, {aRow["State"]} {aRow["Zip"]}";
                                break;
                            }
                            addr ??= $"{aRow["Address"]}\r\n{aRow["City"]}, {aRow["State"]} {aRow["Zip"]}";
                        }
                    }
                    if (addr != null)
                    {
                        locLine += "\r\n" + addr;
                    }

                    // The site's notification message is taken from the first row, since every row
                    // repeats the same site columns.
                    notificationMessage = dtResults.Rows[0]["NotificationMessage"] as string;
                }
            }
            // Used when the schedule has no location or the site query found no rows.
            if (locLine == null)
                locLine = "100 Example Rd.\r\nSpringfield, TX 75000";

            // The server note and the site message are each placed on their own line after the
            // previous text. The same combined string fills the SMS body, the HTML Notes cell and
            // the calendar description.
            string notesLine = inConnMgr.GetServerValue("SMS_SCHEDULED_NOTE");
            if (notesLine.Length > 0)
                notesLine = "\r\n" + notesLine;
            if (notificationMessage != null && notificationMessage.Length > 0)
                notesLine += "\r\n" + notificationMessage;


            // Plain-text form for SMS or plain email. The date and time use the current culture's
            // short formats, and the fee and EAC lines are empty strings when not applicable.
            string body = $"{tran.Translate("Noti_From", "From")}: {info.Name}\r\n{tran.Translate("Noti_Exam", "Exam")}: {row["TestTypeName"]}\r\n{tran.Translate("Noti_Date", "Date")}: {schTime.ToShortDateString()} @ {schTime.ToShortTimeString()}\r\n{locLine}{sFeeLine}{eacLine}\r\n{info.Phone}\r\n+52 (555) 0000000{notesLine}";
            // Complete HTML document with a header image table from the division domain, an intro
            // paragraph and a detail table. Line breaks in the location are changed to <br/>, but
            // the notes are inserted unchanged.
            string html = $"<!DOCTYPE html><html lang='{inLang.Code}'>"
                + $"<style>table {{ border: 1px solid black; border-collapse: collapse; }}td {{ border: 1px solid grey; }}</style>" +
"<head>" +
$"    <meta charset='utf-8'>" +
$"    <title>{tran.Translate("Noti_Title_" + title, title + " Scheduled")}</title>" +
"</head>" +
"<body>" +
"    <form id='headerimage' action=''>" +
$"        <table cellpadding='0' cellspacing='0' background='https://polygraph.{info.Domain}/images/{info.TitleImageBack}' style='width: 100%; height: 100px'>" +
"            <tr>" +
$"                <td width='100' style='border:none;'> <img src='https://polygraph.{info.Domain}/images/{info.TitleImageL}' width='411px' alt='' style='height:100px' />  </td>" +
"                <td width='90%'> </td>" +
"            </tr>" +
"        </table>" +
"    </form>" +
$"<p>{tran.Translate("Noti_ThankYou", "Thank you for choosing")} {info.Name}. {tran.Translate("Noti_Base", "You have been scheduled for an exam. Please see the details below. If you are not able to attend your scheduled time, please call us at least 24 hours in advance.")}</p>" +
$"<p>{tran.Translate("Noti_MoreInfo", "For more information or to be removed from this list, please reply to this email.")}</p>" +
"<table>" +
$"  <tr><td><b>{tran.Translate("Noti_From", "From")}</b></td><td>{info.Name}</td></tr>" +
$"  <tr><td><b>{tran.Translate("Noti_Exam", "Exam Type")}</b></td><td>{row["TestTypeName"]}</td></tr>" +
$"  <tr><td><b>{tran.Translate("Noti_Date", "Date/Time")}</b></td><td>{schTime.ToShortDateString()} @ {schTime.ToShortTimeString()}</td></tr>" +
$"  <tr><td><b>{tran.Translate("Noti_Location", "Location")}</b></td><td>{locLine.Replace("\r\n","<br/>")}</td></tr>" +
$"  <tr><td><b>{tran.Translate("Noti_Fee", "Fee")}</b></td><td>{sFeeHTML}</td></tr>" +
$"  <tr><td><b>{tran.Translate("Noti_Web", "Web Access")}</b></td><td>{eacHTML}</td></tr>" +
$"  <tr><td><b>{tran.Translate("Noti_Support", "Support")}</b></td><td>{info.Phone}<br/>+52 (555) 0000000</td></tr>" +
$"  <tr><td><b>{tran.Translate("Noti_Notes", "Notes")}</b></td><td>{notesLine}</td></tr>" +
"</table></body></html>";

            // Closed only after the second query, since both lookups share this query object.
            qry.Close();

            // The time is converted to UTC and the calendar dates are flagged as UTC, so clients
            // show it in their own zones. The event always lasts two hours.
            schTime = schTime.ToUniversalTime();
            // Marked TRANSPARENT so the event does not block the recipient's free/busy time. The
            // organizer is the division email as a mailto URI.
            CalendarEvent evt = new CalendarEvent
            {
                Summary = tran.Translate("Noti_CalTitle_" + title, title + " Examination").Translation,
                Description = $"{row["TestTypeName"]}\n{notesLine}",
                Organizer = new Ical.Net.DataTypes.Organizer()
                {
                    CommonName = info.Name,
                    Value = new Uri($"mailto:{info.Email}")
                },
                Start = new Ical.Net.DataTypes.CalDateTime(schTime, true),
                End = new Ical.Net.DataTypes.CalDateTime(schTime.AddHours(2), true),
                Transparency = "TRANSPARENT",
                Location = locLine
            };
            Ical.Net.Calendar ics = new Ical.Net.Calendar();
            ics.Events.Add(evt);

            // Attaches the same EAC link as the message, so it appears only when the EAC details
            // were included.
            if(illiterate)
                evt.Url = new Uri($"https://polygraph.{info.Domain}?EAC={row["EAC"]}");

            // The tuple element order matters to callers: plain body, HTML, product title,
            // calendar, then company info.
            return (body, html, title, ics, info);
        }

    }
}
