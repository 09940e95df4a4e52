/*
 * Lists every test definition row by name in a single-column list, greys out rows flagged as
 * deprecated, and opens EditTestDefs to add or change one. Add passes a null key, so the editor
 * starts blank. Edit and double-click pass the selected row's key. When the editor returns OK, the
 * list is reloaded from the table so it shows what was saved. A Cancel result leaves the list as
 * it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    public class Define_TestDefs : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr;
        private IContainer components;
        private ListView lv_TestDefs;
        private ColumnHeader columnHeader1;
        private Button b_Add;
        private Button b_Edit;
        private Button b_Close;

        public Define_TestDefs(ConnMgr inConnMgr)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            LoadData();
        }

        private void LoadData()
        {
            string query = "SELECT PK_Index, Name, Deprecated FROM testtypesdef ORDER BY Name";
            Query q = new Query(mConnMgr, query, "testtypesdef", false);
            DataTable allDefs = q.Run();
            q.Close();
            // Clearing first keeps a reload from duplicating items; rows are added in the query's
            // name order.
            lv_TestDefs.Items.Clear();
            foreach (DataRow dr in allDefs.Rows) {
                PKListItem lvItem = new PKListItem(dr, dr["Name"] as string);
                lv_TestDefs.Items.Add(lvItem);
                if (Query.ExtractBool(dr, "Deprecated", false))
                    lvItem.ForeColor = Color.DarkGray;
            }
        }

        private void lv_TestDefs_DoubleClick(object sender, EventArgs e)
        {
            DoEdit();
        }

        private void b_Add_Click(object sender, EventArgs e)
        {
            EditTestDefs etd = new EditTestDefs(mConnMgr, null);
            if (etd.ShowDialog(this) == DialogResult.OK)
                LoadData();
        }

        private void b_Edit_Click(object sender, EventArgs e)
        {
            DoEdit();
        }

        private void DoEdit()
        {
            // With MultiSelect off, at most one item can be selected, and an empty selection makes
            // both Edit and double-click do nothing.
            if (lv_TestDefs.SelectedItems.Count == 0) return;
            PKListItem lvItem = (PKListItem)lv_TestDefs.SelectedItems[0];
            EditTestDefs etd = new EditTestDefs(mConnMgr, lvItem.Key);
            if (etd.ShowDialog(this) == DialogResult.OK)
                LoadData();
        }

        #region Dispose/InitializeComponent
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Define_TestDefs));
            lv_TestDefs = new ListView();
            columnHeader1 = new ColumnHeader();
            b_Add = new Button();
            b_Edit = new Button();
            b_Close = new Button();
            SuspendLayout();
            // 
            // lv_TestDefs
            // 
            resources.ApplyResources(lv_TestDefs, "lv_TestDefs");
            lv_TestDefs.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
            lv_TestDefs.FullRowSelect = true;
            lv_TestDefs.MultiSelect = false;
            lv_TestDefs.Name = "lv_TestDefs";
            lv_TestDefs.UseCompatibleStateImageBehavior = false;
            lv_TestDefs.View = View.Details;
            lv_TestDefs.DoubleClick += new EventHandler(lv_TestDefs_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // b_Add
            // 
            resources.ApplyResources(b_Add, "b_Add");
            b_Add.Name = "b_Add";
            b_Add.UseVisualStyleBackColor = true;
            b_Add.Click += new EventHandler(b_Add_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(b_Edit, "b_Edit");
            b_Edit.Name = "b_Edit";
            b_Edit.UseVisualStyleBackColor = true;
            b_Edit.Click += new EventHandler(b_Edit_Click);
            // 
            // b_Close
            // 
            resources.ApplyResources(b_Close, "b_Close");
            b_Close.DialogResult = DialogResult.Cancel;
            b_Close.Name = "b_Close";
            b_Close.UseVisualStyleBackColor = true;
            // 
            // Define_TestDefs
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = b_Close;
            Controls.Add(b_Close);
            Controls.Add(b_Edit);
            Controls.Add(b_Add);
            Controls.Add(lv_TestDefs);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Define_TestDefs";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }

        #endregion
    }
}
