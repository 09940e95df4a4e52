/*
 * Orders ListView rows numerically on one of a given set of columns. Cells are compared as ints by
 * default, or as decimals after percent signs and commas are removed. Blank cells go after filled
 * ones, and cells that do not parse are compared as case-insensitive text.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public class NumberSorter : Sorters
    {
        public NumberSorter(ListView inListView, int inColumn, int[] inColumns, bool inAllInteger = true) : base(inListView, inColumn)
        {
            mColumns = inColumns;
            mAllInteger = inAllInteger;
        }

        public NumberSorter(int[] inColumns, bool inAllInteger = true)
        {
            mColumns = inColumns;
            mAllInteger = inAllInteger;
        }

        public override bool HandlesColumn(int inColumn)
        {
            for (int i = 0; i < mColumns.Length; i++)
            {
                if (mColumns[i] == inColumn)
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
            // Text that is equal ignoring case, including two blanks, is a tie before any parsing.
            // The base Compare negates results when Reverse is set, so in a reversed sort the
            // blanks come first.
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
            int retVal;
            try
            {
                // Integer mode: "9" against "10" gives 9 < 10 and so -1, where text order would
                // put "10" first. If either cell is not an int, both are compared as text.
                if (mAllInteger)
                {
                    int xint = 0;
                    bool xval = int.TryParse(xstr, out xint);
                    int yint = 0;
                    bool yval = int.TryParse(ystr, out yint);
                    if (!xval || !yval)
                    {
                        retVal = string.Compare(xstr, ystr, true);
                    }
                    else if (xint < yint)
                    {
                        retVal = -1;
                    }
                    else if (xint > yint)
                    {
                        retVal = 1;
                    }
                    else
                    {
                        retVal = 0;
                    }
                }
                else
                {
                    // Decimal mode: "1,250%" becomes "1250" before parsing. When decimal.Parse
                    // throws, the catch compares these already stripped strings.
                    xstr = xstr.Replace("%", "").Replace(",", "");
                    ystr = ystr.Replace("%", "").Replace(",", "");
                    decimal dx = decimal.Parse(xstr);
                    decimal dy = decimal.Parse(ystr);
                    if (dx < dy)
                    {
                        retVal = -1;
                    }
                    else if (dx > dy)
                    {
                        retVal = 1;
                    }
                    else
                    {
                        retVal = 0;
                    }
                }
            }
            catch
            {
                retVal = string.Compare(xstr, ystr, true);
            }
            return retVal;
        }

        private int[] mColumns;
        private bool mAllInteger;
    }
}
