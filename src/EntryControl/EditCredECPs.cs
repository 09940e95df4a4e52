/*
 * Lists and edits the door access grants of one credential, using the connection manager and
 * credential key given to the constructor. LoadData fills the list from actions_doorusers joined
 * to actions_doors. Adding asks for a door, offering only active doors that pass
 * AccessControl.Allow with list permission, then asks for a level through GetAccessType and
 * inserts a row. Editing asks only for a new level and updates the selected row by its key. Both
 * add and edit end by calling LoadData, so the list is rebuilt from the database instead of being
 * patched in place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace HQ.EntryControl
{
    /// <summary>
    /// Summary description for EditCredECPs.
    /// </summary>
    public class EditCredECPs : System.Windows.Forms.Form
    {
        /// <summary>
        /// Every Query and NonQuery in this form runs through this connection manager.
        /// </summary>
        private ConnMgr mConnMgr = null;
        private PrimaryKey mCredKey = null;

		private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Has one item per actions_doorusers row, showing name, code and access text. Each item
        /// also carries its row key and access type.
        /// </summary>
        private System.Windows.Forms.ListView lv_CredMap;
		private System.Windows.Forms.ColumnHeader ch_ECP;
		private System.Windows.Forms.ColumnHeader ch_DoorCode;
		private System.Windows.Forms.ColumnHeader ch_AccessType;
        private System.Windows.Forms.Button b_Close;
        private System.Windows.Forms.Button b_Edit;
        private System.Windows.Forms.Button b_Add;

        /// <summary>
        /// Entry control point access map for a credential.
        /// </summary>
        /// <param name="inConnMgr">Connection manager.</param>
        /// <param name="inCredKey">Credential key.</param>
        public EditCredECPs(ConnMgr inConnMgr,PrimaryKey inCredKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Both fields must be set before LoadData, because its query uses them.
			mConnMgr = inConnMgr;
            mCredKey = inCredKey;

            //
            // Load data for this credential
            //
            LoadData();
        }

        //
        // Load data for editing
        //
        private void LoadData()
        {
            // The list is cleared first so that each reload replaces the items instead of
            // appending duplicates.
            lv_CredMap.Items.Clear();

            //
            // Build the list of entry control points for this credential
            //
            string tSelect = "SELECT actions_doorusers.*, actions_doors.Descr, actions_doors.DoorCode "
                + "FROM actions_doorusers INNER JOIN actions_doors ON actions_doorusers.FK_ActionDoors=actions_doors.PK_Index "
                + "WHERE FK_Credentials=@FK_Credentials";
            Query tQuery = new Query(mConnMgr,tSelect,"actions_doorusers",false);
            tQuery.AddInputParameter("@FK_Credentials",mCredKey);
            DataTable tTable = tQuery.Run();
            tQuery.Close();

            // An empty result leaves the list empty.
            foreach(DataRow tRow in tTable.Rows)
            {
                string tName = "";
                string tCode = "";

                // A null door link marks a company-wide or site-wide grant. For those rows, name
                // and code come from the access code columns instead of from the joined door.
                if(tRow.IsNull("FK_ActionDoors"))
                {
                    if(tRow.IsNull("SiteCodeAccess"))
                    {
                        tName = "Company Access";
                        tCode = String.Format("{0}",tRow["BaseCodeAccess"]);
                    }
                    else
                    {
                        tName = "Site Access";
                        // Site access joins both codes with a dash, so a base of 12 and a site of
                        // 3 show as "12-3".
                        tCode = String.Format("{0}-{1}",tRow["BaseCodeAccess"],tRow["SiteCodeAccess"]);
                    }
                }
                else
                {
                    // Door-specific rows take their name and code from the joined actions_doors
                    // columns.
                    tName = tRow["Descr"] as string;
                    tCode = tRow["DoorCode"] as string;
                }

                // AccessType is stored as an int and cast to the enum. A number outside the four
                // defined values still casts, and DoorAccess then shows "<Unknown>".
                EntryControlPoint.EDoorAccessType tType = (EntryControlPoint.EDoorAccessType)(int)tRow["AccessType"];

                string[] tStrings = {tName,tCode,EntryControlPoint.DoorAccess(tType)};
                // The item is built from the row so that it carries the record's key, which DoEdit
                // uses in its WHERE clause.
                PKListItem<EntryControlPoint.EDoorAccessType> tLVI = new PKListItem<EntryControlPoint.EDoorAccessType>(tRow,tStrings);
                // Data keeps the current level so that DoEdit can preselect it without parsing the
                // text column.
                tLVI.Data = tType;
                lv_CredMap.Items.Add(tLVI);
            }
        }

        //
        // Get the access level
        //
        private bool GetAccessType(ref EntryControlPoint.EDoorAccessType outAccess,EntryControlPoint.EDoorAccessType inDefAccessType)
        {
            // outAccess is set first so that a cancelled dialog leaves it at the default. Callers
            // still rely on the bool return value.
            outAccess = inDefAccessType;

            PKListDialog tDialog = new PKListDialog("Select Access Level","Select the access level for this credential:",false);
            tDialog.AddColumn("Access Level");

            // Each of the four levels becomes a row keyed by its enum value cast to long. The row
            // equal to inDefAccessType is preselected.
            EntryControlPoint.EDoorAccessType tType = EntryControlPoint.EDoorAccessType.eNoAccess;
            PKListItem tLVI = new PKListItem(new PrimaryKey((long)tType,PrimaryKey.EOwner.eUnknown),EntryControlPoint.DoorAccess(tType));
            tDialog.AddRow(tLVI,tType == inDefAccessType);

            tType = EntryControlPoint.EDoorAccessType.eFullAccess;
            tLVI = new PKListItem(new PrimaryKey((long)tType,PrimaryKey.EOwner.eUnknown),EntryControlPoint.DoorAccess(tType));
            tDialog.AddRow(tLVI,tType == inDefAccessType);

            tType = EntryControlPoint.EDoorAccessType.eOnDutyOnly;
            tLVI = new PKListItem(new PrimaryKey((long)tType,PrimaryKey.EOwner.eUnknown),EntryControlPoint.DoorAccess(tType));
            tDialog.AddRow(tLVI,tType == inDefAccessType);

            tType = EntryControlPoint.EDoorAccessType.eOnDutyStrict;
            tLVI = new PKListItem(new PrimaryKey((long)tType,PrimaryKey.EOwner.eUnknown),EntryControlPoint.DoorAccess(tType));
            tDialog.AddRow(tLVI,tType == inDefAccessType);

            // Cancel returns false and changes nothing.
            if(tDialog.ShowDialog(this) == DialogResult.Cancel)
                return false;

            // The chosen row's key index is cast back to the enum, so an index of 2 gives
            // eOnDutyOnly.
            outAccess = (EntryControlPoint.EDoorAccessType)(int)tDialog.LVI.Key.Index;
            return true;
        }

        //
        // Add a new ECP
        //
        private void b_Add_Click(object sender,EventArgs e)
        {
            //
            // Get the entry control point
            //
            PKListDialog tDialog = new PKListDialog("Select ECP","Select the Entry Control Point inorder to specify the access",false);
            tDialog.AddColumn("Entry Control Point");

            string tSelect = "SELECT PK_Index, Descr FROM actions_doors WHERE Active=@Active";
            Query tQuery = new Query(mConnMgr,tSelect,"actions_doors",false);
            tQuery.AddInputParameter("@Active",true);
            DataTable tTable = tQuery.Run();
            tQuery.Close();

            foreach(DataRow tRow in tTable.Rows)
            {
                // Each door is checked with list permission, and doors that fail the check never
                // appear in the dialog.
                PrimaryKey tPK = new PrimaryKey(tRow,PrimaryKey.EOwner.eUnknown);
                if(!AccessControl.Allow(tPK,PrimaryKey.EOwner.eDoor,AccessControl.EACLPerms.eList))
                    continue;
                tDialog.AddRow(tRow,tRow["Descr"] as string,false);
            }

            if(tDialog.ShowDialog(this) == DialogResult.Cancel)
                return;

            // The dialog's Selection is the key of the chosen door row.
            PrimaryKey tDoorKey = tDialog.Selection;

            // The default of eNoAccess preselects "No Access". Cancelling this second dialog
            // abandons the add with nothing written.
            EntryControlPoint.EDoorAccessType tType = EntryControlPoint.EDoorAccessType.eNoAccess;
            if(!GetAccessType(ref tType,EntryControlPoint.EDoorAccessType.eNoAccess))
                return;

            // Nothing here looks for an existing grant for the same door, so picking that door
            // again adds another row.
            string tInsert = "INSERT actions_doorusers SET FK_Credentials=@FK_Credentials, "
                + "AccessType=@AccessType, FK_ActionDoors=@FK_ActionDoors";
            NonQuery tNonQuery = new NonQuery(mConnMgr,tInsert);
            tNonQuery.AddInputParameter("@FK_Credentials",mCredKey);
            // The enum is written as its int value, matching the int read in LoadData.
            tNonQuery.AddInputParameter("@AccessType",(int)tType);
            tNonQuery.AddInputParameter("@FK_ActionDoors",tDoorKey);
            tNonQuery.Run();
            tNonQuery.Close();

            //
            // Reload the data
            //
            LoadData();

		}

        //
        // Edit an ECP
        //
        private void b_Edit_Click(object sender,EventArgs e)
        {
            // The Edit button and a double-click on the list both go through DoEdit.
            DoEdit();
        }

        private void lv_CredMap_DoubleClick(object sender,EventArgs e)
        {
            DoEdit();
        }

        private void DoEdit()
        {
            // With nothing selected the edit does nothing. Otherwise only the first selected item
            // is used.
            if(lv_CredMap.SelectedItems.Count == 0)
                return;

            // The cast holds because LoadData adds only this item type to the list.
            PKListItem<EntryControlPoint.EDoorAccessType> tLVI = (PKListItem<EntryControlPoint.EDoorAccessType>)lv_CredMap.SelectedItems[0];
            EntryControlPoint.EDoorAccessType tType = tLVI.Data;
            // The current level is passed as the default, so it is preselected. Cancelling leaves
            // the row untouched.
            if(!GetAccessType(ref tType,tLVI.Data))
                return;

            // Only AccessType changes. The row is found by the key the item carried from LoadData.
            string tUpdate = "UPDATE actions_doorusers SET AccessType=@AccessType WHERE " + PrimaryKey.WhereClause;
            NonQuery tNonQuery = new NonQuery(mConnMgr,tUpdate);
            tLVI.Key.AddWhereParms(tNonQuery);
            tNonQuery.AddInputParameter("@AccessType",(int)tType);
            tNonQuery.Run();
            tNonQuery.Close();

            //
            // Reload the data
            //
            LoadData();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on explicit disposal.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditCredECPs));
            this.lv_CredMap = new System.Windows.Forms.ListView();
            this.ch_ECP = new System.Windows.Forms.ColumnHeader();
            this.ch_DoorCode = new System.Windows.Forms.ColumnHeader();
            this.ch_AccessType = new System.Windows.Forms.ColumnHeader();
            this.b_Close = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Add = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_CredMap
            // 
            resources.ApplyResources(this.lv_CredMap, "lv_CredMap");
            this.lv_CredMap.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_ECP,
            this.ch_DoorCode,
            this.ch_AccessType});
            this.lv_CredMap.FullRowSelect = true;
            this.lv_CredMap.Name = "lv_CredMap";
            this.lv_CredMap.UseCompatibleStateImageBehavior = false;
            this.lv_CredMap.View = System.Windows.Forms.View.Details;
            this.lv_CredMap.DoubleClick += new System.EventHandler(this.lv_CredMap_DoubleClick);
            // 
            // ch_ECP
            // 
            resources.ApplyResources(this.ch_ECP, "ch_ECP");
            // 
            // ch_DoorCode
            // 
            resources.ApplyResources(this.ch_DoorCode, "ch_DoorCode");
            // 
            // ch_AccessType
            // 
            resources.ApplyResources(this.ch_AccessType, "ch_AccessType");
            // 
            // b_Close
            // 
            resources.ApplyResources(this.b_Close, "b_Close");
            this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Close.Name = "b_Close";
            this.b_Close.UseVisualStyleBackColor = true;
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
            // EditCredECPs
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.b_Close);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.lv_CredMap);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditCredECPs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

		}
		#endregion
	}
}
