/*
 * A dialog that creates or edits a bc_siteusers record linking an active user and an active site
 * to a username and password. The constructor first fills both drop-down lists from the database.
 * It then either leaves the form blank for a new record or loads the existing row and selects the
 * matching list items. In duplicate mode the key is dropped after loading, so Save inserts a copy.
 * Save chooses INSERT or UPDATE by whether a key is held, keeps the key returned by the run, and
 * closes with OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.BackgroundChecks
{
	public class BCEditUser : Form
	{
		private ConnMgr		mConnMgr;
		private PrimaryKey	mUserKey;

		/// <summary>
		/// A null inUserKey opens an empty form. With inDuplicate true, the existing record's
		/// values are shown but saving creates a new row.
		/// </summary>
		public BCEditUser(ConnMgr inConnMgr, PrimaryKey inUserKey, bool inDuplicate = false)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mUserKey = inUserKey;

			// Both lists must be filled before LoadData, because LoadData selects the record's
			// user and site by scanning these items.
			LoadUsers();
			LoadSites();

			if (inUserKey == null)
				PrepareForNew();
			else
				LoadData();

			// The key is cleared only after LoadData has used it, so the form keeps the source
			// values while b_Save_Click takes the INSERT branch.
			if (inDuplicate)
				mUserKey = null;
		}
		//------------------------------------------------------------------------------
		private void LoadUsers()
		{
			// Only active users are listed. A record that points at an inactive user finds no
			// match in LoadData, so cb_User is left unselected.
			string qry = @"SELECT PK_Index, FullName FROM users WHERE Active=@Active ORDER BY FullName";
			Query query = new Query(mConnMgr, qry, "users", false);
			query.AddInputParameter("@Active", true);
			DataTable dt = query.Run();
			query.Close();

			foreach (DataRow row in dt.Rows)
			{
				PKListItem item = new PKListItem(row, row["FullName"] as string);
				cb_User.Items.Add(item);
			}
		}
		//------------------------------------------------------------------------------
		private void LoadSites()
		{
			string qry = @"SELECT PK_Index, SiteName FROM bc_sites WHERE Active=@Active ORDER BY SiteName";
			Query query = new Query(mConnMgr, qry, "bc_sites", false);
			query.AddInputParameter("@Active", true);
			DataTable dt = query.Run();
			query.Close();

			foreach (DataRow row in dt.Rows)
			{
				PKListItem item = new PKListItem(row, row["SiteName"] as string);
				cb_Site.Items.Add(item);
			}
		}
		//------------------------------------------------------------------------------
		private void PrepareForNew()
		{
		}
		//------------------------------------------------------------------------------
		private void LoadData()
		{
			// The row is found by the shared PrimaryKey where clause, with its parameters supplied
			// by mUserKey.
			string qry = "SELECT * FROM " + "bc_siteusers" + " WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, qry, "bc_users", false);
			mUserKey.AddWhereParms(query);
			DataTable dataTable = query.Run();
			query.Close();

			// When no row, or more than one row, matches, the controls keep their blank state.
			if (dataTable.Rows.Count != 1)
				return;

			DataRow row = dataTable.Rows[0];

			t_Password.Text		= row["Password"] as string;
			t_Username.Text		= row["Username"] as string;

			// Keys are compared with ==, and the first matching item becomes the selection.
			PrimaryKey key = new PrimaryKey(row, "FK_Users", PrimaryKey.EOwner.eUnknown);
			foreach(PKListItem item in cb_User.Items)
			{
				if (item.Key == key)
				{
					cb_User.SelectedItem = item;
					break;
				}
			}

			key = new PrimaryKey(row, "FK_BCSites", PrimaryKey.EOwner.eUnknown);
			foreach (PKListItem item in cb_Site.Items)
			{
				if (item.Key == key)
				{
					cb_Site.SelectedItem = item;
					break;
				}
			}
		}
		//------------------------------------------------------------------------------
		private void b_Save_Click(object sender, EventArgs e)
		{
			// A null key means a new record, so the statement has no WHERE. Otherwise the UPDATE
			// is limited to this record's key.
			string qry = mUserKey == null ? "INSERT " : "UPDATE ";
			qry += "bc_siteusers SET FK_USers=@FK_Users, FK_BCSites=@FK_BCSites,Username=@Username, Password=@Password";
			if (mUserKey != null)
				qry += " WHERE " + PrimaryKey.WhereClause;

			NonQuery query = new NonQuery(mConnMgr, qry);
			if (mUserKey != null)
				mUserKey.AddWhereParms(query);

			// Both lists need a selection here, since each key is read from the selected item.
			query.AddInputParameter("@FK_Users", ((PKListItem)cb_User.SelectedItem).Key);
			query.AddInputParameter("@FK_BCSites", ((PKListItem)cb_Site.SelectedItem).Key);
			query.AddInputParameter("@Username", t_Username.Text);
			query.AddInputParameter("@Password", t_Password.Text);

			// Run receives the current key, and its result replaces mUserKey, so after an insert
			// the form holds the key that Run returns.
			mUserKey = query.Run(mUserKey);
			query.Close();

			// The OK result tells the caller a save ran. b_Cancel returns Cancel through its own
			// DialogResult setting.
			DialogResult = DialogResult.OK;
			Close();
		}
		//============================================================================

		#region Windows Form Designer generated code ////////////////////////////////

		private IContainer components = null;
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		private Button b_Save;
		private Button b_Cancel;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private ComboBox cb_User;
		private ComboBox cb_Site;
		private TextBox t_Username;
		private TextBox t_Password;

		#endregion ///////////////////////////////////////////////////////////////////

		/// <summary>
		/// Text and layout come from the form's resources. Enter triggers Save through
		/// AcceptButton, Escape triggers Cancel, and the password box masks its input.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BCEditUser));
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cb_User = new System.Windows.Forms.ComboBox();
			this.cb_Site = new System.Windows.Forms.ComboBox();
			this.t_Username = new System.Windows.Forms.TextBox();
			this.t_Password = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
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
			// cb_User
			// 
			resources.ApplyResources(this.cb_User, "cb_User");
			this.cb_User.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_User.FormattingEnabled = true;
			this.cb_User.Name = "cb_User";
			// 
			// cb_Site
			// 
			resources.ApplyResources(this.cb_Site, "cb_Site");
			this.cb_Site.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Site.FormattingEnabled = true;
			this.cb_Site.Name = "cb_Site";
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
			this.t_Password.UseSystemPasswordChar = true;
			// 
			// BCEditUser
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.t_Password);
			this.Controls.Add(this.t_Username);
			this.Controls.Add(this.cb_Site);
			this.Controls.Add(this.cb_User);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "BCEditUser";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
