using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// The board's record-keeping actions on a selected exam or booking, their dialogs answered
    /// (J134 assign document, J135 take back online, J138 merge and office notes).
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
        /// The day these tests' exams and bookings are on. The board is shown on that day, so its
        /// list holds only them: in a full run today's list holds every open exam of the run, and
        /// Mono paints a long list while the board loads it and throws in ListView.GetItemLocation,
        /// which leaves the list half loaded and ends the loop (see the notes).
        /// </summary>
        private static readonly DateTime kDay = DateTime.Today.AddYears(3);

        private static void OnDay(ConnMgr inConnMgr, params PrimaryKey[] inSeries)
        {
            foreach (PrimaryKey series in inSeries)
            {
                NonQuery nq = new NonQuery(inConnMgr, "UPDATE testresults SET TestDate=@D WHERE FK_TestSeries=@S");
                nq.AddInputParameter("@D", kDay.AddHours(9));
                nq.AddInputParameter("@S", series);
                nq.Run();
                nq.Close();
            }
        }

        /// <summary>
        /// Opens the board on kDay (its list unpainted until it shows that day), selects the row
        /// of inKey (an exam or a booking) and runs inAct on it.
        /// </summary>
        private static void OnTheBoard(ConnMgr inConnMgr, PrimaryKey inKey, bool inBooking, Action<PolygraphWindow> inAct)
        {
            PolygraphData.InLoop(() =>
            {
                PolygraphWindow board = new PolygraphWindow(inConnMgr, null);
                try
                {
                    ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                    tests.Visible = false;
                    board.Show();
                    Func<ListViewItem> item = () => inBooking
                        ? (ListViewItem)tests.Items.OfType<ScheduledPolygraph>().FirstOrDefault(i => i.Key == inKey)
                        : tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == inKey);
                    // Set Date to kDay, again when another day's rows show (the board's own first
                    // load of today may land after it) or after 5 s without the row (a reload each
                    // second could keep a slow load from ever ending)
                    DateTime next = DateTime.MinValue;
                    Assert.True(PolygraphData.PumpUntil(() =>
                    {
                        bool otherDay = tests.Items.Cast<ListViewItem>().Any(i => (i as ScheduledPolygraph)?.Date != kDay
                            && (i as PolygraphDetail.TestItem)?.TestDate.Date != kDay);
                        if (item() != null && !otherDay)
                            return true;
                        if (DateTime.Now > next || (otherDay && DateTime.Now > next.AddSeconds(-4)))
                        {
                            PolygraphData.Call(board, "ShowTests", kDay, true);
                            next = DateTime.Now.AddSeconds(5);
                        }
                        return false;
                    }, 45, board));
                    tests.Visible = true;
                    Application.DoEvents();
                    item().Selected = true;
                    inAct(board);
                }
                finally
                {
                    Application.DoEvents();
                    board.Close();
                }
            });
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
            OnDay(connMgr, series);
            PrimaryKey other = Unassigned(connMgr, "Aaron", "Aable");   // listed first
            PrimaryKey mine = Unassigned(connMgr, "Dana", "Assign");
            PrimaryKey doc = new PrimaryKey(PolygraphData.Rows(connMgr, "SELECT KeyValue FROM empgroupmemfields WHERE FK_EmpGroupMems=@M AND KeyValue IS NOT NULL",
                "@M", mine).Single(), "KeyValue");

            OnTheBoard(connMgr, series, false, board =>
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

            DataRow row = PolygraphData.Row(connMgr, "documents", doc);
            Assert.Equal((int)PrimaryKey.EOwner.eEmployee, Convert.ToInt32(row["Owner"]));
            Assert.True(d.Examinee == new PrimaryKey(row, "OwnerKey"), "the document is not the examinee's");
            Assert.Equal((int)PrimaryKey.EOwner.eTestSeries, Convert.ToInt32(row["Owner2"]));
            Assert.True(series == new PrimaryKey(row, "Owner2Key"), "the exam is not the second owner");
            Assert.Empty(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM empgroupmems WHERE PK_Index=@K", "@K", mine));
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM empgroupmems WHERE PK_Index=@K", "@K", other));
        }

        /// <summary>
        /// J135: Take Back Online on an offline exam, its package picked in the file dialog after
        /// the examiner recorded results in it, brings the results and lock state back, stamps a
        /// new check code on the exam and the package and logs the import; a package of another
        /// exam is refused and nothing is taken from it.
        /// </summary>
        [Fact]
        public void AnOfflinePackageIsImportedBackIntoItsExam()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Online");
            PrimaryKey series = d.NewExam(connMgr, true);
            PrimaryKey otherSeries = d.NewExam(connMgr, true);
            OnDay(connMgr, series, otherSeries);
            string dir = System.IO.Path.GetTempPath();
            string package = System.IO.Path.Combine(dir, "poly-online-" + Guid.NewGuid().ToString("N") + ".hqpea");
            string otherPackage = System.IO.Path.Combine(dir, "poly-online-" + Guid.NewGuid().ToString("N") + ".hqpea");
            long offline = PolygraphData.TestsEnum("ELockStatus", "eOffline");
            long checkedIn = PolygraphData.TestsEnum("ELockStatus", "eCheckedIn");
            long complete = PolygraphData.TestsEnum("ELockStatus", "eComplete");
            Type dialogForm = typeof(CommonDialog).GetNestedType("DialogForm", System.Reflection.BindingFlags.NonPublic);
            // PolygraphData's answering of a modal window of a type this file cannot name (Mono's file dialog and message box)
            Func<Type, Action<Form>, IDisposable> answer = PolygraphData.Answer;
            // the file typed into Mono's file dialog and Open clicked, as a user does
            Action<FileDialog, string> pick = (dlg, path) =>
            {
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                ((Control)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dlg)).Text = path;
                typeof(FileDialog).GetMethod("OnClickOpenSaveButton", flags).Invoke(dlg, new object[] { null, EventArgs.Empty });
            };
            try
            {
                // the export's own work (the worker Take Offline runs), then the exam marked offline as it does
                foreach (var (key, path) in new[] { (series, package), (otherSeries, otherPackage) })
                {
                    OnTheBoard(connMgr, key, false, board =>
                    {
                        PolygraphDetail.TestItem item = PolygraphData.Find<ListView>(board, "lv_Tests").Items.OfType<PolygraphDetail.TestItem>().Single(i => i.Key == key);
                        PolygraphData.Call(board, "LoadQuestions", item, false);
                        ((SaveFileDialog)PolygraphData.Field(board, "sfd_Offline")).FileName = path;
                        Type settingsType = typeof(PolygraphWindow).GetNestedType("OfflineExportSettings", System.Reflection.BindingFlags.NonPublic);
                        object settings = Activator.CreateInstance(settingsType, true);
                        settingsType.GetField("lvi").SetValue(settings, item);
                        typeof(PolygraphWindow).GetMethod("DoExport", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                            null, new[] { typeof(object) }, null).Invoke(board, new[] { settings });
                    });
                    NonQuery lockQ = new NonQuery(connMgr, "UPDATE testseries SET Locked=@L WHERE PK_Index=@K");
                    lockQ.AddInputParameter("@L", checkedIn | offline);
                    lockQ.AddInputParameter("@K", key);
                    lockQ.Run();
                    lockQ.Close();
                }
                // the examiner's work in the package: a comment on the result, the exam completed
                ConnMgr file = new HQ.Data_Access.DBPackager(connMgr, package, false).FileConnMgr;
                NonQuery work = new NonQuery(file, "UPDATE testresults SET Comments=@C, PK_Modified=@M");
                work.AddInputParameter("@C", "Recorded offline");
                work.AddInputParameter("@M", DateTime.Now.AddMinutes(5));
                work.Run();
                work.Reset("UPDATE testseries SET Locked=@L, PK_Modified=@M");
                work.AddInputParameter("@L", checkedIn | complete);
                work.AddInputParameter("@M", DateTime.Now.AddMinutes(5));
                work.Run();
                work.Close();

                OnTheBoard(connMgr, series, false, board =>
                {
                    OpenFileDialog ofd = (OpenFileDialog)PolygraphData.Field(board, "ofd_Offline");
                    string refused = null;
                    Type box = typeof(MessageBox).GetNestedType("MessageBoxForm", System.Reflection.BindingFlags.NonPublic);
                    using (answer(dialogForm, f => pick(ofd, otherPackage)))
                    using (answer(box, f =>
                    {
                        refused = (string)box.GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f);
                        f.DialogResult = DialogResult.OK;
                    }))
                    {
                        PolygraphData.Call(board, "mi_OfflineImport_Click", null, EventArgs.Empty);
                    }
                    Assert.Equal("This file is for a different exam than the one selected.  Please select the correct exam and try again.", refused);
                    Assert.Equal(checkedIn | offline, Convert.ToInt64(PolygraphData.Row(connMgr, "testseries", series)["Locked"]));
                    using (PolygraphData.Confirm(DialogResult.OK))
                    using (answer(dialogForm, f => pick(ofd, package)))
                    {
                        PolygraphData.Call(board, "mi_OfflineImport_Click", null, EventArgs.Empty);
                    }
                });

                DataRow row = PolygraphData.Row(connMgr, "testseries", series);
                Assert.Equal(checkedIn | complete, Convert.ToInt64(row["Locked"]));
                Assert.Equal("Recorded offline", PolygraphData.Rows(connMgr, "SELECT Comments FROM testresults WHERE FK_TestSeries=@S", "@S", series).Single()["Comments"]);
                Query control = new Query(file, "SELECT CheckCode FROM hqcontrol", "hqcontrol");
                long stamped = Convert.ToInt64(control.Run().Rows[0]["CheckCode"]);
                control.Close();
                Assert.Equal(stamped, Convert.ToInt64(row["CheckCode"]));
                Assert.Single(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM testlog WHERE FK_TestSeries=@S AND Type=@T",
                    "@S", series, "@T", PolygraphData.TestsEnum("ETestLogging", "eImported")));
                Assert.Equal(checkedIn | offline, Convert.ToInt64(PolygraphData.Row(connMgr, "testseries", otherSeries)["Locked"]));
            }
            finally
            {
                System.IO.File.Delete(package);
                System.IO.File.Delete(otherPackage);
            }
        }

        /// <summary>
        /// J138: Merge Items on a booking and an exam of the same person, confirmed, links the
        /// booking to the exam, gives the exam the booking's location and moves the booking's
        /// contacts and documents to the exam; a booking of another client is refused.
        /// </summary>
        [Fact]
        public void MergingABookingIntoAnExamMovesItsRecords()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Merge");
            PolygraphData other = PolygraphData.Make(connMgr, "MergeOther");
            PrimaryKey series = d.NewExam(connMgr);
            OnDay(connMgr, series);
            PrimaryKey site = PolygraphData.Insert(connMgr, "sites", "FK_Contracts", d.Contract, "Name", "Merge Site", "Status", 1);
            Func<PolygraphData, PrimaryKey> book = p => PolygraphData.Insert(connMgr, "sch_polygraph", "DateTime", kDay.AddHours(11),
                "Examiner", d.Examiner, "FirstName", "Dana", "LastName", "Merge", "FK_Clients", p.Client, "FK_PolyAuths", p.PolyAuth,
                "FK_Employees", d.Examinee, "FK_TestTypes", d.TestType, "Location", site, "PhoneNum", "", "EmailAddr", "");
            PrimaryKey foreign = book(other);
            PrimaryKey booking = book(d);
            PrimaryKey contact = PolygraphData.Insert(connMgr, "contacts", "FK_Clients", d.Client, "FName", "Bob", "LName", "Merge", "Active", 1);
            PrimaryKey tc = PolygraphData.Insert(connMgr, "testcontacts", "Owner", (int)PrimaryKey.EOwner.eSchPolygraph, "OwnerKey", booking, "FK_Contacts", contact);
            PrimaryKey doc = PolygraphData.Insert(connMgr, "documents", "FileName", "merge.pdf", "Descr", "Booking form",
                "Owner", (int)PrimaryKey.EOwner.eSchPolygraph, "OwnerKey", booking);
            string refused = null;
            Type box = typeof(MessageBox).GetNestedType("MessageBoxForm", System.Reflection.BindingFlags.NonPublic);

            OnTheBoard(connMgr, series, false, board =>
            {
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<PrimaryKey, ScheduledPolygraph> shown = k => tests.Items.OfType<ScheduledPolygraph>().FirstOrDefault(i => i.Key == k);
                Assert.True(PolygraphData.PumpUntil(() => shown(booking) != null && shown(foreign) != null, 30, board));
                shown(foreign).Selected = true;
                using (PolygraphData.Answer(box, f =>
                    {
                        refused = (string)box.GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(f);
                        f.DialogResult = DialogResult.OK;
                    }))
                {
                    PolygraphData.Call(board, "mi_MergeItems_Click", null, EventArgs.Empty);
                }
                shown(foreign).Selected = false;
                shown(booking).Selected = true;
                using (PolygraphData.Confirm())
                {
                    PolygraphData.Call(board, "mi_MergeItems_Click", null, EventArgs.Empty);
                }
            });

            Assert.Equal(HQ.Polygraphs.PolygraphsLocalization.s_MergeDiffClients, refused);
            Assert.True(PolygraphData.Row(connMgr, "sch_polygraph", foreign).IsNull("FK_TestSeries"), "the other client's booking was merged");
            Assert.True(series == new PrimaryKey(PolygraphData.Row(connMgr, "sch_polygraph", booking), "FK_TestSeries"), "the booking is not linked to the exam");
            Assert.True(site == new PrimaryKey(PolygraphData.Row(connMgr, "testseries", series), "Location"), "the exam has not the booking's location");
            DataRow moved = PolygraphData.Row(connMgr, "testcontacts", tc);
            Assert.Equal((int)PrimaryKey.EOwner.eTestSeries, Convert.ToInt32(moved["Owner"]));
            Assert.True(series == new PrimaryKey(moved, "OwnerKey"), "the contact is not the exam's");
            DataRow filed = PolygraphData.Row(connMgr, "documents", doc);
            Assert.Equal((int)PrimaryKey.EOwner.eEmployee, Convert.ToInt32(filed["Owner"]));
            Assert.True(series == new PrimaryKey(filed, "Owner2Key"), "the document is not filed with the exam");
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
            PrimaryKey booking = PolygraphData.Insert(connMgr, "sch_polygraph", "DateTime", kDay.AddHours(10), "Examiner", d.Examiner,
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
