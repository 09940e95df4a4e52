/*
 * Gates sign-in behind an authenticator code and offers static helpers over the user_mfa table.
 * HasMFA decides whether a user needs the check on the current account, GetMFA turns a user's rows
 * into display items, and DeleteMFA removes one row by key. The form itself compares the typed PIN
 * with the stored secret and closes with DialogResult.OK only on a match. CurrentDevice supplies
 * the account value stored in, and matched against, the Device column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ.App
{
    public class CheckMFA : Form
    {
        /// <summary>
        /// Values are stored as ints in user_mfa.Service and cast straight back on read, so members
        /// must keep their numbers; GoogleAuthenticator is 1.
        /// </summary>
        public enum MFAService
        {
            [Description("None")]
            None = 0,
            [Description("Google Authenticator")]
            GoogleAuthenticator,
        }

        ConnMgr mConnMgr = null;
        PrimaryKey mUserKey = null;

        private IContainer components = null;
        private Button b_Verify;
        private Label label1;
        private TextBox t_Code;
        private Label l_InvalidCode;

        public CheckMFA(ConnMgr inConnMgr, PrimaryKey inUserKey)
        {
            InitializeComponent();

            t_Code.Focus();

            mConnMgr = inConnMgr;
            mUserKey = inUserKey;
        }

        /// <summary>
        /// Check the userid/password for an account to see
        /// if it has MFA configured, for this device
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inUserKey"></param>
        /// <returns></returns>
        public static async Task<bool> HasMFA(ConnMgr inConnMgr, PrimaryKey inUserKey)
        {
            // Stays false when the count row is missing or zero, so the result is true only when
            // at least one row matches.
            bool ret = false;

            // A row with a NULL Device applies on every device; any other row counts only if it
            // names the current account.
            string sQuery = "SELECT COUNT(*) FROM user_mfa WHERE FK_Users=@FK_Users" +
                " AND (Device IS NULL OR Device=@Device)";
            Query q = new Query(inConnMgr, sQuery, "user_mfa");
            q.AddInputParameter("@FK_Users", inUserKey);
            q.AddInputParameter("@Device", CurrentDevice());
            DataTable dt = await q.RunAsync();
            q.Close();

            // The cast to long expects the provider to return COUNT(*) as a 64-bit integer.
            if (dt.Rows.Count > 0 && (long)dt.Rows[0][0] > 0)
                ret = true;

            return ret;
        }

        /// <summary>
        /// The account an MFA setting is bound to: the Windows account SID, or the account name
        /// where the platform has no SIDs (Mono).
        /// </summary>
        public static string CurrentDevice()
        {
            try
            {
                return WindowsIdentity.GetCurrent().User.Value;
            }
            catch (NotImplementedException)
            {
                return WindowsIdentity.GetCurrent().Name;
            }
        }

        /// <summary>
        /// Gather the MFA settings for a given user
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inUserKey"></param>
        /// <returns></returns>
        public static List<PKListItem> GetMFA(ConnMgr inConnMgr, PrimaryKey inUserKey)
        {
            string sQuery = "SELECT * FROM user_mfa WHERE FK_Users=@FK_Users";
            Query q = new Query(inConnMgr, sQuery, "user_mfa");
            q.AddInputParameter("@FK_Users", inUserKey);
            DataTable dt = q.Run();
            q.Close();

            List<PKListItem> li = new List<PKListItem>();

            foreach (DataRow dr in dt.Rows)
            {
                PrimaryKey pk = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                // Service is shown by enum member name, so 1 becomes "GoogleAuthenticator", not
                // the Description text.
                CheckMFA.MFAService service = (CheckMFA.MFAService)(int)dr["Service"];
                string sDeviceName = dr.IsNull("DeviceName") ? "All Devices" : (string)dr["DeviceName"];
                // Three display columns in order: modification date, service and device name, with
                // "All Devices" standing in for a NULL DeviceName.
                string[] sValues = new string[] {
                    ((DateTime)dr["PK_Modified"]).ToShortDateString(),
                    service.ToString(),
                    sDeviceName
                };
                PKListItem li_temp = new PKListItem(pk, sValues);
                li.Add(li_temp);
            }

            return li;
        }

        public static async Task<bool> DeleteMFA(ConnMgr inConnMgr, PrimaryKey inMFAKey)
        {
            // A null key returns false without touching the database; any other key returns true
            // after the delete, whether or not a row was removed.
            if (inMFAKey == null)
                return false;

            string sQuery = "DELETE FROM user_mfa WHERE " + PrimaryKey.WhereClause;
            NonQuery q = new NonQuery(inConnMgr, sQuery);
            inMFAKey.AddWhereParms(q);
            await q.RunAsync();
            q.Close();

            return true;
        }

        private void LoadData()
        {

        }

        /// <summary>
        /// Handle the verify button's click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void b_Verify_Click(object sender, EventArgs e)
        {
            // Uses the first of the user's rows; its Code column holds the shared secret the
            // authenticator app was set up with.
            string sQuery = "SELECT PK_Index, Code FROM user_mfa WHERE FK_Users=@FK_Users";
            Query q = new Query(mConnMgr, sQuery, "user_mfa");
            q.AddInputParameter("@FK_Users", mUserKey);
            DataTable dt = q.Run();

            if(dt.Rows.Count > 0)
            {
                string sCode = (string)dt.Rows[0]["Code"];
                Google.Authenticator.TwoFactorAuthenticator tfa = new Google.Authenticator.TwoFactorAuthenticator();
                // The library checks the typed PIN against that secret; on a match the dialog
                // closes with OK, otherwise the red label appears and the form stays open for
                // another try.
                var result = tfa.ValidateTwoFactorPIN(sCode, t_Code.Text);
                if(result)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    l_InvalidCode.Visible = true;
                }
            }
            else
            {
                // No row for the user means no secret to check against, so this is shown as an
                // invalid code.
                l_InvalidCode.Visible = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// AcceptButton lets Enter trigger Verify, the code box holds the first tab stop, and the
        /// Invalid Code label starts hidden until a failed check.
        /// </summary>
        private void InitializeComponent()
        {
            this.b_Verify = new Button();
            this.label1 = new Label();
            this.t_Code = new TextBox();
            this.l_InvalidCode = new Label();
            this.SuspendLayout();
            // 
            // b_Verify
            // 
            this.b_Verify.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.b_Verify.Location = new Point(213, 73);
            this.b_Verify.Name = "b_Verify";
            this.b_Verify.Size = new Size(75, 23);
            this.b_Verify.TabIndex = 1;
            this.b_Verify.Text = "Verify";
            this.b_Verify.UseVisualStyleBackColor = true;
            this.b_Verify.Click += new EventHandler(this.b_Verify_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(253, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "Enter the code from your authenticator app:";
            // 
            // t_Code
            // 
            this.t_Code.Location = new Point(94, 38);
            this.t_Code.MaxLength = 50;
            this.t_Code.Name = "t_Code";
            this.t_Code.Size = new Size(100, 23);
            this.t_Code.TabIndex = 0;
            // 
            // l_InvalidCode
            // 
            this.l_InvalidCode.AutoSize = true;
            this.l_InvalidCode.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.l_InvalidCode.ForeColor = Color.FromArgb(192, 0, 0);
            this.l_InvalidCode.Location = new Point(10, 78);
            this.l_InvalidCode.Name = "l_InvalidCode";
            this.l_InvalidCode.Size = new Size(75, 15);
            this.l_InvalidCode.TabIndex = 2;
            this.l_InvalidCode.Text = "Invalid Code";
            this.l_InvalidCode.Visible = false;
            // 
            // CheckMFA
            // 
            this.AcceptButton = this.b_Verify;
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(241, 255, 227);
            this.ClientSize = new Size(300, 108);
            this.Controls.Add(this.l_InvalidCode);
            this.Controls.Add(this.t_Code);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Verify);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "CheckMFA";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "CheckMFA";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
