/*
 * Runs a modal dialog that edits which earlier questions or answers a test question depends on,
 * for one test type. LoadData reads the questions, their answers and the existing dependency rows
 * into an in-memory model: mQuestions holds Question objects, and each one carries its own
 * mAnswers and mDeps lists. Choosing a question in the combo rebuilds two views from that model: a
 * tree of candidates not yet used, and a list of current dependencies. Add and Remove change only
 * the model and the views, and removals are only marked Deleted. Save then walks every question's
 * dependencies and issues the matching INSERT and DELETE statements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace HQ {
    public class EditQuestionDeps : Form {
        /// <summary>
        /// One non-deprecated row of testquestions; mDeps holds the dependencies of this question
        /// (rows whose DepQuestion is its key), and mAnswers its answers.
        /// </summary>
        private class Question : PKListItem {
            public List<Answer> mAnswers;
            public List<Dep> mDeps;
            public string mQuestion;
            public string mID;
            public Question(PrimaryKey inKey)
                : base(inKey) {
            }

            public override void UpdateItems() {
                Text = ToString();
            }

            public override string ToString() {
                // For example mID "7", mQuestion "Colour?" and one Dep give "7 Colour?*"; the
                // count includes Deps already marked Deleted.
                return String.Format("{0} {1}{2}", mID, mQuestion, (mDeps == null || mDeps.Count == 0) ? "" : "*");
            }

        }

        /// <summary>
        /// Tree entry offering a question as a dependency target; its children are the question's
        /// answers still free to pick.
        /// </summary>
        private class QuestionNode : TreeNode {
            public Question mQuestion;
            public QuestionNode(Question inQuestion, List<Dep> inCurrentDeps) {
                mQuestion = inQuestion;
                Text = mQuestion.ToString();

                // An answer is left out when any non-deleted Dep in inCurrentDeps points at it by
                // key. So with answers A, B, C and a live Dep on B, only A and C become child
                // nodes.
                foreach (var answer in mQuestion.mAnswers) {
                    bool found = false;
                    foreach (Dep dep in inCurrentDeps) {
                        if (!dep.Deleted && dep.mAnswer != null && dep.mAnswer.Key == answer.Key) {
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        AnswerNode answerNode = new AnswerNode(answer);
                        Nodes.Add(answerNode);
                    }
                }
            }
        }

        private class Answer : PKListItem {
            public string mAnswer;
            public Question mOwner;

            public Answer(PrimaryKey inKey)
                : base(inKey) {
            }

            public override void UpdateItems() {
                Text = ToString();
            }

            public override string ToString() {
                return String.Format("{0}", mAnswer);
            }
        }

        private class AnswerNode : TreeNode {
            public Answer mAnswer;
            public AnswerNode(Answer inAnswer) {
                mAnswer = inAnswer;
                Text = mAnswer.ToString();
            }
        }

        /// <summary>
        /// One row of testquestiondeps: it points either at a question plus a CheckIf condition, or
        /// at a single answer.
        /// </summary>
        private class Dep : PKListItem {
            public Question mQuestion;
            public Answer mAnswer;
            public Tests.ETestDepCheckIf mCheckIf;

            public Dep(PrimaryKey inKey)
                : base(inKey) {
            }

            public override void UpdateItems() {
                string[] items;
                // When mQuestion is set, it wins over mAnswer and fills the second column with the
                // CheckIf text; answer dependencies leave that column empty.
                if (mQuestion != null) {
                    items = new string[] { String.Format("{0} {1}", mQuestion.mID, mQuestion.mQuestion), Tests.CheckIf(mCheckIf) };
                    SetItems(items);
                    return;
                }

                items = null;
                if (mAnswer == null) {
                    items = new string[] { String.Format("Q?, ANSWER IS MISSING"), "" };
                } else {
                    // mOwner is set only when LoadData found the answer's question in mQuestions.
                    items = new string[] { String.Format("Q{0}, {1}", mAnswer.mOwner.mID, mAnswer.mAnswer), "" };
                }
                SetItems(items);
            }
        }
        private ConnMgr mConnMgr;
        /// <summary>
        /// Null when the first constructor is used; LoadData then fills it from the default
        /// question.
        /// </summary>
        private PrimaryKey mTestTypeKey;
        private List<Question> mQuestions;

        private IContainer components;
        private Label label1;
        private TreeView lv_Questions;
        private ListView lv_Deps;
        private Button b_Add;
        private Button b_Remove;
        private ComboBox cb_CheckIf;
        private Button b_Save;
        private Button b_Cancel;
        private ComboBox cb_Questions;
        private ColumnHeader ch_Item;
        private ColumnHeader ch_CheckIf;

        /// <summary>
        /// With no test type given, LoadData calls GetTestType, which calls AddWhereParms on
        /// inDefQuestionKey, so a null key fails there.
        /// </summary>
        public EditQuestionDeps(ConnMgr inConnMgr, PrimaryKey inDefQuestionKey) {
            InitializeComponent();
            mConnMgr = inConnMgr;
            // The CheckIf combo index is cast straight to Tests.ETestDepCheckIf in DoAddDep, so
            // index 0 is the default condition.
            cb_CheckIf.SelectedIndex = 0;
            LoadData(inDefQuestionKey);
        }

        public EditQuestionDeps(ConnMgr inConnMgr, PrimaryKey inTestTypeKey, PrimaryKey inDefQuestionKey) {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mTestTypeKey = inTestTypeKey;
            cb_CheckIf.SelectedIndex = 0;
            LoadData(inDefQuestionKey);
        }

        /// <summary>
        /// Runs three queries in order: questions first, because their keys form the IN list that
        /// the answer and dependency queries use.
        /// </summary>
        private void LoadData(PrimaryKey inDefQuestionKey) {
            if (mTestTypeKey == null) {
                GetTestType(inDefQuestionKey);
            }
            cb_Questions.Items.Clear();
            mQuestions = new List<Question>();

            // Only top-level questions (no test series) are loaded; Ordinal decides the order in
            // both the combo and the tree.
            string query = "SELECT PK_Index, ID, Question FROM testquestions WHERE FK_TestTypes=@FK_TestTypes AND FK_TestSeries IS NULL AND Deprecated=@Deprecated ORDER BY Ordinal";
            Query qry = new Query(mConnMgr, query, "testquestions");
            qry.AddInputParameter("@FK_TestTypes", mTestTypeKey);
            qry.AddInputParameter("@Deprecated", false);
            DataTable t = qry.Run();
            foreach (DataRow r in t.Rows) {
                Question question = new Question(new PrimaryKey(r, PrimaryKey.EOwner.eUnknown));
                question.mAnswers = new List<Answer>();
                question.mDeps = new List<Dep>();
                question.mQuestion = r["Question"] as string;
                question.mID = r["ID"] as string;
                question.UpdateItems();
                mQuestions.Add(question);
                cb_Questions.Items.Add(question);
            }

            // Builds a literal key list, e.g. keys 4, 9 and 12 give "(4, 9, 12)", which is reused
            // by both later queries.
            string questionKeys = "(";
            bool bFirst = true;
            foreach (var question in mQuestions) {
                if (bFirst) {
                    bFirst = false;
                } else {
                    questionKeys += ", ";
                }
                questionKeys += question.Key.Index;
            }
            questionKeys += ")";

            query = "SELECT PK_Index, Descr, FK_TestQuestions FROM testanswers WHERE Deprecated=@Deprecated AND FK_TestQuestions IN " + questionKeys + " ORDER BY Descr";
            qry.Reset(query);
            qry.AddInputParameter("@Deprecated", false);
            t = qry.Run();
            foreach (DataRow r in t.Rows) {
                Answer answer = new Answer(new PrimaryKey(r, PrimaryKey.EOwner.eUnknown));
                answer.mAnswer = r["Descr"] as string;
                PrimaryKey questionKey = new PrimaryKey(r, "FK_TestQuestions", PrimaryKey.EOwner.eUnknown);
                // Each answer is attached to its question by a linear search; an answer whose
                // question is not in mQuestions stays unattached, so FindAnswer cannot find it
                // later.
                foreach (var q in mQuestions) {
                    if (q.Key == questionKey) {
                        q.mAnswers.Add(answer);
                        answer.mOwner = q;
                        break;
                    }
                }
                answer.UpdateItems();
            }

            // No Deprecated filter is applied here; the dependencies of every loaded question are
            // read.
            query = "SELECT PK_Index, DepQuestion, FK_TestAnswers, FK_TestQuestions, CheckIf FROM testquestiondeps WHERE DepQuestion IN " + questionKeys;
            qry.Reset(query);
            t = qry.Run();
            // The DataTable returned by Run is filled before Close, so its rows stay usable below.
            qry.Close();
            foreach (DataRow r in t.Rows) {
                Question question = FindQuestion(new PrimaryKey(r, "DepQuestion", PrimaryKey.EOwner.eUnknown));
                Dep d = new Dep(new PrimaryKey(r, PrimaryKey.EOwner.eUnknown));
                question.mDeps.Add(d);
                // FK_TestQuestions is checked first, so a row carrying both keys is treated as a
                // question dependency; CheckIf is read as a byte and cast to the enum.
                if (!r.IsNull("FK_TestQuestions")) {
                    d.mQuestion = FindQuestion(new PrimaryKey(r, "FK_TestQuestions", PrimaryKey.EOwner.eUnknown));
                    d.mCheckIf = (Tests.ETestDepCheckIf)(byte)r["CheckIf"];
                } else if (!r.IsNull("FK_TestAnswers")) {
                    d.mAnswer = FindAnswer(new PrimaryKey(r, "FK_TestAnswers", PrimaryKey.EOwner.eUnknown));
                }
                d.UpdateItems();
            }

            // Setting the selection fires cb_Questions_SelectedIndexChanged, which fills both
            // views. If the default key matches no question, nothing is selected and both views
            // stay empty.
            if (inDefQuestionKey == null) {
                cb_Questions.SelectedIndex = 0;
                return;
            }
            foreach (var q in mQuestions) {
                if (q.Key == inDefQuestionKey) {
                    cb_Questions.SelectedItem = q;
                    break;
                }
            }
            return;
        }

        /// <summary>
        /// Linear search by key; returns null when nothing matches.
        /// </summary>
        private Question FindQuestion(PrimaryKey inKey) {
            foreach (Question q in mQuestions) {
                if (q.Key == inKey) {
                    return q;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the answers of every loaded question, not only the selected one.
        /// </summary>
        private Answer FindAnswer(PrimaryKey inKey) {
            foreach (Question q in mQuestions) {
                foreach (Answer a in q.mAnswers) {
                    if (a.Key == inKey) {
                        return a;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the test type of one question and throws unless exactly one row comes back.
        /// </summary>
        private void GetTestType(PrimaryKey inDefQuestionKey) {
            string Qry = "SELECT FK_TestTypes FROM testquestions WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, Qry, "testquestions");
            inDefQuestionKey.AddWhereParms(q);
            DataTable t = q.Run();
            q.Close();
            if (t.Rows.Count != 1) {
                throw new Exception("Could not find test type key");
            }
            mTestTypeKey = new PrimaryKey(t.Rows[0], "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
        }

        /// <summary>
        /// Both views derive from the selected question, so both are rebuilt on every change.
        /// </summary>
        private void cb_Questions_SelectedIndexChanged(object sender, EventArgs e) {
            Question q = cb_Questions.SelectedItem as Question;
            PopulateTree(q);
            PopulateDeps(q);
        }

        private void PopulateDeps(Question inQuestion) {
            lv_Deps.Items.Clear();
            foreach (Dep d in inQuestion.mDeps) {
                lv_Deps.Items.Add(d);
            }
        }

        /// <summary>
        /// Lists every other question unless a live Dep of the selected question already targets
        /// it; each QuestionNode then filters its own answers the same way.
        /// </summary>
        private void PopulateTree(Question inSelQuestion) {
            lv_Questions.Nodes.Clear();
            foreach (Question q in mQuestions) {
                if (q == inSelQuestion)
                    continue;
                bool found = false;
                foreach (Dep d in inSelQuestion.mDeps) {
                    if (!d.Deleted && d.mQuestion == q) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    QuestionNode qn = new QuestionNode(q, inSelQuestion.mDeps);
                    lv_Questions.Nodes.Add(qn);
                }
            }
        }

        private void b_Add_Click(object sender, EventArgs e) {
            DoAddDep();
        }

        /// <summary>
        /// Turns the selected tree node into a new Dep with a null key, adds it to the model and
        /// the list view, and removes the node so it cannot be added twice.
        /// </summary>
        private void DoAddDep() {
            if (lv_Questions.SelectedNode == null)
                return;
            if (cb_Questions.SelectedItem == null)
                return;
            Question q = cb_Questions.SelectedItem as Question;
            TreeNode n = lv_Questions.SelectedNode;
            if (n is QuestionNode) {
                QuestionNode qn = (QuestionNode)n;
                Dep d = new Dep(null);
                d.mQuestion = qn.mQuestion;
                // This relies on the combo item order matching the enum values.
                d.mCheckIf = (Tests.ETestDepCheckIf)cb_CheckIf.SelectedIndex;
                d.UpdateItems();
                q.mDeps.Add(d);
                lv_Deps.Items.Add(d);
                // Only the clicked node goes; removing an answer node leaves its question node in
                // the tree.
                lv_Questions.Nodes.Remove(n);
                return;
            }
            if (n is AnswerNode) {
                AnswerNode qn = (AnswerNode)n;
                Dep d = new Dep(null);
                // Answer dependencies carry no CheckIf; Save stores 0 for them.
                d.mAnswer = qn.mAnswer;
                d.UpdateItems();
                q.mDeps.Add(d);
                lv_Deps.Items.Add(d);
                lv_Questions.Nodes.Remove(n);
                return;
            }
        }

        private void b_Remove_Click(object sender, EventArgs e) {
            DoRemoveDep();
        }

        /// <summary>
        /// The Dep is marked Deleted and stays in mDeps, so that Save can still issue its DELETE;
        /// rebuilding the tree brings the freed question or answer back as a candidate.
        /// </summary>
        private void DoRemoveDep() {
            if (lv_Deps.SelectedItems.Count == 0)
                return;
            if (cb_Questions.SelectedItem == null)
                return;
            Question q = cb_Questions.SelectedItem as Question;
            // lv_Deps has MultiSelect off, so at most one item is selected.
            Dep d = (Dep)lv_Deps.SelectedItems[0];
            d.Deleted = true;
            lv_Deps.Items.Remove(d);
            PopulateTree(q);
        }

        private void lv_Questions_AfterSelect(object sender, TreeViewEventArgs e) {
            b_Add.Enabled = lv_Questions.SelectedNode != null;
            // CheckIf applies only to question dependencies, so the combo is enabled only for a
            // QuestionNode.
            cb_CheckIf.Enabled = lv_Questions.SelectedNode is QuestionNode;
        }

        private void lv_Deps_SelectedIndexChanged(object sender, EventArgs e) {
            b_Remove.Enabled = lv_Deps.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Covers the Deps of all questions, including ones edited under an earlier selection.
        /// Statements run one by one, so an exception partway leaves the earlier ones already
        /// executed and the dialog open.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e) {
            NonQuery nq = new NonQuery(mConnMgr);
            foreach (Question q in mQuestions) {
                foreach (Dep d in q.mDeps) {
                    if (d.Deleted) {
                        // A deleted Dep that was never stored needs no statement and is skipped.
                        if (!d.New) {
                            string Qry = "DELETE FROM testquestiondeps WHERE " + PrimaryKey.WhereClause;
                            nq.Reset(Qry);
                            d.Key.AddWhereParms(nq);
                            nq.Run();
                            continue;
                        }
                        continue;
                    }
                    if (d.New) {
                        // Uses the MySQL INSERT ... SET form; the unused foreign key is written as
                        // null.
                        string Qry = "INSERT testquestiondeps SET DepQuestion=@DepQuestion, FK_TestAnswers=@FK_TestAnswers,FK_TestQuestions=@FK_TestQuestions, CheckIf=@CheckIf";
                        nq.Reset(Qry);
                        nq.AddInputParameter("@DepQuestion", q.Key);
                        nq.AddInputParameter("@FK_TestAnswers", d.mAnswer != null ? d.mAnswer.Key : null);
                        nq.AddInputParameter("@FK_TestQuestions", d.mQuestion != null ? d.mQuestion.Key : null);
                        nq.AddInputParameter("@CheckIf", d.mQuestion != null ? (int)d.mCheckIf : 0);
                        nq.Run();
                        continue;
                    }
                    // Existing rows cannot be edited in place, only removed and added again.
                    if (d.Changed) {
                        throw new Exception("Unsupported operation");
                    }
                }
            }
            nq.Close();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void lv_Questions_DoubleClick(object sender, EventArgs e) {
            DoAddDep();
        }

        private void lv_Deps_DoubleClick(object sender, EventArgs e) {
            DoRemoveDep();
        }

        /// <summary>
        /// Standard form disposal: releases designer components before the base class.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the six cb_CheckIf items come from resources in index order, and
        /// DoAddDep depends on that order.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditQuestionDeps));
            label1 = new Label();
            lv_Questions = new TreeView();
            lv_Deps = new ListView();
            ch_Item = new ColumnHeader();
            ch_CheckIf = new ColumnHeader();
            b_Add = new Button();
            b_Remove = new Button();
            cb_CheckIf = new ComboBox();
            b_Save = new Button();
            b_Cancel = new Button();
            cb_Questions = new ComboBox();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // lv_Questions
            // 
            resources.ApplyResources(lv_Questions, "lv_Questions");
            lv_Questions.FullRowSelect = true;
            lv_Questions.Name = "lv_Questions";
            lv_Questions.AfterSelect += new TreeViewEventHandler(lv_Questions_AfterSelect);
            lv_Questions.DoubleClick += new EventHandler(lv_Questions_DoubleClick);
            // 
            // lv_Deps
            // 
            resources.ApplyResources(lv_Deps, "lv_Deps");
            lv_Deps.Columns.AddRange(new ColumnHeader[] { ch_Item, ch_CheckIf });
            lv_Deps.FullRowSelect = true;
            lv_Deps.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lv_Deps.MultiSelect = false;
            lv_Deps.Name = "lv_Deps";
            lv_Deps.UseCompatibleStateImageBehavior = false;
            lv_Deps.View = View.Details;
            lv_Deps.SelectedIndexChanged += new EventHandler(lv_Deps_SelectedIndexChanged);
            lv_Deps.DoubleClick += new EventHandler(lv_Deps_DoubleClick);
            // 
            // ch_Item
            // 
            resources.ApplyResources(ch_Item, "ch_Item");
            // 
            // ch_CheckIf
            // 
            resources.ApplyResources(ch_CheckIf, "ch_CheckIf");
            // 
            // b_Add
            // 
            resources.ApplyResources(b_Add, "b_Add");
            b_Add.Name = "b_Add";
            b_Add.UseVisualStyleBackColor = true;
            b_Add.Click += new EventHandler(b_Add_Click);
            // 
            // b_Remove
            // 
            resources.ApplyResources(b_Remove, "b_Remove");
            b_Remove.Name = "b_Remove";
            b_Remove.UseVisualStyleBackColor = true;
            b_Remove.Click += new EventHandler(b_Remove_Click);
            // 
            // cb_CheckIf
            // 
            resources.ApplyResources(cb_CheckIf, "cb_CheckIf");
            cb_CheckIf.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_CheckIf.FormattingEnabled = true;
            cb_CheckIf.Items.AddRange(new object[] {
                resources.GetString("cb_CheckIf.Items"),
                resources.GetString("cb_CheckIf.Items1"),
                resources.GetString("cb_CheckIf.Items2"),
                resources.GetString("cb_CheckIf.Items3"),
                resources.GetString("cb_CheckIf.Items4"),
                resources.GetString("cb_CheckIf.Items5") });
            cb_CheckIf.Name = "cb_CheckIf";
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.UseVisualStyleBackColor = true;
            b_Save.Click += new EventHandler(b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.UseVisualStyleBackColor = true;
            // 
            // cb_Questions
            // 
            resources.ApplyResources(cb_Questions, "cb_Questions");
            cb_Questions.DropDownStyle = ComboBoxStyle.DropDownList;
            cb_Questions.FormattingEnabled = true;
            cb_Questions.Name = "cb_Questions";
            cb_Questions.SelectedIndexChanged += new EventHandler(cb_Questions_SelectedIndexChanged);
            // 
            // EditQuestionDeps
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(cb_Questions);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(cb_CheckIf);
            Controls.Add(b_Remove);
            Controls.Add(b_Add);
            Controls.Add(lv_Deps);
            Controls.Add(lv_Questions);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "EditQuestionDeps";
            ShowInTaskbar = false;
            ResumeLayout(false);
        }
    }
}
