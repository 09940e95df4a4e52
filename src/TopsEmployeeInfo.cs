/*
 * Shows a small always-on-top window with one employee's name, SSN, birth date, hire date, email
 * address and email password, each with a button that copies the raw value to the clipboard. The
 * constructor builds the controls, restores the saved window position and loads the record once
 * through ConnMgr and Query. It then reads a timeout in minutes from a local setting and starts a
 * timer that closes the window. Changing the auto-close combo saves a new timeout and restarts the
 * timer, and moving the window saves its position. The timer field is shared by these handlers and
 * is set to null when it fires.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

namespace HQ {
    public class TOPSEmployeeInfo : System.Windows.Forms.Form {
        private ConnMgr mConnMgr;
        private PrimaryKey mEmployeeKey;
        /// <summary>
        /// Created by StartAutoCloseTimer on first use and set to null once it fires; the Move
        /// handler uses its presence to decide whether to save the position.
        /// </summary>
        private System.Windows.Forms.Timer mCloseTimer;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox t_LName;
        private System.Windows.Forms.TextBox t_Email;
        private System.Windows.Forms.TextBox t_DOBF;
        private System.Windows.Forms.TextBox t_SSNF;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cb_Autoclose;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox t_HireDateF;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox t_FName;
        private System.Windows.Forms.TextBox t_DOBP;
        private System.Windows.Forms.TextBox t_HireDateP;
        private System.Windows.Forms.TextBox t_SSNP;
        private System.Windows.Forms.Button b_CopyName;
        private System.Windows.Forms.Button b_CopyEmail;
        private System.Windows.Forms.Button b_CopyDOB;
        private System.Windows.Forms.Button b_CopySSN;
        private System.Windows.Forms.Button b_CopyHire;
        private System.Windows.Forms.Button b_CopyPwd;
        private System.Windows.Forms.TextBox t_Password;
        private System.Windows.Forms.Label label7;

        public TOPSEmployeeInfo(ConnMgr inConnMgr, PrimaryKey inEmployeeKey) {
            this.InitializeComponent();
            this.mConnMgr = inConnMgr;
            this.mEmployeeKey = inEmployeeKey;
            this.SetupWindowLocation();
            this.LoadData();

            // Setting values are minutes, and a missing setting yields "2". int.TryParse leaves n
            // at 0 when the text isn't a number, so such a value lands in case 0.
            string timeout = this.mConnMgr.ReadLocalSetting("TOPSInfoWindowTimeout", "2");
            int n = 2;
            int.TryParse(timeout, out n);

            // Setting SelectedIndex here fires cb_Autoclose_SelectedIndexChanged, which rewrites
            // the setting and starts the timer; the later call below restarts it with the same
            // value. Index mapping: 0→0, 1→1, 2→2, 3→5, 4→30 minutes.
            switch (n) {
                case 0:
                    // Never
                    this.cb_Autoclose.SelectedIndex = 0;
                    break;
                case 1:
                    this.cb_Autoclose.SelectedIndex = 1;
                    break;
                case 2:
                    this.cb_Autoclose.SelectedIndex = 2;
                    break;
                case 5:
                    this.cb_Autoclose.SelectedIndex = 3;
                    break;
                case 30:
                    this.cb_Autoclose.SelectedIndex = 4;
                    break;
                default:
                    // Other numbers, such as 10, have no list entry, so no index is selected and
                    // no handler runs; only the call below starts the 10-minute timer.
                    this.cb_Autoclose.Text = timeout + " minutes";
                    break;
            }

            this.StartAutoCloseTimer(n);
        }

        /// <summary>
        /// Stops any running timer first so a new timeout replaces the old one rather than adding
        /// to it. A value of zero or less leaves the window open, with the timer stopped but kept.
        /// Example: to = 5 gives an interval of 300000 ms.
        /// </summary>
        private void StartAutoCloseTimer(int to) {
            if (this.mCloseTimer != null)
                this.mCloseTimer.Stop();

            if (to <= 0) return;

            if (this.mCloseTimer == null) {
                this.mCloseTimer = new System.Windows.Forms.Timer();
                this.mCloseTimer.Tick += this.MCloseTimer_Tick;
            }

            this.mCloseTimer.Interval = to * 60 * 1000;
            this.mCloseTimer.Start();
        }

        /// <summary>
        /// Uses the saved "x,y" point only if it lies inside some screen's working area, so a
        /// position on a monitor that is no longer there isn't restored. Otherwise the window goes
        /// to the primary screen's bottom-right corner. A malformed setting throws inside the try,
        /// and the catch then leaves the form's default location.
        /// </summary>
        private void SetupWindowLocation() {
            try {
                Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
                string loc = this.mConnMgr.ReadLocalSetting("TOPSInfo", null);
                if (!string.IsNullOrEmpty(loc)) {
                    string[] parts = loc.Split(',');
                    Point p = new Point(int.Parse(parts[0]), int.Parse(parts[1]));
                    foreach (Screen s in Screen.AllScreens) {
                        if (s.WorkingArea.Contains(p)) {
                            this.Location = p;
                            return;
                        }
                    }
                }
                this.Location = new Point(workingArea.Right - this.Width, workingArea.Bottom - this.Height);
            } catch { }
        }

        /// <summary>
        /// Nulls the field before Close, so FormClosing finds no timer and Move events during
        /// closing don't save a position.
        /// </summary>
        private void MCloseTimer_Tick(object sender, EventArgs e) {
            if (this.mCloseTimer != null) {
                this.mCloseTimer.Stop();
                this.mCloseTimer = null;
            }
            this.Close();
        }

        /// <summary>
        /// The LEFT JOIN returns one row per email linked to the employee, or one row with null
        /// email columns if there are none. Name, SSN and dates come from the first row because
        /// they repeat on every row.
        /// </summary>
        private void LoadData() {
            string query = "SELECT FirstName, LastName, HireDate, DOB, SSN, Descr, Address, emails.Password " +
                           "FROM employees LEFT JOIN emails ON FK_Employees=employees.PK_Index " +
                           "WHERE employees." + PrimaryKey.WhereClause;

            Query q = new Query(this.mConnMgr, query, "employees", false);
            this.mEmployeeKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();

            // If no employee matches, every field stays blank.
            if (dt.Rows.Count == 0) return;

            DataRow r = dt.Rows[0];
            this.t_LName.Text = $"{r["LastName"]}";
            this.t_FName.Text = $"{r["FirstName"]}";
            this.Text = "TOPS Info for " + this.t_FName.Text + " " + this.t_LName.Text;

            // The raw SSN goes to t_SSNP for copying, and the SSNFilter.Format result goes to
            // t_SSNF for display.
            string ssn = r["SSN"] as string;
            this.t_SSNP.Text = ssn;
            this.t_SSNF.Text = SSNFilter.Format(ssn);

            if (!r.IsNull("HireDate")) {
                DateTime d = (DateTime)r["HireDate"];
                this.t_HireDateF.Text = d.ToShortDateString() ?? "";
                // Copy buttons use the MMddyyyy form, so 7 March 1985 becomes "03071985", while
                // the F box shows the culture's short date.
                this.t_HireDateP.Text = d.ToString("MMddyyyy") ?? "";
            }

            if (!r.IsNull("DOB")) {
                DateTime d = (DateTime)r["DOB"];
                this.t_DOBF.Text = d.ToShortDateString() ?? "";
                this.t_DOBP.Text = d.ToString("MMddyyyy") ?? "";
            }

            string email = null;
            string pwd = null;
            // A row whose Descr equals "VALMEMEX", ignoring case, wins and ends the loop;
            // otherwise the first row with a non-empty address is kept. The password always comes
            // from the same row as the chosen address. Example: rows (A, other) then (B, VALMEMEX)
            // give B.
            foreach (DataRow er in dt.Rows) {
                if (!er.IsNull("Address")) {
                    string eml = er["Address"] as string;
                    string p = er["Password"] as string;
                    if (!string.IsNullOrEmpty(eml)) {
                        if (string.Compare(er["Descr"] as string, "VALMEMEX", true) == 0) {
                            email = eml;
                            pwd = p;
                            break;
                        } else if (email == null) {
                            email = eml;
                            pwd = p;
                        }
                    }
                }
            }

            if (email != null) this.t_Email.Text = email;
            if (pwd != null) this.t_Password.Text = pwd;
        }

        private void TOPSEmployeeInfo_FormClosing(object sender, FormClosingEventArgs e) {
            if (this.mCloseTimer != null) this.mCloseTimer.Stop();
        }

        /// <summary>
        /// Saves the position only while a timer object exists. The placement done in the
        /// constructor happens before any timer is created, so it isn't saved.
        /// </summary>
        private void TOPSEmployeeInfo_Move(object sender, EventArgs e) {
            if (this.mCloseTimer == null) return;
            Point p = this.Location;
            string s = p.X.ToString() + "," + p.Y.ToString();
            this.mConnMgr.SaveLocalSetting("TOPSInfo", s);
        }

        private void cb_Autoclose_SelectedIndexChanged(object sender, EventArgs e) {
            // Index -1 (nothing selected) is treated like Never: the setting becomes "0" and the
            // timer stops.
            switch (this.cb_Autoclose.SelectedIndex) {
                case -1:
                case 0:
                    this.mConnMgr.SaveLocalSetting("TOPSInfoWindowTimeout", "0");
                    this.StartAutoCloseTimer(0);
                    break;
                case 1:
                    this.mConnMgr.SaveLocalSetting("TOPSInfoWindowTimeout", "1");
                    this.StartAutoCloseTimer(1);
                    break;
                case 2:
                    this.mConnMgr.SaveLocalSetting("TOPSInfoWindowTimeout", "2");
                    this.StartAutoCloseTimer(2);
                    break;
                case 3:
                    this.mConnMgr.SaveLocalSetting("TOPSInfoWindowTimeout", "5");
                    this.StartAutoCloseTimer(5);
                    break;
                case 4:
                    this.mConnMgr.SaveLocalSetting("TOPSInfoWindowTimeout", "30");
                    this.StartAutoCloseTimer(30);
                    break;
            }
        }

        /// <summary>
        /// The name button copies only the last name, and the DOB, SSN and hire buttons copy the
        /// unformatted P boxes. Clipboard.SetText throws on an empty string or a busy clipboard,
        /// and the empty catch ignores it.
        /// </summary>
        private void b_CopyName_Click(object sender, EventArgs e) { try { Clipboard.SetText(this.t_LName.Text); } catch { } }
        private void b_CopyEmail_Click(object sender, EventArgs e) { try { Clipboard.SetText(this.t_Email.Text); } catch { } }
        private void b_CopyDOB_Click(object sender, EventArgs e) { try { Clipboard.SetText(this.t_DOBP.Text); } catch { } }
        private void b_CopySSN_Click(object sender, EventArgs e) { try { Clipboard.SetText(this.t_SSNP.Text); } catch { } }
        private void b_CopyHire_Click(object sender, EventArgs e) { try { Clipboard.SetText(this.t_HireDateP.Text); } catch { } }
        private void b_CopyPwd_Click(object sender, EventArgs e) { try { Clipboard.SetText(this.t_Password.Text); } catch { } }

        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and positions come from the form's resources. Every text box is read-only
        /// and the combo is a fixed list, so the user can only pick one of its five entries.
        /// Handlers are attached here, which is why the constructor's SelectedIndex assignments
        /// reach cb_Autoclose_SelectedIndexChanged.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TOPSEmployeeInfo));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.t_LName = new System.Windows.Forms.TextBox();
            this.t_Email = new System.Windows.Forms.TextBox();
            this.t_DOBF = new System.Windows.Forms.TextBox();
            this.t_SSNF = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cb_Autoclose = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.t_HireDateF = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.t_FName = new System.Windows.Forms.TextBox();
            this.t_DOBP = new System.Windows.Forms.TextBox();
            this.t_HireDateP = new System.Windows.Forms.TextBox();
            this.t_SSNP = new System.Windows.Forms.TextBox();
            this.b_CopyName = new System.Windows.Forms.Button();
            this.b_CopyEmail = new System.Windows.Forms.Button();
            this.b_CopyDOB = new System.Windows.Forms.Button();
            this.b_CopySSN = new System.Windows.Forms.Button();
            this.b_CopyHire = new System.Windows.Forms.Button();
            this.b_CopyPwd = new System.Windows.Forms.Button();
            this.t_Password = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.SuspendLayout();

            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.t_LName, "t_LName");
            this.t_LName.Name = "t_LName";
            this.t_LName.ReadOnly = true;
            resources.ApplyResources(this.t_Email, "t_Email");
            this.t_Email.Name = "t_Email";
            this.t_Email.ReadOnly = true;
            resources.ApplyResources(this.t_DOBF, "t_DOBF");
            this.t_DOBF.Name = "t_DOBF";
            this.t_DOBF.ReadOnly = true;
            resources.ApplyResources(this.t_SSNF, "t_SSNF");
            this.t_SSNF.Name = "t_SSNF";
            this.t_SSNF.ReadOnly = true;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            resources.ApplyResources(this.cb_Autoclose, "cb_Autoclose");
            this.cb_Autoclose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Autoclose.FormattingEnabled = true;
            this.cb_Autoclose.Items.AddRange(new object[] {
                resources.GetString("cb_Autoclose.Items"),
                resources.GetString("cb_Autoclose.Items1"),
                resources.GetString("cb_Autoclose.Items2"),
                resources.GetString("cb_Autoclose.Items3"),
                resources.GetString("cb_Autoclose.Items4")});
            this.cb_Autoclose.Name = "cb_Autoclose";
            this.cb_Autoclose.SelectedIndexChanged += new System.EventHandler(this.cb_Autoclose_SelectedIndexChanged);
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            resources.ApplyResources(this.t_HireDateF, "t_HireDateF");
            this.t_HireDateF.Name = "t_HireDateF";
            this.t_HireDateF.ReadOnly = true;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            resources.ApplyResources(this.t_FName, "t_FName");
            this.t_FName.Name = "t_FName";
            this.t_FName.ReadOnly = true;
            resources.ApplyResources(this.t_DOBP, "t_DOBP");
            this.t_DOBP.Name = "t_DOBP";
            this.t_DOBP.ReadOnly = true;
            resources.ApplyResources(this.t_HireDateP, "t_HireDateP");
            this.t_HireDateP.Name = "t_HireDateP";
            this.t_HireDateP.ReadOnly = true;
            resources.ApplyResources(this.t_SSNP, "t_SSNP");
            this.t_SSNP.Name = "t_SSNP";
            this.t_SSNP.ReadOnly = true;
            resources.ApplyResources(this.b_CopyName, "b_CopyName");
            this.b_CopyName.Name = "b_CopyName";
            this.b_CopyName.UseVisualStyleBackColor = true;
            this.b_CopyName.Click += new System.EventHandler(this.b_CopyName_Click);
            resources.ApplyResources(this.b_CopyEmail, "b_CopyEmail");
            this.b_CopyEmail.Name = "b_CopyEmail";
            this.b_CopyEmail.UseVisualStyleBackColor = true;
            this.b_CopyEmail.Click += new System.EventHandler(this.b_CopyEmail_Click);
            resources.ApplyResources(this.b_CopyDOB, "b_CopyDOB");
            this.b_CopyDOB.Name = "b_CopyDOB";
            this.b_CopyDOB.UseVisualStyleBackColor = true;
            this.b_CopyDOB.Click += new System.EventHandler(this.b_CopyDOB_Click);
            resources.ApplyResources(this.b_CopySSN, "b_CopySSN");
            this.b_CopySSN.Name = "b_CopySSN";
            this.b_CopySSN.UseVisualStyleBackColor = true;
            this.b_CopySSN.Click += new System.EventHandler(this.b_CopySSN_Click);
            resources.ApplyResources(this.b_CopyHire, "b_CopyHire");
            this.b_CopyHire.Name = "b_CopyHire";
            this.b_CopyHire.UseVisualStyleBackColor = true;
            this.b_CopyHire.Click += new System.EventHandler(this.b_CopyHire_Click);
            resources.ApplyResources(this.b_CopyPwd, "b_CopyPwd");
            this.b_CopyPwd.Name = "b_CopyPwd";
            this.b_CopyPwd.UseVisualStyleBackColor = true;
            this.b_CopyPwd.Click += new System.EventHandler(this.b_CopyPwd_Click);
            resources.ApplyResources(this.t_Password, "t_Password");
            this.t_Password.Name = "t_Password";
            this.t_Password.ReadOnly = true;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.b_CopyPwd);
            this.Controls.Add(this.t_Password);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.b_CopyHire);
            this.Controls.Add(this.b_CopySSN);
            this.Controls.Add(this.b_CopyDOB);
            this.Controls.Add(this.b_CopyEmail);
            this.Controls.Add(this.b_CopyName);
            this.Controls.Add(this.t_SSNP);
            this.Controls.Add(this.t_HireDateP);
            this.Controls.Add(this.t_DOBP);
            this.Controls.Add(this.t_FName);
            this.Controls.Add(this.t_HireDateF);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cb_Autoclose);
            this.Controls.Add(this.t_SSNF);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.t_DOBF);
            this.Controls.Add(this.t_Email);
            this.Controls.Add(this.t_LName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TOPSEmployeeInfo";
            this.ShowIcon = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TOPSEmployeeInfo_FormClosing);
            this.Move += new System.EventHandler(this.TOPSEmployeeInfo_Move);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
