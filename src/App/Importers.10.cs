/*
 * Asks an OpenAI chat model, through the Forge.OpenAI client, which recorded possible admissions
 * in an exam contradict the original answers. Each reported contradiction is tallied against the
 * linked relevant question in the BGR data. Question responses that have an associated relevant
 * question and carry a possible admission on either side are gathered into one prompt. The JSON
 * reply is trimmed to its outer braces and turned into PTResponse items. Each item is matched back
 * to its question and raises the truthful, deceptive or inconclusive admission count according to
 * the relevant response's instrument code. Progress and details go to the supplied writer.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;
using Forge.OpenAI;
using Forge.OpenAI.Models.ChatCompletions;
using HQ.App;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.Windows.Forms;

namespace HQ.App;

internal partial class Importers
{
    private enum ECMSReadState : int
    {
        eReading = 0,
        eLookingForNumber = 1,
        eLookingForTotals1 = 2,
        eLookingForTotals2 = 3,
        eWriting = 4,
    }

    private enum divkeys : int
    {
        Dallas = 7, 
        FtWorth = 8,
        ElPaso = 9,
    }

    /// <summary>
    /// Returns quietly when no OpenAI client or chat service is available. It updates the admission
    /// counters on bgr in place, and any exception escaping the request or parsing is logged
    /// through the global logger.
    /// </summary>
    private static async Task PerformPretestAdmissionsAnalysis(StreamWriter aiwriter, Exam exam, DateTime? dob, string model, BGRData bgr)
    {
        Logger.gLogger.Log("PerformPretestAdmissionsAnalysis");
        var openAI = HQ.ActionSys.ActionProcessor.OpenAI;
        if (openAI == null) return;
        try
        {
            aiwriter.WriteLine($"Performing Pretest Admissions Analysis: {exam.Key.Index}");
            var chatCompletionService = openAI.ChatCompletionService;
            if (chatCompletionService == null) return;
            var sb = new StringBuilder();
            var hasContradictions = false;
            var answersWithPossibleAdmissions = 0;
            foreach (var qresponse in exam.QResponses)
            {
                if (qresponse.Question.AssocRelevant != null)
                {
                    var rr = exam.RResponses.FirstOrDefault(r => r.Question.ID == qresponse.Question.AssocRelevant.ID);
                    // A response qualifies when either it or its associated relevant response
                    // carries possible admissions; it is skipped only when both are empty.
                    if (string.IsNullOrEmpty(qresponse.PossibleAdmissions))
                    {
                        if (string.IsNullOrEmpty(rr?.PossibleAdmissions)) continue;
                    }

                    answersWithPossibleAdmissions++;
                    // This flag only records that at least one response qualified, which is the
                    // same as the counter being above zero.
                    hasContradictions = true;
                    sb.AppendLine($"{qresponse.Question.ID}: {qresponse.Question.Text}");
                    sb.AppendLine($"Rough Answer: {qresponse.Answer}");
                    sb.AppendLine($"Detailed Answer: {qresponse.Response}");
                    sb.AppendLine($"Possible Admissions: {qresponse.PossibleAdmissions}");
                    if (rr != null && !string.IsNullOrEmpty(rr.PossibleAdmissions))
                    {
                        sb.AppendLine($"\r\n{rr.PossibleAdmissions}");
                    }
                }
            }

            if (!hasContradictions)
            {
                aiwriter.WriteLine("No admissions");
                Logger.gLogger.Log("No admissions");
                return;
            }

            Logger.gLogger.Log($"Responses: {answersWithPossibleAdmissions}");

            // The birth date is added only when known. The doubled braces are escapes in the
            // interpolated string and reach the model as single braces.
            var query =
                $"Analyze the following list of Answered Questions with their associated original answers and possible admissions. {(dob.HasValue ? " The person taking the exam was born on " + dob.Value.ToShortDateString() + "." : "")} Determine which possible admissions constitute an admission that differs from the original answer. For each question where the original answer and the possible admission are contradictory return the ID of the question containing the admission and the reason why these responses were considered contradictory. Only include results that indicate a contradiction or discrepancy between the original answer and the additional data. Return results in JSON format like this: {{ 'Question ID': Question ID, 'Reason': Reason }}\r\nAnswered Questions:\r\n{sb}";
            var req = new ChatCompletionRequest(ChatMessage.CreateFromUser(query))
            {
                SetResponseFormatWithEnum = Forge.OpenAI.Models.Shared.ResponseFormats.JsonObject,
                Model = model
            };

            Forge.OpenAI.Models.Common.HttpOperationResult<ChatCompletionResponse>? presponse = null;
            // The request is sent at most twice. A null result ends the method at once, and a
            // success clears the count to leave the loop.
            var attempts = 2;
            while (attempts > 0)
            {
                attempts--;
                presponse = await chatCompletionService.GetAsync(req);
                if (presponse == null)
                {
                    aiwriter.WriteLine("AI request failed - null return");
                    return;
                }

                if (presponse.IsSuccess)
                {
                    attempts = 0;
                }
                else if (presponse.Result != null)
                {
                    // When the request failed with an exception, only a TaskCanceledException
                    // earns the second try; other exceptions stop retrying. A failure with no
                    // Result simply uses up an attempt.
                    if (presponse.Exception != null)
                    {
                        Logger.gLogger.Error(presponse.Exception, "AI request failed: " + presponse.Exception.Message);
                        if (presponse.Exception is not TaskCanceledException) attempts = 0;
                    }
                    else
                    {
                        aiwriter.WriteLine($"AI request failed: {presponse?.ErrorResponse}");
                    }
                }
            }

            if (presponse?.Result == null) return;
            // Only the first choice's message content is used.
            var responseString = presponse.Result.Choices[0].Message.Content.ToString();
            if (responseString.Length > 3)
            {
                // Text before the first "{" and after the last "}" is cut away. For example,
                // "Result: { ... } done" becomes "{ ... }", so surrounding prose does not break
                // the JSON parse.
                if (responseString[0] != '{')
                {
                    var s = responseString;
                    var i = responseString.IndexOf('{');
                    responseString = s[i..];
                }

                if (responseString[^1] != '}')
                {
                    responseString = responseString[0..(responseString.LastIndexOf('}') + 1)];
                }

                try
                {
                    var responses = new List<PTResponse>();
                    var jInput = JsonConvert.DeserializeObject<JObject>(responseString);
                    PTResponse? oneResponse = null;
                    // The PTResponse items read below come from this call filling the responses
                    // list from the parsed object.
                    ProcessOnePretestResponse(responses, ref oneResponse, jInput);
                    foreach (var r in responses)
                    {
                        var s = r.QuestionID;
                        // Only digits are kept so that the ID matches Question.ID; for example,
                        // "Q12" becomes "12".
                        s = new string(s.Where(char.IsDigit).ToArray());
                        r.QuestionID = s;
                    }

                    foreach (var oResponse in responses)
                    {
                        var qresponse = exam.QResponses.FirstOrDefault(q => q.Question.ID == oResponse.QuestionID);
                        var assocrel = qresponse?.Question.AssocRelevant;
                        // A result whose question or relevant response cannot be found ends the
                        // whole method, not just this item, so later results are not scored.
                        if (assocrel == null) return;
                        var rr = exam.RResponses.FirstOrDefault(r => r.Question.ID == assocrel.ID);
                        if (rr == null) return;
                        var rbgr = bgr.Questions.FirstOrDefault(qbgr => qbgr.ID == assocrel.ID);
                        aiwriter.WriteLine($"Relevant Question {rbgr.ID} associated with Question: {oResponse.QuestionID}");
                        // The counter raised depends on the relevant response's code; any other
                        // code adds nothing, though the explanation is still written.
                        switch (rr.InstCode)
                        {
                            case Tests.EInstCode.eTruthful:
                                rbgr.Truthful_Admissions += 1;
                                aiwriter.WriteLine($"   Scored as NSR");
                                break;
                            case Tests.EInstCode.eDeceptive:
                                rbgr.Deceptive_Admissions += 1;
                                aiwriter.WriteLine($"   Scored as SR");
                                break;
                            case Tests.EInstCode.eInconclusive:
                                rbgr.Inconclusive_Admissions += 1;
                                aiwriter.WriteLine("   Scored as Inconclusive");
                                break;
                        }

                        aiwriter.WriteLine($"AI Explanation: {oResponse.Reason}");
                        if (qresponse != null)
                        {
                            aiwriter.WriteLine("Response Detail");
                            aiwriter.WriteLine("    -----------");
                            aiwriter.WriteLine($"   Relevant Question:   {rr.QText}");
                            aiwriter.WriteLine($"   Question Text:       {qresponse.Question.Text}");
                            aiwriter.WriteLine($"   Rough Answer:        {qresponse.Answer}");
                            aiwriter.WriteLine($"   Detailed Answer:     {qresponse.Response}");
                            aiwriter.WriteLine($"   Possible Admissions: {qresponse.PossibleAdmissions}");
                            aiwriter.WriteLine("   -----------");
                        }

                        aiwriter.WriteLine();
                        aiwriter.Flush();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        catch (Exception err)
        {
            Logger.gLogger.Error(err, "OpenAI request failed");
        }
    }
}
