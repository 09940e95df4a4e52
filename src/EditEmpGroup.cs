/*
 * Edits one employee group row in empgroups together with its permission rows in empgroupperms.
 * The constructor either seeds a new group with a full-control grant for the signed-in user or
 * loads the stored row and its grants. It then works out the user's own flags from the list, so
 * FindPermission must run after loading. Add, edit and delete change only the GroupPerm items in
 * lv_Perms. DoSave writes the group first, because its key becomes FK_Groups for every permission
 * insert or update.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;


namespace HQ {
	public class EditEmpGroup : Form {
		#region types
		/// <summary>
		/// List row for one grant whose grantee is a user, a division or another group, told apart
		/// by which of the three key fields is set.
		/// </summary>
		public class GroupPerm : PKListItem {
			string mName;

			PrimaryKey mUserKey;
			PrimaryKey mDivKey;
			PrimaryKey mGroupKey;

			Groups.EPermFlags mPermFlags;

			#region constructor
			public GroupPerm(DataRow inRow) :
				base(inRow) {

				// Only the first non-null column of UserKey, DivKey and GroupKey is kept. This
				// matches the LEFT JOINs in LoadData, where unmatched joins come back null. If all
				// three are null, no key is set and the row shows as unknown.
				if (!inRow.IsNull("UserKey"))
					mUserKey=new PrimaryKey(inRow,"UserKey",PrimaryKey.EOwner.eUnknown);
				else if (!inRow.IsNull("DivKey"))
					mDivKey=new PrimaryKey(inRow,"DivKey",PrimaryKey.EOwner.eUnknown);
				else if (!inRow.IsNull("GroupKey"))
					mGroupKey=new PrimaryKey(inRow,"GroupKey",PrimaryKey.EOwner.eUnknown);

				if (mUserKey!=null)
					mName=inRow["UserName"] as string;
				else if (mDivKey!=null)
					mName=inRow["DivName"] as string;
				else if (mGroupKey!=null)
					mName=inRow["GroupName"] as string;

				mPermFlags=(Groups.EPermFlags)(int)inRow["PermFlags"];

				UpdateItems();
			}

			/// <summary>
			/// New grants start with a null key and full control, and PrepareForNew uses this so
			/// the creator of a group can manage it.
			/// </summary>
			public GroupPerm(PrimaryKey inUserKey,string inUserName) :
				base((PrimaryKey)null) {

				mUserKey=inUserKey;
				mName=inUserName;

				mPermFlags=Groups.EPermFlags.eFullControl;

				UpdateItems();
			}
			#endregion

			#region properties
			public string Name {
				get {
					return mName;
				}
				set {
					mName=value;
					UpdateItems();
				}
			}

			public PrimaryKey UserKey {
				get {
					return mUserKey;
				}
				// Switching to a user clears the division key, while mGroupKey is left as it is.
				set {
					mUserKey=value;
					mDivKey=null;
					Changed=true;
				}
			}

			public PrimaryKey DivisionKey {
				get {
					return mDivKey;
				}
				set {
					mUserKey=null;
					mDivKey=value;
					Changed=true;
				}
			}

			public PrimaryKey GroupKey {
				get {
					return mGroupKey;
				}
				set {
					mUserKey=null;
					mDivKey=null;
					mGroupKey=value;
					Changed=true;
				}
			}

			public Groups.EPermFlags PermFlags {
				get {
					return mPermFlags;
				}
				set {
					mPermFlags=value;
					Changed=true;
				}
			}

			/// <summary>
			/// Refreshes the displayed row with the name and a type label taken from the first set
			/// key, checked in user, division, group order.
			/// </summary>
			public override void UpdateItems() {
				string type="unknown";
				if (mUserKey!=null)
					type="User";
				else if (mDivKey!=null)
					type="Division";
				else if (mGroupKey!=null)
					type="Group";

				string[] items={type};

				SetItems(mName,items);
			}
			#endregion
		}
		#endregion

		#region data
		ConnMgr mConnMgr;
		PrimaryKey mGroupKey;
		Groups.EPermFlags mMyPerms;
		
		Label label1;
		TextBox t_Name;
		TextBox t_Comments;
		Label label2;
		Label label3;
		ColumnHeader ch_Name;
		ColumnHeader ch_Type;
		Button b_Save;
		Button b_Cancel;
		Button b_EditPerm;
		Button b_DelPerm;
		ListView lv_Perms;
		Button b_AddPerm;
		Button b_Fields;
		Label label4;
		TextBox t_Category;
		CheckBox c_Deprecated;

		System.ComponentModel.Container components;
		#endregion

		#region constructors/destructors
		public EditEmpGroup(ConnMgr inConnMgr,PrimaryKey inGroupKey) {
			InitializeComponent();

			mConnMgr=inConnMgr;
			mGroupKey=inGroupKey;

			// A null key means a new group, and nothing is read from the database until DoSave
			// gives it a key.
			if (inGroupKey==null)
				PrepareForNew();
			else
				LoadData();

			// Must follow loading, because the flags are gathered from the lv_Perms items.
			mMyPerms=FindPermission();
		}
		#endregion

		#region functions
		/// <summary>
		/// Superusers pass every check. Otherwise any shared bit is enough, so asking for two flags
		/// at once succeeds when the user holds either one.
		/// </summary>
		protected bool Check(Groups.EPermFlags inPerm) {
			if (mConnMgr.CheckPermission(Permissions.kSuperuser)==true)
				return true;

			return ((mMyPerms & inPerm)!=0);
		}

		protected void PrepareForNew() {
			GroupPerm perm=new GroupPerm(mConnMgr.UserKey,mConnMgr.UserName);
			lv_Perms.Items.Add(perm);
		}

		/// <summary>
		/// Reads the group row by its key. When no row matches, it returns with empty fields and no
		/// grants listed.
		/// </summary>
		protected void LoadData() {
			string cmd="SELECT * FROM empgroups WHERE "+PrimaryKey.WhereClause;
			Query q=new Query(mConnMgr,cmd,"empgroups",false);
			mGroupKey.AddWhereParms(q);

			DataTable table=q.Run();

			q.Close();

			if (table.Rows.Count==0)
				return;

			DataRow row=table.Rows[0];

			t_Name.Text=row["Name"] as string;
			t_Comments.Text=row["Comments"] as string;
			t_Category.Text=row["Category"] as string;
			c_Deprecated.Checked=Query.ExtractBool(row,"Deprecated");

			// Each permission row is joined to users, divisions and empgroups, so one query
			// returns the name and key of whichever kind of grantee it references.
			cmd="SELECT empgroupperms.PK_Index, empgroupperms.PermFlags,users.FullName AS UserName, divisions.Name AS DivName, empgroups.Name AS GroupName,users.PK_Index AS UserKey, divisions.PK_Index AS DivKey, empgroups.PK_Index AS GroupKey FROM empgroupperms LEFT JOIN users ON empgroupperms.FK_Users=users.PK_Index LEFT JOIN divisions ON empgroupperms.FK_Divisions=divisions.PK_Index LEFT JOIN empgroups ON empgroupperms.FK_GroupPerm=empgroups.PK_Index WHERE FK_Groups=@FK_Groups";
			q=new Query(mConnMgr,cmd,"empgroupperms",false);
			q.AddInputParameter("@FK_Groups",mGroupKey);
			table=q.Run();
			q.Close();

			foreach (DataRow permRow in table.Rows) {
				GroupPerm perm=new GroupPerm(permRow);
				lv_Perms.Items.Add(perm);
			}
		}

		/// <summary>
		/// ORs together the flags of every grant naming the current user or the user's division.
		/// For example, a user grant with eChangePerms plus a division grant with other flags
		/// yields both.
		/// </summary>
		protected Groups.EPermFlags FindPermission() {
			PrimaryKey userKey=mConnMgr.UserKey;
			PrimaryKey divKey=mConnMgr.GetDivision();

			Groups.EPermFlags perms=Groups.EPermFlags.eNone;
			foreach (GroupPerm perm in lv_Perms.Items) {
				if (perm.UserKey==userKey)
					perms|=perm.PermFlags;

				if (perm.DivisionKey==divKey)
					perms|=perm.PermFlags;
			}

			return perms;
		}
		#endregion

		#region overrides
		protected override void Dispose(bool disposing) {
			if (disposing==true) {
				if (components!=null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditEmpGroup));
			label1 = new Label();
			t_Name = new TextBox();
			t_Comments = new TextBox();
			label2 = new Label();
			lv_Perms = new ListView();
			ch_Name = new ColumnHeader();
			ch_Type = new ColumnHeader();
			label3 = new Label();
			b_Save = new Button();
			b_Cancel = new Button();
			b_AddPerm = new Button();
			b_EditPerm = new Button();
			b_DelPerm = new Button();
			b_Fields = new Button();
			label4 = new Label();
			t_Category = new TextBox();
			c_Deprecated = new CheckBox();
			SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// t_Name
			// 
			resources.ApplyResources(t_Name, "t_Name");
			t_Name.Name = "t_Name";
			// 
			// t_Comments
			// 
			resources.ApplyResources(t_Comments, "t_Comments");
			t_Comments.Name = "t_Comments";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// lv_Perms
			// 
			lv_Perms.Columns.AddRange(new ColumnHeader[] { ch_Name, ch_Type });
			lv_Perms.FullRowSelect = true;
			resources.ApplyResources(lv_Perms, "lv_Perms");
			lv_Perms.Name = "lv_Perms";
			lv_Perms.UseCompatibleStateImageBehavior = false;
			lv_Perms.View = View.Details;
			lv_Perms.DoubleClick += this.lv_Perms_DoubleClick;
			// 
			// ch_Name
			// 
			resources.ApplyResources(ch_Name, "ch_Name");
			// 
			// ch_Type
			// 
			resources.ApplyResources(ch_Type, "ch_Type");
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// b_Save
			// 
			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.Click += this.b_Save_Click;
			// 
			// b_Cancel
			// 
			b_Cancel.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.Name = "b_Cancel";
			// 
			// b_AddPerm
			// 
			resources.ApplyResources(b_AddPerm, "b_AddPerm");
			b_AddPerm.Name = "b_AddPerm";
			b_AddPerm.Click += this.b_AddPerm_Click;
			// 
			// b_EditPerm
			// 
			resources.ApplyResources(b_EditPerm, "b_EditPerm");
			b_EditPerm.Name = "b_EditPerm";
			b_EditPerm.Click += this.b_EditPerm_Click;
			// 
			// b_DelPerm
			// 
			resources.ApplyResources(b_DelPerm, "b_DelPerm");
			b_DelPerm.Name = "b_DelPerm";
			b_DelPerm.Click += this.b_DelPerm_Click;
			// 
			// b_Fields
			// 
			resources.ApplyResources(b_Fields, "b_Fields");
			b_Fields.Name = "b_Fields";
			b_Fields.Click += this.b_Fields_Click;
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// t_Category
			// 
			resources.ApplyResources(t_Category, "t_Category");
			t_Category.Name = "t_Category";
			// 
			// c_Deprecated
			// 
			resources.ApplyResources(c_Deprecated, "c_Deprecated");
			c_Deprecated.Name = "c_Deprecated";
			c_Deprecated.UseVisualStyleBackColor = true;
			// 
			// EditEmpGroup
			// 
			AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			CancelButton = b_Cancel;
			ControlBox = false;
			Controls.Add(this.c_Deprecated);
			Controls.Add(this.t_Category);
			Controls.Add(this.label4);
			Controls.Add(this.b_Fields);
			Controls.Add(this.b_DelPerm);
			Controls.Add(this.b_EditPerm);
			Controls.Add(this.b_AddPerm);
			Controls.Add(this.b_Cancel);
			Controls.Add(this.b_Save);
			Controls.Add(this.label3);
			Controls.Add(this.lv_Perms);
			Controls.Add(this.t_Comments);
			Controls.Add(this.t_Name);
			Controls.Add(this.label2);
			Controls.Add(this.label1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "EditEmpGroup";
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();

		}
		#endregion

		#region event handlers
		private void b_AddPerm_Click(object sender,EventArgs e) {
			if (!Check(Groups.EPermFlags.eChangePerms))
				return;

			// A null perm asks the dialog for a new grant. It is listed only if the dialog is not
			// cancelled, and reaches the database on save.
			EditGroupPerm edit=new EditGroupPerm(mConnMgr,null);
			if (edit.ShowDialog(this)==DialogResult.Cancel)
				return;

			GroupPerm perm=edit.Perm;
			lv_Perms.Items.Add(perm);
		}

		/// <summary>
		/// Shared by the Edit button and double-click. The dialog edits the selected GroupPerm in
		/// place, so its result is not checked.
		/// </summary>
		private void DoEdit() {
			if (!Check(Groups.EPermFlags.eChangePerms))
				return;

			if (lv_Perms.SelectedItems.Count==0)
				return;

			GroupPerm perm=lv_Perms.SelectedItems[0] as GroupPerm;

			EditGroupPerm edit=new EditGroupPerm(mConnMgr,perm);
			edit.ShowDialog(this);
		}

		private void b_EditPerm_Click(object sender,EventArgs e) {
			DoEdit();
		}

		private void lv_Perms_DoubleClick(object sender,EventArgs e) {
			DoEdit();
		}

		private void b_DelPerm_Click(object sender,EventArgs e) {
			if (!Check(Groups.EPermFlags.eChangePerms))
				return;

			if (lv_Perms.SelectedItems.Count==0)
				return;

			GroupPerm perm=lv_Perms.SelectedItems[0] as GroupPerm;

			if (MessageBox.Show(this,"Are you sure that you want to delete this permission?","Delete Permission?",MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button2)==DialogResult.No)
				return;

			// Removal is deferred: the item stays listed in red and DoSave issues the DELETE.
			perm.Deleted=true;
			perm.ForeColor=Color.Red;
		}

		private void b_Save_Click(object sender,EventArgs e) {
			DoSave();

			DialogResult=DialogResult.OK;
			Close();
		}

		private void DoSave() {
			// The SET form serves both INSERT and UPDATE, and a new group also gets DisplayFields
			// set to 1.
			string cmd=((mGroupKey==null) ? "INSERT " : "UPDATE ");

			cmd+="empgroups SET Name=@Name, Comments=@Comments, Category=@Category, Deprecated=@Deprecated";

			if (mGroupKey!=null)
				cmd+=" WHERE "+PrimaryKey.WhereClause;
			else
				cmd+=",DisplayFields=@DisplayFields";

			NonQuery create=new NonQuery(mConnMgr,cmd);
			if (mGroupKey!=null)
				mGroupKey.AddWhereParms(create);
			else
				create.AddInputParameter("@DisplayFields",1);

			create.AddInputParameter("@Name",t_Name.Text);
			create.AddInputParameter("@Comments",t_Comments.Text);
			create.AddInputParameter("@Category",t_Category.Text);
			create.AddInputParameter("@Deprecated",c_Deprecated.Checked);

			// Run receives the current key and its result is kept. After a first save mGroupKey
			// holds the new row's key, so later saves update that row.
			mGroupKey=create.Run(mGroupKey);

			// The same NonQuery is reset for each grant. Deleted grants that were never stored are
			// skipped, new ones are inserted and take the returned key, and changed ones are
			// rewritten. Unchanged grants send nothing.
			foreach (GroupPerm perm in lv_Perms.Items) {
				if (perm.Deleted) {
					if (perm.New==false) {
						cmd="DELETE FROM empgroupperms WHERE "+PrimaryKey.WhereClause;
						create.Reset(cmd);
						perm.Key.AddWhereParms(create);
						create.Run();
					}
				} else if (perm.New==true) {
					cmd="INSERT empgroupperms SET FK_Groups=@FK_Groups, FK_Users=@FK_Users, FK_Divisions=@FK_Divisions, FK_GroupPerm=@FK_GroupPerm, PermFlags=@PermFlags";

					create.Reset(cmd);
					create.AddInputParameter("@FK_Groups",mGroupKey);
					// Normally only the grantee's key is non-null, so the other two foreign keys
					// go out as null.
					create.AddInputParameter("@FK_Users",perm.UserKey);
					create.AddInputParameter("@FK_Divisions",perm.DivisionKey);
					create.AddInputParameter("@FK_GroupPerm",perm.GroupKey);
					create.AddInputParameter("@PermFlags",(Convert.ToInt32(perm.PermFlags)));

					perm.Key=create.Run("empgroupperms");
				} else if (perm.Changed==true) {
					cmd="UPDATE empgroupperms SET FK_Groups=@FK_Groups, FK_Users=@FK_Users, FK_Divisions=@FK_Divisions, FK_GroupPerm=@FK_GroupPerm, PermFlags=@PermFlags WHERE "+PrimaryKey.WhereClause;
					create.Reset(cmd);
					perm.Key.AddWhereParms(create);

					create.AddInputParameter("@FK_Groups",mGroupKey);
					create.AddInputParameter("@FK_Users",perm.UserKey);
					create.AddInputParameter("@FK_Divisions",perm.DivisionKey);
					create.AddInputParameter("@FK_GroupPerm",perm.GroupKey);
					create.AddInputParameter("@PermFlags",(Convert.ToInt32(perm.PermFlags)));
					create.Run();
				}
			}

			create.Close();
		}

		private void b_Fields_Click(object sender,EventArgs e) {
			// A new group is saved first so the field editor receives a real group key, and the
			// form stays open afterwards.
			if (mGroupKey==null) {
				DoSave();
			}

			DefineGroupFields define=new DefineGroupFields(mConnMgr,mGroupKey);
			define.ShowDialog(this);
		}
		#endregion
	}
}
