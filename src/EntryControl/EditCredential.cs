/*
 * Edits one credential record (badge, site and base codes plus an active flag) or creates a new
 * one for a given owner. The constructor chosen sets the mode. With a credential key, LoadData
 * reads the row and takes the owner from it. With an owner key and type, nothing is loaded and
 * mCredKey stays null. b_Save_Click uses that null test to choose UPDATE or INSERT, writes the
 * owner fields with the form values, and closes with OK.
 */
using System;
using System.Windows.Forms;
using System.Data;
using static HQ.EntryControl.EntryControlPoint;

namespace HQ.EntryControl
{
    public class EditCredential : Form
    {
        private ConnMgr mConnMgr;
        /// <summary>
        /// Null means a new credential; after a save it holds the key returned by NonQuery.Run.
        /// </summary>
        private PrimaryKey mCredKey;
        private PrimaryKey mOwnerKey;
        private PrimaryKey.EOwner mOwner;

        #region Constructors

        public EditCredential(ConnMgr inConnMgr, PrimaryKey inCredKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mCredKey = inCredKey;

            LoadData();
        }
        public EditCredential(ConnMgr inConnMgr, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mOwnerKey = inOwnerKey;
            mOwner = inOwner;

        }
        #endregion
        /// <summary>
        /// Requires mCredKey to be set, and only the first constructor calls it.
        /// </summary>
        private void LoadData()
        {
            // Load the credential information
            string s = "SELECT * FROM credentials WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, s, "credentials");
            mCredKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();

            // No data? Just return
            if (dt.Rows.Count != 1)
            {
                return;
            }

            DataRow row = dt.Rows[0];

            mOwner = (PrimaryKey.EOwner)(int)row["Owner"];
            // The owner key is read with eUnknown as its owner type; the real type is kept
            // separately in mOwner.
            mOwnerKey = new PrimaryKey(row, "OwnerKey", PrimaryKey.EOwner.eUnknown);

            t_BadgeCode.Text = row["CardCode"] as string;
            t_BaseCode.Text = row["CardBaseCode"] as string;
            t_SiteCode.Text = row["CardSiteCode"] as string;
            c_Active.Checked = Query.ExtractBool(row, "Active", false);
        }
        private void b_Save_Click(object sender, EventArgs e)
        {
            // Create the insert/update query
            string s = mCredKey != null ? "UPDATE " : "INSERT ";
            // Both statements use SET-style assignments, so one parameter list serves insert and
            // update.
            s += "credentials SET OwnerKey=@OwnerKey, Owner=@Owner, Active=@Active," +
                "CardCode=@CardCode, CardSiteCode=@CardSiteCode, CardBaseCode=@CardBaseCode";

            // If an update, add the where clause
            if (mCredKey != null)
            {
                s += " WHERE " + PrimaryKey.WhereClause;
            }

            // Generate the NonQuery based on the query
            NonQuery nq = new NonQuery(mConnMgr, s);

            // Add any query parameters specified
            if (mCredKey != null)
            {
                // Where parameters are added only for an update, because an insert has no where
                // clause.
                mCredKey.AddWhereParms(nq);
            }

            nq.AddInputParameter("@OwnerKey", mOwnerKey);
            nq.AddInputParameter("@Owner", (int)mOwner);
            nq.AddInputParameter("@Active", c_Active.Checked);
            nq.AddInputParameter("@CardCode", t_BadgeCode.Text);
            nq.AddInputParameter("@CardSiteCode", t_SiteCode.Text);
            nq.AddInputParameter("@CardBaseCode", t_BaseCode.Text);

            // The key returned by Run replaces mCredKey.
            mCredKey = nq.Run(mCredKey);
            nq.Close();

            // OK tells the calling list to reload.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private Button b_Save;
        private Button b_Cancel;
        private Label label1;
        private TextBox t_BadgeCode;
        private TextBox t_SiteCode;
        private Label label2;
        private TextBox t_BaseCode;
        private Label label3;
        private CheckBox c_Active;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCredential));
            this.b_Save = new Button();
            this.b_Cancel = new Button();
            this.label1 = new Label();
            this.t_BadgeCode = new TextBox();
            this.t_SiteCode = new TextBox();
            this.label2 = new Label();
            this.t_BaseCode = new TextBox();
            this.label3 = new Label();
            this.c_Active = new CheckBox();
            this.SuspendLayout();
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_BadgeCode
            // 
            resources.ApplyResources(this.t_BadgeCode, "t_BadgeCode");
            this.t_BadgeCode.Name = "t_BadgeCode";
            // 
            // t_SiteCode
            // 
            resources.ApplyResources(this.t_SiteCode, "t_SiteCode");
            this.t_SiteCode.Name = "t_SiteCode";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // t_BaseCode
            // 
            resources.ApplyResources(this.t_BaseCode, "t_BaseCode");
            this.t_BaseCode.Name = "t_BaseCode";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // c_Active
            // 
            resources.ApplyResources(this.c_Active, "c_Active");
            this.c_Active.Name = "c_Active";
            this.c_Active.UseVisualStyleBackColor = true;
            // 
            // EditCredential
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.c_Active);
            this.Controls.Add(this.t_BaseCode);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.t_SiteCode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.t_BadgeCode);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "EditCredential";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
