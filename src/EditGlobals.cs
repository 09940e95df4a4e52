/*
 * Lists the global proposal variables the current user may view and lets the user add, edit and
 * delete them and edit their access lists. Each row is a PKListItem that carries its CVariable in
 * Data, so an edit changes the object and then refreshes the row's text. Every change is written
 * to the database at once through Save, which chooses DELETE, UPDATE or INSERT from the variable's
 * LVIStatus. Editing and deleting need edit permission on the variable and silently do nothing
 * without it.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using HQ.ACL;
#endregion

namespace HQ {
	public class EditGlobals : System.Windows.Forms.Form {
        private ConnMgr mConnMgr;
        private List<Proposal.CVariable> mGlobals;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lv_Vars;
		private System.Windows.Forms.Button b_RemovePersonnel;
		private System.Windows.Forms.Button b_EditPersonnel;
		private System.Windows.Forms.Button b_AddPersonnel;
		private System.Windows.Forms.Button b_Close;
		private System.Windows.Forms.ColumnHeader ch_Value;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_App;
		private System.Windows.Forms.ColumnHeader ch_VarType;
		private System.Windows.Forms.ColumnHeader ch_VarComp;
		private System.Windows.Forms.ColumnHeader ch_Comments;
		private System.Windows.Forms.ColumnHeader ch_Div;
		private System.Windows.Forms.Button b_ACLs;

		#region Constructor & Dispose
        public EditGlobals(ConnMgr inConnMgr) {
			InitializeComponent();
            // Sorting helpers are attached to the list; the number sorter is given column 1, where
            // the formatted values appear.
            new StringSorter(lv_Vars, 0, true);
            new NumberSorter(lv_Vars, -1, new int[]{1}, true);
            mConnMgr = inConnMgr;
            LoadData();
        }

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

        private void LoadData() {
            mGlobals = Proposal.CVariable.LoadGlobals(mConnMgr);
            foreach (var v in mGlobals) {
                // Variables without view permission stay in mGlobals but get no row.
                if (AccessControl.CheckPerms(mConnMgr.UserKey, v.Key,
                                             PrimaryKey.EOwner.eProposalVar,
                                             AccessControl.EACLPerms.eView)) {
                    lv_Vars.Items.Add(CreateItem(v));
                }
                }
        }

		private PKListItem<Proposal.CVariable> CreateItem(Proposal.CVariable v) {
			// The array order must follow the column order set in InitializeComponent. Additive
			// variables show their value as currency and the others as a percent, so a Value of
			// 0.05 shows as 5.00 percent.
			string[] items = {
				v.Name,
                v.VarComp == Proposal.CVariable.EComp.eAddition
                                  ? v.Value.ToString("C2") : v.Value.ToString("P2"),
				Proposal.CVariable.AsString(v.Application),
				Proposal.CVariable.AsString(v.VarType),
                Proposal.CVariable.AsString(v.VarComp),
				v.Comments, v.DivName
				};
			PKListItem<Proposal.CVariable> lvi
                = new PKListItem<Proposal.CVariable>(v.Key, items);
            lvi.Data = v;
			return lvi;
		}
		/// <summary>
		/// Rebuilds the row text from the object after an edit, in the same layout as CreateItem,
		/// but turns null comments into an empty string.
		/// </summary>
		private void UpdateItem(PKListItem<Proposal.CVariable> inLVI) {
			Proposal.CVariable p = inLVI.Data;
			string[] items = {
				p.Name,
                p.VarComp == Proposal.CVariable.EComp.eAddition
                              ? p.Value.ToString("C2") : p.Value.ToString("P2"),
				Proposal.CVariable.AsString(p.Application),
				Proposal.CVariable.AsString(p.VarType),
                Proposal.CVariable.AsString(p.VarComp),
				p.Comments == null ? "" : p.Comments, p.DivName
				};
			inLVI.SetItems(items);
        }

		#region Personnel
        private void b_AddPersonnel_Click(object sender, System.EventArgs e) {
            Proposal.CVariable variable = new Proposal.CVariable();
            EditVariable editVar = new EditVariable(mConnMgr, variable);
			if (editVar.ShowDialog(this) == DialogResult.Cancel)
				return;
            // Saved before the row is added, so the row is created with the key Save assigns.
            Save(variable);
			lv_Vars.Items.Add(CreateItem(variable));
		}

        private void b_EditPersonnel_Click(object sender, System.EventArgs e) {
            DoEditVar();
		}

        private void b_RemovePersonnel_Click(object sender, System.EventArgs e) {
			if (lv_Vars.SelectedItems.Count == 0)
				return;
			PKListItem<Proposal.CVariable> lvi
                = (PKListItem<Proposal.CVariable>)lv_Vars.SelectedItems[0];
            // Without edit permission the click does nothing and shows no message.
            if (!AccessControl.CheckPerms(mConnMgr.UserKey, lvi.Key,
                                          PrimaryKey.EOwner.eProposalVar,
                                          AccessControl.EACLPerms.eEdit)) {
                return;
            }
			// The default button is No, so pressing Enter keeps the variable.
			if (MessageBox.Show(this, HQ.Proposals.ProposalsLocalization.s_DelGlobalConf,
                                HQ.Proposals.ProposalsLocalization.s_DelGlobalTitle,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                                     == DialogResult.No) {
				return;
            }
			// Marking the status deleted is what makes Save issue DELETE statements instead of an
			// update.
			lvi.Data.LVIStatus = Proposal.ELVIStatus.eDeleted;
            Save(lvi.Data);
			lv_Vars.Items.Remove(lvi);
        }
        #endregion

        private void lv_Vars_DoubleClick(object sender, System.EventArgs e) {
            DoEditVar();
        }

        private void DoEditVar() {
			if (lv_Vars.SelectedItems.Count == 0)
				return;
			PKListItem<Proposal.CVariable> lvi
                = (PKListItem<Proposal.CVariable>)lv_Vars.SelectedItems[0];
            if (!AccessControl.CheckPerms(mConnMgr.UserKey, lvi.Key,
                                          PrimaryKey.EOwner.eProposalVar,
                                          AccessControl.EACLPerms.eEdit)) {
                return;
            }
            EditVariable editVar = new EditVariable(mConnMgr, lvi.Data);
			if (editVar.ShowDialog(this) == DialogResult.Cancel)
				return;
			// The status is set to changed so Save issues an UPDATE by key.
			lvi.Data.LVIStatus = Proposal.ELVIStatus.eChanged;
            Save(lvi.Data);
			UpdateItem(lvi);
		}

        private void b_ACLs_Click(object sender, System.EventArgs e) {
			if (lv_Vars.SelectedItems.Count == 0)
				return;
			PKListItem<Proposal.CVariable> lvi
                = (PKListItem<Proposal.CVariable>)lv_Vars.SelectedItems[0];
            // Opens the access list editor for the selected variable, offering every permission in
            // the mask under the label "Variable".
            EditACLs editAcls = new EditACLs(mConnMgr, lvi.Key, PrimaryKey.EOwner.eProposalVar,
                        AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, "Variable"));
            editAcls.ShowDialog(this);
        }

        private void Save(Proposal.CVariable v) {
            NonQuery cmd = new NonQuery(mConnMgr);
            // Unchanged variables need no write.
            if (v.LVIStatus == Proposal.ELVIStatus.eNormal) { return; }

            // Delete?
            if (v.LVIStatus == Proposal.ELVIStatus.eDeleted) {
                // A variable with no key was never stored, so there is nothing to delete.
                if (v.Key == null) { return; }
                string cmdStr = "DELETE FROM prop_vars WHERE PK_Index=@PK_Index";
                cmd.Reset(cmdStr);
                cmd.AddInputParameter("@PK_Index", v.Key);
                cmd.Run();

                // The link row in prop_varsglobal is removed along with the variable row.
                cmdStr = "DELETE FROM prop_varsglobal WHERE FK_PropVars=@FK_PropVars";
                cmd.Reset(cmdStr);
                cmd.AddInputParameter("@FK_PropVars", v.Key);
                cmd.Run();
                cmd.Close();
                return;
            }

            // Add/Change
            string s = (v.LVIStatus == Proposal.ELVIStatus.eChanged)
                             ? "UPDATE " : "INSERT ";
            // UPDATE and INSERT share this SET list; only the update gets a WHERE clause on
            // PK_Index.
            s += "prop_vars SET Name=@Name, " +
                 "Value=@Value, Application=@Application," +
                 "VarType=@VarType, VarComp=@VarComp, CompRate=@CompRate," +
                 "FK_PropPersonnel=@FK_PropPersonnel, " +
                 "FK_PropEquipment=@FK_PropEquipment, Comments=@Comments," +
                 "UseMaster=@UseMaster, Master=@Master";
            if (v.LVIStatus == Proposal.ELVIStatus.eChanged)
                s += " WHERE PK_Index=@PK_Index";

            cmd.Reset(s);
            if (v.LVIStatus == Proposal.ELVIStatus.eChanged) {
                cmd.AddInputParameter("@PK_Index", v.Key);
            }
            cmd.AddInputParameter("@Name", v.Name);
            cmd.AddInputParameter("@Value", v.Value);
            cmd.AddInputParameter("@Application", (int)v.Application);
            cmd.AddInputParameter("@VarType", (int)v.VarType);
            cmd.AddInputParameter("@VarComp", (int)v.VarComp);
            // Globals store fixed values here: no rate, no personnel, equipment or master link,
            // and UseMaster off.
            cmd.AddInputParameter("@CompRate", (double)0);
            ((QueryBase)cmd).AddInputParameter("@FK_PropPersonnel", (PrimaryKey)null);
            ((QueryBase)cmd).AddInputParameter("@FK_PropEquipment", (PrimaryKey)null);
            cmd.AddInputParameter("@Comments", v.Comments);
            cmd.AddInputParameter("@UseMaster", false);
            ((QueryBase)cmd).AddInputParameter("@Master", (PrimaryKey)null);
            // Run is given the current key and its result becomes the key, so a newly inserted
            // variable comes out with its new key, which the link insert below needs.
            v.Key = cmd.Run(v.Key);

			// Only new variables get a prop_varsglobal row, tying the variable to its division;
			// updates leave the existing link as it is.
			if (v.LVIStatus == Proposal.ELVIStatus.eNew) {
				s = "INSERT INTO prop_varsglobal SET FK_PropVars=@FK_PropVars," +
					" FK_Divisions=@FK_Divisions";
                cmd.Reset(s);
				cmd.AddInputParameter("@FK_PropVars", v.Key);
				cmd.AddInputParameter("@FK_Divisions", v.DivKey);
				cmd.Run();
            }
            cmd.Close();
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// b_Close is both the accept and the cancel button, so Enter and Escape both close the
		/// dialog.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources
				= new System.ComponentModel.ComponentResourceManager(typeof(EditGlobals));
			this.lv_Vars = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Value = new System.Windows.Forms.ColumnHeader();
			this.ch_App = new System.Windows.Forms.ColumnHeader();
			this.ch_VarType = new System.Windows.Forms.ColumnHeader();
			this.ch_VarComp = new System.Windows.Forms.ColumnHeader();
			this.ch_Comments = new System.Windows.Forms.ColumnHeader();
			this.ch_Div = new System.Windows.Forms.ColumnHeader();
			this.b_RemovePersonnel = new System.Windows.Forms.Button();
			this.b_EditPersonnel = new System.Windows.Forms.Button();
			this.b_AddPersonnel = new System.Windows.Forms.Button();
			this.b_Close = new System.Windows.Forms.Button();
			this.b_ACLs = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Vars
			// 
			resources.ApplyResources(this.lv_Vars, "lv_Vars");
			this.lv_Vars.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.ch_Name,
				this.ch_Value,
				this.ch_App,
				this.ch_VarType,
				this.ch_VarComp,
				this.ch_Comments,
				this.ch_Div});
			this.lv_Vars.FullRowSelect = true;
			this.lv_Vars.GridLines = true;
			this.lv_Vars.Name = "lv_Vars";
			this.lv_Vars.UseCompatibleStateImageBehavior = false;
			this.lv_Vars.View = System.Windows.Forms.View.Details;
			this.lv_Vars.DoubleClick += new System.EventHandler(this.lv_Vars_DoubleClick);
			// 
			// column headers
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			resources.ApplyResources(this.ch_Value, "ch_Value");
			resources.ApplyResources(this.ch_App, "ch_App");
			resources.ApplyResources(this.ch_VarType, "ch_VarType");
			resources.ApplyResources(this.ch_VarComp, "ch_VarComp");
			resources.ApplyResources(this.ch_Comments, "ch_Comments");
			resources.ApplyResources(this.ch_Div, "ch_Div");
			// 
			// b_RemovePersonnel
			// 
			resources.ApplyResources(this.b_RemovePersonnel, "b_RemovePersonnel");
			this.b_RemovePersonnel.Name = "b_RemovePersonnel";
			this.b_RemovePersonnel.UseVisualStyleBackColor = true;
			this.b_RemovePersonnel.Click += new System.EventHandler(this.b_RemovePersonnel_Click);
			// 
			// b_EditPersonnel
			// 
			resources.ApplyResources(this.b_EditPersonnel, "b_EditPersonnel");
			this.b_EditPersonnel.Name = "b_EditPersonnel";
			this.b_EditPersonnel.UseVisualStyleBackColor = true;
			this.b_EditPersonnel.Click += new System.EventHandler(this.b_EditPersonnel_Click);
			// 
			// b_AddPersonnel
			// 
			resources.ApplyResources(this.b_AddPersonnel, "b_AddPersonnel");
			this.b_AddPersonnel.Name = "b_AddPersonnel";
			this.b_AddPersonnel.UseVisualStyleBackColor = true;
			this.b_AddPersonnel.Click += new System.EventHandler(this.b_AddPersonnel_Click);
			// 
			// b_Close
			// 
			resources.ApplyResources(this.b_Close, "b_Close");
			this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Close.Name = "b_Close";
			this.b_Close.UseVisualStyleBackColor = true;
			// 
			// b_ACLs
			// 
			resources.ApplyResources(this.b_ACLs, "b_ACLs");
			this.b_ACLs.Name = "b_ACLs";
			this.b_ACLs.UseVisualStyleBackColor = true;
			this.b_ACLs.Click += new System.EventHandler(this.b_ACLs_Click);
			// 
			// EditGlobals
			// 
			this.AcceptButton = this.b_Close;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Close;
			this.Controls.Add(this.b_ACLs);
			this.Controls.Add(this.b_Close);
			this.Controls.Add(this.b_RemovePersonnel);
			this.Controls.Add(this.b_EditPersonnel);
			this.Controls.Add(this.b_AddPersonnel);
			this.Controls.Add(this.lv_Vars);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditGlobals";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
