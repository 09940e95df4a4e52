/*
 * Edits the custom field definitions of one group. Adding, editing and removing work on
 * Groups.Field items held in the list view, and this form writes them to empgroupfields and
 * empgroupenum only when Save is clicked; Cancel closes without writing. The edit buttons and Save
 * are enabled only when the user holds eEditCustomFields for this group.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
    public class DefineGroupFields : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr;
        private PrimaryKey mGroupKey;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ColumnHeader ch_Name;
        private System.Windows.Forms.ColumnHeader ch_Type;
        private System.Windows.Forms.ColumnHeader ch_DefValue;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Add;
        private System.Windows.Forms.Button b_Edit;
        private System.Windows.Forms.Button b_Remove;
        private System.Windows.Forms.ListView lv_Fields;

        private System.ComponentModel.Container components = null;

        public DefineGroupFields(ConnMgr inConnMgr, PrimaryKey inGroupKey)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            mConnMgr = inConnMgr;
            mGroupKey = inGroupKey;
            this.CheckPerms();
            this.LoadData();
        }
        private void CheckPerms()
        {
            // Save is disabled together with the edit buttons, so a user without the flag can look
            // at the fields but not commit anything.
            bool enable = (Groups.GetPerms(mConnMgr, mGroupKey) & Groups.EPermFlags.eEditCustomFields) != 0;
            b_Add.Enabled = enable;
            b_Edit.Enabled = enable;
            b_Remove.Enabled = enable;
            b_Save.Enabled = enable;
        }
        protected void LoadData()
        {
            // Each empgroupfields row of the group becomes one Groups.Field, which is itself the
            // list item, so the list is the working copy that Save walks.
            lv_Fields.Items.Clear();

            string sqlstmt = "SELECT * FROM empgroupfields WHERE FK_Groups=@FK_Groups";

            Query qFields = new Query(mConnMgr, sqlstmt, "empgroupfields", false);
            qFields.AddInputParameter("@FK_Groups", mGroupKey);

            System.Data.DataTable tbl = qFields.Run();
            qFields.Close();

            foreach (System.Data.DataRow row in tbl.Rows)
            {
                Groups.Field item = new Groups.Field(mConnMgr, row);
                lv_Fields.Items.Add(item);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineGroupFields));
            this.label1 = new System.Windows.Forms.Label();
            this.lv_Fields = new System.Windows.Forms.ListView();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_Type = new System.Windows.Forms.ColumnHeader();
            this.ch_DefValue = new System.Windows.Forms.ColumnHeader();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Remove = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lv_Fields
            // 
            this.lv_Fields.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Type,
            this.ch_DefValue});
            this.lv_Fields.FullRowSelect = true;
            resources.ApplyResources(this.lv_Fields, "lv_Fields");
            this.lv_Fields.MultiSelect = false;
            this.lv_Fields.Name = "lv_Fields";
            this.lv_Fields.UseCompatibleStateImageBehavior = false;
            this.lv_Fields.View = System.Windows.Forms.View.Details;
            this.lv_Fields.DoubleClick += new System.EventHandler(this.lv_Fields_DoubleClick);
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // ch_Type
            // 
            resources.ApplyResources(this.ch_Type, "ch_Type");
            // 
            // ch_DefValue
            // 
            resources.ApplyResources(this.ch_DefValue, "ch_DefValue");
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.Name = "b_Cancel";
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // b_Remove
            // 
            resources.ApplyResources(this.b_Remove, "b_Remove");
            this.b_Remove.Name = "b_Remove";
            this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
            // 
            // DefineGroupFields
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Remove);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.lv_Fields);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DefineGroupFields";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// A new field only joins the list here; it reaches the database on Save, and cancelling
        /// the dialog adds nothing.
        /// </summary>
        private void b_Add_Click(object sender, EventArgs e)
        {
            EditGroupField field = new EditGroupField(mConnMgr, null);
            if (field.ShowDialog(this) == DialogResult.Cancel)
                return;
            lv_Fields.Items.Add(field.Field);
        }
        protected void DoEdit()
        {
            // Double-click also ends up here, so testing b_Edit.Enabled keeps users without
            // permission out of the editor.
            if (!this.b_Edit.Enabled)
                return;
            if (lv_Fields.SelectedItems.Count == 0)
                return;
            Groups.Field field = (Groups.Field)lv_Fields.SelectedItems[0];


            EditGroupField edit = new EditGroupField(mConnMgr, field);
            // The dialog result is not checked; the Field object passed in is the same one Save
            // later reads.
            edit.ShowDialog(this);
        }

        private void b_Edit_Click(object sender, EventArgs e)
        {
            this.DoEdit();
        }

        private void b_Remove_Click(object sender, EventArgs e)
        {
            if (lv_Fields.SelectedItems.Count == 0)
                return;
            Groups.Field field = (Groups.Field)lv_Fields.SelectedItems[0];

            if (MessageBox.Show(this, "Are you sure you want to delete this field?",
                "Delete Field?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            // Removal only marks the field and colours it red. It stays in the list and is deleted
            // from the database only on Save.
            field.Deleted = true;
            field.ForeColor = Color.Red;

        }

        private void lv_Fields_DoubleClick(object sender, System.EventArgs e)
        {
            this.DoEdit();
        }

        private void b_Save_Click(object sender, System.EventArgs e)
        {
            // For each field: deleted ones are removed and skipped, new ones inserted, changed
            // ones updated, and then the field's enum values are handled by the same rules.
            foreach (Groups.Field field in lv_Fields.Items)
            {
                if (field.Deleted)
                {
                    // A field added and removed before saving never reached the database, so
                    // marking it is enough.
                    if (!field.New)
                    {
                        string sqlstmt = "DELETE FROM empgroupfields WHERE " + PrimaryKey.WhereClause;
                        NonQuery nQuery = new NonQuery(mConnMgr, sqlstmt);
                        field.Key.AddWhereParms(nQuery);
                        nQuery.Run();
                        nQuery.Close();

                        // The field's enum values are deleted with it, keyed by the field's key.
                        sqlstmt = "DELETE FROM empgroupenum WHERE FK_EmpGroupFields=@FK_EmpGroupFields";
                        nQuery = new NonQuery(mConnMgr, sqlstmt);
                        field.Key.AddWhereParms(nQuery, "@FK_EmpGroupFields");
                        nQuery.Exec();
                        nQuery.Close();
                    }
                    continue;
                }

                if (field.New)
                {
                    string sqlstmt = "INSERT INTO empgroupfields SET Name=@Name, Type=@Type, FK_DepType=@FK_DepType, FK_Groups=@FK_Groups," +
                                "DefText=@DefText, DefBool=@DefBool, DefDateTime=@DefDateTime";
                    NonQuery nQuery = new NonQuery(mConnMgr, sqlstmt);
                    nQuery.AddInputParameter("@Name", field.Name);
                    nQuery.AddInputParameter("@Type", (int)field.Type);
                    nQuery.AddInputParameter("@FK_DepType", field.DepTypeKey);
                    nQuery.AddInputParameter("@FK_Groups", mGroupKey);
                    nQuery.AddInputParameter("@DefText", field.DefText);
                    nQuery.AddInputParameter("@DefBool", field.DefBool);
                    nQuery.AddInputParameter("@DefDateTime", field.DefDateTime);
                    // The key returned here must be stored before the enum loop below, which uses
                    // field.Key as FK_EmpGroupFields for new and changed values.
                    field.Key = nQuery.Run("empgroupfields");
                    nQuery.Close();
                }
                else if (field.Changed)
                {
                    string sqlstmt = "UPDATE empgroupfields SET Name=@Name, Type=@Type, FK_DepType=@FK_DepType, FK_Groups=@FK_Groups," +
                                    "DefText=@DefText, DefBool=@DefBool, DefDateTime=@DefDateTime WHERE " + PrimaryKey.WhereClause;
                    NonQuery nQuery = new NonQuery(mConnMgr, sqlstmt);
                    nQuery.AddInputParameter("@Name", field.Name);
                    nQuery.AddInputParameter("@Type", (int)field.Type);
                    nQuery.AddInputParameter("@FK_DepType", field.DepTypeKey);
                    nQuery.AddInputParameter("@FK_Groups", mGroupKey);
                    nQuery.AddInputParameter("@DefText", field.DefText);
                    nQuery.AddInputParameter("@DefBool", field.DefBool);
                    nQuery.AddInputParameter("@DefDateTime", field.DefDateTime);
                    field.Key.AddWhereParms(nQuery);
                    nQuery.Run();
                    nQuery.Close();
                }

                // Fields without a value list have nothing more to write.
                if (field.Values == null)
                    continue;

                foreach (PKListItem item in field.Values)
                {
                    if (item.Deleted)
                    {
                        // As with fields, a value that was added and removed before saving needs
                        // no statement.
                        if (!item.New)
                        {
                            string sqlstmt = "DELETE FROM empgroupenum WHERE " + PrimaryKey.WhereClause;
                            NonQuery nQuery = new NonQuery(mConnMgr, sqlstmt);
                            item.Key.AddWhereParms(nQuery);
                            nQuery.Run();
                            nQuery.Close();
                        }
                        continue;
                    }

                    if (item.New)
                    {
                        string sqlstmt = "INSERT empgroupenum SET Value=@Value, FK_EmpGroupFields=@FK_EmpGroupFields";

                        NonQuery nQuery = new NonQuery(mConnMgr, sqlstmt);
                        nQuery.AddInputParameter("@Value", item.Text);
                        nQuery.AddInputParameter("@FK_EmpGroupFields", field.Key);
                        item.Key = nQuery.Run(item.Key);
                        nQuery.Close();
                    }
                    else if (item.Changed)
                    {
                        string sqlstmt = "UPDATE empgroupenum SET Value=@Value, FK_EmpGroupFields=@FK_EmpGroupFields WHERE " +
                                            PrimaryKey.WhereClause;

                        NonQuery nQuery = new NonQuery(mConnMgr, sqlstmt);
                        nQuery.AddInputParameter("@Value", item.Text);
                        nQuery.AddInputParameter("@FK_EmpGroupFields", field.Key);
                        item.Key.AddWhereParms(nQuery);
                        nQuery.Run();
                        nQuery.Close();
                    }

                }

            }
            // Returning OK closes the dialog; the list is not reloaded, since the form goes away.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

    }
}
