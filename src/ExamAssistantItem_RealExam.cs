/*
 * Completes once the scheduled appointment carries a TestSeriesKey. As soon as a real test item is
 * present, the step is instead removed as not applicable, before the appointment is looked at.
 */
using System.Windows.Forms;

namespace HQ
{
    class ExamAssistantItem_RealExam : ExamAssistantItem
    {
        public ExamAssistantItem_RealExam(ExamAssistant inAssistant, string inText, string inHelp)
            : base(inAssistant, inText, inHelp)
        {
        }
        protected override EState CheckCompletion()
        {
            if (TestItem != null)
                return EState.NotApplicable; // Remove item on real exam
            else if( SchPoly != null
                && SchPoly.TestSeriesKey != null) // Set when test is created
                return EState.Complete;
            return EState.Incomplete;
        }
    }
}
