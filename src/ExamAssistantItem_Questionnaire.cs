/*
 * Decides whether every question of the test has been answered and keeps whichever state it
 * reaches first. The test is treated as not applicable when any skip status bit is set on it.
 */
using System.Windows.Forms;

namespace HQ
{
    class ExamAssistantItem_Questionnaire : ExamAssistantItem
    {
        private Tests.ELockStatus mSkipStatus;

        public ExamAssistantItem_Questionnaire(ExamAssistant inAssistant, string inText, string inHelp, Tests.ELockStatus inSkipStatus = Tests.ELockStatus.eInProgress)
            : base(inAssistant, inText, inHelp)
        {
            mSkipStatus = inSkipStatus;
        }
        protected override EState CheckCompletion()
        {
            if (State != EState.Incomplete)
                return State;

            if (TestItem == null)
                return EState.Incomplete; // Assume SetupExam will run

            // With the default mask eInProgress, a test whose status carries that flag drops this
            // item.
            if((TestItem.Status & mSkipStatus) != 0)
                return EState.NotApplicable;

            if (TestItem == null
                || !TestItem.QuestionsLoaded)
                return EState.Incomplete;

            // A loaded but empty question list counts as complete.
            foreach (PolygraphDetail.Question question in TestItem.Questions)
                if (question.Answer == null)
                    return EState.Incomplete;

            return EState.Complete;
        }
    }
}
