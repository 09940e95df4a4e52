/*
 * Dialog that gathers options for printing the question list of one test type: base language, an
 * optional translation language, whether to add exam questions, and the contractor division. The
 * constructor fills both language lists and the contractor list from data fetched through the
 * connection manager. The Print handler turns the checkboxes into option flags and passes them,
 * with the selected keys and languages, to Tests.PrintQuestionList while a wait box is shown. It
 * then closes the dialog with OK. The translation list is enabled only while translations are
 * included.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
    public partial class PrintTestQuestions : Form
    {
        private ConnMgr mConnMgr;

        private readonly PrimaryKey mTestTypeKey;

        public PrintTestQuestions(ConnMgr inConnMgr, PrimaryKey inTestTypeKey)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mTestTypeKey = inTestTypeKey;

            LoadLanguages();
            LoadDivisions();
        }

        // Helper Methods ======================================================================= //

        private void LoadDivisions()
        {
            var divisions = mConnMgr.GetAllDivisionsForCurrentUser();

            // Only active divisions flagged as CorpHQ or Subcontractor that are also in the
            // current user's division list are kept, sorted by CorpHQ descending and then by name.
            var workSql = @"SELECT PK_Index, Name, CorpHQ, Subcontractor FROM divisions
                                WHERE Active <> 0 AND (CorpHQ <> 0 OR Subcontractor <> 0) AND
                                    PK_Index IN " + PrimaryKey.BuildList(divisions, false) + @"
                                ORDER BY CorpHQ DESC, Name";

            var query = new Query(mConnMgr, workSql, "divisions", false);
            var data = query.Run();
            query.Close();

            foreach (DataRow row in data.Rows)
            {
                // Each row becomes a PKListItem shown by its Name; the print handler reads its Key
                // back as the contractor.
                var pkItem = new PKListItem(row, row["Name"] as string);
                cb_Contractor.Items.Add(pkItem);
            }

            cb_Contractor.SelectedIndex = 0;
        }

        private void LoadLanguages()
        {
            var langs = LangItem.GetLanguages(mConnMgr);
            // With no languages the method returns early and leaves both lists unfilled.
            if (langs == null || langs.Count == 0)
                return;

            cb_Lang.Items.Clear();
            cb_TLang.Items.Clear();

            foreach (var lang in langs)
            {
                cb_Lang.Items.Add(lang);
                cb_TLang.Items.Add(lang);
            }

            cb_Lang.SelectedIndex = 0;
            // The translation list starts on the second entry, so the base and translation
            // languages differ by default.
            cb_TLang.SelectedIndex = 1;
        }

        // Event Handlers ======================================================================= //

        protected void b_Print_Click(object sender, EventArgs e)
        {
            // The box is created outside the try so the finally block can always close it.
            var msgBox = new FloatingMessageBox("Printing Questions", "Please wait...");

            try
            {
                msgBox.Show(this);

                var contractorKey = ((PKListItem)cb_Contractor.SelectedItem).Key;
                var baseLang = ((LangItem)cb_Lang.SelectedItem).Lang;
                // Spanish applies only when translations are unchecked; otherwise the selected
                // translation language replaces it.
                var tLang = CLang.Spanish;
                // Flags accumulate with |=, so checking both boxes gives eExamQuestions |
                // eTranslations.
                var options = Tests.EQuestionListOptions.eNone;
                if (c_ExamQs.Checked)
                    options |= Tests.EQuestionListOptions.eExamQuestions;
                if (c_IncTrans.Checked)
                {
                    options |= Tests.EQuestionListOptions.eTranslations;
                    tLang = ((LangItem)cb_TLang.SelectedItem).Lang;
                }

                HQ.Tests.PrintQuestionList(mConnMgr, mTestTypeKey, options, tLang, baseLang, contractorKey);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, and the dialog still closes with OK.
                App.Logger.gLogger.Error(ex, "Could not create test question list report", null);
            }
            finally
            {
                msgBox.Close();
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        protected void c_IncTrans_CheckedChanged(object sender, EventArgs e)
        {
            cb_TLang.Enabled = c_IncTrans.Checked;
        }
    }
}
