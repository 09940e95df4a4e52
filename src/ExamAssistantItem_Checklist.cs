using System.Windows.Forms;

namespace HQ
{
    class ExamAssistantItem_Checklist : ExamAssistantItem
    {
        public ExamAssistantItem_Checklist(ExamAssistant inAssistant, string inText, string inHelp)
            : base(inAssistant, inText, inHelp)
        {
        }
        protected override EState CheckCompletion()
        {
            // A settled state is returned as is, so a completed or not-applicable checklist is
            // never queried again.
            if (State != EState.Incomplete)
                return State;

            if (mAssistant.ChecklistMgr == null) // Not loaded yet
                return EState.Incomplete; // Will be re-checked

            if (!mAssistant.ChecklistMgr.HasChecklist) // No checklist question
                return EState.NotApplicable;

            bool loaded;
            if (!mAssistant.ChecklistMgr.ChecklistComplete(out loaded)) // Don't allow completion before the user has the ability to see the checklist
                return EState.Incomplete;

            return EState.Complete;
        }
    }
}
