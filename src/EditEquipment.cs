/*
 * Shows a modal dialog for editing one proposal equipment entry in place. The constructor builds
 * the controls, fills the type combo with template rows from prop_equipment, then copies the
 * entry's fields into the controls while mLoading makes the type handler ignore the changes.
 * Picking a template type later overwrites the fields with that template's stored values. Save
 * parses every numeric box before writing anything back, so a parse failure leaves the entry
 * untouched; on success it marks the entry changed and closes with DialogResult.OK.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
#endregion

namespace HQ {
	public class EditEquipment : System.Windows.Forms.Form {
		protected ConnMgr mConnMgr;
		protected Proposal.CEquipment mEquipment;
        /// <summary>
        /// When false, the type list offers only templates whose CostAddWages is false and the wage
        /// controls stay disabled; when true, all templates are offered and the wage controls are
        /// enabled.
        /// </summary>
        protected bool mIsEmbedded;
		/// <summary>
		/// True while controls are filled from code, so cb_Type_SelectedIndexChanged ignores the
		/// selection changes this causes.
		/// </summary>
		protected bool mLoading;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.TextBox t_Cost;
		private System.Windows.Forms.TextBox t_Hours;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cb_Type;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cb_CostBasis;
		private System.Windows.Forms.ComboBox cb_Usage;
		private System.Windows.Forms.TextBox t_Quantity;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox c_Parttime;
		private System.Windows.Forms.TextBox t_MinBill;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.CheckBox c_AddWages;
		private System.Windows.Forms.TextBox t_WageHours;
		private System.Windows.Forms.Label label9;

		#region Constructors
		public EditEquipment(ConnMgr inConnMgr, Proposal.CEquipment inEquipment,
                             bool inIsEmbedded) {
			InitializeComponent();

			mConnMgr = inConnMgr;
			mEquipment = inEquipment;
            mIsEmbedded = inIsEmbedded;
			LoadTypes();
			SetupUI();
		}
		#endregion

		#region Implementation

		private void LoadTypes() {
            string cmd = "SELECT PK_Index, Type FROM prop_equipment" +
                         " WHERE FK_Proposals IS NULL AND FK_PropPersonnel IS NULL" +
                         " AND TypeKey IS NULL";
            if (!mIsEmbedded) {
                cmd += " AND CostAddWages=@CostAddWages";
            }

            Query query = new Query(mConnMgr, cmd, "prop_equipment", false);
            if (!mIsEmbedded) {
                query.AddInputParameter("@CostAddWages", false);
            }
			DataTable it = query.Run();
			query.Close();
            foreach (DataRow row in it.Rows) {
                PKListItem lvi = new PKListItem(row, row["Type"] as string);
                cb_Type.Items.Add(lvi);
            }
        }

		private void SetupUI() {
			mLoading = true;
			// Selecting the matching item raises SelectedIndexChanged, which returns early because
			// mLoading is set, so the entry's own values are not replaced by the template's.
			if (mEquipment.TypeKey != null) {
				foreach (PKListItem lvi in cb_Type.Items) {
					if (mEquipment.TypeKey == lvi.Key) {
                        cb_Type.SelectedItem = lvi;
						break;
					}
                }
            }

			// Runs after the lookup so the entry's stored Type text is what shows, even when no
			// template item matched.
			cb_Type.Text = mEquipment.Type;
			t_Comments.Text = mEquipment.Comments;
			t_Hours.Text = mEquipment.Hours.ToString("N2");
			t_Cost.Text = mEquipment.Cost.ToString("N2");
            c_AddWages.Checked = mEquipment.CostAddWages;
            t_WageHours.Text = mEquipment.WageHours.ToString("N2");
			t_Quantity.Text = mEquipment.Quantity.ToString();
			t_MinBill.Text = mEquipment.MinBillRate.ToString("N2");
			// The combo item order must match the enum values, since the enum is cast to an index
			// here and back again in b_Save_Click.
			cb_CostBasis.SelectedIndex = (int)mEquipment.CostBasis;
			cb_Usage.SelectedIndex = (int)mEquipment.Usage;
			c_Parttime.Checked = mEquipment.UsePartTime;
            // Setting Checked above may have fired c_AddWages_CheckedChanged and enabled
            // t_WageHours; these lines run after it so both controls end up enabled only when
            // embedded.
            c_AddWages.Enabled = mIsEmbedded;
            t_WageHours.Enabled = mIsEmbedded;
			mLoading = false;
		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e) {
			#region Validate Input
			// Every value is parsed once just to check it, so no field of mEquipment is written
			// unless all of them are valid; an empty minimum bill is allowed and saved as 0 below.
			try {
				decimal.Parse(t_Cost.Text);
				decimal.Parse(t_WageHours.Text);
				decimal.Parse(t_Hours.Text);
				decimal.Parse(t_Quantity.Text);
				if (t_MinBill.Text.Length > 0)
					decimal.Parse(t_MinBill.Text);
			}
			catch {
				MessageBox.Show(this,
                                HQ.Proposals.ProposalsLocalization.s_ParseError,
                                HQ.Proposals.ProposalsLocalization.s_Error);
				return;
            }
            #endregion

            mEquipment.LVIStatus = Proposal.ELVIStatus.eChanged;
			mEquipment.Type = cb_Type.Text;
			mEquipment.Comments = t_Comments.Text;
			mEquipment.Cost = decimal.Parse(t_Cost.Text);
            mEquipment.CostAddWages = c_AddWages.Checked;
            mEquipment.WageHours = decimal.Parse(t_WageHours.Text);
            mEquipment.CostBasis = (Proposal.CEquipment.ECostBasis)cb_CostBasis.SelectedIndex;
			mEquipment.Hours = decimal.Parse(t_Hours.Text);
			mEquipment.Quantity = decimal.Parse(t_Quantity.Text);
			mEquipment.Usage = (Proposal.CEquipment.UsageStyle)cb_Usage.SelectedIndex;
			mEquipment.UsePartTime = c_Parttime.Checked;
			if (t_MinBill.Text.Length == 0)
				mEquipment.MinBillRate = 0;
			else
				mEquipment.MinBillRate = decimal.Parse(t_MinBill.Text);
			// With no item selected, the entry keeps no link to a template.
			if (cb_Type.SelectedItem == null) {
				mEquipment.TypeKey = null;
			}
			else {
				mEquipment.TypeKey = ((PKListItem)cb_Type.SelectedItem).Key;
			}
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void cb_Type_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (mLoading) { return; }
			if (cb_Type.SelectedItem == null) { return; }
			PKListItem lvi = (PKListItem)cb_Type.SelectedItem;
			mLoading = true;
			// Loads the full template row by its primary key; Rows[0] is read directly, so the
			// selected template row has to exist.
			string cmd = "SELECT * FROM prop_equipment WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, cmd, "prop_equipment", false);
			lvi.Key.AddWhereParms(query);
			DataTable it = query.Run();
			query.Close();
            DataRow row = it.Rows[0];
			t_Comments.Text = row["Comments"] as string;
			// Numeric columns are read as float and the two enum columns as byte, so the column
			// types must fit these casts; cost and wage hours show two decimals, the others use
			// default formatting.
			t_Cost.Text = ((float)row["Cost"]).ToString("F2");
            c_AddWages.Checked = Query.ExtractBool(row, "CostAddWages", false);
            t_WageHours.Text = ((float)row["WageHours"]).ToString("F2");
			cb_CostBasis.SelectedIndex = (int)((byte)row["CostBasis"]);
			t_Hours.Text = ((float)row["Hours"]).ToString();
			t_Quantity.Text = ((float)row["Quantity"]).ToString();
			cb_Usage.SelectedIndex = (int)((byte)row["Usage"]);
			c_Parttime.Checked = Query.ExtractBool(row, "Parttime", false);
			t_MinBill.Text = ((float)row["MinBillRate"]).ToString();
			mLoading = false;
		}

        private void c_AddWages_CheckedChanged(object sender, System.EventArgs e) {
            t_WageHours.Enabled = c_AddWages.Checked;
        }

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Enter triggers Save through AcceptButton, and Escape or Cancel closes with
		/// DialogResult.Cancel; ControlBox is off, so the title bar offers no close button.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources
				= new System.ComponentModel.ComponentResourceManager(typeof(EditEquipment));
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.t_Cost = new System.Windows.Forms.TextBox();
			this.t_Hours = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_Type = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.cb_CostBasis = new System.Windows.Forms.ComboBox();
			this.cb_Usage = new System.Windows.Forms.ComboBox();
			this.t_Quantity = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.c_Parttime = new System.Windows.Forms.CheckBox();
			this.t_MinBill = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.c_AddWages = new System.Windows.Forms.CheckBox();
			this.t_WageHours = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// t_Cost
			// 
			resources.ApplyResources(this.t_Cost, "t_Cost");
			this.t_Cost.Name = "t_Cost";
			// 
			// t_Hours
			// 
			resources.ApplyResources(this.t_Hours, "t_Hours");
			this.t_Hours.Name = "t_Hours";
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
			// t_Comments
			// 
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_Type
			// 
			resources.ApplyResources(this.cb_Type, "cb_Type");
			this.cb_Type.FormattingEnabled = true;
			this.cb_Type.Name = "cb_Type";
			this.cb_Type.SelectedIndexChanged += new System.EventHandler(this.cb_Type_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// cb_CostBasis
			// 
			resources.ApplyResources(this.cb_CostBasis, "cb_CostBasis");
			this.cb_CostBasis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_CostBasis.FormattingEnabled = true;
			this.cb_CostBasis.Items.AddRange(new object[] {
				resources.GetString("cb_CostBasis.Items"),
				resources.GetString("cb_CostBasis.Items1"),
				resources.GetString("cb_CostBasis.Items2"),
				resources.GetString("cb_CostBasis.Items3"),
				resources.GetString("cb_CostBasis.Items4"),
				resources.GetString("cb_CostBasis.Items5")});
			this.cb_CostBasis.Name = "cb_CostBasis";
			// 
			// cb_Usage
			// 
			resources.ApplyResources(this.cb_Usage, "cb_Usage");
			this.cb_Usage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Usage.FormattingEnabled = true;
			this.cb_Usage.Items.AddRange(new object[] {
				resources.GetString("cb_Usage.Items"),
				resources.GetString("cb_Usage.Items1")});
			this.cb_Usage.Name = "cb_Usage";
			// 
			// t_Quantity
			// 
			resources.ApplyResources(this.t_Quantity, "t_Quantity");
			this.t_Quantity.Name = "t_Quantity";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// c_Parttime
			// 
			resources.ApplyResources(this.c_Parttime, "c_Parttime");
			this.c_Parttime.Name = "c_Parttime";
			this.c_Parttime.UseVisualStyleBackColor = true;
			// 
			// t_MinBill
			// 
			resources.ApplyResources(this.t_MinBill, "t_MinBill");
			this.t_MinBill.Name = "t_MinBill";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// c_AddWages
			// 
			resources.ApplyResources(this.c_AddWages, "c_AddWages");
			this.c_AddWages.Name = "c_AddWages";
			this.c_AddWages.UseVisualStyleBackColor = true;
			this.c_AddWages.CheckedChanged += new System.EventHandler(this.c_AddWages_CheckedChanged);
			// 
			// t_WageHours
			// 
			resources.ApplyResources(this.t_WageHours, "t_WageHours");
			this.t_WageHours.Name = "t_WageHours";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// EditEquipment
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.label9);
			this.Controls.Add(this.t_WageHours);
			this.Controls.Add(this.c_AddWages);
			this.Controls.Add(this.t_MinBill);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.c_Parttime);
			this.Controls.Add(this.t_Quantity);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.cb_Usage);
			this.Controls.Add(this.cb_CostBasis);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.t_Cost);
			this.Controls.Add(this.t_Hours);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.t_Comments);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_Type);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditEquipment";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
        }
}
