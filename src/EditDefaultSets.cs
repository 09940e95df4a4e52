/*
 * A dialog that lists proposal types with their division and client type. It lets the user add,
 * duplicate, edit or remove the selected type, or edit its access lists. Each row is a PKListItem
 * holding its database row, and the actions use the key of the first selected row. Add, duplicate
 * and edit open EditDefPropSet and reload the list only if that dialog does not return Cancel.
 * Remove deletes the set's rows in dependency order and then reloads the list.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class EditDefaultSets : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ListView lv_Sets;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_Division;
		private System.Windows.Forms.Button b_Close;
		private System.Windows.Forms.Button b_Remove;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Dup;
		private System.Windows.Forms.ColumnHeader ch_ClientType;
		private System.Windows.Forms.Button b_ACLs;

		public EditDefaultSets(ConnMgr inConnMgr)
		{
			InitializeComponent();
			// The sorter object is not kept. It is given the list with column 1 (division) and
			// column 0 (name), each paired with a StringSorter.
			new MultiSorter(lv_Sets,
							1,
							new StringSorter(true),
							0,
							new StringSorter(true));

			mConnMgr = inConnMgr;

			LoadData();
		}

		private void LoadData()
		{
			// Clearing first keeps repeated reloads after each action from adding the same rows
			// twice.
			lv_Sets.Items.Clear();

			// The LEFT JOIN keeps proposal types that have no division. For those, DivName is
			// DBNull, and the `as string` below turns it into null.
			String sql = "SELECT"
						+" prop_types.PK_Index,"
						+" prop_types.Name,"
						+" prop_types.ClientType,"
						+" divisions.Name AS DivName"
						+" FROM prop_types"
						+" LEFT JOIN divisions ON prop_types.FK_Divisions=divisions.PK_Index";

			Query q = new Query(mConnMgr, sql, "prop_types", false);
			DataTable dt = q.Run();
			q.Close();

			foreach(DataRow row in dt.Rows)
			{
				string name = row["Name"] as string;
				string division = row["DivName"] as string;
				// A boxed value can only be unboxed to its exact type, so the column is unboxed as
				// a byte first and then converted to the enum.
				string clientType = Client.AsString((Client.EType) (byte) row["ClientType"]);
				string[] cols = { name, division, clientType};
				PKListItem item = new PKListItem(row, cols);
				lv_Sets.Items.Add(item);
			}
		}

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			EditDefPropSet eps = new EditDefPropSet(mConnMgr);
			// If the dialog is cancelled the list is not reloaded, because nothing was saved.
			if (eps.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
		}

		private void b_Dup_Click(object sender, System.EventArgs e)
		{
			if (lv_Sets.SelectedItems.Count == 0)
				return;

			PKListItem item = (PKListItem) lv_Sets.SelectedItems[0];
			// This call differs from the one in DoEdit only in its third argument, true here and
			// false there.
			EditDefPropSet eps = new EditDefPropSet(mConnMgr, item.Key, true);
			if (eps.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		/// <summary>
		/// Deletes the selected proposal type with its default set: the personnel, equipment and
		/// variable rows the set holds (its prop_defsets rows point at them) and those links.
		/// </summary>
		private void b_Remove_Click(object sender, System.EventArgs e)
		{
			if (lv_Sets.SelectedItems.Count == 0)
				return;
			PKListItem item = (PKListItem) lv_Sets.SelectedItems[0];
			if (MessageBox.Show(this, "Remove the proposal type '" + item.Text + "' and its default set?", "Remove",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			NonQuery nq = new NonQuery(mConnMgr);
			// The child rows are deleted while the prop_defsets links still exist, because each
			// subquery finds the child keys through those links. Deleting the links first would
			// leave the subqueries empty and the child rows orphaned.
			foreach (string part in new string[] { "prop_personnel", "prop_equipment", "prop_vars" })
			{
				// The link column is picked from the table name, so each table is matched against
				// its own foreign key column in prop_defsets.
				string fk = part == "prop_personnel" ? "FK_PropPersonnel" : part == "prop_equipment" ? "FK_PropEquipment" : "FK_PropVars";
				nq.Reset("DELETE FROM " + part + " WHERE PK_Index IN (SELECT " + fk + " FROM prop_defsets WHERE FK_PropTypes=@FK_PropTypes)");
				// The parameter is added again for each statement that follows a Reset.
				nq.AddInputParameter("@FK_PropTypes", item.Key);
				nq.Run();
			}
			nq.Reset("DELETE FROM prop_defsets WHERE FK_PropTypes=@FK_PropTypes");
			nq.AddInputParameter("@FK_PropTypes", item.Key);
			nq.Run();
			// The proposal type row goes last, once nothing in prop_defsets refers to it, and it
			// is matched through the key's own where clause.
			nq.Reset("DELETE FROM prop_types WHERE " + PrimaryKey.WhereClause);
			item.Key.AddWhereParms(nq);
			nq.Run();
			nq.Close();

			LoadData();
		}

		private void lv_Sets_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void DoEdit()
		{
			if (lv_Sets.SelectedItems.Count == 0)
				return;

			PKListItem item = (PKListItem) lv_Sets.SelectedItems[0];
			EditDefPropSet eps = new EditDefPropSet(mConnMgr, item.Key, false);
			if (eps.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
		}

		private void b_ACLs_Click(object sender, System.EventArgs e)
		{
			if (lv_Sets.SelectedItems.Count == 0)
				return;

			PKListItem item = (PKListItem) lv_Sets.SelectedItems[0];
			ACL.EditACLs editor = new ACL.EditACLs(mConnMgr, item.Key, PrimaryKey.EOwner.eProposalType, AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, "Proposal Type"));
			// The result is ignored and the list is not reloaded, because access lists are not
			// among the columns shown.
			editor.ShowDialog(this);
		}

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDefaultSets));
			this.lv_Sets = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Division = new System.Windows.Forms.ColumnHeader();
			this.ch_ClientType = new System.Windows.Forms.ColumnHeader();
			this.b_Close = new System.Windows.Forms.Button();
			this.b_Remove = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Dup = new System.Windows.Forms.Button();
			this.b_ACLs = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Sets
			// 
			resources.ApplyResources(this.lv_Sets, "lv_Sets");
			this.lv_Sets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Division,
            this.ch_ClientType});
			this.lv_Sets.FullRowSelect = true;
			this.lv_Sets.GridLines = true;
			this.lv_Sets.Name = "lv_Sets";
			this.lv_Sets.UseCompatibleStateImageBehavior = false;
			this.lv_Sets.View = System.Windows.Forms.View.Details;
			this.lv_Sets.DoubleClick += new System.EventHandler(this.lv_Sets_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_Division
			// 
			resources.ApplyResources(this.ch_Division, "ch_Division");
			// 
			// ch_ClientType
			// 
			resources.ApplyResources(this.ch_ClientType, "ch_ClientType");
			// 
			// b_Close
			// 
			resources.ApplyResources(this.b_Close, "b_Close");
			this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Close.Name = "b_Close";
			this.b_Close.UseVisualStyleBackColor = true;
			// 
			// b_Remove
			// 
			resources.ApplyResources(this.b_Remove, "b_Remove");
			this.b_Remove.Name = "b_Remove";
			this.b_Remove.UseVisualStyleBackColor = true;
			this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.UseVisualStyleBackColor = true;
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.UseVisualStyleBackColor = true;
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Dup
			// 
			resources.ApplyResources(this.b_Dup, "b_Dup");
			this.b_Dup.Name = "b_Dup";
			this.b_Dup.UseVisualStyleBackColor = true;
			this.b_Dup.Click += new System.EventHandler(this.b_Dup_Click);
			// 
			// b_ACLs
			// 
			resources.ApplyResources(this.b_ACLs, "b_ACLs");
			this.b_ACLs.Name = "b_ACLs";
			this.b_ACLs.UseVisualStyleBackColor = true;
			this.b_ACLs.Click += new System.EventHandler(this.b_ACLs_Click);
			// 
			// EditDefaultSets
			// 
			this.AcceptButton = this.b_Close;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Close;
			this.Controls.Add(this.b_ACLs);
			this.Controls.Add(this.b_Dup);
			this.Controls.Add(this.b_Remove);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.b_Close);
			this.Controls.Add(this.lv_Sets);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditDefaultSets";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
