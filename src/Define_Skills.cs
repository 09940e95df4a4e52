/*
 * Maintains the skilltypes table in a dialog. Rows load into SkillListViewItem objects that hold
 * pending new, renamed and delete states. A text box mirrors the selected row and supplies the
 * text for Add, and Save writes every change in one pass. Deleting a saved type also removes each
 * skills row that refers to it and writes a history entry for that row's employee, and the user is
 * asked to confirm when such rows exist.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	public class Define_Skills : System.Windows.Forms.Form
	{
		/// <summary>
		/// Row for one skill type plus its pending state: black saved, blue new, dark blue renamed,
		/// red marked for delete. A null key marks an item not yet in the database.
		/// </summary>
		protected class SkillListViewItem : System.Windows.Forms.ListViewItem
		{
			private PrimaryKey     mKey;
			private bool            mDelete = false;
			private bool            mUpdate = false;

			public SkillListViewItem(DataRow inRow) : base(inRow["Descr"] as string)
			{
				mKey = new PrimaryKey(inRow);
				ForeColor = Color.Black;
			}

			public SkillListViewItem(string inDescr) : base(inDescr)
			{
				mKey = null;
				ForeColor = Color.Blue;
			}

			public PrimaryKey Key
			{
				get { return mKey; }
			}

			public string Descr
			{
				get {return Text;}
				// Renaming marks the item for UPDATE. For a new item this is ignored because Save
				// checks New first.
				set {Text = value; mUpdate = true; ForeColor = Color.DarkBlue;}
			}

			public bool New
			{
				get { return mKey == null; }
			}

			public bool Update
			{
				get { return mUpdate; }
				set { mUpdate = value; }
			}

			public bool Delete
			{
				get { return mDelete; }
				// Unmarking resets to black. Invalidate requires the item to belong to a ListView.
				set { mDelete = value; ForeColor = mDelete ? Color.Red : Color.Black; ListView.Invalidate(); }
			}
		};
        private ConnMgr                   mConnMgr;
        private System.Windows.Forms.ListView lv_Items;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.TextBox tb_Descr;
        private System.Windows.Forms.Button b_Add;
        private System.Windows.Forms.Button b_Delete;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Define_Skills(ConnMgr inConnMgr)
		{
			InitializeComponent();
            mConnMgr = inConnMgr;
            LoadSkillTypes();     // add data to controlls
        }

        /// <summary>
        /// SELECT * must return Descr and whatever fields PrimaryKey reads from a row.
        /// </summary>
        protected void LoadSkillTypes()
        {
            string     sql = "SELECT * from skilltypes";
            Query      qd = new Query(mConnMgr, sql, "skilltypes", false);    // don't automatically submit changes made to the dataset... we will do that when the user clicks save.
            DataTable  dt = qd.Run();
            qd.Close();

            foreach (DataRow dr in dt.Rows)
            {
                ListViewItem     item = new SkillListViewItem(dr);

                lv_Items.Items.Add(item);
            }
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_Skills));
            this.lv_Items = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.tb_Descr = new System.Windows.Forms.TextBox();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Delete = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_Items
            // 
            resources.ApplyResources(this.lv_Items, "lv_Items");
            this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lv_Items.FullRowSelect = true;
            this.lv_Items.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lv_Items.LabelEdit = true;
            this.lv_Items.MultiSelect = false;
            this.lv_Items.Name = "lv_Items";
            this.lv_Items.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lv_Items.UseCompatibleStateImageBehavior = false;
            this.lv_Items.View = System.Windows.Forms.View.Details;
            this.lv_Items.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lv_Items_AfterLabelEdit);
            this.lv_Items.SelectedIndexChanged += new System.EventHandler(this.lv_Items_SelectedIndexChanged);
            this.lv_Items.DoubleClick += new System.EventHandler(this.lv_Items_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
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
            // tb_Descr
            // 
            resources.ApplyResources(this.tb_Descr, "tb_Descr");
            this.tb_Descr.Name = "tb_Descr";
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Delete
            // 
            resources.ApplyResources(this.b_Delete, "b_Delete");
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // Define_Skills
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.tb_Descr);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.lv_Items);
            this.Name = "Define_Skills";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// Needs both a non-empty text box and a selection. For a saved type it counts the skills
        /// rows using it and asks for confirmation before marking, and answering No leaves the mark
        /// as it was. The question is asked on every toggle, including unmarking.
        /// </summary>
        private void b_Delete_Click(object sender, System.EventArgs e)
        {
            if (tb_Descr.Text.Length == 0)
                return;

            if (lv_Items.SelectedItems.Count == 0)
                return;

            PrimaryKey  itemKey = (lv_Items.SelectedItems[0] as SkillListViewItem).Key;

            if (itemKey != null)
            {   // see if any employees have this skill
                string      sql = "SELECT PK_Index FROM skills WHERE FK_SkillTypes=@FK_SkillTypes";
                Query       qs = new Query(mConnMgr, sql, "skills", false);

                qs.AddInputParameter("@FK_SkillTypes", itemKey.Index);
                DataTable   dt = qs.Run();

                qs.Close();
                if (dt.Rows.Count > 0)
                {
                    DialogResult response;

                    response = MessageBox.Show(this, "There are " + dt.Rows.Count.ToString() + " people registered with this skill.  Deleting the skill type will remove that information from those records.  Are you sure you want to delete this skill?", "Delete Skill", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (response == DialogResult.No)
                        return;
                }
            }
            SkillListViewItem      item = lv_Items.SelectedItems[0] as SkillListViewItem;

            item.Delete = !item.Delete;
        }

        private void b_Update_Click(object sender, System.EventArgs e)
        {
            if (tb_Descr.Text.Length == 0)
                return;
            if (lv_Items.SelectedItems.Count == 0)
                return;

            (lv_Items.SelectedItems[0] as SkillListViewItem).Descr = tb_Descr.Text;
        }

        /// <summary>
        /// Adds an unsaved item from the text box, ignoring empty text. Existing descriptions are
        /// not checked for duplicates.
        /// </summary>
        private void b_Add_Click(object sender, System.EventArgs e)
        {
            if (tb_Descr.Text.Length == 0)
                return;

            ListViewItem      item = new SkillListViewItem(tb_Descr.Text);

			lv_Items.Items.Add(item);
        }

        /// <summary>
        /// Processes items in list order. Delete is tested before New and Update, so a marked item
        /// is never inserted or updated. An exception stops the loop with earlier statements
        /// already applied and the form left open.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            try
            {
                foreach (SkillListViewItem item in lv_Items.Items)
                {
                    if (item.Delete)
                    {
                        if (!item.New)
                        {   // Remove this skill from all people that have it.
                            // Each skills row is deleted on its own so a history entry can be
                            // written for its employee. The type itself is deleted only after all
                            // its skills rows are gone.
                            string      sql = "SELECT PK_Index, FK_Employees FROM skills WHERE FK_SkillTypes=@FK_SkillTypes";
                            Query       qs = new Query(mConnMgr, sql, "skills", false);

                            qs.AddInputParameter("@FK_SkillTypes", item.Key.Index);
                            DataTable   dt = qs.Run();

                            qs.Close();
                            foreach (DataRow dr in dt.Rows)
                            {
                                sql = "DELETE FROM skills WHERE " + PrimaryKey.WhereClause;
                                NonQuery    cmd = new NonQuery(mConnMgr, sql);
                                PrimaryKey  itemKey = new PrimaryKey(dr);

                                itemKey.AddWhereParms(cmd);
                                cmd.Run();

                                Employee.AddHistoryEntry(new PrimaryKey(dr, "FK_Employees"), mConnMgr, Employee.EEvents.eOther, "Deleted skill - " + item.Descr, "Skill Type removed from database");
                            }

                            sql = "DELETE FROM skilltypes WHERE " + PrimaryKey.WhereClause;
                            NonQuery    cmd2 = new NonQuery(mConnMgr, sql);
                            item.Key.AddWhereParms(cmd2);
                            cmd2.Run();
                        }
                    }
                    else if (item.New)
                    {
                        // A new type is inserted with only its description plus the
                        // PrimaryKey.SetMod assignments.
                        string      sql = "INSERT skilltypes SET Descr=@Descr, " + PrimaryKey.SetMod;
                        NonQuery    cmd = new NonQuery(mConnMgr, sql);

                        cmd.AddInputParameter("@Descr", item.Descr);
                        cmd.Run();
                    }
                    else if (item.Update)
                    {
                        string      sql = "UPDATE skilltypes SET Descr=@Descr, " + PrimaryKey.SetMod + " WHERE " + PrimaryKey.WhereClause;
                        NonQuery    cmd = new NonQuery(mConnMgr, sql);

                        cmd.AddInputParameter("@Descr", item.Descr);
                        item.Key.AddWhereParms(cmd);
                        cmd.Run();
                    }
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception x)
            {
                MessageBox.Show(this, "An error occurred while saving the skill types.  Some changes may not have been saved.\n\n" + x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Copies the selected row's text into tb_Descr, or clears it when nothing is selected, so
        /// Delete does nothing until a row is selected again.
        /// </summary>
        private void lv_Items_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lv_Items.SelectedItems.Count > 0)
                tb_Descr.Text = lv_Items.SelectedItems[0].Text;
            else
                tb_Descr.Text = "";
        }

        /// <summary>
        /// Starts in-place editing of the selected row; the finished edit arrives in
        /// lv_Items_AfterLabelEdit.
        /// </summary>
        private void lv_Items_DoubleClick(object sender, System.EventArgs e)
        {
            lv_Items.SelectedItems[0].BeginEdit();
        }

        private void lv_Items_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
        {
            // Label is null when the edit is cancelled. Otherwise Descr stores the text and marks
            // the item for UPDATE.
            if (e.Label != null)
                (lv_Items.Items[e.Item] as SkillListViewItem).Descr = e.Label;
        }
    }
}
