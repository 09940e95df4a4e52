/*
 * A window that lists NAICS groups, meaning naics rows queried with IsGroup true. Each row shows
 * the group name and the titles of its members joined by commas. Add and Edit open EditNAICSGroup.
 * On OK the list row is built or changed from the dialog's GroupName, GroupKey and Codes without
 * querying again. The Edit button and double-click both go through DoEdit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Contracts
{
	public class DefineNAICSGroups : Form
	{
		private ConnMgr mConnMgr;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lv_Groups;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_Codes;
		private System.Windows.Forms.Button b_AddGroup;
		private System.Windows.Forms.Button b_EditGroup;
		public DefineNAICSGroups(ConnMgr inConnMgr)
		{
			this.InitializeComponent();
			new StringSorter(this.lv_Groups, 0, true);
			this.mConnMgr = inConnMgr;
			this.LoadData();
		}
		private void LoadData()
		{
			string sqlStr = "SELECT * FROM naics WHERE IsGroup=@IsGroup";
			Query sqlQuery = new Query(mConnMgr, sqlStr, "naics", false);
			sqlQuery.AddInputParameter("@ISGroup", true);
			DataTable sqlData = sqlQuery.Run();
			sqlQuery.Close();
			foreach (DataRow row in sqlData.Rows)
			{
				// Members are the ca_naics links owned by the group's own row with owner type
				// eNAICS. This costs one extra query per group.
				PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
				List<NAICS> naicsItems = NAICS.Load(this.mConnMgr, PrimaryKey.EOwner.eNAICS, key);
				string naicsStr = NAICS.CodeString(naicsItems);
				string[] items = new string[2];
				items[0] = (row["Name"] as string);
				items[1] = naicsStr;
				// Data keeps the member list. Column 1 shows CodeString, the titles of non-deleted
				// members joined by ", ".
				PKListItem<List<NAICS>> item = new PKListItem<List<NAICS>>(key, items);
				item.Data = naicsItems;
				this.lv_Groups.Items.Add(item);
			}
		}
		private void b_AddGroup_Click(object sender, EventArgs e)
		{
			EditNAICSGroup form = new EditNAICSGroup(this.mConnMgr, null);
			// Cancel leaves the list unchanged.
			if (form.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			PrimaryKey key = form.GroupKey;
			List<NAICS> list = form.Codes;
			string codeString = NAICS.CodeString(list);
			string[] items = new string[2];
			items[0] = form.GroupName;
			items[1] = codeString;
			PKListItem<List<NAICS>> item = new PKListItem<List<NAICS>>(key, items);
			item.Data = list;
			this.lv_Groups.Items.Add(item);
		}
		private void b_EditGroup_Click(object sender, EventArgs e)
		{
			this.DoEdit();
		}
		private void lv_Groups_DoubleClick(object sender, EventArgs e)
		{
			this.DoEdit();
		}
		private void DoEdit()
		{
			// Nothing happens when no row is selected. Only the first selected row is edited.
			if (this.lv_Groups.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<List<NAICS>> item = this.lv_Groups.SelectedItems[0] as PKListItem<List<NAICS>>;
			EditNAICSGroup form = new EditNAICSGroup(this.mConnMgr, item.Key);
			if (form.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			// The existing row is updated in place, so its key and position are kept.
			item.Text = form.GroupName;
			item.Data = form.Codes;
			item.SubItems[1].Text = NAICS.CodeString(item.Data);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.Contracts.DefineNAICSGroups));
			this.lv_Groups = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Codes = new System.Windows.Forms.ColumnHeader();
			this.b_AddGroup = new System.Windows.Forms.Button();
			this.b_EditGroup = new System.Windows.Forms.Button();
			base.SuspendLayout();
			// 
			// lv_Groups
			// 
			resources.ApplyResources(this.lv_Groups, "lv_Groups");
			this.lv_Groups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[2]
			{
				this.ch_Name,
				this.ch_Codes
			});
			this.lv_Groups.FullRowSelect = true;
			this.lv_Groups.Name = "lv_Groups";
			this.lv_Groups.UseCompatibleStateImageBehavior = false;
			this.lv_Groups.View = System.Windows.Forms.View.Details;
			this.lv_Groups.DoubleClick += new System.EventHandler(this.lv_Groups_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_Codes
			// 
			resources.ApplyResources(this.ch_Codes, "ch_Codes");
			// 
			// b_AddGroup
			// 
			resources.ApplyResources(this.b_AddGroup, "b_AddGroup");
			this.b_AddGroup.Name = "b_AddGroup";
			this.b_AddGroup.UseVisualStyleBackColor = true;
			this.b_AddGroup.Click += new System.EventHandler(this.b_AddGroup_Click);
			// 
			// b_EditGroup
			// 
			resources.ApplyResources(this.b_EditGroup, "b_EditGroup");
			this.b_EditGroup.Name = "b_EditGroup";
			this.b_EditGroup.UseVisualStyleBackColor = true;
			this.b_EditGroup.Click += new System.EventHandler(this.b_EditGroup_Click);
			// 
			// DefineNAICSGroups
			// 
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.b_EditGroup);
			base.Controls.Add(this.b_AddGroup);
			base.Controls.Add(this.lv_Groups);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "DefineNAICSGroups";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.ResumeLayout(false);
		}
	}
}
