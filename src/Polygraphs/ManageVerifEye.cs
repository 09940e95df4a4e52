/*
 * Shows exam templates from VEExamTemplate.Get beside HQ test types, matches them by external test
 * ID, and lets the user link a pair with Set ID, which writes to testtypes or verifeye_langmap.
 * LoadData must be awaited after construction; it resets every list and loaded flag, loads both
 * exam lists concurrently and then matches them. The People, Queued Tests and Completed Tests tabs
 * load lazily on first selection, guarded by the m*Loaded flags, and completed tests arrive in
 * pages. The database combo switches the suffix passed to VerifEyeSupport and reruns LoadData, so
 * every tab reloads from the other database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ.Polygraphs
{
    using static VerifEyeSupport;

    public partial class ManageVerifEye : Form
    {
        /// <summary>
        /// Rows fetched per completed-test page; a page that comes back full (25 rows) enables
        /// More..., and a shorter one disables it.
        /// </summary>
        private const int kCTestsPageSize = 25;

        private ConnMgr mConnMgr;
        /// <summary>
        /// Loaded flags are cleared by LoadData and set only after a load that returned rows, so an
        /// empty result is queried again on the next visit to that tab.
        /// </summary>
        private bool mPeopleLoaded;
        private bool mTestsLoaded;
        private bool mCTestsLoaded;
        /// <summary>
        /// True when the stored suffix is empty; it decides the combo index, the window title and
        /// which suffix the combo handler writes.
        /// </summary>
        private bool mIsProduction;
        /// <summary>
        /// One-based number of the next completed-test page; LoadCompletedTests post-increments it
        /// on every fetch, including one that returns nothing.
        /// </summary>
        private int mCTestsPage = 1;

        public ManageVerifEye(ConnMgr inConnMgr)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;

            // Sorter objects are built around their list views and not kept in fields; the queued
            // and completed lists combine a date sorter on column 0 with a string sorter on column
            // 1.
            new StringSorter(lv_VEExams, 0);
            new StringSorter(lv_HQExams, 0);
            new StringSorter(lv_People, 0);
            new MultiSorter(lv_Tests, 0, new DateSorter(0), 1, new StringSorter());

            // Completed tests use a reversed date sorter, unlike the queued list.
            DateSorter cSorter = new DateSorter(0);
            cSorter.Reverse = true;
            new MultiSorter(lv_CTests, 0, cSorter, 1, new StringSorter());
        }

        /// <summary>
        /// Assigning cb_Database.SelectedIndex here raises cb_Database_SelectedIndexChanged, which
        /// returns at once because mIsProduction already matches the chosen index; this keeps the
        /// two methods from calling each other.
        /// </summary>
        public async Task LoadData()
        {
            string suffix = await VerifEyeSupport.Suffix(mConnMgr);
            mIsProduction = (suffix == "");
            cb_Database.SelectedIndex = (mIsProduction ? 0 : 1);
            Text = "Manage VerifEye - " + (mIsProduction ? "Production" : "Development");

            lv_CTests.Items.Clear();
            lv_VEExams.Items.Clear();
            lv_HQExams.Items.Clear();
            lv_People.Items.Clear();
            lv_Tests.Items.Clear();

            b_MoreCTests.Enabled = false;
            mCTestsPage = 1;
            mCTestsLoaded = false;
            mTestsLoaded = false;
            mPeopleLoaded = false;

            // Both loads start before either is awaited so they overlap; under the WinForms
            // synchronization context their continuations still add items on the UI thread.
            Task t1 = LoadVerifEyeExams();
            Task t2 = LoadHQVerifEyeExams();
            await Task.WhenAll(t1, t2);

            // Matching runs only after both lists are complete, because it reads rows from each.
            MatchExamsByID();
        }

        /// <summary>
        /// Column 2 of each HQ row holds its external test ID and column 1 of each template row its
        /// templateId. An empty ID colours the row (Salmon for a base row, LightPink for a language
        /// row); otherwise each template with an equal ID copies its name into column 1 and its
        /// data into Template. Example: HQ ID "abc" and a template row ("Exam A", "abc") gives HQ
        /// column 1 "Exam A". The inner loop has no break, so with duplicate IDs the last match
        /// wins.
        /// </summary>
        private void MatchExamsByID()
        {
            foreach (HQExam hq in lv_HQExams.Items)
            {
                string hqExternalID = hq.SubItems[2].Text;
                if (hqExternalID == "")
                {
                    hq.BackColor = (hq.IsBaseEntry ? Color.Salmon : Color.LightPink);
                }
                else
                {
                    foreach (PKListItem<VEExamTemplate> ve in lv_VEExams.Items)
                    {
                        if (hqExternalID == ve.SubItems[1].Text)
                        {
                            hq.SubItems[1].Text = ve.SubItems[0].Text;
                            hq.Template = ve.Data;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaves lv_VEExams empty when the call returns null or no templates; each row keeps its
        /// template in Data for matching and for Set ID.
        /// </summary>
        protected async Task LoadVerifEyeExams()
        {
            List<VEExamTemplate> templates = await VEExamTemplate.Get(mConnMgr);
            if ((templates == null) || (templates.Count == 0))
            {
                return;
            }

            foreach (var t in templates)
            {
                string[] items = new string[] { t.examName, t.templateId };
                var i = new PKListItem<VEExamTemplate>((PrimaryKey)null, items);
                i.Data = t;
                lv_VEExams.Items.Add(i);
            }
        }

        protected async Task LoadHQVerifEyeExams()
        {
            // The LEFT JOIN yields one row per language mapping of a test type, or a single row
            // with NULL Mapped* columns when it has none; only non-deprecated eVerifEye types are
            // read.
            string query = "SELECT testtypes.PK_Index, testtypes.Name, testtypes.ExternalTestID, testtypes.BaseLang," +
                "verifeye_langmap.Lang AS MappedLang, verifeye_langmap.ExternalTestID AS MappedExternalTestID,verifeye_langmap.PK_Index AS MappedKey " +
                    "FROM testtypes " +
                    "LEFT JOIN verifeye_langmap ON testtypes.PK_Index=verifeye_langmap.FK_TestTypes " +
                    "WHERE Deprecated=@Deprecated AND Type=@TestType ORDER BY Name";

            Query q = new Query(mConnMgr, query, "testtypes");
            q.AddInputParameter("@Deprecated", false);
            q.AddInputParameter("@TestType", Tests.ETestTypes.eVerifEye);

            DataTable dt = await q.RunAsync();
            q.Close();

            foreach (DataRow row in dt.Rows)
            {
                // first add the base entry
                var exam = new HQExam(row, true, null);
                // A test type with several mappings repeats its base columns in every row, so
                // HasExam keeps just one base entry per key and language.
                if (!HQExam.HasExam(exam, lv_HQExams))
                {
                    lv_HQExams.Items.Add(exam);
                }

                // then add the mapped entry (or add a placeholder if not mapped)
                if (row.IsNull("MappedLang"))
                {
                    // no mapping, add the other language
                    switch (exam.Lang.Lang)
                    {
                        // Without a mapping, an English type gets a Spanish placeholder row and a
                        // Spanish type an English one, so the other language can be given an ID;
                        // any other base language gets none.
                        case CLang.ELang.eEnglish:
                            exam = new HQExam(row, false, CLang.GetLanguage(CLang.ELang.eSpanish));
                            break;

                        case CLang.ELang.eSpanish:
                            exam = new HQExam(row, false, CLang.GetLanguage(CLang.ELang.eEnglish));
                            break;

                        default:
                            exam = null;
                            break;
                    }
                }
                else
                {
                    exam = new HQExam(row, false, null);

                }
                // Placeholder rows carry an empty external ID and no MappedKey, so MatchExamsByID
                // paints them LightPink and Set ID inserts a new mapping for them.
                if ((exam != null) && !HQExam.HasExam(exam, lv_HQExams))
                {
                    lv_HQExams.Items.Add(exam);
                }
            }
        }

        /// <summary>
        /// Each examinee row is keyed by PersonKey; a null key marks a subject with no HQ person,
        /// drawn in Salmon, and EditPerson refuses it.
        /// </summary>
        protected async Task LoadPeople()
        {
            if (mPeopleLoaded)
            {
                return;
            }

            foreach (var s in await VEExaminee.Get(mConnMgr))
            {
                string[] items = new string[] { s.subjectName, s.subjectId };
                var i = new PKListItem<VEExaminee>(s.PersonKey, items);
                i.Data = s;
                if (s.PersonKey == null)
                {
                    i.ForeColor = Color.Salmon;
                }
                lv_People.Items.Add(i);
            }

            mPeopleLoaded = true;
        }

        /// <summary>
        /// One row per test type and language: base rows show testtypes data, other rows show a
        /// verifeye_langmap record or a placeholder. Columns are name, matched template name
        /// (filled later), external ID and language name.
        /// </summary>
        class HQExam : PKListItem
        {
            public PrimaryKey MappedKey { get; set; }
            public bool IsBaseEntry { get; private set; }
            public string TTName { get; set; }
            public string ExternalTestID { get; set; }
            public CLang BaseLang { get; set; }
            public CLang Lang { get; set; }
            public VEExamTemplate Template { get; set; }


            public HQExam(DataRow row, bool inBaseEntry, CLang inLang) : base(row)
            {
                IsBaseEntry = inBaseEntry;
                TTName = row["Name"].ToString();
                // The column value is unboxed as a byte before the enum cast, so the database must
                // return it as a byte or the cast throws InvalidCastException.
                BaseLang = CLang.GetLanguage((CLang.ELang)(byte)row["BaseLang"]);

                if (IsBaseEntry)
                {
                    ExternalTestID = row["ExternalTestID"].ToString();
                    // The loader passes null for base rows, so their language is always the test
                    // type's BaseLang.
                    Lang = inLang ?? BaseLang;
                }
                else
                {
                    // Only real mapping rows get a MappedKey; placeholders keep null, which Set ID
                    // reads as "insert rather than update".
                    if (!row.IsNull("MappedKey"))
                    {
                        MappedKey = new PrimaryKey(row["MappedKey"], PrimaryKey.EOwner.eUnknown);
                    }
                    // For a placeholder this column is DBNull, whose ToString is the empty string,
                    // and the language comes from inLang instead.
                    ExternalTestID = row["MappedExternalTestID"].ToString();
                    Lang = inLang ?? CLang.GetLanguage((CLang.ELang)(byte)row["MappedLang"]);
                }

                string[] items = new string[] { TTName, "", ExternalTestID, Lang.Name };
                SetItems(items);
            }

            /// <summary>
            /// Linear scan: a row counts as present when both its Key and its Lang equal those of
            /// an existing row.
            /// </summary>
            public static bool HasExam(HQExam hq, ListView listView)
            {
                foreach (HQExam e in listView.Items)
                {
                    if (hq.Key == e.Key && hq.Lang == e.Lang)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Needs one row selected in each exam list. A row already showing the selected template's
        /// name is left alone; a different existing name needs a Yes to replace, with No as the
        /// default button.
        /// </summary>
        private async void b_SetID_Click(object sender, EventArgs e)
        {
            if ((lv_VEExams.SelectedItems.Count == 0) || (lv_HQExams.SelectedItems.Count == 0))
            {
                MessageBox.Show("Please select an exam from each list.");
                return;
            }

            PKListItem pkVE = lv_VEExams.SelectedItems[0] as PKListItem;
            HQExam pkHQ = lv_HQExams.SelectedItems[0] as HQExam;

            if (pkHQ.SubItems[1].Text != "")
            {
                if (pkHQ.SubItems[1].Text == pkVE.SubItems[0].Text)
                {
                    return;
                }
                if (MessageBox.Show(this, "This exam already has an ID assigned. Do you want to replace that ID?", "Set ID",
                   MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
            }

            // The HQ row takes the template's name into column 1 and its templateId into column 2,
            // turns green, and keeps the template for Create Test Link.
            pkHQ.SubItems[1] = pkVE.SubItems[0];
            pkHQ.SubItems[2] = pkVE.SubItems[1];
            pkHQ.BackColor = Color.LightGreen;
            pkHQ.Template = ((PKListItem<VEExamTemplate>)pkVE).Data;

            NonQuery nq;

            // Base rows store the ID on testtypes, language rows without a mapping get a new
            // verifeye_langmap record, and mapped rows update theirs.
            if (pkHQ.IsBaseEntry)
            {
                string cmd = "UPDATE testtypes SET ExternalTestID=@ID WHERE " + PrimaryKey.WhereClause;

                nq = new NonQuery(mConnMgr, cmd);
                pkHQ.Key.AddWhereParms(nq);
                nq.AddInputParameter("@ID", pkHQ.SubItems[2].Text);
                await nq.RunAsync();
                nq.Close();
            }
            else if (pkHQ.MappedKey == null)
            {
                string cmd = "INSERT verifeye_langmap SET ExternalTestID=@ID, FK_TestTypes=@FK_TestTypes, Lang=@Lang";

                nq = new NonQuery(mConnMgr, cmd);
                nq.AddInputParameter("@ID", pkHQ.SubItems[2].Text);
                nq.AddInputParameter("@FK_TestTypes", pkHQ.Key);
                nq.AddInputParameter("@Lang", pkHQ.Lang.Lang);
                // Keeping the returned key means a second Set ID on the same row takes the update
                // branch instead of inserting again.
                pkHQ.MappedKey = await nq.RunAsync(pkHQ.MappedKey);
                nq.Close();
            }
            else
            {
                string cmd = "UPDATE verifeye_langmap SET ExternalTestID=@ID WHERE " + PrimaryKey.WhereClause;

                nq = new NonQuery(mConnMgr, cmd);
                pkHQ.MappedKey.AddWhereParms(nq);
                nq.AddInputParameter("@ID", pkHQ.SubItems[2].Text);
                await nq.RunAsync();
                nq.Close();
            }
        }

        private async void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Indices follow the order tabs are added in the designer (Exams, People, Queued
            // Tests, Completed Tests, Options); Exams and Options need no loading, and reordering
            // tabs means renumbering these cases.
            switch (tabControl1.SelectedIndex)
            {
                case 1: // People
                    if (!mPeopleLoaded)
                    {
                        FloatingMessageBox fmb = new FloatingMessageBox("Loading People", "Loading subjects from Converus database...");
                        fmb.Show(this);
                        await LoadPeople();
                        fmb.Close();
                    }
                    break;

                case 2: // Tests
                    if (!mTestsLoaded)
                    {
                        FloatingMessageBox fmb = new FloatingMessageBox("Loading VerifEye Exams", "Loading exams from Converus database...");
                        fmb.Show(this);
                        await LoadQueuedTests();
                        fmb.Close();
                    }
                    break;

                case 3: // C-Tests
                    if (!mCTestsLoaded)
                    {
                        // No progress box here because LoadCompletedTests shows its own.
                        await LoadCompletedTests();
                    }
                    break;
            }
        }

        /// <summary>
        /// Rows fill the nine lv_Tests columns in header order: queued date, name, subject ID, exam
        /// name, exam ID, template ID, URL, status and step.
        /// </summary>
        private async Task LoadQueuedTests()
        {
            if (mTestsLoaded)
            {
                return;
            }

            List<VEQueuedTest> tests = await VEQueuedTest.Get(mConnMgr, true);
            if ((tests == null) || (tests.Count == 0))
            {
                return;
            }

            foreach (var t in tests)
            {
                string[] items = new string[] {
                    (t.examQueued == null) ? "" : t.examQueued.Value.ToShortDateString(),
                    t.Subject.subjectName, t.subjectId,
                    t.ExamTemplate.examName, t.examId, t.templateId,
                    t.examURL, t.examStatus, t.examStep};

                var i = new PKListItem<VEQueuedTest>((PrimaryKey)null, items);
                i.Data = t;
                if (t.Subject.PersonKey == null)
                {
                    i.ForeColor = Color.Salmon;
                }
                lv_Tests.Items.Add(i);
            }

            mTestsLoaded = true;
        }

        /// <summary>
        /// Fetches page mCTestsPage, then advances it. Example: the first call reads page 1 and the
        /// More... click reads page 2; 25 rows re-enable More..., 10 rows disable it. An empty page
        /// disables the button and leaves mCTestsLoaded unchanged.
        /// </summary>
        private async Task LoadCompletedTests()
        {
            FloatingMessageBox fmb = new FloatingMessageBox("Loading VerifEye Exams", "Loading exams from Converus database...");
            fmb.Show(this);

            var tests = await VECompletedTest.Get(mConnMgr, mCTestsPage++, kCTestsPageSize, true);
            if ((tests == null) || (tests.Count == 0))
            {
                fmb.Close();
                b_MoreCTests.Enabled = false;
                return;
            }

            foreach (var t in tests)
            {
                // Scores is deconstructed into four values for the last four columns; examTopic
                // and the three results fill the columns headed R1 to R4.
                var (c1, c2, c3, c4) = t.Scores;
                string[] items = new string[] {
                    (t.examScored == null) ? "" : t.examScored.Value.ToShortDateString(),
                    t.Subject.subjectName, t.subjectId,
                    t.ExamTemplate.examName, t.examId, t.templateId, t.examTopic,
                    t.examResult1, t.examResult2, t.examResult3, c1, c2, c3, c4 };

                var i = new PKListItem<VECompletedTest>((PrimaryKey)null, items);
                i.Data = t;
                if (t.Subject.PersonKey == null)
                {
                    i.ForeColor = Color.Salmon;
                }
                lv_CTests.Items.Add(i);
            }

            b_MoreCTests.Enabled = (tests.Count >= kCTestsPageSize);
            mCTestsLoaded = true;
            fmb.Close();
        }

        private async void b_MoreCTests_Click(object sender, EventArgs e)
        {
            await LoadCompletedTests();
        }

        private void lv_People_DoubleClick(object sender, EventArgs e)
        {
            EditPerson();
        }

        private void mi_EditPerson_Click(object sender, EventArgs e)
        {
            EditPerson();
        }

        /// <summary>
        /// A null Key means the examinee has no HQ person record to open.
        /// </summary>
        private void EditPerson()
        {
            if (lv_People.SelectedItems.Count == 0)
            {
                return;
            }
            var pk = lv_People.SelectedItems[0] as PKListItem<VEExaminee>;
            if (pk.Key == null)
            {
                MessageBox.Show("This person is not in the HQ database.");
                return;
            }
            EditPerson f = new EditPerson(mConnMgr, pk.Key);
            f.ShowDialog(this);
        }

        private async void mi_AddSubject_Click(object sender, EventArgs e)
        {
            await AddSubject();
        }

        /// <summary>
        /// Only Cancel aborts the picker; the new subject is appended to the list as returned by
        /// VEExaminee.Create.
        /// </summary>
        private async Task AddSubject()
        {
            var dlg = new PickEmployee(mConnMgr, true, (PrimaryKey)null);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            var sub = await VEExaminee.Create(mConnMgr, dlg.Selection);
            if (sub == null)
            {
                MessageBox.Show("Failed to create subject.");
                return;
            }
            string[] items = new string[] { sub.subjectName, sub.subjectId };
            var i = new PKListItem<VEExaminee>(sub.PersonKey, items);
            i.Data = sub;
            lv_People.Items.Add(i);
        }

        /// <summary>
        /// Needs a subject row that carries data and an HQ exam row with a Template, which is set
        /// only by matching or Set ID, so unmatched rows and placeholders are rejected. The exam
        /// selection comes from the Exams tab and persists while this tab is shown.
        /// </summary>
        private async void mi_CreateLink_Click(object sender, EventArgs e)
        {
            if (lv_People.SelectedItems.Count == 0)
            {
                MessageBox.Show("Please select a subject.");
                return;
            }
            var pkSub = lv_People.SelectedItems[0] as PKListItem<VEExaminee>;
            var sub = pkSub.Data;
            if (sub == null)
            {
                MessageBox.Show("Please select a valid subject.");
                return;
            }

            if (lv_HQExams.SelectedItems.Count == 0)
            {
                MessageBox.Show("Please select an exam.");
                return;
            }
            var pkExam = lv_HQExams.SelectedItems[0] as HQExam;
            var template = pkExam.Template;
            if (template == null)
            {
                MessageBox.Show("Please select a valid and mapped exam.");
                return;
            }

            if (MessageBox.Show(this, "Are you sure you want to create a new test link for this subject? This does not create a test in HQ!\r\n\r\n" +
                "Subject: " + sub.subjectName + "\r\n" +
                "Exam Template: " + template.examName, "Create Link",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            FloatingMessageBox fmb = new FloatingMessageBox("New Test Link", "Creating link...");
            fmb.Show(this);
            // The link is created remotely only; as the prompt says, no HQ test record is made.
            var link = await VETestLink.Create(mConnMgr, sub.subjectId, template.templateId, (Dictionary<string, string>)null);
            if (link == null)
            {
                fmb.Close();
                MessageBox.Show("Failed to create link.");
                return;
            }

            var test = await VEQueuedTest.Get(mConnMgr, link.examId, true);
            // The new test is added only if the queued list has loaded; otherwise it appears with
            // the rest on first visit to that tab.
            if ((test != null) && mTestsLoaded)
            {
                string[] items = new string[] {
                    (test.examQueued == null) ? "" : test.examQueued.Value.ToShortDateString(),
                    test.Subject.subjectName, test.subjectId,
                    test.ExamTemplate.examName, test.examId, test.templateId,
                    test.examURL, test.examStatus, test.examStep};

                var i = new PKListItem<VEQueuedTest>((PrimaryKey)null, items);
                i.Data = test;
                i.BackColor = Color.LightGreen;
                lv_Tests.Items.Add(i);
            }

            fmb.Close();

            // The dialog shows the URL, and Yes copies it to the clipboard.
            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, "Link Created", "Link created successfully. You may copy this link and send it to the examinee. Click Yes to copy the link to your clipboard.", link.examURL);
            if (dlg.ShowDialog(this) == DialogResult.Yes)
            {
                Clipboard.SetText(link.examURL);
            }
        }

        private void lv_Tests_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Tests.SelectedItems.Count == 0)
            {
                return;
            }
            // Every queued row gets its VEQueuedTest in Data, so the URL is available here.
            var pk = lv_Tests.SelectedItems[0] as PKListItem<VEQueuedTest>;
            GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo, "Exam URL", "You may copy this link and send it to the examinee. Click Yes to copy the link to your clipboard.", pk.Data.examURL);
            if (dlg.ShowDialog(this) == DialogResult.Yes)
            {
                Clipboard.SetText(pk.Data.examURL);
            }
        }

        private async void cb_Database_SelectedIndexChanged(object sender, EventArgs e)
        {
            int sel = cb_Database.SelectedIndex;
            // Returning when the index already matches mIsProduction stops the assignment made in
            // LoadData from starting another reload.
            if (sel == -1)
            {
                return;
            }
            if (mIsProduction && (sel == 0))
            {
                return;
            }
            if (!mIsProduction && (sel == 1))
            {
                return;
            }
            mIsProduction = (sel == 0);
            // Development uses the "_Dev" suffix and Production the empty one, matching the
            // empty-suffix test in LoadData.
            VerifEyeSupport.SetSuffix(mConnMgr, (mIsProduction ? "" : "_Dev"));
            Text += " - " + (mIsProduction ? "Production" : "Development");
            // LoadData clears every list and loaded flag, so each tab reloads from the newly
            // chosen database.
            await LoadData();
        }
    }
}
