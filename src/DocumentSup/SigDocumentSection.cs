using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace HQ.DocumentSup
{
    /// <summary>
    /// One part of a signature form that is signed in one sitting (a row of sig_templatesections)
    /// with its items (sig_templateitems, in Ordinal order). Start walks the signer through the
    /// items that need an answer, one at a time; when the last is answered the section is
    /// complete. Its SectionMask is the bit it sets in the document's signed-sections mask.
    /// Listeners get SigSectionStarted, SigItemReady and SigSectionComplete (see ListenToEvents).
    /// </summary>
    public class SigDocumentSection
    {
        public delegate void SectionNotification(SigDocumentSection inSection);
        public delegate void ItemNotification(SigItem inItem);

        public event SectionNotification SigSectionStarted;
        public event SectionNotification SigSectionComplete;
        public event ItemNotification SigItemReady;

        private ConnMgr mConnMgr;
        private SigDocument mDocument;
        private List<SigItem> mItems = new List<SigItem>();
        private SigItem mCurItem;

        public SigDocumentSection(ConnMgr inConnMgr, PrimaryKey inSectionKey, SigDocument inDocument)
        {
            mConnMgr = inConnMgr;
            mDocument = inDocument;
            Key = inSectionKey;

            string sql = "SELECT Name, SectionMask FROM sig_templatesections WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, sql, "sig_templatesections", false);
            inSectionKey.AddWhereParms(q);
            DataTable dt = q.Run();
            if (dt.Rows.Count == 1)
            {
                Name = dt.Rows[0]["Name"] as string;
                SectionMask = dt.Rows[0].IsNull("SectionMask") ? 0 : Convert.ToInt32(dt.Rows[0]["SectionMask"]);
            }

            q.Reset("SELECT * FROM sig_templateitems WHERE FK_SigTemplateSections=@Section ORDER BY Ordinal");
            q.AddInputParameter("@Section", inSectionKey);
            dt = q.Run();
            q.Close();
            foreach (DataRow row in dt.Rows)
                mItems.Add(new SigItem(this, row));
        }

        public PrimaryKey Key { get; }
        public string Name { get; }
        public int SectionMask { get; }
        public SigDocument Document => mDocument;
        public IEnumerable<SigItem> Items => mItems;

        public int Pages => mDocument.Pages;

        /// <summary>
        /// The answered items come before the current one; -1 before the section starts.
        /// </summary>
        public int ItemIndex => mCurItem == null ? -1 : InputItems.IndexOf(mCurItem);

        public int ItemCount => InputItems.Count;

        private List<SigItem> InputItems => mItems.Where(i => i.NeedsInput).ToList();

        /// <summary>
        /// inDrawNow puts the item on the shown document at once (a grid); otherwise it is drawn
        /// when the section commits.
        /// </summary>
        public void AddItem(SigItem inItem, bool inDrawNow)
        {
            mItems.Add(inItem);
            if (inDrawNow)
                inItem.Draw(mDocument);
        }

        public void Start()
        {
            mCurItem = null;
            SigSectionStarted?.Invoke(this);
            NextItem();
        }

        /// <summary>
        /// Called by an item when its answer is assigned.
        /// </summary>
        public void ItemComplete(SigItem inItem)
        {
            if (inItem == mCurItem)
                NextItem();
        }

        private void NextItem()
        {
            List<SigItem> input = InputItems;
            int next = mCurItem == null ? 0 : input.IndexOf(mCurItem) + 1;
            if (next < input.Count)
            {
                mCurItem = input[next];
                mCurItem.Prepare(mDocument);
                SigItemReady?.Invoke(mCurItem);
            }
            else
            {
                mCurItem = null;
                SigSectionComplete?.Invoke(this);
            }
        }

        public void CommitItems()
        {
            foreach (SigItem item in mItems)
                item.Draw(mDocument);
        }

        /// <summary>
        /// Subscribes the listener's public methods named like the events (SigSectionStarted,
        /// SigSectionComplete taking a section; SigItemReady taking an item); it needs only those
        /// it has.
        /// </summary>
        public void ListenToEvents(object inListener)
        {
            SigSectionStarted += Listener<SectionNotification>(inListener, "SigSectionStarted", typeof(SigDocumentSection));
            SigSectionComplete += Listener<SectionNotification>(inListener, "SigSectionComplete", typeof(SigDocumentSection));
            SigItemReady += Listener<ItemNotification>(inListener, "SigItemReady", typeof(SigItem));
        }

        public void StopListeningToEvents(object inListener)
        {
            SigSectionStarted -= Listener<SectionNotification>(inListener, "SigSectionStarted", typeof(SigDocumentSection));
            SigSectionComplete -= Listener<SectionNotification>(inListener, "SigSectionComplete", typeof(SigDocumentSection));
            SigItemReady -= Listener<ItemNotification>(inListener, "SigItemReady", typeof(SigItem));
        }

        private static T Listener<T>(object inListener, string inName, Type inParm) where T : Delegate
        {
            MethodInfo mi = inListener.GetType().GetMethod(inName, new[] { inParm });
            return mi == null ? null : (T)mi.CreateDelegate(typeof(T), inListener);
        }
    }
}
