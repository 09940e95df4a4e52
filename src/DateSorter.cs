/*
 * Orders ListView rows by the date in one of a chosen set of columns; the base Compare calls
 * DoCompare for the active column. Text up to the first space is parsed as the date and a trailing
 * asterisk is dropped. Blank cells go after filled ones, and a value that will not parse falls
 * back to case-insensitive text order.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public class DateSorter : Sorters
    {
        /// <summary>
        /// Without a ListView no header click is hooked, and Column starts at 0.
        /// </summary>
        public DateSorter(params int[] inDateColumns)
        {
            mDateColumns = inDateColumns;
        }

        public DateSorter(ListView inListView, int inColumn, params int[] inDateColumns)
            : base(inListView, inColumn)
        {
            mDateColumns = inDateColumns;
        }

        public override bool HandlesColumn(int inColumn)
        {
            for (int i = 0; i < mDateColumns.Length; i++)
            {
                if (mDateColumns[i] == inColumn)
                {
                    return true;
                }
            }
            return false;
        }

        public override int DoCompare(ListViewItem x, ListViewItem y)
        {
            string xstr = x.SubItems.Count > mColumn ? x.SubItems[mColumn].Text : "";
            string ystr = y.SubItems.Count > mColumn ? y.SubItems[mColumn].Text : "";

            if (string.Compare(xstr, ystr, true) == 0)
            {
                return 0;
            }
            if (xstr.Length == 0)
            {
                return +1; // Blanks sort last
            }
            if (ystr.Length == 0)
            {
                return -1; // Blanks sort last
            }
            int cmp;
            try
            {
                // When either cell has a space, only the text before the first space is parsed, so
                // the same date with different times compares equal. If only one cell has a space,
                // IndexOf gives -1 for the other, Substring throws, and the catch compares the raw
                // text.
                if (xstr.Contains(" ") || ystr.Contains(" "))
                {
                    string xdatestr = xstr.Substring(0, xstr.IndexOf(' '));
                    string ydatestr = ystr.Substring(0, ystr.IndexOf(' '));
                    DateTime xdate = DateTime.Parse(xdatestr);
                    DateTime ydate = DateTime.Parse(ydatestr);
                    cmp = xdate.CompareTo(ydate);
                }
                else
                {
                    // The trailing asterisk marker is removed so the rest can parse;
                    // DateTime.Parse reads the text in the current culture's format.
                    if (xstr.EndsWith("*"))
                    {
                        xstr = xstr.Substring(0, xstr.Length - 1);
                    }
                    if (ystr.EndsWith("*"))
                    {
                        ystr = ystr.Substring(0, ystr.Length - 1);
                    }

                    DateTime xval = DateTime.Parse(xstr);
                    DateTime yval = DateTime.Parse(ystr);
                    cmp = xval.CompareTo(yval);
                }
            }
            catch
            {
                cmp = string.Compare(xstr, ystr, true);
            }
            return cmp;
        }

        private int[] mDateColumns;
    }
}
