/*
 * Dialog that collects options for duplicating one test: a new name, a description, and two
 * question-copy flags that both start checked. It only reads the database. The caller reads
 * TestName, TestDescr, DupNormalQs and DupPolyQs after ShowDialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    public class DupTestOptions : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr;
        private PrimaryKey mTestTypeKey;
        private IContainer components;
        private Button b_Dup;
        private Button b_Cancel;
        private Label label1;
        private TextBox t_Name;
        private CheckBox c_NQs;
        private CheckBox c_PQs;
        private Label label2;
        private TextBox t_Descr;

        public DupTestOptions(ConnMgr inConnMgr, PrimaryKey inTestTypeKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mTestTypeKey = inTestTypeKey;
            LoadData();
        }

        public string TestName { get { return t_Name.Text; } }
        public string TestDescr { get { return t_Descr.Text; } }
        public bool DupNormalQs { get { return c_NQs.Checked; } }
        public bool DupPolyQs { get { return c_PQs.Checked; } }
        
        private void LoadData()
        {
            string strSQL = "SELECT Name, Descr, Type FROM testtypes WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, strSQL, "testtypes", false);
            mTestTypeKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();
            // The fields are prefilled only when the key matches exactly one row; otherwise both
            // boxes start empty.
            if (dt.Rows.Count != 1) return;
            // A test named Basic prefills as Copy of Basic. The description is copied unchanged,
            // and a null Descr leaves its box empty.
            t_Name.Text = "Copy of " + dt.Rows[0]["Name"];
            t_Descr.Text = dt.Rows[0]["Descr"] as string;
        }

        private void b_Dup_Click(object sender, EventArgs e)
        {
            // Setting OK before closing is the signal for the caller to read the properties; the
            // Cancel button and Esc return Cancel instead.
            DialogResult = DialogResult.OK;
            Close();
        }

        #region Dispose/InitializeComponent
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DupTestOptions));
            b_Dup = new Button();
            b_Cancel = new Button();
            label1 = new Label();
            t_Name = new TextBox();
            c_NQs = new CheckBox();
            c_PQs = new CheckBox();
            label2 = new Label();
            t_Descr = new TextBox();
            SuspendLayout();
            // 
            // b_Dup
            // 
            resources.ApplyResources(b_Dup, "b_Dup");
            b_Dup.Name = "b_Dup";
            b_Dup.UseVisualStyleBackColor = true;
            b_Dup.Click += new EventHandler(b_Dup_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // t_Name
            // 
            resources.ApplyResources(t_Name, "t_Name");
            t_Name.Name = "t_Name";
            // 
            // c_NQs
            // 
            resources.ApplyResources(c_NQs, "c_NQs");
            c_NQs.Checked = true;
            c_NQs.CheckState = CheckState.Checked;
            c_NQs.Name = "c_NQs";
            c_NQs.UseVisualStyleBackColor = true;
            // 
            // c_PQs
            // 
            resources.ApplyResources(c_PQs, "c_PQs");
            c_PQs.Checked = true;
            c_PQs.CheckState = CheckState.Checked;
            c_PQs.Name = "c_PQs";
            c_PQs.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // t_Descr
            // 
            resources.ApplyResources(t_Descr, "t_Descr");
            t_Descr.Name = "t_Descr";
            // 
            // DupTestOptions
            // 
            resources.ApplyResources(this, "$this");
            AcceptButton = b_Dup;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = b_Cancel;
            Controls.Add(t_Descr);
            Controls.Add(label2);
            Controls.Add(c_PQs);
            Controls.Add(c_NQs);
            Controls.Add(t_Name);
            Controls.Add(label1);
            Controls.Add(b_Cancel);
            Controls.Add(b_Dup);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "DupTestOptions";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
