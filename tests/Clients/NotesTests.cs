using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Sales;
using Xunit;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// J90: notes and contact reports of the sales manager (NotesManager stacks OneNote controls in
    /// a client's history): a new note is stored at once; a contact report gets its priority and
    /// contact flag stored on the same row; the title menu changes the priority of a stored note.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class NotesTests
    {
        private readonly TestDatabase mDb;

        public NotesTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        private static DataRow NoteRow(ConnMgr inConnMgr, PrimaryKey inClient)
        {
            return Assert.Single(ClientsData.Rows(inConnMgr, "SELECT * FROM notes WHERE Owner=@O AND OwnerKey=@K",
                "@O", (int)PrimaryKey.EOwner.eClient, "@K", inClient));
        }

        [Fact]
        public void ContactReport_IsStoredWithItsPriorityAndFlag_MenuChangesThePriority()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey client = ClientsData.NewClient(connMgr, "Notes client");

            using (Form host = new Form())
            {
                OneNote note = new OneNote(connMgr, PrimaryKey.EOwner.eClient, client, "Called about renewal", Notes.EPerms.eFullControl, true);
                host.Controls.Add(note);
                host.Show();
                note.SetPriority(Notes.EPriority.eHigh);
                note.SetFlag(Notes.EFlags.eContact, true);

                DataRow row = NoteRow(connMgr, client);
                Assert.Contains("Called about renewal", row["Note"] as string);   // kept as RTF
                Assert.Equal((int)Notes.EPriority.eHigh, Convert.ToInt32(row["Priority"]));
                Assert.Equal((int)Notes.EFlags.eContact, Convert.ToInt32(row["Flags"]));
                Assert.Equal(mDb.AdminKey, new PrimaryKey(row, "FK_Users"));

                ContextMenuStrip menu = ClientsData.Find<Label>(note, "l_Title").ContextMenuStrip;
                menu.Items.Find("mi_SetLowPriority", false)[0].PerformClick();
                Assert.Equal((int)Notes.EPriority.eLow, Convert.ToInt32(NoteRow(connMgr, client)["Priority"]));
                Assert.True(((ToolStripMenuItem)menu.Items.Find("mi_SetLowPriority", false)[0]).Checked);
            }

            Notes stored = Notes.GetNotes(connMgr, PrimaryKey.EOwner.eClient, client).Single();
            Assert.Equal(Notes.EPriority.eLow, stored.Priority);
        }
    }
}
