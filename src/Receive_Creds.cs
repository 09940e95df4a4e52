/*
 * Receiving screen for credential cards, built on Receive_EquipmentX. It adds Card Code, Site Code
 * and Base Code columns and collects each card through the Add_Credential dialog. On save it
 * writes one serialnumbers row and one eq_credentials row per listed card. DoAdd remembers the
 * codes last entered, so the next dialog starts from them with the card code raised by one.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
    public class Receive_Creds : Receive_EquipmentX
    {
        private IContainer components;

        /// <summary>
        /// List row that keeps the four entered values as typed, apart from the displayed subitem
        /// text, for SaveSerialNumbers to read.
        /// </summary>
        protected class CredListViewItem : ListViewItem
        {
            private string mCardSN;
            private string mCardCode;
            private string mSiteCode;
            private string mBaseCode;

            public CredListViewItem(string[] inItems, string inCardSN, string inCardCode, string inSiteCode, string inBaseCode)
                : base(inItems)
            {
                mCardSN = inCardSN;
                mCardCode = inCardCode;
                mSiteCode = inSiteCode;
                mBaseCode = inBaseCode;
            }

            public string CardSN
            {
                get
                {
                    return mCardSN;
                }
            }

            public string CardCode
            {
                get
                {
                    return mCardCode;
                }
            }

            public string SiteCode
            {
                get
                {
                    return mSiteCode;
                }
            }

            public string BaseCode
            {
                get
                {
                    return mBaseCode;
                }
            }
        }

        /// <summary>
        /// Codes from the last accepted dialog, used to prefill the next one. The card code starts
        /// null, so the first dialog gets an empty card code, while the site and base codes start
        /// from fixed defaults.
        /// </summary>
        private string mLastCardCode;
        private string mLastSiteCode = "00100";
        private string mLastBaseCode = "000";
 
        public Receive_Creds(ConnMgr inConnMgr, PrimaryKey inKey, string inDescr)
            : base(inConnMgr, inKey, inDescr)
        {
            InitializeComponent();

            SetTitle("Receive Credentials - " + inDescr);

            ListView theView = this.ListView;

            // The base class supplies the first column. It is relabelled for the card serial
            // number, and three more columns are appended to match the four strings DoAdd puts in
            // each row.
            ColumnHeader theHeader = theView.Columns[0];
            theHeader.Width = 80;
            theHeader.Text = "Card SN";

            theHeader = new ColumnHeader();
            theHeader.Text = "Card Code";
            theHeader.Width = 80;
            theView.Columns.Add(theHeader);

            theHeader = new ColumnHeader();
            theHeader.Text = "Site Code";
            theHeader.Width = 80;
            theView.Columns.Add(theHeader);

            theHeader = new ColumnHeader();
            theHeader.Text = "Base Code";
            theHeader.Width = 80;
            theView.Columns.Add(theHeader);
        }

        protected override void DoAdd()
        {
            string theCardCode = "";

            // The previous card code is parsed, incremented and padded to at least five digits:
            // "00041" becomes 42 and then "00042". A code that does not parse as an int, including
            // one out of int range, is dropped, and the dialog gets an empty card code.
            if (mLastCardCode != null)
            {
                try
                {
                    int theCardCodeInt = int.Parse(mLastCardCode);

                    theCardCodeInt++;
                    theCardCode = string.Format("{0:D5}", theCardCodeInt);
                }
                catch
                {
                }
            }

            Add_Credential theDlg = new Add_Credential(mLastBaseCode, mLastSiteCode, theCardCode);

            // Cancel leaves both the list and the remembered codes unchanged.
            if (theDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            ListViewItem theItem = new CredListViewItem(new string[] { theDlg.CardSN, theDlg.CardCode, theDlg.SiteCode, theDlg.BaseCode }, theDlg.CardSN, theDlg.CardCode, theDlg.SiteCode, theDlg.BaseCode);
            ListView.Items.Add(theItem);

            // The codes are remembered only after a row is added, so the next prefill follows the
            // last accepted card.
            mLastCardCode = theDlg.CardCode;
            mLastSiteCode = theDlg.SiteCode;
            mLastBaseCode = theDlg.BaseCode;
        }

        /// <summary>
        /// Each item is cast to CredListViewItem, so the list must hold only rows added by DoAdd.
        /// The serialnumbers insert runs first because its returned key becomes the
        /// FK_SerialNumbers of the eq_credentials row. Each card also gets a history entry with a
        /// count of one. The method returns the number of rows in the list.
        /// </summary>
        protected override int SaveSerialNumbers(ListView.ListViewItemCollection inItems)
        {
            foreach (CredListViewItem theItem in inItems)
            {
                string theSQL = "INSERT serialnumbers SET SerialNumber=@SerialNumber, FK_Equipment=@FK_Equipment";
                NonQuery theInsert = new NonQuery(mConnMgr, theSQL);
                theInsert.AddInputParameter("@SerialNumber", theItem.CardSN);
                theInsert.AddInputParameter("@FK_Equipment", mKey.Index);
                PrimaryKey theKey = theInsert.Run("serialnumbers");

                theSQL = "INSERT eq_credentials SET FK_SerialNumbers=@FK_SerialNumbers, CardCode=@CardCode, SiteCode=@SiteCode, BaseCode=@BaseCode";
                NonQuery theInsert2 = new NonQuery(mConnMgr, theSQL);
                theInsert2.AddInputParameter("@FK_SerialNumbers", theKey.Index);
                theInsert2.AddInputParameter("@CardCode", theItem.CardCode);
                theInsert2.AddInputParameter("@SiteCode", theItem.SiteCode);
                theInsert2.AddInputParameter("@BaseCode", theItem.BaseCode);
                theInsert2.Run();

                // The history text shows the code as base-site-card, the reverse of the argument
                // order. BaseCode 000, SiteCode 00100 and CardCode 00042 give 000-00100-00042.
                Equipment.AddHistoryEntry(mKey, mConnMgr, Equipment.EEvents.eReceived, 1,
                    string.Format("Credential  SN: {0}  Code: {3}-{2}-{1}", theItem.CardSN, theItem.CardCode, theItem.SiteCode, theItem.BaseCode));
            }

            return (inItems.Count);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal; the base class then releases its
            // own resources.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Receive_Creds));
            this.SuspendLayout();
            // 
            // Receive_Creds
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Receive_Creds";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
