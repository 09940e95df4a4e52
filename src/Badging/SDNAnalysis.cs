/*
 * Runs an SDN name check for a person and shows each returned result as a tree node with remarks,
 * a colored score, extra details, aliases, addresses and positive hits. The form can open empty,
 * from an employee key, or from a test-results key. With a test-results key, it looks up the
 * employee behind that row and loads the test type's answers into a combo box. After each
 * analysis, the first result's score selects the first answer whose range holds it. When saving is
 * allowed, that choice is written back to the test result row.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Badging
{
	public class SDNAnalysis: System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;
		private string mName;
		/// <summary>
		/// Set only by the test-result constructor, and it is the row that answer changes update.
		/// </summary>
		private PrimaryKey mTestResultsKey;
		/// <summary>
		/// Score of the first result from the last analysis, or 0 when nothing was found.
		/// </summary>
		private float mScore;
		/// <summary>
		/// mCanSave gates database writes. mLoading stops the selection handler from running while
		/// the answer list is being rebuilt.
		/// </summary>
		private bool mCanSave, mLoading;
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.TreeView lv_Results;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripLabel l_PersonName;
		private System.Windows.Forms.ToolStripButton b_SelectPerson;
		private System.Windows.Forms.ToolStripButton b_EditPerson;
		private System.Windows.Forms.ToolStripButton b_EditAliases;
		private System.Windows.Forms.ToolStripButton b_Documents;
		private System.Windows.Forms.ToolStripButton b_EnterName;
		private System.Windows.Forms.ToolStripComboBox cb_Answers;
		private System.ComponentModel.IContainer components;

		public SDNAnalysis(ConnMgr inConnMgr)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			SetupUI();
		}

		public SDNAnalysis(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			LoadData();
			SetupUI();
		}

		/// <summary>
		/// Only a test-result owner is accepted. The order matters: LoadAnswers fills mEmployeeKey
		/// from the test series before LoadData queries that employee.
		/// </summary>
		public SDNAnalysis(ConnMgr inConnMgr, PrimaryKey inTestResultsKey, PrimaryKey.EOwner inOwner, bool inCanSave)
		{
			InitializeComponent();
			if (inOwner != PrimaryKey.EOwner.eTestResult)
				throw new Exception("Invlaid owner for SDN analysis");
			mConnMgr = inConnMgr;
			mEmployeeKey = null;
			mTestResultsKey = inTestResultsKey;
			// Saving is never enabled without a test-results key, so the update handler can rely
			// on mTestResultsKey being set.
			mCanSave = inCanSave && mTestResultsKey != null;
			LoadAnswers();
			LoadData();
			SetupUI();
		}
		private void LoadAnswers()
		{
			mLoading = true;
			cb_Answers.Items.Clear();
			cb_Answers.Visible = false;
			if (mTestResultsKey == null) {
				mLoading = false;
				return;
			}
			// Finds the employee that owns the test series this result belongs to.
			string strSQL = "SELECT FK_Employees FROM testresults LEFT JOIN testseries ON testresults.FK_TestSeries=testseries.PK_Index WHERE testresults.PK_Index=@PK_index";
			Query qAnswer = new Query(mConnMgr, strSQL, "testresults", false);
			qAnswer.AddInputParameter("@PK_Index", mTestResultsKey);
			DataTable dt = qAnswer.Run();
			if (dt.Rows.Count == 0) {
				return;
			}
			mEmployeeKey = new PrimaryKey(dt.Rows[0]["FK_Employees"], PrimaryKey.EOwner.eUnknown);

			//now get the answers for the test type
			strSQL = "SELECT testanswers.PK_Index, testanswers.Descr, MinScore, MaxScore, Failure"
				+ " FROM testresults"
				+ " LEFT JOIN testanswers ON testresults.FK_TestTypes=testanswers.FK_TestTypes"
				+ " WHERE testresults.PK_Index=@PK_index"
				+ " ORDER BY MinScore, Descr";
			qAnswer.Reset(strSQL);
			qAnswer.AddInputParameter("@PK_Index", mTestResultsKey);
			dt = qAnswer.Run();
			qAnswer.Close();
			// Each answer's label gets its score bounds appended. For example, a Descr of Review
			// with MinScore 30 and MaxScore 70 becomes "Review (30-70)", and one with only
			// MaxScore 10 becomes "Review (<=10)".
			foreach (DataRow dr in dt.Rows) {
				string sDescr = dr["Descr"] as string;
				// The unboxing cast requires these columns to come back as single-precision
				// values. A null column becomes an open bound.
				float? fMinScore = dr.IsNull("MinScore") ? null : (float?)dr["MinScore"];
				float? fMaxScore = dr.IsNull("MaxScore") ? null : (float?)dr["MaxScore"];
				// Build description based on available constraints
				if (fMinScore == null && fMaxScore != null) {
					sDescr = string.Format("{0} (<={1})", sDescr, fMaxScore.Value);
				} else if (fMinScore != null && fMaxScore == null) {
					sDescr = string.Format("{0} (>{1})", sDescr, fMinScore.Value);
				} else if (fMinScore != null && fMaxScore != null) {
					sDescr = string.Format("{0} ({1}-{2})", sDescr, fMinScore.Value, fMaxScore.Value);
				}
				// The flag column is read as a byte, and only the value 1 counts as a failure.
				bool bFailure = (byte)dr["Failure"] == 1;
				PKListItem<SDNAnswer> it = new PKListItem<SDNAnswer>(dr, sDescr);
				it.Data = new SDNAnswer();
				it.Data.MinScore = fMinScore;
				it.Data.MaxScore = fMaxScore;
				it.Data.Failure = bFailure;
				cb_Answers.Items.Add(it);
			}
			mLoading = false;
		}
		private void SetupUI()
		{
			toolStrip1.SuspendLayout();
            // When a test result drives the form, the person is fixed, so the name-entry and
            // person-picker buttons are hidden.
            cb_Answers.Visible = cb_Answers.Items.Count > 0;
			b_EnterName.Visible = mTestResultsKey == null;
			b_SelectPerson.Visible = mTestResultsKey == null;
			b_EditPerson.Enabled = mEmployeeKey != null;
            b_EditAliases.Enabled = mEmployeeKey != null;
			b_Documents.Enabled = mEmployeeKey != null;
			toolStrip1.ResumeLayout();
		}
		private void LoadData()
		{
			// PrimaryKey.WhereClause supplies the condition, and AddWhereParms below fills its
			// parameters from the key.
			string strSQL = "SELECT FirstName, LastName, MiddleName, DOB FROM employees WHERE " + PrimaryKey.WhereClause;
			Query qEmployee = new Query(mConnMgr, strSQL, "employees", false);
			mEmployeeKey.AddWhereParms(qEmployee);
			DataTable dt = qEmployee.Run();
			qEmployee.Close();
			// Unless exactly one employee row matches, the name label is left unchanged and no
			// analysis runs.
			if (dt.Rows.Count != 1)
				return;
			//display the employee's full name minus the company and the title
			string strDOB = "";
			if (!dt.Rows[0].IsNull("DOB"))
				strDOB = ((DateTime)dt.Rows[0]["DOB"]).ToShortDateString();
			// mName is kept so the name-entry dialog can offer it as the default text.
			l_PersonName.Text = mName = string.Format("{0} {1} {2}  DOB: {3}", dt.Rows[0]["FirstName"], dt.Rows[0]["MiddleName"], dt.Rows[0]["LastName"], strDOB);
			DoAnalysis();
		}

		private void b_EditPerson_Click(object sender, System.EventArgs e)
		{
			EditPerson dlg = new EditPerson(mConnMgr, mEmployeeKey);
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				LoadData();
				SetupUI();
			}
		}

		private void b_EditAliases_Click(object sender, System.EventArgs e)
		{
			if (mEmployeeKey == null)
				return;
			EmpAliases dlg = new EmpAliases(mConnMgr, mEmployeeKey);
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				DoAnalysis();
				SetupUI();
			}
		}
		/// <summary>
		/// Shows a wait message, has SDNProcessor check the stored employee record, then hands the
		/// results and the message window to the overload, which closes it.
		/// </summary>
		private void DoAnalysis()
		{
			if (mEmployeeKey == null)
				return;

			FloatingMessageBox dlg = new FloatingMessageBox("Analyzing SDN Records", "Please wait while the SDN records are analyzed...");
			dlg.Show(this);
			SDNProcessor proc = new SDNProcessor(mConnMgr);
			System.Collections.Generic.List<SDNProcessor.SDNResults> results = proc.ValidateEmployeeRecord(mEmployeeKey);
			DoAnalysis(results, dlg);
        }
        /// <summary>
        /// Rebuilds the result tree and resets mScore to 0. Setting cb_Answers.SelectedItem here
        /// raises the selection handler whenever the selection changes, so with saving allowed the
        /// chosen answer is written immediately.
        /// </summary>
        private void DoAnalysis(System.Collections.Generic.List<SDNProcessor.SDNResults> results, FloatingMessageBox msg)
		{
			mScore = 0;
			lv_Results.Nodes.Clear();
			int minScore = 0;
			lv_Results.SuspendLayout();
			foreach (SDNProcessor.SDNResults res in results)
			{
				// With minScore at 0, only results with a negative score are left out of the tree.
				if (res.Score < minScore)
					continue;

				//create the top level item
				TreeNode topNode = lv_Results.Nodes.Add(res.Name);
				// Only results scoring above 30 start expanded.
				if (res.Score > 30)
					topNode.Expand();
				topNode.Nodes.Add(string.Format("Remarks: {0}", res.Remarks));
				TreeNode scoreNode = topNode.Nodes.Add("Score: " + res.Score.ToString());
				// Score colors by band: below 10 dark green, 10 to 29 goldenrod, 30 to 69 orange,
				// and 70 or more red.
				if (res.Score < 10)
					scoreNode.ForeColor = Color.DarkGreen;
				else if (res.Score < 30)
					scoreNode.ForeColor = Color.DarkGoldenrod;
				else if (res.Score < 70)
					scoreNode.ForeColor = Color.Orange;
				else
					scoreNode.ForeColor = Color.Red;
				TreeNode addInfoNode = topNode.Nodes.Add("Additional Information");
				addInfoNode.Nodes.Add(string.Format("OFAC Ent Num: {0}", res.OFACEntNum));
				addInfoNode.Nodes.Add(string.Format("Type: {0}", res.Type));
				addInfoNode.Nodes.Add(string.Format("Program: {0}", res.Program));
				if (res.Title != null)
					addInfoNode.Nodes.Add(string.Format("Title: {0}", res.Title));

				//show the aliases
				if (res.Aliases != null && res.Aliases.Count > 0)
				{
					TreeNode aliases = topNode.Nodes.Add("Aliases");
					aliases.Expand();
					foreach (SDNProcessor.SDNAlias alias in res.Aliases)
					{
						// The placeholders are swapped, so the alias type is shown before the
						// name.
						aliases.Nodes.Add(string.Format("{1}:  {0}", alias.Name, alias.Type));
					}
                }
                //show the address info
                if (res.Addresses != null && res.Addresses.Count > 0)
                {
                    TreeNode addresses = topNode.Nodes.Add("Addresses");
                    foreach (SDNProcessor.SDNAddress alias in res.Addresses)
					{
						addresses.Nodes.Add(string.Format("{0} {1} {2}", alias.Address, alias.City, alias.Country));
					}
                }
                //show the positive names
                if (res.PositiveNames != null && res.PositiveNames.Count > 0)
                {
                    TreeNode posNames = topNode.Nodes.Add("Positive Hits");
                    foreach (SDNProcessor.SDNName posName in res.PositiveNames)
					{
						posNames.Nodes.Add(string.Format("{0} ({1})", posName.Name, posName.Score));
					}
                }
			}
			lv_Results.ResumeLayout();
            if (msg != null)
            {
				msg.Close();
				msg.Dispose();
                msg = null;
			}
			if (results.Count == 0)
			{
				cb_Answers.SelectedItem = null;
				MessageBox.Show(this, "No matching records found.", "Analysis");
			}
			else
			{
				lv_Results.Nodes[0].EnsureVisible();
				//find the highest scoring answer
				bool bNoMatch = false;
				// The first result's score is the one compared against the answer ranges and
				// reported.
				float fMVTResult = results[0].Score;
				foreach (PKListItem<SDNAnswer> it in cb_Answers.Items)
				{
					bool bMatch = true;
					//check the score criteria
					var tMin = it.Data.MinScore;
					var tMax = it.Data.MaxScore;
					// An answer with no bounds is never picked automatically.
					if (tMin == null && tMax == null) //no score criteria (catch all case)
						continue;
					// A score matches when it is at least MinScore and below MaxScore. For
					// example, 45 matches 30–70, while 70 fails because MaxScore <= 70. Answers
					// are ordered by MinScore, so the lowest-starting range that fits wins.
					if (tMin != null && tMin > fMVTResult)
						bMatch = false;
					if (tMax != null && tMax <= fMVTResult)
						bMatch = false;

					if (bMatch)
					{
						// Set when some answer's range holds the score. It picks which message is
						// shown below.
						bNoMatch = true;
						cb_Answers.SelectedItem = it; //highest key match wins
						break;
					}
				}
				mScore = fMVTResult;
				// The message uses the selected answer's text, which was set in the loop above.
				if (bNoMatch)
					MessageBox.Show(this, string.Format("Found {0} possible matches.  The highest score is {1} and the test result has been set to {2}.", results.Count, fMVTResult, ((PKListItem)cb_Answers.SelectedItem).Text), "Analysis");
				else
				{
					cb_Answers.SelectedItem = null;
					MessageBox.Show(this, string.Format("Found {0} possible matches.  The highest score is {1}.", results.Count, fMVTResult), "Analysis");
				}
			}
		}

		private void b_Documents_Click(object sender, System.EventArgs e)
		{
			Documents dlg = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, mEmployeeKey);
			dlg.ShowDialog(this);
		}

		private void b_SelectPerson_Click(object sender, System.EventArgs e)
		{
			PickEmployee dlg = new PickEmployee(mConnMgr, true, mEmployeeKey);
			DialogResult dr = dlg.ShowDialog(this);
			// Any dialog result other than Cancel is taken as a selection.
			if (dr != DialogResult.Cancel)
			{
				mEmployeeKey = dlg.Selection;
				DoAnalysis();
				SetupUI();
			}
		}

		private void b_EnterName_Click(object sender, System.EventArgs e)
		{
			GetString dlg = new GetString(GetString.EButtonStyle.eOKCancel, "Enter Name for SDN Search", "Enter a name to check against the SDN list:", mName);
			DialogResult dr = dlg.ShowDialog(this);
			if (dr == DialogResult.Cancel)
				return;
			// Clearing the employee key makes this a free-text search that is not tied to any
			// employee record.
			mEmployeeKey = null;	
			mName = dlg.String;
			l_PersonName.Text = mName;

			FloatingMessageBox msg = new FloatingMessageBox("Analyzing SDN Records", "Please wait while the SDN records are analyzed...");
			msg.Show(this);
			SDNProcessor proc = new SDNProcessor(mConnMgr);
			// The search runs on the typed name rather than a stored record, but the same overload
			// displays the results.
			System.Collections.Generic.List<SDNProcessor.SDNResults> results = proc.ValidateName(mName);
			DoAnalysis(results, msg);

        }
		/// <summary>
		/// Returns the key of the chosen answer, or null when none is selected.
		/// </summary>
		public PrimaryKey SelectedAnswer
		{
			get
			{
				if (cb_Answers.SelectedIndex < 0)
					return null;
				else
					return ((PKListItem)cb_Answers.SelectedItem).Key;
			}
		}
		/// <summary>
		/// Returns the text of the first result node, which is that result's name, or null when the
		/// tree is empty.
		/// </summary>
		public string TopName
		{
			get
			{
				if (lv_Results.Nodes.Count == 0)
					return null;
				else
					return lv_Results.Nodes[0].Text;
			}
		}
		public float Score
		{
			get
			{
				return mScore;
			}
		}

		/// <summary>
		/// A cleared selection writes a null answer with Failed false. The Comments column gets the
		/// first result's name.
		/// </summary>
		private void cb_Answers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			if (!mCanSave)
				return;
			PKListItem<SDNAnswer> p = (PKListItem<SDNAnswer>)cb_Answers.SelectedItem;

			string sql = "UPDATE testresults SET FK_TestAnswers=@FK_TestAnswers, Failed=@Failed, Comments=@Comments WHERE " + PrimaryKey.WhereClause;
			NonQuery q = new NonQuery(mConnMgr, sql);
			q.AddInputParameter("@FK_TestAnswers", p == null ? null : p.Key);
			q.AddInputParameter("@Failed", p != null && p.Data.Failure);
			q.AddInputParameter("@Comments", lv_Results.Nodes.Count > 0 ? lv_Results.Nodes[0].Text : null);
			mTestResultsKey.AddWhereParms(q);
			q.Run();
			q.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the toolbar and result tree, applies resource-based layout, and wires the button
		/// and combo box handlers.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SDNAnalysis));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.lv_Results = new System.Windows.Forms.TreeView();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.l_PersonName = new System.Windows.Forms.ToolStripLabel();
			this.cb_Answers = new System.Windows.Forms.ToolStripComboBox();
			this.b_SelectPerson = new System.Windows.Forms.ToolStripButton();
			this.b_EditPerson = new System.Windows.Forms.ToolStripButton();
			this.b_EditAliases = new System.Windows.Forms.ToolStripButton();
			this.b_Documents = new System.Windows.Forms.ToolStripButton();
			this.b_EnterName = new System.Windows.Forms.ToolStripButton();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Results);
			resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
			this.toolStripContainer1.Name = "toolStripContainer1";
			resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
			resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			// 
			// lv_Results
			// 
			resources.ApplyResources(this.lv_Results, "lv_Results");
			this.lv_Results.FullRowSelect = true;
			this.lv_Results.HideSelection = false;
			this.lv_Results.Name = "lv_Results";
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.l_PersonName,
				this.cb_Answers,
				this.b_SelectPerson,
				this.b_EditPerson,
				this.b_EditAliases,
				this.b_Documents,
				this.b_EnterName});
			this.toolStrip1.Name = "toolStrip1";
			// 
			// l_PersonName
			// 
			resources.ApplyResources(this.l_PersonName, "l_PersonName");
			this.l_PersonName.Name = "l_PersonName";
			// 
			// cb_Answers
			// 
			resources.ApplyResources(this.cb_Answers, "cb_Answers");
			this.cb_Answers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Answers.Name = "cb_Answers";
			this.cb_Answers.SelectedIndexChanged += new System.EventHandler(this.cb_Answers_SelectedIndexChanged);
			// 
			// b_SelectPerson
			// 
			resources.ApplyResources(this.b_SelectPerson, "b_SelectPerson");
			this.b_SelectPerson.Name = "b_SelectPerson";
			this.b_SelectPerson.Click += new System.EventHandler(this.b_SelectPerson_Click);
			// 
			// b_EditPerson
			// 
			resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
			this.b_EditPerson.Name = "b_EditPerson";
			this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
			// 
			// b_EditAliases
			// 
			resources.ApplyResources(this.b_EditAliases, "b_EditAliases");
			this.b_EditAliases.Name = "b_EditAliases";
			this.b_EditAliases.Click += new System.EventHandler(this.b_EditAliases_Click);
			// 
			// b_Documents
			// 
			resources.ApplyResources(this.b_Documents, "b_Documents");
			this.b_Documents.Name = "b_Documents";
			this.b_Documents.Click += new System.EventHandler(this.b_Documents_Click);
			// 
			// b_EnterName
			// 
			resources.ApplyResources(this.b_EnterName, "b_EnterName");
			this.b_EnterName.Name = "b_EnterName";
			this.b_EnterName.Click += new System.EventHandler(this.b_EnterName_Click);
			// 
			// SDNAnalysis
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStripContainer1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SDNAnalysis";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
		}

        /// <summary>
        /// Holds one answer's score bounds and failure flag. A null bound leaves that side of the
        /// range open.
        /// </summary>
        class SDNAnswer
        {
            public float? MinScore { get; set; }
            public float? MaxScore { get; set; }
            public bool Failure { get; set; }
        }
    }
}
