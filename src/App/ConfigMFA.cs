/*
 * Sets up or edits a user's authenticator secret. The constructor runs LoadData, which finds the
 * existing row by the given key or by user and current account, and then GenerateCode, which
 * reuses that row's secret or makes a new one and renders its QR code and manual key; this order
 * keeps an existing secret from being replaced. The user can then test a PIN, save or remove the
 * row. mCurrentMFA decides between insert and update and whether Remove is enabled, while mDevice
 * and mDeviceName carry the device binding into the save.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;

namespace HQ.App
{
    public class ConfigMFA : Form
    {
        ConnMgr mConnMgr = null;
        PrimaryKey mCurrentMFA = null;
        PrimaryKey mUserKey = null;

        CheckMFA.MFAService mMFAService = CheckMFA.MFAService.GoogleAuthenticator;

        Google.Authenticator.TwoFactorAuthenticator mTFA = null;
        Google.Authenticator.SetupCode mSetupCode = null;
        /// <summary>
        /// Shared secret, loaded from user_mfa.Code or generated; it is written back on save and
        /// used for the test validation.
        /// </summary>
        string mGUID = null;
        string mEmailAddress = null;
        string mDevice = null;
        string mDeviceName = null;

        private IContainer components = null;
        private Button b_Save;
        private Button b_Cancel;
        private Label label1;
        private PictureBox pb_QRCode;
        private Label label2;
        private TextBox t_ManualCode;
        private TextBox t_TestCode;
        private Label label3;
        private Button b_Validate;
        private Label l_Result;
        private Button b_Delete;
        private CheckBox c_Device;

        public ConfigMFA(ConnMgr inConnMgr, PrimaryKey inUserKey, PrimaryKey inMFAKey = null)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mUserKey = inUserKey;
            mCurrentMFA = inMFAKey;

            LoadData();
            GenerateCode();
        }

        private void LoadData()
        {
            // Defaults for a new setting; a found row overwrites both, possibly with null for an
            // all-devices row.
            mDevice = CheckMFA.CurrentDevice();
            mDeviceName = System.Environment.MachineName;

            string sQuery = "SELECT * FROM user_mfa";
            // With a key, that exact row is loaded; without one, the user's row for all devices or
            // for this account.
            if (mCurrentMFA != null)
                sQuery += " WHERE " + PrimaryKey.WhereClause;
            else
                sQuery += " WHERE FK_Users=@FK_Users AND (Device IS NULL OR Device=@Device)";
            Query q = new Query(mConnMgr, sQuery, "user_mfa");
            if (mCurrentMFA != null)
                mCurrentMFA.AddWhereParms(q);
            else
            {
                q.AddInputParameter("FK_Users", mUserKey);
                q.AddInputParameter("Device", mDevice);
            }
            DataTable dt = q.Run();

            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                // The row's key replaces any passed key, and when no row is found the key is
                // cleared, so a later save inserts rather than updates.
                mCurrentMFA = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                mGUID = (string)dr["Code"];
                mMFAService = (CheckMFA.MFAService)(int)dr["Service"];
                mDevice = dr.IsNull("Device") ? null : (string)dr["Device"];
                mDeviceName = dr.IsNull("DeviceName") ? null : (string)dr["DeviceName"];
                b_Delete.Enabled = true;
            }
            else
            {
                mCurrentMFA = null;
                b_Delete.Enabled = false;
            }

            sQuery = "SELECT Email FROM users WHERE PK_Index=@PK_Index";
            // The same query object is reused for the email lookup.
            q.Reset(sQuery);
            q.AddInputParameter("@PK_Index", mUserKey);
            dt = q.Run();
            q.Close();

            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                mEmailAddress = dr["Email"] as string;
            }
        }

        private void GenerateCode()
        {
            // A new secret is a GUID's 32 hex digits with the hyphens removed.
            if (mGUID == null)
                mGUID = Guid.NewGuid().ToString().Replace("-", "");

            // Fallback account title used when the user has no email.
            if (mEmailAddress == null)
                mEmailAddress = "it@company.example";

            mTFA = new Google.Authenticator.TwoFactorAuthenticator();
            // false tells the library the secret is not yet base32, so it encodes it; 3 is the QR
            // pixels per module.
            mSetupCode = mTFA.GenerateSetupCode("VALMEMEX - HQ", mEmailAddress , mGUID, false, 3);
            t_ManualCode.Text = mSetupCode.ManualEntryKey;

            // The library returns a data URL; stripping its prefix leaves base64 PNG bytes for the
            // picture box.
            string sImage = mSetupCode.QrCodeSetupImageUrl.Replace("data:image/png;base64,", "");
            byte[] imageBytes = Convert.FromBase64String(sImage);

            using (var ms = new MemoryStream(imageBytes, 0, imageBytes.Length))
            {
                pb_QRCode.Image = System.Drawing.Image.FromStream(ms);
            }
        }

        /// <summary>
        /// Handle the test code's button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Only reports whether the typed PIN matches the current secret; nothing is saved
            // here.
            var result = mTFA.ValidateTwoFactorPIN(mGUID, t_TestCode.Text);
            if(result)
            {
                l_Result.ForeColor = Color.DarkGreen;
                l_Result.Text = "Success";
            }
            else
            {
                l_Result.ForeColor = Color.DarkRed;
                l_Result.Text = "Fail";
            }
        }

        private async void b_Save_Click(object sender, EventArgs e)
        {
            // Covers a row loaded as all-devices that the user now binds to this account: a null
            // Device becomes the current account's SID.
            if (c_Device.Checked && mDevice == null)
            {
                // save the new settings for this device only
                mDevice = CheckMFA.CurrentDevice();
                mDeviceName = System.Environment.MachineName;
            }

            // With no loaded row a new one is inserted; otherwise the user's row is updated.
            string sQuery = mCurrentMFA == null ?
                "INSERT user_mfa SET FK_Users=@FK_Users, Code=@Code, Service=@Service, Device=@Device, DeviceName=@DeviceName" :
                "UPDATE user_mfa SET Code=@Code, Service=@Service, Device=@Device, DeviceName=@DeviceName WHERE FK_Users=@FK_Users";
            NonQuery q = new NonQuery(mConnMgr, sQuery);
            q.AddInputParameter("@FK_Users", mUserKey);
            q.AddInputParameter("@Code", mGUID);
            q.AddInputParameter("@Service", (int)mMFAService);
            // An unchecked box stores NULL, which HasMFA treats as applying on every device.
            q.AddInputParameter("@Device", c_Device.Checked ? mDevice : null);
            q.AddInputParameter("@DeviceName", mDeviceName);
            await q.RunAsync();
            q.Close();

            DialogResult = DialogResult.OK;
            Close();
        }

        private async void b_Delete_Click(object sender, EventArgs e)
        {
            // DeleteMFA returns false only when no row was loaded, and LoadData leaves Remove
            // disabled in that case.
            if (!await CheckMFA.DeleteMFA(mConnMgr, mCurrentMFA))
            {
                MessageBox.Show("Error deleting MFA record.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Cancel has no click handler of its own; as CancelButton it answers Esc, and ControlBox
        /// is off, so the title bar has no close box.
        /// </summary>
        private void InitializeComponent()
        {
            this.b_Save = new Button();
            this.b_Cancel = new Button();
            this.label1 = new Label();
            this.pb_QRCode = new PictureBox();
            this.label2 = new Label();
            this.t_ManualCode = new TextBox();
            this.t_TestCode = new TextBox();
            this.label3 = new Label();
            this.b_Validate = new Button();
            this.l_Result = new Label();
            this.b_Delete = new Button();
            this.c_Device = new CheckBox();
            ((ISupportInitialize)(this.pb_QRCode)).BeginInit();
            this.SuspendLayout();
            // 
            // b_Save
            // 
            this.b_Save.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.b_Save.Location = new Point(404, 318);
            this.b_Save.Name = "b_Save";
            this.b_Save.Size = new Size(75, 23);
            this.b_Save.TabIndex = 0;
            this.b_Save.Text = "Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.b_Cancel.Location = new Point(323, 318);
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Size = new Size(75, 23);
            this.b_Cancel.TabIndex = 1;
            this.b_Cancel.Text = "Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(427, 15);
            this.label1.TabIndex = 2;
            this.label1.Text = "Scan the QR Code using Google Authenticator to add HQ to the list for MFA:";
            // 
            // pb_QRCode
            // 
            this.pb_QRCode.Location = new Point(12, 37);
            this.pb_QRCode.Name = "pb_QRCode";
            this.pb_QRCode.Size = new Size(256, 256);
            this.pb_QRCode.TabIndex = 3;
            this.pb_QRCode.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 326);
            this.label2.Name = "label2";
            this.label2.Size = new Size(81, 15);
            this.label2.TabIndex = 4;
            this.label2.Text = "Manual Code:";
            // 
            // t_ManualCode
            // 
            this.t_ManualCode.Location = new Point(99, 323);
            this.t_ManualCode.Name = "t_ManualCode";
            this.t_ManualCode.ReadOnly = true;
            this.t_ManualCode.Size = new Size(202, 23);
            this.t_ManualCode.TabIndex = 5;
            // 
            // t_TestCode
            // 
            this.t_TestCode.Location = new Point(284, 58);
            this.t_TestCode.Name = "t_TestCode";
            this.t_TestCode.Size = new Size(202, 23);
            this.t_TestCode.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(284, 40);
            this.label3.Name = "label3";
            this.label3.Size = new Size(62, 15);
            this.label3.TabIndex = 6;
            this.label3.Text = "Test Code:";
            // 
            // b_Validate
            // 
            this.b_Validate.Location = new Point(284, 87);
            this.b_Validate.Name = "b_Validate";
            this.b_Validate.Size = new Size(75, 23);
            this.b_Validate.TabIndex = 8;
            this.b_Validate.Text = "Validate";
            this.b_Validate.UseVisualStyleBackColor = true;
            this.b_Validate.Click += new EventHandler(this.button1_Click);
            // 
            // l_Result
            // 
            this.l_Result.ForeColor = Color.DarkGreen;
            this.l_Result.Location = new Point(284, 130);
            this.l_Result.Name = "l_Result";
            this.l_Result.Size = new Size(195, 126);
            this.l_Result.TabIndex = 9;
            this.l_Result.Text = "Scan the code, enter the test code from your authenticator app, then click Validate to check the code";
            // 
            // b_Delete
            // 
            this.b_Delete.Location = new Point(284, 270);
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.Size = new Size(97, 23);
            this.b_Delete.TabIndex = 10;
            this.b_Delete.Text = "Remove MFA";
            this.b_Delete.UseVisualStyleBackColor = true;
            this.b_Delete.Click += new EventHandler(this.b_Delete_Click);
            // 
            // c_Device
            // 
            this.c_Device.AutoSize = true;
            this.c_Device.Location = new Point(12, 299);
            this.c_Device.Name = "c_Device";
            this.c_Device.Size = new Size(111, 19);
            this.c_Device.TabIndex = 11;
            this.c_Device.Text = "This device only";
            this.c_Device.UseVisualStyleBackColor = true;
            // 
            // ConfigMFA
            // 
            this.AcceptButton = this.b_Save;
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ClientSize = new Size(491, 353);
            this.ControlBox = false;
            this.Controls.Add(this.c_Device);
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.l_Result);
            this.Controls.Add(this.b_Validate);
            this.Controls.Add(this.t_TestCode);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.t_ManualCode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pb_QRCode);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ConfigMFA";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ConfigMFA";
            ((ISupportInitialize)(this.pb_QRCode)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
