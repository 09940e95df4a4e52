/*
 * Completes only when a test item exists and its ReviewComplete flag is set. There is no
 * not-applicable case, and the state is recomputed on every check.
 */
using System.Windows.Forms;

namespace HQ
{
    class ExamAssistantItem_Reviewed : ExamAssistantItem
    {
        public ExamAssistantItem_Reviewed(ExamAssistant inAssistant, string inText, string inHelp)
            : base(inAssistant, inText, inHelp)
        {
        }
        protected override EState CheckCompletion()
        {
            if (TestItem == null)
                return EState.Incomplete;

            if (!TestItem.ReviewComplete)
                return EState.Incomplete;

            return EState.Complete;
        }
    }
}
