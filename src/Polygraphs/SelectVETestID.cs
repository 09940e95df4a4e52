/*
 * A modal form lets the user pick a VerifEye exam template that overrides the default template for
 * a test series, a scheduled exam or a test type. ShowIfValid must run before the dialog is shown.
 * Its ValidateVerifEye step fills the shared fields through one GetDataFrom method, chosen by
 * which keys were given, and then decides whether an override is allowed. LoadVerifEyeExams then
 * fills the list, marking the current override and the default template. On Select the choice is
 * written back only when saving was requested, and OverrideTemplateId reports the choice, with
 * null meaning the default.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ.Polygraphs
{
    public class SelectVETestID : Form
    {
        private ConnMgr mConnMgr;
        private PrimaryKey mTestSeriesKey;
        private PrimaryKey mSchKey;
        private PrimaryKey mTestTypeKey;
        private Tests.ETestTypes mTestType;
        private Tests.ELockStatus mLockStatus;
        /// <summary>
        /// True only when the caller asked for saving and passed a series or schedule key, because
        /// only testseries and sch_polygraph rows are ever updated.
        /// </summary>
        private bool mSaveOverride;
        /// <summary>
        /// Template ID from the test type's ExternalTestID, loaded during validation; null until
        /// then.
        /// </summary>
        private string mDefaultTemplateId;
        /// <summary>
        /// Override already in effect; a value passed to the constructor wins over the one stored
        /// in the database.
        /// </summary>
        private string mCurrentOverrideId;

        private System.ComponentModel.IContainer components = null;
        private ListView lv_VEExams;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Label label1;
        private Button b_Select;
        private Button b_Cancel;
        private Label label2;
        private ColumnHeader columnHeader3;

        public SelectVETestID(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey = null, PrimaryKey inSchKey = null, PrimaryKey inTestTypeKey = null, string inCurOverrideId = null, bool inSaveOverride = false)
        {
            InitializeComponent();
            StringSorter sorter = new StringSorter(this.lv_VEExams, 0, true);
            mConnMgr = inConnMgr;
            mTestSeriesKey = inTestSeriesKey;
            mSchKey = inSchKey;
            mTestTypeKey = inTestTypeKey;
            mCurrentOverrideId = inCurOverrideId;
            // For example, inSaveOverride true with only a test type key gives false, so Select
            // just closes the dialog.
            mSaveOverride = inSaveOverride && (mTestSeriesKey != null || mSchKey != null);
        }

        /// <summary>
        /// Returns false without showing the form when no key was given or validation refuses, and
        /// disables b_Select in either case; inSilent suppresses the error boxes. Otherwise it
        /// returns true only if the dialog closes with OK.
        /// </summary>
        async public System.Threading.Tasks.Task<bool> ShowIfValid(IWin32Window inParent, bool inSilent)
        {
            if (mTestSeriesKey == null && mSchKey == null && mTestTypeKey == null)
            {
                if (!inSilent)
                {
                    MessageBox.Show("You must specify a test series, scheduled exam, or test type.", "Cannot override", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                b_Select.Enabled = false;
                return false;
            }
            if (await ValidateVerifEye() == false)
            {
                if (!inSilent)
                {
                    MessageBox.Show("The template may not be changed for this exam.", "Cannot override", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                b_Select.Enabled = false;
                return false;
            }
            // Must follow ValidateVerifEye, since the list marking depends on the default and
            // current IDs that validation loads.
            await LoadVerifEyeExams();
            return this.ShowDialog(inParent) == DialogResult.OK;
        }

        /// <summary>
        /// Null when nothing is selected or when the selected template is the default, so picking
        /// the default clears an override; with default "A", selecting "A" gives null.
        /// </summary>
        public string OverrideTemplateId { get {
            if (lv_VEExams.SelectedItems.Count == 0)
            {
                return null;
            }
            string templateId = ((PKListItem<VerifEyeSupport.VEExamTemplate>)lv_VEExams.SelectedItems[0]).Data.templateId;
            if (templateId == mDefaultTemplateId)
            {
                templateId = null;
            }
            return templateId;
        } }

        public string DefaultTemplateId { get {
            return mDefaultTemplateId;
        } }

        protected async System.Threading.Tasks.Task LoadVerifEyeExams()
        {
            List<VerifEyeSupport.VEExamTemplate> templates = await VerifEyeSupport.VEExamTemplate.Get(mConnMgr);
            // With no templates the list stays empty and OverrideTemplateId returns null.
            if (templates == null || templates.Count == 0)
            {
                return;
            }
            foreach (VerifEyeSupport.VEExamTemplate template in templates)
            {
                System.Drawing.Color color = System.Drawing.Color.Black;
                string notes = "";
                bool isSelected = false;
                if (template.templateId == mCurrentOverrideId)
                {
                    color = System.Drawing.Color.Red;
                    isSelected = true;
                    notes = "Current";
                }
                // Checked second, so a template that is both current and default shows blue and
                // "Default" but remains selected.
                if (template.templateId == mDefaultTemplateId)
                {
                    color = System.Drawing.Color.RoyalBlue;
                    notes = "Default";
                }
                string[] lvItems = { template.examName, template.templateId, notes };
                // No primary key is needed; the template stored in Data is what OverrideTemplateId
                // reads back.
                PKListItem<VerifEyeSupport.VEExamTemplate> lvItem = new PKListItem<VerifEyeSupport.VEExamTemplate>((PrimaryKey)null, lvItems);
                lvItem.Data = template;
                lvItem.ForeColor = color;
                if (isSelected)
                {
                    lvItem.Selected = true;
                }
                lv_VEExams.Items.Add(lvItem);
            }
        }

        async private System.Threading.Tasks.Task<bool> ValidateVerifEye()
        {
            // Lookups run in priority order: series first, then schedule only without a series
            // key, then test type only when neither key is set.
            if (mTestSeriesKey != null)
            {
                GetDataFromTestSeries();
            }
            if (mTestSeriesKey == null && mSchKey != null)
            {
                GetDataFromSchedule();
            }
            if (mTestTypeKey != null && mTestSeriesKey == null && mSchKey == null)
            {
                GetDataFromTestType();
            }
            // If the lookup found no row, mTestType was never assigned here.
            if (mTestType != Tests.ETestTypes.eVerifEye)
            {
                return false;
            }
            // A series whose lock flags include ePretestComplete cannot change its template.
            if (mTestSeriesKey != null && (mLockStatus & Tests.ELockStatus.ePretestComplete) != 0)
            {
                return false;
            }
            if (mTestSeriesKey != null)
            {
                // Any queued VerifEye test returned for the series blocks the override.
                if ((await VerifEyeSupport.VEQueuedTest.Get(mConnMgr, mTestSeriesKey, true)) != null)
                {
                    return false;
                }
            }
            return true;
        }

        private void GetDataFromTestSeries()
        {
            // The LEFT JOIN to sch_polygraph still yields a row for a series with no schedule,
            // leaving SchKey null.
            string cmd = "SELECT poly_auths.FK_TestTypes, sch_polygraph.PK_Index AS SchKey, testtypes.Type, testseries.Locked,testseries.OverrideExternalTestID, ExternalTestID FROM testseries " +
                "INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
                "LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index " +
                "LEFT JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index " +
                "WHERE " + PrimaryKey.WhereClauseForTable("testseries");
            Query query = new Query(mConnMgr, cmd, "sch_polygraph", false);
            mTestSeriesKey.AddWhereParms(query);
            System.Data.DataTable dt = query.Run();
            query.Close();
            if (dt.Rows.Count == 0)
            {
                return;
            }
            System.Data.DataRow dr = dt.Rows[0];
            mTestTypeKey = new PrimaryKey(dr["FK_TestTypes"], PrimaryKey.EOwner.eUnknown);
            mTestType = (Tests.ETestTypes)(long)dr["Type"];
            mLockStatus = (Tests.ELockStatus)(long)dr["Locked"];
            // Keeps a constructor-supplied override and falls back to the stored column, which "as
            // string" turns into null when it is DBNull.
            mCurrentOverrideId = mCurrentOverrideId??(dr["OverrideExternalTestID"] as string);
            mDefaultTemplateId = dr["ExternalTestID"] as string;
            // Recording the schedule key lets SaveSchedule update the schedule row along with the
            // series.
            if (!(dr.IsNull("SchKey")))
            {
                mSchKey = new PrimaryKey(dr["SchKey"], PrimaryKey.EOwner.eUnknown);
            }
        }

        private void GetDataFromTestType()
        {
            // Only the type and default ID exist at this level, so no current override or lock
            // status is loaded.
            string cmd = "SELECT testtypes.Type, ExternalTestID FROM testtypes " +
                "WHERE " + PrimaryKey.WhereClauseForTable("testtypes");
            Query query = new Query(mConnMgr, cmd, "sch_polygraph", false);
            mTestTypeKey.AddWhereParms(query);
            System.Data.DataTable dt = query.Run();
            query.Close();
            if (dt.Rows.Count == 0)
            {
                return;
            }
            System.Data.DataRow dr = dt.Rows[0];
            mTestType = (Tests.ETestTypes)(long)dr["Type"];
            mDefaultTemplateId = dr["ExternalTestID"] as string;
        }

        private void GetDataFromSchedule()
        {
            // The LEFT JOIN to testseries returns a row even for a schedule without a series, with
            // FK_TestSeries and OverrideExternalTestID null.
            string cmd = "SELECT FK_TestSeries, poly_auths.FK_TestTypes, testtypes.Type, OverrideExternalTestID, ExternalTestID FROM sch_polygraph " +
                "LEFT JOIN testseries ON sch_polygraph.FK_TestSeries=testseries.PK_Index " +
                "INNER JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index " +
                "INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index " +
                "WHERE " + PrimaryKey.WhereClauseForTable("sch_polygraph");
            Query query = new Query(mConnMgr, cmd, "sch_polygraph", false);
            mSchKey.AddWhereParms(query);
            System.Data.DataTable dt = query.Run();
            query.Close();
            if (dt.Rows.Count == 0)
            {
                return;
            }
            System.Data.DataRow dr = dt.Rows[0];
            // This makes mTestSeriesKey non-null even when FK_TestSeries was null, so
            // ValidateVerifEye skips the test-type lookup and runs the queued-test check with this
            // key.
            mTestSeriesKey = new PrimaryKey(dr["FK_TestSeries"], PrimaryKey.EOwner.eUnknown);
            mTestTypeKey = new PrimaryKey(dr["FK_TestTypes"], PrimaryKey.EOwner.eUnknown);
            mTestType = (Tests.ETestTypes)(long)dr["Type"];
            mCurrentOverrideId = mCurrentOverrideId??(dr["OverrideExternalTestID"] as string);
            mDefaultTemplateId = dr["ExternalTestID"] as string;
        }

        async private void b_Select_Click(object sender, EventArgs e)
        {
            // The save is awaited before DialogResult is set, so the database update finishes
            // before the caller reads the result.
            if (mSaveOverride)
            {
                await Save();
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Series first, then schedule; each step returns without writing when its key is null or
        /// the choice is unchanged.
        /// </summary>
        async private System.Threading.Tasks.Task Save()
        {
            await SaveTestSeries();
            await SaveSchedule();
        }

        async private System.Threading.Tasks.Task SaveSchedule()
        {
            if (mSchKey == null)
            {
                return;
            }
            string newId = OverrideTemplateId;
            // For example, current "X" and selecting the default gives null, which differs, so the
            // override column is cleared; null with no current override skips the write.
            if (newId == mCurrentOverrideId)
            {
                return;
            }
            string cmd = "UPDATE sch_polygraph SET OverrideExternalTestID=@OverrideExternalTestID WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, cmd);
            mSchKey.AddWhereParms(nq);
            nq.AddInputParameter("@OverrideExternalTestID", newId);
            await nq.RunAsync();
            nq.Close();
        }

        async private System.Threading.Tasks.Task SaveTestSeries()
        {
            if (mTestSeriesKey == null)
            {
                return;
            }
            string newId = OverrideTemplateId;
            // Same unchanged check as SaveSchedule, so reselecting the current override writes
            // nothing.
            if (newId == mCurrentOverrideId)
            {
                return;
            }
            string cmd = "UPDATE testseries SET OverrideExternalTestID=@OverrideExternalTestID WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, cmd);
            mTestSeriesKey.AddWhereParms(nq);
            nq.AddInputParameter("@OverrideExternalTestID", newId);
            await nq.RunAsync();
            nq.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter presses b_Select and Escape presses b_Cancel through AcceptButton and
        /// CancelButton, so Enter can also trigger a save.
        /// </summary>
        private void InitializeComponent()
        {
            this.lv_VEExams = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.label1 = new Label();
            this.b_Select = new Button();
            this.b_Cancel = new Button();
            this.label2 = new Label();
            this.SuspendLayout();
            //
            // lv_VEExams
            //
            this.lv_VEExams.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lv_VEExams.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2, this.columnHeader3 });
            this.lv_VEExams.FullRowSelect = true;
            this.lv_VEExams.Location = new System.Drawing.Point(2, 67);
            this.lv_VEExams.MultiSelect = false;
            this.lv_VEExams.Name = "lv_VEExams";
            this.lv_VEExams.Size = new System.Drawing.Size(786, 332);
            this.lv_VEExams.TabIndex = 7;
            this.lv_VEExams.UseCompatibleStateImageBehavior = false;
            this.lv_VEExams.View = View.Details;
            //
            // columnHeader1
            //
            this.columnHeader1.Text = "Test Name";
            this.columnHeader1.Width = 400;
            //
            // columnHeader2
            //
            this.columnHeader2.Text = "Test ID";
            this.columnHeader2.Width = 275;
            //
            // columnHeader3
            //
            this.columnHeader3.Text = "Notes";
            this.columnHeader3.Width = 75;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(2, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 15);
            this.label1.TabIndex = 8;
            this.label1.Text = "VerifEye Exam Types";
            //
            // b_Select
            //
            this.b_Select.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.b_Select.Location = new System.Drawing.Point(713, 415);
            this.b_Select.Name = "b_Select";
            this.b_Select.Size = new System.Drawing.Size(75, 23);
            this.b_Select.TabIndex = 9;
            this.b_Select.Text = "Select";
            this.b_Select.UseVisualStyleBackColor = true;
            this.b_Select.Click += new EventHandler(this.b_Select_Click);
            //
            // b_Cancel
            //
            this.b_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.b_Cancel.Location = new System.Drawing.Point(632, 415);
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Size = new System.Drawing.Size(75, 23);
            this.b_Cancel.TabIndex = 10;
            this.b_Cancel.Text = "Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(673, 15);
            this.label2.TabIndex = 11;
            this.label2.Text = "This will override the VerifEye template used for the exam. Be sur you know what you are doing before seleting a new template.";
            //
            // SelectVETestID
            //
            this.AcceptButton = this.b_Select;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Select);
            this.Controls.Add(this.lv_VEExams);
            this.Controls.Add(this.label1);
            this.Name = "SelectVETestID";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select VerifEye Test Template";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
