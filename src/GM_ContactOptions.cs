/*
 * A modal dialog that edits one contact's row in gm_contacts: its login name, a password, three
 * permission bitmasks (GM, polygraph, test access) and an optional relevant-question limit. The
 * constructor builds the controls and then calls LoadData, which copies the stored row into the
 * checkboxes and text boxes and keeps the row key, stored login and examiner key in fields. On
 * Save, b_Save_Click validates the input and rebuilds each bitmask from the checkboxes. It then
 * issues an UPDATE when a row was loaded or an INSERT otherwise, hashing a newly typed password
 * with BCrypt and saving an account event. Success closes the dialog with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Security.Cryptography;
using System.Windows.Forms;
using HQ.Guardsman;
using static HQ.Tests;
using HQ.ActionSys;

namespace HQ
{
	public class GM_ContactOptions : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set to true while LoadData fills the controls, so change handlers such as
		/// c_PolyView_CheckedChanged can ignore changes made by code rather than the user.
		/// </summary>
		private bool mLoading = false;
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null when the contact has no gm_contacts row yet; b_Save_Click uses this to choose
		/// INSERT over UPDATE and then replaces it with the key returned by the save.
		/// </summary>
		private PrimaryKey mContactKey;
		private PrimaryKey mGMOptionsKey;
		/// <summary>
		/// Read from FK_Examiners and written back unchanged on save; null when that column is null
		/// or no row exists.
		/// </summary>
		private PrimaryKey mExaminerKey;
		/// <summary>
		/// Stored login name; a non-blank value lets Save proceed with an empty password.
		/// </summary>
		private string mDBLoginName;
		private string mDBPassword;
		private bool mDBHashed;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox cb_GMDelItems;
		private System.Windows.Forms.CheckBox cb_GMPatrolReports;
		private System.Windows.Forms.CheckBox cb_GMAddItems;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_LoginName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_Password2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox t_Password1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox c_PolySearch;
		private System.Windows.Forms.CheckBox c_PolyView;
		private System.Windows.Forms.CheckBox c_PolyViewFinalReports;
		private System.Windows.Forms.CheckBox c_PolyViewDraftReports;
		private System.Windows.Forms.CheckBox c_Login;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox c_TAInstructor;
		private System.Windows.Forms.Button b_GenPwd;
		private System.Windows.Forms.CheckBox c_PolyViewNoNotifications;
		private System.Windows.Forms.CheckBox c_PolyViewNoReports;
		private System.Windows.Forms.CheckBox c_PolyViewNoLogin;
		private System.Windows.Forms.CheckBox c_PolyViewNoDVDs;
		private System.Windows.Forms.CheckBox c_CheckInKiosk;
		private System.Windows.Forms.TextBox t_RLimit;
		private System.Windows.Forms.CheckBox C_RLimit;
		private System.Windows.Forms.CheckBox c_AllowInterviews;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GM_ContactOptions(ConnMgr inConnMgr, PrimaryKey inContactKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			new DigitFilter(t_RLimit);

			mConnMgr = inConnMgr;
			mContactKey = inContactKey;

			// Must follow InitializeComponent and the two field assignments, because LoadData
			// writes to the controls and queries with mConnMgr and mContactKey.
			LoadData();
		}

		public bool AddItems
		{
			get { return cb_GMAddItems.Checked; }
		}

		public bool DelItems
		{
			get { return cb_GMDelItems.Checked; }
		}

		public bool PatrolReports
		{
			get { return cb_GMPatrolReports.Checked; }
		}

		public string LoginName
		{
			get { return t_LoginName.Text; }
		}

		/// <summary>
		/// Returns the plain text from the first password box, not the hash that Save writes.
		/// </summary>
		public string Password
		{
			get { return t_Password1.Text; }
		}

		/// <summary>
		/// Only the first matching row is used. When none is found, the controls keep their
		/// designer defaults (search, view and final reports checked) and mGMOptionsKey stays null,
		/// so the next save inserts.
		/// </summary>
		protected void LoadData()
		{
			mLoading = true;
			string sqlQuery = "SELECT * FROM gm_contacts WHERE FK_Contacts=@FK_Contacts";
            Query tQueryEmp = new Query(mConnMgr, sqlQuery, "gm_contacts");
            tQueryEmp.AddInputParameter("@FK_Contacts", mContactKey);
            DataTable dt = tQueryEmp.Run();
			tQueryEmp.Close();

			mGMOptionsKey = null;
			if (dt.Rows.Count > 0)
			{
				DataRow dr = dt.Rows[0];

                mDBLoginName = dr["LoginName"] as string;
				mDBPassword = dr["Password"] as string;
				mDBHashed = Query.ExtractBool(dr, "Hashed", false);

				mGMOptionsKey = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);

				t_LoginName.Text = mDBLoginName;

				// Each checkbox shows one bit of the stored mask; for example, a PermsGM holding
				// eLogin and eDelItems checks only c_Login and cb_GMDelItems.
				Options.EPerms gmPerms = (Options.EPerms)(int)dr["PermsGM"];
				c_Login.Checked = ((gmPerms & Options.EPerms.eLogin) != 0);
				cb_GMAddItems.Checked = ((gmPerms & Options.EPerms.eAddItems) != 0);
				cb_GMDelItems.Checked = ((gmPerms & Options.EPerms.eDelItems) != 0);
				cb_GMPatrolReports.Checked = ((gmPerms & Options.EPerms.ePatrolReports) != 0);

				mExaminerKey = dr.IsNull("FK_Examiners")? null: new PrimaryKey(dr["FK_Examiners"], PrimaryKey.EOwner.eUnknown);

				ETestUserPerms polyPerms = (ETestUserPerms)(int)dr["PermsPolygraph"];
				c_CheckInKiosk.Checked = ((polyPerms & ETestUserPerms.eCheckInKiosk) != 0);
				c_PolySearch.Checked = ((polyPerms & ETestUserPerms.eSearch) != 0);
				c_PolyView.Checked = ((polyPerms & ETestUserPerms.eView) != 0);
				c_PolyViewFinalReports.Checked = ((polyPerms & ETestUserPerms.eViewFinalReport) != 0);
				c_PolyViewDraftReports.Checked = ((polyPerms & ETestUserPerms.eViewDraftReport) != 0);
				c_AllowInterviews.Checked = ((polyPerms & ETestUserPerms.eAllowInterviews) != 0);
				c_PolyViewNoReports.Checked = ((polyPerms & ETestUserPerms.eNoReports) != 0);
				c_PolyViewNoNotifications.Checked = ((polyPerms & ETestUserPerms.eNoNotifications) != 0);
				c_PolyViewNoDVDs.Checked = ((polyPerms & ETestUserPerms.eNoDVDRequests) != 0);
				c_PolyViewNoLogin.Checked = ((polyPerms & ETestUserPerms.eNoLogin) != 0);

				ETestAcessPerms taPerms = (ETestAcessPerms)(int)dr["PermsTestAccess"];
				c_TAInstructor.Checked = ((taPerms & ETestAcessPerms.eInstructor) != 0);

				// Assigning C_RLimit.Checked raises C_RLimit_CheckedChanged when the value
				// changes, which keeps t_RLimit enabled only while the limit applies.
				if (!dr.IsNull("RLimit"))
				{
					int limit = (int)dr["RLimit"];
					t_RLimit.Text = limit.ToString();
					C_RLimit.Checked = true;
				}
				else
				{
					t_RLimit.Text = "";
					C_RLimit.Checked = false;
				}
			}
			mLoading = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GM_ContactOptions));
            b_Save = new Button();
            b_Cancel = new Button();
            groupBox1 = new GroupBox();
            c_Login = new CheckBox();
            cb_GMDelItems = new CheckBox();
            cb_GMPatrolReports = new CheckBox();
            cb_GMAddItems = new CheckBox();
            groupBox2 = new GroupBox();
            b_GenPwd = new Button();
            label2 = new Label();
            t_LoginName = new TextBox();
            label1 = new Label();
            t_Password2 = new TextBox();
            label5 = new Label();
            t_Password1 = new TextBox();
            groupBox3 = new GroupBox();
            t_RLimit = new TextBox();
            C_RLimit = new CheckBox();
            c_PolyViewNoDVDs = new CheckBox();
            c_PolyViewNoLogin = new CheckBox();
            c_PolyViewNoNotifications = new CheckBox();
            c_PolyViewNoReports = new CheckBox();
            c_PolyViewFinalReports = new CheckBox();
            c_PolyViewDraftReports = new CheckBox();
            c_PolySearch = new CheckBox();
            c_PolyView = new CheckBox();
            groupBox4 = new GroupBox();
            c_TAInstructor = new CheckBox();
            c_CheckInKiosk = new CheckBox();
            c_AllowInterviews = new CheckBox();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox4.SuspendLayout();
            SuspendLayout();
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += new EventHandler(b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(c_Login);
            groupBox1.Controls.Add(cb_GMDelItems);
            groupBox1.Controls.Add(cb_GMPatrolReports);
            groupBox1.Controls.Add(cb_GMAddItems);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // c_Login
            // 
            resources.ApplyResources(c_Login, "c_Login");
            c_Login.Name = "c_Login";
            // 
            // cb_GMDelItems
            // 
            resources.ApplyResources(cb_GMDelItems, "cb_GMDelItems");
            cb_GMDelItems.Name = "cb_GMDelItems";
            // 
            // cb_GMPatrolReports
            // 
            resources.ApplyResources(cb_GMPatrolReports, "cb_GMPatrolReports");
            cb_GMPatrolReports.Name = "cb_GMPatrolReports";
            // 
            // cb_GMAddItems
            // 
            resources.ApplyResources(cb_GMAddItems, "cb_GMAddItems");
            cb_GMAddItems.Name = "cb_GMAddItems";
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(b_GenPwd);
            groupBox2.Controls.Add(label2);
            groupBox2.Controls.Add(t_LoginName);
            groupBox2.Controls.Add(label1);
            groupBox2.Controls.Add(t_Password2);
            groupBox2.Controls.Add(label5);
            groupBox2.Controls.Add(t_Password1);
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // b_GenPwd
            // 
            resources.ApplyResources(b_GenPwd, "b_GenPwd");
            b_GenPwd.Name = "b_GenPwd";
            b_GenPwd.UseVisualStyleBackColor = true;
            b_GenPwd.Click += new EventHandler(b_GenPwd_Click);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // t_LoginName
            // 
            resources.ApplyResources(t_LoginName, "t_LoginName");
            t_LoginName.Name = "t_LoginName";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // t_Password2
            // 
            resources.ApplyResources(t_Password2, "t_Password2");
            t_Password2.Name = "t_Password2";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // t_Password1
            // 
            resources.ApplyResources(t_Password1, "t_Password1");
            t_Password1.Name = "t_Password1";
            //
            // groupBox3
            //
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Controls.Add(this.c_AllowInterviews);
            groupBox3.Controls.Add(this.t_RLimit);
            groupBox3.Controls.Add(this.C_RLimit);
            groupBox3.Controls.Add(c_PolyViewNoDVDs);
            groupBox3.Controls.Add(c_PolyViewNoLogin);
            groupBox3.Controls.Add(c_PolyViewNoNotifications);
            groupBox3.Controls.Add(c_PolyViewNoReports);
            groupBox3.Controls.Add(c_PolyViewFinalReports);
            groupBox3.Controls.Add(c_PolyViewDraftReports);
            groupBox3.Controls.Add(c_PolySearch);
            groupBox3.Controls.Add(c_PolyView);
            groupBox3.Name = "groupBox3";
            groupBox3.TabStop = false;
            // 
            // t_RLimit
            // 
            resources.ApplyResources(t_RLimit, "t_RLimit");
            t_RLimit.Name = "t_RLimit";
            // 
            // C_RLimit
            // 
            resources.ApplyResources(C_RLimit, "C_RLimit");
            C_RLimit.Name = "C_RLimit";
            C_RLimit.CheckedChanged += C_RLimit_CheckedChanged;
            // 
            // c_PolyViewNoDVDs
            // 
            resources.ApplyResources(c_PolyViewNoDVDs, "c_PolyViewNoDVDs");
            c_PolyViewNoDVDs.Name = "c_PolyViewNoDVDs";
            // 
            // c_PolyViewNoLogin
            // 
            resources.ApplyResources(c_PolyViewNoLogin, "c_PolyViewNoLogin");
            c_PolyViewNoLogin.Name = "c_PolyViewNoLogin";
            // 
            // c_PolyViewNoNotifications
            // 
            resources.ApplyResources(c_PolyViewNoNotifications, "c_PolyViewNoNotifications");
            c_PolyViewNoNotifications.Name = "c_PolyViewNoNotifications";
            // 
            // c_PolyViewNoReports
            // 
            resources.ApplyResources(c_PolyViewNoReports, "c_PolyViewNoReports");
            c_PolyViewNoReports.Name = "c_PolyViewNoReports";
            // 
            // c_PolyViewFinalReports
            // 
            this.c_PolyViewFinalReports.Checked = true;
            this.c_PolyViewFinalReports.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.c_PolyViewFinalReports, "c_PolyViewFinalReports");
            this.c_PolyViewFinalReports.Name = "c_PolyViewFinalReports";
            // 
            // c_PolyViewDraftReports
            // 
            resources.ApplyResources(c_PolyViewDraftReports, "c_PolyViewDraftReports");
            c_PolyViewDraftReports.Name = "c_PolyViewDraftReports";
            // 
            // c_PolySearch
            // 
            this.c_PolySearch.Checked = true;
            this.c_PolySearch.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(c_PolySearch, "c_PolySearch");
            c_PolySearch.Name = "c_PolySearch";
            // 
            // c_PolyView
            // 
            this.c_PolyView.Checked = true;
            this.c_PolyView.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.c_PolyView, "c_PolyView");
            c_PolyView.Name = "c_PolyView";
            c_PolyView.CheckedChanged += new EventHandler(c_PolyView_CheckedChanged);
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(c_TAInstructor);
            resources.ApplyResources(groupBox4, "groupBox4");
            groupBox4.Name = "groupBox4";
            groupBox4.TabStop = false;
            // 
            // c_TAInstructor
            // 
            resources.ApplyResources(c_TAInstructor, "c_TAInstructor");
            c_TAInstructor.Name = "c_TAInstructor";
            // 
            // c_CheckInKiosk
            // 
            resources.ApplyResources(this.c_CheckInKiosk, "c_CheckInKiosk");
            this.c_CheckInKiosk.Name = "c_CheckInKiosk";
            this.c_CheckInKiosk.UseVisualStyleBackColor = true;
            // 
            // c_AllowInterviews
            // 
            resources.ApplyResources(this.c_AllowInterviews, "c_AllowInterviews");
            this.c_AllowInterviews.Name = "c_AllowInterviews";
            // 
            // GM_ContactOptions
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(c_CheckInKiosk);
            Controls.Add(groupBox4);
            Controls.Add(groupBox3);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Name = "GM_ContactOptions";
            ShowInTaskbar = false;
            groupBox1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox4.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
		#endregion

		/// <summary>
		/// Returns true when another row already uses the typed login name. If this contact's row
		/// is known, it is excluded; so row 5 re-saving its own name "ann" finds no match and
		/// returns false.
		/// </summary>
		protected bool CheckForDuplicateName()
		{
            string sqlQuery = "SELECT " + PrimaryKey.KeyFields + " FROM gm_contacts WHERE LoginName=@LoginName";
            if (mGMOptionsKey != null)
            {
                sqlQuery += " AND PK_Index!=@PK_Index";
            }

            Query tQueryEmp = new Query(mConnMgr, sqlQuery, "gm_contacts");
            if (mGMOptionsKey != null)
            {
                tQueryEmp.AddInputParameter("@PK_Index", mGMOptionsKey);
            }
            tQueryEmp.AddInputParameter("@LoginName", t_LoginName.Text);
            DataTable dt = tQueryEmp.Run();
			tQueryEmp.Close();

			return dt.Rows.Count > 0;
		}

		/// <summary>
		/// The checks run in order, and each failure shows a message and returns, leaving the
		/// dialog open with nothing written.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
            bool UpdatingPassword = false;

            if (t_Password1.Text != t_Password2.Text)
			{
				MessageBox.Show(this, "The passwords do not match.  Please be sure to enter the same password in both fields.");
				return;
			}

			// A blank password is rejected only when the stored login is blank; a contact who
			// already has a login keeps the existing password.
			if ((t_Password1.Text.Length == 0) && (t_LoginName.Text.Length > 0) && String.IsNullOrWhiteSpace(mDBLoginName) )
			{
				MessageBox.Show(this, "You must specify a password if you specify a login name.");
				return;
			}

			// The duplicate-name check and the password update both happen only inside this
			// branch, that is, only when a password was typed.
			if (t_Password1.Text.Length > 0)
			{
				if (t_LoginName.Text.Length == 0)
				{
					MessageBox.Show(this, "You must specify a login name if you specify a password.");
					return;
				}

				if (CheckForDuplicateName())
				{
					MessageBox.Show(this, "The specified login name is already taken.  Please use a different name.");
					return;
				}

                // Must update password and hashed
                UpdatingPassword = true;
			}

            // Get Relevant Question Limit
            int? RLimit = null;
			// RLimit stays null when the box is unchecked, and the column is then written as null.
			// When checked, text "12" gives 12, while text that does not parse aborts the save.
			if (this.C_RLimit.Checked)
			{
				int Limit;

				if (int.TryParse(this.t_RLimit.Text, out Limit))
				{
					RLimit = Limit;
				}
				else
				{
					MessageBox.Show(this, "The specified relevant question limit is invalid.");
					return;
				}
			}
			
			// Each mask starts from eNone and sets only the bits shown on this form, so any other
			// bits stored in the column are cleared on save.
			ETestUserPerms Polyperms = ETestUserPerms.eNone;
			if (c_CheckInKiosk.Checked)
				Polyperms |= ETestUserPerms.eCheckInKiosk;
			if (c_PolySearch.Checked)
				Polyperms |= ETestUserPerms.eSearch;
			if (c_PolyView.Checked)
				Polyperms |= ETestUserPerms.eView;
			if (c_PolyViewFinalReports.Checked)
				Polyperms |= ETestUserPerms.eViewFinalReport;
			if (c_PolyViewDraftReports.Checked)
				Polyperms |= ETestUserPerms.eViewDraftReport;
			if (c_AllowInterviews.Checked)
				Polyperms |= ETestUserPerms.eAllowInterviews;
			if (c_PolyViewNoReports.Checked)
				Polyperms |= ETestUserPerms.eNoReports;
			if (c_PolyViewNoNotifications.Checked)
				Polyperms |= ETestUserPerms.eNoNotifications;
			if (c_PolyViewNoDVDs.Checked)
				Polyperms |= ETestUserPerms.eNoDVDRequests;
			if (c_PolyViewNoLogin.Checked)
				Polyperms |= ETestUserPerms.eNoLogin;

			Options.EPerms GMperms = Options.EPerms.eNone;
			if (c_Login.Checked)
				GMperms |= Options.EPerms.eLogin;
			if (cb_GMAddItems.Checked)
				GMperms |= Options.EPerms.eAddItems;
			if (cb_GMDelItems.Checked)
				GMperms |= Options.EPerms.eDelItems;
			if (cb_GMPatrolReports.Checked)
				GMperms |= Options.EPerms.ePatrolReports;

			ETestAcessPerms TAperms = ETestAcessPerms.eNone;
			if (c_TAInstructor.Checked )
				TAperms |= ETestAcessPerms.eInstructor;

			string newPassword = t_Password1.Text;

			bool IsNewRow = mGMOptionsKey == null;

            // The INSERT uses the same SET column list as the UPDATE; only the UPDATE gets a WHERE
            // clause on the row key.
            string sqlQuery = (mGMOptionsKey != null) ? "UPDATE " : "INSERT ";
			sqlQuery += "gm_contacts SET FK_Contacts=@FK_Contacts, LoginName=@LoginName," +
				"PermsPolygraph=@PermsPolygraph, PermsGM=@PermsGM, PermsTestAccess=@PermsTestAccess," +
				"FK_Examiners=@FK_Examiners, RLimit=@RLimit";

			// Leaving out Password and Hashed when no password was typed keeps the stored hash.
			if ( UpdatingPassword )
			{
				sqlQuery += ", Password=@Password, Hashed=@Hashed";
			}

			if (mGMOptionsKey != null)
			{
				sqlQuery += " WHERE " + PrimaryKey.WhereClause;
			}

            NonQuery tQueryEmp = new NonQuery(mConnMgr, sqlQuery);
			if (mGMOptionsKey != null)
			{
				mGMOptionsKey.AddWhereParms(tQueryEmp);
			}
			// The contact key is bound under the name @FK_Contacts instead of the where-clause
			// parameter names.
			mContactKey.AddWhereParms(tQueryEmp, "@FK_Contacts");
			tQueryEmp.AddInputParameter("@LoginName", t_LoginName.Text);
			tQueryEmp.AddInputParameter("@PermsPolygraph", (int)Polyperms);
			tQueryEmp.AddInputParameter("@PermsTestAccess", (int)TAperms);
			tQueryEmp.AddInputParameter("@PermsGM", (int)GMperms);
			tQueryEmp.AddInputParameter("@FK_Examiners", mExaminerKey);
			tQueryEmp.AddInputParameter("@RLimit", RLimit);

			if (UpdatingPassword)
			{
				// BCrypt.HashPassword generates its own salt. Hashed is set to true alongside the
				// new value.
				tQueryEmp.AddInputParameter("@Password", BCrypt.Net.BCrypt.HashPassword(newPassword));
				tQueryEmp.AddInputParameter("@Hashed", true);
			}
			// The current key is passed in, null for an insert, and the returned key is kept so
			// that later saves from this dialog update the row and the event below can reference
			// it.
			mGMOptionsKey = tQueryEmp.Run(mGMOptionsKey);
			tQueryEmp.Close();

			// A new row always records an account-created event, even with an empty password. An
			// existing row records a modified event only when a password was typed. Both events
			// carry the plain password text as parameter 1.
			if ( IsNewRow )
			{
				Event tEvent = new Event(Client.EEvents.eAccountCreated, mContactKey, PrimaryKey.EOwner.eContact);
				tEvent.SetForeignKey(mGMOptionsKey, PrimaryKey.EOwner.eGMOptions);
				tEvent.AddParm(1, newPassword);
				tEvent.Save(mConnMgr);
			}
			else
			if ( newPassword.Length > 0 )
			{
				Event tEvent = new Event(Client.EEvents.eAccountModified, mContactKey, PrimaryKey.EOwner.eContact);
				tEvent.SetForeignKey(mGMOptionsKey, PrimaryKey.EOwner.eGMOptions);
				tEvent.AddParm(1, newPassword);
				tEvent.Save(mConnMgr);
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		private void c_PolyView_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
		}

		/// <summary>
		/// GetInt32 excludes its upper bound, so each part is 0 to 4094. Each is formatted as
		/// unpadded uppercase hex; for example, 10, 255 and 4094 give "A-FF-FFE". Both boxes are
		/// filled so the match check in Save passes.
		/// </summary>
		private void b_GenPwd_Click(object sender, EventArgs e)
		{
			int rn = RandomNumberGenerator.GetInt32(0xfff);
			int rn2 = RandomNumberGenerator.GetInt32(0xfff);
			int rn3 = RandomNumberGenerator.GetInt32(0xfff);

			string pw = String.Format("{0:X}-{1:X}-{2:X}", rn, rn2, rn3);
			t_Password1.Text = pw;
			t_Password2.Text = pw;
		}

        /// <summary>
        /// Save reads t_RLimit only while C_RLimit is checked, so text left in the disabled box is
        /// ignored.
        /// </summary>
        private void C_RLimit_CheckedChanged(object sender, EventArgs e)
        {
            this.t_RLimit.Enabled = this.C_RLimit.Checked;
        }
    }
}
