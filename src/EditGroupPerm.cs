/*
 * A modal dialog that edits one group permission entry, or creates a new one: it sets which user,
 * division or group the entry applies to and which permission flags it grants. The constructor
 * either copies an existing entry's name and flags into the checkboxes or builds a new entry from
 * the connection's current user, with View checked. Each of the three select buttons queries the
 * database, shows a PKListDialog and stores the chosen key in one pending field, clearing the
 * other two. Save applies the pending key and label text to the entry, refuses an entry with no
 * user, division or group, rebuilds the flags from the checkboxes and closes with DialogResult.OK
 * so the caller can read Perm.
 */
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;


namespace HQ
{
	public class EditGroupPerm : System.Windows.Forms.Form
	{
	    private ConnMgr mConnMgr;
	    /// <summary>
	    /// The entry being edited. It is non-null once the constructor returns, and Save changes
	    /// this same object in place.
	    /// </summary>
	    private EditEmpGroup.GroupPerm mPerm;
	    /// <summary>
	    /// Pending selections, applied to mPerm only in Save, so Cancel leaves the entry unchanged.
	    /// Each select handler nulls the other two, so at most one of these three is set at a time.
	    /// </summary>
	    private PrimaryKey mNewUserKey;
        private PrimaryKey mNewDivKey;
        private PrimaryKey mNewGroupKey;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button b_SelUser;
        private System.Windows.Forms.Button b_SelDiv;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label l_Name;
        private System.Windows.Forms.CheckBox c_View;
        private System.Windows.Forms.CheckBox c_Add;
        private System.Windows.Forms.CheckBox c_Remove;
        private System.Windows.Forms.CheckBox c_FullControl;
        private System.Windows.Forms.CheckBox c_Assign;
        private System.Windows.Forms.CheckBox c_DeleteGroup;
        private System.Windows.Forms.CheckBox c_CustomFields;
        private System.Windows.Forms.Button b_SelGroup;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        public EditGroupPerm( ConnMgr inConnMgr, EditEmpGroup.GroupPerm inPerm )
		{
            // Runs first because PrepareForNew and LoadData set checkbox and label state, and the
            // controls must exist before they can be set.
            InitializeComponent();
            
            mConnMgr = inConnMgr;
            mPerm = inPerm;

            // if no permission to try to edit, we are creating a new one
            if( mPerm == null ) {
                // A new entry has no name or flags to show yet, so LoadData is skipped.
                PrepareForNew();
                return;
            }

            LoadData();
        }

        /// <summary>
        /// After the dialog returns OK, this is either the caller's entry with its changes applied
        /// or the entry PrepareForNew created.
        /// </summary>
        public EditEmpGroup.GroupPerm Perm
        {
            get { return mPerm; }
        }

        private void PrepareForNew() {
            mPerm = new EditEmpGroup.GroupPerm( mConnMgr.UserKey, mConnMgr.UserName);
            // Default for a new entry, so that saving without touching the boxes grants View.
            c_View.Checked = true;
        }

        private void LoadData() {
            l_Name.Text = mPerm.Name;
            // Full control is matched by equality, not by a bit test. Checking c_FullControl
            // raises CheckedChanged, which checks and disables every other box, so returning here
            // is enough.
            if( mPerm.PermFlags == Groups.EPermFlags.eFullControl ) {
                c_FullControl.Checked = true;
                return;
            }
            // Each flag bit maps to its own box. For example, flags eView | eDeleteGroup check
            // only View and Delete Group.
            if( (mPerm.PermFlags & Groups.EPermFlags.eView) != 0 )
                c_View.Checked = true;
            if( (mPerm.PermFlags & Groups.EPermFlags.eAddToGroup) != 0 )
                c_Add.Checked = true;
            if( (mPerm.PermFlags & Groups.EPermFlags.eRemoveFromGroup) != 0 )
                c_Remove.Checked = true;
            if( (mPerm.PermFlags & Groups.EPermFlags.eChangePerms) != 0 )
                c_Assign.Checked = true;
            if( (mPerm.PermFlags & Groups.EPermFlags.eDeleteGroup) != 0 )
                c_DeleteGroup.Checked = true;
            if( (mPerm.PermFlags & Groups.EPermFlags.eEditCustomFields) != 0 )
                c_CustomFields.Checked = true;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditGroupPerm));
            this.label1 = new System.Windows.Forms.Label();
            this.l_Name = new System.Windows.Forms.Label();
            this.b_SelUser = new System.Windows.Forms.Button();
            this.b_SelDiv = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.c_CustomFields = new System.Windows.Forms.CheckBox();
            this.c_DeleteGroup = new System.Windows.Forms.CheckBox();
            this.c_FullControl = new System.Windows.Forms.CheckBox();
            this.c_Assign = new System.Windows.Forms.CheckBox();
            this.c_Remove = new System.Windows.Forms.CheckBox();
            this.c_Add = new System.Windows.Forms.CheckBox();
            this.c_View = new System.Windows.Forms.CheckBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_SelGroup = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // l_Name
            // 
            resources.ApplyResources(this.l_Name, "l_Name");
            this.l_Name.Name = "l_Name";
            // 
            // b_SelUser
            // 
            resources.ApplyResources(this.b_SelUser, "b_SelUser");
            this.b_SelUser.Name = "b_SelUser";
            this.b_SelUser.Click += new System.EventHandler(this.b_SelUser_Click);
            // 
            // b_SelDiv
            // 
            resources.ApplyResources(this.b_SelDiv, "b_SelDiv");
            this.b_SelDiv.Name = "b_SelDiv";
            this.b_SelDiv.Click += new System.EventHandler(this.b_SelDiv_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.c_CustomFields);
            this.groupBox1.Controls.Add(this.c_DeleteGroup);
            this.groupBox1.Controls.Add(this.c_FullControl);
            this.groupBox1.Controls.Add(this.c_Assign);
            this.groupBox1.Controls.Add(this.c_Remove);
            this.groupBox1.Controls.Add(this.c_Add);
            this.groupBox1.Controls.Add(this.c_View);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // c_CustomFields
            // 
            resources.ApplyResources(this.c_CustomFields, "c_CustomFields");
            this.c_CustomFields.Name = "c_CustomFields";
            // 
            // c_DeleteGroup
            // 
            resources.ApplyResources(this.c_DeleteGroup, "c_DeleteGroup");
            this.c_DeleteGroup.Name = "c_DeleteGroup";
            // 
            // c_FullControl
            // 
            resources.ApplyResources(this.c_FullControl, "c_FullControl");
            this.c_FullControl.Name = "c_FullControl";
            this.c_FullControl.CheckedChanged += new System.EventHandler(this.c_FullControl_CheckedChanged);
            // 
            // c_Assign
            // 
            resources.ApplyResources(this.c_Assign, "c_Assign");
            this.c_Assign.Name = "c_Assign";
            // 
            // c_Remove
            // 
            resources.ApplyResources(this.c_Remove, "c_Remove");
            this.c_Remove.Name = "c_Remove";
            // 
            // c_Add
            // 
            resources.ApplyResources(this.c_Add, "c_Add");
            this.c_Add.Name = "c_Add";
            // 
            // c_View
            // 
            resources.ApplyResources(this.c_View, "c_View");
            this.c_View.Name = "c_View";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // b_SelGroup
            // 
            resources.ApplyResources(this.b_SelGroup, "b_SelGroup");
            this.b_SelGroup.Name = "b_SelGroup";
            this.b_SelGroup.Click += new System.EventHandler(this.b_SelGroup_Click);
            // 
            // EditGroupPerm
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_SelGroup);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.b_SelDiv);
            this.Controls.Add(this.b_SelUser);
            this.Controls.Add(this.l_Name);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "EditGroupPerm";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Lists active users by full name, ordered by login name, and records the chosen key as
        /// the pending user.
        /// </summary>
        private void b_SelUser_Click(object sender, System.EventArgs e)
        {
            PKListDialog plDlg = new PKListDialog("Select User", "Select a user for this permission:", false);
            plDlg.AddColumn("User");

            string query = "SELECT PK_Index,FullName FROM users WHERE Active=@Active ORDER BY LoginName";
            Query usersQuery = new Query(mConnMgr, query, "users", false);
            usersQuery.AddInputParameter("@Active",true);
            DataTable table = usersQuery.Run();
            // The rows are already held in the DataTable, so the query is closed before the dialog
            // is shown.
            usersQuery.Close();
            foreach (DataRow row in table.Rows)
            {
                string[] itemArray = new string[] { row["FullName"] as string };
                plDlg.AddRow(row, itemArray);
            }
            // On cancel, the earlier pending selection and the label stay as they were.
            if (DialogResult.Cancel == plDlg.ShowDialog(this))
            {
                return;
            }
            // Set the main UI to show the selected user.
            mNewUserKey = plDlg.Selection;
            mNewDivKey = null;
            mNewGroupKey = null;
            this.l_Name.Text = plDlg.LVI.Text;
        }

        /// <summary>
        /// Same flow as the user picker, but over active divisions ordered by name; the result
        /// becomes the pending division.
        /// </summary>
        private void b_SelDiv_Click(object sender, System.EventArgs e)
        {
            PKListDialog plDlg = new PKListDialog("Select Division", "Select a division for this permission:", false);
            plDlg.AddColumn("User");

            string query = "SELECT PK_Index,Name FROM divisions WHERE Active=@Active ORDER BY Name";
            Query usersQuery = new Query(mConnMgr, query, "divisions", false);
            usersQuery.AddInputParameter("@Active",true);
            DataTable table = usersQuery.Run();
            usersQuery.Close();
            foreach (DataRow row in table.Rows)
            {
                string[] itemArray = new string[] { row["Name"] as string };
                plDlg.AddRow(row, itemArray);
            }
            if (DialogResult.Cancel == plDlg.ShowDialog(this))
            {
                return;
            }
            // Set the main UI to show the selected division.
            mNewUserKey = null;
            mNewDivKey = plDlg.Selection;
            mNewGroupKey = null;
            this.l_Name.Text = plDlg.LVI.Text;
        }

        private void b_SelGroup_Click(object sender, System.EventArgs e)
        {
            PKListDialog plDlg = new PKListDialog("Select Group", "Select a group for this permission:", false);
            plDlg.AddColumn("User");

            // Unlike users and divisions, groups are listed without an Active filter.
            string query = "SELECT PK_Index,Name FROM empgroups ORDER BY Name";
            Query usersQuery = new Query(mConnMgr, query, "divisions", false);
            DataTable table = usersQuery.Run();
            usersQuery.Close();
            foreach (DataRow row in table.Rows)
            {
                string[] itemArray = new string[] { row["Name"] as string };
                plDlg.AddRow(row, itemArray);
            }
            if (DialogResult.Cancel == plDlg.ShowDialog(this))
            {
                return;
            }
            // Set the main UI to show the selected group.
            mNewUserKey = null;
            mNewDivKey = null;
            mNewGroupKey = plDlg.Selection;
            this.l_Name.Text = plDlg.LVI.Text;
        }

        /// <summary>
        /// Full control forces every other box to checked and locks it. Unchecking full control
        /// only re-enables the boxes and leaves them checked, so any unwanted rights must be
        /// cleared one by one.
        /// </summary>
        private void c_FullControl_CheckedChanged(object sender, System.EventArgs e)
        {
            if (c_FullControl.Checked) 
            {
                c_View.Enabled = false;
                c_View.Checked = true;

                c_Add.Enabled = false;
                c_Add.Checked = true;

                c_Remove.Enabled = false;
                c_Remove.Checked = true;

                c_Assign.Enabled = false;
                c_Assign.Checked = true;

                c_DeleteGroup.Enabled = false;
                c_DeleteGroup.Checked = true;

                c_CustomFields.Enabled = false;
                c_CustomFields.Checked = true;
            }
            else
            {
                c_View.Enabled = true;
                c_Add.Enabled = true;
                c_Remove.Enabled = true;
                c_Assign.Enabled = true;
                c_DeleteGroup.Enabled = true;
                c_CustomFields.Enabled = true;
            }
        }

        private void b_Save_Click(object sender, System.EventArgs e)
        {
            // Only the key that was picked is written. The name comes from the label, which the
            // select handler set to the chosen row's text.
            if (mNewUserKey != null) {
                mPerm.UserKey = mNewUserKey;
                mPerm.Name = l_Name.Text;
            }
            if (mNewDivKey != null) {
                mPerm.DivisionKey = mNewDivKey;
                mPerm.Name = l_Name.Text;
            }
            if (mNewGroupKey != null) {
                mPerm.GroupKey = mNewGroupKey;
                mPerm.Name = l_Name.Text;
            }
            // This runs after the pending key is applied, so an existing entry that already has a
            // key passes even with no new selection.
            if (mPerm.UserKey == null && mPerm.DivisionKey == null && mPerm.GroupKey == null) 
            {
                MessageBox.Show(this, "You must select either a user, a group, or a division" +
                    " before saving this permission.");
                return;
            }

            // Full control replaces the individual boxes entirely. Otherwise the bits are OR-ed
            // together; for example, View plus Add gives eView | eAddToGroup.
            Groups.EPermFlags permFlags = Groups.EPermFlags.eNone;
            if (c_FullControl.Checked) 
            {
                permFlags = Groups.EPermFlags.eFullControl;
            }
            else 
            {
                if( c_View.Checked )
                    permFlags |= Groups.EPermFlags.eView;
                if( c_Add.Checked )
                    permFlags |= Groups.EPermFlags.eAddToGroup;
                if( c_Remove.Checked )
                    permFlags |= Groups.EPermFlags.eRemoveFromGroup;
                if( c_Assign.Checked )
                    permFlags |= Groups.EPermFlags.eChangePerms;
                if( c_DeleteGroup.Checked )
                    permFlags |= Groups.EPermFlags.eDeleteGroup;
                if (c_CustomFields.Checked)
                    permFlags |= Groups.EPermFlags.eEditCustomFields;
            }

            // if a permission was added or taken away, then take effect the change
            if (permFlags != mPerm.PermFlags) {
                mPerm.PermFlags = permFlags;
            }
            
            // Setting OK before Close makes ShowDialog return OK, which tells the caller to read
            // Perm. The Cancel button returns Cancel through its own DialogResult.
            this.DialogResult = DialogResult.OK;
            Close();
        }
    }
}
