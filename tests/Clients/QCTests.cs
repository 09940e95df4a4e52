using System.Linq;
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// J86: the QC e-mailer of a client (ClientList > QC e-mails, Utilities > Quality Control):
    /// QCSelection lists the e-mail addresses of the client's contacts; checking one asks for the QC
    /// type, text and next send date (QCEntry); Save keeps them in qc_entry, which the event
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
        public void CheckingAnAddress_SavesItsEntry_UncheckingRemovesIt()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey client = ClientsData.NewClient(connMgr, "QC Client " + Guid.NewGuid().ToString("N").Substring(0, 6));
            PrimaryKey contact = ClientsData.NewContact(connMgr, client, "Rita", "Ames");
            PrimaryKey email = ClientsData.Insert(connMgr, "emails", "FK_Contacts", contact, "Address", "rita@client.example", "Descr", "Work");
            string typeName = "Monthly survey " + Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey qcType = ClientsData.Insert(connMgr, "qc_types", "Descr", typeName, "Active", true, "Subject", "How are we doing?");
            DateTime next = DateTime.Today.AddDays(10);

            using (QCSelection dlg = new QCSelection(connMgr, client))
            {
                dlg.Show();
                ListView lv = ClientsData.Find<ListView>(dlg, "lv_Emails");
                ListViewItem row = Assert.Single(lv.Items.Cast<ListViewItem>());
                Assert.Equal("rita@client.example", row.SubItems[1].Text);
                Assert.False(row.Checked);

                ClientsData.Answering<QCEntry>(entry =>
                {
                    ComboBox types = ClientsData.Find<ComboBox>(entry, "cb_QCTypes");
                    types.SelectedValue = qcType.Index;
                    ClientsData.Find<TextBox>(entry, "t_CustomText").Text = "Thank you for your business";
                    ClientsData.Find<DateTimePicker>(entry, "dt_NextSend").Value = next;
                    ClientsData.Find<Button>(entry, "b_Close").PerformClick();
                }, () => row.Checked = true);
                Assert.True(row.Checked);
                Assert.Equal(typeName, row.SubItems[2].Text);

                ClientsData.Find<Button>(dlg, "b_Save").PerformClick();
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
                ClientsData.Find<Button>(dlg, "b_Save").PerformClick();
            }
            Assert.Empty(ClientsData.Rows(connMgr, "SELECT * FROM qc_entry WHERE FK_Emails=@E", "@E", email));
        }
    }
}
