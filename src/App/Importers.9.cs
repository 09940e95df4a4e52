/*
 * Models a hierarchy of contract line items, holds rows read from DataRows, and runs three
 * AI-assisted analyses over exam questions. ContractLineItem forms a tree in which each node takes
 * dates, rates, billing options and address from the nearest ancestor that sets them. Each async
 * method builds one prompt from question text and sends it through the OpenAI chat completion
 * service with a short retry loop. It then trims the reply to its outer braces, parses it as JSON
 * and writes a readable report to the given StreamWriter. AssociateRelevants sets each question's
 * AssocRelevant, while the pretest and posttest methods add to BGRData counters chosen by the
 * matched response's InstCode, and errors are logged through Logger.gLogger instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Forge.OpenAI.Models.ChatCompletions;
using Forge.OpenAI.Models.Common;
using Forge.OpenAI.Models.Shared;
namespace HQ.App
{
	internal partial class Importers
	{
		public partial class ContractLineItem
		{
			/// <summary>
			/// Builds a node and, when a parent is given, appends itself to the parent's Items, so
			/// the tree is wired by construction alone. A null parent makes this node a root. Each
			/// node gets its own empty Items list.
			/// </summary>
			public ContractLineItem(ContractLineItem inParent, PrimaryKey.EOwner inLevel)
			{
				Items = new List<ContractLineItem>();
				Parent = inParent;
				Level = inLevel;
				if (Parent != null)
				{
					Parent.Items.Add(this);
				}
			}

			/// <summary>
			/// Returns the nearest StartDate found walking up from this node, formatted with the
			/// current culture's short date pattern, or null when no node on the path has one.
			/// </summary>
			public string GetStartDate()
			{
				if (StartDate.HasValue) { return StartDate.Value.ToShortDateString(); }
				return Parent?.GetStartDate();
			}

			/// <summary>
			/// Same upward lookup as GetStartDate, applied to EndDate.
			/// </summary>
			public string GetEndDate()
			{
				if (EndDate.HasValue) { return EndDate.Value.ToShortDateString(); }
				return Parent?.GetEndDate();
			}

			/// <summary>
			/// Walks to the root and returns the root's Name; on a root it returns its own Name.
			/// </summary>
			public string GetClientName()
			{
				if (Parent == null) { return Name; }
				return Parent.GetClientName();
			}

			/// <summary>
			/// Returns the Name of the node directly under the root on this node's path, which is
			/// this node itself at that level. A root gets an empty string.
			/// </summary>
			public string GetContractName()
			{
				if (Parent == null) { return ""; }
				if (Parent.Parent == null) { return Name; }
				return Parent.GetContractName();
			}

			/// <summary>
			/// Joins the names of every node from the third level down to this one with hyphens.
			/// Trace: root, second level, third "A", fourth "B". The second level returns "", A
			/// builds "-A" and trims it to "A", and B gives "A-B". Nodes at the first two levels
			/// return "".
			/// </summary>
			public string GetPostName()
			{
				if (Parent == null || Parent.Parent == null) { return ""; }
				string name = Parent.GetPostName() + "-" + Name;
				// Only a third-level node sees a leading hyphen, because its parent contributes an
				// empty string.
				if (name.StartsWith("-")) { name = name.Substring(1); }
				return name;
			}

			/// <summary>
			/// Adds the nearest BasePayRate to the benefits summed from the node holding that rate
			/// up to the root; benefits set on nodes below it are not included. Example: root
			/// benefits 2, child rate 15 with benefits 1, grandchild benefits 0.5 and no rate. The
			/// grandchild's value comes from the child: 15 + (1 + 2) = 18. The result is null when
			/// no node on the path has a base rate.
			/// </summary>
			public decimal? EffectiveTotalPayRate
			{
				get
				{
					if (BasePayRate != null)
					{
						return BasePayRate + EffectiveMaxBenefits;
					}
					else if (Parent != null)
					{
						// Recursing on the parent starts the benefits sum at the parent, which is
						// what leaves out this node's own MaxBenefits.
						return Parent.EffectiveTotalPayRate;
					}
					return null;
				}
			}

			/// <summary>
			/// Nearest BasePayRate on the path to the root, without benefits, or null if none is
			/// set.
			/// </summary>
			public decimal? EffectiveBasePayRate
			{
				get
				{
					if (BasePayRate != null)
					{
						return BasePayRate;
					}
					else if (Parent != null)
					{
						return Parent.EffectiveBasePayRate;
					}
					return null;
				}
			}

			/// <summary>
			/// Sums MaxBenefits from this node to the root and counts unset values as 0, so the
			/// result is never null despite the nullable type. A tree with no benefits anywhere
			/// gives 0.
			/// </summary>
			public decimal? EffectiveMaxBenefits
			{
				get
				{
					decimal benArea = (MaxBenefits != null) ? MaxBenefits.Value : 0;
					if (Parent != null)
					{
						return benArea + Parent.EffectiveMaxBenefits;
					}
					return benArea;
				}
			}

			/// <summary>
			/// Nearest BillRate up the tree, or null if none is set.
			/// </summary>
			public decimal? EffectiveBillRate
			{
				get
				{
					if (BillRate != null)
					{
						return BillRate;
					}
					else if (Parent != null)
					{
						return Parent.EffectiveBillRate;
					}
					return null;
				}
			}

			/// <summary>
			/// Uses the BillOptions of the same node that supplies EffectiveBillRate, so rate and
			/// options stay paired. When no node has a bill rate, the root's BillOptions are
			/// returned.
			/// </summary>
			public Billing.EBillingOptions EffBillOptions
			{
				get
				{
					if (BillRate != null) { return BillOptions; }
					if (Parent != null) { return Parent.EffBillOptions; }
					return BillOptions;
				}
			}

			/// <summary>
			/// Returns Addr, City, State and Zip together from the nearest node whose Addr is set.
			/// The other three parts are not looked up separately, so they may be null even when
			/// Addr is not. All four are null when no node has an Addr.
			/// </summary>
			public (string, string, string, string) Address
			{
				get
				{
					if (Addr != null)
					{
						return (Addr, City, State, Zip);
					}
					else if (Parent != null)
					{
						return Parent.Address;
					}
					return (null, null, null, null);
				}
			}
		}

		/// <summary>
		/// Name and quantity pair; both fields start at their defaults.
		/// </summary>
		internal class UniformEntry
		{
			public string name;
			public int qty;

			public UniformEntry()
			{
			}
		}

		/// <summary>
		/// One shift with its post, site, contract and client names, plus hour and pay totals split
		/// into commissioned and non-commissioned buckets. Neither constructor sets the totals.
		/// </summary>
		private class SShift
        {
            public PrimaryKey ShiftKey { get; set; }
            public PrimaryKey Division { get; set; }
            public Contract.EContractType ContractType;
			public string ShiftName { get; set; }
			public string PostName { get; set; }
			public string SiteName { get; set; }
			public string ContractName { get; set; }
            public string ClientName { get; set; }

            public decimal CommHours;
			public decimal CommPay;
			public decimal NonCommHours;
			public decimal NonCommPay;

            /// <summary>
            /// Used for a key with no matching row: only the key and the name "Unknown" are set.
            /// </summary>
            public SShift(long inKey)
            {
                ShiftKey = new PrimaryKey(inKey, PrimaryKey.EOwner.eUnknown);
                ShiftName = "Unknown";
            }
			public SShift(DataRow inRow)
			{
				ShiftKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
				ShiftName = inRow["ShiftName"] as string;
				PostName = inRow["PostName"] as string;
				SiteName = inRow["SiteName"] as string;
                ContractName = inRow["ContractName"] as string;
                ClientName = inRow["ClientName"] as string;
                // Unboxing through byte requires the column to hold a boxed byte; any other stored
                // type throws InvalidCastException.
                ContractType = (Contract.EContractType)(byte)inRow["ContractType"];
				// Division comes from the most specific level that has one: site, then contract,
				// then client. If all three are null, Division stays null.
				if (!inRow.IsNull("SiteDiv"))
				{
					Division = new PrimaryKey(inRow, "SiteDiv", PrimaryKey.EOwner.eUnknown);
				}
				else if (!inRow.IsNull("ContractDiv"))
				{
                    Division = new PrimaryKey(inRow, "ContractDiv", PrimaryKey.EOwner.eUnknown);
				}
				else if (!inRow.IsNull("ClientDiv"))
				{
                    Division = new PrimaryKey(inRow, "ClientDiv", PrimaryKey.EOwner.eUnknown);
                }
            }
        }

		/// <summary>
		/// Two lists of key and Comm flag pairs, both created empty so callers can add to them
		/// without null checks.
		/// </summary>
		private class SCaches
		{
			public List<SCacheValue> auths;					
			public List<SCacheValue> criteria;

            public SCaches()
			{
				auths = new List<SCacheValue>();
				criteria = new List<SCacheValue>();
			}
		}

		private class SCacheValue
		{
			public long Key;
			public bool Comm;
		}

		/// <summary>
		/// Employee row plus activity flags for a period. The constructor does not set the hour and
		/// pay totals or hasComm and hasNonComm.
		/// </summary>
		private class SEmployee
		{
			public PrimaryKey Key;
			public string FirstName;
			public string LastName;
			public string EmployeeID;
			public decimal CommHours;
			public decimal CommPay;
			public decimal NonCommHours;
			public decimal NonCommPay;
			public DateTime HireDate;
			public DateTime? TermDate;

			public bool isActive;
			public bool isSupervisor;
			public bool isPartTime;

			public bool hasComm;
			public bool hasNonComm;

			/// <summary>
			/// The row must have a non-null HireDate, since it is cast directly to DateTime.
			/// </summary>
			public SEmployee(DataRow inRow, DateTime start, DateTime end)
			{
				Key = new PrimaryKey(inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);
				FirstName = inRow["FirstName"] as string;
				LastName = inRow["LastName"] as string;
				EmployeeID = inRow["EmployeeID"] as string;
				HireDate = (DateTime)inRow["HireDate"];
				if (!inRow.IsNull("TermDate"))
				{
					TermDate = (DateTime)inRow["TermDate"];
				}
				// Active means employment overlaps the period: hired before end, and either never
				// terminated or terminated on or after start. An employee terminated the day
				// before start is inactive. One hired exactly at end is also inactive, because the
				// comparison is strict.
				isActive = (HireDate < end) && (!TermDate.HasValue || TermDate >= start);
				// Any non-null FK_Ranks marks a supervisor; the value itself is not read.
				if (!inRow.IsNull("FK_Ranks"))
				{
					isSupervisor = true;
				}
				var empType = (Employee.EEmpType)(int)inRow["EmployeeType"];
				// Every EmployeeType other than the enum's default value 0 counts as part-time.
				isPartTime = (empType != default(Employee.EEmpType));
			}
		}

        /// <summary>
        /// Holds the input SSN in stripped and formatted forms, with a document counter that starts
        /// at zero. Formatting is applied to the stripped text, not the raw input.
        /// </summary>
        private class SSNData
        {
            public string SSN;
            public string RawSSN;
            public int DocCount;

            public SSNData(string inSSN)
            {
                RawSSN = SSNFilter.Strip(inSSN);
                SSN = SSNFilter.Format(RawSSN);
                DocCount = 0;
            }
        }

        /// <summary>
        /// Plain per-employee record with no constructor, so addresses starts null and must be
        /// created before use.
        /// </summary>
        private class EmpData
        {
            public PrimaryKey empKey;
            public string employeeID;
            public string firstname;
            public string middlename;
            public string lastname;
            public string gender;
            public string race;
            public string title;
            public string grade;
            public DateTime hireDate;
            public DateTime? promotionDate;
            public bool commissioned;
            public string location;
            public string contractNum;
            public bool fullTime;
            public bool exempt;
            public decimal wages;
            public decimal hours;
            public decimal otwages;
            public decimal othours;
            public decimal benefits;
            public List<string> addresses;
        }

        /// <summary>
        /// For each question, asks the model which relevant question it matches and sets
        /// q.AssocRelevant to the relevant question with the returned ID, or null when no ID
        /// matches. Writes question, match and explanation to aiwriter. Does nothing when no OpenAI
        /// client is configured.
        /// </summary>
        private static async Task AssociateRelevants(List<Question> questionList, List<Question> relevantList, StreamWriter aiwriter, string model)
        {
			var openAI = HQ.ActionSys.ActionProcessor.OpenAI;
			if (openAI != null)
			{
				try
				{
					aiwriter.WriteLine("Associating Relevant Questions...");
					Logger.gLogger.Log($"Associating Relevant Questions: {questionList.Count}", null);
					var service = openAI.ChatCompletionService;
					if (service != null)
					{
						// The relevant list is built once and reused in every prompt, one "ID:
						// text" line per question.
						var relq = new System.Text.StringBuilder();
						foreach (Question q in relevantList)
						{
							relq.AppendLine($"{q.ID}: {q.Text}");
						}
						// Starting at -1 shifts the progress log by one. In C#, -1 % 5 is -1, so
						// the first question logs nothing, the second logs 0 and the seventh logs
						// 5.
						int count = -1;
						foreach (Question? q in questionList)
						{
							if (count % 5 == 0)
							{
								Logger.gLogger.Log($"Processed {count}/{questionList.Count} questions", null);
							}
							++count;
							var content = $"Analyze the following question and determine which relevant question should be associated with it. Return results in JSON format like this: {{ 'Relevant ID': Relevant ID, 'Reason': Reason }}\r\n" +
										   $"Question: {q.Text}\r\n" +
										   "Relevant Questions:\r\n" +
										   relq;
							var req = new ChatCompletionRequest(ChatMessage.CreateFromUser(content))
							{
								SetResponseFormatWithEnum = ResponseFormats.Json,
								Model = model,                           
							};
							HttpOperationResult<ChatCompletionResponse> res = null;
							// At most two attempts. A null result, or a failure without an
							// exception, falls through to another attempt. A failure whose
							// exception is not a TimeoutException stops at once.
							for (int retry = 2; retry > 0; --retry)
							{
								res = await service.GetAsync(req);
								if (res != null)
								{
									if (res.IsSuccess)
									{
										break;
									}
									else if (res.Exception != null)
									{
										Logger.gLogger.Error(res.Exception, $"AI request failed: {res.Exception.Message}");
										if (res.Exception is not TimeoutException)
										{
											break;
										}
									}
								}
							}
							// A missing result ends the whole method, so later questions in the
							// list get no association. If res itself is null here, the exception
							// is caught by the outer handler with the same effect.
							if (res.Result == null)
							{
								return;
							}
							var str = res.Result.Choices[0].Message.Content.ToString();
							// Replies of three characters or fewer also end the method for all
							// remaining questions.
							if (str.Length <= 3)
							{
								return;
							}
							// Drops any text the model put before the JSON, so "Result: {...}
							// done" becomes "{...}" after both trims. A reply with no '{' makes
							// IndexOf return -1 and Substring throw. The outer catch logs that and
							// the method ends.
							if (str[0] != '{')
							{
								var tempstr = str;
								var ndx = str.IndexOf('{');
								str = tempstr.Substring(ndx, tempstr.Length - ndx);
							}
							// LastIndexOf keeps everything up to and including the final closing
							// brace.
							if (str[str.Length - 1] != '}')
							{
								str = str.Substring(0, str.LastIndexOf('}') + 1);
							}

							// Parse errors are caught per question, so one unreadable reply is
							// logged and the loop moves on to the next question.
							try
							{
								var obj = JsonConvert.DeserializeObject<JObject>(str);
								var relid = obj["Relevant ID"]?.ToString();
								var reason = obj["Reason"]?.ToString();

								// An empty object or a missing "Relevant ID" ends the method for
								// all remaining questions, not just this one.
								if (obj.Children().Count() == 0 || relid == null)
								{
									return;
								}

								// Matching uses exact string equality with Question.ID, so an ID
								// returned in any other form gives null.
								q.AssocRelevant = relevantList.FirstOrDefault((relevant) => relevant.ID == relid);

								aiwriter.WriteLine($"{q.ID}: {q.Text}");
								if (q.AssocRelevant != null)
								{
									aiwriter.WriteLine($"--- {q.AssocRelevant.ID}: {q.AssocRelevant.Text}");
								}
								else
								{
									aiwriter.WriteLine($"--- Relevant Question '{relid}' not found");
								}
								aiwriter.WriteLine($"--- AI Explanation: [{relid}] {reason}");
								aiwriter.WriteLine();
								// Flushing after each question keeps the report complete up to
								// this point if a later question ends the method early.
								aiwriter.Flush();
							}
							catch (Exception ex)
							{
								Logger.gLogger.Error(ex, "Processing failed");
							}
						}
					}
				}
				catch (Exception ex)
				{
					Logger.gLogger.Error(ex, "OpenAI request failed");
				}
			}
		}

        /// <summary>
        /// Sends every response that has pretest text as one prompt and asks which responses are
        /// admissions of guilt. For the admission found, increments one bgr counter chosen by that
        /// response's InstCode. Writes progress and detail to aiwriter, and logs any exception
        /// instead of throwing it.
        /// </summary>
        private async Task PerformPretestAnalysis(StreamWriter aiwriter, Exam exam, DateTime? dob, string model, BGRData bgr)
        {
            Logger.gLogger.Log("PerformPretestAnalysis");
            try
            {
                aiwriter.WriteLine($"Performing Pretest Analysis: {exam.Key.Index}");
                var service = HQ.ActionSys.ActionProcessor.OpenAI?.ChatCompletionService;
                if (service != null)
                {
                    var responses = new System.Text.StringBuilder();
                    bool hasResponses = false;
                    var count = 0;
                    // Responses with null or empty PreTest are left out of the prompt. If none
                    // remain, no request is made.
                    foreach (RelevantResponse? r in exam.RResponses)
                    {
                        if (!string.IsNullOrEmpty(r?.PreTest))
                        {
                            ++count;
                            hasResponses = true;
                            responses.AppendLine($"{r.Question.ID}: {r.Question.Text}");
                            responses.AppendLine($"Self Admissions: {r.PreTest}");
                        }
                    }

                    if (hasResponses)
                    {
                        Logger.gLogger.Log($"Responses: {count}");
                        // The date-of-birth sentence is added only when dob has a value. Doubled
                        // braces in this interpolated string become single braces in the prompt.
                        var content = $"Analyze the following list of Relevant Questions and self admissions." +
                                       (dob.HasValue ? $" The person taking the exam was born on {dob.Value.ToShortDateString()}.": "") +
                                       $" Determine which self admissions constitute an admission of guilt. The existenace of a reaction is not itself a possible admission. An admisison is to be considered only if the self admission contains a clear explanation for the reaction and includes a statement of guilt related to the relevant question. For each question with an admission of guilt return the ID of the question containing the admission and the reason why the response was considered to be admission. Do not return any result that is not an admission of guilt. Return results in JSON format like this: {{ 'Question ID': Question ID, 'Reason': Reason }}\r\n" +
                                       "Answered Questions:\r\n" +
                                       responses.ToString(); 
    
                        var req = new ChatCompletionRequest(ChatMessage.CreateFromUser(content))
                        {
                            SetResponseFormatWithEnum = ResponseFormats.Json,
                            Model = model,
                        };

                        HttpOperationResult<ChatCompletionResponse> res = null;
                        // Up to three attempts. A null result stops without a retry. A
                        // TaskCanceledException, or a failure with no exception, leads to another
                        // attempt; any other exception stops.
                        for (int retry = 3; retry > 0; --retry)
                        {
                            res = await service.GetAsync(req);
                            if (res == null)
                            {
                                aiwriter.WriteLine("AI request failed - null return");
                                break;
                            }
                            else if (res.IsSuccess)
                            {
                                break;
                            }
                            else if (res.Exception != null)
                            {
                                Logger.gLogger.Error(res.Exception, $"AI request failed: {res.Exception.Message}");
                                if (res.Exception is not TaskCanceledException)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                aiwriter.WriteLine($"AI request failed: {res?.ErrorResponse}");
                            }
                        }
                        // Nothing is counted when every attempt failed or the reply is three
                        // characters or fewer.
                        if (res?.Result != null)
                        {
                            var str = res.Result.Choices[0].Message.Content.ToString();
                            if (str.Length > 3)
                            {
                                // Same brace trimming as in AssociateRelevants. A reply with no
                                // '{' throws here, outside the inner try, and the outer catch logs
                                // it.
                                if (str[0] != '{')
                                {
                                    var tempstr = str;
                                    var i = str.IndexOf('{');
                                    str = tempstr.Substring(i, tempstr.Length - i);
                                }
                                if (str[str.Length - 1] != '}')
                                {
                                    str = str.Substring(0, str.LastIndexOf('}') + 1);
                                }

                                try
                                {
                                    var obj = JsonConvert.DeserializeObject<JObject>(str);
                                    var qid = obj["Question ID"]?.ToString();
                                    var reason = obj["Reason"]?.ToString();
                                    // Accepts two reply shapes: a single object with "Question ID"
                                    // and "Reason", or an object holding a "Relevant Admissions"
                                    // array. Only the first element of that array is used, so at
                                    // most one admission per exam is counted.
                                    var admissions = obj["Relevant Admissions"];
                                    if (admissions != null)
                                    {
                                        // Indexing [0] on an empty array throws; the inner catch
                                        // logs it and nothing is counted.
                                        var token = JsonConvert.DeserializeObject<JArray>(admissions.ToString())[0];
                                        qid = token["Question ID"]?.ToString();
                                        reason = token["Reason"]?.ToString();
                                    }
                                    
                                    // Requires a non-empty object. With a missing or unmatched
                                    // qid, FirstOrDefault returns null and nothing is written.
                                    if (obj.Children().Count() > 0)
                                    {
                                        var response = exam.RResponses.FirstOrDefault((q) => q.Question.ID == qid);
                                        if (response != null)
                                        {
                                            aiwriter.WriteLine($"Relevant Question: {qid}");
                                            // Only truthful, deceptive and inconclusive codes
                                            // change bgr, so any other InstCode writes the
                                            // explanation but counts nothing. Example: a deceptive
                                            // response named by the model adds 1 to DI_Admissions
                                            // and reports "Scored as SR".
                                            switch (response.InstCode)
                                            {
                                                case Tests.EInstCode.eTruthful:
                                                    ++bgr.NDI_Admissions;
                                                    aiwriter.WriteLine("   Scored as NSR");
                                                    break;
                                                case Tests.EInstCode.eDeceptive:
                                                    ++bgr.DI_Admissions;
                                                    aiwriter.WriteLine("   Scored as SR");
                                                    break;
                                                case Tests.EInstCode.eInconclusive:
                                                    ++bgr.INC_Admissions;
                                                    aiwriter.WriteLine("   Scored as Inconclusive");
                                                    break;
                                            }

                                            aiwriter.WriteLine($"AI Explanation: {reason}");
                                            if (response != null)
                                            {
                                                aiwriter.WriteLine("Response Detail");
                                                aiwriter.WriteLine("    -----------");
                                                aiwriter.WriteLine($"   Relevant Question:    {response.QText}");
                                                aiwriter.WriteLine($"   Self Admissions: {response.PreTest}");
                                                aiwriter.WriteLine("   -----------");
                                            }
                                            aiwriter.WriteLine();
                                            aiwriter.Flush();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.gLogger.Error(ex, "Processing failed");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.gLogger.Error(ex, "OpenAI request failed");
            }
        }

        /// <summary>
        /// Same flow as PerformPretestAnalysis, applied to the PostTest text of each response. The
        /// prompt speaks of possible admissions, the request is tried at most twice, and the
        /// matched response's InstCode picks which bgr counter is incremented.
        /// </summary>
        private async Task PerformPosttestAdmissionsAnalysis(StreamWriter aiwriter, Exam exam, DateTime? dob, string model, BGRData bgr)
        {
            Logger.gLogger.Log("PerformPosttestAdmissionsAnalysis");
            var openAI = HQ.ActionSys.ActionProcessor.OpenAI;
            if (openAI != null)
            {
                try
                {
                    aiwriter.WriteLine($"Performing Posttest Admissions Analysis: {exam.Key.Index}");
                    var service = openAI.ChatCompletionService;
                    if (service != null)
                    {
                        var responses = new System.Text.StringBuilder();
                        bool hasResponses = false;
                        var count = 0;
                        foreach (RelevantResponse? r in exam.RResponses)
                        {
                            // Responses with null or empty PostTest are left out. If none remain,
                            // no request is sent.
                            if (!string.IsNullOrEmpty(r?.PostTest))
                            {
                                ++count;
                                hasResponses = true;
                                responses.AppendLine($"{r.Question.ID}: {r.Question.Text}");
                                responses.AppendLine($"Possible Admissions: {r.PostTest}");
                            }
                        }

                        if (hasResponses)
                        {
                            Logger.gLogger.Log($"Responses: {count}");
                            // Unlike the pretest prompt, the JSON example sits in a plain string
                            // literal, so its single braces pass into the prompt unchanged.
                            var content = $"Analyze the following list of Relevant Questions and possible admissions." +
                                           (dob.HasValue ? $" The person taking the exam was born on {dob.Value.ToShortDateString()}." : "") +
                                           " Determine which possible admissions constitute an admission of guilt. The existenace of a reaction is not itself a possible admission. An admisison is to be considered only if the possible admission contains a clear explanation for the reaction and includes a statement of guilt related to the relevant question. For each question with an admission of guilt return the ID of the question containing the admission and the reason why the response was considered to be admission. Do not return any result that is not an admission of guilt. Return results in JSON format like this: { 'Question ID': Question ID, 'Reason': Reason }\r\n" +
                                           "Answered Questions:\r\n" +
                                           responses.ToString();

                            var req = new ChatCompletionRequest(ChatMessage.CreateFromUser(content))
                            {
                                SetResponseFormatWithEnum = ResponseFormats.Json,
                                Model = model,
                            };

                            HttpOperationResult<ChatCompletionResponse> res = null;
                            // At most two attempts, with the same stop and retry rules as the
                            // pretest loop.
                            for (int retry = 2; retry > 0; --retry)
                            {
                                res = await service.GetAsync(req);
                                if (res == null)
                                {
                                    aiwriter.WriteLine("AI request failed - null return");
                                    break;
                                }
                                else if (res.IsSuccess)
                                {
                                    break;
                                }
                                else if (res.Exception != null)
                                {
                                    Logger.gLogger.Error(res.Exception, $"AI request failed: {res.Exception.Message}");
                                    if (res.Exception is not TaskCanceledException)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    aiwriter.WriteLine($"AI request failed: {res?.ErrorResponse}");
                                }
                            }
                            if (res?.Result != null)
                            {
                                var str = res.Result.Choices[0].Message.Content.ToString();
                                if (str.Length > 3)
                                {
                                    // Trims the reply to its outer braces, as in the other two
                                    // methods.
                                    if (str[0] != '{')
                                    {
                                        var tempstr = str;
                                        var i = str.IndexOf('{');
                                        str = tempstr.Substring(i, tempstr.Length - i);
                                    }
                                    if (str[str.Length - 1] != '}')
                                    {
                                        str = str.Substring(0, str.LastIndexOf('}') + 1);
                                    }

                                    try
                                    {
                                        var obj = JsonConvert.DeserializeObject<JObject>(str);
                                        var qid = obj["Question ID"]?.ToString();
                                        var reason = obj["Reason"]?.ToString();
                                        // Both reply shapes are accepted; only the first entry of
                                        // a "Relevant Admissions" array is used.
                                        var admissions = obj["Relevant Admissions"];
                                        if (admissions != null)
                                        {
                                            var token = JsonConvert.DeserializeObject<JArray>(admissions.ToString())[0];
                                            qid = token["Question ID"]?.ToString();
                                            reason = token["Reason"]?.ToString();
                                        }

                                        if (obj.Children().Count() > 0)
                                        {
                                            // Matching uses the exact Question ID string, so an
                                            // unmatched ID writes nothing and counts nothing.
                                            var response = exam.RResponses.FirstOrDefault((q) => q.Question.ID == qid);
                                            if (response != null)
                                            {
                                                aiwriter.WriteLine($"Relevant Question: {qid}");
                                                // The counter is chosen by InstCode, as in the
                                                // pretest analysis; admissions from both analyses
                                                // add to the same bgr fields.
                                                switch (response.InstCode)
                                                {
                                                    case Tests.EInstCode.eTruthful:
                                                        ++bgr.NDI_Admissions;
                                                        aiwriter.WriteLine("   Scored as NSR");
                                                        break;
                                                    case Tests.EInstCode.eDeceptive:
                                                        ++bgr.DI_Admissions;
                                                        aiwriter.WriteLine("   Scored as SR");
                                                        break;
                                                    case Tests.EInstCode.eInconclusive:
                                                        ++bgr.INC_Admissions;
                                                        aiwriter.WriteLine("   Scored as Inconclusive");
                                                        break;
                                                }

                                                aiwriter.WriteLine($"AI Explanation: {reason}");
                                                if (response != null)
												{
													aiwriter.WriteLine("Response Detail");
													aiwriter.WriteLine("    -----------");
													aiwriter.WriteLine($"   Relevant Question:   {response.QText}");
													aiwriter.WriteLine($"   Possible Admissions: {response.PostTest}");
													aiwriter.WriteLine("   -----------");
												}
                                                aiwriter.WriteLine();
                                                aiwriter.Flush();
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Parse or indexing errors for this reply are logged and
                                        // the method returns normally.
                                        Logger.gLogger.Error(ex, "Processing failed");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.gLogger.Error(ex, "OpenAI request failed");
                }
            }
        }
    }
}
