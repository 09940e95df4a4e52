/*
 * Wraps a remote exam REST API and links it to local database records. Static helpers build
 * request URLs from server config values, attach a cached Authorization header, and turn JSON
 * replies into the nested data types. HQTest loads one test series from the database and works out
 * whether a remote exam exists for it, pulling queued or completed exam data through VEQueuedTest
 * and VECompletedTest. ScoreExam then writes per-question codes and scores, the overall answer,
 * lock flags and events back to the database. VEExaminee and VETestLink create remote subjects and
 * exam links and store their remote IDs in verifeye_people and verifeye_tests, which later lookups
 * read. The auth header and suffix are process-wide static caches that SetSuffix resets.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using HQ.App;
using System.Drawing;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace HQ
{
    /// <summary>
    /// Holds the static HTTP helpers shared by the nested data types; each nested type calls Get,
    /// Post or Delete with a command such as "subject", "queue", "catalog" or "repository", which
    /// is appended to the configured base URL.
    /// </summary>
    class VerifEyeSupport
    {
        /// <summary>
        /// Cached Authorization value shared by all requests in the process. Null means it has not
        /// been read yet; AuthHeader fills it on first use and SetSuffix clears it.
        /// </summary>
        private static string sAuthHeader = null;
        /// <summary>
        /// Cached config-key suffix. Null means Suffix will read it from the "VerifEye_Suffix"
        /// server value, with "_Dev" when that value is absent.
        /// </summary>
        private static string sSuffix = null;

        /// <summary>
        /// Used both as the Accept header in CreateClient and as the body media type in
        /// CreateContent.
        /// </summary>
        public static string ContentType { get; } = "application/json";

        /// <summary>
        /// Add URL Parameters to the path
        /// </summary>
        /// <param name="url"></param>
        /// <param name="OtherParms"></param>
        /// <returns></returns>
        static private string AddParmsToURL(string url, (string key, string value)[] OtherParms)
        {
            // A null or empty URL comes back unchanged, so no '?' is appended to it.
            if (string.IsNullOrEmpty(url)) return url;
            if (OtherParms == null || OtherParms.Length == 0) return url;
            // Keys and values are appended as given. Example: url "base/repository" with
            // [("page","2"),("size","25")] becomes "base/repository?page=2&size=25".
            url += '?';
            bool First = true;
            foreach ((string key, string value) in OtherParms)
            {
                // The first pair gets no '&' in front of it; every later pair is joined with one.
                if (First) First = false;
                else url += '&';
                url += key + '=' + value;
            }
            return url;
        }

        /// <summary>
        /// Get
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inConnMgr"></param>
        /// <param name="inCommand"></param>
        /// <param name="inID"></param>
        /// <returns></returns>
        internal static async Task<T> Get<T>(ConnMgr inConnMgr, string inCommand, string? inID = null, (string key, string value)[]? OtherParms = null)
        {
            // Loads and caches the Authorization value first. CreateClient asks for it again and
            // then finds it in the cache.
            await AuthHeader(inConnMgr);
            // URL is the "VerifEye_URL" server value (or its default) with inCommand appended
            // directly, so the base must end with '/'.
            string url = await URL(inConnMgr, inCommand);

            // The ID becomes a path segment. Example: command "subject" and ID "abc" give
            // ".../subject/abc" before any query string is added.
            if (inID != null)
            {
                url += "/" + inID;
            }

            url = AddParmsToURL(url, OtherParms);

            // A new client is created for each request, carrying the Authorization and Accept
            // headers.
            HttpClient wc = await CreateClient(inConnMgr);

            // When the request is cancelled, the result is default(T). Otherwise the body is read
            // synchronously and deserialized with Newtonsoft whatever the HTTP status is. If the
            // request faulted, reading t.Result rethrows its error wrapped in an
            // AggregateException.
            return await wc.GetAsync(url).ContinueWith<T>((t) =>
            {
                if (t.IsCanceled)
                    return default(T);
                var r = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(t.Result.Content.ReadAsStringAsync().Result);
                wc.Dispose();
                return r;
            });
        }

        /// <summary>
        /// Post
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inConnMgr"></param>
        /// <param name="inCommand"></param>
        /// <returns></returns>
        internal static async Task<T> Post<T>(ConnMgr inConnMgr, string inCommand, (string key, string value)[] OtherParms = null)
        {
            // A body-less POST sends an empty string serialized as a JSON string literal.
            return await Post<T, string>(inConnMgr, inCommand, "", OtherParms);
        }
        /// <summary>
        /// Same flow as Get, but with no ID segment: inData of type U is serialized as the JSON
        /// body, and the reply is deserialized as T.
        /// </summary>
        internal static async Task<T> Post<T, U>(ConnMgr inConnMgr, string inCommand, U inData, (string key, string value)[] OtherParms = null)
        {
            await AuthHeader(inConnMgr);
            string url = await URL(inConnMgr, inCommand);

            url = AddParmsToURL(url, OtherParms);

            HttpClient wc = await CreateClient(inConnMgr);

            // The continuation handles cancellation and deserialization the same way as in Get.
            return await wc.PostAsync(url, CreateContent<U>(inData))
            .ContinueWith<T>((t) =>
            {
                if (t.IsCanceled)
                    return default(T);
                var r = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(t.Result.Content.ReadAsStringAsync().Result);
                wc.Dispose();
                return r;
            });
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inConnMgr"></param>
        /// <param name="inCommand"></param>
        /// <param name="inID"></param>
        /// <returns></returns>
        internal static async Task<bool> Delete<T>(ConnMgr inConnMgr, string inCommand, string inID, (string key, string value)[]? OtherParms = null)
        {
            await AuthHeader(inConnMgr);
            string url = await URL(inConnMgr, inCommand);

            // The ID is always appended as a path segment, so a null inID gives a URL ending in
            // "/".
            url += "/" + inID;

            url = AddParmsToURL(url, OtherParms);

            HttpClient wc = await CreateClient(inConnMgr);

            HttpResponseMessage response = await wc.DeleteAsync(url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Create content
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="inData"></param>
        /// <returns></returns>
        public static HttpContent CreateContent<T>(T inData)
        {
            // JsonContent.Create serializes inData with System.Text.Json, which usually sets a
            // Content-Type already. In that case the else branch resets it to application/json
            // with charset utf-8.
            JsonContent jc = JsonContent.Create<T>(inData);
            if (!jc.Headers.Contains("Content-Type"))
                jc.Headers.Add("Content-Type", ContentType);
            else
                jc.Headers.ContentType = new MediaTypeHeaderValue(ContentType) { CharSet = "utf-8" };
            return jc;
        }

        /// <summary>
        /// Create HTTP Client
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <returns></returns>
        public static async Task<HttpClient> CreateClient(ConnMgr inConnMgr)
        {
            // Each call returns a new HttpClient that the caller owns; Get and Post dispose it in
            // their continuations.
            HttpClient wc = new HttpClient();
            wc.DefaultRequestHeaders.Add("Authorization", await AuthHeader(inConnMgr));
            wc.DefaultRequestHeaders.Add("Accept", ContentType);
            return wc;
        }

        /// <summary>
        /// Changing the suffix changes which auth key is read, so the cached header is cleared and
        /// the next AuthHeader call reloads it under the new suffix.
        /// </summary>
        public static void SetSuffix(ConnMgr inConnMgr, string inSuffix)
        {
            sSuffix = inSuffix;
            sAuthHeader = null;
        }

        /// <summary>
        /// Reads the suffix once and keeps it until SetSuffix replaces it.
        /// </summary>
        public static async Task<string> Suffix(ConnMgr inConnMgr)
        {
            if (sSuffix == null)
                sSuffix = await inConnMgr.GetServerValueAsync("VerifEye_Suffix", "_Dev");

            return sSuffix;
        }

        /// <summary>
        /// Builds a suffixed config key. Example: "VerifEye_Auth" with suffix "_Dev" reads
        /// "VerifEye_Auth_Dev", falling back to inDefault.
        /// </summary>
        protected static async Task<string> ServerValue(ConnMgr inConnMgr, string inKey, string inDefault)
        {
            string key = inKey + await Suffix(inConnMgr);
            string value = await inConnMgr.GetServerValueAsync(key, inDefault);
            return value;
        }

        /// <summary>
        /// Not cached and not suffixed: every call reads "VerifEye_URL" again. Example: command
        /// "queue" gives the base value followed by "queue".
        /// </summary>
        public static async Task<string> URL(ConnMgr inConnMgr, string inCommand)
        {
            return await inConnMgr.GetServerValueAsync("VerifEye_URL", "https://secure.converus.net/api/verify/") + inCommand;
        }

        /// <summary>
        /// Same as URL but parsed into a Uri, which throws UriFormatException when the combined
        /// string is not a valid absolute URI.
        /// </summary>
        public static async Task<Uri> URI(ConnMgr inConnMgr, string inCommand)
        {
            return new Uri(await URL(inConnMgr, inCommand));
        }

        /// <summary>
        /// The header is read through ServerValue once, so it depends on the suffix that was
        /// current at that moment, and is then reused until SetSuffix clears it.
        /// </summary>
        public static async Task<string> AuthHeader(ConnMgr inConnMgr)
        {
            if (sAuthHeader == null)
                sAuthHeader = await ServerValue(inConnMgr, "VerifEye_Auth", "Basic VERIFEYE_AUTH_PLACEHOLDER");

            return sAuthHeader;
        }

        //----------------------------------------------------------------
        internal class HQTest
        {
            /// <summary>
            /// Connection used by every database query and remote call this instance makes.
            /// </summary>
            ConnMgr mConnMgr;

            /// <summary>
            /// Set only by GetTestData when exactly one matching test result row exists;
            /// IsValidVerifEyeTest and the early return in GetTestData both depend on it.
            /// </summary>
            public PrimaryKey TestResultsKey { get; set; }
            public PrimaryKey TestSeriesKey { get; set; }
            public PrimaryKey ScheduleKey { get; set; } // may be null
            public PrimaryKey PersonKey { get; set; }
            public PrimaryKey DivisionKey { get; set; }
            public CLang Lang { get; set; }
            /// <summary>
            /// Lock flags copied from testseries.Locked when GetTestData runs; later scoring
            /// rereads the flags from the database instead of using this copy.
            /// </summary>
            public Tests.ELockStatus Status { get; set; }

            // one of these will be set
            public string ExamID { get; set; }

            /// <summary>
            /// Set by GetTestData when the exam ID is still in the remote queue; Delete uses it.
            /// </summary>
            public VEQueuedTest QueuedTest { get; set; }
            /// <summary>
            /// Set by GetTestData when the exam is found in the remote repository; ScoreExam and
            /// UpdatePhoto require it.
            /// </summary>
            public VECompletedTest CompletedTest { get; set; }

            // details
            public VEExaminee Subject { get; set; }
            /// <summary>
            /// Remote catalog template for this series, from the queued or completed exam or looked
            /// up by external test ID.
            /// </summary>
            public VEExamTemplate ExamTemplate { get; set; }
            /// <summary>
            /// Filled by VETestLink.Create when a link is made for this exam.
            /// </summary>
            public VETestLink TestLink { get; set; }

            /// <summary>
            /// Only the series key is stored here; GetTestData must be awaited before the other
            /// properties mean anything.
            /// </summary>
            public HQTest(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
            {
                mConnMgr = inConnMgr;
                TestSeriesKey = inTestSeriesKey;
            }

            /// <summary>
            /// Selects series that have a verifeye_tests row, are not review-complete, and have
            /// neither the exam-complete nor the score-complete lock bit set. It then loads each
            /// one with GetTestData, which makes database and remote calls, and keeps only those
            /// with a test result.
            /// </summary>
            public static async Task<List<HQTest>> GetOpenExams(ConnMgr inConnMgr)
            {
                string sql = "SELECT FK_TestSeries FROM verifeye_tests INNER JOIN testseries ON verifeye_tests.FK_TestSeries=testseries.PK_Index WHERE ReviewComplete=@ReviewComplete AND (Locked & @Locked) = 0";
                Query q = new Query(inConnMgr, sql, "verifeye_tests");

                q.AddInputParameter("@ReviewComplete", false);
                // The two flag values are summed to form the mask. A series whose Locked value
                // shares any bit with the mask gives a nonzero AND and is excluded.
                q.AddInputParameter("@Locked", (int)Tests.ELockStatus.eExamComplete + (int)Tests.ELockStatus.eScoreComplete);

                DataTable dt = await q.RunAsync();
                q.Close();

                List<HQTest> res = new List<HQTest>();
                foreach (DataRow dr in dt.Rows)
                {
                    PrimaryKey testseries = new PrimaryKey(dr, "FK_TestSeries", PrimaryKey.EOwner.eUnknown);
                    HQTest test = new HQTest(inConnMgr, testseries);
                    await test.GetTestData();
                    if (test.IsValidVerifEyeTest)
                    {
                        res.Add(test);
                    }
                }

                return res;
            }

            /// <summary>
            /// True once GetTestData has found the single top-level test result of the test type
            /// eVerifEye for this series.
            /// </summary>
            public bool IsValidVerifEyeTest { get => TestResultsKey != null; }

            #region Test Data
            /// <summary>
            /// Fills the properties once: the early return makes repeat calls no-ops after a
            /// successful load, while a failed load leaves TestResultsKey null and a later call
            /// queries again.
            /// </summary>
            public async Task GetTestData()
            {
                if (TestResultsKey != null) return;

                // The left joins let a series with no schedule, no remote exam ID or no language
                // mapping still return a row, with nulls in those columns. ParentTest IS NULL
                // restricts the query to top-level results.
                string sql = "SELECT testresults.PK_Index, testseries.FK_Employees, testtypes.ExternalTestID,testseries.OverrideExternalTestID, verifeye_tests.ExamID, Locked,testseries.Lang, clients.FK_Divisions, sch_polygraph.PK_Index AS SchKey,verifeye_langmap.ExternalTestID AS MappedExternalTestID FROM testresults " +
                             "INNER JOIN testseries ON testresults.FK_TestSeries=testseries.PK_Index " +
                             "LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index " +
                             "INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
                             "INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index " +
                             "INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
                             "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                             "LEFT JOIN verifeye_tests ON verifeye_tests.FK_TestSeries=testseries.PK_Index " +
                             "LEFT JOIN verifeye_langmap ON verifeye_langmap.FK_TestTypes=testtypes.PK_Index AND verifeye_langmap.Lang=testseries.Lang " +
                             "WHERE testresults.FK_TestSeries=@FK_TestSeries AND ParentTest IS NULL AND testtypes.Type=@VerifEye";
                Query q = new Query(mConnMgr, sql, "testresults");
                q.AddInputParameter("@FK_TestSeries", TestSeriesKey);
                q.AddInputParameter("@VerifEye", Tests.ETestTypes.eVerifEye);

                var dt = await q.RunAsync();
                q.Close();

                // Zero or several rows leave TestResultsKey null, so the test counts as invalid
                // and nothing else is filled.
                if (dt.Rows.Count != 1) return; // no data
                var dr = dt.Rows[0];

                PersonKey = new PrimaryKey(dr, "FK_Employees", PrimaryKey.EOwner.eEmployee);
                TestResultsKey = new PrimaryKey(dr, PrimaryKey.EOwner.eTestResult);
                // The Lang column is unboxed as a byte before the cast to CLang.ELang.
                Lang = CLang.GetLanguage((CLang.ELang)(byte)dr["Lang"]);
                DivisionKey = new PrimaryKey(dr, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
                // Locked is unboxed as long, so the column must come back as a 64-bit integer.
                Status = (Tests.ELockStatus)(long)dr["Locked"];
                // ScheduleKey stays null when no sch_polygraph row joins.
                if (!dr.IsNull("SchKey")) ScheduleKey = new PrimaryKey(dr, "SchKey", PrimaryKey.EOwner.eSchPolygraph);

                // see if we have an exam
                string s = ExamID = dr["ExamID"] as string;
                // With no stored exam ID, a template ID is chosen in order: the series override,
                // then the language-mapped ID, then the test type's default. Example: override
                // null and mapped "X" gives "X". The subject is found or created remotely, and the
                // method returns without checking the queue or repository.
                if (s == null)
                {
                    // we don't currently have an exam - will have to create one
                    s = dr.IsNull("OverrideExternalTestID") ? dr.IsNull("MappedExternalTestID") ? dr["ExternalTestID"] as string : dr["MappedExternalTestID"] as string : dr["OverrideExternalTestID"] as string;

                    VEExamTemplate template = await VerifEyeSupport.VEExamTemplate.Get(mConnMgr, s);
                    ExamTemplate = template;
                    // VEExaminee.Create may post a new remote subject and insert a verifeye_people
                    // row when the person has no mapping yet.
                    Subject = await VerifEyeSupport.VEExaminee.Create(mConnMgr, PersonKey);

                    return;
                }

                // see if the test has been assigned to a subject
                // as part of a batch of tests
                QueuedTest = await VerifEyeSupport.VEQueuedTest.Get(mConnMgr, ExamID);
                // The queue is checked before the repository, so a queued exam never has
                // CompletedTest set by this method.
                if (QueuedTest != null)
                {
                    Subject = QueuedTest.Subject;
                    ExamTemplate = QueuedTest.ExamTemplate;
                }
                else
                {
                    // if not queued, check to see it's completed
                    CompletedTest = await VerifEyeSupport.VECompletedTest.Get(mConnMgr, ExamID);
                    // Only here can CompletedTest be filled, which is what later allows ScoreExam
                    // to proceed.
                    if (CompletedTest != null)
                    {
                        Subject = CompletedTest.Subject;
                        ExamTemplate = CompletedTest.ExamTemplate;
                    }
                }

                // fill in the exam template if we don't have it yet
                if (ExamTemplate == null)
                {
                    // This fallback uses the override or the test type's default ID, without the
                    // language mapping used in the no-exam branch above.
                    s = dr.IsNull("OverrideExternalTestID") ? dr["ExternalTestID"] as string : dr["OverrideExternalTestID"] as string;
                    VEExamTemplate template = await VerifEyeSupport.VEExamTemplate.Get(mConnMgr, s);
                    ExamTemplate = template;
                }

                // fill in the subject if we don't have it yet
                if (Subject == null)
                {
                    // Reads the subject through the verifeye_people mapping; it stays null when
                    // the person has no mapped subject ID.
                    Subject = await VerifEyeSupport.VEExaminee.Get(mConnMgr, PersonKey);
                }
            }

            /// <summary>
            /// Given a test that exists in Verifeye, update the HQ records
            /// </summary>
            /// <returns></returns>
            public async Task<bool> ScoreExam(Logger inLogger)
            {
                // A NullLogger stands in so the logging calls below need no null checks.
                if (inLogger == null) inLogger = new NullLogger();

                // With no repository record, the remote side has not scored the exam yet, so there
                // is nothing to copy.
                if (CompletedTest == null)
                {
                    inLogger.Debug($"Exam {TestSeriesKey}/{ExamID} is not yet scored by converus");
                    return false;
                }

                // Reads the current lock bits from the database, so a series already marked
                // score-complete is not scored a second time.
                if (await IsScored())
                {
                    inLogger.Error($"Exam {TestSeriesKey}/{ExamID} has already been scored");
                    return false;
                }

                if (!await UpdateTestFromVerifEye(inLogger)) return false;

                // 5108 - most of these appear to be iPad photos, but sometimes they won't submit to the company
                // that receives them.  They appear to already be uploaded.  It seems as though the api can get
                // the photo much faster than the company can get the photo, and since this is not a life-critical
                // feature, it will be hidden behind a config value until this can be resolved.
                if (bool.Parse(mConnMgr.GetServerValue("USE_VERIFY_PHOTO", "false")))
                {
                    await UpdatePhoto(inLogger);
                }

                return true; // success
            }

            /// <summary>
            /// True only when the series row exists and its Locked value has the eScoreComplete bit
            /// set; a missing row counts as not scored.
            /// </summary>
            protected async Task<bool> IsScored()
            {
                string sql = "SELECT Locked FROM testseries WHERE " + PrimaryKey.WhereClause;
                Query q = new Query(mConnMgr, sql, "testseries");
                TestSeriesKey.AddWhereParms(q);

                DataTable dt = await q.RunAsync();
                q.Close();

                if (dt.Rows.Count != 1) return false; // no data
                // Locked is unboxed as long and then narrowed to int before the mask is applied.
                return (((int)(long)dt.Rows[0]["Locked"]) & (int)Tests.ELockStatus.eScoreComplete) != 0;
            }

            /// <summary>
            /// Stores a face image from the completed exam as the person's newest photo, but only
            /// when the person has no photo or the exam was scored more than a day after the latest
            /// one.
            /// </summary>
            protected async Task UpdatePhoto(Logger inLogger)
            {
                if (PersonKey == null) return;
                if (CompletedTest == null) return;
                if (CompletedTest.examFace1 == null) return; // none to load

                // Only the newest photo date is read, because it alone decides whether a new photo
                // is due.
                string sql = "SELECT Date FROM empphotos WHERE FK_Employees=@FK_Employees ORDER BY Date DESC LIMIT 1";
                Query q = new Query(mConnMgr, sql, "empphotos");

                q.AddInputParameter("@FK_Employees", PersonKey);

                DataTable dt = await q.RunAsync();
                q.Close();

                bool HaveNewphoto = false;
                if (dt.Rows.Count == 0)
                    HaveNewphoto = true;
                else
                {
                    DateTime photodate = (DateTime)dt.Rows[0]["Date"];
                    // Example: latest photo at 09:00 on day 1 and exam scored at 10:00 on day 3
                    // gives about 2.04 days, which is more than 1, so a photo is inserted.
                    if ((CompletedTest.examScored.Value.Subtract(photodate).TotalDays > 1))
                        HaveNewphoto = true;
                }

                if (!HaveNewphoto) return;

                // loop looking for photo
                System.Drawing.Image img = null;
                // Tries examFace1 through examFace4 in order and stops at the first one that
                // decodes; i stops at 5, so no fifth face is asked for.
                int i = 1;
                while (img == null && i < 5)
                {
                    img = CompletedTest.GetFace(i++);
                }

                if (img == null)
                {
                    return;
                }

                // The decoded image is encoded again as JPEG, matching the ".jpg" PhotoType stored
                // below.
                var ms = new MemoryStream();
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                ms.Position = 0;

                byte[] photo = new byte[ms.Length];
                ms.Read(photo, 0, (int)ms.Length);

                // Date is the exam's scored time, so the next run compares against that time and
                // not against when the insert ran.
                sql = "INSERT empphotos SET Photo=@Photo, PhotoType=@PhotoType, Date=@Date, FK_Employees=@FK_Employees";
                NonQuery nq = new NonQuery(mConnMgr, sql);

                nq.AddInputParameter("@Photo", photo);
                nq.AddInputParameter("@PhotoType", ".jpg");
                nq.AddInputParameter("@Date", CompletedTest.examScored);
                nq.AddInputParameter("@FK_Employees", PersonKey);

                await nq.RunAsync();
                nq.Close();

                inLogger.Debug($"Photo updated for person {PersonKey} from VerifEye exam");
            }

            /// <summary>
            /// Scores every test result in the series whose type is eVerifEye or ePolygraphQs and
            /// whose definition has neither eDontScore nor eDontReport set. Returns true if at
            /// least one of them scored successfully.
            /// </summary>
            protected async Task<bool> UpdateTestFromVerifEye(Logger inLogger)
            {
                // find the test results of the series
                string sql = "SELECT testresults.PK_Index, testtypes.Type, testtypesdef.Options FROM testresults " +
                "INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index INNER JOIN testtypesdef ON testtypes.FK_TestTypeDef=testtypesdef.PK_Index WHERE FK_TestSeries=@FK_TestSeries";

                Query q = new Query(mConnMgr, sql, "testresults");
                q.AddInputParameter("@FK_TestSeries", TestSeriesKey);

                DataTable dt = await q.RunAsync();
                q.Close();

                bool ok = false;

                foreach (DataRow dr in dt.Rows)
                {
                    // Type is unboxed as long and Options as int, so the column types must match
                    // these casts.
                    Tests.ETestTypes ttype = (Tests.ETestTypes)(long)dr["Type"];
                    // We are tryign to stop from adding results for a verifeye test that is DONT SCORE - 5001
                    Tests.ETestDefOptions ttypeflag = (Tests.ETestDefOptions)(int)dr["Options"];

                    if (ttype == Tests.ETestTypes.eVerifEye || ttype == Tests.ETestTypes.ePolygraphQs)
                    {
                        if ((ttypeflag & Tests.ETestDefOptions.eDontScore) == 0 && (ttypeflag & Tests.ETestDefOptions.eDontReport) == 0)
                        {
                            PrimaryKey TestResultsKey = new PrimaryKey(dr, "PK_Index", PrimaryKey.EOwner.eTestResult);
                            if (await UpdateTestFromVerifEye(TestResultsKey, inLogger))
                                ok = true;
                        }
                    }
                }

                return ok;
            }

            /// <summary>
            /// Scores one test result in order: reads the series locks and contract options, checks
            /// the result row, ensures response rows exist, scores each relevant question, sets the
            /// overall answer, updates the lock flags, and logs events. Each step that fails logs a
            /// message and returns false.
            /// </summary>
            protected async Task<bool> UpdateTestFromVerifEye(PrimaryKey inTestResultsKey, Logger inLogger)
            {
                Query q = null;
                // Created before the try so the finally block can close it on every exit path.
                NonQuery nq = new NonQuery(mConnMgr);
                try
                {
                    inLogger.Log($"Attempting to record VerifEye score for test result {inTestResultsKey.Index}");

                    // validate that the series is locked right
                    string sql = "SELECT Locked, poly_auths.Options FROM testseries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("testseries");
                    // Reads the lock flags and the contract options from poly_auths; the options
                    // later decide auto-finalize and auto-review.
                    q = new Query(mConnMgr, sql, "testseries");
                    TestSeriesKey.AddWhereParms(q);

                    DataTable dt = await q.RunAsync();

                    if (dt.Rows.Count != 1)
                    {
                        q.Close();
                        inLogger.Error("Could not retrieve test series record");
                        return false;
                    }
                    // Locked is unboxed as long and Options as int, matching the database column
                    // types.
                    Tests.ELockStatus Locked = (Tests.ELockStatus)(long)dt.Rows[0]["Locked"];
                    Contract.EPolyExamOptions options = (Contract.EPolyExamOptions)(int)dt.Rows[0]["Options"];

                    // validate that the test is already in testresults
                    sql = "SELECT TestDate, FK_TestTypes FROM testresults WHERE " + PrimaryKey.WhereClause;
                    // Reset reuses the same query object with new SQL, so the parameters are added
                    // again after each reset.
                    q.Reset(sql);
                    inTestResultsKey.AddWhereParms(q);

                    dt = await q.RunAsync();

                    if (dt.Rows.Count != 1)
                    {
                        q.Close();
                        inLogger.Error("testresults record could not be found");
                        return false;
                    }

                    // start scoring
                    PrimaryKey testtype = new PrimaryKey(dt.Rows[0], "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
                    // The result's TestDate becomes the moment of scoring here, not a time from
                    // the remote exam.
                    DateTime testdate = DateTime.Now;

                    // init response tables
                    sql = "SELECT testquestions.PK_Index AS Question, testresponses.PK_Index AS TestResponse FROM testquestions " +
                          "LEFT JOIN testresponses ON testresponses.FK_TestQuestions=testquestions.PK_Index AND testresponses.FK_TestResults=@FK_TestResults " +
                          "WHERE testquestions.FK_TestTypes=@FK_TestTypes AND Deprecated=@Deprecated AND testquestions.Type=@Relevant " +
                          "    AND (testquestions.FK_TestResults IS NULL OR testquestions.FK_TestResults=@FK_TestResults)";
                    // Relevant, non-deprecated questions of this test type that are either shared
                    // (FK_TestResults null) or belong to this result, left-joined to any existing
                    // response row for this result.
                    q.Reset(sql);
                    q.AddInputParameter("@FK_TestTypes", testtype);
                    q.AddInputParameter("@Deprecated", false);
                    q.AddInputParameter("@Relevant", (int)Tests.EQuestionTypes.eRelevant);
                    q.AddInputParameter("@FK_TestResults", inTestResultsKey);

                    dt = await q.RunAsync();

                    // With no relevant questions there is nothing to score, so the series is left
                    // untouched.
                    if (dt.Rows.Count == 0)
                    {
                        q.Close();
                        inLogger.Warning("No relevant questions found");
                        return false;
                    }

                    // add response records if needed
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each question without a response row gets one, so the scoring pass below
                        // finds a row to update for every relevant question.
                        if (dr.IsNull("TestResponse"))
                        {
                            sql = "INSERT testresponses SET FK_TestQuestions=@FK_TestQuestions, FK_TestSeries=@FK_TestSeries,FK_TestResults=@FK_TestResults";
                            nq.Reset(sql);
                            nq.AddInputParameter("@FK_TestQuestions", dr["Question"]);
                            nq.AddInputParameter("@FK_TestSeries", TestSeriesKey);
                            nq.AddInputParameter("@FK_TestResults", inTestResultsKey);

                            await nq.RunAsync();

                            inLogger.Debug($"Created response entry for question {dr["Question"]}");
                        }
                    }

                    // Reads the response rows again, now joined to their questions, keeping only
                    // active responses to relevant questions.
                    sql = "SELECT testresponses.PK_Index, InstComments, FK_TestQuestions, FK_Replaces, testquestions.ID, testquestions.Ordinal FROM testresponses " +
                             "INNER JOIN testquestions ON testresponses.FK_TestQuestions=testquestions.PK_Index " +
                             "WHERE testresponses.FK_TestResults=@FK_TestResults AND testquestions.Type=@Relevant AND InactiveQuestion=@InactiveQuestion";
                    q.Reset(sql);
                    q.AddInputParameter("@FK_TestResults", inTestResultsKey);
                    q.AddInputParameter("@Relevant", (int)Tests.EQuestionTypes.eRelevant);
                    q.AddInputParameter("@InactiveQuestion", false);

                    dt = await q.RunAsync();
                    if (dt.Rows.Count == 0)
                    {
                        q.Close();
                        inLogger.Warning("No responses found for relevant questions");
                        return false;
                    }

                    // Score Each Relevant Question
                    Tests.EInstCode instcode = Tests.EInstCode.eNoInstCode;
                    // Ensures the out-of-licenses error is logged once per result even when
                    // several questions carry it.
                    bool licenseError = false;
                    foreach (DataRow dr in dt.Rows)
                    {
                        string comments = dr["InstComments"] as string;
                        string questionid = dr["ID"] as string;
                        // Ordinal is the question number used when the question has no ID.
                        int r = (int)dr["Ordinal"];

                        // A non-null ID overrides the ordinal: "R1" to "R4", in any letter case,
                        // map to 1 to 4, and any other ID maps to 0. Example: "r3" gives 3, and
                        // "Q7" gives 0 and is skipped with a warning.
                        if (questionid != null)
                        {
                            r = 0;
                            if (string.Compare(questionid, "R1", ignoreCase: true) == 0) r = 1;
                            else if (string.Compare(questionid, "R2", ignoreCase: true) == 0) r = 2;
                            else if (string.Compare(questionid, "R3", ignoreCase: true) == 0) r = 3;
                            else if (string.Compare(questionid, "R4", ignoreCase: true) == 0) r = 4;
                        }

                        // Only 1 to 4 match the four remote score fields; an ordinal of 5 with a
                        // null ID is skipped the same way.
                        if (r <= 0 || r > 4)
                        {
                            inLogger.Warning("Question " + questionid + " does not contain a designator as R[1-4]");
                            continue;
                        }

                        (VECompletedTest.EScoreErrors code, Tests.EInstCode instcode, string message) Score = CompletedTest.Score(r);
                        // Maps this question's raw remote score to an error code, an instrument
                        // code and a message through VECompletedTest.Score.
                        Tests.EInstCode ic = Score.instcode;

                        // accumulate the instcode for the series
                        bool countinstcode = true;
                        // Error, inconclusive, not-completed and noisy codes do not replace a code
                        // already gathered from an earlier question.
                        switch(ic)
                        {
                            case Tests.EInstCode.eError:
                            case Tests.EInstCode.eInconclusive:
                            case Tests.EInstCode.eNotCompleted:
                            case Tests.EInstCode.eNoisy:
                                countinstcode = false;
                                break;
                        }

                        // Example: a NoLicense score with existing comments "note" gives "No
                        // License; note". A valid score leaves the comments as they were.
                        if (Score.code != VECompletedTest.EScoreErrors.ValidScore)
                        {
                            if (string.IsNullOrEmpty(comments)) comments = Score.message;
                            else comments = Score.message + "; " + comments;
                        }

                        float? rawscore = CompletedTest.RawScore(r);
                        // Fractions are scaled to percent: 0.73 becomes 73. A picked number such
                        // as 7 stays 7. A negative code such as -3 is also below 1 and becomes
                        // -300. Null stays null because the lifted comparison is false.
                        if (rawscore < 1f) rawscore *= 100f;
                        // The cast truncates toward zero. Example: 73.9 is stored as 73.
                        int? score = rawscore == null ? null : (int?)rawscore.Value;

                        // The first question's code is taken as it is; later codes replace it only
                        // when they count and the current code is not eInconclusive. Examples:
                        // truthful then deceptive gives deceptive; inconclusive then deceptive
                        // stays inconclusive; truthful then noisy stays truthful.
                        if (instcode == Tests.EInstCode.eNoInstCode) instcode = ic;
                        else if (countinstcode && instcode != Tests.EInstCode.eInconclusive) 
                            instcode = ic; 

                        // A question whose score yields no code (a null raw score) keeps its
                        // response row unchanged.
                        if (ic != Tests.EInstCode.eNoInstCode)
                        {
                            sql = "UPDATE testresponses SET InstComments=@InstComments, Value=@Value,FK_TestAnswers=@FK_TestAnswers, InstResponseCode=@InstResponseCode WHERE PK_Index=@PK_Index";
                            nq.Reset(sql);
                            nq.AddInputParameter("@PK_Index", dr["PK_Index"]);
                            // The code is stored as a long in InstResponseCode.
                            nq.AddInputParameter("@InstResponseCode", (long)ic);
                            nq.AddInputParameter("@InstComments", comments);
                            nq.AddInputParameter("@Value", score);

                            await nq.RunAsync();

                            if (!licenseError && Score.code == VECompletedTest.EScoreErrors.NoLicense)
                            {
                                licenseError = true;
                                inLogger.Error($"VerifEye - Out of licenses. Exam for subject {Subject?.subjectName} (series: {TestSeriesKey.Index}) is invalid");
                            }
                        }
                    }

                    // Now that instcodes are set, figue out the test result, and lock statuses
                    sql = "SELECT PK_Index, Failure FROM testanswers WHERE FK_TestTypes=@FK_TestTypes AND InstCode=@InstCode";
                    // The overall answer is the testanswers row of this test type whose InstCode
                    // equals the gathered code. If no question produced a code, eNoInstCode is the
                    // value looked up.
                    q.Reset(sql);
                    q.AddInputParameter("@FK_TestTypes", testtype);
                    q.AddInputParameter("@InstCode", (int)instcode);

                    dt = await q.RunAsync();
                    // Zero or several matching answers leave testresults and the series locks
                    // unchanged for this result.
                    if (dt.Rows.Count != 1)
                    {
                        inLogger.Warning("No overall result found for computed instcode");
                        return false;
                    }

                    sql = "UPDATE testresults SET Failed=@Failed, FK_TestAnswers=@FK_TestAnswers, TestDate=@TestDate WHERE " + PrimaryKey.WhereClause;
                    nq.Reset(sql);
                    inTestResultsKey.AddWhereParms(nq);
                    nq.AddInputParameter("@Failed", dt.Rows[0]["Failure"]);
                    nq.AddInputParameter("@FK_TestAnswers", dt.Rows[0]["PK_Index"]);
                    // if auto finalized, lie and say we took the test now
                    nq.AddInputParameter("@TestDate", testdate);
                    await nq.RunAsync();

                    // log and exam complete event
                    Locked |= Tests.ELockStatus.eExamComplete;

                    // if truthful, or we are automating both the finailze, AND the review, go ahead and mark reviewed and finalized
                    if (instcode == Tests.EInstCode.eTruthful || 
                        (options & Contract.EPolyExamOptions.eUseAutomation) == Contract.EPolyExamOptions.eUseAutomation &&
                        (options & Contract.EPolyExamOptions.eAutomateFinalize) != 0x0) 
                    {
                        // Because && binds tighter than ||, the series completes when the result
                        // is truthful or when both automation and auto-finalize are set. Example:
                        // deceptive with eUseAutomation and eAutomateFinalize completes; deceptive
                        // with only eAutomateFinalize does not.
                        Locked |= Tests.ELockStatus.eComplete;
                        Locked &= ~Tests.ELockStatus.eScoring; // making sure the scoring lock is off so we get the full treatment.
                    }
                    // Review completion depends only on the contract options (automation plus
                    // auto-review), not on the test result.
                    bool reviewed = ((options & Contract.EPolyExamOptions.eUseAutomation) == Contract.EPolyExamOptions.eUseAutomation) && ((options & Contract.EPolyExamOptions.eAutomateReview) != 0x0);

                    // update lock to complete, and set review 
                    sql = "UPDATE testseries SET Locked=@Locked, ReviewComplete=@ReviewComplete WHERE PK_Index=@PK_Index";
                    // ReviewComplete is written in both cases, so a series without auto-review has
                    // it set to false.
                    nq.Reset(sql);
                    nq.AddInputParameter("@PK_Index", TestSeriesKey);
                    nq.AddInputParameter("@Locked", (int)Locked);
                    nq.AddInputParameter("@ReviewComplete", reviewed);
                    await nq.RunAsync();

                    inLogger.Log("VerifEye exam scored successfully");

                    // log completion events
                    await Tests.Log(mConnMgr, Tests.ETestLogging.eAutoScoredExam, TestSeriesKey);

                    // eExamComplete was set above, so this block runs on every scoring that gets
                    // this far, logging eAutoScoredExam and saving a score-complete event.
                    if ((Locked & Tests.ELockStatus.eExamComplete) != 0)
                    {
                        Tests.Log(mConnMgr, Tests.ETestLogging.eAutoScoredExam, TestSeriesKey);

                        ActionSys.Event evt = new ActionSys.Event(Tests.ETestEvents.eScoreComplete, TestSeriesKey);
                        evt.Save(mConnMgr);
                    }

                    // Complete series always get the completion log and the ePolygraphCompleted
                    // event; the eAutoFinalized event is added only under automation with
                    // auto-finalize.
                    if ((Locked & Tests.ELockStatus.eComplete) != 0)
                    {
                        if (((options & Contract.EPolyExamOptions.eUseAutomation) == Contract.EPolyExamOptions.eUseAutomation) &&
                           ((options & Contract.EPolyExamOptions.eAutomateFinalize) != 0x0))
                        {
                            var evt = new ActionSys.Event(Tests.ETestEvents.eAutoFinalized, TestSeriesKey);
                            evt.Save(mConnMgr);
                        }
                        Tests.Log(mConnMgr, Tests.ETestLogging.eAutoComplete, TestSeriesKey);

                        ActionSys.Event evt1 = new ActionSys.Event(Tests.ETestEvents.ePolygraphCompleted, TestSeriesKey);
                        evt1.Save(mConnMgr);
                    }

                    if (reviewed)
                    {
                        Tests.Log(mConnMgr, Tests.ETestLogging.eAutoReviewed, TestSeriesKey);

                        ActionSys.Event evt = new ActionSys.Event(Tests.ETestEvents.ePolygraphReviewed, TestSeriesKey);
                        evt.Save(mConnMgr);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception in the steps above is logged and turned into false; updates
                    // already run before it stay as they are.
                    inLogger.Error(ex, "Error while scoring VerifEye exam");
                    return false;
                }
                finally
                {
                    // Both objects are closed on every exit, including the early returns that
                    // already closed q.
                    q?.Close();
                    nq?.Close();
                }
            }
            #endregion

            #region Workflow operations
            // delete from verifeye
            public async Task<bool> Delete(Logger inLogger)
            {
                // With no queued remote exam there is nothing to remove, which counts as success.
                if (QueuedTest == null) return true;

                try
                {
                    // The remote queue entry is deleted first; the local verifeye_tests row is
                    // removed only after the remote call succeeds.
                    if (!await QueuedTest.Delete(mConnMgr))
                        return false;

                    // remove the entry in HQ table
                    string sql = "DELETE FROM verifeye_tests WHERE FK_TestSeries=@FK_TestSeries AND ExamID=@ExamID";
                    NonQuery nq = new NonQuery(mConnMgr, sql);
                    nq.AddInputParameter("@FK_TestSeries", TestSeriesKey);
                    nq.AddInputParameter("@ExamID", QueuedTest.examId);

                    int r = await nq.RunAsync();
                    nq.Close();
                    // True only when at least one local row matched both the series and the exam
                    // ID.
                    return r > 0;
                }
                catch (Exception ex)
                {
                    inLogger.Error(ex, "Error while deleting VerifEye exam");
                    return false;
                }
            }
            #endregion
        }

        #region Verifeye Data Types
        // External
        internal class VEExaminee
        {
            /// <summary>
            /// Local employee key, excluded from JSON so it is never sent to or read from the
            /// remote API.
            /// </summary>
            [JsonIgnore] public PrimaryKey PersonKey { get; set; }


            /// <summary>
            /// These properties mirror the remote subject JSON field names, which is why they keep
            /// lowercase names.
            /// </summary>
            public string customerId { get; set; }
            public DateTime? subjectCreated { get; set; }
            public string subjectEmail { get; set; }
            public string subjectId { get; set; }
            public string subjectMobile { get; set; }
            public string subjectModified { get; set; }
            public string subjectName { get; set; }
            public string subjectPhoto { get; set; }
            public string subjectToken { get; set; }

            /// <summary>
            /// Fetches every remote subject, then resolves their local person keys in one database
            /// query through GetKeys.
            /// </summary>
            public static async Task<List<VEExaminee>> Get(ConnMgr inConnMgr)
            {
                var vel = await Get<List<VEExaminee>>(inConnMgr, "subject");
                await GetKeys(inConnMgr, vel);

                return vel;
            }

            public static async Task<VEExaminee> Get(ConnMgr inConnMgr, string inID)
            {
                // A null or empty ID returns null without a remote call.
                if (string.IsNullOrEmpty(inID)) return null;
                var ve = await Get<VEExaminee>(inConnMgr, "subject", inID);
                // GetKey fills PersonKey from verifeye_people when a mapping exists.
                await ve?.GetKey(inConnMgr);

                return ve;
            }

            /// <summary>
            /// Get Subject ID from the Subject Table
            /// Returns null if the ID is not found
            /// </summary>
            /// <param name="inConnMgr"></param>
            /// <param name="inPersonKey"></param>
            /// <returns></returns>
            public static async Task<string> GetSubjectId(ConnMgr inConnMgr, PrimaryKey inPersonKey)
            {
                // Looks up the local mapping only; no remote call is made.
                if (inPersonKey == null) return null;

                // attempt to find an entry in subject table
                string sql = "SELECT subjectID FROM verifeye_people WHERE FK_Employees=@FK_Employees";
                Query q = new Query(inConnMgr, sql, "verifeye_people");
                q.AddInputParameter("@FK_Employees", inPersonKey);

                DataTable dt = await q.RunAsync();
                q.Close();

                // Only the first mapping row is used if a person has several.
                if (dt.Rows.Count == 0) return null;
                return dt.Rows[0]["subjectId"] as string;
            }

            /// <summary>
            /// Get a VEExaminee given a person key
            /// returns null if HQ does not know about this person
            /// </summary>
            /// <param name="inConnMgr"></param>
            /// <param name="inPersonKey"></param>
            /// <returns></returns>
            public static async Task<VEExaminee> Get(ConnMgr inConnMgr, PrimaryKey inPersonKey)
            {
                // Null when the person has no mapped remote subject; otherwise the remote subject
                // is fetched and given this person key.
                string subjectId = await GetSubjectId(inConnMgr, inPersonKey);
                if (subjectId == null) return null;

                VEExaminee ve = await Get(inConnMgr, subjectId);
                ve.PersonKey = inPersonKey;
                return ve;
            }

            /// <summary>
            /// Sets PersonKey as a side effect and also returns it; when no mapping row exists,
            /// both the existing PersonKey and the result are left unset or null.
            /// </summary>
            public async Task<PrimaryKey> GetKey(ConnMgr inConnMgr)
            {
                // attempt to find an entry in subject table
                string sql = "SELECT FK_Employees FROM verifeye_people WHERE subjectID=@subjectID";
                Query q = new Query(inConnMgr, sql, "verifeye_people");
                q.AddInputParameter("@subjectID", subjectId);

                DataTable dt = await q.RunAsync();
                q.Close();

                if (dt.Rows.Count == 0)
                    return null;
                var dr = dt.Rows[0];
                PersonKey = new PrimaryKey(dr, "FK_Employees", PrimaryKey.EOwner.eUnknown);
                return PersonKey;
            }

            public static async Task GetKeys(ConnMgr inConnMgr, List<VEExaminee> inExaminees)
            {
                if (inExaminees == null || inExaminees.Count == 0)
                    return;

                // One parameter per examinee. Example: three examinees give
                // "(@subjectID0,@subjectID1,@subjectID2)".
                StringBuilder ids = new StringBuilder("(");
                for (int i = 0; i < inExaminees.Count; i++)
                {
                    ids.Append($"@subjectID{i},");
                }
                // The trailing comma written by the loop is turned into the closing parenthesis.
                ids.Replace(',', ')', ids.Length - 1, 1);

                string sql = "SELECT SubjectID, FK_Employees FROM verifeye_people WHERE subjectID IN " + ids;
                Query q = new Query(inConnMgr, sql, "verifeye_people");
                for (int i = 0; i < inExaminees.Count; i++)
                {
                    q.AddInputParameter($"@subjectID{i}", inExaminees[i].subjectId);
                }
                DataTable dt = await q.RunAsync();
                q.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    var subId = dr["SubjectID"] as string;
                    // Rows are matched back by subjectId; examinees with no mapping row keep their
                    // PersonKey, and among duplicate IDs only the first match is updated.
                    VEExaminee data = inExaminees.FirstOrDefault(x => x.subjectId == subId);
                    if (data != null)
                        data.PersonKey = new PrimaryKey(dr, "FK_Employees", PrimaryKey.EOwner.eUnknown);
                }
            }
            /// <summary>
            /// Create a new person 
            /// </summary>
            /// <param name="inConnMgr"></param>
            /// <returns>Subject Id</returns>
            public static async Task<VEExaminee> Create(ConnMgr inConnMgr, PrimaryKey inPersonKey)
            {
                VEExaminee ve = await Get(inConnMgr, inPersonKey);
                if (ve != null) return ve;

                string sql = "SELECT FirstName, LastName, MiddleName FROM employees WHERE " + PrimaryKey.WhereClause;
                Query q = new Query(inConnMgr, sql, "employees");
                inPersonKey.AddWhereParms(q);
                var dt = await q.RunAsync();
                q.Close();

                // A missing employee row gives null, and no remote subject is created.
                if (dt.Rows.Count != 1) return default;
                var dr = dt.Rows[0];
                string mname = dr["MiddleName"] as string;
                // Example: first "Ann", middle "Lee", last "Roe" gives "Ann Lee Roe"; with no
                // middle name it gives "Ann Roe".
                mname = string.IsNullOrEmpty(mname) ? " " : " " + mname + " ";

                ve = new VEExaminee();
                ve.subjectCreated = DateTime.Now;
                ve.subjectName = $"{dr["FirstName"]}{mname}{dr["LastName"]}";
                // The token carries the local person index so the remote subject can be traced
                // back.
                ve.subjectToken = inPersonKey.Index.ToString();
                ve.PersonKey = inPersonKey;

                await VerifEyeSupport.VEExaminee.Create(inConnMgr, ve);

                // Without a returned subject ID no mapping row is written, and the caller gets
                // null.
                if (string.IsNullOrEmpty(ve.subjectId))
                    return null;

                // record connectivity from HQ to Converus
                sql = "INSERT verifeye_people SET SubjectID=@SubjectId, FK_Employees=@FK_Employees";
                NonQuery nq = new NonQuery(inConnMgr, sql);
                nq.AddInputParameter("@FK_Employees", ve.PersonKey);
                nq.AddInputParameter("@SubjectId", ve.subjectId);

                await nq.RunAsync();
                nq.Close();

                return ve;
            }

            /// <summary>
            /// Create a new person 
            /// </summary>
            /// <param name="inConnMgr"></param>
            /// <returns>Subject Id</returns>
            protected static async Task<VEExaminee> Create(ConnMgr inConnMgr, VEExaminee ve)
            {
                // Posts the subject and copies back only the subjectId from the reply; the other
                // fields keep their local values.
                VEExaminee vee = await Post<VEExaminee, VEExaminee>(inConnMgr, "subject", ve);
                ve.subjectId = vee.subjectId;

                return ve;
            }
        }

        /// <summary>
        /// Remote catalog entry describing an exam template; templateId is what links and queued
        /// exams refer to.
        /// </summary>
        internal class VEExamTemplate
        {
            public string customerId { get; set; }
            public string examName { get; set; }
            public string templateId { get; set; }
            public string examLocale { get; set; }
            public string examModel { get; set; }

            public static async Task<VEExamTemplate> Get(ConnMgr inConnMgr, string inID)
            {
                // A null or empty ID returns null without a remote call; otherwise it fetches
                // "catalog/{id}".
                if (string.IsNullOrEmpty(inID)) return null;
                return await Get<VEExamTemplate>(inConnMgr, "catalog", inID);
            }

            /// <summary>
            /// Fetches the whole catalog as a list.
            /// </summary>
            public static async Task<List<VEExamTemplate>> Get(ConnMgr inConnMgr) => await Get<List<VEExamTemplate>>(inConnMgr, "catalog");

            /// <summary>
            /// Picks the series' override external test ID when set, otherwise the test type's
            /// default; this lookup does not use the language mapping.
            /// </summary>
            public static async Task<string> GetTemplateId(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
            {
                if (inTestSeriesKey == null) return null;
                string sql = "SELECT ExternalTestID, OverrideExternalTestID FROM testseries INNER JOIN testtypes ON testseries.FK_TestTypes=testtypes.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("testseries");
                Query q = new Query(inConnMgr, sql, "testseries");
                inTestSeriesKey.AddWhereParms(q);

                DataTable dt = await q.RunAsync();
                q.Close();

                // Zero or several rows give null.
                if (dt.Rows.Count != 1) return default;
                DataRow dr = dt.Rows[0];
                return dr.IsNull("OverrideExternalTestID") ? dr["ExternalTestID"] as string : dr["OverrideExternalTestID"] as string;
            }

        }

        internal class VEQueuedTest
        {
            /// <summary>
            /// The properties marked JsonIgnore are local-only; the detail fetches fill them after
            /// the JSON is read.
            /// </summary>
            [JsonIgnore] public PrimaryKey PersonKey { get; set; }

            [JsonIgnore] public PrimaryKey TestSeriesKey { get; set; }
            [JsonIgnore] public VEExaminee Subject { get; set; }
            [JsonIgnore] public VEExamTemplate ExamTemplate { get; set; }

            // status
            [JsonIgnore] public EStatusCode StatusCode { get; set; }


            public string customerId { get; set; }
            public string examId { get; set; }
            public string examLocale { get; set; }
            public DateTime? examQueued { get; set; }
            public string subjectId { get; set; }
            public string templateId { get; set; }


            // returned with status call
            public string examURL { get; set; }
            /// <summary>
            /// Raw status text from the API; SetStatus parses it into StatusCode.
            /// </summary>
            public string examStatus { get; set; }
            /// <summary>
            /// Progress value appended as "n/100" by StatusCodeString.
            /// </summary>
            public string examStep { get; set; }

            /// <summary>
            /// Numeric values line up with the remote status numbers; Unknown1 and Unknown2 fill
            /// the unused numbers 1 and 9.
            /// </summary>
            public enum EStatusCode
            {
                LinkCreated = 0,              // VerifEye link created         
                Unknown1 = 1,
                LinkClicked = 2,              // Subject has been allocated license and Tutorial has started
                RealExamStarted = 3,          // Subject ID authentication completed and Real Exam has started
                Processing = 4,               // Subject submitted their exam (clicked END EXAM) and it is processing
                Uploading = 5,                // Exam is up uploading to our cloud servers
                UploadComplete = 6,           // Exam upload is complete (up to 10 minutes usually)
                AudioProcessing = 7,          // Our servers are now processing the audio signature after the last step above
                VideoProcessing = 8,          // Our servers are processing the (3) video face photos
                Unknown2 = 9, 
                WaitingToScore = 10,          // Signatures and photos are processed, exam is now waiting to be scored (it will be automatically scored within 30 seconds of this status appearing in this call)
            }
            /// <summary>
            /// An empty status means LinkCreated. Enum.Parse accepts a member name or a number: "6"
            /// and "UploadComplete" both give UploadComplete. An undefined number such as "12"
            /// parses to an unnamed value, and any other text throws ArgumentException.
            /// </summary>
            private void SetStatus()
            {
                if (string.IsNullOrEmpty(examStatus))
                {
                    StatusCode = EStatusCode.LinkCreated;
                    return;
                }
                StatusCode = (EStatusCode)Enum.Parse(typeof(EStatusCode), examStatus);
            }

            [JsonIgnore]
            public string StatusCodeString
            {
                get
                {
                    string res = "Unknown Status";
                    // Unknown1, Unknown2 and unnamed values fall through to "Unknown Status".
                    switch (StatusCode)
                    {
                        case EStatusCode.LinkCreated:
                            res = "Link Created";
                            break;
                        case EStatusCode.LinkClicked:
                            res = "Link Clicked";
                            break;
                        case EStatusCode.RealExamStarted:
                            res = "Real Exam Started";
                            break;
                        case EStatusCode.Processing:
                            res = "Processing";
                            break;
                        case EStatusCode.Uploading:
                            res = "Uploading";
                            break;
                        case EStatusCode.AudioProcessing:
                            res = "Audio Processing";
                            break;
                        case EStatusCode.VideoProcessing:
                            res = "Video Processing";
                            break;
                        case EStatusCode.UploadComplete:
                            res = "Upload Complete";
                            break;
                        case EStatusCode.WaitingToScore:
                            res = "Waiting to Score";
                            break;
                    }
                    // Example: WaitingToScore with examStep "40" gives "Waiting to Score
                    // (40/100)".
                    if (!string.IsNullOrEmpty(examStep)) res += " (" + examStep + "/100)";

                    return res;
                }
            }

            #region Queue operations
            public static async Task<VEQueuedTest> Get(ConnMgr inConnMgr,
                PrimaryKey inTestSeriesKey, 
                bool inGetDetails = true)
            {
                // Finds the remote exam ID stored for the series when its link was created.
                string sql = "SELECT ExamID FROM verifeye_tests WHERE FK_TestSeries=@FK_TestSeries";
                Query q = new Query(inConnMgr, sql, "verifeye_tests");
                q.AddInputParameter("@FK_TestSeries", inTestSeriesKey);

                DataTable dt = await q.RunAsync();
                q.Close();

                // Zero or several stored exam IDs give null.
                if (dt.Rows.Count != 1) return null;
                DataRow dr = dt.Rows[0];
                return await Get(inConnMgr, dr["ExamID"] as string, inGetDetails);
            }

            public static async Task<VEQueuedTest> Get(ConnMgr inConnMgr, string inID, bool inGetDetails = true)
            {
                VEQueuedTest t = await Get<VEQueuedTest>(inConnMgr, "queue", inID);
                
                // this api does not return nulls, but instead a valid test with a examQueued field set to null
                if (t == null || !t.examQueued.HasValue) return null; 

                // StatusCode must be set before callers read StatusCodeString.
                t.SetStatus();
                if (inGetDetails)
                {
                    // Subject and template each cost one more remote call, which callers can skip
                    // with inGetDetails false.
                    t.Subject = await VEExaminee.Get(inConnMgr, t.subjectId);
                    t.ExamTemplate = await VEExamTemplate.Get(inConnMgr, t.templateId);
                }

                return t;
            }

            public static async Task<List<VEQueuedTest>> Get(ConnMgr inConnMgr, bool inGetDetails = true)
            {
                // Fetches the whole queue; each entry then gets its status and, when asked, its
                // details.
                List<VEQueuedTest> tests = await Get<List<VEQueuedTest>>(inConnMgr, "queue");

                foreach (var t in tests)
                {
                    t.SetStatus();
                    if (inGetDetails)
                    {
                        // Need to call this to be able to have the exam step
                        if (t.StatusCode == EStatusCode.WaitingToScore)
                        {
                            // The single-exam fetch also fills Subject and ExamTemplate, so they
                            // are copied from it instead of being fetched again.
                            var tstest = await Get(inConnMgr, t.examId);
                            t.examStep = tstest.examStep;
                            t.Subject = tstest.Subject;
                            t.ExamTemplate = tstest.ExamTemplate;
                        }
                        else
                        {
                            t.Subject = await VEExaminee.Get(inConnMgr, t.subjectId);
                            t.ExamTemplate = await VEExamTemplate.Get(inConnMgr, t.templateId);
                        }                   
                    }
                }

                return tests;
            }

            public async Task<bool> Delete(ConnMgr inConnMgr) => await Delete(inConnMgr, this.examId);
            /// <summary>
            /// Sends DELETE to "queue/{id}" and reports only whether the HTTP status was a success.
            /// </summary>
            public static async Task<bool> Delete(ConnMgr inConnMgr, string inExamID) => await Delete<VEQueuedTest>(inConnMgr, "queue", inExamID);
            #endregion
        }

        internal class VECompletedTest
        {
            /// <summary>
            /// Negative raw scores from the API are read as these error codes; NoScore is a local
            /// marker for a missing score.
            /// </summary>
            public enum EScoreErrors
            {
                ValidScore = 0,
                NoScore = -9999,

                NoLicense = -3,
                BadVideo = -4,
                TimeoutsExceeded = -6,
                ProbableConfession = -7,
                DemoTest = -9,
                RandomResponses = -10,
                BadAudio = -11
            }

            /// <summary>
            /// Local-only properties, excluded from JSON and filled after the fetch.
            /// </summary>
            [JsonIgnore] public PrimaryKey PersonKey { get; set; }
            [JsonIgnore] public PrimaryKey TestResultKey { get; set; }
            [JsonIgnore] public VEExaminee Subject { get; set; }
            [JsonIgnore] public VEExamTemplate ExamTemplate { get; set; }

            /// <summary>
            /// These properties mirror the repository JSON field names.
            /// </summary>
            public string customerId { get; set; }
            public string examId { get; set; }
            public string examName { get; set; }
            public string examModel { get; set; }
            public DateTime? examQueued { get; set; }
            public string examTopic { get; set; }

            public string examResult1 { get; set; }
            public string examResult2 { get; set; }
            public string examResult3 { get; set; }

            /// <summary>
            /// Raw per-question scores for questions R1 to R4; Score(float?) explains how each is
            /// read.
            /// </summary>
            public float? examScore1 { get; set; }
            public float? examScore2 { get; set; }
            public float? examScore3 { get; set; }
            public float? examScore4 { get; set; }

            public DateTime? examScored { get; set; }
            public string subjectId { get; set; }
            public string templateId { get; set; }
            public string templateType { get; set; }
            public string examErrors { get; set; }
            public string examTimeouts { get; set; }
            public string examQuestions { get; set; }
            public string examLocale { get; set; }

            /// <summary>
            /// Face images arrive as hex strings that GetFace decodes; the TS properties are read
            /// as plain strings.
            /// </summary>
            public string examFace1 { get; set; }
            public string examFace1TS { get; set; }
            public string examFace2 { get; set; }
            public string examFace2TS { get; set; }
            public string examFace3 { get; set; }
            public string examFace3TS { get; set; }
            public string examFace4 { get; set; }
            public string examFace4TS { get; set; }

            /// <summary>
            /// Fetches "repository/{id}"; a null reply gives null, and details are fetched only
            /// when asked for.
            /// </summary>
            public static async Task<VECompletedTest> Get(ConnMgr inConnMgr, string inID, bool inGetDetails = true)
            {
                VECompletedTest t = await Get<VECompletedTest>(inConnMgr, "repository", inID);
                if (t == null) return null;

                if (inGetDetails)
                {
                    t.Subject = await VEExaminee.Get(inConnMgr, t.subjectId);
                    t.ExamTemplate = await VEExamTemplate.Get(inConnMgr, t.templateId);
                }

                return t;
            }

            public static async Task<List<VECompletedTest>> Get(ConnMgr inConnMgr, int inPage, int inPageSize = 25, bool inGetDetails = true)
            {
                // Example: page 2 with the default size gives "repository?page=2&size=25".
                var ops = new (string key, string value)[]
                {
                    ("page", inPage.ToString()),
                    ("size", inPageSize.ToString())
                };
                List<VECompletedTest> tests = await Get<List<VECompletedTest>>(inConnMgr, "repository", null, ops);

                if (inGetDetails)
                {
                    foreach (var t in tests)
                    {
                        t.Subject = await VEExaminee.Get(inConnMgr, t.subjectId);
                        t.ExamTemplate = await VEExamTemplate.Get(inConnMgr, t.templateId);
                    }
                }

                return tests;
            }

            /// <summary>
            /// Chooses the scoring for question r; any r outside 1 to 4 gives NoScore with no code.
            /// </summary>
            public (EScoreErrors code, Tests.EInstCode instcode, string message) Score(int r)
            {
                switch (r)
                {
                    case 1: return Score1;
                    case 2: return Score2;
                    case 3: return Score3;
                    case 4: return Score4;
                    default: return (EScoreErrors.NoScore, Tests.EInstCode.eNoInstCode, "");
                }
            }

            /// <summary>
            /// Same choice as Score(int) but returns the raw value; outside 1 to 4 it is null.
            /// </summary>
            public float? RawScore(int r)
            {
                switch (r)
                {
                    case 1: return examScore1;
                    case 2: return examScore2;
                    case 3: return examScore3;
                    case 4: return examScore4;
                    default: return null;
                }
            }

            /// <summary>
            /// Each access recomputes the tuple from the matching raw score.
            /// </summary>
            public (EScoreErrors errorcode, Tests.EInstCode instcode, string message) Score1 => Score(examScore1);
            public (EScoreErrors errorcode, Tests.EInstCode instcode, string message) Score2 => Score(examScore2);
            public (EScoreErrors errorcode, Tests.EInstCode instcode, string message) Score3 => Score(examScore3);
            public (EScoreErrors errorcode, Tests.EInstCode instcode, string message) Score4 => Score(examScore4);

            /// <summary>
            /// Null means no score. A value of 1 or more is a picked number and counts as truthful:
            /// 7.0 gives "Picked Number: 7". Values from 0 to below 1 are deceptive at 0.5 or
            /// above, otherwise inconclusive. Negative values are truncated to int and read as
            /// error codes: -3 gives NoLicense, -4.5 gives BadVideo.
            /// </summary>
            public (EScoreErrors errorcode, Tests.EInstCode instcode, string message) Score(float? inScore)
            {
                if (inScore == null)
                    return (EScoreErrors.NoScore, Tests.EInstCode.eNoInstCode, "");

                if (inScore >= 1)
                    return (EScoreErrors.ValidScore, Tests.EInstCode.eTruthful, $"Picked Number: {(int)(inScore.Value)}");
                else if (inScore >= 0)
                {
                    Tests.EInstCode ic = (inScore >= 0.5f) ? Tests.EInstCode.eDeceptive : Tests.EInstCode.eInconclusive;

                    // The message joins the code's enum name and the raw value, for example the
                    // deceptive member's name followed by ": 0.62".
                    return (EScoreErrors.ValidScore, ic, $"{ic}: {inScore}");
                }
                else
                {
                    // The error code itself is returned in errorcode, so callers see a value other
                    // than ValidScore; the instrument code is always eInconclusive here.
                    var ecode = (EScoreErrors)(int)(inScore.Value);
                    string message = "";

                    switch (ecode)
                    {
                        case EScoreErrors.NoLicense: message = "No License"; break;
                        case EScoreErrors.BadVideo: message = "Bad Video"; break;
                        case EScoreErrors.TimeoutsExceeded: message = "Timeouts Exceeded"; break;
                        case EScoreErrors.ProbableConfession: message = "Probable Confession"; break;
                        case EScoreErrors.DemoTest: message = "Demo Test"; break;
                        case EScoreErrors.RandomResponses: message = "Random Responses"; break;
                        case EScoreErrors.BadAudio: message = "Bad Audio"; break;

                        // An unlisted negative such as -5 keeps its number in the message, for
                        // example "Unknown Code: -5".
                        default: message = $"Unknown Code: {inScore}"; break;
                    }

                    return (ecode, Tests.EInstCode.eInconclusive, message);
                }
            }

            /// <summary>
            /// Collects the four per-question messages built by Score1 to Score4.
            /// </summary>
            public (string examResult1, string examResult2, string examResult3, string examResult4) Scores
            {
                get => (Score1.message, Score2.message, Score3.message, Score4.message);
            }

            public System.Drawing.Image GetFace(int inFace)
            {
                // The face is chosen by property name through reflection, so a number outside 1 to
                // 4 finds no property and gives null.
                var pi = this.GetType().GetProperty($"examFace{inFace}");
                if (pi == null) return null;

                string face = pi.GetValue(this) as string;
                if (string.IsNullOrEmpty(face)) return null;

                // Each pair of hex digits becomes one byte; example "0A1B" gives 0x0A, 0x1B.
                // Length/2 drops an odd last character, and a non-hex pair makes Convert.ToByte
                // throw FormatException.
                byte[] data = new byte[face.Length / 2];
                for (int i = 0; i < data.Length; i++)
                    data[i] = Convert.ToByte(face.Substring(i * 2, 2), 16);

                // The stream stays open because System.Drawing images made with Image.FromStream
                // need their stream for as long as the image is used.
                MemoryStream ms = new MemoryStream(data);
                var res = System.Drawing.Image.FromStream(ms);

                return res;
            }
        }

        internal class VETestLink
        {
            /// <summary>
            /// Request and reply shape for "template/input"; the reply supplies examId and examURL.
            /// </summary>
            public string examId { get; set; }
            public string examURL { get; set; }
            public string subjectId { get; set; }
            public string templateId { get; set; }
            public string templateInput { get; set; }

            public static async Task<VETestLink> Create(ConnMgr inConnMgr, HQTest inExam, Dictionary<string, string> inSites)
            {
                // Needs Subject and ExamTemplate already set on inExam, since both are read here;
                // the new link is also stored on inExam.
                inExam.TestLink = await Create(inConnMgr, inExam.Subject.subjectId, inExam.ExamTemplate.templateId,inExam.TestSeriesKey, inSites);

                return inExam.TestLink;
            }

            // create templateconfig
            public static async Task<VETestLink> Create(ConnMgr inConnMgr, string inSubjectID, string inTemplateID, PrimaryKey inTestSeriesKey, Dictionary<string, string> inSites)
            {
                // Creates the remote link first and writes the local verifeye_tests row only when
                // a link came back, so the stored ExamID always comes from a reply.
                VETestLink link = await Create(inConnMgr, inSubjectID, inTemplateID, inSites);
                if (link == null) return null;

                // record connectivity from HQ to Converus
                string sql = "INSERT verifeye_tests SET FK_TestSeries=@FK_TestSeries, ExamID=@ExamID";
                // This row is what GetOpenExams, GetTestData and VEQueuedTest.Get read to find the
                // remote exam for a series.
                NonQuery nq = new NonQuery(inConnMgr, sql);
                nq.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
                nq.AddInputParameter("@ExamID", link.examId);

                await nq.RunAsync();
                nq.Close();

                return link;
            }
            public static async Task<VETestLink> Create(ConnMgr inConnMgr, string inSubjectID, string inTemplateID, Dictionary<string, string> inSites)
            {
                VETestLink vel = new VETestLink()
                {
                    subjectId = inSubjectID,
                    templateId = inTemplateID
                };

                // The dictionary is serialized into a JSON string held in templateInput. Example:
                // {"a":"b"} is sent as the text {"a":"b"} inside that field.
                if (inSites != null)
                {
                    string s = Newtonsoft.Json.JsonConvert.SerializeObject(inSites);
                    vel.templateInput = s;
                }

                // Posts to "template/input"; a null reply gives null and no local row is written
                // by the caller.
                VETestLink res = await Post<VETestLink, VETestLink>(inConnMgr, $"template/input", vel);
                if (res == null) return null;

                // The reply's subjectId and templateId are replaced with the values that were
                // sent.
                res.subjectId = inSubjectID;
                res.templateId = inTemplateID;

                return res;
            }
        }

        #endregion
    }
}
