/*
 * A modal dialog for creating or editing a Criteria: a name, one of four logical operators, a
 * negate flag, global and deprecated flags, and a list of dependency rows. Each constructor fills
 * mCriteria, either with a new AND criteria or with one loaded by key, and then calls LoadData.
 * LoadData copies the criteria's fields into the controls and rebuilds the list through LoadDeps.
 * Adding and editing rows go through the DefineCriteria dialog, which is handed mCriteria, and the
 * list is then rebuilt from mCriteria.Deps. The form's own fields reach mCriteria only when Save
 * runs DoSave, which copies the controls back, flags removed rows and stores the criteria through
 * mConnMgr.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace HQ.CriteriaSys
{
    public class EditCriteria : Form
    {
        /// <summary>
        /// Connection handed to Criteria.Load, Save and Evaluate and to the DefineCriteria and
        /// PickEmployee dialogs.
        /// </summary>
        private ConnMgr mConnMgr;
        private Criteria mCriteria;
        /// <summary>
        /// Working copy of the negate flag shown by ll_Negate; it reaches mCriteria.Negate only in
        /// DoSave.
        /// </summary>
        private bool mNegate;

        private System.ComponentModel.IContainer components;
        private Label label1;
        private ComboBox cb_LogicalOp;
        private Label label2;
        private ListView lv_Deps;
        private Button b_Save;
        private Button b_Cancel;
        private Button b_Add;
        private Button b_Remove;
        private ColumnHeader ch_Type;
        private ColumnHeader ch_Name;
        private ColumnHeader ch_Field;
        private ColumnHeader ch_Test;
        private ColumnHeader ch_Operation;
        private ColumnHeader ch_Value;
        private CheckBox c_Global;
        private Label label3;
        private TextBox t_Name;
        private Button b_Edit;
        private Button b_Test;
        private CheckBox c_Deprecated;
        private LinkLabel ll_Negate;

        //-------------------------------------------------------------------------------
        public EditCriteria(ConnMgr inConnMgr, bool inIsGlobal, string inSystemTag)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mCriteria = new Criteria(Criteria.EOperation.eAnd, inSystemTag );
            mCriteria.IsGlobal = inIsGlobal;
            // When the caller asks for a global criteria, the Global box is locked so the flag set
            // above can't be cleared in the form.
            c_Global.Enabled = !inIsGlobal;
            c_Deprecated.Checked = mCriteria.IsDeprecated;
            LoadData();
        }
        //-------------------------------------------------------------------------------
        public EditCriteria( ConnMgr inConnMgr, PrimaryKey inCriteriaKey )
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mCriteria = Criteria.Load( mConnMgr, inCriteriaKey );

            // Without view rights the dialog cancels itself and returns before LoadData, so none
            // of the criteria's fields reach the controls.
            if (!AccessControl.Allow(mCriteria.Key, PrimaryKey.EOwner.eCriteria, AccessControl.EACLPerms.eView))
            {
                MessageBox.Show( this, "You do not permisison to view this criteria.",
                    "ACL Violation" );
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            // With view but no edit rights, the data is still loaded for display, but saving,
            // editing, the list and both flag boxes are disabled.
            if (!AccessControl.Allow(mCriteria.Key, PrimaryKey.EOwner.eCriteria, AccessControl.EACLPerms.eEdit))
            {
                b_Save.Enabled = false;
                b_Edit.Enabled = false;
                lv_Deps.Enabled = false;
                c_Deprecated.Enabled = false;
                c_Global.Enabled = false;
            }

            LoadData();
        }
        //-------------------------------------------------------------------------------
        public Criteria Criteria { get { return mCriteria; } }
        //-------------------------------------------------------------------------------
        private void LoadData()
        {
            t_Name.Text = mCriteria.Name;
            c_Global.Checked = mCriteria.IsGlobal;

            // The working flag is seeded from the stored criteria, so toggling the link starts
            // from the saved state.
            mNegate = mCriteria.Negate;
            ll_Negate.Text = (mNegate) ? "false if" : "true if";

            // Combo index order is And, Nor, Or, Nand and must match DoSave. An operation outside
            // these four leaves the index unset (-1 on a new combo), which DoSave then stores as
            // AND.
            switch (mCriteria.Operation)
            {
                case Criteria.EOperation.eAnd: cb_LogicalOp.SelectedIndex = 0; break;
                case Criteria.EOperation.eNor: cb_LogicalOp.SelectedIndex = 1; break;
                case Criteria.EOperation.eOr: cb_LogicalOp.SelectedIndex = 2; break;
                case Criteria.EOperation.eNand: cb_LogicalOp.SelectedIndex = 3; break;
            }

            LoadDeps();
        }
        //-------------------------------------------------------------------------------
        private void LoadDeps()
        {
            // Rows are rebuilt from scratch from mCriteria.Deps each time; a null list leaves the
            // view empty.
            lv_Deps.Items.Clear();
            if (mCriteria.Deps == null) return;

            foreach (CriteriaDeps dep in mCriteria.Deps)
            {
                if (dep.Value.ValueType == TestValue.EValueTypes.eEnum) { var enumList = dep.Enums; }

                // Cell order follows the column headers: type, name, field, test, operation,
                // value. A dependency with no field shows an empty cell.
                string[] vals = 
                {
                    dep.DepType,
                    dep.Name,
                    (dep.Field == null) ? "" : dep.Field.Name,
                    dep.TestString(),
                    dep.OpString( dep.SelectedOp ),
                    dep.Value.ToString()                    
                };

                // No primary key is given to the item; the dependency itself is kept on Data for
                // editing and saving.
                PKListItem<CriteriaDeps> item = new PKListItem<CriteriaDeps>((PrimaryKey)null, vals );
                item.Data = dep;
                lv_Deps.Items.Add(item);
            }
        }
        //-------------------------------------------------------------------------------
        private void b_Add_Click(object sender, EventArgs e)
        {
            DefineCriteria dlg = new DefineCriteria( mConnMgr, mCriteria );
            if (dlg.ShowDialog( this ) == DialogResult.Cancel) return;

            LoadDeps();
        }

        private void b_Remove_Click(object sender, EventArgs e)
        {
            // Only the first selected row is used, since the list is single-select.
            if (lv_Deps.SelectedItems.Count == 0) return;

            PKListItem<CriteriaDeps> item = lv_Deps.SelectedItems[0] as PKListItem<CriteriaDeps>;
            // The row is only flagged here; the flag is copied to its dependency in DoSave, before
            // Save runs.
            item.Deleted = true;
        }

        private void b_Edit_Click(object sender, EventArgs e)
        {
            DoEdit();
        }
        //-------------------------------------------------------------------------------
        private void DoEdit()
        {
            if (lv_Deps.SelectedItems.Count == 0) return;

            PKListItem<CriteriaDeps> item = lv_Deps.SelectedItems[0] as PKListItem<CriteriaDeps>;
            // DefineCriteria gets both the criteria and the selected dependency; on OK the rows
            // are rebuilt to show the changes.
            DefineCriteria dlg = new DefineCriteria( mConnMgr, mCriteria, item.Data );
            if (dlg.ShowDialog( this ) == DialogResult.Cancel) return;

            LoadDeps();
        }
        //-------------------------------------------------------------------------------
        private void lv_Deps_DoubleClick( object sender, System.EventArgs e )
        {
            DoEdit();
        }
        //-------------------------------------------------------------------------------
        private void b_Save_Click(object sender, EventArgs e)
        {
            // DoSave runs before OK is set, so a caller reading Criteria after an OK result sees
            // the saved values.
            DoSave();

            DialogResult = DialogResult.OK;
            Close();
        }
        //-------------------------------------------------------------------------------
        private void DoSave()
        {
            // SAVE
            Criteria.EOperation op = Criteria.EOperation.eAnd;
            // Index to operation, the inverse of LoadData. For example, index 2 gives eOr, and -1
            // keeps the eAnd default.
            switch (cb_LogicalOp.SelectedIndex)
            {
                case 0: op = Criteria.EOperation.eAnd; break;
                case 1: op = Criteria.EOperation.eNor; break;
                case 2: op = Criteria.EOperation.eOr; break;
                case 3: op = Criteria.EOperation.eNand; break;
            }

            mCriteria.Name = t_Name.Text;
            mCriteria.Operation = op;
            mCriteria.Negate = mNegate;
            mCriteria.IsDeprecated = c_Deprecated.Checked;
            mCriteria.IsGlobal = c_Global.Checked;

            // Deleted marks on list rows are copied to their dependencies here so that Save sees
            // them.
            foreach (PKListItem<CriteriaDeps> item in lv_Deps.Items)
            {
                if (item.Deleted) item.Data.Deleted = true;
            }

            mCriteria.Save( mConnMgr );
        }
        //-------------------------------------------------------------------------------
        private void b_Test_Click(object sender, EventArgs e)
        {
            // Perform Test
            PickEmployee dlg = new PickEmployee(mConnMgr, false, (PrimaryKey)null);
            // Evaluates mCriteria as it stands. The name, operator and negate edits in the form
            // are copied into it only by DoSave, so they are not part of this run.
            if (dlg.ShowDialog(this) == DialogResult.Cancel) return;

            List<PrimaryKey> emps = dlg.SelectionList;
            // One employee gets a single debug log through dlg.Selection. Any other count goes
            // through a results list with one log per employee; with none selected, the message
            // body is empty.
            if (emps.Count == 1)
            {
                EvalLog log = new EvalLog(EvalLog.ELogType.eDebug);
                mCriteria.Evaluate(mConnMgr, dlg.Selection, log, null);

                MessageBox.Show(this, "The results are as follows: \r\n" + log.Data, "Results");
                return;
            }

            List<Criteria.CheckResults> results = Criteria.CreateResultsList(emps, EvalLog.ELogType.eDebug);
            mCriteria.Evaluate(mConnMgr, results, null);

            StringBuilder sb = new StringBuilder();
            foreach (Criteria.CheckResults result in results)
            {
                sb.AppendLine("Employee: TODO ---------------------");
                sb.AppendLine(result.Log);
                sb.AppendLine();
            }

            MessageBox.Show(this, "The results are as follows: \r\n" + sb.ToString(), "Results");
            return;
        }

        private void ll_Negate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only the working flag and the link text change here; mCriteria.Negate is set in
            // DoSave.
            mNegate = !mNegate;
            ll_Negate.Text = (mNegate) ? "false if" : "true if";
        }
        //-------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        //-------------------------------------------------------------------------------
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCriteria));
            this.label1 = new System.Windows.Forms.Label();
            this.cb_LogicalOp = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lv_Deps = new System.Windows.Forms.ListView();
            this.ch_Type = new System.Windows.Forms.ColumnHeader();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_Field = new System.Windows.Forms.ColumnHeader();
            this.ch_Test = new System.Windows.Forms.ColumnHeader();
            this.ch_Operation = new System.Windows.Forms.ColumnHeader();
            this.ch_Value = new System.Windows.Forms.ColumnHeader();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Remove = new System.Windows.Forms.Button();
            this.c_Global = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Test = new System.Windows.Forms.Button();
            this.c_Deprecated = new System.Windows.Forms.CheckBox();
            this.ll_Negate = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cb_LogicalOp
            // 
            resources.ApplyResources(this.cb_LogicalOp, "cb_LogicalOp");
            this.cb_LogicalOp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_LogicalOp.FormattingEnabled = true;
            this.cb_LogicalOp.Items.AddRange(new object[] {
            resources.GetString("cb_LogicalOp.Items"),
            resources.GetString("cb_LogicalOp.Items1"),
            resources.GetString("cb_LogicalOp.Items2"),
            resources.GetString("cb_LogicalOp.Items3")});
            this.cb_LogicalOp.Name = "cb_LogicalOp";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lv_Deps
            // 
            resources.ApplyResources(this.lv_Deps, "lv_Deps");
            this.lv_Deps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Type,
            this.ch_Name,
            this.ch_Field,
            this.ch_Test,
            this.ch_Operation,
            this.ch_Value});
            this.lv_Deps.FullRowSelect = true;
            this.lv_Deps.MultiSelect = false;
            this.lv_Deps.Name = "lv_Deps";
            this.lv_Deps.UseCompatibleStateImageBehavior = false;
            this.lv_Deps.View = System.Windows.Forms.View.Details;
            this.lv_Deps.DoubleClick += new System.EventHandler(this.lv_Deps_DoubleClick);
            // 
            // ch_Type
            // 
            resources.ApplyResources(this.ch_Type, "ch_Type");
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // ch_Field
            // 
            resources.ApplyResources(this.ch_Field, "ch_Field");
            // 
            // ch_Test
            // 
            resources.ApplyResources(this.ch_Test, "ch_Test");
            // 
            // ch_Operation
            // 
            resources.ApplyResources(this.ch_Operation, "ch_Operation");
            // 
            // ch_Value
            // 
            resources.ApplyResources(this.ch_Value, "ch_Value");
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Remove
            // 
            resources.ApplyResources(this.b_Remove, "b_Remove");
            this.b_Remove.Name = "b_Remove";
            this.b_Remove.UseVisualStyleBackColor = true;
            this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
            // 
            // c_Global
            // 
            resources.ApplyResources(this.c_Global, "c_Global");
            this.c_Global.Name = "c_Global";
            this.c_Global.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // b_Test
            // 
            resources.ApplyResources(this.b_Test, "b_Test");
            this.b_Test.Name = "b_Test";
            this.b_Test.UseVisualStyleBackColor = true;
            this.b_Test.Click += new System.EventHandler(this.b_Test_Click);
            // 
            // c_Deprecated
            // 
            resources.ApplyResources(this.c_Deprecated, "c_Deprecated");
            this.c_Deprecated.Name = "c_Deprecated";
            this.c_Deprecated.UseVisualStyleBackColor = true;
            // 
            // ll_Negate
            // 
            resources.ApplyResources(this.ll_Negate, "ll_Negate");
            this.ll_Negate.Name = "ll_Negate";
            this.ll_Negate.TabStop = true;
            this.ll_Negate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_Negate_LinkClicked);
            // 
            // EditCriteria
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.ll_Negate);
            this.Controls.Add(this.c_Deprecated);
            this.Controls.Add(this.b_Test);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.c_Global);
            this.Controls.Add(this.b_Remove);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.lv_Deps);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cb_LogicalOp);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditCriteria";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
