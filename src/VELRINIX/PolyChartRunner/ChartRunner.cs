/*
 * Form that runs charts for one test item. The constructor disables the question and run buttons,
 * loads the item's questions, sets Score_None scoring and the default keys, and places a ChartView
 * and a ChartViewControls inside their panels. It then fills the chart combo and attaches a demo
 * source. Selecting a chart rebuilds the question list. Start and Stop switch the source, the
 * timer and the response buttons together. The options dialog changes the response keys, and
 * KeyDown checks key presses against them.
 */
using HQ.Polygraphs;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.PolyChartRunner
{
    public partial class ChartRunner : Form
    {

        #region Variables

        private ConnMgr mConnMgr;
        private PolygraphDetail.TestItem mTestItem;
        private PolyTemplate_ChartRunner mTemplate;
        private IChartSource mChartSource;
        private IScoreMethod mScoring;

        private ChartView mChartView;
        private ChartViewControls mControls;

        /// <summary>
        /// These keys are compared with KeyEventArgs.KeyCode in ChartRunner_KeyDown. LoadKeys sets
        /// their defaults, and b_Options_Click replaces them when the dialog is confirmed.
        /// </summary>
        private Keys mNextKey;
        private Keys mMarkKey;
        private Keys mYesKey;
        private Keys mNoKey;

        private System.Windows.Forms.Timer mTimer;

        #endregion

        #region Accessors
        /// <summary>
        /// Hidden stops the Forms designer from writing these key properties into
        /// InitializeComponent, so the values set in LoadKeys are not overwritten.
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Keys NextKey { get => mNextKey; set => mNextKey = value; }
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Keys MarkKey { get => mMarkKey; set => mMarkKey = value; }
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Keys YesKey { get => mYesKey; set => mYesKey = value; }
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Keys NoKey { get => mNoKey; set => mNoKey = value; }

        #endregion


        #region Initializers

        public ChartRunner(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem)
        {
            // This must run first, because every later line uses controls that InitializeComponent
            // creates.
            InitializeComponent();

            b_EditQuestion.Enabled = false;
            b_DisableQuestion.Enabled = false;

            // The response and stop buttons only come on in b_Start_Click, once the source is
            // running. Start comes on in SetupSource when the source is ready.
            b_Start.Enabled = false;
            b_Stop.Enabled = false;
            b_Next.Enabled = false;
            b_Mark.Enabled = false;
            b_Yes.Enabled = false;
            b_No.Enabled = false;

            mConnMgr = inConnMgr;
            mTestItem = inTestItem;
            // This runs before LoadCharts, which gives the same mTestItem to the chart template.
            PolygraphDetail.LoadQuestions(mConnMgr, mTestItem, false);
            mScoring = new HQ.Polygraphs.Score_None();

            LoadKeys();

            // The view must exist before SetupSource, which calls mChartView.SetSource.
            CreateChartView();
            // Setting SelectedIndex to 0 here raises cb_Chart_SelectedIndexChanged, which fills
            // the question list from mTemplate.
            LoadCharts();

            // The demo source is given six trace names.
            ChartSource_Demo demo = new ChartSource_Demo(new string[] { "P1", "P2", "PL", "CA", "SE", "EA" });
            SetupSource(demo);


        }


        private void LoadKeys()
        {
            mNextKey = Keys.F1;
            mMarkKey = Keys.F2;
            mYesKey = Keys.Subtract;
            mNoKey = Keys.Add;
        }

        private void CreateChartView()
        {

            // Clearing the panel first means a repeat call replaces the view instead of stacking a
            // second one. Each child copies its panel's size and is anchored on all four sides, so
            // it stretches when the panel resizes.
            p_Chart.Controls.Clear();

            mChartView = new ChartView();
            mChartView.Size = p_Chart.Size;
            mChartView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            p_Chart.Controls.Add(mChartView);

            p_Controls.Controls.Clear();

            mControls = new ChartViewControls();
            mControls.Size = p_Controls.Size;
            mControls.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            p_Controls.Controls.Add(mControls);


        }

        #endregion

        #region Questions

        protected void LoadCharts()
        {
            cb_Chart.Items.Clear();
            // mTemplate is created even when there is no test item. In that case, or when there
            // are no questions, the combo stays empty, nothing is selected, and LoadQuestions
            // never runs.
            mTemplate = new PolyTemplate_ChartRunner(mConnMgr);
            if (mTestItem == null)
                return;

            mTemplate.CreateQuestions(mTestItem);

            if (mTemplate.Questions.Count == 0)
                return;

            // Each question group gets one entry: its text is 1-based and Data holds the 0-based
            // index. For example, three groups give "Chart 1" to "Chart 3" with Data 0 to 2.
            for (int i = 0; i < mTemplate.Questions.Count; i++)
            {
                PKListItem<int> c = new PKListItem<int>($"Chart {i + 1}");
                c.Data = i;
                cb_Chart.Items.Add(c);
            }
            cb_Chart.SelectedIndex = 0;

        }

        protected void LoadQuestions()
        {
            lv_Questions.Items.Clear();
            // Data is the index into mTemplate.Questions that LoadCharts stored.
            var num = (cb_Chart.SelectedItem as PKListItem<int>).Data;
            foreach (PolygraphDetail.IQuestion q in mTemplate.Questions[num])
            {
                // The three strings fill the ID, Text and Status columns. Only the text column
                // gets a value here.
                string[] items = { "", q.FullQuestionText(mConnMgr, mTestItem.Language, mTestItem, true), "" };
                PKListItem<PolygraphDetail.Question> k_Listitem = new PKListItem<PolygraphDetail.Question>(q.QuestionKey, items);
                lv_Questions.Items.Add(k_Listitem);
            }

        }


        #endregion

        #region Chart data

        private void SetupSource(IChartSource inSource)
        {
            mChartSource = inSource;

            mChartView.SetSource(mChartSource);
            // Start becomes usable only when the source reports Ready. For any other state it
            // stays disabled.
            b_Start.Enabled = (mChartSource.State == IChartSource.EState.Ready);
        }

        private void SetMark()
        {

        }
        private void SetMarkYes()
        {

        }

        private void SetMarkNo()
        {

        }

        #endregion Chart data


        #region Menu

        #region Toolbar

        private void b_Options_Click(object sender, EventArgs e)
        {
            // The dialog starts with the current keys. Cancel keeps the old ones, and any other
            // result copies all four back.
            RunnerOptions o = new RunnerOptions(mConnMgr);
            o.NextKey = mNextKey;
            o.MarkKey = mMarkKey;
            o.YesKey = mYesKey;
            o.NoKey = mNoKey;
            var r = o.ShowDialog(this);
            if (r == DialogResult.Cancel)
                return;
            mNextKey = o.NextKey;
            mMarkKey = o.MarkKey;
            mYesKey = o.YesKey;
            mNoKey = o.NoKey;
        }

        private void fileToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void demoToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void noScoringToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void defaultScoringMethodToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void b_EditPerson_Click(object sender, EventArgs e)
        {
            // Opens a modal editor for the employee of the test item.
            EditPerson ep = new EditPerson(mConnMgr, mTestItem.EmployeeKey);
            ep.ShowDialog(this);
        }

        private void b_Start_Click(object sender, EventArgs e)
        {
            // While the source runs, only Stop and the response buttons are usable. b_Stop_Click
            // reverses each of these states.
            b_Start.Enabled = false;
            b_Stop.Enabled = true;
            b_Next.Enabled = true;
            b_Mark.Enabled = true;
            b_Yes.Enabled = true;
            b_No.Enabled = true;

            mChartSource.Start();

            // A new timer is made on each Start. Its interval in milliseconds is 1000 / Frequency
            // with integer division: 50 gives 20 and 3 gives 333.
            mTimer = new System.Windows.Forms.Timer();
            mTimer.Tick += MTimer_Tick;
            mTimer.Enabled = true;
            mTimer.Interval = 1000 / mChartSource.Frequency;
            mTimer.Start();

        }

        private void MTimer_Tick(object sender, EventArgs e)
        {

        }

        private void b_Stop_Click(object sender, EventArgs e)
        {
            // Stop is enabled only after b_Start_Click has run, so mTimer is already set at this
            // point.
            mTimer.Stop();
            mChartSource.Stop();
            b_Start.Enabled = true;
            b_Stop.Enabled = false;
            b_Next.Enabled = false;
            b_Mark.Enabled = false;
            b_Yes.Enabled = false;
            b_No.Enabled = false;
        }


        private void b_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        #endregion


        private void b_Next_Click(object sender, EventArgs e)
        {

        }

        private void b_Mark_Click(object sender, EventArgs e)
        {
            SetMark();
        }

        private void b_No_Click(object sender, EventArgs e)
        {
            SetMarkNo();
        }

        private void b_Yes_Click(object sender, EventArgs e)
        {
            SetMarkYes();
        }


        #endregion

        #region Keys

        /// <summary>
        /// KeyCode leaves out modifiers, so Shift+F2 still counts as the mark key. The first match
        /// is handled, and SuppressKeyPress keeps the key from reaching the focused control.
        /// </summary>
        private void ChartRunner_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == mMarkKey))
            {
                SetMark();
                e.SuppressKeyPress = true;
                return;
            }
            if ((e.KeyCode == mYesKey))
            {
                SetMarkYes();
                e.SuppressKeyPress = true;
                return;
            }
            if ((e.KeyCode == mNoKey))
            {
                SetMarkNo();
                e.SuppressKeyPress = true;
                return;
            }
        }

        #endregion

        #region Questions
        private void lv_Questions_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void lv_Questions_DoubleClick(object sender, EventArgs e)
        {

        }

        private void b_EditQuestion_Click(object sender, EventArgs e)
        {

        }

        private void b_DisableQuestion_Click(object sender, EventArgs e)
        {

        }





        #endregion

        private void cb_Chart_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs on every selection change, including the first selection made by LoadCharts.
            LoadQuestions();
        }
    }
}
