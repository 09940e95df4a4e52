/*
 * Shows one row per non-deprecated equipment item of a chosen division and lets the user write
 * edited counts back to the database. The constructor fills the division combo box with the active
 * divisions the current user can access, preselects the connection's current division, then loads
 * the rows for it. Reconciling calls Save on every row control in the panel. Changing the division
 * asks whether to reconcile first, because reloading discards the rows and their edits. The
 * mLoading flag suppresses that prompt while the combo box is filled in code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	public class Inventory : Form
	{
		private ConnMgr mConnMgr;

		/// <summary>
		/// Set only while LoadDivisions picks the initial selection, so the SelectedIndexChanged
		/// handler neither prompts nor reloads during setup.
		/// </summary>
		private bool mLoading;

		private IContainer components;

		private ToolStripContainer toolStripContainer1;

		private Label label1;

		private Panel p_Items;

		private Label label5;

		private Label label4;

		private Label label3;

		private Label label2;

		private Button b_Cancel;

		private Button b_Reconcile;

		private ComboBox cb_Division;

		public Inventory(ConnMgr inConnMgr)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			LoadDivisions();
			LoadData();
		}

		private void LoadDivisions()
		{
			List<PrimaryKey> allDivisions = mConnMgr.GetAllDivisionsForCurrentUser();
			// With no divisions the combo box stays empty, and LoadData then returns with an empty
			// panel because SelectedIndex is -1.
			if (allDivisions == null || allDivisions.Count == 0)
			{
				return;
			}
			string commandText = "SELECT PK_Index, Name FROM divisions WHERE " + PrimaryKey.BuildList("PK_Index", allDivisions) + "   AND Active=@Active ORDER BY Name";
			Query query = new Query(mConnMgr, commandText, "divisions");
			query.AddInputParameter("@Active", inValue: true);
			DataTable dataTable = query.Run();
			query.Close();
			// Falls back to the first division, index 0, when the current division is not in the
			// list.
			int index = 0;
			PrimaryKey key = mConnMgr.GetDivision();
			foreach (DataRow row in dataTable.Rows)
			{
				PKListItem pKListItem = new PKListItem(row, row["Name"] as string);
				cb_Division.Items.Add(pKListItem);
				if (pKListItem.Key == key)
				{
					index = cb_Division.Items.Count - 1;
				}
			}
			mLoading = true;
			cb_Division.SelectedIndex = index;
			mLoading = false;
		}

		public void LoadData()
		{
			p_Items.Controls.Clear();
			if (cb_Division.SelectedIndex < 0)
			{
				return;
			}
			PrimaryKey key = ((PKListItem)cb_Division.SelectedItem).Key;
			string commandText = "SELECT * FROM equipment WHERE Deprecated=@Deprecated AND FK_Divisions=@FK_Division ORDER BY Descr";
			Query query = new Query(mConnMgr, commandText, "equipment");
			query.AddInputParameter("@Deprecated", inValue: false);
			query.AddInputParameter("@FK_Division", key);
			DataTable dataTable = query.Run();
			query.Close();
			// The row index drives the alternating background colour of each line item.
			int inIndex = 0;
			p_Items.SuspendLayout();
			foreach (DataRow row in dataTable.Rows)
			{
				PanelHelper.InsertNewControl(new InventoryLineItem(mConnMgr, row, inIndex++), p_Items);
			}
			p_Items.ResumeLayout();
		}

		private void b_Reconcile_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(this, "Are you sure that want to apply the new values?  This cannot be undone!", "Reconcile?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.No)
			{
				DoReconcile();
				base.DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void DoReconcile()
		{
			b_Reconcile.Enabled = false;
			b_Cancel.Enabled = false;
			// The foreach casts each panel control to InventoryLineItem, which matches what
			// LoadData adds.
			foreach (InventoryLineItem control in p_Items.Controls)
			{
				control.Save();
			}
			b_Reconcile.Enabled = true;
			b_Cancel.Enabled = true;
		}

		private void b_Cancel_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mLoading)
			{
				// Cancel, the default button, leaves the panel untouched. Yes saves the current
				// rows before reloading, and No reloads and drops their edits.
				DialogResult dialogResult = MessageBox.Show(this, "Do you want to reconcile the current division before changing to the new division?  If you change divisions before reconciling, any adjustments will be lost.", "Change Division?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
				if (dialogResult != DialogResult.Cancel)
				{
					if (dialogResult == DialogResult.Yes)
					{
						DoReconcile();
					}
					LoadData();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Inventory));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Reconcile = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.p_Items = new System.Windows.Forms.Panel();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			// 
			// toolStripContainer1.ContentPanel
			// 
			this.toolStripContainer1.ContentPanel.Controls.Add(this.cb_Division);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.b_Cancel);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.b_Reconcile);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.label5);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.label4);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.label3);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.label2);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.label1);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Items);
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			this.toolStripContainer1.Name = "toolStripContainer1";
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.FormattingEnabled = true;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// b_Reconcile
			// 
			resources.ApplyResources(this.b_Reconcile, "b_Reconcile");
			this.b_Reconcile.Name = "b_Reconcile";
			this.b_Reconcile.UseVisualStyleBackColor = true;
			this.b_Reconcile.Click += new System.EventHandler(this.b_Reconcile_Click);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// p_Items
			// 
			resources.ApplyResources(this.p_Items, "p_Items");
			this.p_Items.BackColor = System.Drawing.Color.White;
			this.p_Items.Name = "p_Items";
			// 
			// Inventory
			// 
			this.AcceptButton = this.b_Reconcile;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "Inventory";
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
