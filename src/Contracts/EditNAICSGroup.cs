/*
 * A dialog that creates or renames one NAICS group row in the naics table. The Load event awaits
 * LoadDataAsync, which for an existing key fills the name and loads the group's member codes into
 * mDefNAICS. Save calls DoSave, which inserts (null key) or updates the row with IsGroup=1, stores
 * the returned key and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ.Contracts
{
	public class EditNAICSGroup : Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mGroupKey;
		/// <summary>
		/// Members linked with owner eNAICS and this group's key. It stays null for a new group.
		/// </summary>
		private List<NAICS> mDefNAICS;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;

		public string GroupName
		{
			get
			{
				return this.t_Name.Text;
			}
		}
		public PrimaryKey GroupKey
		{
			get
			{
				return this.mGroupKey;
			}
		}
		/// <summary>
		/// Always returns null. NAICS.CodeString turns null into an empty string.
		/// </summary>
		public List<NAICS> Codes
		{
			get
			{
				return null;
			}
		}
		public EditNAICSGroup(ConnMgr inConnMgr, PrimaryKey inGroupKey)
		{
			this.InitializeComponent();
			this.mConnMgr = inConnMgr;
			this.mGroupKey = inGroupKey;
		}
		/// <summary>
		/// Starts LoadDataAsync without waiting for it to finish.
		/// </summary>
		public void LoadData()
		{
			_ = LoadDataAsync();
		}
		public async Task LoadDataAsync()
		{
			if (this.mGroupKey != null)
			{
				string sqlStr = "SELECT * FROM naics WHERE " + PrimaryKey.WhereClause;
				Query sqlQuery = new Query(this.mConnMgr, sqlStr, "naics", false);
				this.mGroupKey.AddWhereParms(sqlQuery);
				DataTable sqlData = await sqlQuery.RunAsync();
				sqlQuery.Close();
				// Anything but exactly one matching row throws.
				if (sqlData.Rows.Count != 1)
				{
					throw new Exception("Could not load NAICS Group");
				}
				DataRow row = sqlData.Rows[0];
				this.t_Name.Text = (row["Name"] as string);
				this.mDefNAICS = NAICS.Load(this.mConnMgr, PrimaryKey.EOwner.eNAICS, this.mGroupKey);
			}
		}
		private void b_Save_Click(object sender, EventArgs e)
		{
			this.DoSave();
			base.DialogResult = DialogResult.OK;
			base.Close();
		}
		private void DoSave()
		{
			string sqlStr;
			if (this.mGroupKey == null)
			{
				sqlStr = "INSERT naics SET Name=@Name, IsGroup=1";
			}
			else
			{
				sqlStr = "UPDATE naics SET Name=@Name, IsGroup=1 WHERE " + PrimaryKey.WhereClause;
			}
			NonQuery sqlCmd = new NonQuery(mConnMgr, sqlStr);
			if (mGroupKey != null)
			{
				mGroupKey.AddWhereParms(sqlCmd);
			}
			sqlCmd.AddInputParameter("@Name", t_Name.Text);
			// The returned key becomes mGroupKey, which GroupKey reports to the caller.
			mGroupKey = sqlCmd.Run(mGroupKey);
			sqlCmd.Close();
		}

		/// <summary>
		/// Awaits the load, so the name field fills only after the query completes.
		/// </summary>
		private async void EditNAICSGroup_Load(object sender, EventArgs e)
		{
			await LoadDataAsync();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.Contracts.EditNAICSGroup));
			this.label1 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			base.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// EditNAICSGroup
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			base.Controls.Add(this.b_Cancel);
			base.Controls.Add(this.b_Save);
			base.Controls.Add(this.t_Name);
			base.Controls.Add(this.label1);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "EditNAICSGroup";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			this.Load += EditNAICSGroup_Load;
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
