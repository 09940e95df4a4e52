using HQ.App;
using HQ.Polygraphs;

namespace HQ.Polygraphs {
    partial class ManageExam
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageExam));
            toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            ts_Assistant = new System.Windows.Forms.ToolStrip();
            b_AsstComplete = new System.Windows.Forms.ToolStripButton();
            b_AsstList = new System.Windows.Forms.ToolStripButton();
            l_AsstText = new System.Windows.Forms.ToolStripLabel();
            b_CompExams = new System.Windows.Forms.Button();
            pb_CheckIn = new System.Windows.Forms.PictureBox();
            l_CheckIn = new System.Windows.Forms.Label();
            b_Checklist = new System.Windows.Forms.Button();
            cb_Tests = new System.Windows.Forms.ComboBox();
            l_Notes = new System.Windows.Forms.Label();
            lv_PriorTests = new System.Windows.Forms.ListView();
            ch_PTDate = new System.Windows.Forms.ColumnHeader();
            ch_PTType = new System.Windows.Forms.ColumnHeader();
            ch_PTExaminer = new System.Windows.Forms.ColumnHeader();
            ch_PTResult = new System.Windows.Forms.ColumnHeader();
            ch_PTStatus = new System.Windows.Forms.ColumnHeader();
            l_PriorTests = new System.Windows.Forms.Label();
            c_ShowAllConcerns = new System.Windows.Forms.CheckBox();
            l_Reviewed = new System.Windows.Forms.Label();
            pb_Reviewed = new System.Windows.Forms.PictureBox();
            pb_Finalized = new System.Windows.Forms.PictureBox();
            pb_PostTest = new System.Windows.Forms.PictureBox();
            pb_Scored = new System.Windows.Forms.PictureBox();
            pb_Pretest = new System.Windows.Forms.PictureBox();
            l_Finalized = new System.Windows.Forms.Label();
            l_PostTest = new System.Windows.Forms.Label();
            l_Scored = new System.Windows.Forms.Label();
            l_PreTest = new System.Windows.Forms.Label();
            pb_Prepared = new System.Windows.Forms.PictureBox();
            l_Prepared = new System.Windows.Forms.Label();
            l_RelQs = new System.Windows.Forms.Label();
            lv_Relevants = new System.Windows.Forms.ListView();
            ch_RelQuestion = new System.Windows.Forms.ColumnHeader();
            ch_RelScore = new System.Windows.Forms.ColumnHeader();
            l_AreasOfConcern = new System.Windows.Forms.Label();
            lv_Concerns = new System.Windows.Forms.ListView();
            ch_Question = new System.Windows.Forms.ColumnHeader();
            ch_Answer = new System.Windows.Forms.ColumnHeader();
            l_Examinee = new System.Windows.Forms.Label();
            pb_Photo = new System.Windows.Forms.PictureBox();
            ts_Reviewer = new System.Windows.Forms.ToolStrip();
            b_Language = new System.Windows.Forms.ToolStripDropDownButton();
            mi_English = new System.Windows.Forms.ToolStripMenuItem();
            mi_Spanish = new System.Windows.Forms.ToolStripMenuItem();
            b_EditPerson = new System.Windows.Forms.ToolStripButton();
            toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            mi_Documents = new System.Windows.Forms.ToolStripMenuItem();
            mi_OpenDocument = new System.Windows.Forms.ToolStripMenuItem();
            mi_AddDocument = new System.Windows.Forms.ToolStripMenuItem();
            b_NotePad = new System.Windows.Forms.ToolStripButton();
            tb_ExamDates = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            b_Website = new System.Windows.Forms.ToolStripButton();
            b_DetailReport = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            b_CloseWindow = new System.Windows.Forms.ToolStripButton();
            toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            reloadQuestionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            printAnswersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tb_AllaNor = new System.Windows.Forms.ToolStripButton();
            tb_VerifEye = new System.Windows.Forms.ToolStripButton();
            ts_Examiner = new System.Windows.Forms.ToolStrip();
            b_Camera = new System.Windows.Forms.ToolStripButton();
            b_CheckIn = new System.Windows.Forms.ToolStripButton();
            b_Prepare = new System.Windows.Forms.ToolStripButton();
            b_PreTest = new System.Windows.Forms.ToolStripButton();
            b_Vars = new System.Windows.Forms.ToolStripButton();
            b_BeginExam = new System.Windows.Forms.ToolStripButton();
            b_PostTest = new System.Windows.Forms.ToolStripButton();
            b_Finalize = new System.Windows.Forms.ToolStripButton();
            folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            il_Menus = new System.Windows.Forms.ImageList(components);
            il_Camera = new System.Windows.Forms.ImageList(components);
            tb_MandatoryReview = new System.Windows.Forms.ToolStripButton();
            toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            ts_Assistant.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pb_CheckIn).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb_Reviewed).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb_Finalized).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb_PostTest).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb_Scored).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb_Pretest).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb_Prepared).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pb_Photo).BeginInit();
            ts_Reviewer.SuspendLayout();
            ts_Examiner.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
            // 
            // 
            // 
            toolStripContainer1.BottomToolStripPanel.Controls.Add(ts_Assistant);
            // 
            // 
            // 
            toolStripContainer1.ContentPanel.Controls.Add(b_CompExams);
            toolStripContainer1.ContentPanel.Controls.Add(pb_CheckIn);
            toolStripContainer1.ContentPanel.Controls.Add(l_CheckIn);
            toolStripContainer1.ContentPanel.Controls.Add(b_Checklist);
            toolStripContainer1.ContentPanel.Controls.Add(cb_Tests);
            toolStripContainer1.ContentPanel.Controls.Add(l_Notes);
            toolStripContainer1.ContentPanel.Controls.Add(lv_PriorTests);
            toolStripContainer1.ContentPanel.Controls.Add(l_PriorTests);
            toolStripContainer1.ContentPanel.Controls.Add(c_ShowAllConcerns);
            toolStripContainer1.ContentPanel.Controls.Add(l_Reviewed);
            toolStripContainer1.ContentPanel.Controls.Add(pb_Reviewed);
            toolStripContainer1.ContentPanel.Controls.Add(pb_Finalized);
            toolStripContainer1.ContentPanel.Controls.Add(pb_PostTest);
            toolStripContainer1.ContentPanel.Controls.Add(pb_Scored);
            toolStripContainer1.ContentPanel.Controls.Add(pb_Pretest);
            toolStripContainer1.ContentPanel.Controls.Add(l_Finalized);
            toolStripContainer1.ContentPanel.Controls.Add(l_PostTest);
            toolStripContainer1.ContentPanel.Controls.Add(l_Scored);
            toolStripContainer1.ContentPanel.Controls.Add(l_PreTest);
            toolStripContainer1.ContentPanel.Controls.Add(pb_Prepared);
            toolStripContainer1.ContentPanel.Controls.Add(l_Prepared);
            toolStripContainer1.ContentPanel.Controls.Add(l_RelQs);
            toolStripContainer1.ContentPanel.Controls.Add(lv_Relevants);
            toolStripContainer1.ContentPanel.Controls.Add(l_AreasOfConcern);
            toolStripContainer1.ContentPanel.Controls.Add(lv_Concerns);
            toolStripContainer1.ContentPanel.Controls.Add(l_Examinee);
            toolStripContainer1.ContentPanel.Controls.Add(pb_Photo);
            resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            toolStripContainer1.Name = "toolStripContainer1";
            // 
            // 
            // 
            toolStripContainer1.TopToolStripPanel.Controls.Add(ts_Reviewer);
            toolStripContainer1.TopToolStripPanel.Controls.Add(ts_Examiner);
            // 
            // ts_Assistant
            // 
            resources.ApplyResources(ts_Assistant, "ts_Assistant");
            ts_Assistant.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { b_AsstComplete, b_AsstList, l_AsstText });
            ts_Assistant.Name = "ts_Assistant";
            ts_Assistant.ItemClicked += ts_Assistant_ItemClicked;
            // 
            // b_AsstComplete
            // 
            b_AsstComplete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            b_AsstComplete.Image = HQ.Properties.Resources.confirm;
            resources.ApplyResources(b_AsstComplete, "b_AsstComplete");
            b_AsstComplete.Name = "b_AsstComplete";
            // 
            // b_AsstList
            // 
            b_AsstList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            b_AsstList.Image = HQ.Properties.Resources.checklist;
            resources.ApplyResources(b_AsstList, "b_AsstList");
            b_AsstList.Name = "b_AsstList";
            // 
            // l_AsstText
            // 
            l_AsstText.Name = "l_AsstText";
            resources.ApplyResources(l_AsstText, "l_AsstText");
            // 
            // b_CompExams
            // 
            resources.ApplyResources(b_CompExams, "b_CompExams");
            b_CompExams.Name = "b_CompExams";
            b_CompExams.UseVisualStyleBackColor = true;
            b_CompExams.Click += b_CompExams_Click;
            // 
            // pb_CheckIn
            // 
            resources.ApplyResources(pb_CheckIn, "pb_CheckIn");
            pb_CheckIn.Name = "pb_CheckIn";
            pb_CheckIn.TabStop = false;
            // 
            // l_CheckIn
            // 
            resources.ApplyResources(l_CheckIn, "l_CheckIn");
            l_CheckIn.Name = "l_CheckIn";
            // 
            // b_Checklist
            // 
            b_Checklist.BackColor = Color.FromArgb(255, 224, 192);
            b_Checklist.ForeColor = Color.Black;
            resources.ApplyResources(b_Checklist, "b_Checklist");
            b_Checklist.Name = "b_Checklist";
            b_Checklist.UseVisualStyleBackColor = false;
            b_Checklist.Click += b_Checklist_Click;
            // 
            // cb_Tests
            // 
            cb_Tests.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Tests.FormattingEnabled = true;
            resources.ApplyResources(cb_Tests, "cb_Tests");
            cb_Tests.Name = "cb_Tests";
            cb_Tests.SelectedIndexChanged += cb_Tests_SelectedIndexChanged;
            // 
            // l_Notes
            // 
            resources.ApplyResources(l_Notes, "l_Notes");
            l_Notes.Name = "l_Notes";
            l_Notes.DoubleClick += l_Notes_DoubleClick;
            // 
            // lv_PriorTests
            // 
            lv_PriorTests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_PTDate, ch_PTType, ch_PTExaminer, ch_PTResult, ch_PTStatus });
            lv_PriorTests.FullRowSelect = true;
            resources.ApplyResources(lv_PriorTests, "lv_PriorTests");
            lv_PriorTests.MultiSelect = false;
            lv_PriorTests.Name = "lv_PriorTests";
            lv_PriorTests.UseCompatibleStateImageBehavior = false;
            lv_PriorTests.View = System.Windows.Forms.View.Details;
            // 
            // ch_PTDate
            // 
            resources.ApplyResources(ch_PTDate, "ch_PTDate");
            // 
            // ch_PTType
            // 
            resources.ApplyResources(ch_PTType, "ch_PTType");
            // 
            // ch_PTExaminer
            // 
            resources.ApplyResources(ch_PTExaminer, "ch_PTExaminer");
            // 
            // ch_PTResult
            // 
            resources.ApplyResources(ch_PTResult, "ch_PTResult");
            // 
            // ch_PTStatus
            // 
            resources.ApplyResources(ch_PTStatus, "ch_PTStatus");
            // 
            // l_PriorTests
            // 
            resources.ApplyResources(l_PriorTests, "l_PriorTests");
            l_PriorTests.Name = "l_PriorTests";
            // 
            // c_ShowAllConcerns
            // 
            resources.ApplyResources(c_ShowAllConcerns, "c_ShowAllConcerns");
            c_ShowAllConcerns.Name = "c_ShowAllConcerns";
            c_ShowAllConcerns.UseVisualStyleBackColor = true;
            c_ShowAllConcerns.CheckedChanged += c_ShowAllConcerns_CheckedChanged;
            // 
            // l_Reviewed
            // 
            resources.ApplyResources(l_Reviewed, "l_Reviewed");
            l_Reviewed.Name = "l_Reviewed";
            // 
            // pb_Reviewed
            // 
            resources.ApplyResources(pb_Reviewed, "pb_Reviewed");
            pb_Reviewed.Name = "pb_Reviewed";
            pb_Reviewed.TabStop = false;
            // 
            // pb_Finalized
            // 
            resources.ApplyResources(pb_Finalized, "pb_Finalized");
            pb_Finalized.Name = "pb_Finalized";
            pb_Finalized.TabStop = false;
            // 
            // pb_PostTest
            // 
            resources.ApplyResources(pb_PostTest, "pb_PostTest");
            pb_PostTest.Name = "pb_PostTest";
            pb_PostTest.TabStop = false;
            // 
            // pb_Scored
            // 
            resources.ApplyResources(pb_Scored, "pb_Scored");
            pb_Scored.Name = "pb_Scored";
            pb_Scored.TabStop = false;
            // 
            // pb_Pretest
            // 
            resources.ApplyResources(pb_Pretest, "pb_Pretest");
            pb_Pretest.Name = "pb_Pretest";
            pb_Pretest.TabStop = false;
            // 
            // l_Finalized
            // 
            resources.ApplyResources(l_Finalized, "l_Finalized");
            l_Finalized.Name = "l_Finalized";
            // 
            // l_PostTest
            // 
            resources.ApplyResources(l_PostTest, "l_PostTest");
            l_PostTest.Name = "l_PostTest";
            // 
            // l_Scored
            // 
            resources.ApplyResources(l_Scored, "l_Scored");
            l_Scored.Name = "l_Scored";
            // 
            // l_PreTest
            // 
            resources.ApplyResources(l_PreTest, "l_PreTest");
            l_PreTest.Name = "l_PreTest";
            // 
            // pb_Prepared
            // 
            resources.ApplyResources(pb_Prepared, "pb_Prepared");
            pb_Prepared.Name = "pb_Prepared";
            pb_Prepared.TabStop = false;
            // 
            // l_Prepared
            // 
            resources.ApplyResources(l_Prepared, "l_Prepared");
            l_Prepared.Name = "l_Prepared";
            // 
            // l_RelQs
            // 
            resources.ApplyResources(l_RelQs, "l_RelQs");
            l_RelQs.Name = "l_RelQs";
            // 
            // lv_Relevants
            // 
            lv_Relevants.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_RelQuestion, ch_RelScore });
            lv_Relevants.FullRowSelect = true;
            resources.ApplyResources(lv_Relevants, "lv_Relevants");
            lv_Relevants.MultiSelect = false;
            lv_Relevants.Name = "lv_Relevants";
            lv_Relevants.UseCompatibleStateImageBehavior = false;
            lv_Relevants.View = System.Windows.Forms.View.Details;
            // 
            // ch_RelQuestion
            // 
            resources.ApplyResources(ch_RelQuestion, "ch_RelQuestion");
            // 
            // ch_RelScore
            // 
            resources.ApplyResources(ch_RelScore, "ch_RelScore");
            // 
            // l_AreasOfConcern
            // 
            resources.ApplyResources(l_AreasOfConcern, "l_AreasOfConcern");
            l_AreasOfConcern.Name = "l_AreasOfConcern";
            // 
            // lv_Concerns
            // 
            lv_Concerns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Question, ch_Answer });
            lv_Concerns.FullRowSelect = true;
            resources.ApplyResources(lv_Concerns, "lv_Concerns");
            lv_Concerns.MultiSelect = false;
            lv_Concerns.Name = "lv_Concerns";
            lv_Concerns.UseCompatibleStateImageBehavior = false;
            lv_Concerns.View = System.Windows.Forms.View.Details;
            lv_Concerns.SelectedIndexChanged += lv_Concerns_SelectedIndexChanged;
            // 
            // ch_Question
            // 
            resources.ApplyResources(ch_Question, "ch_Question");
            // 
            // ch_Answer
            // 
            resources.ApplyResources(ch_Answer, "ch_Answer");
            // 
            // l_Examinee
            // 
            resources.ApplyResources(l_Examinee, "l_Examinee");
            l_Examinee.Name = "l_Examinee";
            // 
            // pb_Photo
            // 
            resources.ApplyResources(pb_Photo, "pb_Photo");
            pb_Photo.Name = "pb_Photo";
            pb_Photo.TabStop = false;
            // 
            // ts_Reviewer
            // 
            resources.ApplyResources(ts_Reviewer, "ts_Reviewer");
            ts_Reviewer.ImageScalingSize = new System.Drawing.Size(32, 32);
            ts_Reviewer.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { b_Language, b_EditPerson, toolStripDropDownButton1, tb_MandatoryReview, b_NotePad, tb_ExamDates, toolStripSeparator2, b_Website, b_DetailReport, toolStripSeparator1, b_CloseWindow, toolStripDropDownButton2, tb_AllaNor, tb_VerifEye });
            ts_Reviewer.Name = "ts_Reviewer";
            // 
            // b_Language
            // 
            b_Language.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { mi_English, mi_Spanish });
            resources.ApplyResources(b_Language, "b_Language");
            b_Language.Name = "b_Language";
            b_Language.Click += b_Language_Click;
            // 
            // mi_English
            // 
            mi_English.Name = "mi_English";
            resources.ApplyResources(mi_English, "mi_English");
            mi_English.Click += mi_English_Click;
            // 
            // mi_Spanish
            // 
            mi_Spanish.Name = "mi_Spanish";
            resources.ApplyResources(mi_Spanish, "mi_Spanish");
            mi_Spanish.Click += mi_Spanish_Click;
            // 
            // b_EditPerson
            // 
            resources.ApplyResources(b_EditPerson, "b_EditPerson");
            b_EditPerson.Name = "b_EditPerson";
            b_EditPerson.Click += b_EditPerson_Click;
            // 
            // toolStripDropDownButton1
            // 
            toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { mi_Documents, mi_OpenDocument, mi_AddDocument });
            toolStripDropDownButton1.Image = HQ.Properties.Resources.folder;
            resources.ApplyResources(toolStripDropDownButton1, "toolStripDropDownButton1");
            toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // mi_Documents
            // 
            resources.ApplyResources(mi_Documents, "mi_Documents");
            mi_Documents.Name = "mi_Documents";
            mi_Documents.Click += Mi_Documents_Click;
            // 
            // mi_OpenDocument
            // 
            resources.ApplyResources(mi_OpenDocument, "mi_OpenDocument");
            mi_OpenDocument.Image = HQ.Properties.Resources.openfolder;
            mi_OpenDocument.Name = "mi_OpenDocument";
            // 
            // mi_AddDocument
            // 
            resources.ApplyResources(mi_AddDocument, "mi_AddDocument");
            mi_AddDocument.Image = HQ.Properties.Resources.add;
            mi_AddDocument.Name = "mi_AddDocument";
            // 
            // b_NotePad
            // 
            resources.ApplyResources(b_NotePad, "b_NotePad");
            b_NotePad.Name = "b_NotePad";
            b_NotePad.Click += b_NotePad_Click;
            // 
            // tb_ExamDates
            // 
            tb_ExamDates.Image = HQ.Properties.Resources.date;
            resources.ApplyResources(tb_ExamDates, "tb_ExamDates");
            tb_ExamDates.Name = "tb_ExamDates";
            tb_ExamDates.Click += tb_ExamDates_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // b_Website
            // 
            resources.ApplyResources(b_Website, "b_Website");
            b_Website.Name = "b_Website";
            b_Website.Click += B_Website_Click;
            // 
            // b_DetailReport
            // 
            resources.ApplyResources(b_DetailReport, "b_DetailReport");
            b_DetailReport.Name = "b_DetailReport";
            b_DetailReport.Click += b_DetailReport_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // b_CloseWindow
            // 
            resources.ApplyResources(b_CloseWindow, "b_CloseWindow");
            b_CloseWindow.Name = "b_CloseWindow";
            b_CloseWindow.Click += b_CloseWindow_Click;
            // 
            // toolStripDropDownButton2
            // 
            toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { reloadQuestionsToolStripMenuItem, printAnswersToolStripMenuItem });
            resources.ApplyResources(toolStripDropDownButton2, "toolStripDropDownButton2");
            toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            // 
            // reloadQuestionsToolStripMenuItem
            // 
            reloadQuestionsToolStripMenuItem.Name = "reloadQuestionsToolStripMenuItem";
            resources.ApplyResources(reloadQuestionsToolStripMenuItem, "reloadQuestionsToolStripMenuItem");
            reloadQuestionsToolStripMenuItem.Click += b_ReloadQuestions_Click;
            // 
            // printAnswersToolStripMenuItem
            // 
            printAnswersToolStripMenuItem.Name = "printAnswersToolStripMenuItem";
            resources.ApplyResources(printAnswersToolStripMenuItem, "printAnswersToolStripMenuItem");
            printAnswersToolStripMenuItem.Click += b_PrintAnswers_Click;
            // 
            // tb_AllaNor
            // 
            resources.ApplyResources(tb_AllaNor, "tb_AllaNor");
            tb_AllaNor.Name = "tb_AllaNor";
            tb_AllaNor.Click += tb_AllaNor_Click;
            // 
            // tb_VerifEye
            // 
            resources.ApplyResources(tb_VerifEye, "tb_VerifEye");
            tb_VerifEye.Name = "tb_VerifEye";
            tb_VerifEye.Click += tb_VerifEye_Click;
            // 
            // ts_Examiner
            // 
            ts_Examiner.BackColor = Color.FromArgb(238, 248, 249);
            resources.ApplyResources(ts_Examiner, "ts_Examiner");
            ts_Examiner.ImageScalingSize = new System.Drawing.Size(32, 32);
            ts_Examiner.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { b_Camera, b_CheckIn, b_Prepare, b_PreTest, b_Vars, b_BeginExam, b_PostTest, b_Finalize });
            ts_Examiner.Name = "ts_Examiner";
            // 
            // b_Camera
            // 
            resources.ApplyResources(b_Camera, "b_Camera");
            b_Camera.Name = "b_Camera";
            b_Camera.Click += B_Camera_Click;
            // 
            // b_CheckIn
            // 
            resources.ApplyResources(b_CheckIn, "b_CheckIn");
            b_CheckIn.Name = "b_CheckIn";
            b_CheckIn.Click += B_CheckIn_Click;
            // 
            // b_Prepare
            // 
            resources.ApplyResources(b_Prepare, "b_Prepare");
            b_Prepare.Name = "b_Prepare";
            b_Prepare.Click += b_Prepare_Click;
            // 
            // b_PreTest
            // 
            resources.ApplyResources(b_PreTest, "b_PreTest");
            b_PreTest.Name = "b_PreTest";
            b_PreTest.Click += b_PreTest_Click;
            // 
            // b_Vars
            // 
            resources.ApplyResources(b_Vars, "b_Vars");
            b_Vars.Name = "b_Vars";
            b_Vars.Click += b_Vars_Click;
            // 
            // b_BeginExam
            // 
            resources.ApplyResources(b_BeginExam, "b_BeginExam");
            b_BeginExam.Name = "b_BeginExam";
            b_BeginExam.Click += b_BeginExam_Click;
            // 
            // b_PostTest
            // 
            resources.ApplyResources(b_PostTest, "b_PostTest");
            b_PostTest.Name = "b_PostTest";
            b_PostTest.Click += b_PostTest_Click;
            // 
            // b_Finalize
            // 
            resources.ApplyResources(b_Finalize, "b_Finalize");
            b_Finalize.Name = "b_Finalize";
            b_Finalize.Click += b_Finalize_Click;
            // 
            // il_Menus
            // 
            il_Menus.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            il_Menus.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("il_Menus.ImageStream");
            il_Menus.TransparentColor = Color.Transparent;
            il_Menus.Images.SetKeyName(0, "edit.png");
            // 
            // il_Camera
            // 
            il_Camera.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            il_Camera.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("il_Camera.ImageStream");
            il_Camera.TransparentColor = Color.Transparent;
            il_Camera.Images.SetKeyName(0, "Video_closed.png");
            il_Camera.Images.SetKeyName(1, "Video_red.png");
            il_Camera.Images.SetKeyName(2, "Video_open.png");
            // 
            // tb_MandatoryReview
            // 
            resources.ApplyResources(tb_MandatoryReview, "tb_MandatoryReview");
            tb_MandatoryReview.Name = "tb_MandatoryReview";
            tb_MandatoryReview.Click += tb_MandatoryReview_Click;
            // 
            // ManageExam
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(toolStripContainer1);
            Name = "ManageExam";
            FormClosing += ManageExam_FormClosing;
            Shown += ManageExam_Shown;
            toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            toolStripContainer1.BottomToolStripPanel.PerformLayout();
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.ContentPanel.PerformLayout();
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            ts_Assistant.ResumeLayout(false);
            ts_Assistant.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pb_CheckIn).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb_Reviewed).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb_Finalized).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb_PostTest).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb_Scored).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb_Pretest).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb_Prepared).EndInit();
            ((System.ComponentModel.ISupportInitialize)pb_Photo).EndInit();
            ts_Reviewer.ResumeLayout(false);
            ts_Reviewer.PerformLayout();
            ts_Examiner.ResumeLayout(false);
            ts_Examiner.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private ToolStrip ts_Examiner;
        private ToolStripButton b_Prepare;
        private ToolStripButton b_PreTest;
        private ToolStripButton b_Vars;
        private ToolStripButton b_BeginExam;
        private ToolStripButton b_PostTest;
        private ToolStripButton b_Finalize;
        private ToolStrip ts_Reviewer;
        private ToolStripButton b_DetailReport;
        private ToolStripButton b_EditPerson;
        private Label l_AreasOfConcern;
        private ListView lv_Concerns;
        private ColumnHeader ch_Question;
        private ColumnHeader ch_Answer;
        private Label l_Examinee;
        private PictureBox pb_Photo;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton b_CloseWindow;
        private Label l_RelQs;
        private ListView lv_Relevants;
        private ColumnHeader ch_RelQuestion;
        private ColumnHeader ch_RelScore;
        private Label l_Finalized;
        private Label l_PostTest;
        private Label l_Scored;
        private Label l_PreTest;
        private PictureBox pb_Prepared;
        private Label l_Prepared;
        private PictureBox pb_Finalized;
        private PictureBox pb_PostTest;
        private PictureBox pb_Scored;
        private PictureBox pb_Pretest;
        private Label l_Reviewed;
        private PictureBox pb_Reviewed;
        private CheckBox c_ShowAllConcerns;
        private ListView lv_PriorTests;
        private ColumnHeader ch_PTDate;
        private ColumnHeader ch_PTType;
        private Label l_PriorTests;
        private ColumnHeader ch_PTExaminer;
        private ColumnHeader ch_PTResult;
        private ColumnHeader ch_PTStatus;
        private Label l_Notes;
        private ToolStripButton b_NotePad;
        private ToolStripDropDownButton b_Language;
        private ToolStripMenuItem mi_English;
        private ToolStripMenuItem mi_Spanish;
        private ComboBox cb_Tests;
        private Button b_Checklist;
        private PictureBox pb_CheckIn;
        private Label l_CheckIn;
        private ToolStripButton b_CheckIn;
        private ToolStripButton b_Website;
        private ToolStripButton b_Camera;
        private FolderBrowserDialog folderBrowserDialog1;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem mi_Documents;
        private ToolStripMenuItem mi_AddDocument;
        private ToolStripMenuItem mi_OpenDocument;
        private ImageList il_Menus;
        private ToolStripDropDownButton toolStripDropDownButton2;
        private ToolStripMenuItem reloadQuestionsToolStripMenuItem;
        private ToolStripMenuItem printAnswersToolStripMenuItem;
        private ImageList il_Camera;
        private ToolStrip ts_Assistant;
        private ToolStripButton b_AsstComplete;
        private ToolStripButton b_AsstList;
        private ToolStripLabel l_AsstText;
        private ToolStripButton tb_AllaNor;
        private ToolStripButton tb_ExamDates;
        private Button b_CompExams;
        private ToolStripButton tb_VerifEye;
        private ToolStripButton tb_MandatoryReview;
    }
}
