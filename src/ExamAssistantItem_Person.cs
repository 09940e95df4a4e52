/*
 * Counts the person step complete whenever a test item exists. Without one, it depends on the
 * scheduled appointment having an EmployeeKey, and with neither it stays incomplete.
 */
using System.Windows.Forms;

namespace HQ
{
    class ExamAssistantItem_Person : ExamAssistantItem
    {
        public ExamAssistantItem_Person(ExamAssistant inAssistant, string inText, string inHelp)
            : base(inAssistant, inText, inHelp)
        {
        }
        protected override EState CheckCompletion()
        {
            if (TestItem != null)
                return EState.Complete;
            else if (SchPoly != null)
                return SchPoly.EmployeeKey != null ? EState.Complete : EState.Incomplete;
            return EState.Incomplete;
        }
    }
}
