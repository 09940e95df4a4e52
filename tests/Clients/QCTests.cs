using System.Linq;
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// J86: the QC e-mailer of a client (ClientList > QC e-mails, Utilities > Quality Control):
    /// QCSelection lists the e-mail addresses of the client's contacts; checking one, or Options on a
    /// checked one, asks for the QC type, text and next send date (QCEntry); Save keeps them in qc_entry, which the event
    /// server's QC e-mailer reads.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class QCTests
    {
        private readonly TestDatabase mDb;

        public QCTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void J86_OptionsOfACheckedAddress_SaveUpdatesItsEntry_UncheckingRemovesIt()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey client = ClientsData.NewClient(connMgr, "QC Client " + tag);
            PrimaryKey contact = ClientsData.NewContact(connMgr, client, "Rita", "Ames");
            PrimaryKey email = ClientsData.Insert(connMgr, "emails", "FK_Contacts", contact, "Address", "rita@client.example", "Descr", "Work");
            PrimaryKey oldType = ClientsData.Insert(connMgr, "qc_types", "Descr", "Yearly survey " + tag, "Active", true, "Subject", "Your year");
            PrimaryKey qcType = ClientsData.Insert(connMgr, "qc_types", "Descr", "Monthly survey " + tag, "Active", true, "Subject", "How are we doing?");
            ClientsData.Insert(connMgr, "qc_entry", "FK_QCTypes", oldType, "FK_Emails", email, "NextSend", DateTime.Today.ToUniversalTime());
            DateTime next = DateTime.Today.AddDays(10);

            using (QCSelection dlg = new QCSelection(connMgr, client))
            {
                dlg.Show();
                ListView lv = ClientsData.Find<ListView>(dlg, "lv_Emails");
                QCListItem row = Assert.Single(lv.Items.Cast<QCListItem>());
                Assert.Equal("rita@client.example", row.SubItems[1].Text);
                Assert.True(row.Checked);

                // Options (QCEntry) on the row: another type, a text, a date
                using (QCEntry entry = new QCEntry(connMgr, row))
                {
                    entry.Show();
                    ClientsData.Find<ComboBox>(entry, "cb_QCTypes").SelectedValue = qcType.Index;
                    ClientsData.Find<TextBox>(entry, "t_CustomText").Text = "Thank you for your business";
                    ClientsData.Find<DateTimePicker>(entry, "dt_NextSend").Value = next;
                    ClientsData.Click(entry, "b_Close");
                }
                ClientsData.Click(dlg, "b_Save");
            }

            DataRow saved = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM qc_entry WHERE FK_Emails=@E", "@E", email));
            Assert.Equal(qcType, new PrimaryKey(saved, "FK_QCTypes"));
            Assert.Equal("Thank you for your business", saved["CustomText"] as string);
            Assert.Equal(next.ToUniversalTime(), (DateTime)saved["NextSend"]);

            using (QCSelection dlg = new QCSelection(connMgr, client))
            {
                dlg.Show();
                ListView lv = ClientsData.Find<ListView>(dlg, "lv_Emails");
                Assert.True(lv.Items[0].Checked);
                lv.Items[0].Checked = false;
                ClientsData.Click(dlg, "b_Save");
            }
            Assert.Empty(ClientsData.Rows(connMgr, "SELECT * FROM qc_entry WHERE FK_Emails=@E", "@E", email));
        }
    }
}
