/*
 * Lists the employee groups the current user may view and lets them create, edit, import or delete
 * groups. LoadData queries group permission rows, keeps the viewable groups as list items in
 * mGroups, and then calls DoSearch to copy the matching subset into the list view. The New, Edit
 * and CSV dialogs trigger a reload when they return OK. Delete removes the group and its rows in
 * three dependent tables, then reloads.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace HQ
{
    	public class DefEmpGroups : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Holds each group accepted by the last LoadData. The list view shows a filtered subset of
		/// these same item objects, so searching never queries the database again.
		/// </summary>
		private System.Collections.Generic.List<PKListItem> mGroups;

		private System.Windows.Forms.ListView lv_Groups;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_Comments;
		private System.Windows.Forms.Button b_New;
        private System.Windows.Forms.Button b_Delete;
        private System.Windows.Forms.Button b_Edit;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_Search;
        private ColumnHeader ch_Category;
        private Button b_CreateFromCSV;
        private CheckBox c_ShowAll;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public DefEmpGroups(ConnMgr inConnMgr)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Neither helper is kept in a field; the search manager reports text changes through
            // the DoSearch handler attached here.
            new StringSorter(lv_Groups, 0, true);
            new HQ.DevSupport.SearchManager(t_Search, 1).DoSearch += new HQ.DevSupport.SearchManager.SearchManagerDelegate(this.DoSearch);
            // Both fields must be set before LoadData, which uses the connection and fills the
            // list.
            mConnMgr = inConnMgr;
            mGroups = new System.Collections.Generic.List<PKListItem>();
            this.LoadData();
        }
        protected void DoSearch(System.Object inSearchField, System.String inText)
        {
            // Matching is case-insensitive on the item text (Name) and on SubItems[1], which is
            // Category given LoadData's field order, so Comments is not searched. For example,
            // "sal" matches a group named "Sales" or one whose category is "Resale". Empty or null
            // text shows every cached group.
            this.lv_Groups.Items.Clear();
            this.lv_Groups.BeginUpdate();
            if (inText == null || inText.Length == 0)
            {
                foreach (PKListItem item in mGroups)
                {
                    this.lv_Groups.Items.Add(item);
                }
            }
            else
            {
                inText = inText.ToLower();
                foreach (PKListItem item in mGroups)
                {
                    bool okay = false;
                    if (item.Text.ToLower().Contains(inText))
                        okay = true;
                    else if (item.SubItems[1].Text.ToLower().Contains(inText))
                        okay = true;
                    if (okay)
                        this.lv_Groups.Items.Add(item);
                }
            }
            this.lv_Groups.EndUpdate();
        }
        protected void LoadData()
        {
            mGroups.Clear();
            lv_Groups.Items.Clear();

            // With Show All checked, Deprecated>=0 also lets deprecated groups through; otherwise
            // only rows with Deprecated=0 are returned.
            string sqlSearchClause = this.c_ShowAll.Checked ? "Deprecated>=0" : "Deprecated=0";
            

            // One row is returned for each permission row that grants this user access to a group:
            // by user key, by division, or through membership in the group named by FK_GroupPerm.
            // Ordering by Name and then PK_Index puts the several rows of one group next to each
            // other.
            string sqlstmt = $"SELECT empgroups.PK_Index, empgroups.Name, empgroups.Comments, empgroups.Category, empgroups.Deprecated, empgroupperms.PermFlags " + 
                                "FROM empgroupperms INNER JOIN empgroups ON empgroupperms.FK_Groups=empgroups.PK_Index " +
                                "WHERE " + sqlSearchClause + " AND (FK_Users=@FK_Users OR FK_Divisions=@FK_Divisions  OR (FK_GroupPerm IS NOT NULL AND (SELECT COUNT(*) FROM empgroupmems WHERE empgroupmems.FK_Groups=FK_GroupPerm AND empgroupmems.FK_Employees=@FK_Employees) > 0)) " +
                                "ORDER BY Name, empgroups.PK_Index";


            Query qGroups = new Query(mConnMgr, sqlstmt, "empgroupperms", false);
            qGroups.AddInputParameter("@FK_Users", mConnMgr.UserKey);
            qGroups.AddInputParameter("@FK_Divisions", mConnMgr.GetDivision());
            qGroups.AddInputParameter("@FK_Employees", mConnMgr.GetLinkedEmployeeKeyForUser());
            System.Data.DataTable tbl = qGroups.Run();
            qGroups.Close();

            // lastKey is the last group added, so later adjacent rows of the same group are
            // skipped. It changes only when a row is accepted, so a group whose first row lacks
            // view rights can still come in from a later row that has them.
            PrimaryKey lastKey = null;
            // A superuser sees every returned group whatever its permission flags.
            bool isSuper = mConnMgr.CheckPermission(Permissions.kSuperuser, null);

            foreach (System.Data.DataRow row in tbl.Rows)
            {
                PrimaryKey pkGroup = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

                if (lastKey != null && lastKey == pkGroup)
                    continue;

                Groups.EPermFlags flags = (Groups.EPermFlags)(int)row["PermFlags"];
                if (isSuper || (flags & Groups.EPermFlags.eView) != 0)
                {
                    // The order Name, Category, Comments matches the three column headers and the
                    // SubItems index that DoSearch uses.
                    string[] fields = { row["Name"] as string, row["Category"] as string, row["Comments"] as string };
                    PKListItem item = new PKListItem(row, fields);

                    this.mGroups.Add(item);
                    // Deprecated groups are greyed; they only appear when Show All is checked.
                    if (Query.ExtractBool(row, "Deprecated", false))
                        item.ForeColor = System.Drawing.Color.Gray;

                    lastKey = pkGroup;
                }
            }
            // Reapplying the current search text keeps the user's filter after each reload.
            DoSearch(this.t_Search, this.t_Search.Text);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefEmpGroups));
            this.lv_Groups = new System.Windows.Forms.ListView();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_Category = new System.Windows.Forms.ColumnHeader();
            this.ch_Comments = new System.Windows.Forms.ColumnHeader();
            this.b_New = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Delete = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.t_Search = new System.Windows.Forms.TextBox();
            this.b_CreateFromCSV = new System.Windows.Forms.Button();
            this.c_ShowAll = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lv_Groups
            // 
            resources.ApplyResources(this.lv_Groups, "lv_Groups");
            this.lv_Groups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Category,
            this.ch_Comments});
            this.lv_Groups.FullRowSelect = true;
            this.lv_Groups.MultiSelect = false;
            this.lv_Groups.Name = "lv_Groups";
            this.lv_Groups.UseCompatibleStateImageBehavior = false;
            this.lv_Groups.View = System.Windows.Forms.View.Details;
            this.lv_Groups.DoubleClick += new System.EventHandler(this.lv_Groups_DoubleClick);
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // ch_Category
            // 
            resources.ApplyResources(this.ch_Category, "ch_Category");
            // 
            // ch_Comments
            // 
            resources.ApplyResources(this.ch_Comments, "ch_Comments");
            // 
            // b_New
            // 
            resources.ApplyResources(this.b_New, "b_New");
            this.b_New.Name = "b_New";
            this.b_New.Click += new System.EventHandler(this.b_New_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // b_Delete
            // 
            resources.ApplyResources(this.b_Delete, "b_Delete");
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_Search
            // 
            resources.ApplyResources(this.t_Search, "t_Search");
            this.t_Search.Name = "t_Search";
            // 
            // b_CreateFromCSV
            // 
            resources.ApplyResources(this.b_CreateFromCSV, "b_CreateFromCSV");
            this.b_CreateFromCSV.Name = "b_CreateFromCSV";
            this.b_CreateFromCSV.Click += new System.EventHandler(this.b_CreateFromCSV_Click);
            // 
            // c_ShowAll
            // 
            resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
            this.c_ShowAll.Name = "c_ShowAll";
            this.c_ShowAll.UseVisualStyleBackColor = true;
            this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
            // 
            // DefEmpGroups
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.c_ShowAll);
            this.Controls.Add(this.b_CreateFromCSV);
            this.Controls.Add(this.t_Search);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_New);
            this.Controls.Add(this.lv_Groups);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefEmpGroups";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private void lv_Groups_DoubleClick(object sender, System.EventArgs e)
        {
            this.DoEdit();
        }

        private void b_New_Click(object sender, System.EventArgs e)
        {
            // A null key opens the dialog for a new group.
            EditEmpGroup newGroup = new EditEmpGroup(mConnMgr, null);
            if (newGroup.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                this.LoadData();
        }
        protected void DoEdit()
        {
            // MultiSelect is off, so the first selected item is the only one.
            if (lv_Groups.SelectedItems.Count == 0)
                return;
            PKListItem item = (PKListItem)lv_Groups.SelectedItems[0];

            EditEmpGroup editGroup = new EditEmpGroup(mConnMgr, item.Key);
            if (editGroup.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                LoadData();
        }

        private void b_Edit_Click(object sender, System.EventArgs e)
        {
            DoEdit();
        }

        private void b_Delete_Click(object sender, EventArgs e)
        {
            if (lv_Groups.SelectedItems.Count == 0)
                return;
            PKListItem item = (PKListItem)lv_Groups.SelectedItems[0];

            // Deleting needs the eDeleteGroup flag for this particular group; without it an error
            // box appears and nothing is deleted.
            if ((Groups.GetPerms(mConnMgr, item.Key) & Groups.EPermFlags.eDeleteGroup) == 0)
            {
                MessageBox.Show(this, GroupsLocalization.s_DelGroupConf,
                    GroupsLocalization.s_DelGroupTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (MessageBox.Show(this, GroupsLocalization.s_DelGroupConf, GroupsLocalization.s_DelGroupTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            // The group row is deleted first, then its permission, membership and hrgroups rows,
            // all keyed by the same group key. One NonQuery is reset and reused for every
            // statement and closed at the end.
            string cmdText = "DELETE FROM empgroups WHERE " + PrimaryKey.WhereClause;
            NonQuery nQuery = new NonQuery(mConnMgr, cmdText);
            item.Key.AddWhereParms(nQuery);
            nQuery.Run();

            cmdText = "DELETE FROM empgroupperms WHERE FK_Groups=@FK_Groups";
            nQuery.Reset(cmdText);
            item.Key.AddWhereParms(nQuery, "@FK_Groups");
            nQuery.Exec();

            cmdText = "DELETE FROM empgroupmems WHERE FK_Groups=@FK_Groups";
            nQuery.Reset(cmdText);
            item.Key.AddWhereParms(nQuery, "@FK_Groups");
            nQuery.Exec();

            cmdText = "DELETE FROM hrgroups WHERE FK_Groups=@FK_Groups";
            nQuery.Reset(cmdText);
            item.Key.AddWhereParms(nQuery, "@FK_Groups");
            nQuery.Exec();

            nQuery.Close();

            LoadData();
        }

        private void RecreateGroupMembers()
        {
            // Reads the file from the working directory. Each line must hold two tab-separated
            // values, a PK_Index and an employee key, which are inserted as members of one fixed
            // group key.
            FileInfo fi = new FileInfo("empgroupmems.txt");
            StreamReader sr = fi.OpenText();

            string cmdText = "INSERT INTO empgroupmems SET PK_Index=@PK_Index, FK_Groups=@FK_Groups, FK_Employees=@FK_Employees";
            NonQuery nQuery = new NonQuery(mConnMgr, cmdText);
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                char [] dlms = { '\t' };

                // Spaces are removed before splitting, so "12 \t 34" yields "12" and "34".
                string [] fields = line.Replace(" ", "").Split(dlms);

                // Reading stops at the first line that does not split into exactly two fields.
                if (fields.Length != 2)
                    return;

                nQuery.Reset(cmdText);
                nQuery.AddInputParameter("@FK_Groups", 66);
                nQuery.AddInputParameter("@PK_Index", fields[0]);
                nQuery.AddInputParameter("@FK_Employees", fields[1]);
                nQuery.Run((PrimaryKey)null);
            }
            nQuery.Close();
            sr.Close();
        }

        private void b_CreateFromCSV_Click(object sender, EventArgs e)
        {
            // The import dialog does its own work; this form only reloads when it returns OK.
            CreateFromCSV win = new CreateFromCSV(mConnMgr);
            if (win.ShowDialog(this) == DialogResult.OK)
                this.LoadData();
        }

        private void c_ShowAll_CheckedChanged(object sender, EventArgs e)
        {
            // The deprecated filter is part of the SQL, so toggling Show All requires a new query,
            // not just a search.
            this.LoadData();
        }
    }
}
