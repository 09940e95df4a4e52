using System.Data;
using Xunit;

namespace HQ.Tests.Employees
{
    /// <summary>
    /// J35 (availability): one day of the Availability window, which saves a day only when it
    /// changed and writes its ranges as hours (9:30 = 9.5).
    /// </summary>
    // makes controls: run with the other window tests, never beside them (two threads with windows at once
    // hang Mono's Windows Forms)
    [Collection(TestDatabase.kCollection)]
    public class AvailabilityRangeTests
    {
        private static DataRow Row(object inStart1, object inEnd1, object inStart2, object inEnd2)
        {
            DataTable t = new DataTable("sch_availability");
            t.Columns.Add("PK_Index", typeof(long));
            foreach (string c in new[] { "Start1", "End1", "Start2", "End2" })
                t.Columns.Add(c, typeof(float));
            return t.Rows.Add(7L, inStart1, inEnd1, inStart2, inEnd2);
        }

        [Fact]
        public void StoredDay_ReadsBackUnchangedUntilEdited()
        {
            using (AvailabilityRange day = new AvailabilityRange())
            {
                day.SetRecord(Row(9.5f, 17.25f, System.DBNull.Value, System.DBNull.Value));
                Assert.True(day.HasKey);
                Assert.False(day.Changed);

                float s = 0, e = 0;
                Assert.True(day.GetRange(0, ref s, ref e));
                Assert.Equal(9.5f, s);
                Assert.Equal(17.25f, e);
                Assert.False(day.GetRange(1, ref s, ref e));

                using (AvailabilityRange other = new AvailabilityRange())
                {
                    other.Copy(day);
                    Assert.True(other.Changed);
                    Assert.True(other.GetRange(0, ref s, ref e));
                    Assert.Equal(9.5f, s);
                }
            }
        }

        [Fact]
        public void ClearAll_SavesTheDayAsUnavailable_ResetForgetsIt()
        {
            using (AvailabilityRange day = new AvailabilityRange())
            {
                day.SetRecord(Row(8f, 12f, 13f, 17f));
                day.ClearAll();
                float s = 0, e = 0;
                Assert.True(day.Changed);
                Assert.False(day.GetRange(0, ref s, ref e));
                Assert.False(day.GetRange(1, ref s, ref e));

                day.Reset();
                Assert.False(day.Changed);
                Assert.False(day.HasKey);
            }
        }
    }
}
