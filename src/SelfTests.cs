/*
 * Groups the enumerations for self-test status, scope and category. Their values are spaced by
 * ten, and scope uses -1 for Unknown, apart from None at 0.
 */
namespace HQ
{
    public class SelfTests
    {
        public enum ETestStatus
        {
            Setup = 0,
            Holding = 10,
            Ready = 20,
            Cancelled = 90,
            Complete = 100,

        }
        public enum EScope
        {
            Unknown = -1,
            None = 0,
            Relationships = 10,
            Employee = 20,
            Attorney = 30,
            Drugs = 40,
        }
        public enum ECategory
        {
            None = 0,
            Relationship = 10,
            Misconduct = 20,
            TimeBar = 30,
        }
    }
}
