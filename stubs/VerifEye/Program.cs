// Stands for the VerifEye web service (eye-tracking exams that an examinee takes at a link on their
// own device) and its EyeDetect test list, which HQ calls at the hq values VerifEye_URL
// (src/VerifEyeSupport.cs: Manage VerifEye, Select VE Test ID, Watch VerifEye, the event server)
// and EyeDetect_URL (the event server). It answers the calls they make, over http on 127.0.0.1,
// in the JSON they read, and keeps what it is given in one JSON file (read again on each call, so
// what is written into the file by hand counts at once):
//   subject          examinees: POST adds one and gives it an id; GET lists them or fetches one
//   catalog          exam templates: the file's "catalog" list (templates are written there)
//   template/input   POST makes a test link for a subject and a template: a queued test
//   queue            queued tests: GET lists them or fetches one (an unknown id comes back with
//                    no examQueued); DELETE removes one
//   repository       completed tests, by id or a page (?page=1&size=25)
//   eyedetect/test   EyeDetect tests started between ?start-date= and &end-date=
// Taking a test at its link and scoring it are the vendor's engine and are not rebuilt: nobody
// takes a test here, so a queued test stays as its link was made and the repository and the
// EyeDetect list hold only what is written into the file.
//
//   mono VerifEye.exe [PORT [FILE]]     (defaults 51220 and <local app data>/HQ/VerifEye.json)
//   with the hq values VerifEye_URL=http://127.0.0.1:51220/ and
//   EyeDetect_URL=http://127.0.0.1:51220/eyedetect/test?start-date={0}&end-date={1}
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VerifEye
{
    internal static class Program
    {
        // each list of the file and the field that names its items
        private static readonly string[][] kLists =
        {
            new[] { "subject", "subjectId" }, new[] { "catalog", "templateId" }, new[] { "queue", "examId" },
            new[] { "repository", "examId" }, new[] { "eyedetect", "testKey" },
        };

        private static string sFile;

        private static int Main(string[] inArgs)
        {
            int port = inArgs.Length > 0 ? int.Parse(inArgs[0]) : 51220;
            sFile = inArgs.Length > 1 ? inArgs[1]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HQ", "VerifEye.json");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(sFile)));

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"VerifEye stand-in: listening on http://127.0.0.1:{port}/, keeping {sFile}");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Serve(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url}: {ex.Message}");
                    Answer(context, 500, null);
                }
            }
        }

        /// <summary>
        /// The path may start with the base URL's own folders (/api/verify/...): the first known
        /// list name starts the command, the segment after it is the item's id.
        /// </summary>
        private static void Serve(HttpListenerContext inContext)
        {
            HttpListenerRequest request = inContext.Request;
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            int at = Array.FindIndex(path, p => p == "template" || kLists.Any(l => l[0] == p));
            string list = at < 0 ? "" : path[at];
            string id = at >= 0 && at + 1 < path.Length ? Uri.UnescapeDataString(path[at + 1]) : null;
            Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery}");
            if (list == "template" && id == "input" && request.HttpMethod == "POST")
            {
                JObject link = NewLink(Load(), Body(request), request.Url.GetLeftPart(UriPartial.Authority));
                Answer(inContext, link == null ? 400 : 200, link);
                return;
            }
            if (list == "" || list == "template")
            {
                Answer(inContext, 404, null);
                return;
            }
            string idField = kLists.First(l => l[0] == list)[1];
            JObject store = Load();
            JArray items = (JArray)(store[list] ?? (store[list] = new JArray()));
            JObject item = Find(store, list, idField, id);
            string method = request.HttpMethod;

            if (method == "GET" && list == "eyedetect")
            {
                DateTime start = DateTime.Parse(request.QueryString["start-date"]);
                DateTime end = DateTime.Parse(request.QueryString["end-date"]);
                Answer(inContext, 200, new JArray(items.Where(i => (DateTime?)i["testStarted"] >= start && (DateTime?)i["testStarted"] <= end)));
            }
            else if (method == "GET" && id == null && list == "repository" && request.QueryString["page"] != null)
            {
                int page = int.Parse(request.QueryString["page"]);
                int size = int.Parse(request.QueryString["size"] ?? "25");
                Answer(inContext, 200, new JArray(items.Skip((page - 1) * size).Take(size)));
            }
            else if (method == "GET" && id == null)
            {
                Answer(inContext, 200, items);
            }
            else if (method == "GET" && list == "queue" && item == null)
            {
                // an unknown queued test: an object whose examQueued is empty
                Answer(inContext, 200, new JObject { ["examId"] = id, ["examQueued"] = null });
            }
            else if (method == "GET")
            {
                Answer(inContext, item == null ? 404 : 200, item);
            }
            else if (method == "DELETE" && list == "queue")
            {
                bool found = item != null && items.Remove(item);
                Save(store);
                Answer(inContext, found ? 200 : 404, null);
            }
            else if (method == "POST" && list == "subject")
            {
                JObject subject = Body(request);
                subject["subjectId"] = Guid.NewGuid().ToString();
                subject["subjectCreated"] = (DateTime?)subject["subjectCreated"] ?? DateTime.Now;
                subject["subjectModified"] = DateTime.Now;
                items.Add(subject);
                Save(store);
                Answer(inContext, 200, subject);
            }
            else
            {
                Answer(inContext, 405, null);
            }
        }

        /// <summary>
        /// A test link: the subject's test of the template, queued until it is taken at its URL.
        /// Null (no link) for an unknown subject or template.
        /// </summary>
        private static JObject NewLink(JObject inStore, JObject inLink, string inHost)
        {
            JObject subject = Find(inStore, "subject", "subjectId", (string)inLink["subjectId"]);
            JObject template = Find(inStore, "catalog", "templateId", (string)inLink["templateId"]);
            if (subject == null || template == null)
            {
                return null;
            }
            string examId = Guid.NewGuid().ToString();
            JObject link = new JObject
            {
                ["examId"] = examId, ["examURL"] = inHost + "/exam/" + examId, ["subjectId"] = subject["subjectId"],
                ["templateId"] = template["templateId"], ["templateInput"] = inLink["templateInput"],
            };
            ((JArray)(inStore["queue"] ?? (inStore["queue"] = new JArray()))).Add(new JObject
            {
                ["customerId"] = template["customerId"], ["examId"] = examId, ["examLocale"] = template["examLocale"],
                ["examQueued"] = DateTime.Now, ["subjectId"] = subject["subjectId"], ["templateId"] = template["templateId"],
                ["examURL"] = link["examURL"], ["examStatus"] = null, ["examStep"] = null,
            });
            Save(inStore);
            return link;
        }

        private static JObject Find(JObject inStore, string inList, string inField, string inId)
        {
            return (inStore[inList] as JArray)?.OfType<JObject>().FirstOrDefault(i => inId != null && (string)i[inField] == inId);
        }

        private static JObject Body(HttpListenerRequest inRequest)
        {
            using (StreamReader reader = new StreamReader(inRequest.InputStream, Encoding.UTF8))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        private static JObject Load()
        {
            return File.Exists(sFile) ? JObject.Parse(File.ReadAllText(sFile)) : new JObject();
        }

        private static void Save(JObject inStore)
        {
            File.WriteAllText(sFile, inStore.ToString(Formatting.Indented));
        }

        private static void Answer(HttpListenerContext inContext, int inStatus, JToken inBody)
        {
            byte[] body = Encoding.UTF8.GetBytes((inBody ?? JValue.CreateNull()).ToString(Formatting.None));
            inContext.Response.StatusCode = inStatus;
            inContext.Response.ContentType = "application/json";
            inContext.Response.ContentLength64 = body.Length;
            inContext.Response.OutputStream.Write(body, 0, body.Length);
            inContext.Response.Close();
        }
    }
}
