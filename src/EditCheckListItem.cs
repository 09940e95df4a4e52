/*
 * Edits or creates one chk_items row in a dialog, where a null key means a new item. The
 * constructor always fills the license dropdown from licensetypes, then loads the row into the
 * controls when a key is given. Save builds an INSERT or an UPDATE with the same SET parameters.
 * For an insert it keeps the key returned by NonQuery.Run, so after OK the caller can read the row
 * through Key and Title. The license dropdown is enabled only while the link box is ticked, and
 * saving with the box unticked stores a null license.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace HQ
{
    public class EditCheckListItem : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null while creating an item; b_Save_Click sets it from the insert's result.
		/// </summary>
		private PrimaryKey mKey;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tb_Title;
		private System.Windows.Forms.TextBox tb_Descr;
		private System.Windows.Forms.CheckBox cb_Optional;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.CheckBox cb_Deprecated;
		private System.Windows.Forms.ComboBox cb_License;
		private System.Windows.Forms.CheckBox cb_LinkToLicense;
		private System.ComponentModel.Container components = null;

		public EditCheckListItem(ConnMgr inConnMgr, PrimaryKey inKey)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mKey = inKey;

			// Licenses are bound before LoadData so that SelectedValue can match an item in the
			// bound table.
			LoadLicenses();

			if (mKey != null)
			{
				LoadData();
			}
		}

		public string Title
		{
			get
			{
				return tb_Title.Text;
			}
		}

		public PrimaryKey Key
		{
			get
			{
				return mKey;
			}
		}

		protected void LoadLicenses()
		{
			string SQL = "SELECT * FROM licensetypes ORDER BY Descr";
			Query q = new Query(mConnMgr, SQL, "licensetypes", false);
			System.Data.DataTable t = q.Run();
			q.Close();

			cb_License.DataSource = t;
			cb_License.DisplayMember = "Descr";
			cb_License.ValueMember = PrimaryKey.IndexField;
			// Starts disabled; LoadData or the link checkbox enables it.
			cb_License.Enabled = false;
		}

		protected void LoadData()
		{
			string SQL = "SELECT * FROM chk_items WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, SQL, "chk_items", false);
			// Supplies values for the placeholders in PrimaryKey.WhereClause, so it must come
			// before Run.
			mKey.AddWhereParms(q);
			System.Data.DataTable t = q.Run();
			q.Close();

			System.Data.DataRow r = t.Rows[ 0 ];

			tb_Title.Text = r["Title"] as string;
			tb_Descr.Text = r["Descr"] as string;
			// These flags are read as byte columns, and any nonzero value ticks the box.
			cb_Optional.Checked = (byte)r["Optional"] != 0;
			cb_Deprecated.Checked = (byte)r["Deprecated"] != 0;

			// A null foreign key leaves the box unticked and the dropdown disabled on its default
			// entry.
			cb_LinkToLicense.Checked = !r.IsNull("FK_LicenseTypes");
			cb_License.Enabled = cb_LinkToLicense.Checked;
			if (cb_LinkToLicense.Checked)
			{
				cb_License.SelectedValue = r["FK_LicenseTypes"];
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCheckListItem));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tb_Title = new System.Windows.Forms.TextBox();
			this.tb_Descr = new System.Windows.Forms.TextBox();
			this.cb_Optional = new System.Windows.Forms.CheckBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.cb_Deprecated = new System.Windows.Forms.CheckBox();
			this.cb_License = new System.Windows.Forms.ComboBox();
			this.cb_LinkToLicense = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// tb_Title
			// 
			resources.ApplyResources(this.tb_Title, "tb_Title");
			this.tb_Title.Name = "tb_Title";
			// 
			// tb_Descr
			// 
			resources.ApplyResources(this.tb_Descr, "tb_Descr");
			this.tb_Descr.Name = "tb_Descr";
			// 
			// cb_Optional
			// 
			resources.ApplyResources(this.cb_Optional, "cb_Optional");
			this.cb_Optional.Name = "cb_Optional";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// cb_Deprecated
			// 
			resources.ApplyResources(this.cb_Deprecated, "cb_Deprecated");
			this.cb_Deprecated.Name = "cb_Deprecated";
			// 
			// cb_License
			// 
			resources.ApplyResources(this.cb_License, "cb_License");
			this.cb_License.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_License.Name = "cb_License";
			// 
			// cb_LinkToLicense
			// 
			resources.ApplyResources(this.cb_LinkToLicense, "cb_LinkToLicense");
			this.cb_LinkToLicense.Name = "cb_LinkToLicense";
			this.cb_LinkToLicense.CheckedChanged += new System.EventHandler(this.cb_LinkToLicense_CheckedChanged);
			// 
			// EditCheckListItem
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.cb_LinkToLicense);
			this.Controls.Add(this.cb_License);
			this.Controls.Add(this.cb_Deprecated);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.cb_Optional);
			this.Controls.Add(this.tb_Descr);
			this.Controls.Add(this.tb_Title);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditCheckListItem";
			this.ShowInTaskbar = false;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EditCheckListItem_Closing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Both statements share the SET list; only the update appends the key's WHERE clause.
			string SQL = (mKey == null ? "INSERT" : "UPDATE");
			SQL += " chk_items SET Title=@Title,Descr=@Descr,Optional=@Optional,Deprecated=@Deprecated,FK_LicenseTypes=@FK_LicenseTypes";
			if (mKey != null)
			{
				SQL += " WHERE " + PrimaryKey.WhereClause;
			}

			NonQuery nq = new NonQuery( mConnMgr, SQL );
			nq.AddInputParameter("@Title", tb_Title.Text);
			nq.AddInputParameter("@Descr", tb_Descr.Text);
			nq.AddInputParameter("@Optional", cb_Optional.Checked);
			nq.AddInputParameter("@Deprecated", cb_Deprecated.Checked);
			if (cb_LinkToLicense.Checked)
			{
				nq.AddInputParameter("@FK_LicenseTypes", cb_License.SelectedValue);
			}
			else
			{
				// The cast picks the PrimaryKey overload for the null value, which clears any
				// license link.
				nq.AddInputParameter("@FK_LicenseTypes", (PrimaryKey)null);
			}

			if (mKey == null)
			{
				// The returned key is kept so the Key property reports the new row to the caller.
				mKey = nq.Run("chk_items");
			}
			else
			{
				// The key's WHERE parameters are added after the SET parameters and before the
				// statement runs.
				mKey.AddWhereParms(nq);
				nq.Run();
			}

			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void EditCheckListItem_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void cb_LinkToLicense_CheckedChanged(object sender, System.EventArgs e)
		{
			// Keeps the dropdown usable only while a license link is wanted.
			cb_License.Enabled = cb_LinkToLicense.Checked;
		}
	}
}
