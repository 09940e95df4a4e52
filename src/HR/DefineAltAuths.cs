/*
 * Shows a list of alternate authorizations (owner name, name, action) and lets the user add, edit
 * or delete them. The constructor fills lv_AltAuths from the caller's list. Each add handler
 * queries one kind of owner and lets the user pick one in a PKListDialog or a criteria dialog. It
 * then builds a new SAltAuth with that owner, opens EditAltAuth on it and, if not cancelled,
 * appends it to the shared list and to the view. Each list row carries its SAltAuth in Data, which
 * the edit and delete handlers read back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.HR
{
	/// <summary>
	/// Allows the user to edit all of the alt auths.
	/// </summary>
	public class DefineAltAuths : Form
	{
		// + Members
		/// <summary>
		/// The connection to the database.
		/// </summary>
		private ConnMgr mConnMgr;

		/// <summary>
		/// The current set of alt auths.
		/// </summary>
		private List<AppProgress.SAltAuth> mAltAuths;
		// - Members

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Has no Click handler; its DialogResult of Cancel and its role as the form's CancelButton
		/// are what close the form.
		/// </summary>
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_AddLic;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Delete;
		private System.Windows.Forms.ListView lv_AltAuths;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button b_AddSkill;
		private System.Windows.Forms.Button b_AddAuth;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Button b_AddGroup;
		private System.Windows.Forms.Button b_AddCriteria;

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="inConnMgr">The connection to the database.</param>
		/// <param name="inAltAuths">The alt auths to initialize the dialog with.</param>
		public DefineAltAuths(ConnMgr inConnMgr, List<AppProgress.SAltAuth> inAltAuths)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The sorter is built on column 0 of lv_AltAuths and is not stored anywhere in this
			// class.
			new StringSorter(lv_AltAuths, 0, true);

			mConnMgr = inConnMgr;
			// Kept by reference, not copied, so the adds below change the caller's own list.
			mAltAuths = inAltAuths;

			LoadData();
		}

		/// <summary>
		/// Displays the data in the dialog.
		/// </summary>
		private void LoadData()
		{
			foreach (AppProgress.SAltAuth pAuth in mAltAuths)
			{
				LoadOne(pAuth);
			}
		}

		/// <summary>
		/// Displays one alt auth.
		/// </summary>
		/// <param name="auth">The alt auth to show.</param>
		private void LoadOne(AppProgress.SAltAuth auth)
		{
			// The three strings fill the three columns in order: owner name, alt auth name, action
			// text.
			string[] items = {PrimaryKey.OwnerName(auth.mOwner), auth.mName, AppProgress.SAltAuth.Action(auth.mAction)};

			// The key passed is null; the SAltAuth itself is attached through Data just below.
			PKListItem<AppProgress.SAltAuth> pLVI = new PKListItem<AppProgress.SAltAuth>((PrimaryKey)null, items);

			pLVI.Data = auth;
			lv_AltAuths.Items.Add(pLVI);
		}

		/// <summary>
		/// Adds license.
		/// </summary>
		private void b_AddLic_Click(object sender, System.EventArgs e)
		{
			// Only types with Deprecated false are offered; PK_Index and Descr feed the picker
			// rows.
			string sql = "SELECT PK_Index, Descr FROM licensetypes WHERE Deprecated=@Deprecated";

			Query pLicQuery = new Query(mConnMgr, sql, "licensetypes", false);

			pLicQuery.AddInputParameter("@Deprecated", false);

			DataTable pLicenses = pLicQuery.Run();

			pLicQuery.Close();

			PKListDialog dialog = new PKListDialog("Select License", "Select the license to override", false);

			dialog.AddColumn("License");

			foreach (DataRow row in pLicenses.Rows)
			{
				// The whole row is handed to the dialog and Descr is the shown text; a non-string
				// Descr becomes null through the as cast.
				dialog.AddRow(row, row["Descr"] as string, false);
			}

			// Cancelling the picker leaves the list and the database unchanged.
			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// Initialize the new alt auth.
			AppProgress.SAltAuth pAuth = new AppProgress.SAltAuth(dialog.LVI.Text);

			// The picked row's text has become the starting name; the owner type plus the row's
			// key tie the alt auth to that license type.
			pAuth.mOwner = PrimaryKey.EOwner.eLicenseType;
			pAuth.mOwnerKey = dialog.LVI.Key;

			// Show the edit alt auth dialog.
			EditAltAuth editAuth = new EditAltAuth(mConnMgr, pAuth);

			// EditAltAuth edits pAuth in place; on Cancel the new alt auth is dropped and nothing
			// is added here.
			if (editAuth.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			// - Show the edit alt auth dialog.

			// Save it.
			pAuth.Save(mConnMgr);
			// - Save it.

			// Update the dialog.
			mAltAuths.Add(pAuth);

			// Appended to the view directly rather than reloading it, so existing rows stay as
			// they are.
			LoadOne(pAuth);
			// - Update the dialog.
		}

		/// <summary>
		/// Adds a skill.
		/// </summary>
		private void b_AddSkill_Click(object sender, System.EventArgs e)
		{
			// Same flow as the license handler, over skilltypes and with the eSkillType owner.
			string sql = "SELECT PK_Index, Descr FROM skilltypes WHERE Deprecated=@Deprecated";

			Query pSkillQuery = new Query(mConnMgr, sql, "skilltypes", false);

			pSkillQuery.AddInputParameter("@Deprecated", false);

			DataTable pSkills = pSkillQuery.Run();

			pSkillQuery.Close();

			PKListDialog dialog = new PKListDialog("Select Skill", "Select the skill to override", false);

			dialog.AddColumn("Skill");

			foreach (DataRow row in pSkills.Rows)
			{
				dialog.AddRow(row, row["Descr"] as string, false);
			}

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// Initialize the new alt auth.
			AppProgress.SAltAuth pAuth = new AppProgress.SAltAuth(dialog.LVI.Text);

			pAuth.mOwner = PrimaryKey.EOwner.eSkillType;
			pAuth.mOwnerKey = dialog.LVI.Key;

			// Show the edit alt auth dialog.
			EditAltAuth editAuth = new EditAltAuth(mConnMgr, pAuth);

			if (editAuth.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			// - Show the edit alt auth dialog.

			// Save it.
			pAuth.Save(mConnMgr);
			// - Save it.

			// Update the dialog.
			mAltAuths.Add(pAuth);

			LoadOne(pAuth);
			// - Update the dialog.
		}

		/// <summary>
		/// Adds an auth.
		/// </summary>
		private void b_AddAuth_Click(object sender, System.EventArgs e)
		{
			// Same picker flow over authtypes with the eAuthorization owner; after EditAltAuth
			// returns OK the alt auth goes straight into the list and the view.
			string sql = "SELECT PK_Index, Descr FROM authtypes WHERE Deprecated=@Deprecated";

			Query pAuthQuery = new Query(mConnMgr, sql, "authtypes", false);

			pAuthQuery.AddInputParameter("@Deprecated", false);

			DataTable pAuths = pAuthQuery.Run();

			pAuthQuery.Close();

			PKListDialog dialog = new PKListDialog("Select Authorization", "Select the authorization to override", false);

			dialog.AddColumn("Authorization");

			foreach (DataRow row in pAuths.Rows)
			{
				dialog.AddRow(row, row["Descr"] as string, false);
			}

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// Initialize the new alt auth.
			AppProgress.SAltAuth pAuth = new AppProgress.SAltAuth(dialog.LVI.Text);

			pAuth.mOwner = PrimaryKey.EOwner.eAuthorization;
			pAuth.mOwnerKey = dialog.LVI.Key;

			// Show the edit alt auth dialog.
			EditAltAuth editAuth = new EditAltAuth(mConnMgr, pAuth);

			if (editAuth.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			// - Show the edit alt auth dialog.

			// Update the dialog.
			mAltAuths.Add(pAuth);

			LoadOne(pAuth);
			// - Update the dialog.
		}

		/// <summary>
		/// Adds a group.
		/// </summary>
		private void b_AddGroup_Click(object sender, System.EventArgs e)
		{
			// Lists each group for which the current user, or the user's division, has a
			// permission row with bit 1 set in PermFlags; DISTINCT keeps a group once when both
			// match. Example: PermFlags 5 gives 5 & 1 = 1, so the group is listed; PermFlags 4
			// gives 0 and it is left out.
			string sql = "SELECT DISTINCT empgroups.PK_Index, empgroups.Name"
				+ " FROM empgroupperms"
				+ " INNER JOIN empgroups ON empgroupperms.FK_Groups=empgroups.PK_Index"
				+ " WHERE (FK_Users=@FK_Users OR FK_Divisions=@FK_Divisions) AND (PermFlags & @Perm) <> 0"
				+ " ORDER BY empgroups.Name";

			Query pGroupQuery = new Query(mConnMgr, sql, "empgroupperms", false);

			pGroupQuery.AddInputParameter("@FK_Users", mConnMgr.UserKey);
			pGroupQuery.AddInputParameter("@FK_Divisions", mConnMgr.GetDivision());
			pGroupQuery.AddInputParameter("@Perm", 1);

			DataTable pGroups = pGroupQuery.Run();

			pGroupQuery.Close();

			PKListDialog dialog = new PKListDialog("Select Group", "Select the group to override", false);

			dialog.AddColumn("Group");

			foreach (DataRow row in pGroups.Rows)
			{
				// Groups are shown by Name, since this query returns no Descr column.
				dialog.AddRow(row, row["Name"] as string, false);
			}

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// Initialize the new alt auth.
			AppProgress.SAltAuth pAuth = new AppProgress.SAltAuth(dialog.LVI.Text);

			pAuth.mOwner = PrimaryKey.EOwner.eGroup;
			pAuth.mOwnerKey = dialog.LVI.Key;

			// Show the edit alt auth dialog.
			EditAltAuth editAuth = new EditAltAuth(mConnMgr, pAuth);

			if (editAuth.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			// - Show the edit alt auth dialog.

			// Save it.
			pAuth.Save(mConnMgr);
			// - Save it.

			// Update the dialog.
			mAltAuths.Add(pAuth);

			LoadOne(pAuth);
			// - Update the dialog.
		}

		/// <summary>
		/// Adds criteria.
		/// </summary>
		private void b_AddCriteria_Click(object sender, System.EventArgs e)
		{
			// The owner comes from the criteria dialog instead of a table query; its SelectionName
			// becomes the name and Selection the owner key.
			CriteriaSys.GlobalCriteria gb = new CriteriaSys.GlobalCriteria(mConnMgr, "REQS", true);

			if (gb.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// Initialize the new alt auth.
			AppProgress.SAltAuth pAuth = new AppProgress.SAltAuth(gb.SelectionName);

			pAuth.mOwner = PrimaryKey.EOwner.eCriteria;
			pAuth.mOwnerKey = gb.Selection;

			// Show the edit alt auth dialog.
			EditAltAuth editAuth = new EditAltAuth(mConnMgr, pAuth);

			if (editAuth.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			// - Show the edit alt auth dialog.

			// Save it.
			pAuth.Save(mConnMgr);
			// - Save it.

			// Update the dialog.
			mAltAuths.Add(pAuth);

			LoadOne(pAuth);
			// - Update the dialog.
		}

		/// <summary>
		/// Deletes current selection.
		/// </summary>
		private void b_Delete_Click(object sender, System.EventArgs e)
		{
			// With MultiSelect off, at most one row is selected, so only item 0 is read.
			if (lv_AltAuths.SelectedItems.Count == 0)
			{
				return;
			}

			PKListItem<AppProgress.SAltAuth> pLVI = (PKListItem<AppProgress.SAltAuth>)lv_AltAuths.SelectedItems[0];

			// Button2 (No) is the default, so pressing Enter does not delete.
			if (MessageBox.Show(this, "Are you sure that you want to delete this override?  This cannot be undone.",
										"Delete Override?",
										MessageBoxButtons.YesNo,
										MessageBoxIcon.Question,
										MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				return;
			}

			// Delete the comps.
			string sql = "DELETE FROM hrcomps WHERE Fk_AltAuths=@FK_AltAuths";

			// The hrcomps rows tied to this alt auth are deleted before the alt auth row itself.
			NonQuery pQuery = new NonQuery(mConnMgr, sql);

			pQuery.AddInputParameter("@FK_AltAuths", pLVI.Key);

			pQuery.Run();
			// - Delete the comps.

			// Delete the alt auth.
			sql = "DELETE FROM hraltauths WHERE " + PrimaryKey.WhereClause;

			// Reset reuses the same NonQuery for the second statement; Close runs once after both.
			pQuery.Reset(sql);
			
			// The where parameters come from the alt auth's own key, held in Data.
			pLVI.Data.mKey.AddWhereParms(pQuery);

			pQuery.Run();

			pQuery.Close();
			// - Delete the alt auth.

			lv_AltAuths.Items.Remove(pLVI);
		}

		/// <summary>
		/// Performs edit on current selection.
		/// </summary>
		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEditAuth();
		}

		/// <summary>
		/// Double-clicking a row edits it just like the Edit button.
		/// </summary>
		private void lv_AltAuths_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			DoEditAuth();
		}

		/// <summary>
		/// Opens EditAltAuth on the selected row's SAltAuth. On OK the row is removed and rebuilt
		/// by LoadOne, so its columns show the edited name and action. The rebuilt row is appended
		/// at the end, so its position in the list can change.
		/// </summary>
		private void DoEditAuth()
		{

			if (lv_AltAuths.SelectedItems.Count == 0)
			{
				return;
			}

			PKListItem<AppProgress.SAltAuth> pLVI = (PKListItem<AppProgress.SAltAuth>)lv_AltAuths.SelectedItems[0];

			EditAltAuth pDialog = new EditAltAuth(mConnMgr, pLVI.Data);

			if (pDialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			lv_AltAuths.Items.Remove(pLVI);

			LoadOne(pLVI.Data);
		}

	#region Code Provided by Windows Form Designer
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are disposed only when called through Dispose(), not from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineAltAuths));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_AddLic = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Delete = new System.Windows.Forms.Button();
            this.lv_AltAuths = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.b_AddSkill = new System.Windows.Forms.Button();
            this.b_AddAuth = new System.Windows.Forms.Button();
            this.b_AddGroup = new System.Windows.Forms.Button();
            this.b_AddCriteria = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            // 
            // b_AddLic
            // 
            resources.ApplyResources(this.b_AddLic, "b_AddLic");
            this.b_AddLic.Name = "b_AddLic";
            this.b_AddLic.UseVisualStyleBackColor = true;
            this.b_AddLic.Click += new System.EventHandler(this.b_AddLic_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // b_Delete
            // 
            resources.ApplyResources(this.b_Delete, "b_Delete");
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.UseVisualStyleBackColor = true;
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // lv_AltAuths
            // 
            resources.ApplyResources(this.lv_AltAuths, "lv_AltAuths");
            this.lv_AltAuths.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.lv_AltAuths.FullRowSelect = true;
            this.lv_AltAuths.MultiSelect = false;
            this.lv_AltAuths.Name = "lv_AltAuths";
            this.lv_AltAuths.UseCompatibleStateImageBehavior = false;
            this.lv_AltAuths.View = System.Windows.Forms.View.Details;
            this.lv_AltAuths.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lv_AltAuths_MouseDoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // b_AddSkill
            // 
            resources.ApplyResources(this.b_AddSkill, "b_AddSkill");
            this.b_AddSkill.Name = "b_AddSkill";
            this.b_AddSkill.UseVisualStyleBackColor = true;
            this.b_AddSkill.Click += new System.EventHandler(this.b_AddSkill_Click);
            // 
            // b_AddAuth
            // 
            resources.ApplyResources(this.b_AddAuth, "b_AddAuth");
            this.b_AddAuth.Name = "b_AddAuth";
            this.b_AddAuth.UseVisualStyleBackColor = true;
            this.b_AddAuth.Click += new System.EventHandler(this.b_AddAuth_Click);
            // 
            // b_AddGroup
            // 
            resources.ApplyResources(this.b_AddGroup, "b_AddGroup");
            this.b_AddGroup.Name = "b_AddGroup";
            this.b_AddGroup.UseVisualStyleBackColor = true;
            this.b_AddGroup.Click += new System.EventHandler(this.b_AddGroup_Click);
            // 
            // b_AddCriteria
            // 
            resources.ApplyResources(this.b_AddCriteria, "b_AddCriteria");
            this.b_AddCriteria.Name = "b_AddCriteria";
            this.b_AddCriteria.UseVisualStyleBackColor = true;
            this.b_AddCriteria.Click += new System.EventHandler(this.b_AddCriteria_Click);
            // 
            // DefineAltAuths
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Save;
            this.Controls.Add(this.b_AddCriteria);
            this.Controls.Add(this.b_AddGroup);
            this.Controls.Add(this.b_AddAuth);
            this.Controls.Add(this.b_AddSkill);
            this.Controls.Add(this.lv_AltAuths);
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_AddLic);
            this.Controls.Add(this.b_Save);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefineAltAuths";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

		}
	#endregion
	}
}
