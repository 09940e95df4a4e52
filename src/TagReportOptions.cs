/*
 * Options dialog for the equipment tag report. It loads equipment that is not deprecated and has
 * PrintTag above zero into a checked list. The user picks all tags or only the checked ones, a
 * color and a number of copies. OK passes these choices to Equipment.TagsReport without closing
 * the dialog; only Cancel closes it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;

namespace HQ
{
	public class TagReportOptions : System.Windows.Forms.Form
	{
        private ConnMgr               mConnMgr;
        private System.Windows.Forms.ComboBox cb_TagColors;
		private System.Windows.Forms.RadioButton rb_AllTags;
		private System.Windows.Forms.RadioButton rb_SelectedTags;
		private System.Windows.Forms.Button b_OK;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.CheckedListBox lb_Tags;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_Copies;
        private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        public TagReportOptions(ConnMgr inConnMgr)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            mConnMgr = inConnMgr;
            LoadData();
            // Selects the first of the three designer color items, so SelectedIndex is never -1
            // when OK passes it on.
            cb_TagColors.SelectedIndex = 0;
        }
        protected void LoadData()
        {
            string t_sql     = "SELECT PK_Index,Descr FROM equipment WHERE Deprecated=0 AND PrintTag>0 ORDER BY Descr";
            Query  t_query = new Query(mConnMgr, t_sql, "equipment", false);
            DataTable t_table = t_query.Run();
            t_query.Close();
            // Each PKListItem is built from its row and shows Descr. b_OK_Click later reads its
            // Key.
            foreach (DataRow t_row in t_table.Rows)
            {
                PKListItem t_item = new PKListItem(t_row, t_row["Descr"] as string);
                lb_Tags.Items.Add(t_item);
            }
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagReportOptions));
            this.cb_TagColors = new System.Windows.Forms.ComboBox();
            this.rb_AllTags = new System.Windows.Forms.RadioButton();
            this.rb_SelectedTags = new System.Windows.Forms.RadioButton();
            this.lb_Tags = new System.Windows.Forms.CheckedListBox();
            this.b_OK = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.t_Copies = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cb_TagColors
            // 
            resources.ApplyResources(this.cb_TagColors, "cb_TagColors");
            this.cb_TagColors.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_TagColors.Items.AddRange(new object[] {
            resources.GetString("cb_TagColors.Items"),
            resources.GetString("cb_TagColors.Items1"),
            resources.GetString("cb_TagColors.Items2")});
            this.cb_TagColors.Name = "cb_TagColors";
            // 
            // rb_AllTags
            // 
            resources.ApplyResources(this.rb_AllTags, "rb_AllTags");
            this.rb_AllTags.Checked = true;
            this.rb_AllTags.Name = "rb_AllTags";
            this.rb_AllTags.TabStop = true;
            this.rb_AllTags.CheckedChanged += new System.EventHandler(this.rb_AllTags_CheckedChanged);
            // 
            // rb_SelectedTags
            // 
            resources.ApplyResources(this.rb_SelectedTags, "rb_SelectedTags");
            this.rb_SelectedTags.Name = "rb_SelectedTags";
            this.rb_SelectedTags.CheckedChanged += new System.EventHandler(this.rb_SelectedTags_CheckedChanged);
            // 
            // lb_Tags
            // 
            resources.ApplyResources(this.lb_Tags, "lb_Tags");
            this.lb_Tags.CheckOnClick = true;
            this.lb_Tags.Name = "lb_Tags";
            this.lb_Tags.ThreeDCheckBoxes = true;
            // 
            // b_OK
            // 
            resources.ApplyResources(this.b_OK, "b_OK");
            this.b_OK.Name = "b_OK";
            this.b_OK.Click += new System.EventHandler(this.b_OK_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_Copies
            // 
            resources.ApplyResources(this.t_Copies, "t_Copies");
            this.t_Copies.Name = "t_Copies";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // TagReportOptions
            // 
            this.AcceptButton = this.b_OK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.t_Copies);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.lb_Tags);
            this.Controls.Add(this.rb_SelectedTags);
            this.Controls.Add(this.rb_AllTags);
            this.Controls.Add(this.cb_TagColors);
            this.Name = "TagReportOptions";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void b_OK_Click(object sender, System.EventArgs e)
        {
            // A null list stands for all tags. It stays null unless "selected tags" is chosen.
            ArrayList t_tagsToPrint = null;
            if (rb_SelectedTags.Checked)
            {
                t_tagsToPrint = new ArrayList(lb_Tags.CheckedItems.Count);
                // Only checked entries are collected. With none checked, an empty list is passed
                // rather than null.
                foreach (PKListItem t_item in lb_Tags.CheckedItems)
                {
                    t_tagsToPrint.Add(t_item.Key);
                }
            }
            // The copies box must hold text int.Parse accepts.
            Equipment.TagsReport(mConnMgr, cb_TagColors.SelectedIndex, t_tagsToPrint, int.Parse(t_Copies.Text));
        }

        private void rb_AllTags_CheckedChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// The tag list can only be used while "selected tags" is the chosen mode.
        /// </summary>
        private void rb_SelectedTags_CheckedChanged(object sender, System.EventArgs e)
        {
            lb_Tags.Enabled = rb_SelectedTags.Checked;
        }
    }
}
