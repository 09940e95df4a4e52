using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// J89: Clients › Mailing Lists. A list is made in EditMailingList (name, subject, sender; the
    /// body from the RTF editor; its source in EditMailingListSource: specific contacts, picked in
    /// a PKListDialog); Run Now (MailingList.Run) mails each picked contact through the SMTP server
    /// of the hq settings MAIL_SMTPServer/MAIL_SMTPPort - here a listener on this machine - and
    /// records the sends in maillist_items and the run in maillist. The modal editors (RTF editor,
    /// pick dialog, the Run Now question) are not shown: what they hand on is written directly.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class MailingListTests : IDisposable
    {
        private readonly TestDatabase mDb;
        private readonly ClientsData.UnexpectedBoxes mBoxes = new ClientsData.UnexpectedBoxes();

        public MailingListTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        public void Dispose()
        {
            mBoxes.Dispose();
        }

        private static PrimaryKey NewContactWithEmail(ConnMgr inConnMgr, PrimaryKey inClient, string inFirst, string inLast, string inAddress)
        {
            PrimaryKey contact = ClientsData.NewContact(inConnMgr, inClient, inFirst, inLast);
            ClientsData.Insert(inConnMgr, "emails", "FK_Contacts", contact, "Address", inAddress, "Descr", "Work");
            return contact;
        }

        [Fact]
        public void J89_ListOfPickedContacts_RunNow_MailsEachOneTheirOwnBody_AndRecordsTheSends()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey client = ClientsData.NewClient(connMgr, "Mailing Client " + tag);
            PrimaryKey ann = NewContactWithEmail(connMgr, client, "Ann", "Lee", "ann." + tag + "@client.example");
            PrimaryKey bob = NewContactWithEmail(connMgr, client, "Bob", "Ray", "bob." + tag + "@client.example");
            NewContactWithEmail(connMgr, client, "Cy", "Left", "cy." + tag + "@client.example");

            using (SmtpListener smtp = new SmtpListener())
            {
                connMgr.SetServerValue("MAIL_SMTPServer", "127.0.0.1");
                connMgr.SetServerValue("MAIL_SMTPPort", smtp.Port.ToString());

                // Add (MailingLists) opens EditMailingList for a new list
                using (EditMailingList edit = new EditMailingList(connMgr, null))
                {
                    edit.Show();
                    ClientsData.Find<TextBox>(edit, "t_Name").Text = "Newsletter " + tag;
                    ClientsData.Find<TextBox>(edit, "t_Subject").Text = "News " + tag;
                    ClientsData.Find<TextBox>(edit, "t_From").Text = "office@hq.example";
                    ClientsData.Click(edit, "b_Save");
                }
                DataRow row = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM maillist WHERE Name=@Name", "@Name", "Newsletter " + tag));
                PrimaryKey list = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                Assert.Equal("News " + tag, row["Subject"]);
                Assert.Equal("office@hq.example", row["From"]);

                // the body as the HTML editor (RTFEditor, modal) hands it to the list
                NonQuery body = new NonQuery(connMgr, "UPDATE maillist SET HTML=@H WHERE PK_Index=@L");
                body.AddInputParameter("@H", "<p>Dear {FirstName} {LastName},</p><p>our news.</p>");
                body.AddInputParameter("@L", list);
                body.Run();
                body.Close();

                // Source (EditMailingListSource, as EditMailingList opens it for the list itself):
                // specific contacts; the picks of its contact list are the list's items
                using (EditMailingListSource src = new EditMailingListSource(connMgr, null, list, null, false))
                {
                    src.Show();
                    ClientsData.Find<ComboBox>(src, "cb_Source").SelectedIndex = 0;   // Contacts
                    ClientsData.Click(src, "rb_Specific");
                    ClientsData.Click(src, "b_Save");
                }
                // EditMailingList's own Save, after its source editor closed (the source editor
                // stores the list as inheriting its repeat; the list's own choice: no repeat)
                using (EditMailingList edit = new EditMailingList(connMgr, list))
                {
                    edit.Show();
                    ClientsData.Click(edit, "rb_RepNo");
                    ClientsData.Click(edit, "b_Save");
                }
                Assert.Equal(0x100000L | 0x8L /* ESource.eContacts | eSpecific */,
                    Convert.ToInt64(Assert.Single(ClientsData.Rows(connMgr, "SELECT Source FROM maillist WHERE PK_Index=@L", "@L", list))["Source"]));
                foreach (PrimaryKey picked in new[] { ann, bob })
                    ClientsData.Insert(connMgr, "maillist_items", "FK_MailList", list, "Owner", (int)PrimaryKey.EOwner.eContact, "OwnerKey", picked);

                // the Mailing Lists window lists it; Run Now (after its Yes) runs MailingList.Run
                using (MailingLists lists = new MailingLists(connMgr))
                {
                    lists.Show();
                    ListView lv = ClientsData.Find<ListView>(lists, "lv_Lists");
                    PKListItem listed = Assert.Single(lv.Items.Cast<PKListItem>(), i => i.Key == list.Index);
                    // MailingList is internal to HQ: its Run(ConnMgr, PrimaryKey, Logger) by name
                    typeof(MailingLists).Assembly.GetType("HQ.MailingList", true)
                        .GetMethod("Run", new[] { typeof(ConnMgr), typeof(PrimaryKey), typeof(HQ.App.Logger) })
                        .Invoke(null, new object[] { connMgr, listed.Key, null });
                }

                Assert.True(smtp.WaitFor(2, 10));
                Assert.Equal(2, smtp.Messages.Count);
                Assert.Contains("ann." + tag + "@client.example", smtp.Recipients);
                Assert.Contains("bob." + tag + "@client.example", smtp.Recipients);
                string toAnn = Assert.Single(smtp.Messages, m => m.Contains("ann." + tag + "@client.example"));
                string toBob = Assert.Single(smtp.Messages, m => m.Contains("bob." + tag + "@client.example"));
                Assert.Contains("office@hq.example", toAnn);
                Assert.Contains("Ann Lee", Body(toAnn));
                Assert.Contains("Bob Ray", Body(toBob));
                Assert.Contains("News " + tag, toAnn);

                DataRow[] sends = ClientsData.Rows(connMgr, "SELECT SentCount, LastSent FROM maillist_items WHERE FK_MailList=@L", "@L", list);
                Assert.All(sends, r => { Assert.Equal(1L, Convert.ToInt64(r["SentCount"])); Assert.False(r.IsNull("LastSent")); });
                DataRow ran = Assert.Single(ClientsData.Rows(connMgr, "SELECT LastRun FROM maillist WHERE PK_Index=@L", "@L", list));
                Assert.False(ran.IsNull("LastRun"));
            }
        }

        /// <summary>
        /// The message body as sent (quoted-printable or base64 bodies decoded).
        /// </summary>
        private static string Body(string inMessage)
        {
            string data = inMessage.Replace("\r\n", "\n");
            int blank = data.IndexOf("\n\n");
            string head = blank >= 0 ? data.Substring(0, blank) : "";
            string body = blank >= 0 ? data.Substring(blank + 2) : data;
            if (head.IndexOf("Content-Transfer-Encoding: base64", StringComparison.OrdinalIgnoreCase) >= 0)
                return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\n", "").Trim()));
            if (head.IndexOf("quoted-printable", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                body = body.Replace("=\n", "");
                return System.Text.RegularExpressions.Regex.Replace(body, "=([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            }
            return body;
        }
    }
}
