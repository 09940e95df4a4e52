/*
 * Writes a Stoelting polygraph template as a set of numbered .TPL chart files. The constructor
 * fills in a default charts folder, and CreatePath builds FilePath with a "{0}" placeholder that
 * DoSaveTemplate fills with a chart number. Saving first deletes the old numbered chart files. It
 * then asks GetQuestionsForExport for one chart index after another until it returns null, writing
 * a header and a label, type and answer block per question.
 */
namespace HQ
{
    /// <summary>
    /// responsible for Stoelting template generation
    /// </summary>
    internal class PolyTemplate_Stoelting : PolyTemplate
    {
        /// <summary>
        /// constructor
        /// </summary>
        public PolyTemplate_Stoelting(ConnMgr inConnMgr) : base(inConnMgr, "Stoelting", "Stoelting")
        {
            // Only an empty path is replaced; a configured ChartsPath is kept.
            if (this.ChartsPath.Length == 0)
                this.ChartsPath = $"{System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments)}\\Stoelting\\CPS\\Subjects";

        }

        /// <summary>
        /// create path from path of template and filename
        /// </summary>
        protected override void CreatePath()
        {
            // The "{0}" stays literal so string.Format can insert the chart number later, e.g.
            // FileName "X" gives "X - Chart {0}.TPL", which becomes "X - Chart 2.TPL" for chart 2.
            string num = "{0}";
            base.FilePath = $"{TemplatePath}\\{FileName} - Chart {num}.TPL";
        }

        /// <summary>
        /// save template
        /// </summary>
        protected override bool DoSaveTemplate()
        {
            {
                // Deletes chart files from number 1 upward and stops at the first number with no
                // file, so files past a gap stay; a failed delete is ignored and the loop moves
                // on.
                int num = 0;
                while (true)
                {
                    num++;
                    System.IO.FileInfo fileInfo = new(string.Format(base.FilePath, num));
                    if (!fileInfo.Exists)
                        break;
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch
                    {
                    }
                }
            }
            {
                // The index passed to GetQuestionsForExport starts at 0 while file numbers start
                // at 1, so index 0 is written to "Chart 1".
                int num = 0;
                while (true)
                {
                    var qstnsToExport = GetQuestionsForExport(mTestItem, num);
                    if (qstnsToExport == null)
                        break;
                    num++;
                    System.IO.StreamWriter writer = new(string.Format(base.FilePath, num));
                    // Fills the header with today's date as yyyy/MM/dd, the current time as HH:mm
                    // and the chart number.
                    var text = string.Format("  Computerized Polygraph System (Version 4.  Copyright 1991-03, SAT Inc.)     \r\n\r\n_____________________________________________________________________________ \r\n\r\n Template : HQ Chart {2}                                     Date : {0} \r\n Examiner :                                                  Time : {1} \r\n _____________________________________________________________________________ \r\n\r\n  \r\n", System.DateTime.Today.ToString("yyyy/MM/dd"), System.DateTime.Now.ToString("HH:mm"), num);
                    writer.Write(text);
                    // Holds at most three text segments per question, reused for every question.
                    var array = new string[3];
                    for (var i = 0; i < qstnsToExport.Count; i++)
                    {
                        var question = (PolygraphDetail.IQuestion)qstnsToExport[i];
                        var text2 = mTestItem.PrepareQuestion(question.QuestionForLang(mConnMgr, Language, true));
                        var num2 = text2.Length;
                        var line = 0;
                        var from = 0;
                        // Splits the question into up to three segments of at most 60 characters;
                        // any text left after the third segment is not written.
                        while (num2 > 0 && line < 3)
                        {
                            array[line] = text2.Substring(from, System.Math.Min(num2, 60));
                            from += array[line].Length;
                            num2 -= array[line].Length;
                            if (num2 > 0)
                            {
                                // Moves the break back over trailing letters, digits and quotes so
                                // a word isn't split, and hands the cut characters back to the
                                // remaining text. E.g. a segment ending "the cat" keeps "the " and
                                // "cat" starts the next segment.
                                var num3 = array[line].Length - 1;
                                while ((char.IsLetterOrDigit(array[line][num3]) || array[line][num3] == '"') && num3 > 0)
                                    num3--;
                                num3++;
                                var num4 = array[line].Length - num3;
                                num2 += num4;
                                from -= num4;
                                array[line] = array[line][..num3];
                            }
                            line++;
                        }
                        // Blanks unused segments so text from the previous question doesn't show
                        // up.
                        while (line < 3)
                            array[line++] = "";
                        // Number right-aligned in 3 columns, ID padded to 6, then the first
                        // segment.
                        text = string.Format("{0,3} Label  : {1,-6}{2,-60}\r\n", i + 1, question.ID, array[0]);
                        writer.Write(text);
                        var text3 = "";
                        // Normal, deprecated and disqualifier questions skip the rest of the loop,
                        // so only their Label line is written. A type not listed here gets an
                        // empty type code.
                        switch (question.QuestionType)
                        {
                            case Tests.EQuestionTypes.eNormal:
                            case Tests.EQuestionTypes.eDeprecated:
                            case Tests.EQuestionTypes.eDisqualifier:
                                continue;
                            case Tests.EQuestionTypes.eExamControl:
                                text3 = "C";
                                break;
                            case Tests.EQuestionTypes.eExamRelevant:
                                text3 = "R";
                                break;
                            case Tests.EQuestionTypes.eExamSRelevant:
                            case Tests.EQuestionTypes.eExamSDampening:
                            case Tests.EQuestionTypes.eIrrelevant:
                                text3 = "O";
                                break;
                            case Tests.EQuestionTypes.eInformational:
                                text3 = "N";
                                break;
                        }
                        text = string.Format("    Type   : {0,-6}{1,-60}\r\n", text3, array[1]);
                        writer.Write(text);
                        // "Yes" is the default answer. A single Answer takes precedence; otherwise
                        // the first answer with FailureCode 0 is used.
                        var text4 = "Yes";
                        if (question.Answer is not null)
                        {
                            text4 = question.Answer.AnswerForLang(mConnMgr, Language);
                        }
                        else if (question.Answers != null)
                        {
                            foreach (PolygraphDetail.Answer answer in question.Answers)
                            {
                                if (answer.FailureCode == 0)
                                {
                                    text4 = answer.AnswerForLang(mConnMgr, Language);
                                    break;
                                }
                            }
                        }

                        // Ends with two line breaks, leaving a blank line between questions.
                        text = string.Format("    Answer : {0,-6}{1,-60}{2}{2}", text4, array[2], "\r\n");
                        writer.Write(text);
                    }

                    writer.Close();
                }
            }
            // Returns true whenever no exception is thrown.
            return true;
        }
    }
}
