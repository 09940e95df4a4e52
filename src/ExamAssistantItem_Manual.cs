/*
 * Marks a step that no stored data can complete. It is dropped as not applicable only when the
 * test carries a skip status bit.
 */
using System.Windows.Forms;

namespace HQ
{
    class ExamAssistantItem_Manual : ExamAssistantItem
    {
        private Tests.ELockStatus mSkipStatus;

        public ExamAssistantItem_Manual(ExamAssistant inAssistant, string inText, string inHelp, Tests.ELockStatus inSkipStatus)
            : base(inAssistant, inText, inHelp)
        {
            mSkipStatus = inSkipStatus;
        }
        protected override EState CheckCompletion()
        {
            // A zero skip mask never matches, so in that case the item always stays incomplete.
            if (TestItem != null
                && (TestItem.Status & mSkipStatus) != 0) // skip set
                return EState.NotApplicable;
            return EState.Incomplete; // Always incomplete
        }
    }
}
