/*
 * Edits a single test definition row, or creates one when given a null key. Loading reads the
 * row's name, chart count, three text fields, deprecated flag and an integer Options bitmask, and
 * turns each flag bit into one checkbox. Saving rebuilds the bitmask from the checkboxes and
 * writes every field back in one parameterized statement. The same SQL text serves both cases,
 * prefixed with INSERT or UPDATE, and only the update gets the key's where clause. The dialog
 * returns OK only after a save, which Define_TestDefs uses as its cue to reload.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using static HQ.Tests;

namespace HQ
{
    public class EditTestDefs : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr;
        /// <summary>
        /// Null means a new definition; after Save it holds the key returned by the statement run.
        /// </summary>
        private PrimaryKey mTestDefKey;
        private IContainer components;
        private Label label1;
        private TextBox t_Name;
        private Label label2;
        private TextBox t_Charts;
        private TextBox t_DI;
        private Label label3;
        private TextBox t_NDI;
        private Label label4;
        private CheckBox c_DReport;
        private CheckBox c_DScore;
        private CheckBox c_DPretest;
        private CheckBox c_DPosttest;
        private CheckBox c_DExport;
        private CheckBox c_RandRels;
        private CheckBox c_RandCtls;
        private CheckBox c_RotateRels;
        private CheckBox c_RotateCtls;
        private CheckBox c_Deprecated;
        private Button b_Save;
        private Button b_Cancel;
        private TextBox t_Inc;
        private Label label5;
        private CheckBox c_RevRotateRels;
        private CheckBox c_RevRotateCtls;
        private CheckBox c_RotateNeus;
        private CheckBox c_RevRotateNeus;

        public EditTestDefs(ConnMgr inConnMgr, PrimaryKey inTestDefKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mTestDefKey = inTestDefKey;
            if (mTestDefKey != null)
                LoadData();
            else
                PrepareForNew();
        }

        private void PrepareForNew()
        {
            // A new definition starts with a chart count of 3, and everything else is empty or
            // unchecked.
            this.t_Charts.Text = "3";
        }

        private void LoadData()
        {
            string strSQL = "SELECT * FROM testtypesdef WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, strSQL, "testtypesdef", false);
            mTestDefKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();
            // If the key matches no row, every control keeps its designer default and nothing is
            // loaded.
            if (dt.Rows.Count == 0)
                return;
            var dr = dt.Rows[0];
            this.t_Name.Text = dr["Name"] as string;
            // Charts must come back as a boxed int; a DBNull or another numeric type throws on
            // this cast.
            this.t_Charts.Text = ((int)dr["Charts"]).ToString();
            this.t_DI.Text = dr["Text_DI"] as string;
            this.t_NDI.Text = dr["Text_NDI"] as string;
            this.t_Inc.Text = dr["Text_Inc"] as string;
            this.c_Deprecated.Checked = Query.ExtractBool(dr, "Deprecated", false);
            // Options packs the thirteen checkbox flags into one integer, and each box is checked
            // when its bit is set, independent of the others.
            ETestDefOptions options = (ETestDefOptions)(int)dr["Options"];
            this.c_DExport.Checked = (options & ETestDefOptions.eDontExport) != 0;
            this.c_DPosttest.Checked = (options & ETestDefOptions.eDontPostTest) != 0;
            this.c_DPretest.Checked = (options & ETestDefOptions.eDontPreTest) != 0;
            this.c_DReport.Checked = (options & ETestDefOptions.eDontReport) != 0;
            this.c_DScore.Checked = (options & ETestDefOptions.eDontScore) != 0;
            this.c_RandCtls.Checked = (options & ETestDefOptions.eRandCntls) != 0;
            this.c_RandRels.Checked = (options & ETestDefOptions.eRandRels) != 0;
            this.c_RotateCtls.Checked = (options & ETestDefOptions.eRotateCtls) != 0;
            this.c_RotateRels.Checked = (options & ETestDefOptions.eRotateRels) != 0;
            this.c_RevRotateCtls.Checked = (options & ETestDefOptions.eRevRotateCtls) != 0;
            this.c_RevRotateRels.Checked = (options & ETestDefOptions.eRevRotateRels) != 0;
            this.c_RotateNeus.Checked = (options & ETestDefOptions.eRotateNeus) != 0;
            this.c_RevRotateNeus.Checked = (options & ETestDefOptions.eRevRotateNeus) != 0;
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            // Starting from eNone means the saved mask holds only the bits of checked boxes, so
            // any stored bit without a checkbox here is cleared on save. For example, with only
            // c_DExport and c_RotateRels checked, Options becomes eDontExport | eRotateRels.
            ETestDefOptions options = ETestDefOptions.eNone;
            if (this.c_DExport.Checked)
                options |= ETestDefOptions.eDontExport;
            if (this.c_DPosttest.Checked)
                options |= ETestDefOptions.eDontPostTest;
            if (this.c_DPretest.Checked)
                options |= ETestDefOptions.eDontPreTest;
            if (this.c_DReport.Checked)
                options |= ETestDefOptions.eDontReport;
            if (this.c_DScore.Checked)
                options |= ETestDefOptions.eDontScore;
            if (this.c_RandCtls.Checked)
                options |= ETestDefOptions.eRandCntls;
            if (this.c_RandRels.Checked)
                options |= ETestDefOptions.eRandRels;
            if (this.c_RotateCtls.Checked)
                options |= ETestDefOptions.eRotateCtls;
            if (this.c_RotateRels.Checked)
                options |= ETestDefOptions.eRotateRels;
            if (this.c_RevRotateCtls.Checked)
                options |= ETestDefOptions.eRevRotateCtls;
            if (this.c_RevRotateRels.Checked)
                options |= ETestDefOptions.eRevRotateRels;
            if (this.c_RotateNeus.Checked)
                options |= ETestDefOptions.eRotateNeus;
            if (this.c_RevRotateNeus.Checked)
                options |= ETestDefOptions.eRevRotateNeus;
            // INSERT and UPDATE share the SET list, so a column added here is written in both
            // cases.
            string strSQL = (mTestDefKey == null ? "INSERT " : "UPDATE ");
            strSQL += "testtypesdef SET Name=@Name, Charts=@Charts, Text_DI=@Text_DI, Text_NDI=@Text_NDI, Text_Inc=@Text_Inc," +
                "Deprecated=@Deprecated, Options=@Options";
            // Only an update is narrowed by the key; the insert carries no where clause or key
            // parameters.
            if (mTestDefKey != null)
                strSQL += " WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, strSQL);
            if (mTestDefKey != null)
                mTestDefKey.AddWhereParms(nq);
            nq.AddInputParameter("@Name", this.t_Name.Text);
            // Charts must hold an integer, because int.Parse throws on other text before anything
            // is written.
            nq.AddInputParameter("@Charts", int.Parse(this.t_Charts.Text));
            nq.AddInputParameter("@Text_DI", this.t_DI.Text);
            nq.AddInputParameter("@Text_NDI", this.t_NDI.Text);
            nq.AddInputParameter("@Text_Inc", this.t_Inc.Text);
            nq.AddInputParameter("@Deprecated", this.c_Deprecated.Checked);
            nq.AddInputParameter("@Options", (int)options);
            // Run receives the current key, which is null for an insert, and its result replaces
            // mTestDefKey.
            mTestDefKey = nq.Run(mTestDefKey);
            nq.Close();
            // OK is set only after the statement has run, so a caller that reloads on OK sees the
            // saved row.
            this.DialogResult = DialogResult.OK;
            this.Close();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditTestDefs));
            label1 = new Label();
            t_Name = new TextBox();
            label2 = new Label();
            t_Charts = new TextBox();
            t_DI = new TextBox();
            label3 = new Label();
            t_NDI = new TextBox();
            label4 = new Label();
            c_DReport = new CheckBox();
            c_DScore = new CheckBox();
            c_DPretest = new CheckBox();
            c_DPosttest = new CheckBox();
            c_DExport = new CheckBox();
            c_RandRels = new CheckBox();
            c_RandCtls = new CheckBox();
            c_RotateRels = new CheckBox();
            c_RotateCtls = new CheckBox();
            c_Deprecated = new CheckBox();
            b_Save = new Button();
            b_Cancel = new Button();
            t_Inc = new TextBox();
            label5 = new Label();
            c_RevRotateRels = new CheckBox();
            c_RevRotateCtls = new CheckBox();
            c_RotateNeus = new CheckBox();
            c_RevRotateNeus = new CheckBox();
            SuspendLayout();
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
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // t_Charts
            // 
            resources.ApplyResources(t_Charts, "t_Charts");
            t_Charts.Name = "t_Charts";
            // 
            // t_DI
            // 
            resources.ApplyResources(t_DI, "t_DI");
            t_DI.Name = "t_DI";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // t_NDI
            // 
            resources.ApplyResources(t_NDI, "t_NDI");
            t_NDI.Name = "t_NDI";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // c_DReport
            // 
            resources.ApplyResources(c_DReport, "c_DReport");
            c_DReport.Name = "c_DReport";
            c_DReport.UseVisualStyleBackColor = true;
            // 
            // c_DScore
            // 
            resources.ApplyResources(c_DScore, "c_DScore");
            c_DScore.Name = "c_DScore";
            c_DScore.UseVisualStyleBackColor = true;
            // 
            // c_DPretest
            // 
            resources.ApplyResources(c_DPretest, "c_DPretest");
            c_DPretest.Name = "c_DPretest";
            c_DPretest.UseVisualStyleBackColor = true;
            // 
            // c_DPosttest
            // 
            resources.ApplyResources(c_DPosttest, "c_DPosttest");
            c_DPosttest.Name = "c_DPosttest";
            c_DPosttest.UseVisualStyleBackColor = true;
            // 
            // c_DExport
            // 
            resources.ApplyResources(c_DExport, "c_DExport");
            c_DExport.Name = "c_DExport";
            c_DExport.UseVisualStyleBackColor = true;
            // 
            // c_RandRels
            // 
            resources.ApplyResources(c_RandRels, "c_RandRels");
            c_RandRels.Name = "c_RandRels";
            c_RandRels.UseVisualStyleBackColor = true;
            // 
            // c_RandCtls
            // 
            resources.ApplyResources(c_RandCtls, "c_RandCtls");
            c_RandCtls.Name = "c_RandCtls";
            c_RandCtls.UseVisualStyleBackColor = true;
            // 
            // c_RotateRels
            // 
            resources.ApplyResources(c_RotateRels, "c_RotateRels");
            c_RotateRels.Name = "c_RotateRels";
            c_RotateRels.UseVisualStyleBackColor = true;
            // 
            // c_RotateCtls
            // 
            resources.ApplyResources(c_RotateCtls, "c_RotateCtls");
            c_RotateCtls.Name = "c_RotateCtls";
            c_RotateCtls.UseVisualStyleBackColor = true;
            // 
            // c_Deprecated
            // 
            resources.ApplyResources(c_Deprecated, "c_Deprecated");
            c_Deprecated.Name = "c_Deprecated";
            c_Deprecated.UseVisualStyleBackColor = true;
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
            // t_Inc
            // 
            resources.ApplyResources(t_Inc, "t_Inc");
            t_Inc.Name = "t_Inc";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // c_RevRotateRels
            // 
            resources.ApplyResources(c_RevRotateRels, "c_RevRotateRels");
            c_RevRotateRels.Name = "c_RevRotateRels";
            c_RevRotateRels.UseVisualStyleBackColor = true;
            // 
            // c_RevRotateCtls
            // 
            resources.ApplyResources(c_RevRotateCtls, "c_RevRotateCtls");
            c_RevRotateCtls.Name = "c_RevRotateCtls";
            c_RevRotateCtls.UseVisualStyleBackColor = true;
            // 
            // c_RotateNeus
            // 
            resources.ApplyResources(c_RotateNeus, "c_RotateNeus");
            c_RotateNeus.Name = "c_RotateNeus";
            c_RotateNeus.UseVisualStyleBackColor = true;
            // 
            // c_RevRotateNeus
            // 
            resources.ApplyResources(c_RevRotateNeus, "c_RevRotateNeus");
            c_RevRotateNeus.Name = "c_RevRotateNeus";
            c_RevRotateNeus.UseVisualStyleBackColor = true;
            // 
            // EditTestDefs
            // 
            resources.ApplyResources(this, "$this");
            AcceptButton = b_Save;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(c_RevRotateNeus);
            Controls.Add(c_RotateNeus);
            Controls.Add(c_RevRotateCtls);
            Controls.Add(c_RevRotateRels);
            Controls.Add(t_Inc);
            Controls.Add(label5);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(c_Deprecated);
            Controls.Add(c_RotateCtls);
            Controls.Add(c_RotateRels);
            Controls.Add(c_RandCtls);
            Controls.Add(c_RandRels);
            Controls.Add(c_DExport);
            Controls.Add(c_DPosttest);
            Controls.Add(c_DPretest);
            Controls.Add(c_DScore);
            Controls.Add(c_DReport);
            Controls.Add(t_NDI);
            Controls.Add(label4);
            Controls.Add(t_DI);
            Controls.Add(label3);
            Controls.Add(t_Charts);
            Controls.Add(label2);
            Controls.Add(t_Name);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "EditTestDefs";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();
        }
        
        #endregion

    }
}
