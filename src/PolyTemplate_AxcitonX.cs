/*
 * Exports a test's questions as Axciton question-method XML files, one file per chart. The
 * constructor fills in default chart and template folders, and CreatePath builds a file name
 * pattern with a slot for the chart number. Saving first deletes the old numbered chart files,
 * then writes a new file for each group of questions that GetQuestionsForExport returns.
 */
using System;
using System.Collections;
using HQ;
using static HQ.PolygraphDetail;
using System.IO;

namespace HQ
{
    public class PolyTemplate_AxcitonX : PolyTemplate
    {
        public PolyTemplate_AxcitonX(ConnMgr inConnMgr)
            : base(inConnMgr, "Axciton", "AxcitonX")
        {
            // The defaults apply only to paths that are still empty after the base constructor
            // runs.
            if (ChartsPath.Length == 0)
                ChartsPath = "C:\\Axciton\\Exams";
            if (TemplatePath.Length == 0)
                TemplatePath = "C:\\Axciton\\Methods\\en";
        }
        //---------------------------------------
        protected override void CreatePath()
        {
            string strKey = "{0}"; // Create a format filename with a placeholder for the EXACT chart number (multiple charts can be associated with an exam)
            // For example, with TemplatePath C:\Axciton\Methods\en and FileName Exam, the pattern
            // becomes C:\Axciton\Methods\en\Exam - Chart {0}.axq.
            FilePath = string.Format("{0}\\{1} - Chart {2}.axq", TemplatePath, FileName, strKey);
        }
        //---------------------------------------
        protected override bool DoSaveTemplate()
        {
            // Deletion stops at the first missing number, so files after a gap in the numbering
            // are left in place. A failed delete is ignored and the scan moves on to the next
            // number.
            int chart = 0;
            while (true)
            {
                chart++;

                FileInfo file = new FileInfo(string.Format(FilePath, chart));
                if (!file.Exists)
                    break;
                try
                {
                    file.Delete();
                }
                catch { }
            }

            chart = 0;
            while (true)
            {
                // chart is post-incremented, so the zero-based index passed for export is one less
                // than the file number; index 0 writes Chart 1.
                ArrayList questions = GetQuestionsForExport(mTestItem, chart++);
                if (questions == null)
                    break;

                SaveOneChart(ref chart, questions);
            }

            return true;
        }
        //---------------------------------------
        protected void SaveOneChart(ref int chart, ArrayList questions)
        {
            StreamWriter writer = new StreamWriter(string.Format(FilePath, chart));
            writer.WriteLine(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
            writer.WriteLine(@"<QuestionMethod xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"" xmlns=""http://schemas.datacontract.org/2004/07/Axciton.Data"">");
            writer.WriteLine(@"  <MethodType>" + mTestItem.TestName + "</MethodType>");
            writer.WriteLine(@"  <Questions xmlns:d2p1=""http://schemas.datacontract.org/2004/07/Axciton.Data_Structures"">");

            foreach (IQuestion question in questions)
            {
                writer.WriteLine(@"    <d2p1:Question>");
                writer.WriteLine(@"      <d2p1:Label>" + question.ID + "</d2p1:Label>");

                string text = mTestItem.PrepareQuestion(question.QuestionForLang(mConnMgr, Language, true)); // Strip out target strings
                text = text.Replace("\"", "&quot;"); // Escape quotes
                writer.WriteLine(@"      <d2p1:Text>" + text + "</d2p1:Text>");

                writer.WriteLine(@"    </d2p1:Question>");
            }

            writer.WriteLine("  </Questions>");
            writer.WriteLine("</QuestionMethod>");

            writer.Close();
        }
        //---------------------------------------
    }
}
