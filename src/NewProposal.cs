/*
 * Lets the user pick a division and then a proposal type, returning the choice through
 * ProposalType and UseQuickProposal once the dialog ends with OK. The division box lists the
 * active divisions among those returned for the current user. Changing the division reloads the
 * types, which are filtered by client type, division and view permission. Save, double-click and
 * the quick path all end in DoSave, which needs a selected type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
    public class NewProposal : System.Windows.Forms.Form
    {
        protected ConnMgr mConnMgr;
        protected bool mUseQuick;
        protected Client.EType mClientType;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox cb_Division;
        private System.Windows.Forms.ListView lv_Types;
        private System.Windows.Forms.ColumnHeader ch_Type;

		/// <summary>
		/// mConnMgr and mClientType are set before LoadDivisions, because selecting a division
		/// there raises SelectedIndexChanged, whose handler runs LoadData with them. LoadData then
		/// runs once more explicitly.
		/// </summary>
		public NewProposal(ConnMgr inConnMgr, Client.EType inClientType, PrimaryKey inDivision)
		{
            InitializeComponent();
            mConnMgr = inConnMgr;
            mClientType = inClientType;

            LoadDivisions(inDivision);
            LoadData();
		}

        public bool UseQuickProposal
        {
            get { return mUseQuick; }
        }

        /// <summary>
        /// Null when no type is selected; otherwise the key of the first selected row.
        /// </summary>
        public PrimaryKey ProposalType
        {
            get 
            {
                if (lv_Types.SelectedItems.Count == 0)
                {
                    return null;
                }

                PKListItem<bool> lvi = (PKListItem<bool>)lv_Types.SelectedItems[0];
                return lvi.Key; 
            }
        }

        /// <summary>
        /// PrimaryKey.BuildList turns the user's division keys into the IN list, which is spliced
        /// into the SQL text while Active goes in as a parameter. The division equal to inDivision
        /// is selected; if none matches, the first row is.
        /// </summary>
        private void LoadDivisions(PrimaryKey inDivision)
        {
            List<PrimaryKey> divisions = mConnMgr.GetAllDivisionsForCurrentUser();

            string strCmd = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active AND PK_Index IN " + PrimaryKey.BuildList(divisions, false) +" ORDER BY Name";
            Query sqlDivisions = new Query(mConnMgr, strCmd, "divisions", false);

            sqlDivisions.AddInputParameter("@Active", true);
            DataTable dtDivisions = sqlDivisions.Run();
            sqlDivisions.Close();

            foreach (DataRow row in dtDivisions.Rows)
            {
                PKListItem lvi = new PKListItem(row, row["Name"] as string);
                cb_Division.Items.Add(lvi);
                if (lvi.Key == inDivision)
                {
                    cb_Division.SelectedItem = lvi;
                }
            }

            if (cb_Division.SelectedItem == null)
            {
                cb_Division.SelectedIndex = 0;
            }
        }

		private void LoadData()
		{
            lv_Types.Items.Clear();

            // Types with a null FK_Divisions apply to every division, so they appear whichever
            // division is chosen.
            string strCmd = "SELECT PK_Index, Name, AllowQuickProp FROM prop_types WHERE ClientType=@ClientType AND (FK_Divisions IS NULL OR FK_Divisions=@FK_Divisions) ORDER BY Name";
            Query sqlNewValue = new Query(mConnMgr, strCmd, "prop_types", false);

            sqlNewValue.AddInputParameter("@ClientType", (int)mClientType);
            sqlNewValue.AddInputParameter("@FK_Divisions", ((PKListItem)cb_Division.SelectedItem).Key);
            DataTable dtTypes = sqlNewValue.Run();
            sqlNewValue.Close();

            foreach (DataRow row in dtTypes.Rows)
            {
                PKListItem<bool> lvi = new PKListItem<bool>(row, row["Name"] as string);
                if (AccessControl.Allow(lvi.Key, PrimaryKey.EOwner.eProposalType, AccessControl.EACLPerms.eView))
                {
                    // Each row's Data holds AllowQuickProp, with false passed to Query.ExtractBool
                    // as the fallback.
                    lvi.Data = Query.ExtractBool(row, "AllowQuickProp", false);
                    lv_Types.Items.Add(lvi);
                }
            }

            // A lone type is selected automatically, which through lv_Types_SelectedIndexChanged
            // also enables Save.
            if (lv_Types.Items.Count == 1)
            {
                lv_Types.Items[0].Selected = true;
            }
		}

		/// <summary>
		/// Save is enabled only while a type is selected.
		/// </summary>
		private void lv_Types_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( lv_Types.SelectedItems.Count == 0 )
			{
				b_Save.Enabled = false;
                return;
			}
			PKListItem<bool> lvi = (PKListItem<bool>)lv_Types.SelectedItems[0];
			b_Save.Enabled = true;
		}

		private void lv_Types_DoubleClick(object sender, System.EventArgs e)
		{
			DoSave();
		}

		private void b_Quick_Click(object sender, System.EventArgs e)
		{
            DoQuickProposal();
		}

        /// <summary>
        /// Sets the flag before DoSave, so the caller can read it once the dialog closes with OK.
        /// </summary>
        private void DoQuickProposal()
        {
            mUseQuick = true;
            DoSave();
        }

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			DoSave();
		}

		/// <summary>
		/// Only the OK result tells the caller to read ProposalType; a Cancel result comes from
		/// b_Cancel's DialogResult.
		/// </summary>
		private void DoSave()
		{
			if( lv_Types.SelectedItems.Count == 0 )
			{
				return;
			}
			
			DialogResult = DialogResult.OK;
			Close();
		}

        private void cb_Division_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            LoadData();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewProposal));
            this.label1 = new System.Windows.Forms.Label();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.cb_Division = new System.Windows.Forms.ComboBox();
            this.lv_Types = new System.Windows.Forms.ListView();
            this.ch_Type = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // cb_Division
            // 
            resources.ApplyResources(this.cb_Division, "cb_Division");
            this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Division.FormattingEnabled = true;
            this.cb_Division.Name = "cb_Division";
            this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
            // 
            // lv_Types
            // 
            resources.ApplyResources(this.lv_Types, "lv_Types");
            this.lv_Types.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Type});
            this.lv_Types.FullRowSelect = true;
            this.lv_Types.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lv_Types.Name = "lv_Types";
            this.lv_Types.UseCompatibleStateImageBehavior = false;
            this.lv_Types.View = System.Windows.Forms.View.Details;
            this.lv_Types.SelectedIndexChanged += new System.EventHandler(this.lv_Types_SelectedIndexChanged);
            this.lv_Types.DoubleClick += new System.EventHandler(this.lv_Types_DoubleClick);
            // 
            // ch_Type
            // 
            resources.ApplyResources(this.ch_Type, "ch_Type");
            // 
            // NewProposal
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.lv_Types);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.cb_Division);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label1);
            this.Name = "NewProposal";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}
