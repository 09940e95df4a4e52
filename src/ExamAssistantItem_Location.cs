/*
 * Reports the location step complete once the loaded exam, or else the scheduled appointment
 * record, has a LocationKey. With neither record present it stays incomplete and is checked again.
 */
using System.Windows.Forms;

namespace HQ
{
    class ExamAssistantItem_Location : ExamAssistantItem
    {
        public ExamAssistantItem_Location(ExamAssistant inAssistant, string inText, string inHelp)
            : base(inAssistant, inText, inHelp)
        {
        }
        protected override EState CheckCompletion()
        {
            if (TestItem != null)
                return TestItem.LocationKey != null ? EState.Complete : EState.Incomplete;
            else if (SchPoly != null)
                return SchPoly.LocationKey != null ? EState.Complete : EState.Incomplete;
            return EState.Incomplete;
        }
    }
}
