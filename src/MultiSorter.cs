/*
 * Puts several child sorters, each tied to a column, behind one ListView sorter. On each compare
 * it picks the first child whose HandlesColumn accepts the current column, points that child at
 * the column and returns its result. While the base class is breaking a tie on the alt column,
 * only the second child is tried. Column changes reach the first child, and IDs and saved settings
 * fan out to every child.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ
{
    public class MultiSorter : Sorters
    {
        public MultiSorter(ListView inListView, int inColumn1, Sorters inSorter1, int inColumn2, Sorters inSorter2)
            : base(inListView, inColumn1, inColumn2)
        {
            mSorters = new List<Sorters>(2);
            mSorters.Add(inSorter1);
            inSorter1.Column = inColumn1;
            mSorters.Add(inSorter2);
            inSorter2.Column = inColumn2;
        }

        /// <summary>
        /// Arguments alternate an int column and a Sorters, e.g. (2, dates, 0, names). An odd count
        /// throws IndexOutOfRangeException on the last pair, and a wrong type throws
        /// InvalidCastException. The first pair's column becomes the active column and the second's
        /// the alt column; with a single pair the alt column stays 0 from the base call.
        /// </summary>
        public MultiSorter(ListView inListView, params object[] parms) : base (inListView, 0, 0)
        {
            if (parms.Length < 2)
            {
                throw new System.Exception("MultiSorters must contain at least one sorter!");
            }
            mSorters = new List<Sorters>(parms.Length / 2);
            for (int i = 0; i < parms.Length; i += 2)
            {
                int column = (int) parms[i];
                Sorters sorter = (Sorters) parms[i + 1];
                mSorters.Add(sorter);
                sorter.Column = column;
                if (i == 0)
                {
                    mColumn = column;
                }
                else if (i == 2)
                {
                    mAltColumn = column;
                }
            }
        }

        public override bool HandlesColumn(int inColumn)
        {
            foreach (Sorters s in mSorters)
            {
                if (s.HandlesColumn(inColumn))
                {
                    return true;
                }
            }
            return false;
        }

        public override int DoCompare(ListViewItem x, ListViewItem y)
        {
            if (mSorters == null || mSorters.Count == 0)
            {
                return 0;
            }

            Sorters thisSorter = null;
            // mUsingAltColumn is set by the base CompareAltColumn while mColumn holds the alt
            // column. The tie-break then goes to the second child only, and 0 is returned if that
            // child cannot handle the column.
            if (mUsingAltColumn && mSorters.Count >= 2 && mSorters[1] != null)
            {
                if (mSorters[1].HandlesColumn(mColumn))
                {
                    thisSorter = mSorters[1];
                }
            }
            else
            {
                foreach (Sorters s in mSorters)
                {
                    if (s != null && s.HandlesColumn(mColumn))
                    {
                        thisSorter = s;
                        break;
                    }
                }
            }

            if (thisSorter == null)
            {
                return 0;
            }
            // Setting Column on the child also runs its Sort and SaveSettings, and Sort does
            // nothing when the child has no ListView. The child's own Compare then applies its own
            // reverse flag and alt column.
            thisSorter.Column = mColumn;
            return thisSorter.Compare(x, y);
        }

        public override int Column
        {
            get { return base.Column; }
            set
            {
                base.Column = value;
                mSorters[0].Column = value;
            }
        }

        /// <summary>
        /// Children get their IDs first, e.g. id "grid" gives "grid_0" and "grid_1". When
        /// base.SetID then calls the LoadSettings override, each child already has a key to load
        /// from.
        /// </summary>
        public override void SetID(ConnMgr inConnMgr, string id)
        {
            for (int i = 0; i < mSorters.Count; i++)
            {
                mSorters[i].SetID(inConnMgr, $"{id}_{i}");
            }
            base.SetID(inConnMgr, id);
        }

        public override void SaveSettings()
        {
            base.SaveSettings();

            if ((!HasSettings) || mSorters == null || mSorters.Count == 0)
            {
                return;
            }

            foreach (Sorters s in mSorters)
            {
                s.SaveSettings();
            }
        }

        public override void LoadSettings()
        {
            base.LoadSettings();

            if ((!HasSettings) || mSorters == null || mSorters.Count == 0)
            {
                return;
            }

            foreach (Sorters s in mSorters)
            {
                s.LoadSettings();
            }
        }

        List<Sorters> mSorters;
    }
}
