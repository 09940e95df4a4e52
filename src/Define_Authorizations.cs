using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Form which allows an admin user to manage authorizations
    /// </summary>


    //
    // There is a main authorization form - List of existing authorizations
    // + add/edit/delete - and the AuthListItems are the list of authorization items
    // - - this form's listview is loaded by calling LoadData()
    //
    // EditAuthorization is the form that handles the adding/editing of the authorizations.
    //

    public class Define_Authorizations : System.Windows.Forms.Form
    {
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Delete;
		private System.Windows.Forms.ListView lv_Auths;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.CheckBox c_ShowAll;
		private System.ComponentModel.Container components = null;
		private ConnMgr mConnMgr;

		public Define_Authorizations(ConnMgr inConnMgr)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;


			LoadData();
		}


		/// <summary>
		/// Loads the listview with all the authorization list items
		/// </summary>
		protected void LoadData()
		{	
			lv_Auths.Items.Clear();

			// Form a query to lookup all the authorizations
			String SQL = "SELECT " + PrimaryKey.KeyFields + ",Descr,ReqEmployment,Deprecated,IsSpecialist FROM authtypes";
			if (!c_ShowAll.Checked)
				SQL += " WHERE Deprecated=0";
			SQL += " ORDER BY Descr";

			// Setup the query and run it
			Query Q = new Query(mConnMgr, SQL, "authtypes");
			System.Data.DataTable dataTable = Q.Run();

			// Form a query to lookup the dependant authorizations
			SQL = "SELECT authdeps.*, contracts.Name AS ContractName FROM authdeps LEFT JOIN contracts ON authdeps.App_Contracts=contracts.PK_Index WHERE FK_AuthType_Base=@FK_AuthType_Base";
			// The same Query object is reused for each authorization's deps, so it is reset before
			// each set of parameters is bound.
			Q.Reset(SQL);

			// Loop through the results and add them to the list
			foreach (System.Data.DataRow row in dataTable.Rows)
			{
				// Create a new list item
				Authorizations.AuthListItem newItem = new Authorizations.AuthListItem(row, row["Descr"] as String);
				lv_Auths.Items.Add(newItem);

				// Reset the query to work with this autkey
				Q.Reset(SQL);
				newItem.Key.AddWhereParms(Q, "@FK_AuthType_Base");
				DataTable lookupTable = Q.Run();

				// Collect the names of the contracts
				String contracts = "";

				foreach (System.Data.DataRow lookupRow in lookupTable.Rows)
				{
					// Each DepListItem constructor runs its own description lookup, so loading
					// costs one extra query per dependency.
					newItem.Add(new Authorizations.DepListItem(mConnMgr, lookupRow));

					if( ! lookupRow.IsNull( "ContractName" ) ) {
						if( contracts.Length > 0 ) {
							contracts += ", ";
						}
						contracts += lookupRow["ContractName"] as String;
					}
				}

				// Authorizations with no contracts never get the second column, so
				// SetContractsList copes with either column count.
				if( contracts.Length > 0 ) {
					newItem.SetContractsList( contracts );
				}
			}

			// The query is closed only after the loop; an exception while loading leaves it open.
			Q.Close();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_Authorizations));
			this.lv_Auths = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Delete = new System.Windows.Forms.Button();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lv_Auths
			// 
			this.lv_Auths.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.lv_Auths.FullRowSelect = true;
			resources.ApplyResources(this.lv_Auths, "lv_Auths");
			this.lv_Auths.Name = "lv_Auths";
			this.lv_Auths.UseCompatibleStateImageBehavior = false;
			this.lv_Auths.View = System.Windows.Forms.View.Details;
			this.lv_Auths.DoubleClick += new System.EventHandler(this.lv_Auths_DoubleClick);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.Name = "b_Cancel";
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// b_Delete
			// 
			resources.ApplyResources(this.b_Delete, "b_Delete");
			this.b_Delete.Name = "b_Delete";
			this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
			// 
			// c_ShowAll
			// 
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// Define_Authorizations
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_ShowAll);
			this.Controls.Add(this.b_Delete);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.lv_Auths);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Define_Authorizations";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			EditAuthorization dialog = new EditAuthorization(mConnMgr, null);

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
				return;

			// The new item is only added to the list here. Nothing is written until Save, so
			// Cancel on this form drops it.
			lv_Auths.Items.Add(dialog.LVI);
		}


		protected void DoEdit()
		{
			// Just return if they don't have an item selected
			if (lv_Auths.SelectedItems.Count == 0)
				return;

			Authorizations.AuthListItem listItem = lv_Auths.SelectedItems[0] as Authorizations.AuthListItem;

			EditAuthorization dialog = new EditAuthorization(mConnMgr, listItem);

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
				return;

			// On a succeessful edit, update the list item
			listItem.UpdateItems();
		}


		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		

		private void b_Delete_Click(object sender, System.EventArgs e)
		{
			
			// Just return if no item is selected
			if (lv_Auths.SelectedItems.Count == 0)
				return;
			

			Authorizations.AuthListItem listItem = lv_Auths.SelectedItems[0] as Authorizations.AuthListItem;

			// Mark the authorization as deleted and it'll be nuked during the next save
			listItem.Deleted = true;
			
		}


		/// <summary>
		/// Saves all an Authorization's dependant items to the database
		/// </summary>
		/// 
		private void SaveDeps(Authorizations.AuthListItem inLVI)
		{
			// Loop through a copy of its dependancies, since deleted new ones are removed from the list
			foreach (Authorizations.DepListItem listItem in new ArrayList(inLVI.Deps))
			{
				// Check for deletion
				if (listItem.Deleted)
				{
					// If this is a newly added one that had been deleted, silently remove it
					if (listItem.New)
					{
						// An item that was never saved has nothing in the database, so dropping it
						// from memory is enough.
						inLVI.Remove(listItem);
						continue;
					}

					string SQL = "DELETE FROM authdeps WHERE " + PrimaryKey.WhereClause;
					NonQuery NQ = new NonQuery(mConnMgr, SQL);
					listItem.Key.AddWhereParms(NQ);
					NQ.Run();
					NQ.Close();
				}

				// Check for change
				else if (listItem.Changed)
				{
					// First handle the main update, changing the authorization
					String SQL = "UPDATE authdeps SET FK_AuthType_Base=@FK_AuthType_Base,";
					// For eUnknown the SQL ends with a trailing comma and key stays null, so
					// key.AddWhereParms would throw. Every dep must have a valid type by the time
					// it is saved.
					PrimaryKey key = null;

					switch(listItem.Type)
					{
						case Authorizations.EType.eLicense:		SQL += "FK_LicenseTypes=@FK"; key = listItem.LicenseKey; break;
						case Authorizations.EType.eAuthorization:	SQL += "FK_AuthTypes=@FK"; key = listItem.AuthorizationKey; break;
						case Authorizations.EType.eReceivable:		SQL += "FK_Receivables=@FK"; key = listItem.ReceivableKey; break;
						case Authorizations.EType.eSkill:			SQL += "FK_Skills=@FK"; key = listItem.SkillKey; break;
						case Authorizations.EType.eTest:			SQL += "FK_TestTypes=@FK"; key = listItem.TestKey; break;
						case Authorizations.EType.eEquipment:		SQL += "FK_Equipment=@FK"; key = listItem.EquipmentKey; break;
						case Authorizations.EType.eCriteria:		SQL += "FK_Criteria=@FK"; key = listItem.CriteriaKey; break;
						case Authorizations.EType.eContract:		SQL += "App_Contracts=@FK"; key = listItem.ContractKey; break;
					}

					SQL += " WHERE " + PrimaryKey.WhereClause;

					NonQuery NQ = new NonQuery(mConnMgr, SQL);
					NQ.AddInputParameter("@FK_AuthType_Base", inLVI.Key);
					listItem.Key.AddWhereParms(NQ);
					key.AddWhereParms(NQ, "@FK");
					// The update reassigns the dep's key from the result of Run, just as the
					// insert does.
					listItem.Key = NQ.Run("authdeps");
					NQ.Close();
				}

				// Check for new items
				else if (listItem.New)
				{
					// This uses the INSERT ... SET form, which is not standard SQL, so the
					// database must accept it.
					String SQL = "INSERT authdeps SET FK_AuthType_Base=@FK_AuthType_Base,";
					PrimaryKey key = null;

					switch(listItem.Type)
					{
						case Authorizations.EType.eLicense:		SQL += "FK_LicenseTypes=@FK"; key = listItem.LicenseKey; break;
						case Authorizations.EType.eAuthorization:	SQL += "FK_AuthTypes=@FK"; key = listItem.AuthorizationKey; break;
						case Authorizations.EType.eReceivable:		SQL += "FK_Receivables=@FK"; key = listItem.ReceivableKey; break;
						case Authorizations.EType.eSkill:			SQL += "FK_Skills=@FK"; key = listItem.SkillKey; break;
						case Authorizations.EType.eTest:			SQL += "FK_TestTypes=@FK"; key = listItem.TestKey; break;
						case Authorizations.EType.eEquipment:		SQL += "FK_Equipment=@FK"; key = listItem.EquipmentKey; break;
						case Authorizations.EType.eCriteria:		SQL += "FK_Criteria=@FK"; key = listItem.CriteriaKey; break;
						case Authorizations.EType.eContract:		SQL += "APP_Contracts=@FK"; key = listItem.ContractKey; break;
					}

					NonQuery NQ = new NonQuery(mConnMgr, SQL);
					NQ.AddInputParameter("@FK_AuthType_Base", inLVI.Key);
					key.AddWhereParms(NQ, "@FK");
					listItem.Key = NQ.Run("authdeps");
					NQ.Close();
				}
			}
		}
		

		/// <summary>
		/// Items are saved in list order and each statement runs on its own with no transaction. A
		/// failure partway through leaves the earlier rows written and the form still open.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			
			// Check for modifications of the existing authorizations
			foreach (Authorizations.AuthListItem listItem in lv_Auths.Items)
			{
				// Check for deletion
				if (listItem.Deleted)
				{
					// If this item's new then it has never been saved, so just ignore it
					if (listItem.New == false)
					{
						// Form a SQL statement
						String SQL = "DELETE FROM authtypes WHERE " + PrimaryKey.WhereClause;

						// Create the query and execute it
						NonQuery NQ = new NonQuery(mConnMgr, SQL);
						listItem.Key.AddWhereParms(NQ);
						NQ.Run();
						NQ.Close();

						// Whack away everything under it in the database - We don't rely on the
						// contents of listItem.Deps becuse it might not contain all of 'em
						SQL = "DELETE FROM authdeps WHERE FK_AuthType_Base=@FK_AuthType_Base";
						NQ = new NonQuery(mConnMgr, SQL);
						listItem.Key.AddWhereParms(NQ, "@FK_AuthType_Base");
						NQ.Exec();
						NQ.Close();
					}
				}

				// Check for new item
				else if (listItem.New)
				{
					// Form the SQL
					String SQL = "INSERT authtypes SET Descr=@Descr, ReqEmployment=@ReqEmployment, Deprecated=@Deprecated, IsSpecialist=@IsSpecialist";

					// Create and setup the query
					NonQuery NQ = new NonQuery(mConnMgr, SQL);
					NQ.AddInputParameter("@Descr", listItem.Text);
					NQ.AddInputParameter("@ReqEmployment", listItem.RequiredForEmployment);
					NQ.AddInputParameter("@Deprecated", listItem.Deprecated);
					NQ.AddInputParameter("@IsSpecialist", listItem.Specialist);

					// Run the query and save the primary key for the updated item
					listItem.Key = NQ.Run("authtypes");
					NQ.Close();

					// Save all the dependant items
					SaveDeps(listItem);
				}

				// Check for modification
				else if (listItem.Changed)
				{
					// Form the SQL
					String SQL = "UPDATE authtypes SET Descr=@Descr, ReqEmployment=@ReqEmployment, Deprecated=@Deprecated, IsSpecialist=@IsSpecialist WHERE " +
						PrimaryKey.WhereClause;

					// Create and setup the query
					NonQuery NQ = new NonQuery(mConnMgr, SQL);
					listItem.Key.AddWhereParms(NQ);
					NQ.AddInputParameter("@Descr", listItem.Text);
					NQ.AddInputParameter("@ReqEmployment", listItem.RequiredForEmployment);
					NQ.AddInputParameter("@Deprecated", listItem.Deprecated);
					NQ.AddInputParameter("@IsSpecialist", listItem.Specialist);

					// Run the query
					NQ.Run();
					NQ.Close();

					// Save all the dependant items
					SaveDeps(listItem);
				}
			}

			// Indicate a successful edit
			DialogResult = DialogResult.OK;

			// Close the window
			Close();
			
		}


		private void lv_Auths_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void c_ShowAll_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadData();
		}

    }
}
