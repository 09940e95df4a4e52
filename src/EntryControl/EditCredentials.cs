/*
 * Lists the credentials belonging to one owner, given as a key and an owner type, and opens
 * editors for them. LoadData queries by owner and key, shows the codes with an Active/Inactive
 * label, and keeps only rows the user may list. It runs on construction and after an add or edit
 * returns OK. Add opens EditCredential for a new credential of the same owner, while Edit and
 * double-click open it on the selected credential. ACL and Access open the ACL editor and
 * EditCredECPs on the selected credential.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using HQ.ACL;
using System.Data;
using static HQ.EntryControl.EntryControlPoint;

namespace HQ.EntryControl
{
    public class EditCredentials : Form
    {
        private ConnMgr mConnMgr;
        /// <summary>
        /// The owner type and key together pick whose credentials are listed and who owns any
        /// credential added here.
        /// </summary>
        private PrimaryKey.EOwner mOwner;
        private PrimaryKey mOwnerKey;

        #region Constructors

        public EditCredentials(ConnMgr inConnMgr, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mOwner = inOwner;
            mOwnerKey = inOwnerKey;

            LoadData();
        }

        #endregion
        private void LoadData()
        {
            // Clear the credential list
            lv_Creds.Items.Clear();

            // Load all passes for this owner
            string s = "SELECT * FROM credentials WHERe Owner=@Owner AND OwnerKey=@OwnerKey";

            Query q = new Query(mConnMgr, s, "credentials");
            q.AddInputParameter("@Owner", (int)mOwner);
            q.AddInputParameter("@OwnerKey", mOwnerKey);
            DataTable dt = q.Run();
            q.Close();

            // For each one, create an item in the list
            foreach (DataRow row in dt.Rows)
            {
                Boolean bActive = Query.ExtractBool(row, "Active", false);

                // The order must match the column headers: badge code, site code, base code,
                // status.
                string[] cols = new string[]
                {
                    row["CardCode"] as string,
                    row["CardSiteCode"] as string,
                    row["CardBaseCode"] as string,
                    bActive ? "Active" : "Inactive"
                };

                PKListItem item = new PKListItem(row, cols);
                // Permission is checked per credential, using the credential owner type.
                if (AccessControl.Allow(item.Key, PrimaryKey.EOwner.eCredential, AccessControl.EACLPerms.eList))
                {
                    // Add it to the list
                    lv_Creds.Items.Add(item);
                }
            }
        }

        // If they click the 'add' button, create the new credential
        private void b_Add_Click(object sender, EventArgs e)
        {
            // Passes the owner so the new credential is saved against it; no existing credential
            // is loaded.
            EditCredential ee = new EditCredential(mConnMgr, mOwnerKey, mOwner);
            if (ee.ShowDialog(this) == DialogResult.OK)
            {
                LoadData();
            }
        }

        /// <summary>
        /// Shared by the Edit button and double-click. The permission check uses the owner's key
        /// and type with eList, not the selected credential's key.
        /// </summary>
        private void DoEdit()
        {
            // Just ignore this if no credential is selected
            if (lv_Creds.SelectedItems.Count == 0)
            {
                return;
            }

            // Get the selected item
            PKListItem key = (PKListItem)lv_Creds.SelectedItems[0];

            // If we don't have permission, just bail
            if (!AccessControl.Allow(mOwnerKey, mOwner, AccessControl.EACLPerms.eList))
            {
                return;
            }
            // Create the editor on the selected item
            EditCredential ee = new EditCredential(mConnMgr, key.Key);
            if (ee.ShowDialog(this) == DialogResult.OK)
            {
                LoadData();
            }
        }
        // If they do the edit button, call the edit
        private void b_Edit_Click(object sender, EventArgs e)
        {
            DoEdit();
        }

        // If they do the ACL button...
        private void b_ACL_Click(object sender, EventArgs e)
        {
            // Just ignore this if no credential is selected
            if (lv_Creds.SelectedItems.Count == 0)
            {
                return;
            }

            // Get the selected item
            PKListItem key = (PKListItem)lv_Creds.SelectedItems[0];

            // Create the window to edit the ACLs
            EditACLs eAcl = new EditACLs(mConnMgr, key.Key, PrimaryKey.EOwner.eCredential,
                AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, "Entry Control Point"));
            // The map given to the ACL editor is built from the full permission mask.
            eAcl.ShowDialog(this);
        }

        private void lv_Creds_DoubleClick(object sender, EventArgs e)
        {
            DoEdit();
        }

        private void b_Access_Click(object sender, EventArgs e)
        {
            // Just ignore this if no credential is selected
            if (lv_Creds.SelectedItems.Count == 0)
            {
                return;
            }

            // Get the selected item
            PKListItem key = (PKListItem)lv_Creds.SelectedItems[0];

            // Opens EditCredECPs on the selected credential's key; the list is not reloaded
            // afterwards.
            EditCredECPs eC = new EditCredECPs(mConnMgr, key.Key);
            eC.ShowDialog(this);
        }

        /// <summary>
        /// Disposes designer components only when called from code, then lets Form release the
        /// rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// MultiSelect keeps the ListView default of true, so several rows can be selected; each
        /// handler uses only the first.
        /// </summary>
        private ListView lv_Creds;
        private ColumnHeader ch_BadgeCode;
        private ColumnHeader ch_SiteCode;
        private ColumnHeader ch_BaseCode;
        private ColumnHeader ch_Status;
        private Button b_Edit;
        private Button b_ACL;
        private Button b_Add;
        /// <summary>
        /// Has DialogResult Cancel, but this form sets no CancelButton, so Esc does not trigger it.
        /// </summary>
        private Button b_Close;
        private Button b_Access;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCredentials));
            this.lv_Creds = new ListView();
            this.ch_BadgeCode = new ColumnHeader();
            this.ch_SiteCode = new ColumnHeader();
            this.ch_BaseCode = new ColumnHeader();
            this.ch_Status = new ColumnHeader();
            this.b_Edit = new Button();
            this.b_ACL = new Button();
            this.b_Add = new Button();
            this.b_Close = new Button();
            this.b_Access = new Button();
            this.SuspendLayout();
            // 
            // lv_Creds
            // 
            resources.ApplyResources(this.lv_Creds, "lv_Creds");
            this.lv_Creds.Columns.AddRange(new ColumnHeader[] {
                this.ch_BadgeCode,
                this.ch_SiteCode,
                this.ch_BaseCode,
                this.ch_Status});
            this.lv_Creds.FullRowSelect = true;
            this.lv_Creds.Name = "lv_Creds";
            this.lv_Creds.UseCompatibleStateImageBehavior = false;
            this.lv_Creds.View = View.Details;
            this.lv_Creds.DoubleClick += new EventHandler(this.lv_Creds_DoubleClick);
            // 
            // ch_BadgeCode
            // 
            resources.ApplyResources(this.ch_BadgeCode, "ch_BadgeCode");
            // 
            // ch_SiteCode
            // 
            resources.ApplyResources(this.ch_SiteCode, "ch_SiteCode");
            // 
            // ch_BaseCode
            // 
            resources.ApplyResources(this.ch_BaseCode, "ch_BaseCode");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new EventHandler(this.b_Edit_Click);
            // 
            // b_ACL
            // 
            resources.ApplyResources(this.b_ACL, "b_ACL");
            this.b_ACL.Name = "b_ACL";
            this.b_ACL.UseVisualStyleBackColor = true;
            this.b_ACL.Click += new EventHandler(this.b_ACL_Click);
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new EventHandler(this.b_Add_Click);
            // 
            // b_Close
            // 
            resources.ApplyResources(this.b_Close, "b_Close");
            this.b_Close.DialogResult = DialogResult.Cancel;
            this.b_Close.Name = "b_Close";
            this.b_Close.UseVisualStyleBackColor = true;
            // 
            // b_Access
            // 
            resources.ApplyResources(this.b_Access, "b_Access");
            this.b_Access.Name = "b_Access";
            this.b_Access.UseVisualStyleBackColor = true;
            this.b_Access.Click += new EventHandler(this.b_Access_Click);
            // 
            // EditCredentials
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.b_Access);
            this.Controls.Add(this.b_Close);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_ACL);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.lv_Creds);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditCredentials";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
