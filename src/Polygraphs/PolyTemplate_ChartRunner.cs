/*
 * Builds per-type question lists for a test item without writing a file. It asks the base class
 * for export questions by type number 0, 1, 2 and so on until one comes back null, and stores each
 * batch as a list of fresh question proxies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ.Polygraphs
{
    class PolyTemplate_ChartRunner : PolyTemplate
    {
        /// <summary>
        /// One entry per type number that returned questions, in type order.
        /// </summary>
        public List<ArrayList> Questions { get; private set; }
        public PolyTemplate_ChartRunner(ConnMgr inConnMgr) : base(inConnMgr, "HQ ChartRunner", "ChartRunner")
        {
        }

        /// <summary>
        /// The test item must be stored before the build, because DoSaveTemplate reads it.
        /// </summary>
        public void CreateQuestions(PolygraphDetail.TestItem inTestItem)
        {
            mTestItem = inTestItem;
            DoSaveTemplate();
        }

        protected override void CreatePath()
        {
            return;
        }

        /// <summary>
        /// For example, if types 0 and 1 return lists and type 2 returns null, Questions ends with
        /// two entries.
        /// </summary>
        protected override bool DoSaveTemplate()
        {
            Questions = new List<System.Collections.ArrayList>();
            int type = 0;
            while (true)
            {
                ArrayList questions = GetQuestionsForExport(mTestItem, type);
                if (questions == null)
                {
                    break;
                }
                type++;
                ArrayList questionsToExport = new ArrayList(questions.Count);
                foreach (PolygraphDetail.IQuestion question in questions)
                {
                    PolygraphDetail.Question q = null;
                    // A proxy is unwrapped to its underlying question, so the new proxy never
                    // wraps another proxy.
                    PolygraphDetail.QuestionProxy prox = question as PolygraphDetail.QuestionProxy;
                    if (prox != null)
                    {
                        q = prox.OriginalQuestion;
                    }
                    else
                    {
                        // Any item that is neither a proxy nor a Question throws
                        // InvalidCastException here.
                        q = (PolygraphDetail.Question)question;
                    }
                    PolygraphDetail.QuestionProxy cq = new PolygraphDetail.QuestionProxy(q, q.Ordinal);
                    questionsToExport.Add(cq);
                }

                Questions.Add(questionsToExport);
            }
            return true;
        }


    }
}
