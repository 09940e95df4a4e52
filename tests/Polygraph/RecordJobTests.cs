using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// The board's record-keeping actions on a selected exam or booking whose answers are dialogs
    /// the code lets a caller answer (J134 assign document, J138 office notes).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class RecordJobTests
    {
        private readonly TestDatabase mDb;

        public RecordJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Opens the board, selects the row of inKey (an exam or a booking) and runs inAct on it.
        /// </summary>
        private static void OnTheBoard(ConnMgr inConnMgr, PrimaryKey inKey, bool inBooking, Action<PolygraphWindow> inAct)
        {
            PolygraphWindow board = new PolygraphWindow(inConnMgr, null);
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<ListViewItem> item = () => inBooking
                    ? (ListViewItem)tests.Items.OfType<ScheduledPolygraph>().FirstOrDefault(i => i.Key == inKey)
                    : tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == inKey);
                Assert.True(PolygraphData.PumpUntil(() => item() != null, 30, board));
                item().Selected = true;
                inAct(board);
            }
            finally
            {
                Application.DoEvents();
                board.Close();
            }
        }

        /// <summary>
        /// A scanned document waiting in the unassigned-documents group (as the document processor
        /// files it: no owner, its name fields).
        /// </summary>
        private static PrimaryKey Unassigned(ConnMgr inConnMgr, string inFirst, string inLast)
        {
            PrimaryKey group = ActionSys.ActionProcessor.kUnassignedDocGroup;
            if (PolygraphData.Rows(inConnMgr, "SELECT PK_Index FROM empgroups WHERE PK_Index=@K", "@K", group).Length == 0)
                PolygraphData.Insert(inConnMgr, "empgroups", "PK_Index", group, "Name", "Unassigned Documents");
            PrimaryKey doc = PolygraphData.Insert(inConnMgr, "documents", "FileName", inLast + ".pdf", "Descr", "Scan of " + inFirst,
                "FileDate", DateTime.UtcNow, "FileData", System.IO.File.ReadAllBytes(HQ.Tests.Documents.DocumentTests.PdfFile("Release " + inLast)),
                "FK_DocTypes", 26, "Owner", 0, "OwnerKey", 0);
            PrimaryKey mem = PolygraphData.Insert(inConnMgr, "empgroupmems", "FK_Groups", group);
            PolygraphData.Insert(inConnMgr, "empgroupmemfields", "FK_EmpGroupMems", mem, "FK_EmpGroupFields", ActionSys.ActionProcessor.kUnassignedDocField,
                "KeyValue", doc, "TextValue", inLast + ".pdf");
            PolygraphData.Insert(inConnMgr, "empgroupmemfields", "FK_EmpGroupMems", mem, "FK_EmpGroupFields", ActionSys.ActionProcessor.kUnassignedDocFNameField,
                "TextValue", inFirst);
            PolygraphData.Insert(inConnMgr, "empgroupmemfields", "FK_EmpGroupMems", mem, "FK_EmpGroupFields", ActionSys.ActionProcessor.kUnassignedDocLNameField,
                "TextValue", inLast);
            return mem;
        }

        /// <summary>
        /// J134: Assign Document on an exam, the examinee's scan picked from the unassigned list
        /// and assigned, files the scan with the person (the exam as second owner) and takes only
        /// that scan off the unassigned list.
        /// </summary>
        [Fact]
        public void AnAssignedDocumentIsFiledWithThePersonAndLeavesTheList()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Assign");
            PrimaryKey series = d.NewExam(connMgr, true);
            PrimaryKey other = Unassigned(connMgr, "Aaron", "Aable");   // listed first
            PrimaryKey mine = Unassigned(connMgr, "Dana", "Assign");
            PrimaryKey doc = new PrimaryKey(PolygraphData.Rows(connMgr, "SELECT KeyValue FROM empgroupmemfields WHERE FK_EmpGroupMems=@M AND KeyValue IS NOT NULL",
                "@M", mine).Single(), "KeyValue");

            OnTheBoard(connMgr, series, false, board =>
            {
                PolygraphData.InLoop(() =>
                {
                    using (PolygraphData.Answer<EditDocument>(edit =>
                    {
                        ComboBox receivable = PolygraphData.Find<ComboBox>(edit, "cb_Receivable");
                        if (receivable.Items.Count > 0)
                            receivable.SelectedIndex = 0;
                        PolygraphData.Find<Button>(edit, "b_Save").PerformClick();
                    }))
                    using (PolygraphData.Answer<PKListDialog>(pick =>
                    {
                        PolygraphData.Find<ListView>(pick, "lv_Items").Items.OfType<PKListItem>().Single(i => i.Key == doc).Selected = true;
                        PolygraphData.Find<Button>(pick, "b_OK").PerformClick();
                    }))
                    {
                        PolygraphData.Call(board, "mi_AssignDocument_Click", null, EventArgs.Empty);
                        PolygraphData.PumpUntil(() => Convert.ToInt32(PolygraphData.Row(connMgr, "documents", doc)["Owner"]) != 0, 10);
                    }
                });
            });

            DataRow row = PolygraphData.Row(connMgr, "documents", doc);
            Assert.Equal((int)PrimaryKey.EOwner.eEmployee, Convert.ToInt32(row["Owner"]));
            Assert.True(d.Examinee == new PrimaryKey(row, "OwnerKey"), "the document is not the examinee's");
            Assert.Equal((int)PrimaryKey.EOwner.eTestSeries, Convert.ToInt32(row["Owner2"]));
            Assert.True(series == new PrimaryKey(row, "Owner2Key"), "the exam is not the second owner");
            Assert.Empty(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM empgroupmems WHERE PK_Index=@K", "@K", mine));
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM empgroupmems WHERE PK_Index=@K", "@K", other));
        }

        /// <summary>
        /// J138: Office Notes on a booking stored without phone or e-mail (as the tracker's
        /// scheduler inserts one) saves the notes on the booking and files them as a note.
        /// </summary>
        [Fact]
        public void OfficeNotesOnABookingAreSavedAndNoted()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Notes");
            PrimaryKey booking = PolygraphData.Insert(connMgr, "sch_polygraph", "DateTime", DateTime.Today.AddHours(10), "Examiner", d.Examiner,
                "FirstName", "Dana", "LastName", "Notes", "Status", 0, "FK_Clients", d.Client, "FK_PolyAuths", d.PolyAuth,
                "FK_Employees", d.Examinee, "Lang", 0, "FK_TestTypes", d.TestType);

            OnTheBoard(connMgr, booking, true, board =>
            {
                using (PolygraphData.Answer<GetComment>(dlg =>
                {
                    PolygraphData.Find<TextBox>(dlg, "tb_Comments").Text = "Use the side entrance";
                    PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                }))
                {
                    PolygraphData.Call(board, "b_OfficeNotes_Click", null, EventArgs.Empty);
                }
            });

            Assert.Equal("Use the side entrance", PolygraphData.Row(connMgr, "sch_polygraph", booking)["Comments"]);
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM notes WHERE Owner=@O AND OwnerKey=@K AND Note=@N",
                "@O", (int)PrimaryKey.EOwner.eSchPolygraph, "@K", booking, "@N", "Use the side entrance"));
        }
    }
}
