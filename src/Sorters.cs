/*
 * Abstract IComparer that sorts a ListView on one column; subclasses decide which columns they
 * accept and how two cells compare. Compare treats a negative column as unsorted, breaks ties on
 * an optional alt column and flips the sign when Reverse is set. A sorter built with a ListView
 * installs itself as the control's item sorter and reacts to header clicks. Once SetID supplies an
 * ID and a ConnMgr, the column, reverse and alt-column state is saved to and loaded from a local
 * setting.
 */
using System.Collections;
using System.Windows.Forms;

namespace HQ
{
    public abstract class Sorters : IComparer
    {
        public Sorters()
        {
            mColumn = 0;
            mListView = null;
        }

        public Sorters(ListView inListView, int inColumn)
        {
            mColumn = inColumn;
            mListView = inListView;
            if (mListView != null)
            {
                mListView.ColumnClick += new ColumnClickEventHandler(inListView_ColumnClick);
                mListView.ListViewItemSorter = this;
            }
        }

        public Sorters(ListView inListView, int inColumn, int inAltColumn)
        {
            mColumn = inColumn;
            mAltColumn = inAltColumn;
            mHasAltColumn = true;
            mListView = inListView;
            if (mListView != null)
            {
                mListView.ColumnClick += new ColumnClickEventHandler(inListView_ColumnClick);
                mListView.ListViewItemSorter = this;
            }
        }

        public void SetAltColumn(int inAltColumn)
        {
            mHasAltColumn = true;
            mAltColumn = inAltColumn;
            SaveSettings();
        }

        public void ClearAltColumn()
        {
            mHasAltColumn = false;
            SaveSettings();
        }

        /// <summary>
        /// mUsingAltColumn blocks re-entry and tells MultiSorter that a tie-break is running;
        /// mColumn is swapped to the alt column for one Compare and then restored. The inner
        /// Compare already applies Reverse and the outer one applies it again, so a tie-break
        /// result keeps the alt column's ascending order.
        /// </summary>
        protected int CompareAltColumn(ListViewItem x, ListViewItem y, int inColumn)
        {
            if (mUsingAltColumn)
            {
                return 0;
            }
            mUsingAltColumn = true;
            int oldColumn = mColumn;
            mColumn = inColumn;
            int result = Compare(x, y);
            mColumn = oldColumn;
            mUsingAltColumn = false;
            return result;
        }

        public bool Reverse
        {
            get { return mSortReverse; }
            set
            {
                mSortReverse = value;
                Sort();
                SaveSettings();
            }
        }

        /// <summary>
        /// Clearing the sorter first makes the reassignment a change, so the ListView re-sorts its
        /// items.
        /// </summary>
        public void Sort()
        {
            if (mListView != null)
            {
                mListView.ListViewItemSorter = null;
                mListView.ListViewItemSorter = this;
            }
        }

        public int Compare(object x, object y)
        {
            // A negative column turns sorting off. Every compare returns 0 (equal), so the order is
            // left to the control (-1 for every pair made Mono's sort throw past 16 items).
            if (mColumn < 0)
            {
                return 0;
            }
            ListViewItem xitem = x as ListViewItem;
            ListViewItem yitem = y as ListViewItem;
            if (xitem == null || yitem == null)
            {
                return 0;
            }
            // The alt column only breaks ties, and it is skipped when it equals the active column.
            int result = DoCompare(xitem, yitem);
            if (result == 0 && mHasAltColumn && mAltColumn != mColumn)
            {
                result = CompareAltColumn(xitem, yitem, mAltColumn);
            }
            if (mSortReverse)
            {
                result = -1 * result;
            }
            return result;
        }

        public virtual int Column
        {
            get { return mColumn; }
            set
            {
                mColumn = value;
                Sort();
                SaveSettings();
            }
        }

        /// <summary>
        /// Clicking the active column toggles Reverse. Clicking another accepted column sorts on it
        /// ascending and keeps the old column as tie-breaker: sorted on 2, a click on 5 sets Column
        /// to 5 and the alt column to 2.
        /// </summary>
        private void inListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (!HandlesColumn(e.Column))
            {
                return; // Column click is on a column this sorter cannot sort
            }
            if (Column == e.Column)
            {
                Reverse = !Reverse;
            }
            else
            {
                Reverse = false;
                mAltColumn = Column;
                mHasAltColumn = true;
                Column = e.Column;
            }
            SaveSettings();
        }

        public virtual void SetID(ConnMgr inConnMgr, string id)
        {
            mConnMgr = inConnMgr;
            mID = id;
            if (!HasSettings)
            {
                return;
            }
            LoadSettings();
        }

        /// <summary>
        /// Serialized as Column,Reverse,AltColumn,HasAlt, e.g. "3,False,1,True"; bool.Parse reads
        /// the True/False text back.
        /// </summary>
        protected string DefaultSettings
        {
            get { return $"{Column},{Reverse},{mAltColumn},{mHasAltColumn}"; }
        }
        protected bool HasSettings
        {
            get { return (!System.String.IsNullOrEmpty(mID)) && mConnMgr != null; }
        }

        public virtual void SaveSettings()
        {
            SaveSettings(DefaultSettings);
        }

        /// <summary>
        /// mLoadingSettings keeps the Column and Reverse setters from saving while LoadSettings is
        /// still applying values, which would store a half-loaded state.
        /// </summary>
        protected virtual void SaveSettings(string settings)
        {
            if ((!HasSettings) || settings == null || mLoadingSettings)
            {
                return;
            }
            mConnMgr.SaveLocalSetting(mID, settings);
        }

        public virtual void LoadSettings()
        {
            if (!HasSettings)
            {
                return;
            }
            string settings = mConnMgr.ReadLocalSetting(mID, null);
            LoadSettings(settings);
        }

        /// <summary>
        /// Needs at least four comma-separated parts: fewer throws IndexOutOfRangeException, and
        /// bad values throw FormatException. Column and Reverse go through their setters, so
        /// loading also re-sorts the ListView.
        /// </summary>
        protected virtual void LoadSettings(string settings)
        {
            if (System.String.IsNullOrEmpty(settings))
            {
                return;
            }
            mLoadingSettings = true;
            var parts = settings.Split(',');
            Column = int.Parse(parts[0]);
            Reverse = bool.Parse(parts[1]);
            mAltColumn = int.Parse(parts[2]);
            mHasAltColumn = bool.Parse(parts[3]);
            mLoadingSettings = false;
        }

        public abstract int DoCompare(ListViewItem x, ListViewItem y);

        public abstract bool HandlesColumn(int inColumn);

        protected int mColumn;
        protected ListView mListView;

        protected bool mSortReverse;
        /// <summary>
        /// True only while CompareAltColumn runs.
        /// </summary>
        protected bool mUsingAltColumn = false;

        protected bool mHasAltColumn = false;
        protected int mAltColumn = -1;

        protected string mID;
        protected ConnMgr mConnMgr;
        protected bool mLoadingSettings;
    }
}
