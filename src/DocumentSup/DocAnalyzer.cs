/*
 * Works out which known document types appear in a set of scanned pages and pulls field values out
 * of them. Page images become text through Azure AI Vision's Read feature, with each detected line
 * ending in CRLF. DocDefinition.Analyze then drops empty pages, picks the definitions that apply
 * to the given owner records, and runs each definition's node tree over the page texts. A tree is
 * a flat list of searches mixed with operators. DocSub folds that list into one verdict while
 * gathering extracted values and page bounds into a DocDefResult shared by the tree. Definitions
 * are built once in code and cached statically, with their applicability read from the database
 * through Query; ExtractNames reads person names back out of a finished result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Azure.AI.Vision.ImageAnalysis;
using Forge.OpenAI;
using Forge.OpenAI.Interfaces.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using static HQ.DocumentSup.DocAnalyzer.DocIder;

namespace HQ.DocumentSup
{
    /// <summary>
    /// Every member declared directly here is static, so the Vision endpoint and key, the OpenAI
    /// service and the cached definitions are shared process-wide.
    /// </summary>
    public class DocAnalyzer
    {
        #region OCR and AI

        // Update the endpoint and key to match your Azure Vision instance and credentials
        public static string endpoint = @"https://imageanalysis.example/";
        public static string key = "YOUR_AZURE_VISION_KEY";

        // Modern AI
        public static IOpenAIService OpenAI { get; set; }

        /// <summary>
        /// Resolves the OpenAI service once and caches it in OpenAI. The API key is the server
        /// value OPENAI_APIKEY, falling back to the given default text. Any exception is logged and
        /// swallowed, so the returned flag (whether OpenAI is now set) is the only failure signal.
        /// </summary>
        public static async Task<bool> SetupOpenAI(ConnMgr inConnMgr, App.Logger logger, IOpenAIService inOpenAI = null)
        {
            // A cached service is reused as is; a failed earlier attempt leaves OpenAI null, so
            // setup is tried again on the next call.
            if (OpenAI != null)
            {
                return true;
            }

            try
            {
                string key = await inConnMgr.GetServerValueAsync("OPENAI_APIKEY", "YOUR_OPENAI_API_KEY");

                // The host is only built, not run here; it serves as the dependency-injection
                // container from which Forge's OpenAI client is resolved.
                var host = Host.CreateDefaultBuilder()
                    .ConfigureServices((builder, services) =>
                    {
                        services.AddForgeOpenAI(options =>
                        {
                            options.AuthenticationInfo = new Forge.OpenAI.Authentication.AuthenticationInfo(key, "YOUR_OPENAI_ORG_ID");
                        });
                    })
                    .Build();

                // GetRequiredService throws if the service was not registered, and that exception
                // lands in the catch below.
                OpenAI = host.Services.GetRequiredService<IOpenAIService>();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Could not init OpenAI");
            }

            return OpenAI != null;
        }

        // Modern AI...
        /// <summary>
        /// Completes with the text extracted from each page
        /// </summary>
        /// <param name="images"></param>
        /// <param name="updateProgress"></param>
        /// <returns></returns>
        public static async Task<string[]> AnalyzeImages(Image[] images, Action<int> updateProgress)
        {
            // Pages are filled from index 0 in the order of the non-null images, one awaited call
            // at a time. A null image is skipped without advancing the index, so for [A, null, B]
            // the result is [textA, textB, null] and progress reports 1 then 2. Trailing nulls are
            // later dropped by DocDefinition.Analyze.
            string[] pages = new string[images.Length];

            int page = 0;
            foreach (Image i in images)
            {
                if (i != null)
                {
                    pages[page++] = await AnalyzeImage(i);
                    // Progress is the count of images analysed so far, reported after each one;
                    // the callback may be null.
                    updateProgress?.Invoke(page);
                }
            }

            return pages;
        }

        /// <summary>
        /// Runs Azure AI Vision's Read (OCR) feature on one image and returns its text, blocks in
        /// the order the service gives them and each line followed by CRLF. It returns null for a
        /// null image or a null response; exceptions from the client are not caught here and reach
        /// the caller.
        /// </summary>
        public static async Task<string> AnalyzeImage(Image inImage)
        {
            if (inImage == null)
            {
                return null;
            }

            MemoryStream ms = new MemoryStream();
            // The image is re-encoded as JPEG whatever its source format, so the service always
            // receives the same encoding.
            inImage.Save(ms, ImageFormat.Jpeg);

            // The position must go back to 0 before reading because Save leaves it at the end of
            // the stream; the whole encoded image is then copied into buffer.
            byte[] buffer = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(buffer, 0, buffer.Length);
            ms.Close();

            // A new client is made on every call from the static endpoint and key, so changes to
            // those fields take effect with the next image.
            ImageAnalysisClient client = new ImageAnalysisClient(new Uri(endpoint), new Azure.AzureKeyCredential(key));
            if (client == null)
            {
                return null;
            }

            var imageData = new BinaryData(buffer);

            // Make a call to the Azure AI Vision API to read the text in the file.
            Azure.Response<ImageAnalysisResult> res = await client.AnalyzeAsync(imageData, VisualFeatures.Read);
            if (res == null)
            {
                return null;
            }

            ReadResult r = res.Value.Read;

            StringBuilder sb = new StringBuilder();

            // Blocks without lines add nothing. The CRLF after each line matters: labels such as
            // "First Name:\r\n" in the definitions rely on it to read the value from the following
            // line.
            r.Blocks.ToList().ForEach((b) =>
            {
                if (b.Lines == null)
                {
                    return;
                }

                foreach (DetectedTextLine l in b.Lines)
                {
                    sb.Append($"{l.Text}\r\n");
                }
            });

            return sb.ToString();
        }

        /// <summary>
        /// Fills fname and lname from a matched definition's results, preferring separate FirstName
        /// and LastName values and parsing FullName when either is missing. In that fallback both
        /// names are taken from FullName, even if one separate value was found. The ref arguments
        /// are overwritten only with non-empty text, so the caller's prior values remain when
        /// nothing is found.
        /// </summary>
        public static void ExtractNames(DocDefResult doc, ref string fname, ref string lname)
        {
            string first = doc.Find("FirstName")?.Value;
            string last = doc.Find("LastName")?.Value;

            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(last))
            {
                string full = doc.Find("FullName")?.Value;
                if (full != null)
                {
                    // A comma marks "last, first" order. "Doe, Jane" has its comma removed to give
                    // "Doe Jane", while "Doe,Jane" has it turned into a space; both then split
                    // into last Doe and first Jane.
                    bool lastFirst = full.Contains(',');
                    if (lastFirst)
                    {
                        if (full.Contains(", "))
                        {
                            full = full.Replace(",", "");
                        }
                        else
                        {
                            full = full.Replace(",", " ");
                        }
                    }

                    // Only the first two space-separated tokens are read, so "Jane Q Doe" gives
                    // first Jane and last Q, and a single token such as "Jane" sets only the first
                    // name. Empty entries are kept by the split, and the final checks refuse to
                    // copy an empty token.
                    string[] parts = full.Split(new[] { ' ' }, StringSplitOptions.None);
                    if (lastFirst)
                    {
                        if (parts.Length >= 1)
                        {
                            last = parts[0].Trim();
                        }
                        if (parts.Length >= 2)
                        {
                            first = parts[1].Trim();
                        }
                    }
                    else
                    {
                        if (parts.Length >= 1)
                        {
                            first = parts[0].Trim();
                        }
                        if (parts.Length >= 2)
                        {
                            last = parts[1].Trim();
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(first))
            {
                fname = first;
            }

            if (!string.IsNullOrEmpty(last))
            {
                lname = last;
            }
        }

        #endregion

        #region Document Analysis

        /// <summary>
        /// Base of every node in a definition tree. The public Analyze walks the pages in order and
        /// hands each one to the protected per-page Analyze; ProcessResults then stamps page
        /// indexes on results and records page bounds in the shared DocDefResult.
        /// </summary>
        public abstract class DocIder
        {
            /// <summary>
            /// Kind of node: Start and Sub are containers, Node is a text search, and Ignore, And,
            /// Or and Not are operators that DocSub folds.
            /// </summary>
            public enum EOp
            {
                Start,
                Data,
                Node,
                Sub,
                Ignore,
                And,
                Or,
                Not,
            }

            /// <summary>
            /// Which page bound a successful match records; the flags combine, so FirstPage |
            /// LastPage (3) sets both bounds to the matching page.
            /// </summary>
            [Flags]
            public enum EData
            {
                None = 0,
                FirstPage = 1,
                LastPage = 2,
            };

            public EOp Op { get; }
            public EData DataElement { get; set; }
            /// <summary>
            /// Name under which DocDefResult.Find and ExtractNames look up this node's extracted
            /// value; null for nodes whose value is not read by name.
            /// </summary>
            public string ElementName { get; set; }

            protected DocIder(EOp inOp, string inElementName)
            {
                Op = inOp;
                ElementName = inElementName;
            }

            /// <summary>
            /// Scans pages from index 0 and stops at the first page where the node matches,
            /// returning that page's results, so a phrase present on pages 2 and 5 records page 2.
            /// Otherwise the returned flag is the last page's verdict: false when nothing matched,
            /// null when inText is empty. Results from pages that gave no verdict are kept, the
            /// latest such page winning, while results from non-matching pages are dropped. A
            /// non-null inImages is indexed by page, so it needs at least as many entries as
            /// inText.
            /// </summary>
            public virtual async Task<(bool?, List<DocResult>)> Analyze(DocDefResult inDocDef, string[] inText, List<Image> inImages)
            {
                bool? isValid = null;
                List<DocResult> results = null;

                for (int i = 0; i < inText.Length; i++)
                {
                    (bool?, List<DocResult>) res = await Analyze(inText[i], inImages == null ? null : inImages[i]);
                    isValid = res.Item1;

                    if (isValid != null)
                    {
                        ProcessResults(inDocDef, isValid.Value, i, res.Item2);
                        if (isValid.Value)
                        {
                            return (isValid, res.Item2);
                        }
                    }
                    else if(res.Item2 != null && res.Item2.Count > 0)
                    {
                        results = res.Item2;
                        ProcessResults(inDocDef, false, i, results);
                    }
                }

                return (isValid, results);
            }

            /// <summary>
            /// Per-page check for leaf nodes; the base reports no match and DocSearch overrides it.
            /// </summary>
            protected virtual async Task<(bool?, List<DocResult>)> Analyze(string inText, Image inImage)
            {
                return (false, null);
            }

            /// <summary>
            /// Every result gets the zero-based index of the page it came from, even when the page
            /// did not match. Page bounds change only on a match and only for flags set in
            /// DataElement. A later matching node overwrites an earlier bound, so node order within
            /// a definition decides which page wins.
            /// </summary>
            protected virtual void ProcessResults(DocDefResult inDocDef, bool isValid, int inPage, List<DocResult> inResults)
            {
                if (inResults != null)
                {
                    inResults.ForEach((dr) =>
                    {
                        dr.Page = inPage;
                    });
                }

                if (!isValid)
                {
                    return;
                }

                if (DataElement.HasFlag(EData.FirstPage))
                {
                    inDocDef.FirstPage = inPage;
                }

                if (DataElement.HasFlag(EData.LastPage))
                {
                    inDocDef.LastPage = inPage;
                }
            }
        }

        /// <summary>
        /// Container whose Subs list is a flat sequence of operands and operators, folded left to
        /// right into one verdict while the operands' extracted values are pooled.
        /// </summary>
        public class DocSub : DocIder
        {
            public List<DocIder> Subs
            {
                get; set;
            }

            public DocSub(string inElementName) : base(EOp.Sub, inElementName)
            {
                Subs = new List<DocIder>();
            }

            protected DocSub(EOp inOp, string inElementName) : base(inOp, inElementName)
            {
                Subs = new List<DocIder>();
            }

            /// <summary>
            /// Appends in evaluation order; the order is the expression, so A, And, B, Or, C
            /// evaluates as (A and B) or C.
            /// </summary>
            public void Add(DocIder d)
            {
                Subs.Add(d);
            }

            /// <summary>
            /// An operator node becomes the pending operator for the next operand; if another
            /// operator is already pending, that one is pushed onto a stack, and each application
            /// pops the stack to restore it. The first operand only seeds the running value and
            /// does not consume the pending operator, so a leading And, as in the PMS-34
            /// definition, stays pending. A nested DocSub counts as one operand evaluated through
            /// its own Analyze.
            /// </summary>
            public override async Task<(bool?, List<DocResult>)> Analyze(DocDefResult inDocDef, string[] inText, List<Image> inImages)
            {
                if (Subs == null)
                {
                    return (false, null);
                }

                bool valid = false;
                List<DocResult> results = new List<DocResult>();

                bool? firstTest = null;

                // ops holds operators displaced by a newer one; op is the operator waiting for the
                // next operand.
                Stack<DocOp> ops = new Stack<DocOp>();
                DocOp op = null;

                foreach (DocIder u in Subs)
                {
                    if (u is DocOp s)
                    {
                        if (op != null)
                        {
                            ops.Push(op);
                        }
                        op = s;
                        continue;
                    }

                    (bool?, List<DocResult>) res = await u.Analyze(inDocDef, inText, inImages);

                    bool? t = res.Item1;
                    List<DocResult> r = res.Item2;

                    // An operand with no verdict (a search over zero pages, for example) still
                    // contributes its values but leaves the running value and the pending operator
                    // untouched.
                    if (t == null)
                    {
                        if (r != null && r.Count > 0)
                        {
                            results.AddRange(r);
                        }

                        continue;
                    }

                    bool v = t.Value;
                    // Values are pooled only from operands that matched, and before any operator
                    // is applied, which is how a search wrapped in DocIgnore still supplies its
                    // value.
                    if (v && r != null)
                    {
                        if (r.Count > 0)
                        {
                            results.AddRange(r);
                        }
                    }

                    // A unary operator acts on this operand alone. DocIgnore yields null, so the
                    // operand is dropped from the verdict. DocNot flips it, and the operator
                    // restored by the pop then combines it, so A, And, Not, B gives A and not B.
                    if (op != null && op.Parms == 1)
                    {
                        t = op.Analyze(v, false);
                        op = ops.Count > 0 ? ops.Pop() : null;
                        if (t == null)
                        {
                            continue;
                        }

                        v = t.Value;
                    }

                    // With no running value yet, or no operator pending, this operand's verdict
                    // becomes the running value, replacing any earlier one.
                    if (firstTest == null || op == null)
                    {
                        firstTest = v;
                        valid = v;
                    }
                    else
                    {
                        // Binary step: combine the running value with this operand (running true
                        // And operand false gives false), then restore the previously displaced
                        // operator.
                        t = op.Analyze(firstTest.Value, v);
                        op = ops.Count > 0 ? ops.Pop() : null;
                        firstTest = t;
                        if (t != null)
                        {
                            valid = t.Value;
                        }
                    }
                }

                // valid starts false, so a Subs list without operands yields false.
                return (valid, results);
            }
        }

        /// <summary>
        /// Root container of a DocDefinition; it evaluates exactly like DocSub and differs only in
        /// its EOp.
        /// </summary>
        public class DocStart : DocSub
        {
            public DocStart(string inElementName = null) : base(EOp.Start, inElementName)
            {
            }
        }

        /// <summary>
        /// Leaf node that finds a label in one page's text, either as plain text compared
        /// case-insensitively or as a regular expression. It can then extract a value that follows
        /// the label.
        /// </summary>
        public class DocSearch : DocIder
        {
            public string SearchText
            {
                get; set;
            }

            public Regex SearchRegEx
            {
                get; set;
            }

            /// <summary>
            /// When set and a value pattern is given, a label whose value cannot be found counts as
            /// no match.
            /// </summary>
            public bool RequiresValue
            {
                get; set;
            }

            /// <summary>
            /// Pattern for the value; null means the node only tests for the label and returns no
            /// results.
            /// </summary>
            public string ValueRegEx
            {
                get; set;
            }

            public DocSearch(string inSearch, bool inRequiresValue, string inValueRegEx, EData inDataElement = EData.None, string inElementName = null) : base(EOp.Node, inElementName)
            {
                SearchText = inSearch;
                RequiresValue = inRequiresValue;
                ValueRegEx = inValueRegEx;
                DataElement = inDataElement;
            }

            public DocSearch(Regex inSearch, bool inRequiresValue, string inValueRegEx, EData inDataElement = EData.None, string inElementName = null) : base(EOp.Node, inElementName)
            {
                SearchRegEx = inSearch;
                RequiresValue = inRequiresValue;
                ValueRegEx = inValueRegEx;
                DataElement = inDataElement;
            }

            public override string ToString()
            {
                return SearchText;
            }

            /// <summary>
            /// A regex label is used when one is set; otherwise SearchText is located with ordinal,
            /// case-insensitive IndexOf. In both cases ind stays -1 when the label is absent.
            /// </summary>
            protected override async Task<(bool?, List<DocResult>)> Analyze(string inText, Image inImage)
            {
                int ind = -1;
                int len = 0;
                if (SearchRegEx != null)
                {
                    Match m = SearchRegEx.Match(inText);
                    if (m.Success)
                    {
                        ind = m.Index;
                        len = m.Length;
                    }
                }
                else
                {
                    ind = inText.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase);
                    len = SearchText.Length;
                }

                bool valid = ind >= 0;

                List<DocResult> results = null;
                if (valid && ValueRegEx != null)
                {
                    results = new List<DocResult>();

                    // The value pattern is searched from just past the label, not anchored there,
                    // so it is the first match anywhere after the label. With ".*\b" and text
                    // "Client: Jane Doe\r\n", the search starts at "Jane" and dot stops at the
                    // newline. Backtracking to the last word boundary then drops the \r, giving
                    // "Jane Doe". A new Regex is built on every page.
                    Regex v = new Regex(ValueRegEx);
                    Match m = v.Match(inText, ind + len);
                    if (m.Success)
                    {
                        DocResult dr = new DocResult(this);
                        dr.Value = m.Value;

                        // Lets a subclass derive typed data from the matched text before the
                        // result is stored.
                        SetValue(dr);

                        results.Add(dr);
                    }

                    // Without RequiresValue a missing value still leaves valid true, with an empty
                    // result list.
                    if (RequiresValue && results.Count == 0)
                    {
                        results = null;
                        valid = false;
                    }
                }

                return (valid, results);
            }

            /// <summary>
            /// Does nothing here; DocSearchDate overrides it to fill DateValue.
            /// </summary>
            public virtual void SetValue(DocResult inValue)
            {

            }
        }

        /// <summary>
        /// Search whose value is a numeric date with slash, backslash or dash separators. Day or
        /// month comes first by default, or the year first when useReverseFormat is set. The
        /// matched text is then parsed into DocResult.DateValue.
        /// </summary>
        public class DocSearchDate : DocSearch
        {
            // 01-01-999 or 01/01/999 or 01\01\1999 or 01-01-1999
            public const string kNormalRegEx = @"[0-9]{1,2}(/|\\|-)[0-9]{1,2}(/|\\|-)[0-9]{2,4}";
            // 999-01-01 or 999/01/01 or 999\01\01 or 1999-01-01
            public const string kReverseRegEx = @"[0-9]{2,4}(/|\\|-)[0-9]{1,2}(/|\\|-)[0-9]{1,2}";

            public string DateCode
            {
                get; set;
            }

            /// <summary>
            /// The node is registered with EData.None, so a date search never sets page bounds.
            /// </summary>
            public DocSearchDate(string inSearch, bool inRequiresValue, string inDateCode, string inElementName = null, bool useReverseFormat = false)
                : base(inSearch, inRequiresValue, useReverseFormat ? kReverseRegEx : kNormalRegEx, EData.None, inElementName)
            {
                DateCode = inDateCode;
            }

            /// <summary>
            /// DateTime.Parse uses the current culture, so the same digits can read differently by
            /// locale. Text it cannot parse leaves DateValue at its default, while Value still
            /// holds the raw match.
            /// </summary>
            public override void SetValue(DocResult inValue)
            {
                base.SetValue(inValue);

                try
                {
                    inValue.DateValue = DateTime.Parse(inValue.Value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Search that carries a natural-language prompt as its search text and has no value
        /// pattern; its per-page check reports no match on every page, so as an operand it
        /// contributes false and no values.
        /// </summary>
        public class DocSearchAI : DocSearch
        {
            public DocSearchAI(string inSearch, bool inRequiresValue, EData inDataElement = EData.None, string inElementName = null) : base(inSearch, inRequiresValue, null, inDataElement, inElementName)
            {
            }

            protected override async Task<(bool?, List<DocResult>)> Analyze(string inText, Image inImage)
            {
                return (false,null);
            }
        }

        /// <summary>
        /// Operator node that does no text search itself. DocSub passes the running verdict and the
        /// next operand to the two-argument Analyze. Parms is 1 for unary operators, applied to the
        /// next operand alone, and 2 for binary ones.
        /// </summary>
        public abstract class DocOp : DocIder
        {
            public abstract bool? Analyze(bool first, bool second);
            public int Parms { get; private set; }

            protected DocOp(EOp inop, int parms = 2, string inElementName = null) : base(inop, inElementName)
            {
                Parms = parms;
            }
        }

        /// <summary>
        /// Unary operator returning null, which makes DocSub leave the next operand out of the
        /// verdict while still keeping that operand's extracted values.
        /// </summary>
        public class DocIgnore : DocOp
        {
            public DocIgnore(EData inDataElement = EData.None, string inElementName = null) : base(EOp.Ignore, 1, inElementName)
            {
                DataElement = inDataElement;
            }

            public override bool? Analyze(bool first, bool second)
            {
                return null;
            }
        }

        public class DocAnd : DocOp
        {
            public DocAnd(string inElementName = null) : base(EOp.And, 2, inElementName)
            {
            }

            /// <summary>
            /// Non-short-circuit AND; both operands have already been evaluated by DocSub.
            /// </summary>
            public override bool? Analyze(bool first, bool second)
            {
                return first & second;
            }
        }

        public class DocOr : DocOp
        {
            public DocOr(string inElementName = null) : base(EOp.Or, 2, inElementName)
            {
            }

            public override bool? Analyze(bool first, bool second)
            {
                return first | second;
            }
        }

        public class DocNot : DocOp
        {
            public DocNot(string inElementName = null) : base(EOp.Not, 1, inElementName)
            {
            }

            /// <summary>
            /// Only first is read; DocSub passes false as the unused second.
            /// </summary>
            public override bool? Analyze(bool first, bool second)
            {
                return !first;
            }
        }

        /// <summary>
        /// One extracted value: the matched text, its parsed date for date searches, the search
        /// node that found it, and the zero-based index of its page within the filtered page array.
        /// </summary>
        public class DocResult
        {
            public string Value
            {
                get;
                set;
            }

            public DateTime DateValue
            {
                get;
                set;
            }

            public DocSearch Node
            {
                get;
                set;
            }

            public int Page
            {
                get;
                set;
            }

            public DocResult(DocSearch node)
            {
                Node = node;
            }
        }

        /// <summary>
        /// Outcome of running one definition. Every node of the tree shares it during analysis and
        /// writes FirstPage and LastPage into it; it then receives the pooled results if the
        /// definition matched.
        /// </summary>
        public class DocDefResult
        {
            public DocDefinition DocDef
            {
                get;
                set;
            }

            /// <summary>
            /// Both bounds stay 0 unless a node with a page flag matches, so such a result is
            /// treated as covering page 0 when unused ranges are computed.
            /// </summary>
            public int FirstPage
            {
                get; set;
            }

            public int LastPage { get; set; }

            public List<DocResult> Results
            {
                get; set;
            }

            /// <summary>
            /// False for definitions that are analysed only because CheckForApplicationError is
            /// set.
            /// </summary>
            public bool IsApplicable
            {
                get; set;
            }

            /// <summary>
            /// Marks the placeholder entries created for pages that no matched definition covered.
            /// </summary>
            public bool IsUnknown
            {
                get; set;
            }

            public bool SetDocIndex
            {
                get; set;
            }

            public string Text
            {
                get; set;
            }

            public string Summary { get; set; }

            public DocDefResult(DocDefinition inDocDef)
            {
                DocDef = inDocDef;
            }

            /// <summary>
            /// First result whose node's ElementName equals inName (ordinal, case-sensitive), or
            /// null when there are no results or no match.
            /// </summary>
            public DocResult Find(string inName)
            {
                return Results?.Find((r) => { return r.Node.ElementName == inName; });
            }
        }

        /// <summary>
        /// A named document type: its root node tree, the fringe keys from which applicability is
        /// derived, and the owner keys it applies to. The static members hold the cached
        /// definitions and run analysis across all of them.
        /// </summary>
        public class DocDefinition
        {
            #region Static Methods

            /// <summary>
            /// Filled once by LoadDocDefs and reused by every later call; null until then.
            /// </summary>
            public static List<DocDefinition> DocDefinitions;

            /// <summary>
            /// Returns a DocDefResult for each definition that applies to the owners' ancestry, or
            /// that has CheckForApplicationError set. With no owner keys, the ancestry is gathered
            /// from every definition's own applicable keys. Since each key is added to that list as
            /// itself, any definition with at least one applicable key is selected.
            /// </summary>
            public static async Task<List<DocDefResult>> GetApplicableDocDefs(ConnMgr inConnMgr, PrimaryKey inOwnerKey, PrimaryKey inOwner2Key)
            {
                await LoadDocDefs(inConnMgr);
                if (DocDefinitions == null)
                {
                    return null;
                }

                List<DocDefResult> defs = new List<DocDefResult>();

                List<PrimaryKey> owners = new List<PrimaryKey>();
                if (inOwnerKey == null && inOwner2Key == null)
                {
                    foreach (DocDefinition d in DocDefinitions)
                    {
                        foreach (PrimaryKey a in d.ApplicableTo)
                        {
                            await LoadOwnerHierarchy(inConnMgr, a, owners);
                        }
                    }
                }
                else
                {
                    if (inOwnerKey != null)
                    {
                        await LoadOwnerHierarchy(inConnMgr, inOwnerKey, owners);
                    }
                    if (inOwner2Key != null)
                    {
                        // Both owners' ancestries go into one list, so a definition applies if it
                        // matches either owner.
                        await LoadOwnerHierarchy(inConnMgr, inOwner2Key, owners);
                    }
                }

                foreach (DocDefinition d in DocDefinitions)
                {
                    // Applies is evaluated for every definition, including those kept only for
                    // error checking, so IsApplicable is always set.
                    bool applies = d.Applies(inConnMgr, owners);
                    if (d.CheckForApplicationError || applies)
                    {
                        DocDefResult r = new DocDefResult(d);
                        r.IsApplicable = applies;
                        defs.Add(r);
                    }
                }

                return defs;
            }

            /// <summary>
            /// Adds baseOwner and, recursively, the records above it to hierarchy. A test result
            /// leads to its test series, a test series to its poly auth and site, and a scheduled
            /// polygraph to its test series if set, else to its poly auth and site. A poly auth
            /// leads to its contract, a contract to its client and any division, and a client to
            /// any division. One Query is shared through the recursion and reset for each lookup,
            /// and each lookup reads only the first returned row.
            /// </summary>
            private static async Task LoadOwnerHierarchy(ConnMgr inConnMgr, PrimaryKey baseOwner, List<PrimaryKey> hierarchy, Query q = null)
            {
                hierarchy.Add(baseOwner);

                bool newq = q == null;

                switch (baseOwner.Owner)
                {
                    case PrimaryKey.EOwner.eTestSeries:
                        {
                            string sql = "SELECT FK_PolyAuths, Location FROM testseries WHERE " + PrimaryKey.WhereClause;
                            if (newq)
                            {
                                q = new Query(inConnMgr, sql, "testseries");
                            }
                            else
                            {
                                q.Reset(sql);
                            }

                            baseOwner.AddWhereParms(q);
                            DataTable dt = await q.RunAsync();

                            PrimaryKey key = new PrimaryKey(dt.Rows[0], "FK_PolyAuths", PrimaryKey.EOwner.ePolyAuth);
                            await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);

                            // Location is followed as a site key, which has no case below, so that
                            // branch ends there.
                            key = new PrimaryKey(dt.Rows[0], "Location", PrimaryKey.EOwner.eSite);
                            await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);
                            break;
                        }

                    case PrimaryKey.EOwner.eTestResult:
                        {
                            string sql = "SELECT FK_TestSeries FROM testresults WHERE " + PrimaryKey.WhereClause;
                            if (newq)
                            {
                                q = new Query(inConnMgr, sql, "testresults");
                            }
                            else
                            {
                                q.Reset(sql);
                            }

                            baseOwner.AddWhereParms(q);
                            DataTable dt = await q.RunAsync();

                            PrimaryKey key = new PrimaryKey(dt.Rows[0], "FK_TestSeries", PrimaryKey.EOwner.eTestSeries);
                            await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);
                            break;
                        }

                    case PrimaryKey.EOwner.eSchPolygraph:
                        {
                            string sql = "SELECT FK_testSeries, FK_PolyAuths, Location FROM sch_polygraph WHERE " + PrimaryKey.WhereClause;
                            if (newq)
                            {
                                q = new Query(inConnMgr, sql, "testseries");
                            }
                            else
                            {
                                q.Reset(sql);
                            }

                            baseOwner.AddWhereParms(q);
                            DataTable dt = await q.RunAsync();

                            // A scheduled polygraph already tied to a test series takes that
                            // series' ancestry; otherwise its own poly auth and location are
                            // followed.
                            if(dt.Rows[0].IsNull("FK_testSeries"))
                            {
                                PrimaryKey key = new PrimaryKey(dt.Rows[0], "FK_PolyAuths", PrimaryKey.EOwner.ePolyAuth);
                                await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);

                                key = new PrimaryKey(dt.Rows[0], "Location", PrimaryKey.EOwner.eSite);
                                await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);
                            }
                            else 
                            {
                                PrimaryKey key = new PrimaryKey(dt.Rows[0], "FK_TestSeries", PrimaryKey.EOwner.eTestSeries);
                                await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);
                            }
                            break;
                        }

                    case PrimaryKey.EOwner.ePolyAuth:
                        {
                            string sql = "SELECT FK_Contracts FROM poly_auths WHERE " + PrimaryKey.WhereClause;
                            if (newq)
                            {
                                q = new Query(inConnMgr, sql, "poly_auths");
                            }
                            else
                            {
                                q.Reset(sql);
                            }

                            baseOwner.AddWhereParms(q);
                            DataTable dt = await q.RunAsync();

                            PrimaryKey key = new PrimaryKey(dt.Rows[0], "FK_Contracts", PrimaryKey.EOwner.eContract);
                            await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);
                            break;
                        }

                    case PrimaryKey.EOwner.eContract:
                        {
                            string sql = "SELECT FK_Divisions, FK_Clients FROM contracts WHERE " + PrimaryKey.WhereClause;
                            if (newq)
                            {
                                q = new Query(inConnMgr, sql, "contracts");
                            }
                            else
                            {
                                q.Reset(sql);
                            }

                            baseOwner.AddWhereParms(q);
                            DataTable dt = await q.RunAsync();

                            PrimaryKey key = new PrimaryKey(dt.Rows[0], "FK_Clients", PrimaryKey.EOwner.eClient);
                            await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);

                            if (!dt.Rows[0].IsNull("FK_Divisions"))
                            {
                                key = new PrimaryKey(dt.Rows[0], "FK_Divisions", PrimaryKey.EOwner.eDivision);
                                await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);
                            }

                            break;
                        }

                    case PrimaryKey.EOwner.eClient:
                        {
                            string sql = "SELECT FK_Divisions FROM clients WHERE " + PrimaryKey.WhereClause;
                            if (newq)
                            {
                                q = new Query(inConnMgr, sql, "clients");
                            }
                            else
                            {
                                q.Reset(sql);
                            }

                            baseOwner.AddWhereParms(q);
                            DataTable dt = await q.RunAsync();

                            if (!dt.Rows[0].IsNull("FK_Divisions"))
                            {
                                PrimaryKey key = new PrimaryKey(dt.Rows[0], "FK_Divisions", PrimaryKey.EOwner.eDivision);
                                await LoadOwnerHierarchy(inConnMgr, key, hierarchy, q);
                            }

                            break;
                        }
                }

                // Only the outermost call, which created the Query, closes it, after all nested
                // lookups have finished.
                if (newq)
                {
                    q?.Close();
                }
            }

            /// <summary>
            /// Runs every selected definition over the page texts and returns the ones that
            /// matched, in definition order, each with its pooled values and page bounds. Null
            /// means there was no non-empty page or no definition to try. With
            /// inComputeUnusedRanges, pages outside every matched range are grouped into
            /// "Unidentified Document" entries appended after the matches.
            /// </summary>
            public static async Task<List<DocDefResult>> Analyze(ConnMgr inConnMgr, string[] inText, List<Image> inImages, PrimaryKey inOwnerKey, PrimaryKey inOwner2Key, bool inComputeUnusedRanges)
            {
                // Null or empty pages are dropped first, so every page index stored later refers
                // to this compacted array, not to the caller's.
                List<string> lines = new List<string>();
                foreach(string line in inText)
                {
                    if(!string.IsNullOrEmpty(line))
                    {
                        lines.Add(line);
                    }
                }
                inText = lines.ToArray();

                if(inText.Length == 0)
                {
                    return null;
                }

                List<DocDefResult> defs = await GetApplicableDocDefs(inConnMgr, inOwnerKey, inOwner2Key);
                if (defs == null || defs.Count == 0)
                {
                    return null;
                }

                List<DocDefResult> res = new List<DocDefResult>();
                foreach (DocDefResult dr in defs)
                {
                    (bool, List<DocResult>) result = await dr.DocDef.Analyze(dr, inText, inImages);
                    // Definitions are tried independently, so the same pages can be claimed by
                    // more than one matched definition.
                    if (result.Item1)
                    {
                        dr.Results = result.Item2;
                        res.Add(dr);
                    }
                }

                if(!inComputeUnusedRanges)
                {
                    return res;
                }

                DocDefResult emptyDR = null;
                // Consecutive uncovered pages extend the current placeholder. With five pages and
                // one match spanning pages 1 to 2, page 0 becomes one placeholder and pages 3 to 4
                // a second.
                for(int page = 0; page < inText.Length; page++)
                {
                    bool found = false;
                    foreach(DocDefResult dr in res)
                    {
                        // Placeholders added earlier are also in res, but they cover only earlier
                        // pages, so they never mark the current page as found.
                        if(page >= dr.FirstPage && page <= dr.LastPage)
                        {
                            found = true;
                            break;
                        }
                    }

                    if(!found)
                    {
                        if(emptyDR != null && emptyDR.LastPage == (page-1))
                        {
                            emptyDR.LastPage = page;
                        }
                        else
                        {
                            // The placeholder's definition has a single null fringe key and no
                            // applicability, and it is not added to DocDefinitions.
                            emptyDR = new DocDefResult(new DocDefinition("Unidentified Document", (PrimaryKey)null, 1));
                            emptyDR.IsUnknown = true;
                            emptyDR.FirstPage = page;
                            emptyDR.LastPage = page;
                            res.Add(emptyDR);
                        }
                    }
                }

                return res;
            }

            #endregion

            public PrimaryKey Key
            {
                get;
                set;
            }

            public string Name
            {
                get; set;
            }

            public int MinPages
            {
                get; set;
            }

            public int? MaxPages
            {
                get; set;
            }

            /// <summary>
            /// Root of the node tree; the definition-building code appends nodes to it in
            /// evaluation order.
            /// </summary>
            public DocStart Start
            {
                get; set;
            }

            public PrimaryKey TemplateKey
            {
                get; set;
            }

            public PrimaryKey DocIndexKey
            {
                get; set;
            }

            /// <summary>
            /// Keys into testfringetypes from which AddApplicabilityFromFringe derives
            /// ApplicableTo.
            /// </summary>
            public List<PrimaryKey> FringeKeys
            {
                get; set;
            }

            public List<PrimaryKey> ApplicableTo
            {
                get; private set;
            }

            /// <summary>
            /// When true the definition is analysed even for owners it does not apply to, and its
            /// result carries IsApplicable = false.
            /// </summary>
            public bool CheckForApplicationError
            {
                get; set;
            }

            /// <summary>
            /// Single-key form; the list holds the given key even when it is null, as for the
            /// placeholder definition.
            /// </summary>
            public DocDefinition(string inName, PrimaryKey inFringeKey, int inMinPages, int? inMaxPages = null)
            {
                Name = inName;
                MinPages = inMinPages;
                MaxPages = inMaxPages;
                Start = new DocStart();

                FringeKeys = new List<PrimaryKey>();
                FringeKeys.Add(inFringeKey);

                ApplicableTo = new List<PrimaryKey>();
            }

            /// <summary>
            /// The caller's list object is stored directly, so later changes to it show up in
            /// FringeKeys.
            /// </summary>
            public DocDefinition(string inName, List<PrimaryKey> inFringeKeys, int inMinPages, int? inMaxPages = null)
            {
                Name = inName;
                MinPages = inMinPages;
                MaxPages = inMaxPages;
                Start = new DocStart();

                FringeKeys = inFringeKeys;

                ApplicableTo = new List<PrimaryKey>();
            }

            /// <summary>
            /// Inserts at the front, so keys added later are checked first by Applies. There is no
            /// duplicate check here, and CheckForApplicationError is left alone when
            /// inCheckForErrors is null.
            /// </summary>
            public void SetApplicabilitiy(PrimaryKey inKey, bool? inCheckForErrors = null)
            {
                ApplicableTo.Insert(0, inKey);
                if (inCheckForErrors != null)
                {
                    CheckForApplicationError = inCheckForErrors.Value;
                }
            }

            /// <summary>
            /// True when any applicable key has owner eUnknown, which matches every hierarchy, or
            /// equals a hierarchy key of the same owner kind. The owner test only skips
            /// comparisons; equality itself is PrimaryKey's ==.
            /// </summary>
            public bool Applies(ConnMgr inConnMgr, List<PrimaryKey> inOwnerHierarchy)
            {
                foreach (PrimaryKey a in ApplicableTo)
                {
                    if (a.Owner == PrimaryKey.EOwner.eUnknown)
                    {
                        return true;
                    }

                    foreach (PrimaryKey k in inOwnerHierarchy)
                    {
                        if (a.Owner != k.Owner)
                        {
                            continue;
                        }

                        if (a == k)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Runs the root node; a null verdict, which arises when there are no pages, counts as
            /// no match.
            /// </summary>
            public async Task<(bool, List<DocResult>)> Analyze(DocDefResult inDocDef, string[] inText, List<Image> inImages)
            {
                if (Start == null)
                {
                    return (false, null);
                }

                (bool?, List<DocResult>) res = await Start.Analyze(inDocDef, inText, inImages);
                return (res.Item1 ?? false, res.Item2);
            }

            /// <summary>
            /// Builds the hard-coded definitions on the first call and caches them; later calls
            /// return the cache without touching the database. Each definition is added to the
            /// list, given its applicability from the database, and then given its node sequence.
            /// </summary>
            private static async Task<List<DocDefinition>> LoadDocDefs(ConnMgr inConnMgr)
            {
                if (DocDefinitions != null)
                {
                    return DocDefinitions;
                }

                DocDefinitions = new List<DocDefinition>();

                DocDefinition dd = new DocDefinition("TDCJ PMS-34", new List<PrimaryKey>() { new PrimaryKey(18), new PrimaryKey(71), new PrimaryKey(96) }, 1, 1);
                DocDefinitions.Add(dd);

                await AddApplicabilityFromFringe(inConnMgr, dd);

                // PMS-34: all three phrases must appear, and "Approving Authority" sets both page
                // bounds to the page it is found on. The Client value is read under DocIgnore, so
                // it never affects the verdict. Or with the prompt node leaves the verdict
                // unchanged because that node reports no match.
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("PMS-34", false, null, EData.None));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("TEXAS DEPARTMENT OF CRIMINAL JUSTICE", false, null, EData.None));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("Approving Authority", false, null, EData.FirstPage | EData.LastPage));
                dd.Start.Add(new DocIgnore());
                dd.Start.Add(new DocSearch("Client: ", false, @".*\b", EData.None, "FullName"));
                dd.Start.Add(new DocOr());
                dd.Start.Add(new DocSearchAI("What is the client name in this image? Provide the results in json format like {firstname, lastname}.", false, EData.None, "FullName"));

                // Multi-page subsidy approval: the first page is where "Subsidy Request" appears
                // and the last page where "Type of last polygraph" appears. The expiration date
                // must be found after its label for the definition to match. The three name
                // searches are kept out of the verdict and read each value from the line after its
                // label.
                dd = new DocDefinition("TDCJ Subsidy Approval (VALMEMEX)", new List<PrimaryKey>() { new PrimaryKey(19, PrimaryKey.EOwner.eFringeType), new PrimaryKey(72, PrimaryKey.EOwner.eFringeType) }, 1);
                DocDefinitions.Add(dd);

                await AddApplicabilityFromFringe(inConnMgr, dd);

                dd.Start.Add(new DocSearch("Subsidy Request", false, null, EData.FirstPage));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearchDate("Approval Expires", true, "APPROVAL_EXP", "Approval Expiration"));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("subsidy request has been approved", false, null, EData.None));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("Bluefield Security", false, null, EData.None));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("Type of last polygraph", false, null, EData.LastPage));
                dd.Start.Add(new DocIgnore());
                dd.Start.Add(new DocSearch("First Name:\r\n", false, @".*\b", EData.None, "FirstName"));
                dd.Start.Add(new DocIgnore());
                dd.Start.Add(new DocSearch("Last Name:\r\n", false, @".*\b", EData.None, "LastName"));
                dd.Start.Add(new DocIgnore());
                dd.Start.Add(new DocSearch("Client Name:\r\n", false, @".*\b", EData.None, "FullName"));

                // Same checks as the definition above, with a different provider phrase and fringe
                // key.
                dd = new DocDefinition("TDCJ Subsidy Approval (HP)", new List<PrimaryKey>() { new PrimaryKey(97, PrimaryKey.EOwner.eFringeType) }, 1);
                DocDefinitions.Add(dd);

                await AddApplicabilityFromFringe(inConnMgr, dd);

                dd.Start.Add(new DocSearch("Subsidy Request", false, null, EData.FirstPage));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearchDate("Approval Expires", true, "APPROVAL_EXP", "Approval Expiration"));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("subsidy request has been approved", false, null, EData.None));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("Harborview Security", false, null, EData.None));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("Type of last polygraph", false, null, EData.LastPage));
                dd.Start.Add(new DocIgnore());
                dd.Start.Add(new DocSearch("First Name:\r\n", false, @".*\b", EData.None, "FirstName"));
                dd.Start.Add(new DocIgnore());
                dd.Start.Add(new DocSearch("Last Name:\r\n", false, @".*\b", EData.None, "LastName"));
                dd.Start.Add(new DocIgnore());
                dd.Start.Add(new DocSearch("Client Name:\r\n", false, @".*\b", EData.None, "FullName"));
                
                // One-page form of the approval: the date is read year first after "Expires", and
                // the page holding "subsidy request has been approved" sets the last page.
                dd = new DocDefinition("TDCJ Subsidy Approval (VALMEMEX)", new List<PrimaryKey>() { new PrimaryKey(19, PrimaryKey.EOwner.eFringeType), new PrimaryKey(72, PrimaryKey.EOwner.eFringeType) }, 1, 1);
                DocDefinitions.Add(dd);

                await AddApplicabilityFromFringe(inConnMgr, dd);

                dd.Start.Add(new DocSearch("Sex Offender Subsidy Request Approval", false, null, EData.FirstPage));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearchDate("Expires", true, "APPROVAL_EXP", "Approval Expiration", true));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("subsidy request has been approved", false, null, EData.LastPage));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("Polygraph", false, null, EData.None));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("Contracted Provider: Bluefield Security", false, null, EData.None));
                dd.Start.Add(new DocIgnore());
                dd.Start.Add(new DocSearch("Client: ", false, @".*\b", EData.None, "FullName"));

                // Same as the definition above except for the provider phrase and fringe key.
                dd = new DocDefinition("TDCJ Subsidy Approval (HP)", new List<PrimaryKey>() { new PrimaryKey(97, PrimaryKey.EOwner.eFringeType) }, 1, 1);
                DocDefinitions.Add(dd);

                await AddApplicabilityFromFringe(inConnMgr, dd);

                dd.Start.Add(new DocSearch("Sex Offender Subsidy Request Approval", false, null, EData.FirstPage));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearchDate("Expires", true, "APPROVAL_EXP", "Approval Expiration", true));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("subsidy request has been approved", false, null, EData.LastPage));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("Polygraph", false, null, EData.None));
                dd.Start.Add(new DocAnd());
                dd.Start.Add(new DocSearch("Contracted Provider: Harborview Security", false, null, EData.None));
                dd.Start.Add(new DocIgnore());
                dd.Start.Add(new DocSearch("Client: ", false, @".*\b", EData.None, "FullName"));

                return DocDefinitions;
            }

            /// <summary>
            /// For each fringe key, reads its testfringetypes row and takes the first non-null link
            /// in the order test type, client, contract, poly auth. A key with no row or no link
            /// adds nothing. Each chosen key is expanded by AddApplicability through one shared
            /// Query, closed after all keys are done.
            /// </summary>
            private static async Task AddApplicabilityFromFringe(ConnMgr inConnMgr, DocDefinition dd)
            {
                if (dd.FringeKeys == null || dd.FringeKeys.Count == 0)
                {
                    return;
                }

                string sql = "SELECT FK_TestTypes, FK_Clients, FK_Contracts, FK_PolyAuths FROM testfringetypes WHERE " + PrimaryKey.WhereClause;
                Query q = new Query(inConnMgr, sql, "docdef");

                foreach (PrimaryKey tfk in dd.FringeKeys)
                {
                    q.Reset(sql);
                    tfk.AddWhereParms(q);
                    DataTable dt = await q.RunAsync();
                    if (dt.Rows.Count == 0)
                    {
                        continue;
                    }

                    DataRow r = dt.Rows[0];
                    PrimaryKey k = null;

                    if (!r.IsNull("FK_TestTypes"))
                    {
                        k = new PrimaryKey(r, "FK_TestTypes", PrimaryKey.EOwner.eTestType);
                    }
                    else if (!r.IsNull("FK_Clients"))
                    {
                        k = new PrimaryKey(r, "FK_Clients", PrimaryKey.EOwner.eClient);
                    }
                    else if (!r.IsNull("FK_Contracts"))
                    {
                        k = new PrimaryKey(r, "FK_Contracts", PrimaryKey.EOwner.eContract);
                    }
                    else if (!r.IsNull("FK_PolyAuths"))
                    {
                        k = new PrimaryKey(r, "FK_PolyAuths", PrimaryKey.EOwner.ePolyAuth);
                    }

                    if (k != null)
                    {
                        await AddApplicability(k, q, dd);
                    }
                }

                q.Close();
            }

            /// <summary>
            /// Adds k unless Contains already finds it, then follows links from it: a test type to
            /// every poly auth that uses it, a poly auth to its contract, and a contract to its
            /// client. Clients and other kinds end the walk. The walk continues even when k was
            /// already present, so shared records are visited again without being listed twice.
            /// </summary>
            private static async Task AddApplicability(PrimaryKey k, Query q, DocDefinition dd)
            {
                if (!dd.ApplicableTo.Contains(k))
                {
                    dd.SetApplicabilitiy(k);
                }

                string sql = "";
                PrimaryKey.EOwner nowner = PrimaryKey.EOwner.eUnknown;

                switch (k.Owner)
                {
                    case PrimaryKey.EOwner.eContract:
                        {
                            sql = "SELECT FK_Clients AS NewKey FROM contracts WHERE PK_Index=@BaseKey";
                            nowner = PrimaryKey.EOwner.eClient;
                            break;
                        }

                    case PrimaryKey.EOwner.ePolyAuth:
                        {
                            sql = "SELECT FK_Contracts AS NewKey FROM poly_auths WHERE PK_Index=@BaseKey";
                            nowner = PrimaryKey.EOwner.eContract;
                            break;
                        }

                    case PrimaryKey.EOwner.eTestType:
                        {
                            sql = "SELECT PK_Index AS NewKey FROM poly_auths WHERE FK_TestTypes=@BaseKey";
                            nowner = PrimaryKey.EOwner.ePolyAuth;
                            break;
                        }
                }

                // Empty query text marks an owner kind with nothing further to follow.
                if (sql.Length == 0)
                {
                    return;
                }

                q.Reset(sql);
                q.AddInputParameter("@BaseKey", k);

                DataTable dt = await q.RunAsync();
                // Every row is followed, so a test type used by three poly auths adds all three,
                // then their contracts and those contracts' clients.
                foreach (DataRow r in dt.Rows)
                {
                    await AddApplicability(new PrimaryKey(r, "NewKey", nowner), q, dd);
                }
            }
        }

        #endregion
    }
}
