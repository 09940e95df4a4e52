/*
 * Tests the list column sorters on a real ListView. The list helper builds a two-column Date and
 * Name list inside a form with its handle created, then each test sorts it and reads back one
 * column. Dates sort by value, marked dates keep their place, and blanks go last. The multi-column
 * sorter gives each column its own sorter, chosen when a header is clicked.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Administration
{
    /// <summary>
    /// The column sorters every list window sets up (DateSorter in its params form, StringSorter,
    /// MultiSorter choosing by column).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class SorterTests
    {
        private static ListView List(params string[][] inRows)
        {
            // as in a window: Mono sorts the items of a ListView that has its handle
            ListView lv = new ListView() { View = View.Details };
            // Reading Handle forces the control to be created, which sorting on that runtime
            // needs.
            new Form().Controls.Add(lv);
            IntPtr handle = lv.Handle;
            lv.Columns.Add("Date");
            lv.Columns.Add("Name");
            foreach (string[] row in inRows)
            {
                lv.Items.Add(new ListViewItem(row));
            }
            return lv;
        }

        private static string[] Column(ListView inList, int inColumn)
        {
            return inList.Items.Cast<ListViewItem>().Select(i => i.SubItems[inColumn].Text).ToArray();
        }

        [Fact]
        public void DatesSortAsDatesWithMarkedDatesInPlaceAndBlanksLast()
        {
            ListView lv = List(new[] { "2024-03-01", "c" }, new[] { "", "d" }, new[] { "2024-01-15*", "b" }, new[] { "2023-12-31", "a" });
            // The sorter object is not kept. lv.Sort then uses what its constructor set up on the
            // list.
            new DateSorter(lv, 0, 0);
            lv.Sort();
            // "2024-01-15*" sorts as 15 January, ignoring the mark, and the blank date sorts last.
            Assert.Equal(new[] { "2023-12-31", "2024-01-15*", "2024-03-01", "" }, Column(lv, 0));
        }

        [Fact]
        public void MultiSorterSortsEachColumnWithItsOwnSorter()
        {
            ListView lv = List(new[] { "2024-03-01", "beta" }, new[] { "2023-12-31", "Alpha" }, new[] { "2024-01-15", "gamma" });
            // Column 0 uses the date sorter and column 1 the string sorter. The initial Sort
            // orders by column 0.
            MultiSorter sorter = new MultiSorter(lv, 0, new DateSorter(0), 1, new StringSorter(true));
            lv.Sort();
            Assert.Equal(new[] { "2023-12-31", "2024-01-15", "2024-03-01" }, Column(lv, 0));

            // Invoking the protected OnColumnClick acts like clicking the Name header, switching
            // to column 1's sorter.
            typeof(ListView).GetMethod("OnColumnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(lv, new object[] { new ColumnClickEventArgs(1) });
            Assert.Equal(new[] { "Alpha", "beta", "gamma" }, Column(lv, 1));
        }
    }
}
