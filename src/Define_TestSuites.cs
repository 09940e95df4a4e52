/*
 * Lists test suite rows from the testtypes table, joined to their contracts, and lets the user
 * filter them, edit them, duplicate them and assign them to a contract. LoadData runs the query
 * and caches one TestSuiteItem per row in mSuites. BuildList fills lv_Suites from that cache using
 * the type dropdown, the deprecated and custom checkboxes and the search text. It reloads from the
 * database only when passed true. Handlers call BuildList(true) after a dialog saves changes and
 * BuildList(false) when only a filter changes. Duplication copies a suite, its answers,
 * dependencies and questions between a BEGIN and a COMMIT.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.DevSupport;
using HQ.Polygraphs;

namespace HQ {
    /// <summary>
    /// Dialog form. Every database call goes through mConnMgr, and mContractKey, when set, limits
    /// the form to the suites of a single contract.
    /// </summary>
    public class Define_TestSuites : Form {
        private ConnMgr mConnMgr;
        /// <summary>
        /// Null means all contracts are listed. When set, LoadData adds an FK_Contracts filter, the
        /// custom-contract checkbox is hidden, and new suites from b_AddSuite receive this key.
        /// </summary>
        private PrimaryKey mContractKey;
        
        /// <summary>
        /// List row that also carries the row values BuildList and the contract menu need. Its
        /// sub-items come from the tList array in LoadData: 0 blank icon column, 1 name, 2 version,
        /// 3 description, 4 type text, 5 contract name.
        /// </summary>
        class TestSuiteItem : PKListItem {
            public PrimaryKey ClientKey { get; set; }
            
            public PrimaryKey ContractKey { get; set; }
            
            public bool Deprecated { get; set; }
            
            public Tests.ETestTypes TestType { get; set; }
            
            public TestSuiteItem(DataRow inRow, string[] inItems)
                    : base(inRow, inItems) {
                // The LEFT JOIN gives null contract columns for suites without a contract, so both
                // keys stay null. BuildList treats a null ContractKey as a non-custom suite.
                if (!inRow.IsNull("FK_Clients")) {
                    ClientKey = new PrimaryKey(inRow, "FK_Clients");
                }
                if (!inRow.IsNull("ContractKey")) {
                    ContractKey = new PrimaryKey(inRow, "ContractKey");
                }
                Deprecated = Query.ExtractBool(inRow, "Deprecated", false);
                // Type is read as a long and then cast to the enum, so the column must be
                // non-null.
                TestType = (Tests.ETestTypes)(long)inRow["Type"];
            }
        }

        /// <summary>
        /// Cache filled by LoadData. BuildList filters it in memory without querying again.
        /// </summary>
        private System.Collections.Generic.List<TestSuiteItem> mSuites = new System.Collections.Generic.List<TestSuiteItem>();
        private ListView lv_Suites;
        private Button b_AddSuite;
        private ColumnHeader ch_Name;
        private ColumnHeader ch_Descr;
        private ColumnHeader ch_Type;
        private CheckBox c_ShowAll;
        private Button b_EditSuite;
        private Button b_DupSuite;
        private CheckBox c_ShowCustom;
        private Button p_PrintQuestions;
        private Button b_TestDefs;
        private ColumnHeader ch_Icon;
        private ColumnHeader ch_Version;
        private ImageList imageList1;
        private ColumnHeader ch_Contract;
        private Button b_AddMaster;
        private TextBox t_Search;
        private ComboBox cb_Type;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem ms_AssignContract;
        private Button b_VerifEye;
        private System.ComponentModel.IContainer components;

        public Define_TestSuites(ConnMgr inConnMgr) {
            InitializeComponent();
            // Index 1 starts the form on the polygraph contract types filter. This change raises
            // SelectedIndexChanged, which only rebuilds an empty list because mSuites has not been
            // loaded yet.
            cb_Type.SelectedIndex = 1;
            new StringSorter(lv_Suites, 1, true);
            SearchManager tSearchMgr = new SearchManager(t_Search, 3);
            // Search changes re-filter the cached suites and do not requery.
            tSearchMgr.DoSearch += delegate(object inField, string inText) {
                BuildList(false);
            };
            mConnMgr = inConnMgr;
            // The first build must reload so that mSuites holds data.
            BuildList(true);
        }
        
        public Define_TestSuites(ConnMgr inConnMgr, PrimaryKey inContractKey) {
            InitializeComponent();
            cb_Type.SelectedIndex = 1;
            new StringSorter(lv_Suites, 1, true);
            SearchManager tSearchMgr = new SearchManager(t_Search, 3);
            tSearchMgr.DoSearch += delegate(object inField, string inText) {
                BuildList(false);
            };
            mConnMgr = inConnMgr;
            mContractKey = inContractKey;
            // BuildList ignores c_ShowCustom whenever mContractKey is set, so the checkbox is
            // hidden in that case.
            c_ShowCustom.Visible = mContractKey == null;
            BuildList(true);
        }
        
        protected void LoadData() {
            mSuites.Clear();
            
            // The LEFT JOIN keeps suites that have no contract. Rows whose Type equals the
            // parameter value 0 are excluded.
            String tQuery = "SELECT testtypes.*, contracts.FK_Clients, contracts.PK_Index AS ContractKey, " +
                "contracts.Name AS ContractName, Deprecated " +
                "FROM testtypes LEFT JOIN contracts ON testtypes.FK_Contracts=contracts.PK_Index " +
                "WHERE Type!=@Type";
            if (mContractKey != null) {
                tQuery += " AND FK_Contracts=@FK_Contracts";
            }
            tQuery += " ORDER BY Name";
            Query tQry = new Query(mConnMgr, tQuery, "testtypes");
            tQry.AddInputParameter("@Type", (object)0);
            if (mContractKey != null) {
                tQry.AddInputParameter("@FK_Contracts", mContractKey);
            }
            DataTable tTbl = tQry.Run();
            tQry.Close();
            foreach (DataRow tRow in tTbl.Rows) {
                Tests.ETestTypes tTestType = (Tests.ETestTypes)(long)tRow["Type"];
                long tPK = (long)tRow["PK_Index"];
                // Only suites whose type is exactly ePolygraphQs get their key appended, e.g. key
                // 42 shows as the type name followed by " (42)".
                String tPolySuffix = tTestType == Tests.ETestTypes.ePolygraphQs ?
                        " (" + tPK + ")" : "";
                // The order of this array fixes the sub-item indices that BuildList (1 and 3) and
                // ms_AssignContract_Click (5) rely on.
                string[] tList = { "", tRow["Name"] as String,
                        tRow["Version"] as String,
                        tRow.IsNull("Descr") ? "" : tRow["Descr"] as String,
                        Tests.TypeName(tTestType) + tPolySuffix,
                        tRow["ContractName"] as String };
                TestSuiteItem tItem = new TestSuiteItem(tRow, tList);
                // The bits are tested in order, so a type with both the eye detect and polygraph
                // bits gets image 3. Images 3, 4, 1 and 0 match keys set on imageList1, and image
                // 2 is never assigned here.
                if ((tTestType & Tests.ETestTypes.eEyeDetect) != 0) {
                    tItem.ImageIndex = 3;
                } else if ((tTestType & Tests.ETestTypes.eVerifEye) != 0) {
                    tItem.ImageIndex = 4;
                } else if ((tTestType & Tests.ETestTypes.ePolygraphQs) != 0) {
                    tItem.ImageIndex = 1;
                } else {
                    tItem.ImageIndex = 0;
                }
                if (tItem.Deprecated) {
                    tItem.ForeColor = Color.Gray;
                }
                mSuites.Add(tItem);
            }
        }

        /// <summary>
        /// Pass true after the database has changed. Pass false to re-apply the filters to the
        /// cached mSuites.
        /// </summary>
        protected void BuildList(bool inForceReload) {
            if (inForceReload) {
                LoadData();
            }
            
            lv_Suites.Items.Clear();
            String tSearch = t_Search.Text;
            // An empty search box becomes null, which means no text filter.
            if (tSearch.Length == 0) {
                tSearch = null;
            }
            foreach (TestSuiteItem tSuite in mSuites) {
                // Deprecated suites stay hidden unless c_ShowAll is checked.
                if (!c_ShowAll.Checked && tSuite.Deprecated) {
                    continue;
                }
                bool tVisible = true;
                // Index 0, or any index not listed, leaves tVisible true and shows every type.
                // Cases 1 and 6 test opposite results of the same bitmask, so each suite appears
                // under exactly one of them.
                switch (cb_Type.SelectedIndex) {
                case 1:     // polygraph contract types
                    tVisible = (tSuite.TestType & Tests.ETestTypes.eAllowPolyContractTypes) != 0;
                    break;
                case 2:     // polygraph
                    tVisible = tSuite.TestType == Tests.ETestTypes.ePolygraphQs;
                    break;
                case 3:     // eye detect
                    tVisible = tSuite.TestType == Tests.ETestTypes.eEyeDetect;
                    break;
                case 4:     // verif eye
                    tVisible = tSuite.TestType == Tests.ETestTypes.eVerifEye;
                    break;
                case 5:     // questionnaire
                    tVisible = tSuite.TestType == Tests.ETestTypes.eQuestionnaire;
                    break;
                case 6:     // any other contract
                    tVisible = (tSuite.TestType & Tests.ETestTypes.eAllowPolyContractTypes) == 0;
                    break;
                }
                if (!tVisible) {
                    continue;
                }
                // A search replaces the custom-contract rule. A contract suite whose name or
                // description matches is shown even when c_ShowCustom is unchecked.
                if (tSearch != null) {
                    // We're searching in the name and descr fields.
                    tVisible = tSuite.SubItems[1].Text.Contains(tSearch,
                            StringComparison.OrdinalIgnoreCase) ||
                            tSuite.SubItems[3].Text.Contains(tSearch,
                            StringComparison.OrdinalIgnoreCase);
                } else if (!c_ShowCustom.Checked && mContractKey == null) {
                    // We don't want to see custom contracts since we're not searching.
                    tVisible = tSuite.ContractKey == null;
                }
                if (tVisible) {
                    lv_Suites.Items.Add(tSuite);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_TestSuites));
            lv_Suites = new System.Windows.Forms.ListView();
            ch_Icon = new System.Windows.Forms.ColumnHeader();
            ch_Name = new System.Windows.Forms.ColumnHeader();
            ch_Version = new System.Windows.Forms.ColumnHeader();
            ch_Descr = new System.Windows.Forms.ColumnHeader();
            ch_Type = new System.Windows.Forms.ColumnHeader();
            ch_Contract = new System.Windows.Forms.ColumnHeader();
            contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
            ms_AssignContract = new System.Windows.Forms.ToolStripMenuItem();
            imageList1 = new System.Windows.Forms.ImageList(components);
            b_AddSuite = new System.Windows.Forms.Button();
            c_ShowAll = new System.Windows.Forms.CheckBox();
            b_EditSuite = new System.Windows.Forms.Button();
            b_DupSuite = new System.Windows.Forms.Button();
            c_ShowCustom = new System.Windows.Forms.CheckBox();
            p_PrintQuestions = new System.Windows.Forms.Button();
            b_TestDefs = new System.Windows.Forms.Button();
            b_AddMaster = new System.Windows.Forms.Button();
            t_Search = new System.Windows.Forms.TextBox();
            cb_Type = new System.Windows.Forms.ComboBox();
            b_VerifEye = new System.Windows.Forms.Button();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // lv_Suites
            // 
            resources.ApplyResources(lv_Suites, "lv_Suites");
            lv_Suites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Icon, ch_Name, ch_Version, ch_Descr, ch_Type, ch_Contract });
            lv_Suites.ContextMenuStrip = contextMenuStrip1;
            lv_Suites.FullRowSelect = true;
            lv_Suites.GridLines = true;
            lv_Suites.MultiSelect = false;
            lv_Suites.Name = "lv_Suites";
            lv_Suites.SmallImageList = imageList1;
            lv_Suites.UseCompatibleStateImageBehavior = false;
            lv_Suites.View = System.Windows.Forms.View.Details;
            lv_Suites.DoubleClick += lv_Suites_DoubleClick;
            // 
            // ch_Icon
            // 
            resources.ApplyResources(ch_Icon, "ch_Icon");
            // 
            // ch_Name
            // 
            resources.ApplyResources(ch_Name, "ch_Name");
            // 
            // ch_Version
            // 
            resources.ApplyResources(ch_Version, "ch_Version");
            // 
            // ch_Descr
            // 
            resources.ApplyResources(ch_Descr, "ch_Descr");
            // 
            // ch_Type
            // 
            resources.ApplyResources(ch_Type, "ch_Type");
            // 
            // ch_Contract
            // 
            resources.ApplyResources(ch_Contract, "ch_Contract");
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { ms_AssignContract });
            contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
            // 
            // ms_AssignContract
            // 
            ms_AssignContract.Name = "ms_AssignContract";
            resources.ApplyResources(ms_AssignContract, "ms_AssignContract");
            ms_AssignContract.Click += ms_AssignContract_Click;
            // 
            // imageList1
            // 
            imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = Color.Transparent;
            imageList1.Images.SetKeyName(0, "report.png");
            imageList1.Images.SetKeyName(1, "polymain.bmp");
            imageList1.Images.SetKeyName(2, "ExamTracker.png");
            imageList1.Images.SetKeyName(3, "icon-eye-open16.png");
            imageList1.Images.SetKeyName(4, "verifeye16.png");
            // 
            // b_AddSuite
            // 
            resources.ApplyResources(b_AddSuite, "b_AddSuite");
            b_AddSuite.Name = "b_AddSuite";
            b_AddSuite.Click += b_AddSuite_Click;
            // 
            // c_ShowAll
            // 
            resources.ApplyResources(c_ShowAll, "c_ShowAll");
            c_ShowAll.Name = "c_ShowAll";
            c_ShowAll.CheckedChanged += c_ShowAll_CheckedChanged;
            // 
            // b_EditSuite
            // 
            resources.ApplyResources(b_EditSuite, "b_EditSuite");
            b_EditSuite.Name = "b_EditSuite";
            b_EditSuite.Click += b_EditSuite_Click;
            // 
            // b_DupSuite
            // 
            resources.ApplyResources(b_DupSuite, "b_DupSuite");
            b_DupSuite.Name = "b_DupSuite";
            b_DupSuite.Click += b_DupSuite_Click;
            // 
            // c_ShowCustom
            // 
            resources.ApplyResources(c_ShowCustom, "c_ShowCustom");
            c_ShowCustom.Name = "c_ShowCustom";
            c_ShowCustom.CheckedChanged += c_ShowCustom_CheckedChanged;
            // 
            // p_PrintQuestions
            // 
            resources.ApplyResources(p_PrintQuestions, "p_PrintQuestions");
            p_PrintQuestions.Name = "p_PrintQuestions";
            p_PrintQuestions.Click += p_PrintQuestions_Click;
            // 
            // b_TestDefs
            // 
            resources.ApplyResources(b_TestDefs, "b_TestDefs");
            b_TestDefs.Name = "b_TestDefs";
            b_TestDefs.Click += b_TestDefs_Click;
            // 
            // b_AddMaster
            // 
            resources.ApplyResources(b_AddMaster, "b_AddMaster");
            b_AddMaster.Name = "b_AddMaster";
            b_AddMaster.Click += b_AddMaster_Click;
            // 
            // t_Search
            // 
            resources.ApplyResources(t_Search, "t_Search");
            t_Search.Name = "t_Search";
            // 
            // cb_Type
            // 
            resources.ApplyResources(cb_Type, "cb_Type");
            cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Type.FormattingEnabled = true;
            cb_Type.Items.AddRange(new object[] { resources.GetString("cb_Type.Items"), resources.GetString("cb_Type.Items1"), resources.GetString("cb_Type.Items2"), resources.GetString("cb_Type.Items3"), resources.GetString("cb_Type.Items4"), resources.GetString("cb_Type.Items5"), resources.GetString("cb_Type.Items6") });
            cb_Type.Name = "cb_Type";
            cb_Type.SelectedIndexChanged += cb_Type_SelectedIndexChanged;
            // 
            // b_VerifEye
            // 
            resources.ApplyResources(b_VerifEye, "b_VerifEye");
            b_VerifEye.Name = "b_VerifEye";
            b_VerifEye.Click += b_VerifEye_Click;
            // 
            // Define_TestSuites
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(b_VerifEye);
            Controls.Add(cb_Type);
            Controls.Add(t_Search);
            Controls.Add(b_AddMaster);
            Controls.Add(b_TestDefs);
            Controls.Add(p_PrintQuestions);
            Controls.Add(c_ShowCustom);
            Controls.Add(b_DupSuite);
            Controls.Add(b_EditSuite);
            Controls.Add(c_ShowAll);
            Controls.Add(b_AddSuite);
            Controls.Add(lv_Suites);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Define_TestSuites";
            ShowInTaskbar = false;
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Event Handling Methods

        private void c_ShowAll_CheckedChanged(object sender, EventArgs e) {
            BuildList(false);
        }

        /// <summary>
        /// New suites start as eTopLevel and belong to mContractKey, which may be null.
        /// </summary>
        private void b_AddSuite_Click(object sender, EventArgs e) {
            EditTestSuite tTestSuiteDlg = new EditTestSuite(mConnMgr,
                    Tests.ETestTypes.eTopLevel, mContractKey);
            if (tTestSuiteDlg.ShowDialog(this) == DialogResult.OK) {
                BuildList(true);
            }
        }

        /// <summary>
        /// Shared by the Edit button and double-click. MultiSelect is off, so SelectedItems[0] is
        /// the only selection.
        /// </summary>
        protected void DoEdit() {
            if (lv_Suites.SelectedItems.Count == 0) {
                return;
            }
            // A suite with the eMasterExam bit opens EditMasterSuite; any other suite opens
            // EditTestSuite. Only an OK result reloads the list.
            PKListItem tSuite = (PKListItem)lv_Suites.SelectedItems[0];

            // A master suite opens in its own editor.
            Form tTestSuiteDlg = (tSuite is TestSuiteItem tItem && (tItem.TestType & Tests.ETestTypes.eMasterExam) != 0)
                ? new EditMasterSuite(mConnMgr, tSuite.Key) : (Form)new EditTestSuite(mConnMgr, tSuite.Key);
            if (tTestSuiteDlg.ShowDialog(this) == DialogResult.OK) {
                BuildList(true);
            }
        }

        private void b_EditSuite_Click(object sender, EventArgs e) {
            DoEdit();
        }

        private void lv_Suites_DoubleClick(object sender, EventArgs e) {
            DoEdit();
        }

        /// <summary>
        /// Converts DBNull to null so copied columns are passed as null parameters.
        /// </summary>
        private Object Extract(DataRow inRow, String inField) {
            if (inRow.IsNull(inField)) {
                return null;
            }
            return inRow[inField];
        }

        /// <summary>
        /// Copies the selected suite under the name and description chosen in DupTestOptions, then
        /// reloads the list.
        /// </summary>
        private void b_DupSuite_Click(object sender, EventArgs e) {
            if (lv_Suites.SelectedItems.Count == 0) {
                return;
            }
            PKListItem tSuite = (PKListItem)lv_Suites.SelectedItems[0];

            DupTestOptions tOptions = new DupTestOptions(mConnMgr, tSuite.Key);
            // Only Cancel aborts; any other dialog result goes on to the copy.
            if (tOptions.ShowDialog(this) == DialogResult.Cancel) {
                return;
            }

            FloatingMessageBox tMsgBox = new FloatingMessageBox("Duplicating Test Suite",
                    "Please wait.  This may take several minutes.");
            tMsgBox.Show(this);

            // The source row is read again in full because the cached item lacks columns such as
            // WebVideo and Hint. If the key does not match exactly one row, the method returns at
            // this point.
            String tQuery = "SELECT * FROM testtypes WHERE " + PrimaryKey.WhereClause;
            Query tQry = new Query(mConnMgr, tQuery, "testtypes");
            tSuite.Key.AddWhereParms(tQry);
            DataTable tTbl = tQry.Run();
            if (tTbl.Rows.Count != 1) {
                return;
            }

            DataRow tTestType = tTbl.Rows[0];

            // Every insert below runs between this BEGIN and the COMMIT near the end of the
            // method.
            tQuery = "BEGIN";
            NonQuery tNonQry = new NonQuery(mConnMgr, tQuery);
            tNonQry.Run();

            // Most columns are copied from the source row. Name and Descr come from the options
            // dialog, and Deprecated is always false.
            tQuery = "INSERT INTO testtypes SET Name=@Name, Descr=@Descr, Type=@Type, " +
                    "Deprecated=@Deprecated, FK_Contracts=@FK_Contracts," +
                    "WebVideo=@WebVideo, WebVideo1=@WebVideo1, AudioDoc=@AudioDoc, UseCBSV=@UseCBSV, " +
                    "Explanation=@Explanation, FK_TestTypeDef=@FK_TestTypeDef," +
                    "Hint=@Hint, FK_Criteria=@FK_Criteria, UseSDN=@UseSDN";
            tNonQry.Reset(tQuery);
            tNonQry.AddInputParameter("@Name", tOptions.TestName);
            tNonQry.AddInputParameter("@Descr", tOptions.TestDescr);
            tNonQry.AddInputParameter("@Type", tTestType["Type"]);
            tNonQry.AddInputParameter("@Deprecated", false);
            tNonQry.AddInputParameter("@FK_Contracts", tTestType["FK_Contracts"]);
            tNonQry.AddInputParameter("@WebVideo", tTestType["WebVideo"]);
            tNonQry.AddInputParameter("@WebVideo1", tTestType["WebVideo1"]);
            tNonQry.AddInputParameter("@AudioDoc", tTestType["AudioDoc"]);
            tNonQry.AddInputParameter("@UseCBSV", tTestType["UseCBSV"]);
            tNonQry.AddInputParameter("@Explanation", tTestType["Explanation"]);
            tNonQry.AddInputParameter("@FK_TestTypeDef", tTestType["FK_TestTypeDef"]);
            tNonQry.AddInputParameter("@Hint", tTestType["Hint"]);
            tNonQry.AddInputParameter("@FK_Criteria", tTestType["FK_Criteria"]);
            tNonQry.AddInputParameter("@UseSDN", tTestType["UseSDN"]);
            // Run with a table name returns the new row's key, which becomes the FK_TestTypes or
            // MainTest of every copied child row.
            PrimaryKey tNewTestKey = tNonQry.Run("testtypes");

            // Copy the test answers

            tQuery = "SELECT * FROM testanswers WHERE FK_TestTypes=@FK_TestTypes AND Deprecated=@Deprecated";
            tQry.Reset(tQuery);
            tQry.AddInputParameter("@FK_TestTypes", tSuite.Key);
            tQry.AddInputParameter("@Deprecated", false);
            tTbl = tQry.Run();
            tQuery = "INSERT INTO testanswers SET Descr=@Descr, FK_TestTypes=@FK_TestTypes, Failure=@Failure," +
                    "`Default`=@Default, FK_TestQuestions=@FK_TestQuestions, Deprecated=@Deprecated";
            foreach (DataRow tRow in tTbl.Rows) {
                tNonQry.Reset(tQuery);
                tNonQry.AddInputParameter("@Descr", Extract(tRow, "Descr"));
                tNonQry.AddInputParameter("@FK_TestTypes", tNewTestKey);
                tNonQry.AddInputParameter("@Failure", Extract(tRow, "Failure"));
                tNonQry.AddInputParameter("@Default", Extract(tRow, "Default"));
                tNonQry.AddInputParameter("@FK_TestQuestions", Extract(tRow, "FK_TestQuestions"));
                tNonQry.AddInputParameter("@Deprecated", false);
                tNonQry.Run();
            }

            // Recreate dependencies.  Do this before adding test questions because there can be
            // a circular reference to questions copied.

            tQuery = "SELECT SubTest FROM testdeps WHERE MainTest=@MainTest";
            tQry.Reset(tQuery);
            tQry.AddInputParameter("@MainTest", tSuite.Key);
            tTbl = tQry.Run();
            tQuery = "INSERT INTO testdeps SET MainTest=@MainTest, SubTest=@SubTest";
            foreach (DataRow tRow in tTbl.Rows) {
                tNonQry.Reset(tQuery);
                tNonQry.AddInputParameter("@MainTest", tNewTestKey);
                tNonQry.AddInputParameter("@SubTest", Extract(tRow, "SubTest"));
                tNonQry.Run();
            }

            // Copy the questions

            tQuery = "SELECT * FROM testquestions WHERE FK_TestTypes=@FK_TestTypes AND FK_TestResults IS NULL " +
                    "AND Deprecated=@Deprecated";
            tQry.Reset(tQuery);
            tQry.AddInputParameter("@FK_TestTypes", tSuite.Key);
            tQry.AddInputParameter("@Deprecated", false);
            tTbl = tQry.Run();
            tQuery = "INSERT INTO testquestions SET FK_TestTypes=@FK_TestTypes, Question=@Question, " +
                    "Type=@Type, Charts=@Charts, ID=@ID, Ordinal=@Ordinal, FK_RefQuestion=@FK_RefQuestion";
            String tQueryAns = "SELECT * FROM testanswers WHERE FK_TestQuestions=@FK_TestQuestions " +
                    "AND Deprecated=@Deprecated";
            String tInsQueryAns = "INSERT INTO testanswers SET Descr=@Descr, FK_TestTypes=@FK_TestTypes, " +
                    "Failure=@Failure,`Default`=@Default, FK_TestQuestions=@FK_TestQuestions, Deprecated=@Deprecated";
            // Answers for each copied question are read and inserted through their own Query and
            // NonQuery objects.
            Query tQryAns = new Query(mConnMgr, tQueryAns, "testanswers");
            NonQuery tNonQryAns = new NonQuery(mConnMgr, tInsQueryAns);
            foreach (DataRow tRow in tTbl.Rows) {
                // The Type column is read as a Byte. DupPolyQs and DupNormalQs decide
                // independently whether polygraph and other questions are copied, so clearing both
                // copies none.
                bool tIsPoly = Tests.IsPolygraphQuestion((Tests.EQuestionTypes)(Byte)tRow["Type"]);
                if (tIsPoly && !tOptions.DupPolyQs) {
                    continue;
                }
                if (!tIsPoly && !tOptions.DupNormalQs) {
                    continue;
                }
                // The source question key is kept so its answers can be found after the insert.
                PrimaryKey tQuestionKey = new PrimaryKey(tRow);
                tNonQry.Reset(tQuery);
                tNonQry.AddInputParameter("@FK_TestTypes", tNewTestKey);
                tNonQry.AddInputParameter("@Question", Extract(tRow, "Question"));
                tNonQry.AddInputParameter("@Type", Extract(tRow, "Type"));
                tNonQry.AddInputParameter("@Charts", Extract(tRow, "Charts"));
                tNonQry.AddInputParameter("@ID", Extract(tRow, "ID"));
                tNonQry.AddInputParameter("@Ordinal", Extract(tRow, "Ordinal"));
                // Copied questions never keep a reference question.
                tNonQry.AddInputParameter("@FK_RefQuestion", (PrimaryKey)null);
                PrimaryKey tNewQuestionKey = tNonQry.Run("testquestions");

                tQryAns.Reset(tQueryAns);
                tQryAns.AddInputParameter("@FK_TestQuestions", tQuestionKey);
                tQryAns.AddInputParameter("@Deprecated", false);
                // Reassigning tTbl does not disturb the outer foreach, which already enumerates
                // the question table read before the loop.
                tTbl = tQryAns.Run();
                foreach (DataRow tAnsRow in tTbl.Rows) {
                    tNonQryAns.Reset(tInsQueryAns);
                    tNonQryAns.AddInputParameter("@Descr", Extract(tAnsRow, "Descr"));
                    // The answer's own FK_TestTypes is copied from the source answer, while
                    // FK_TestQuestions points to the new question.
                    tNonQryAns.AddInputParameter("@FK_TestTypes", Extract(tAnsRow, "FK_TestTypes"));
                    tNonQryAns.AddInputParameter("@Failure", Extract(tAnsRow, "Failure"));
                    tNonQryAns.AddInputParameter("@Default", Extract(tAnsRow, "Default"));
                    tNonQryAns.AddInputParameter("@FK_TestQuestions", tNewQuestionKey);
                    tNonQryAns.AddInputParameter("@Deprecated", false);
                    tNonQryAns.Run();
                }
            }

            // Commits the copy, then closes all four query objects, closes the wait box and
            // reloads the list.
            tQuery = "COMMIT";
            tNonQry.Reset(tQuery);
            tNonQry.Run();
            tNonQryAns.Close();
            tQryAns.Close();
            tQry.Close();
            tNonQry.Close();

            tMsgBox.Close();

            BuildList(true);
        }

        private void c_ShowCustom_CheckedChanged(object sender, EventArgs e) {
            BuildList(false);
        }

        private void p_PrintQuestions_Click(object sender, EventArgs e) {
            if (lv_Suites.SelectedItems.Count == 0) {
                return;
            }
            // Prints the questions of the selected suite. The list is not reloaded afterwards.
            PKListItem tItem = (PKListItem)lv_Suites.SelectedItems[0];

            PrintTestQuestions tQuestionDlg = new PrintTestQuestions(mConnMgr, tItem.Key);
            tQuestionDlg.ShowDialog(this);
        }

        private void b_TestDefs_Click(object sender, EventArgs e) {
            Define_TestDefs tDefTest = new Define_TestDefs(mConnMgr);
            tDefTest.ShowDialog(this);
        }

        /// <summary>
        /// Master suites are created without mContractKey, unlike b_AddSuite.
        /// </summary>
        private void b_AddMaster_Click(object sender, EventArgs e) {
            EditMasterSuite tSuiteDlg = new EditMasterSuite(mConnMgr);
            if (tSuiteDlg.ShowDialog(this) == DialogResult.OK) {
                BuildList(true);
            }
        }

        #endregion

        private void cb_Type_SelectedIndexChanged(object sender, EventArgs e) {
            BuildList(false);
        }

        private void ms_AssignContract_Click(object sender, EventArgs e) {
            if (lv_Suites.SelectedItems.Count == 0) {
                return;
            }
            // The cast to TestSuiteItem returns null for any other item type, and such an item is
            // ignored.
            TestSuiteItem tItem = lv_Suites.SelectedItems[0] as TestSuiteItem;
            if (tItem == null) {
                return;
            }
            // The picker is limited to polygraph contracts and starts from the item's current
            // client and contract.
            PickContractSite tPickDlg = new PickContractSite(mConnMgr,
                    tItem.ClientKey, tItem.ContractKey, null, null,
                    Contract.EContractType.ePolygraph, PrimaryKey.EOwner.eContract, true);
            if (tPickDlg.ShowDialog(this) == DialogResult.Cancel) {
                return;
            }
            (PrimaryKey.EOwner tEditType, PrimaryKey tEditKey, String tName, PrimaryKey tContractKey) =
                    tPickDlg.Selection;
            // The picker can return other owner types. Only a contract is accepted; anything else
            // shows a warning and changes nothing.
            if (tEditType != PrimaryKey.EOwner.eContract) {
                MessageBox.Show(this, "You must select a contract.", "Assign Contract",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The visible row is updated in place (sub-item 5 is the contract column) without a
            // reload, then FK_Contracts is written for that suite's key.
            tItem.ContractKey = tEditKey;
            tItem.SubItems[5].Text = tName;
            tItem.UpdateItems();
            String tQuery = "UPDATE testtypes SET FK_Contracts=@FK_Contracts WHERE " + PrimaryKey.WhereClause;
            NonQuery tQry = new NonQuery(mConnMgr, tQuery);
            tQry.AddInputParameter("@FK_Contracts", tEditKey);
            tItem.Key.AddWhereParms(tQry);
            tQry.Run();
            tQry.Close();
        }

        /// <summary>
        /// Awaits ManageVerifEye.LoadData so the dialog opens with its data already loaded. The
        /// list is not rebuilt afterwards.
        /// </summary>
        private async void b_VerifEye_Click(object sender, EventArgs e) {
            ManageVerifEye tDlg = new ManageVerifEye(mConnMgr);
            await tDlg.LoadData();
            tDlg.ShowDialog(this);
        }
    }
}
