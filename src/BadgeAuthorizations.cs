/*
 * Shows a client's badge authorizations and lets the user add, edit or remove them. The
 * constructor stores the connection manager and client key, then calls LoadData, which rebuilds
 * the list from a join of badge_clientauth and badgetypes. Add and edit open
 * EditBadgeAuthorization and reload only when that dialog is not cancelled. Add also writes a
 * client history entry. Remove asks for confirmation, deletes the authorization and its
 * badge_reportvia rows, logs the removal, then reloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Summary description for BadgeAuthorizations.
	/// </summary>
	public class BadgeAuthorizations : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mClientKey;

		private System.Windows.Forms.ColumnHeader ch_BadgeType;
		private System.Windows.Forms.ColumnHeader ch_Status;
		private System.Windows.Forms.ColumnHeader ch_EffDate;
		private System.Windows.Forms.Button b_AddType;
		private System.Windows.Forms.ListView lv_BadgeTypes;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.ColumnHeader ch_Comments;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Remove;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BadgeAuthorizations(ConnMgr inConnMgr, PrimaryKey inClientKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Both fields must be set before LoadData, whose query filters on mClientKey.
			mConnMgr = inConnMgr;
			mClientKey = inClientKey;

			LoadData();
		}

		protected void LoadData()
		{
			// Clearing first keeps each reload after an add, edit or remove from appending
			// duplicate rows.
			lv_BadgeTypes.Items.Clear();

			string qs = "SELECT badge_clientauth.PK_Index,badge_clientauth.Suspended,badge_clientauth.EffectiveDate,badge_clientauth.Comments,badge_clientauth.AltText,badgetypes.PK_Index AS BadgeType, badgetypes.Descr FROM badge_clientauth INNER JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index WHERE badge_clientauth.FK_Clients=@FK_Clients";
			Query q = new Query(mConnMgr, qs, "badge_clientauth", false);
			q.AddInputParameter("@FK_Clients", mClientKey);
			DataTable dt = q.Run();
			q.Close();
			foreach (DataRow dr in dt.Rows)
			{
				// Reading with "as string" turns a DBNull into null. When AltText is non-empty the
				// label is joined with a dash, so Descr "A" and AltText "B" show as "A - B".
				string B = dr["Descr"] as string; // ALTERNATE BADGE - loaded myself
				string S = dr["AltText"] as string; // ALTERNATE BADGE - loaded myself
				if (S != null && S.Length > 0)
					B = string.Format("{0} - {1}", B, S);
				// The order of these values follows the column order: badge type, effective date,
				// status, comments.
				string[] items =
					{
							B,
							((DateTime) dr["EffectiveDate"]).ToShortDateString(),
							(Query.ExtractBool(dr, "Suspended", false)) ? "Suspended" : "Normal",
							dr["Comments"] as string
						};

				// The item keeps its row, so Selection and li.Key can later identify the
				// authorization to edit or delete.
				PKListItem li = new PKListItem(dr, items);
				lv_BadgeTypes.Items.Add(li);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BadgeAuthorizations));
			this.lv_BadgeTypes = new System.Windows.Forms.ListView();
			this.ch_BadgeType = new System.Windows.Forms.ColumnHeader();
			this.ch_EffDate = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.ch_Comments = new System.Windows.Forms.ColumnHeader();
			this.b_AddType = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Remove = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_BadgeTypes
			// 
			resources.ApplyResources(this.lv_BadgeTypes, "lv_BadgeTypes");
			this.lv_BadgeTypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_BadgeType,
            this.ch_EffDate,
            this.ch_Status,
            this.ch_Comments});
			this.lv_BadgeTypes.FullRowSelect = true;
			this.lv_BadgeTypes.Name = "lv_BadgeTypes";
			this.lv_BadgeTypes.UseCompatibleStateImageBehavior = false;
			this.lv_BadgeTypes.View = System.Windows.Forms.View.Details;
			this.lv_BadgeTypes.DoubleClick += new System.EventHandler(this.lv_BadgeTypes_DoubleClick);
			// 
			// ch_BadgeType
			// 
			resources.ApplyResources(this.ch_BadgeType, "ch_BadgeType");
			// 
			// ch_EffDate
			// 
			resources.ApplyResources(this.ch_EffDate, "ch_EffDate");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// ch_Comments
			// 
			resources.ApplyResources(this.ch_Comments, "ch_Comments");
			// 
			// b_AddType
			// 
			resources.ApplyResources(this.b_AddType, "b_AddType");
			this.b_AddType.Name = "b_AddType";
			this.b_AddType.Click += new System.EventHandler(this.b_AddType_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// b_Remove
			// 
			resources.ApplyResources(this.b_Remove, "b_Remove");
			this.b_Remove.Name = "b_Remove";
			this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
			// 
			// BadgeAuthorizations
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Remove);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_AddType);
			this.Controls.Add(this.lv_BadgeTypes);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "BadgeAuthorizations";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		protected PKListItem Selection
		{
			get
			{
				// With nothing selected this returns null. With several items selected, only the
				// first is used.
				if (lv_BadgeTypes.SelectedItems.Count == 0)
					return null;

				return (PKListItem)lv_BadgeTypes.SelectedItems[0];
			}
		}

		protected void DoAdd()
		{
			// A null key asks the dialog for a new authorization; DoEdit passes the selected
			// item's key instead.
			EditBadgeAuthorization ebt = new EditBadgeAuthorization(mConnMgr,mClientKey,null,null);
			if (ebt.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
			Client.AddHistoryEntry(mClientKey,mConnMgr,Client.EEvents.eBadgeAuthorizationGranted,"Badge Authorization Granted",ebt.BadgeTypeName);
		}

		protected void DoEdit()
		{
			PKListItem li = Selection;
			if (li == null)
				return;

			EditBadgeAuthorization ebt = new EditBadgeAuthorization(mConnMgr,mClientKey,li.Key,null);
			if (ebt.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
		}

		protected void DoRemove()
		{
			PKListItem li = Selection;
			if (li == null)
				return;

			// The authorization is deleted by its own key. The same NonQuery is then Reset and
			// reused to delete the badge_reportvia rows that reference that key through
			// @FK_ClientAuth.
			string qs = "DELETE FROM badge_clientauth WHERE "+PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr,qs);
			li.Key.AddWhereParms(nq);
			nq.Run();

			qs = "DELETE FROM badge_reportvia WHERE FK_ClientAuth=@FK_ClientAuth";
			nq.Reset(qs);
			li.Key.AddWhereParms(nq,"@FK_ClientAuth");
			nq.Run();

			nq.Close();

			// The logged text is the first column's label, which can include the alt text. It is
			// read before LoadData clears the list and the selection with it.
			Client.AddHistoryEntry(mClientKey,mConnMgr,Client.EEvents.eBadgeAuthorizationDenied,"Badge Authorization Denied",lv_BadgeTypes.SelectedItems[0].Text);

			LoadData();
		}

		private void b_AddType_Click(object sender, System.EventArgs e)
		{
			DoAdd();
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void lv_BadgeTypes_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void b_Remove_Click(object sender, System.EventArgs e)
		{
			// This check comes before the prompt, so no confirmation appears when nothing is
			// selected.
			if (Selection == null)
				return;

			if (MessageBox.Show(this, "Are you sure that you want to remove this authorization?  (it cannot be undone)", "Remove Authorization?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
				return;

			DoRemove();
		}
	}
}
