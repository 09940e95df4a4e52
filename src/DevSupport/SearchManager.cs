/*
 * Debounces typing in a WinForms TextBox or ToolStripTextBox and passes the box and its text to
 * DoSearch. Each TextChanged restarts a timer; when the timer fires after SearchDelay milliseconds
 * without typing, the text is passed on only if it has at least the minimum number of characters.
 * Clearing the box calls DoSearch at once. Close unhooks TextChanged and disposes the timer.
 */
namespace HQ.DevSupport
{
    using System;

    internal class SearchManager
    {
        public delegate void SearchManagerDelegate(object inSearchField, string inText);

        public SearchManagerDelegate DoSearch;
        private int mMinCharacters;
        private EventHandler mSearchHandler;
        private System.Windows.Forms.TextBox mSearchField;
        private System.Windows.Forms.ToolStripTextBox mSearchFieldAlt;
        private System.Windows.Forms.Timer mSearchTimer;

        /// <summary>
        /// Read only when the timer is created on the first text change. Changing it afterwards
        /// does not alter the interval.
        /// </summary>
        public int SearchDelay { get; set; } = 500;

        public SearchManager(System.Windows.Forms.TextBox inSearchField, int inMinCharacters = 1)
        {
            mMinCharacters = inMinCharacters;
            mSearchHandler = new EventHandler(mSearchField_TextChanged);

            mSearchField = inSearchField;

            mSearchField.TextChanged += mSearchHandler;
        }

        public SearchManager(System.Windows.Forms.ToolStripTextBox inSearchField, int inMinCharacters = 1)
        {
            mMinCharacters = inMinCharacters;
            mSearchHandler = new EventHandler(mSearchField_TextChanged);

            mSearchFieldAlt = inSearchField;
            mSearchFieldAlt.TextChanged += mSearchHandler;
        }

        /// <summary>
        /// Each constructor fills only one of the two fields, and the TextBox is checked first. If
        /// neither is set, the method returns an empty string and a null field.
        /// </summary>
        string GetSearchText(out object field)
        {
            string text = "";
            field = null;
            try
            {
                if (mSearchField != null)
                {
                    field = mSearchField;
                    text = mSearchField.Text;
                }
                else if (mSearchFieldAlt != null)
                {
                    field = mSearchFieldAlt;
                    text = mSearchFieldAlt.Text;
                }
            }
            catch { }
            return text;
        }

        void ProcessSearch()
        {
            if (DoSearch == null) return;
            var text = GetSearchText(out object field);
            // With the default minimum of 1, any non-empty text searches. With a minimum of 3, a
            // pause after typing "ab" does nothing.
            if (text.Length >= mMinCharacters)
                DoSearch(field, text);
        }

        private void mSearchField_TextChanged(object sender, EventArgs e)
        {
            if (mSearchTimer == null)
            {
                mSearchTimer = new System.Windows.Forms.Timer();
                mSearchTimer.Interval = this.SearchDelay;
                mSearchTimer.Tick += new EventHandler(mSearchTimer_Tick);
            }
            // Stopping the timer before restarting it is what resets the delay on each keystroke.
            mSearchTimer.Stop();

            var text = GetSearchText(out object field);
            // Empty text skips both the delay and the minimum length, so results can be cleared
            // immediately. Without a DoSearch handler, nothing happens and the timer stays
            // stopped.
            if (text.Length == 0)
            {
                if (DoSearch != null)
                {
                    DoSearch(field, text);
                    return;
                }
            }
            else
            {
                mSearchTimer.Start();
            }
        }

        void mSearchTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so that it fires once per pause rather than repeatedly.
            mSearchTimer.Stop();

            ProcessSearch();
        }

        public void Close()
        {
            if (mSearchField != null)
                mSearchField.TextChanged -= mSearchHandler;
            else if (mSearchFieldAlt != null)
                mSearchFieldAlt.TextChanged -= mSearchHandler;

            if (mSearchTimer != null)
            {
                mSearchTimer.Stop();
                mSearchTimer.Dispose();
                mSearchTimer = null;
            }
        }
    }
}
