/*
 * Handles menu and button actions for the selected test or scheduled polygraph: editing result
 * comments and office notes, opening the notepad, setting the language, and moving one exam to and
 * from a standalone file database through DBPackager. Export runs its copying on a background
 * task. The UI thread polls a shared OfflineExportSettings object for progress and the final
 * message, then marks the test offline. Export writes a random check code into both the file's
 * hqcontrol table and the main testseries row. Import compares the two codes before merging the
 * file's changes back, then writes a fresh code to both. Handlers that check both selections give
 * the scheduled polygraph precedence, except the notepad.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading.Tasks;

using HQ.Data_Access;
using HQ.Sales;

using HQ.Polygraphs;

namespace HQ
{
    public partial class PolygraphWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Lets a reviewer or examiner edit the comment on the top-level result of the selected
        /// test series. The new text is written straight to that testresults row by PK_Index, and
        /// the list item is not refreshed.
        /// </summary>
        private void b_EditComments_Click(object sender, EventArgs e)
        {
            if (this.SelectedTestItem == null)
                return;

            var lvi = this.SelectedTestItem;
            // Either permission is enough. Without both, the click is ignored and no message is
            // shown.
            if (!mConnMgr.Allows(Permissions.kPolygraphReviewer) && !mConnMgr.Allows(Permissions.kPolygraphExaminer))
                return;

            // ParentTest IS NULL keeps only the top-level result, leaving out sub-test results
            // that point to a parent row.
            var theQuery = "SELECT PK_Index, Comments FROM testresults WHERE testresults.FK_TestSeries=@FK_TestSeries AND ParentTest IS NULL";
            var q = new Query(mConnMgr, theQuery, "testresults");
            q.AddInputParameter("@FK_TestSeries", lvi.Key);
            var results = q.Run();
            q.Close();

            // With zero or several top-level rows the target is ambiguous, so nothing is edited.
            if (results.Rows.Count != 1)
                return;

            // The as-cast turns a DBNull comment into null, so the dialog opens empty instead of
            // throwing.
            var formComments = new GetComment(GetComment.EButtonStyle.eOKCancel, Polygraphs.PolygraphsLocalization.s_EditCommentsTitle, Polygraphs.PolygraphsLocalization.s_EditComments, results.Rows[0]["Comments"] as string, null);
            if (formComments.ShowDialog(this) == DialogResult.Cancel)
                return;

            theQuery = "UPDATE testresults SET Comments=@Comments WHERE PK_Index=@PK_Index";
            var nq = new NonQuery(mConnMgr, theQuery);
            nq.AddInputParameter("@Comments", formComments.Comment);
            // The key comes from the row just read, so the update hits exactly the row whose
            // comment was shown.
            nq.AddInputParameter("@PK_Index", results.Rows[0]["PK_Index"]);
            nq.Run();
            nq.Close();
        }

        private void mi_PolyNotePad_Click(object sender, EventArgs e)
        {
            this.DoNotePad();
        }

        /// <summary>
        /// Opens the notepad for the selected test series if there is one; otherwise for the
        /// selected scheduled polygraph, under its own owner kind. With neither selected it does
        /// nothing.
        /// </summary>
        private void DoNotePad()
        {
            var lvi = this.SelectedTestItem;
            if (lvi != null)
            {
                NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.ePolygraph, lvi.Key, Notes.EPerms.eFullControl, true);
                return;
            }

            var spoly = SelectedScheduledPoly;
            if (spoly != null)
            {
                NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eSchPolygraph, spoly.Key, Notes.EPerms.eFullControl, true);
                return;
            }
        }

        private void defineExportsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var f = new EditTestExports(mConnMgr, PrimaryKey.EOwner.ePolygraph);
            f.ShowDialog(this);
        }

        private void exportTestsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tests.RunTestExport(mConnMgr, PrimaryKey.EOwner.ePolygraph);
        }

        /// <summary>
        /// Records that the user changed the day-only option, then reloads the tests for mCurDate.
        /// </summary>
        private void cb_SelDateOnly_Click(object sender, EventArgs e)
        {
            mUserSetSelDayOnly = true;
            ShowTests(mCurDate, true);
        }

        private void c_Inactive_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A selected scheduled polygraph wins over a selected test. Rescheduled entries cannot be
        /// edited. A change is saved through ScheduleOnePolygraph.DoSave for a scheduled entry, and
        /// through a testseries UPDATE for a test. Either way, non-empty text is also recorded as a
        /// normal-priority note on the owner.
        /// </summary>
        private void b_OfficeNotes_Click(object sender, EventArgs e)
        {
            if (this.SelectedScheduledPoly != null)
            {
                var ssPoly = this.SelectedScheduledPoly;
                if (ssPoly.CurStatus == Tests.ESchPolyStatus.eRescheduled)
                    return;

                var formComments = new GetComment(GetComment.EButtonStyle.eOKCancel, Polygraphs.PolygraphsLocalization.s_OfficeNotesTitle, Polygraphs.PolygraphsLocalization.s_OfficeNotesSch, ssPoly.Comments, null);
                if (formComments.ShowDialog(this) == DialogResult.Cancel)
                    return;

                // A plain == treats null and "" as different, so the IsNullOrEmpty clause catches
                // that case. For example, stored null and a returned "" count as unchanged, and
                // nothing is saved or noted.
                if ((ssPoly.Comments == formComments.Comment) || (String.IsNullOrEmpty(ssPoly.Comments) && String.IsNullOrEmpty(formComments.Comment)))
                    return; // don't change anything

                ssPoly.Comments = formComments.Comment;

                // The object is saved before the note is created, so the note always follows a
                // stored change.
                ScheduleOnePolygraph.DoSave(mConnMgr, ssPoly);

                // Clearing the notes saves the empty value but adds no note.
                if (ssPoly.Comments.Length > 0)
                    Notes.CreateNote(mConnMgr, ssPoly.Comments, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.eSchPolygraph, ssPoly.Key);

                // Refreshes the on-screen entry from the updated object after the save.
                ssPoly.UpdateItems(mALFlags, mConnMgr);
                return;
            }

            if (this.SelectedTestItem != null)
            {
                var lvi = this.SelectedTestItem;

                // Same flow as for a scheduled entry, but reads and writes OfficeComments on the
                // test series.
                var formComments = new GetComment(GetComment.EButtonStyle.eOKCancel, Polygraphs.PolygraphsLocalization.s_OfficeNotesTitle, Polygraphs.PolygraphsLocalization.s_OfficeNotes, lvi.OfficeComments, null);
                if (formComments.ShowDialog(this) == DialogResult.Cancel)
                    return;

                if ((lvi.OfficeComments == formComments.Comment) || (String.IsNullOrEmpty(lvi.OfficeComments) && String.IsNullOrEmpty(formComments.Comment)))
                    return; // don't change anything

                lvi.OfficeComments = formComments.Comment;

                // Here the note is created before the testseries row is updated, which is the
                // opposite order from the scheduled branch.
                if (lvi.OfficeComments.Length > 0)
                    Notes.CreateNote(mConnMgr, lvi.OfficeComments, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.ePolygraph, lvi.Key);

                // PrimaryKey.WhereClause supplies the key condition, and its parameters are bound
                // by lvi.Key.AddWhereParms below.
                var theQuery = "UPDATE testseries SET OfficeComments=@OfficeComments WHERE " + PrimaryKey.WhereClause;
                var nq = new NonQuery(mConnMgr, theQuery);
                nq.AddInputParameter("@OfficeComments", formComments.Comment);
                lvi.Key.AddWhereParms(nq);
                nq.Run();
                nq.Close();

                lvi.UpdateItems(mALFlags, mConnMgr);
            }
        }

        private void mi_ReviewPreTest_Click(object sender, EventArgs e)
        {
            this.DoPretest();
        }

        private void mi_ReviewExam_Click(object sender, EventArgs e)
        {
            this.DoExam();
        }

        private void mi_ReviewPostTest_Click(object sender, EventArgs e)
        {
            this.DoPosttest();
        }

        private void mi_ReviewFinalize_Click(object sender, EventArgs e)
        {
            this.DoFinalize();
        }

        /// <summary>
        /// Rebuilds the language submenu from CLang.GetLanguages. Clearing first keeps repeated
        /// loads from duplicating entries.
        /// </summary>
        private void LoadLanguages()
        {
            var li = CLang.GetLanguages(mConnMgr);

            this.setLanguageToolStripMenuItem.DropDownItems.Clear();
            foreach (var lang in li)
            {
                // Each item's lambda captures its own lang from the loop and passes it to
                // SetLanguage.
                NORDADEXMenuItem<CLang> ni = new NORDADEXMenuItem<CLang>(null, lang.Name, (s, e) =>
                {
                    this.SetLanguage(lang);
                });
                this.setLanguageToolStripMenuItem.DropDownItems.Add(ni);
            }
        }

        private void mi_SetEnglish_Click(object sender, EventArgs e)
        {
        }

        private void mi_SetSpanish_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Applies the chosen language to the selected scheduled polygraph if there is one,
        /// otherwise to the selected test. With neither selected it does nothing.
        /// </summary>
        private void SetLanguage(CLang inLang)
        {
            if (this.SelectedScheduledPoly != null)
            {
                // set the language
                this.SelectedScheduledPoly.Language = inLang;
                // The display is refreshed before DoSave, so the list shows the new language even
                // if the save step fails.
                this.SelectedScheduledPoly.UpdateItems(mALFlags, mConnMgr);

                ScheduleOnePolygraph.DoSave(mConnMgr, this.SelectedScheduledPoly);

                return;
            }

            if (this.SelectedTestItem != null)
            {
                this.SelectedTestItem.Language = inLang;
                this.SelectedTestItem.UpdateItems(mALFlags, mConnMgr);

                // The test branch stores the numeric Lang value of the CLang in testseries.Lang.
                var theQuery = "UPDATE testseries SET Lang=@Lang WHERE PK_Index=@PK_Index";

                var nq = new NonQuery(this.mConnMgr, theQuery);
                nq.AddInputParameter("@Lang", (int)inLang.Lang);
                nq.AddInputParameter("@PK_Index", this.SelectedTestItem.Key);
                nq.Run();
                nq.Close();

            }

        }

        /// <summary>
        /// Builds a settings file database under My Documents\WalkAbout. It holds a walkabout
        /// key/value table plus copies of reference tables. With a user key it also writes
        /// DBVersion, UserKey and UserName rows and copies only that user's settings. Without one
        /// it copies all settings. Cancelling the save dialog leaves the folder created but writes
        /// no file.
        /// </summary>
        private void CreateSettingsDB(PrimaryKey inUserKey, string inUserName)
        {
            // The folder is created before the dialog so the InitialDirectory set below exists.
            var path = String.Format("{0}\\WalkAbout\\", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            var dir = new System.IO.DirectoryInfo(path);
            if (!dir.Exists)
                dir.Create();

            sfd_Offline.FileName = "HQ Settings";
            sfd_Offline.InitialDirectory = String.Format("{0}\\WalkAbout", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            // FilterIndex is 1-based in WinForms, so 3 selects the third filter of sfd_Offline.
            // The export uses 1.
            sfd_Offline.FilterIndex = 3;
            if (sfd_Offline.ShowDialog(this) == DialogResult.Cancel)
                return;

            path = sfd_Offline.FileName;

            FloatingMessageBox fmsg = new FloatingMessageBox("Create Settings Database", "The database is being created. Please wait.");
            fmsg.Show(this);

            // Opened with true here and in the export; the import opens its file with false.
            DBPackager p = new DBPackager(mConnMgr, path, true);

            p.CreateTable("walkabout", false);
            p.AddField("walkabout", "Setting", "TEXT");
            p.AddField("walkabout", "Value", "TEXT");

            if (inUserKey != null)
            {
                // MySQL-style INSERT ... SET. The same NonQuery is reused with Reset and the same
                // text to write three key/value rows.
                var theQuery = "INSERT INTO walkabout SET Setting=@Setting, Value=@Value";
                var nq = new NonQuery(p.FileConnMgr, theQuery);
                nq.AddInputParameter("@Setting", "DBVersion");
                nq.AddInputParameter("@Value", "1");
                nq.Run();
                nq.Reset(theQuery);
                nq.AddInputParameter("@Setting", "UserKey");
                // The user key is stored as the text of its Index, because the Value column is
                // TEXT.
                nq.AddInputParameter("@Value", inUserKey.Index.ToString());
                nq.Run();
                nq.Reset(theQuery);
                nq.AddInputParameter("@Setting", "UserName");
                nq.AddInputParameter("@Value", inUserName);
                nq.Run();
                nq.Close();
            }

            // we will need these three common tables for conversions
            p.CreateTable("hq", true);
            // users and divisions are created from an explicit column list rather than the
            // true/false form used for the other tables.
            p.CreateTable("users", new string[] { "FullName", "FK_Divisions", "Active" });
            p.CopyTable("users", false);

            p.CreateTable("testexaminers", true);
            p.CopyTable("testexaminers", false);

            if (inUserKey != null)
            {
                // restrict the user only have their own settings
                p.CreateTable("settings", inUserKey, "FK_Users");
            }
            else
            {
                // With no user key, every settings row is copied.
                p.CreateTable("settings", true);
                p.CopyTable("settings", false);
            }

            p.CreateTable("race", true);
            p.CopyTable("race", false);

            p.CreateTable("addresstypes", true);
            p.CopyTable("addresstypes", false);

            p.CreateTable("phonenumtypes", true);
            p.CopyTable("phonenumtypes", false);

            p.CreateTable("emailtypes", true);
            p.CopyTable("emailtypes", false);

            p.CreateTable("licensetypes", true);
            p.CopyTable("licensetypes", false);

            // doctypes uses the key-and-field form with Category and a key built from index 1.
            p.CreateTable("doctypes", new PrimaryKey(1, PrimaryKey.EOwner.eUnknown), "Category");
            p.CreateTable("divisions", new string[] { "Name", "CorpHQ", "Active", "FK_Timezones", "TimeZoneID", "Subcontractor", "PSBLicense", "CompanyName", "EIN" });


            // copy the divisions the user has access to
            foreach (var division in mConnMgr.GetAllDivisionsForCurrentUser())
            {
                p.CopyRecord("divisions", division, "PK_Index");
            }

            fmsg.Close();
        }

        /// <summary>
        /// Copies question-related rows for a test and, recursively, every level of its SubTests.
        /// For each question with a key, it copies the testanswers rows whose FK_TestQuestions
        /// matches. It also copies the translations rows for the question with Owner 41, and for
        /// each answer with Owner 42. Tests whose Questions is null add nothing here, which is why
        /// the export loads questions first.
        /// </summary>
        private void ExportQuestions(DBPackager p, PolygraphDetail.TestItem test)
        {
            if (test.Questions != null)
            {
                foreach (PolygraphDetail.IQuestion iq in test.Questions)
                {
                    var key = iq.QuestionKey;
                    if (key != null)
                    {
                        p.CopyRecord("testanswers", key, "FK_TestQuestions");
                        p.CopyRecord("translations", key, "OwnerKey", 41, "Owner");

                        if (iq.Answers != null)
                        {
                            foreach (PolygraphDetail.Answer ans in iq.Answers)
                            {
                                p.CopyRecord("translations", ans.Key, "OwnerKey", 42, "Owner");
                            }
                        }
                    }
                }
            }

            if (test.SubTests != null)
            {
                foreach (var subTest in test.SubTests)
                {
                    ExportQuestions(p, subTest);
                }
            }

        }

        private void mi_OfflineExport_Click(object sender, EventArgs e)
        {
            this.DoExport();
        }

        /// <summary>
        /// Exports the selected test to an .hqpea file and marks it offline. Tests that are already
        /// offline are ignored. The dialogs come first, so cancelling any of them changes nothing.
        /// </summary>
        private void DoExport()
        {
            if (this.SelectedTestItem == null)
                return;

            var lvi = this.SelectedTestItem;

            if (lvi.Status.HasFlag(Tests.ELockStatus.eOffline))
                return;

            // Button2 makes No the default, so pressing Enter leaves documents out.
            var res = MessageBox.Show(this, "Do you want to include the documents in the exported file?  This may make the file very large and the archive will not be stored in the person's documents.", "Export Documents", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (res == DialogResult.Cancel)
                return;

            bool copyDocs = (res == DialogResult.Yes);

            // Suggests "Last, First.hqpea" from the trimmed names.
            sfd_Offline.FileName = String.Format("{0}, {1}.hqpea", lvi.LastName.Trim(), lvi.FirstName.Trim());
            sfd_Offline.FilterIndex = 1;
            if (sfd_Offline.ShowDialog(this) == DialogResult.Cancel)
                return;

            // Questions are loaded here on the UI thread, before the task starts, so
            // ExportQuestions in the worker finds them.
            this.LoadQuestions(lvi, false);

            FloatingMessageBox fmsg = new FloatingMessageBox("Exporting Test", "The test is being exported. Please wait.");
            fmsg.Show(this);

            var settings = new OfflineExportSettings();
            settings.copyDocs = copyDocs;
            settings.lvi = lvi;

            var tf = new TaskFactory();
            var exportAction = new Action<object>(this.DoExport);
            // The settings object is the only channel between this thread and the worker. It
            // carries copyDocs and lvi in, and status and resultMsg out.
            var t = tf.StartNew(exportAction, settings);

            // Wait blocks the UI thread, but wakes at least once a second, or sooner when the task
            // ends, to copy a changed statusMsg into the floating box. statusChanged is cleared
            // after each display so each change is shown once.
            while (!t.IsCompleted)
            {
                t.Wait(1000);
                if (settings.statusChanged)
                {
                    fmsg.SetMessage(String.Format("The test is being exported. Please wait. ({0})", settings.statusMsg));
                    settings.statusChanged = false;
                }
            }

            // OR-ing in eOffline keeps any other lock flags already set, and the full flag value
            // is written to Locked.
            lvi.Status = lvi.Status | Tests.ELockStatus.eOffline;
            lvi.UpdateItems(mALFlags, mConnMgr);

            var q = "UPDATE testseries SET Locked=@Locked WHERE " + PrimaryKey.WhereClause;
            var nq = new NonQuery(mConnMgr, q);
            lvi.Key.AddWhereParms(nq);
            nq.AddInputParameter("@Locked", (int)lvi.Status);
            nq.Run();
            nq.Close();

            fmsg.Close();

            MessageBox.Show(this, settings.resultMsg, "Export Complete");
        }

        /// <summary>
        /// Background part of the export. It reads the target path from sfd_Offline, which was set
        /// before the task started. It fills the file in stages, updating settings.Status for the
        /// UI, and leaves the final message in settings.resultMsg.
        /// </summary>
        private void DoExport(object o)
        {
            var settings = (OfflineExportSettings)o;
            var lvi = settings.lvi;
            bool copyDocs = settings.copyDocs;

            DBPackager p = new DBPackager(this.mConnMgr, this.sfd_Offline.FileName, true);

            // The control table is written first. It holds the test series key, the check code and
            // format version 1, which ValidateImport requires exactly.
            settings.Status = "control";
            {
                p.CreateTable("hqcontrol", false);
                p.AddField("hqcontrol", "FK_TestSeries", "INTEGER");
                p.AddField("hqcontrol", "CheckCode", "INTEGER");
                p.AddField("hqcontrol", "Version", "INTEGER");
                p.AddField("hqcontrol", "ImportDate", "DATETIME");

                var rand = new Random();
                // Random.Next returns a non-negative int. The same value goes into the file and
                // the main testseries row, and the import compares the two.
                int cc = rand.Next();

                var q = "INSERT INTO hqcontrol SET FK_TestSeries=@FK_TestSeries, CheckCode=@CheckCode, Version=@Version";
                var nq = new NonQuery(p.FileConnMgr, q);
                nq.AddInputParameter("@FK_TestSeries", lvi.Key);
                nq.AddInputParameter("@CheckCode", cc);
                nq.AddInputParameter("@Version", 1);
                nq.Run();
                nq.Close();

                q = "UPDATE testseries SET CheckCode=@CheckCode WHERE " + PrimaryKey.WhereClause;
                nq = new NonQuery(mConnMgr, q);
                lvi.Key.AddWhereParms(nq);
                nq.AddInputParameter("@CheckCode", cc);
                nq.Run();
                nq.Close();
            }

            settings.Status = "person data";

            // Person tables are filtered by the employee key: employees by PK_Index, and related
            // tables by FK_Employees.
            p.CreateTable("employees", lvi.EmployeeKey, "PK_Index");
            p.CreateTable("empaliases", lvi.EmployeeKey, "FK_Employees");
            p.CreateTable("empphotos", lvi.EmployeeKey, "FK_Employees");
            p.CreateTable("addresses", lvi.EmployeeKey, "FK_Employees");
            p.CreateTable("phonenums", lvi.EmployeeKey, "FK_Employees");
            p.CreateTable("emails", lvi.EmployeeKey, "FK_Employees");
            p.CreateTable("testcodes", lvi.EmployeeKey, "FK_Employees");
            p.CreateTable("licenses", lvi.EmployeeKey, "FK_Employees");

            settings.Status = "client data";

            // Client tables are filtered by the client key, and sites by the location key. The two
            // contact tables use the true form instead.
            p.CreateTable("clients", lvi.ClientKey, "PK_Index");
            p.CreateTable("contracts", lvi.ClientKey, "FK_Clients");
            p.CreateTable("sites", lvi.LocationKey, "PK_Index");
            p.CreateTable("gm_contacts", true);
            p.CreateTable("contacts", true);

            settings.Status = "bookkeeping";

            // Notes are taken where OwnerKey is the employee key and Owner is 1.
            p.CreateTable("notes", lvi.EmployeeKey, "OwnerKey", 1, "Owner");
            p.CreateTable("history", lvi.EmployeeKey, "FK_Employees");

            settings.Status = "exam data";

            p.CreateTable("testdeps", lvi.TestTypeKey, "MainTest");
            p.CreateTable("testtypes", lvi.TestTypeKey, "PK_Index");
            p.CreateTable("testtypesdef", true);
            p.CopyTable("testtypesdef", false);
            p.CreateTable("testquestiondeps", true);
            p.CreateTable("testseries", lvi.Key, "PK_Index"); // this table drives the loading of test. if it isn't here, nothing else comes over
            p.CreateTable("testresponses", lvi.Key, "FK_TestSeries");
            p.CreateTable("testresults", lvi.Key, "FK_TestSeries");
            p.CreateTable("testlog", true); // history... 
            p.CreateTable("testhistory", lvi.EmployeeKey, "FK_Employees");
            // testfringe is filtered by the result key rather than the test series key.
            p.CreateTable("testfringe", lvi.ResultKey, "FK_TestResults");
            p.CreateTable("testfringedefs", true);
            p.CreateTable("translations", true);
            p.CopyRecord("translations", null, "OwnerKey", 0, "Owner"); // generic translations
            p.CreateTable("sch_polygraph", lvi.Key, "FK_TestSeries"); // agenda... 

            settings.Status = "questions";

            // These three tables are keyed by the main test type. Sub-test types are appended
            // below.
            p.CreateTable("testquestions", lvi.TestTypeKey, "FK_TestTypes"); // questions - will be needed for retest
            p.CreateTable("testanswers", lvi.TestTypeKey, "FK_TestTypes"); // answers - will be needed for retest
            p.CreateTable("testfringetypes", lvi.TestTypeKey, "FK_TestTypes"); // fringe types - will be needed

            // map in all the needed test types
            if (lvi.SubTests != null)
            {
                foreach (var subTest in lvi.SubTests)
                {
                    p.CopyRecord("testdeps", subTest.TestTypeKey, "MainTest");
                    p.CopyRecord("testtypes", subTest.TestTypeKey, "PK_Index");
                    p.CopyRecord("testquestions", subTest.TestTypeKey, "FK_TestTypes");
                    p.CopyRecord("testanswers", subTest.TestTypeKey, "FK_TestTypes");
                }
            }


            ExportQuestions(p, lvi);

            settings.Status = "documents";

            // The documents table is created even when no document rows are copied into it.
            p.CreateTable("documents", true);

            if (copyDocs)
            {
                p.CopyRecord("documents", lvi.EmployeeKey, "OwnerKey", 1, "Owner");
            }

            settings.Status = "done";

            // History and log entries are written here. The offline flag itself is set on the UI
            // thread after the task completes.
            Employee.AddHistoryEntry(lvi.EmployeeKey, this.mConnMgr, Employee.EEvents.eTestExported, "Exported polygraph test", lvi.TestName);
            Tests.Log(this.mConnMgr, Tests.ETestLogging.eExported, lvi.Key);

            var s = copyDocs ? "The test has been exported and marked offline.  This file may now be sent to the examiner - it was NOT saved to the person's documents in HQ." : "The test has been exported and marked offline.  This file may now be sent to the examiner or the examiner can access it within HQ.";
            // When documents were not embedded, the archive is also saved to the person's
            // documents. If that save throws, the message switches to say it was not saved.
            if (copyDocs == false)
            {
                try
                {
                    p.SaveFileToDocuments(PrimaryKey.EOwner.eEmployee, lvi.EmployeeKey, "Offline test", new PrimaryKey(26, PrimaryKey.EOwner.eUnknown));
                }
                catch
                {
                    s = "The test has been exported and marked offline.  This file may now be sent to the examiner - it was NOT saved to the person's documents in HQ.";
                }
            }

            settings.resultMsg = s;
        }

        /// <summary>
        /// Cancels offline status for an offline test after a confirmation that defaults to No.
        /// Only the eOffline bit is cleared.
        /// </summary>
        private void mi_OfflineCancel_Click(object sender, EventArgs e)
        {
            if (this.SelectedTestItem == null)
                return;

            var lvi = this.SelectedTestItem;

            if (!lvi.Status.HasFlag(Tests.ELockStatus.eOffline))
                return;

            var res = MessageBox.Show(this, "Are you sure that you want to cancel the offline status for this exam?  All results recorded in the offline archive will be lost.", "Cancel Offline?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (res == DialogResult.No)
                return;

            lvi.Status &= ~Tests.ELockStatus.eOffline;
            lvi.UpdateItems(mALFlags, mConnMgr);

            var q = "UPDATE testseries SET Locked=@Locked, CheckCode=@CheckCode WHERE " + PrimaryKey.WhereClause;
            var nq = new NonQuery(mConnMgr, q);
            lvi.Key.AddWhereParms(nq);
            nq.AddInputParameter("@Locked", (int)lvi.Status);
            // Nulling CheckCode means the stored code no longer equals the one in any exported
            // file. Because the import requires eOffline, that file is ignored anyway until the
            // test is exported again.
            nq.AddInputParameter("@CheckCode", null);
            nq.Run();
            nq.Close();

            Employee.AddHistoryEntry(lvi.EmployeeKey, this.mConnMgr, Employee.EEvents.eTestCancelledExport, "Cancelled offline status for polygraph test", lvi.TestName);
            Tests.Log(this.mConnMgr, Tests.ETestLogging.eCanceledExport, lvi.Key);
        }

        /// <summary>
        /// Checks that the opened file belongs to the selected exam. There must be exactly one
        /// hqcontrol row, Version must be 1, FK_TestSeries must equal the selected key, and the
        /// check code must equal the main database's. The first three failures, and any exception,
        /// show an OK-only error and return false. A check-code mismatch asks Yes/No, defaulting to
        /// No, and returns true only on Yes.
        /// </summary>
        private bool ValidateImport(PolygraphDetail.TestItem lvi, DBPackager p)
        {
            string resultMsg = null;
            bool canOverride = false;

            try
            {
                string theQuery = "SELECT FK_TestSeries, CheckCode, Version FROM hqcontrol";
                var q = new Query(p.FileConnMgr, theQuery, "hqcontrol");
                var dt = q.Run();
                q.Close();

                if (dt.Rows.Count != 1)
                    resultMsg = "This file does not appear to be a valid polygraph exam archive.";

                if (resultMsg == null)
                {
                    var dr = dt.Rows[0];
                    var fkTestSeries = new PrimaryKey(dr, "FK_TestSeries", PrimaryKey.EOwner.eUnknown);
                    // Values are unboxed to Int64 and then narrowed. A boxed value of any other
                    // type would throw, and the catch below would report it as a load error.
                    var checkCode = (int)(Int64)dr["CheckCode"];

                    if ((int)(Int64)dr["Version"] != 1)
                        resultMsg = "This file format is not supported by this version of HQ.  You may need to upgrade HQ to import this exam.";
                    else if (fkTestSeries != lvi.Key)
                        resultMsg = "This file is for a different exam than the one selected.  Please select the correct exam and try again.";
                    else if (Query.QuickQuery(this.mConnMgr, lvi.Key, "testseries", "CheckCode", -1) != checkCode)
                    {
                        resultMsg = "This file does not match the current exported version of this exam and should not be imported. Do you want to import the test anyway?";
                        canOverride = true;
                    }
                }
            }
            catch (Exception ex)
            {
                resultMsg = "An error occurred while loading the file:  " + ex.Message;
            }

            if (resultMsg == null)
                return true;

            if (canOverride)
            {
                if (MessageBox.Show(this, resultMsg, "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    return true;
            }
            else
            {
                MessageBox.Show(this, resultMsg, "Error");
            }

            return false;
        }

        /// <summary>
        /// Imports an offline archive back into the selected offline test. Tables are merged in
        /// dependency order, so each table's foreign keys can be remapped with the record maps of
        /// tables imported before it. fieldMaps grows as it goes, so later tables are remapped by
        /// every earlier map.
        /// </summary>
        private void mi_OfflineImport_Click(object sender, EventArgs e)
        {
            if (this.SelectedTestItem == null)
                return;

            var lvi = this.SelectedTestItem;

            if (!lvi.Status.HasFlag(Tests.ELockStatus.eOffline))
                return;

            ofd_Offline.InitialDirectory = String.Format("{0}\\WalkAbout", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            ofd_Offline.FileName = String.Format("{0}, {1}", lvi.LastName.Trim(), lvi.FirstName.Trim());
            if (ofd_Offline.ShowDialog(this) == DialogResult.Cancel)
                return;

            FloatingMessageBox fmsg = new FloatingMessageBox("Importing Test", "The test is being imported. Please wait.");
            fmsg.Show(this);

            // Cached questions are dropped before the merge so they are not reused after the
            // import changes them.
            lvi.UnloadQuestions();

            var fieldMaps = new List<DBPackager.FieldMap>();
            var transMaps = new List<DBPackager.FieldMap>();

            DBPackager p = new DBPackager(this.mConnMgr, this.ofd_Offline.FileName, false);

            // The progress box is already showing, so it must be closed on this early return.
            if (!this.ValidateImport(lvi, p))
            {
                fmsg.Close();
                return;
            }

            var fmEmployee = new DBPackager.FieldMap();
            fmEmployee.FieldName = "FK_Employees";
            fieldMaps.Add(fmEmployee);
            // employees is imported with no maps. The records it returns become the FK_Employees
            // map for every table after it.
            fmEmployee.Records = p.ImportChanges("employees", null, true);
            p.ImportChanges("empaliases", fieldMaps, true);
            p.ImportChanges("empphotos", fieldMaps, true);

            p.ImportChanges("addresses", fieldMaps, true);
            p.ImportChanges("phonenums", fieldMaps, true);
            p.ImportChanges("emails", fieldMaps, true);
            p.ImportChanges("licenses", fieldMaps, true);

            // notes point to their owner through OwnerKey rather than FK_Employees, so they use a
            // separate map list that reuses the employee records under that field name.
            var fmNotes = new DBPackager.FieldMap();
            fmNotes.FieldName = "OwnerKey";
            transMaps.Add(fmNotes);
            fmNotes.Records = fmEmployee.Records;
            p.ImportChanges("notes", transMaps, true);

            p.ImportChanges("history", fieldMaps, true);

            var fmTest = new DBPackager.FieldMap();
            fmTest.FieldName = "FK_TestSeries";
            fieldMaps.Add(fmTest);
            fmTest.Records = p.ImportChanges("testseries", fieldMaps, true);
            

            var fmResults = new DBPackager.FieldMap();
            fmResults.FieldName = "ParentTest";
            fieldMaps.Add(fmResults);
            // SelfRefencing is set only for testresults, whose ParentTest values point at other
            // testresults rows. The same map is then renamed FK_TestResults so testfringe is
            // remapped by it.
            fmResults.SelfRefencing = true;
            fmResults.Records = p.ImportChanges("testresults", fieldMaps, true);
            fmResults.SelfRefencing = false;
            fmResults.FieldName = "FK_TestResults";

            var fmQuestions = new DBPackager.FieldMap();
            fmQuestions.FieldName = "FK_TestQuestions";
            fieldMaps.Add(fmQuestions);
            fmQuestions.Records = p.ImportChanges("testquestions", fieldMaps, true);

            var fmAnswers = new DBPackager.FieldMap();
            fmAnswers.FieldName = "FK_TestAnswers";
            fieldMaps.Add(fmAnswers);
            p.ImportChanges("testanswers", fieldMaps, true);

            p.ImportChanges("testresponses", fieldMaps, true);
            p.ImportChanges("testlog", fieldMaps, true);
            p.ImportChanges("testhistory", fieldMaps, true);
            p.ImportChanges("testfringe", fieldMaps, true);

            transMaps.Clear();
            fmNotes = new DBPackager.FieldMap();
            fmNotes.FieldName = "OwnerKey";
            transMaps.Add(fmNotes);
            fmNotes.Records = fmQuestions.Records;
            p.ImportChanges("translations", fieldMaps, true);

            transMaps.Clear();
            fmNotes = new DBPackager.FieldMap();
            fmNotes.FieldName = "OwnerKey";
            transMaps.Add(fmNotes);
            fmNotes.Records = fmEmployee.Records;

            // documents are also owned through OwnerKey, remapped by the employee records.
            p.ImportChanges("documents", transMaps, true);

            var rand = new Random();
            // A new code is written to the file's hqcontrol, the file's testseries and the main
            // testseries. The archive and the database then still agree with each other, but not
            // with any older copy of the file.
            int cc = rand.Next();

            var q = "UPDATE hqcontrol SET CheckCode=@CheckCode, ImportDate=@ImportDate";
            var nq = new NonQuery(p.FileConnMgr, q);
            nq.AddInputParameter("@CheckCode", cc);
            nq.AddInputParameter("@ImportDate", DateTime.Now);
            nq.Run();
            nq.Close();

            q = "UPDATE testseries SET CheckCode=@CheckCode WHERE " + PrimaryKey.WhereClause;
            nq = new NonQuery(p.FileConnMgr, q, false);
            lvi.Key.AddWhereParms(nq);
            nq.AddInputParameter("@CheckCode", cc);
            nq.Run();
            nq.Close();

            q = "UPDATE testseries SET CheckCode=@CheckCode WHERE " + PrimaryKey.WhereClause;
            nq = new NonQuery(mConnMgr, q, false);
            lvi.Key.AddWhereParms(nq);
            nq.AddInputParameter("@CheckCode", cc);
            nq.Run();
            nq.Close();

            // Locked is re-read from the main database, because the imported testseries row may
            // have changed it. If no row comes back, the status in memory is kept.
            q = "SELECT Locked FROM testseries WHERE " + PrimaryKey.WhereClause;
            var selq = new Query(mConnMgr, q, "testseries");
            lvi.Key.AddWhereParms(selq);
            var dt = selq.Run();
            selq.Close();

            if (dt.Rows.Count > 0)
                lvi.Status = (Tests.ELockStatus)(int)(Int64)dt.Rows[0]["Locked"];
            lvi.UpdateItems(mALFlags, this.mConnMgr);

            Employee.AddHistoryEntry(lvi.EmployeeKey, this.mConnMgr, Employee.EEvents.eTestImported, "Imported polygraph test", lvi.TestName);
            Tests.Log(this.mConnMgr, Tests.ETestLogging.eImported, lvi.Key);

            fmsg.Close();
            String s = String.Format("The test for {0} {1} has been imported.", lvi.FirstName, lvi.LastName);

            MessageBox.Show(this, s, "Import Complete");
        }

        /// <summary>
        /// Passes the signed-in user's key and name, so the settings file gets the user rows and
        /// only that user's settings whenever UserKey is not null.
        /// </summary>
        private void mi_CreateOfflineSettingsDB_Click(object sender, EventArgs e)
        {
            this.CreateSettingsDB(mConnMgr.UserKey, mConnMgr.UserName);
        }
    }
}
