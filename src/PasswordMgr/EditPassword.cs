/*
 * Dialog that creates or edits one row of the passwords table and sets up the row's access rights
 * when it is created. A null key means a new entry: nothing is loaded and Save runs an INSERT.
 * Otherwise LoadData reads the row and narrows the form to the user's permission bits before
 * filling it in. Save writes all six fields and, for a new entry only, gives the creating user
 * every right and grants rights to a division. It closes with OK, which the calling list takes as
 * its cue to reload.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace HQ.PasswordMgr
{
	public class EditPassword : Form
	{
		private System.ComponentModel.IContainer components;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label label6;
		private TextBox t_Name;
		private TextBox t_Descr;
		private TextBox t_URL;
		private TextBox t_Username;
		private TextBox t_Password;
		private TextBox t_Other;
		private Button b_Save;
		private Button b_Cancel;

		private ConnMgr mConnMgr;
		/// <summary>
		/// Stays null until a new entry is saved; Save chooses between INSERT and UPDATE on whether
		/// it is null.
		/// </summary>
		private PrimaryKey mPasswordKey;

		public EditPassword(ConnMgr inConnMgr, PrimaryKey inPasswordKey)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mPasswordKey = inPasswordKey;
			if (mPasswordKey != null)
			{
				LoadData();
			}
		}

		private void LoadData()
		{
			String cmd = "SELECT * FROM passwords WHERE " + PrimaryKey.WhereClause;

			Query q = new Query(mConnMgr, cmd, "passwords", false);
			mPasswordKey.AddWhereParms(q);

			DataTable dt = q.Run();
			q.Close();

			if (dt.Rows.Count != 1)
			{
				return;
			}

			// The bits come from AccessControl and from PasswordManager.EACLPerms cast into the
			// same flag type; eFirstUserPerm is the bit the ACL editor labels as viewing and
			// editing the password. The edit check runs last and only makes more fields read-only,
			// so it never undoes a view restriction.
			AccessControl.EACLPerms perms = AccessControl.GetPerms(mConnMgr.UserKey, mPasswordKey, PrimaryKey.EOwner.ePassword, AccessControl.EACLPerms.eNone);
			if ((perms & AccessControl.EACLPerms.eFirstUserPerm) == 0)
			{
				// No view password permission
                t_Password.ReadOnly = true;
                t_Password.UseSystemPasswordChar = true;
			}
			if ((perms & (AccessControl.EACLPerms)PasswordManager.EACLPerms.eViewOtherInfo) == 0)
			{
				// No view other permission
				t_Other.ReadOnly = true;
				t_Other.Visible = false;
			}
			if ((perms & AccessControl.EACLPerms.eEdit) == 0)
			{
				// make everything Read-Only
				t_Name.ReadOnly = true;
				t_Descr.ReadOnly = true;
				t_Other.ReadOnly = true;
				t_Password.ReadOnly = true;
				t_URL.ReadOnly = true;
				t_Username.ReadOnly = true;
				b_Save.Enabled = false;
			}

			// The fields are filled after the restrictions are set; as String turns a DBNull
			// column into null.
			DataRow r = dt.Rows[0];
			t_Name.Text = r["Name"] as String;
			t_Descr.Text = r["Descr"] as String;
			t_Other.Text = r["OtherInfo"] as String;
			t_Password.Text = r["Password"] as String;
			t_URL.Text = r["URL"] as String;
			t_Username.Text = r["Username"] as String;
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			bool insert = (mPasswordKey == null);
			// Both statements share the same SET list in the INSERT ... SET form that the
			// timeclock insert also uses, and only the UPDATE gets the key's WHERE clause.
			String cmd = mPasswordKey == null ? "INSERT " : "UPDATE ";
			cmd += "passwords SET Name=@Name, Descr=@Descr, URL=@URL,Username=@Username, Password=@Password, OtherInfo=@OtherInfo";

			if (mPasswordKey != null)
			{
				cmd += " WHERE " + PrimaryKey.WhereClause;
			}

			NonQuery q = new NonQuery(mConnMgr, cmd);

			if (mPasswordKey != null)
			{
				mPasswordKey.AddWhereParms(q);
			}

			q.AddInputParameter("@Name", t_Name.Text);
			q.AddInputParameter("@Descr", t_Descr.Text);
			q.AddInputParameter("@URL", t_URL.Text);
			q.AddInputParameter("@Username", t_Username.Text);
			q.AddInputParameter("@Password", t_Password.Text);
			q.AddInputParameter("@OtherInfo", t_Other.Text);
			// The key returned by Run replaces mPasswordKey, and the ACL calls below need that key
			// after an insert.
			mPasswordKey = q.Run(mPasswordKey);
			q.Close();

			if (insert)
			{
				// Starts from the user's division and switches to the CorpHQ division only when
				// exactly one is found; finding none or several keeps the user's division.
				PrimaryKey divkey = mConnMgr.GetDivision();

				// Check if we can find a Corporate HQ Division
				cmd = "SELECT PK_Index FROM divisions WHERE CorpHQ=@CorpHQ";
				Query q2 = new Query(mConnMgr, cmd, "divisions", false);
				q2.AddInputParameter("@CorpHQ", true);
				DataTable dt = q2.Run();
				q2.Close();

				if (dt.Rows.Count == 1)
				{
					// Use what we found for divkey
					divkey = new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown);
				}

				// Setup rights.
				// Owner gets everything.
				AccessControl.SetMasterPerms(mPasswordKey, PrimaryKey.EOwner.ePassword, AccessControl.EACLPerms.eNone);
				// Master permissions are set to none first, then the owner is given the full mask.
				AccessControl.SetPerms(mConnMgr.UserKey, mPasswordKey, PrimaryKey.EOwner.ePassword, AccessControl.EACLPerms.eAllPermsMask);
				// Division gets everything but delete.
				if (divkey != null)
				{
					AccessControl.SetDivPerms(divkey, mPasswordKey, PrimaryKey.EOwner.ePassword, (AccessControl.EACLPerms)5127);
				}
			}

			// OK tells PasswordManager to reload its list; Cancel from b_Cancel skips the reload.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Layout and text come from the form's resources. b_Save is the AcceptButton, so Enter
		/// saves, and b_Cancel is the CancelButton with DialogResult Cancel, so Escape closes with
		/// Cancel.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditPassword));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.t_Descr = new System.Windows.Forms.TextBox();
            this.t_URL = new System.Windows.Forms.TextBox();
            this.t_Username = new System.Windows.Forms.TextBox();
            this.t_Password = new System.Windows.Forms.TextBox();
            this.t_Other = new System.Windows.Forms.TextBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // t_Descr
            // 
            resources.ApplyResources(this.t_Descr, "t_Descr");
            this.t_Descr.Name = "t_Descr";
            // 
            // t_URL
            // 
            resources.ApplyResources(this.t_URL, "t_URL");
            this.t_URL.Name = "t_URL";
            // 
            // t_Username
            // 
            resources.ApplyResources(this.t_Username, "t_Username");
            this.t_Username.Name = "t_Username";
            // 
            // t_Password
            // 
            resources.ApplyResources(this.t_Password, "t_Password");
            this.t_Password.Name = "t_Password";
            // 
            // t_Other
            // 
            this.t_Other.AcceptsReturn = true;
            this.t_Other.AcceptsTab = true;
            resources.ApplyResources(this.t_Other, "t_Other");
            this.t_Other.Name = "t_Other";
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
            // EditPassword
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.t_Other);
            this.Controls.Add(this.t_Password);
            this.Controls.Add(this.t_Username);
            this.Controls.Add(this.t_URL);
            this.Controls.Add(this.t_Descr);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditPassword";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
