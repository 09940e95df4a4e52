/*
 * Runs a modal window that lists checklist items and opens an editor for them. LoadData queries
 * chk_items ordered by title, hides deprecated rows unless the show-all box is ticked, and fills
 * the list with PKListItem entries. Add and edit open EditCheckListItem, which writes to the
 * database itself. This form then patches its list from the dialog's Key and Title rather than
 * reloading it, and Save only closes with OK.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

namespace HQ
{
    public class DefineCheckList : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;

		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.ListView lv_Items;
		private System.Windows.Forms.ColumnHeader ch_Title;
		private System.Windows.Forms.Button b_AddItem;
		private System.Windows.Forms.Button b_EditItem;
		private System.Windows.Forms.CheckBox c_ShowAll;
		private System.ComponentModel.Container components = null;

		public DefineCheckList(ConnMgr inConnMgr)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;

			LoadData();
		}

		protected void LoadData()
		{
			// Clearing first means a show-all toggle replaces the rows instead of appending a
			// second copy.
			lv_Items.Items.Clear();

			string SQL = "SELECT " + PrimaryKey.KeyFields + ", Title, Deprecated FROM chk_items";
			if (!c_ShowAll.Checked)
			{
				// The filter is appended before ORDER BY so the clauses stay in valid SQL order.
				SQL += " WHERE Deprecated=0";
			}
			SQL += " ORDER BY Title";

			Query q = new Query( mConnMgr, SQL, "chk_items", false);
			DataTable t = q.Run();
			q.Close();

			foreach (DataRow r in t.Rows)
			{
				PKListItem li = new PKListItem(r, r["Title"] as string);
				lv_Items.Items.Add(li);

				// Deprecated rows reach the list only when c_ShowAll is checked, since otherwise
				// the query excludes them; here they are drawn dark grey.
				if (Query.ExtractBool(r, "Deprecated", false))
				{
					li.ForeColor = Color.DarkGray;
				}
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineCheckList));
			this.b_Save = new System.Windows.Forms.Button();
			this.lv_Items = new System.Windows.Forms.ListView();
			this.ch_Title = new System.Windows.Forms.ColumnHeader();
			this.b_AddItem = new System.Windows.Forms.Button();
			this.b_EditItem = new System.Windows.Forms.Button();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items, "lv_Items");
			this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Title});
			this.lv_Items.FullRowSelect = true;
			this.lv_Items.Name = "lv_Items";
			this.lv_Items.UseCompatibleStateImageBehavior = false;
			this.lv_Items.View = System.Windows.Forms.View.Details;
			this.lv_Items.DoubleClick += new System.EventHandler(this.lv_Items_DoubleClick);
			// 
			// ch_Title
			// 
			resources.ApplyResources(this.ch_Title, "ch_Title");
			// 
			// b_AddItem
			// 
			resources.ApplyResources(this.b_AddItem, "b_AddItem");
			this.b_AddItem.Name = "b_AddItem";
			this.b_AddItem.Click += new System.EventHandler(this.b_AddItem_Click);
			// 
			// b_EditItem
			// 
			resources.ApplyResources(this.b_EditItem, "b_EditItem");
			this.b_EditItem.Name = "b_EditItem";
			this.b_EditItem.Click += new System.EventHandler(this.b_EditItem_Click);
			// 
			// c_ShowAll
			// 
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// DefineCheckList
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.c_ShowAll);
			this.Controls.Add(this.b_EditItem);
			this.Controls.Add(this.b_AddItem);
			this.Controls.Add(this.lv_Items);
			this.Controls.Add(this.b_Save);
			this.Name = "DefineCheckList";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void b_AddItem_Click(object sender, System.EventArgs e)
		{
			EditCheckListItem dlg = new EditCheckListItem( mConnMgr, null );
			if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
			{
				return ;
			}

			// The new entry goes at the end, not in title order, and is never greyed; order and
			// colour are corrected only when LoadData runs again.
			PKListItem li = new PKListItem( dlg.Key, dlg.Title );
			lv_Items.Items.Add( li );
		}

		protected void DoEdit()
		{
			// With no selection, both the Edit button and a double-click do nothing.
			if (lv_Items.SelectedItems.Count == 0)
			{
				return ;
			}

			PKListItem li = lv_Items.SelectedItems[ 0 ] as PKListItem;
			EditCheckListItem dlg = new EditCheckListItem( mConnMgr, li.Key );
			if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
			{
				return ;
			}

			// Only the text is refreshed; a change to Deprecated shows in the list's colour only
			// after a reload.
			li.Text = dlg.Title;
		}

		private void b_EditItem_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void lv_Items_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void c_ShowAll_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadData();
		}
	}
}
