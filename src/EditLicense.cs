/*
 * Shows one license inside a LicenseListControl placed in p_License, filled from its licenses row
 * when a key is given or blank when the key is null. The save button only sets DialogResult to OK
 * and closes; the caller reads the result.
 */
using System.Data;
using System.Windows.Forms;

namespace HQ
{
    public class EditLicense :
        Form
    {
        ConnMgr mConnMgr;
        PrimaryKey mLicenseKey;
        LicenseListControl mLicense;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Panel p_License;
        private System.ComponentModel.Container components;

        public EditLicense(ConnMgr inConnMgr, PrimaryKey inLicenseKey)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mLicenseKey = inLicenseKey;

            // A null key means a new license.
            if (mLicenseKey != null)
                LoadData();
            else
                PrepareForNew();
        }

        protected void PrepareForNew()
        {
            mLicense = new LicenseListControl(mConnMgr, false);
            PanelHelper.InsertNewControl(mLicense, p_License, true, true);
        }

        protected void LoadData()
        {
            string sql = $"SELECT * FROM licenses WHERE {PrimaryKey.WhereClause}";
            Query q = new Query(mConnMgr, sql, "licenses");
            mLicenseKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();
            // When no row matches, no control is inserted and mLicense stays null, leaving the
            // panel empty.
            if (dt.Rows.Count == 0)
                return;
            DataRow dr = dt.Rows[0];
            mLicense = new LicenseListControl(dr, mConnMgr, false);
            PanelHelper.InsertNewControl(mLicense, p_License, true, true);
        }

        /// <summary>
        /// Writes nothing itself; it sets OK so ShowDialog returns that result.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void EditLicense_Load(object sender, System.EventArgs e)
        {
        }

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(EditLicense));
            b_Cancel = new System.Windows.Forms.Button();
            b_Save = new System.Windows.Forms.Button();
            p_License = new System.Windows.Forms.Panel();
            SuspendLayout();
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += new System.EventHandler(b_Save_Click);
            // 
            // p_License
            // 
            resources.ApplyResources(p_License, "p_License");
            p_License.Name = "p_License";
            // 
            // EditLicense
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(p_License);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "EditLicense";
            ShowInTaskbar = false;
            Load += new System.EventHandler(EditLicense_Load);
            ResumeLayout(false);

        }

        #endregion
    }
}
