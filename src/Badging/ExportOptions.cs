/*
 * Shows a Windows Forms dialog that collects the options for a badge export. The constructor
 * builds the controls and then fills them from local settings read through mConnMgr. Clicking
 * Export writes every value except the error-run box back to those settings and closes the dialog
 * with OK. The caller then reads the choices through the read-only properties. The password is
 * kept as Base64 text of DPAPI-encrypted UTF-8 bytes. Flag choices are stored by key index, with
 * "0" meaning no flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using static HQ.Badges;

namespace HQ.Badging
{
	/// <summary>
	/// Options for the badge export.
	/// </summary>
	public class ExportOptions : Form
	{
        /// <summary>
        /// Source of the local settings that LoadData reads and b_Export_Click writes, and of the
        /// default requester name.
        /// </summary>
        private ConnMgr mConnMgr;

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox t_AcctNum;
        private TextBox t_UserName;
        private Label label2;
        private TextBox t_UserPassword;
        private Label label3;
        private TextBox t_SpecID;
        private Label label4;
        private TextBox t_ReqName;
        private Label label5;
        private TextBox t_ReqPhone;
        private Label label6;
        private Button b_Export;
        private Button b_Cancel;
        private CheckBox c_Append;
        private Label label7;
        private ComboBox cb_Flag;
        private CheckBox c_SkipFlaggedItems;
        private ComboBox cb_FlagErr;
        private Label label8;
        private CheckBox c_SkipFlaggedErr;
        private CheckBox c_ClearErr;
        private CheckBox c_UseBadgeNumAsID;
        private CheckBox c_ErrorRun;

		/// <summary>
		/// InitializeComponent must run before LoadData, because LoadData writes into the controls
		/// it creates.
		/// </summary>
		public ExportOptions(ConnMgr inConnMgr, List<ALFlags> inALFlags)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // save the conn mgr
            this.mConnMgr = inConnMgr;

            // load up the data
            LoadData(inALFlags);
		}

        private void LoadData(List<ALFlags> inALFlags)
        {
            // Each text box takes its stored value, or an empty string when nothing is stored yet.
            this.t_AcctNum.Text = this.mConnMgr.ReadLocalSetting("BadgeExport_AcctNum", "");
            // On first use the requester name falls back to the connection's user name.
            this.t_ReqName.Text = this.mConnMgr.ReadLocalSetting("BadgeExport_ReqName", this.mConnMgr.UserName);
            this.t_ReqPhone.Text = this.mConnMgr.ReadLocalSetting("BadgeExport_ReqPhone", "");
            this.t_SpecID.Text = this.mConnMgr.ReadLocalSetting("BadgeExport_SpecID", "");
            this.t_UserName.Text = this.mConnMgr.ReadLocalSetting("BadgeExport_Username", "");
            // The stored password is decrypted before display. UnprotectSetting gives back the raw
            // stored text when it can't decrypt it.
            this.t_UserPassword.Text = UnprotectSetting(this.mConnMgr.ReadLocalSetting("BadgeExport_Password", ""));
            // Only an exact stored "YES" ticks a box. Any other value, including the "NO" default,
            // clears it. So on first use this overrides the designer's ticked defaults for the
            // skip and clear boxes.
            this.c_Append.Checked = this.mConnMgr.ReadLocalSetting("BadgeExport_Append", "NO").CompareTo("YES") == 0;
            this.c_SkipFlaggedItems.Checked = this.mConnMgr.ReadLocalSetting("BadgeExport_SkipFlag", "NO").CompareTo("YES") == 0;
            this.c_SkipFlaggedErr.Checked = this.mConnMgr.ReadLocalSetting("BadgeExport_SkipFlagErr", "NO").CompareTo("YES") == 0;
            this.c_ClearErr.Checked = this.mConnMgr.ReadLocalSetting("BadgeExport_ClearFlagErr", "NO").CompareTo("YES") == 0;
            this.c_UseBadgeNumAsID.Checked = this.mConnMgr.ReadLocalSetting("BadgeExport_UseBadgeNum", "NO").CompareTo("YES") == 0;

            // Index 0 of each combo is a "Do not flag" entry with a null key. Both the no-flags
            // path and the no-match fallback select it, and b_Export_Click saves it as "0".
            this.cb_Flag.Items.Add(new PKListItem<ALFlags>((PrimaryKey)null, "Do not flag"));
            this.cb_FlagErr.Items.Add(new PKListItem<ALFlags>((PrimaryKey)null, "Do not flag"));

            // With no flags to offer, both combos stay on "Do not flag" and are disabled, so
            // Export saves "0" for both.
            if ((inALFlags == null) || (inALFlags.Count == 0))
            {
                this.cb_Flag.SelectedIndex = 0;
                this.cb_Flag.Enabled = false;
                this.cb_FlagErr.SelectedIndex = 0;
                this.cb_FlagErr.Enabled = false;
                return;
            }

            string iFlag = this.mConnMgr.ReadLocalSetting("BadgeExport_Flag", "0");
            string iFlagErr = this.mConnMgr.ReadLocalSetting("BadgeExport_FlagErr", "0");
            PKListItem selectedFlag = null;
            PKListItem selectedFlagErr = null;

            // Each combo gets its own item instance per flag. The remembered reference belongs to
            // that combo, so the later SelectedItem assignment finds it there.
            foreach (ALFlags ALF in inALFlags)
            {
                // save the flag itself
                PKListItem<ALFlags> P = new PKListItem<ALFlags>(ALF.Key, ALF.Name);
                P.Data = ALF;
                this.cb_Flag.Items.Add(P);

                // see if this is the right flag
                try
                {
                    // The first flag whose key index equals the stored number is chosen. For
                    // example, stored "7" selects the flag with index 7. A non-numeric stored
                    // value makes long.Parse throw on every pass, the catch swallows it, and the
                    // combo ends on "Do not flag".
                    if ((selectedFlag == null) && (ALF.Key.Index == long.Parse(iFlag)))
                    { selectedFlag = P;}
                }
                catch 
                { };

                // save the flag itself
                PKListItem<ALFlags> P1 = new PKListItem<ALFlags>(ALF.Key, ALF.Name);
                P1.Data = ALF;
                this.cb_FlagErr.Items.Add(P1);

                // see if this is the right flag
                try
                {
                    // Same match for the error flag, using its own stored index.
                    if ((selectedFlagErr == null) && (ALF.Key.Index == long.Parse(iFlagErr)))
                    { selectedFlagErr = P1; }
                }
                catch
                { };
            }

            // do we have a selected flag
            if (selectedFlag != null)
            {
                // A stored index that matches no flag, such as the default "0", leads to the else
                // branch and index 0.
                this.cb_Flag.SelectedItem = selectedFlag;
            }
            else
            {
                this.cb_Flag.SelectedIndex = 0;
            }

            // do we have a selected flag
            if (selectedFlagErr != null)
            {
                this.cb_FlagErr.SelectedItem = selectedFlagErr;
            }
            else
            {
                this.cb_FlagErr.SelectedIndex = 0;
            }
        }

        public bool AppendToFile
        {
            get { return c_Append.Checked; }
        }

        public string UserName
        {
            get { return this.t_UserName.Text; }
        }

        public string Password
        {
            get { return this.t_UserPassword.Text; }
        }

        public string AcctNum
        {
            get { return this.t_AcctNum.Text; }
        }

        public string SpecID
        {
            get { return this.t_SpecID.Text; }
        }

        public string ReqName
        {
            get { return this.t_ReqName.Text; }
        }

        public string ReqPhone
        {
            get { return this.t_ReqPhone.Text; }
        }

        public ALFlags Flag
        {
            // Casts the selected entry and returns its Data. The "Do not flag" entry's Data is
            // never assigned in this class.
            get { return ((PKListItem<ALFlags>)this.cb_Flag.SelectedItem).Data; }
        }

        public bool SkipFlaggedItems
        {
            get { return this.c_SkipFlaggedItems.Checked; }
        }

        public ALFlags FlagErr
        {
            get { return ((PKListItem<ALFlags>)this.cb_FlagErr.SelectedItem).Data; }
        }

        public bool SkipFlaggedErr
        {
            get { return this.c_SkipFlaggedErr.Checked; }
        }

        public bool ClearErrFlag
        {
            get { return this.c_ClearErr.Checked; }
        }

        public bool UseBadgeNumAsID
        {
            get { return this.c_UseBadgeNumAsID.Checked; }
        }

        public bool ErrorRun
        {
            // Read only from the box for this showing of the dialog. LoadData and b_Export_Click
            // don't load or save it.
            get { return this.c_ErrorRun.Checked; }
        }

        /// <summary>
        /// Persists the same keys LoadData reads, so the next opening shows these choices. The
        /// Cancel button's designer-set DialogResult closes the dialog without saving anything.
        /// </summary>
        private void b_Export_Click(object sender, EventArgs e)
        {
            this.mConnMgr.SaveLocalSetting("BadgeExport_AcctNum", this.t_AcctNum.Text);
            this.mConnMgr.SaveLocalSetting("BadgeExport_ReqName", this.t_ReqName.Text);
            this.mConnMgr.SaveLocalSetting("BadgeExport_ReqPhone", this.t_ReqPhone.Text);
            this.mConnMgr.SaveLocalSetting("BadgeExport_SpecID", this.t_SpecID.Text);
            this.mConnMgr.SaveLocalSetting("BadgeExport_Username", this.t_UserName.Text);
            this.mConnMgr.SaveLocalSetting("BadgeExport_Password", ProtectSetting(this.t_UserPassword.Text));
            this.mConnMgr.SaveLocalSetting("BadgeExport_Append", (this.c_Append.Checked ? "YES" : "NO"));
            this.mConnMgr.SaveLocalSetting("BadgeExport_SkipFlag", (this.c_SkipFlaggedItems.Checked ? "YES" : "NO"));
            this.mConnMgr.SaveLocalSetting("BadgeExport_SkipFlagErr", (this.c_SkipFlaggedErr.Checked ? "YES" : "NO"));
            this.mConnMgr.SaveLocalSetting("BadgeExport_ClearFlagErr", (this.c_ClearErr.Checked ? "YES" : "NO"));
            this.mConnMgr.SaveLocalSetting("BadgeExport_UseBadgeNum", (this.c_UseBadgeNumAsID.Checked ? "YES" : "NO"));
            PKListItem selFlag = (PKListItem)this.cb_Flag.SelectedItem;
            // A null key, the "Do not flag" entry, is saved as "0". Otherwise the key index is
            // saved as text: a flag with index 12 is stored as "12" and matched again by
            // long.Parse in LoadData.
            this.mConnMgr.SaveLocalSetting("BadgeExport_Flag", (selFlag.Key == null ? "0" : selFlag.Key.Index.ToString()));
            selFlag = (PKListItem)this.cb_FlagErr.SelectedItem;
            this.mConnMgr.SaveLocalSetting("BadgeExport_FlagErr", (selFlag.Key == null ? "0" : selFlag.Key.Index.ToString()));

            // Setting DialogResult to OK tells the caller the properties hold accepted values.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Null or empty passes through unchanged, so an empty password is stored as empty. Other
        /// text becomes UTF-8 bytes, encrypted for the current Windows user, then Base64-encoded.
        /// </summary>
        private static string ProtectSetting(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Reverses ProtectSetting. Text that isn't valid Base64, or that this user can't decrypt,
        /// is returned exactly as stored instead of throwing.
        /// </summary>
        private static string UnprotectSetting(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return value;
            }
            catch (CryptographicException)
            {
                return value;
            }
        }

        /// <summary>
        /// Wired in the designer. A ticked error run relabels the main button "Check", and
        /// unticking restores "Export".
        /// </summary>
        private void c_ErrorRun_CheckedChanged(object sender, EventArgs e)
        {
            this.b_Export.Text = (this.c_ErrorRun.Checked ? "Check" : "Export");
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a disposing call releases the designer container. The base class disposal
			// always runs.
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportOptions));
            this.label1 = new System.Windows.Forms.Label();
            this.t_AcctNum = new System.Windows.Forms.TextBox();
            this.t_UserName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.t_UserPassword = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.t_SpecID = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.t_ReqName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.t_ReqPhone = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.b_Export = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.c_Append = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cb_Flag = new System.Windows.Forms.ComboBox();
            this.c_SkipFlaggedItems = new System.Windows.Forms.CheckBox();
            this.cb_FlagErr = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.c_SkipFlaggedErr = new System.Windows.Forms.CheckBox();
            this.c_ClearErr = new System.Windows.Forms.CheckBox();
            this.c_UseBadgeNumAsID = new System.Windows.Forms.CheckBox();
            this.c_ErrorRun = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_AcctNum
            // 
            resources.ApplyResources(this.t_AcctNum, "t_AcctNum");
            this.t_AcctNum.Name = "t_AcctNum";
            // 
            // t_UserName
            // 
            resources.ApplyResources(this.t_UserName, "t_UserName");
            this.t_UserName.Name = "t_UserName";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // t_UserPassword
            // 
            resources.ApplyResources(this.t_UserPassword, "t_UserPassword");
            this.t_UserPassword.Name = "t_UserPassword";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // t_SpecID
            // 
            resources.ApplyResources(this.t_SpecID, "t_SpecID");
            this.t_SpecID.Name = "t_SpecID";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // t_ReqName
            // 
            resources.ApplyResources(this.t_ReqName, "t_ReqName");
            this.t_ReqName.Name = "t_ReqName";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // t_ReqPhone
            // 
            resources.ApplyResources(this.t_ReqPhone, "t_ReqPhone");
            this.t_ReqPhone.Name = "t_ReqPhone";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // b_Export
            // 
            resources.ApplyResources(this.b_Export, "b_Export");
            this.b_Export.Name = "b_Export";
            this.b_Export.UseVisualStyleBackColor = true;
            this.b_Export.Click += new System.EventHandler(this.b_Export_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // c_Append
            // 
            resources.ApplyResources(this.c_Append, "c_Append");
            this.c_Append.Name = "c_Append";
            this.c_Append.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cb_Flag
            // 
            resources.ApplyResources(this.cb_Flag, "cb_Flag");
            this.cb_Flag.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Flag.FormattingEnabled = true;
            this.cb_Flag.Name = "cb_Flag";
            // 
            // c_SkipFlaggedItems
            // 
            resources.ApplyResources(this.c_SkipFlaggedItems, "c_SkipFlaggedItems");
            this.c_SkipFlaggedItems.Checked = true;
            this.c_SkipFlaggedItems.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_SkipFlaggedItems.Name = "c_SkipFlaggedItems";
            this.c_SkipFlaggedItems.UseVisualStyleBackColor = true;
            // 
            // cb_FlagErr
            // 
            resources.ApplyResources(this.cb_FlagErr, "cb_FlagErr");
            this.cb_FlagErr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_FlagErr.FormattingEnabled = true;
            this.cb_FlagErr.Name = "cb_FlagErr";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // c_SkipFlaggedErr
            // 
            resources.ApplyResources(this.c_SkipFlaggedErr, "c_SkipFlaggedErr");
            this.c_SkipFlaggedErr.Checked = true;
            this.c_SkipFlaggedErr.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_SkipFlaggedErr.Name = "c_SkipFlaggedErr";
            this.c_SkipFlaggedErr.UseVisualStyleBackColor = true;
            // 
            // c_ClearErr
            // 
            resources.ApplyResources(this.c_ClearErr, "c_ClearErr");
            this.c_ClearErr.Checked = true;
            this.c_ClearErr.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_ClearErr.Name = "c_ClearErr";
            this.c_ClearErr.UseVisualStyleBackColor = true;
            // 
            // c_UseBadgeNumAsID
            // 
            resources.ApplyResources(this.c_UseBadgeNumAsID, "c_UseBadgeNumAsID");
            this.c_UseBadgeNumAsID.Name = "c_UseBadgeNumAsID";
            this.c_UseBadgeNumAsID.UseVisualStyleBackColor = true;
            // 
            // c_ErrorRun
            // 
            resources.ApplyResources(this.c_ErrorRun, "c_ErrorRun");
            this.c_ErrorRun.Name = "c_ErrorRun";
            this.c_ErrorRun.UseVisualStyleBackColor = true;
            this.c_ErrorRun.CheckedChanged += new System.EventHandler(this.c_ErrorRun_CheckedChanged);
            // 
            // ExportOptions
            // 
            this.AcceptButton = this.b_Export;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.c_ErrorRun);
            this.Controls.Add(this.c_UseBadgeNumAsID);
            this.Controls.Add(this.c_ClearErr);
            this.Controls.Add(this.c_SkipFlaggedErr);
            this.Controls.Add(this.cb_FlagErr);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.c_SkipFlaggedItems);
            this.Controls.Add(this.cb_Flag);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.c_Append);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Export);
            this.Controls.Add(this.t_ReqPhone);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.t_ReqName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.t_SpecID);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.t_UserPassword);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.t_UserName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.t_AcctNum);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ExportOptions";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
