using System.Windows.Forms;

namespace HQ
{
    class ExamAssistantItem_LockStatus : ExamAssistantItem
    {
        private readonly bool mAllSet; // true if all status flags must be set, false if all flags must be not set
        private readonly bool mOneShot;
        private readonly Tests.ELockStatus mStatus;

        public ExamAssistantItem_LockStatus(ExamAssistant inAssistant, string inText, string inHelp, Tests.ELockStatus inStatus, bool inSet = true)
            : base(inAssistant, inText, inHelp)
        {
            mAllSet = inSet;
            mStatus = inStatus;

            mOneShot = (mStatus == Tests.ELockStatus.eVideoRecording); // Video Record Started flag can only be set and never unset
        }
        protected override EState CheckCompletion()
        {
            // For the one-shot flag a settled state is kept, so later checks never recompute it.
            if (mOneShot && State != EState.Incomplete)
                return State;

            if (TestItem == null)
                return EState.Incomplete; // Assume SetupExam will run

            bool complete;
            // With several flags in mStatus, all-set needs every one present: mask 0b101 with
            // status 0b100 is incomplete. Not-set needs none of them present.
            if (mAllSet)
                complete = (mAssistant.TestItem.Status & mStatus) == mStatus;
            else
                complete = (mAssistant.TestItem.Status & mStatus) == 0; // None of the status flags are set

            if (!complete)
                return EState.Incomplete;

            return EState.Complete;
        }
    }
}
