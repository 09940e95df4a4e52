/*
 * Plain text sorter that accepts every column and orders cells with string.Compare, case-sensitive
 * unless asked otherwise; a row missing the subitem compares as empty.
 */
using System.Windows.Forms;

namespace HQ
{
    public class StringSorter : Sorters
    {
        public StringSorter(bool inIgnoreCase = false)
        {
            mIgnoreCase = inIgnoreCase;
        }

        public StringSorter(ListView inListView, int inColumn, bool inIgnoreCase = false)
            : base(inListView, inColumn)
        {
            mIgnoreCase = inIgnoreCase;
        }

        /// <summary>
        /// Because it accepts every column, it works as a catch-all when placed last among
        /// MultiSorter's children.
        /// </summary>
        public override bool HandlesColumn(int inColumn)
        {
            return true;
        }

        public override int DoCompare(ListViewItem x, ListViewItem y)
        {
            string xstr = x.SubItems.Count > mColumn ? x.SubItems[mColumn].Text : "";
            string ystr = y.SubItems.Count > mColumn ? y.SubItems[mColumn].Text : "";
            return string.Compare(xstr, ystr, mIgnoreCase);
        }

        private bool mIgnoreCase = false;
    }
}
