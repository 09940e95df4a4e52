/*
 * Lists the active sites (Status 1) with each site's caller-ID record count and Yes/No columns for
 * its CID_Required and CID_Learn flags, and opens an editor for the selected site. The constructor
 * builds the controls, stores the connection manager and fills the list once through LoadData.
 * Each row is a PKListItem that carries the site's key. The Edit button uses that key to raise an
 * EditSite window already open for the site, or to open a new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;



namespace HQ
{
	/// <summary>
	/// Summary description for CCSettings.
	/// </summary>
	public class CCSettings : System.Windows.Forms.Form
	{
		private HQ.ConnMgr			mConnMgr;
		private System.Windows.Forms.ColumnHeader ch_Site;
		private System.Windows.Forms.ColumnHeader ch_CIDs;
		private System.Windows.Forms.ColumnHeader ch_CIDRequired;
		private System.Windows.Forms.ColumnHeader ch_CIDLearn;
		private System.Windows.Forms.Button b_EditSite;
		private System.Windows.Forms.ListView lv_Sites;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CCSettings(HQ.ConnMgr inConnMgr)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			mConnMgr = inConnMgr;
			// The connection manager must be stored before this call, because both queries in
			// LoadData are built on it.
			LoadData();
		}

		//***********************************************************************
		public void LoadData()
		{
			string query1 = HQ.PrimaryKey.KeyFields + ",Name,CID_Required,CID_Learn";
			query1 = "SELECT " + query1 + " FROM " + "sites" + 
				" WHERE Status=@Status" + 
				" ORDER BY Name";
			Query query2 = new Query(mConnMgr, query1, "sites", false);
			query2.AddInputParameter("@Status", 1);
			System.Data.DataTable dt_Sites = query2.Run();
			// One count query object is made here and reused for every site row below.
			query1 = "SELECT COUNT(*) FROM callerid WHERE FK_Sites=@FK_Sites";
			NonQuery query0 = new NonQuery(mConnMgr, query1);
			lv_Sites.Items.Clear();
			lv_Sites.BeginUpdate();
			foreach (System.Data.DataRow row in dt_Sites.Rows)
			{
				PrimaryKey site = new HQ.PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
				// The same text is reset on each pass, and then the site's key is bound to
				// @FK_Sites for this row.
				query0.Reset(query1);
				site.AddWhereParms(query0, "@FK_Sites");
				int count = query0.ExecScalar();
				// A zero count shows as a blank cell, so 3 records show "3" and none shows "". The
				// flag columns are read as bytes: 0 gives "No" and any other value gives "Yes".
				string[] items = new string[]{row["Name"] as string,
											 (count == 0) ? "" : count.ToString(),
											 ((byte)row["CID_Required"] == 0) ? "No" : "Yes",
											 ((byte)row["CID_Learn"] == 0) ? "No" : "Yes"};
				PKListItem item = new HQ.PKListItem(site, items);
				lv_Sites.Items.Add(item);
			}
			lv_Sites.EndUpdate();

			// Both queries are closed only after the loop, since the count query is used on every
			// row.
			query0.Close();
			query2.Close();
		}
		//***********************************************************************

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CCSettings));
			this.lv_Sites = new System.Windows.Forms.ListView();
			this.ch_Site = new System.Windows.Forms.ColumnHeader();
			this.ch_CIDs = new System.Windows.Forms.ColumnHeader();
			this.ch_CIDRequired = new System.Windows.Forms.ColumnHeader();
			this.ch_CIDLearn = new System.Windows.Forms.ColumnHeader();
			this.b_EditSite = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Sites
			// 
			resources.ApplyResources(this.lv_Sites, "lv_Sites");
			this.lv_Sites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Site,
            this.ch_CIDs,
            this.ch_CIDRequired,
            this.ch_CIDLearn});
			this.lv_Sites.FullRowSelect = true;
			this.lv_Sites.Name = "lv_Sites";
			this.lv_Sites.UseCompatibleStateImageBehavior = false;
			this.lv_Sites.View = System.Windows.Forms.View.Details;
			// 
			// ch_Site
			// 
			resources.ApplyResources(this.ch_Site, "ch_Site");
			// 
			// ch_CIDs
			// 
			resources.ApplyResources(this.ch_CIDs, "ch_CIDs");
			// 
			// ch_CIDRequired
			// 
			resources.ApplyResources(this.ch_CIDRequired, "ch_CIDRequired");
			// 
			// ch_CIDLearn
			// 
			resources.ApplyResources(this.ch_CIDLearn, "ch_CIDLearn");
			// 
			// b_EditSite
			// 
			resources.ApplyResources(this.b_EditSite, "b_EditSite");
			this.b_EditSite.Name = "b_EditSite";
			this.b_EditSite.Click += new System.EventHandler(this.b_EditSite_Click);
			// 
			// CCSettings
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.b_EditSite);
			this.Controls.Add(this.lv_Sites);
			this.Name = "CCSettings";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		private void b_EditSite_Click(object sender, System.EventArgs e)
		{
			if (lv_Sites.SelectedItems.Count == 0)
				return;
			PKListItem item = (PKListItem)lv_Sites.SelectedItems[0];
			// If an editor is already open for this key it is brought forward, so a site never
			// gets a second editor from here.
			EditSite edit = EditSite.GetWindow(item.Key);
			if (edit != null)
			{
				edit.BringToFront();
				return;
			}
			edit = new EditSite(mConnMgr, item.Key, null);
			edit.Show();

		}

	}
}
