using System;
using System.Data;
using System.Windows.Forms;

namespace HQ.QC
{
    /// <summary>
    /// Clients > Quality Control: every quality-control survey entry (qc_entry) of every client -
    /// the contact and address it goes to, the client, the survey type, when it is sent next and
    /// when one was last sent (qc_results). A client's entries are chosen in its QC selection
    /// (QCSelection); double-clicking an entry edits its type, text and next date (QCEntry).
    /// </summary>
    public class QualityControl : Form
    {
        private ConnMgr mConnMgr;
        private ListView lv_Entries;

        public QualityControl(ConnMgr inConnMgr)
        {
            mConnMgr = inConnMgr;

            Text = "Quality Control";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(760, 420);

            lv_Entries = new ListView()
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false,
            };
            lv_Entries.Columns.Add("Contact", 150);
            lv_Entries.Columns.Add("E-mail", 170);
            lv_Entries.Columns.Add("Client", 150);
            lv_Entries.Columns.Add("Type", 110);
            lv_Entries.Columns.Add("Next Send", 80);
            lv_Entries.Columns.Add("Last Sent", 80);
            lv_Entries.DoubleClick += new EventHandler(lv_Entries_DoubleClick);
            Controls.Add(lv_Entries);
            new MultiSorter(lv_Entries, 2, new DateSorter(4, 5), 0, new StringSorter(true));

            LoadData();
        }

        protected void LoadData()
        {
            // The contact's client is its own, its contract's or its site's contract's.
            string sql = "SELECT qc_entry.PK_Index, qc_entry.PK_Index AS QCEntry, qc_entry.CustomText, qc_entry.NextSend,"
                + " qc_types.PK_Index AS QCType, qc_types.Descr AS QCTypeDescr,"
                + " emails.Address, contacts.FName, contacts.LName,"
                + " COALESCE(clients.Name, ConClient.Name, SiteClient.Name) AS ClientName,"
                + " (SELECT MAX(DateSent) FROM qc_results WHERE qc_results.FK_Emails=qc_entry.FK_Emails AND qc_results.FK_QCTypes=qc_entry.FK_QCTypes) AS LastSent"
                + " FROM qc_entry"
                + " INNER JOIN emails ON qc_entry.FK_Emails=emails.PK_Index"
                + " INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index"
                + " LEFT JOIN qc_types ON qc_entry.FK_QCTypes=qc_types.PK_Index"
                + " LEFT JOIN clients ON contacts.FK_Clients=clients.PK_Index"
                + " LEFT JOIN contracts ON contacts.FK_Contracts=contracts.PK_Index"
                + " LEFT JOIN clients AS ConClient ON contracts.FK_Clients=ConClient.PK_Index"
                + " LEFT JOIN sites ON contacts.FK_Sites=sites.PK_Index"
                + " LEFT JOIN contracts AS SiteContract ON sites.FK_Contracts=SiteContract.PK_Index"
                + " LEFT JOIN clients AS SiteClient ON SiteContract.FK_Clients=SiteClient.PK_Index"
                + " ORDER BY ClientName, contacts.LName, contacts.FName";
            Query q = new Query(mConnMgr, sql, "qc_entry", false);
            DataTable dt = q.Run();
            q.Close();

            lv_Entries.BeginUpdate();
            lv_Entries.Items.Clear();
            foreach (DataRow row in dt.Rows)
            {
                string[] litems =
                {
                    (row["LName"] as string) + ", " + (row["FName"] as string),
                    row["Address"] as string,
                    row["ClientName"] as string,
                    row["QCTypeDescr"] as string,
                    row.IsNull("NextSend") ? "" : ((DateTime)row["NextSend"]).ToShortDateString(),
                    row.IsNull("LastSent") ? "" : ((DateTime)row["LastSent"]).ToShortDateString(),
                };
                lv_Entries.Items.Add(new QCListItem(row, litems));
            }
            lv_Entries.EndUpdate();
        }

        private void lv_Entries_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Entries.SelectedItems.Count == 0)
                return;
            QCListItem litem = (QCListItem)lv_Entries.SelectedItems[0];
            QCEntry lentry = new QCEntry(mConnMgr, litem);
            if (lentry.ShowDialog(this) == DialogResult.Cancel || !litem.Changed)
                return;

            NonQuery nq = new NonQuery(mConnMgr, "UPDATE qc_entry SET FK_QCTypes=@FK_QCTypes, CustomText=@CustomText, NextSend=@NextSend WHERE " + PrimaryKey.WhereClause);
            litem.QCKey.AddWhereParms(nq);
            nq.AddInputParameter("@FK_QCTypes", litem.QCTypeKey);
            nq.AddInputParameter("@CustomText", litem.CustomText);
            nq.AddInputParameter("@NextSend", litem.NextSend);
            nq.Run();
            nq.Close();
            LoadData();
        }
    }
}
