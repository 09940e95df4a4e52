using Xunit;

namespace HQ.Tests.Employees
{
    /// <summary>
    /// J30 (leaves): the leave statuses the list shows, and the order the event server's queries
    /// rely on (Status&lt;=eActive is a leave to come or under way).
    /// </summary>
    public class LeaveTests
    {
        [Fact]
        public void Statuses_ReadAsTheListAndTheEventServerUseThem()
        {
            // Leaves.b_Cancel_Click writes 10; a new row takes the column default 0
            Assert.Equal("Cancelled", Leave.StatusName((Leave.EStatus)10));
            Assert.Equal("Pending", Leave.StatusName((Leave.EStatus)0));
            Assert.Equal("Leave Active", Leave.StatusName(Leave.EStatus.eProcessing));

            foreach (Leave.EStatus open in new[] { Leave.EStatus.eWaiting, Leave.EStatus.ePreApproved, Leave.EStatus.eApproved, Leave.EStatus.eProcessing })
                Assert.True(open <= Leave.EStatus.eActive);
            Assert.True(Leave.EStatus.eCompleted > Leave.EStatus.eActive);
            Assert.True(Leave.EStatus.eCancelled > Leave.EStatus.eActive);
        }

        [Fact]
        public void TypeName_NamesEachLeaveKind()
        {
            Assert.Equal("Leave of Absence (Legal Obligation)", Leave.TypeName(Leave.EType.eJuryDuty));
            Assert.Equal("Leave of Absence (Vacation Leave)", Leave.TypeName(Leave.EType.eVacation));
            Assert.Equal("Unknown Leave Type", Leave.TypeName((Leave.EType)99));
        }
    }
}
