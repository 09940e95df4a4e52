/*
 * Edits one employee's firearm registrations in memory and writes them to the firearms table only
 * when Save is pressed. LoadData lists one RegEntry per firearms row for the employee and keeps
 * the same objects in mRegs. Add, Edit and Delete change those entries and the list, but none of
 * them touches the database. Save walks mRegs and picks DELETE, INSERT or UPDATE from each entry's
 * flags. After each write it adds a history entry and records an event on the employee, then
 * closes with OK. Cancel closes with DialogResult.Cancel without writing anything.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using Devart.Data.MySql;


namespace HQ
{
	public class FirearmRegistry : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ColumnHeader ch_Type;
        private System.Windows.Forms.ColumnHeader ch_Size;
		private System.Windows.Forms.ColumnHeader ch_SerialNum;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Delete;
		private System.Windows.Forms.ListView lv_Items;
		private System.Windows.Forms.ColumnHeader ch_Descr;
		
		/// <summary>
		/// Connection used for the load, for the subitem name lookups and for every statement run
		/// in Save.
		/// </summary>
		private ConnMgr mConnMgr;
        /// <summary>
        /// Key of the employee who owns the registrations. It filters the load and is written into
        /// FK_Employees and the history entries on save.
        /// </summary>
        private PrimaryKey mEmployeeKey;
        /// <summary>
        /// The entries Save iterates; these are the same objects that sit in lv_Items, so edits
        /// made through the list are seen here.
        /// </summary>
        private System.Collections.ArrayList mRegs = new System.Collections.ArrayList();
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FirearmRegistry(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// copy references
			//
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;

		    //
		    // load the data
		    //
			LoadData();
		}
        #region Load

        protected void LoadData()
        {
			
            string sql = "SELECT * FROM firearms WHERE FK_Employees=@FK_Employees";
            Query query = new Query(mConnMgr, sql, "firearms", false);
            // Binds the employee key under the @FK_Employees name used in the SQL above.
            mEmployeeKey.AddWhereParms(query, "@FK_Employees");
            DataTable dataTable = query.Run();
            query.Close();

            foreach (DataRow row in dataTable.Rows)
            {
                // RegEntry is itself a ListViewItem, so the object is added straight to the list
                // and also kept in mRegs.
                Firearms.RegEntry reg = new Firearms.RegEntry(mConnMgr, row);
                lv_Items.Items.Add(reg);
                mRegs.Add(reg);
            }
        }
        #endregion

		/// <summary>
		/// Returns the first selected row, or null when nothing is selected; the cast works because
		/// every item in lv_Items is added as a RegEntry.
		/// </summary>
		protected Firearms.RegEntry Selection
		{
			get
			{
				if (lv_Items.SelectedItems.Count == 0)
					return null;

				return (Firearms.RegEntry)lv_Items.SelectedItems[0];
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirearmRegistry));
			this.lv_Items = new System.Windows.Forms.ListView();
			this.ch_Descr = new System.Windows.Forms.ColumnHeader();
			this.ch_SerialNum = new System.Windows.Forms.ColumnHeader();
			this.ch_Type = new System.Windows.Forms.ColumnHeader();
			this.ch_Size = new System.Windows.Forms.ColumnHeader();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Delete = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items, "lv_Items");
			this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Descr,
            this.ch_SerialNum,
            this.ch_Type,
            this.ch_Size});
			this.lv_Items.FullRowSelect = true;
			this.lv_Items.Name = "lv_Items";
			this.lv_Items.UseCompatibleStateImageBehavior = false;
			this.lv_Items.View = System.Windows.Forms.View.Details;
			this.lv_Items.DoubleClick += new System.EventHandler(this.lv_Items_DoubleClick);
			// 
			// ch_Descr
			// 
			resources.ApplyResources(this.ch_Descr, "ch_Descr");
			// 
			// ch_SerialNum
			// 
			resources.ApplyResources(this.ch_SerialNum, "ch_SerialNum");
			// 
			// ch_Type
			// 
			resources.ApplyResources(this.ch_Type, "ch_Type");
			// 
			// ch_Size
			// 
			resources.ApplyResources(this.ch_Size, "ch_Size");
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
			// b_Delete
			// 
			resources.ApplyResources(this.b_Delete, "b_Delete");
			this.b_Delete.Name = "b_Delete";
			this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
			// 
			// FirearmRegistry
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Delete);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Items);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FirearmRegistry";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Opens the edit dialog with no entry to create a new one. If the user cancels, nothing
		/// changes; otherwise the entry is added to the list and to mRegs and is written only when
		/// Save is pressed.
		/// </summary>
		private void b_Add_Click(object sender, System.EventArgs e)
		{
			EditFirearmRegistration dlg = new EditFirearmRegistration(mConnMgr, null);
			DialogResult result = dlg.ShowDialog(this);
			if (result == DialogResult.Cancel)
				return;

			Firearms.RegEntry reg = dlg.RegEntry;

			lv_Items.Items.Add(reg);
			mRegs.Add(reg);
		}

		/// <summary>
		/// Shared by the Edit button and a double click. It edits the selected entry in place, and
		/// after OK it refreshes the row's subitems so that the new type and caliber names show.
		/// </summary>
		protected void DoEdit()
		{
			Firearms.RegEntry reg = Selection;
			if (reg == null)
				return;

			EditFirearmRegistration dlg = new EditFirearmRegistration(mConnMgr, reg);
			DialogResult result = dlg.ShowDialog(this);
			if (result == DialogResult.Cancel)
				return;

			reg.UpdateSubItems(mConnMgr);
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}


		private void lv_Items_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		/// <summary>
		/// Asks for confirmation, then flags the entry as Deleted and takes it out of both the list
		/// and mRegs.
		/// </summary>
		private void b_Delete_Click(object sender, System.EventArgs e)
		{
			Firearms.RegEntry reg = Selection;
			if (reg == null)
				return;

			DialogResult result = MessageBox.Show(
				"Are you sure that you want to delete this firearm registration?", 
				"Delete Registration", 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Question);
			if (result != DialogResult.Yes)
				return;

			reg.Deleted = true;

			lv_Items.Items.Remove(reg);
			mRegs.Remove(reg);
		}

		/// <summary>
		/// Handles each entry with at most one branch, tested in the order Deleted, New, Changed;
		/// loaded entries that were not changed are skipped. Every history entry's detail is the
		/// description and serial number joined by a space, for example "Sidearm A123".
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
            foreach (Firearms.RegEntry reg in mRegs)
            {
                if (reg.Deleted)
                {
                    // The row is found by the entry's own key through PrimaryKey.WhereClause.
                    string sql = "DELETE FROM firearms WHERE " + PrimaryKey.WhereClause;
                    NonQuery nonQuery = new NonQuery(mConnMgr, sql);
                    reg.Key.AddWhereParms(nonQuery);
                    nonQuery.Run();

                    Employee.AddHistoryEntry(
                        mEmployeeKey,
                        mConnMgr,
                        Employee.EEvents.eUnRegisteredFirearm,
                        "Unregistered firearm",
                        String.Format(
                        "{0} {1}",
                        reg.Descr,
                        reg.SerialNumber));

                    Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eUnRegisteredFirearm, reg.Descr);
                }
                else if (reg.New)
                {
                    string sql =
                    "INSERT firearms SET " +
                    "FK_Employees=@FK_Employees," +
                    "Descr=@Descr," +
                    "SerialNum=@SerialNum," +
                    "FK_FirearmTypes=@FK_FirearmTypes," +
                    "FK_FirearmCalibers=@FK_FirearmCalibers";

                    NonQuery nonQuery = new NonQuery(mConnMgr, sql);
                    nonQuery.AddInputParameter("@FK_Employees", mEmployeeKey);
                    nonQuery.AddInputParameter("@Descr", reg.Descr);
                    nonQuery.AddInputParameter("@SerialNum", reg.SerialNumber);
                    nonQuery.AddInputParameter("@FK_FirearmTypes", reg.Type);
                    nonQuery.AddInputParameter("@FK_FirearmCalibers", reg.Size);

                    // Run("firearms") returns the key of the inserted row, which is stored so that
                    // the entry now refers to that row.
                    reg.Key = nonQuery.Run("firearms");

                    Employee.AddHistoryEntry(
                        mEmployeeKey,
                        mConnMgr,
                        Employee.EEvents.eRegisteredFirearm,
                        "Registered firearm",
                        String.Format(
                        "{0} {1}",
                        reg.Descr,
                        reg.SerialNumber));

                    Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eRegisteredFirearm, reg.Descr);
                }
                else if (reg.Changed)
                {
                    string sql =
                        "UPDATE firearms SET " +
                        "FK_Employees=@FK_Employees," +
                        "Descr=@Descr," +
                        "SerialNum=@SerialNum," +
                        "FK_FirearmTypes=@FK_FirearmTypes," +
                        "FK_FirearmCalibers=@FK_FirearmCalibers " +
                        "WHERE " + PrimaryKey.WhereClause;

                    // The WHERE parameters come from the entry's key; the SET parameters below
                    // rewrite every column, including FK_Employees set to this employee.
                    NonQuery nonQuery = new NonQuery(mConnMgr, sql);
                    reg.Key.AddWhereParms(nonQuery);
                    nonQuery.AddInputParameter("@FK_Employees", mEmployeeKey);
                    nonQuery.AddInputParameter("@Descr", reg.Descr);
                    nonQuery.AddInputParameter("@SerialNum", reg.SerialNumber);
                    nonQuery.AddInputParameter("@FK_FirearmTypes", reg.Type);
                    nonQuery.AddInputParameter("@FK_FirearmCalibers", reg.Size);

                    nonQuery.Run();

                    Employee.AddHistoryEntry(
                        mEmployeeKey,
                        mConnMgr,
                        Employee.EEvents.eUpdatedFirearm,
                        "Updated firearm",
                        String.Format(
                        "{0} {1}",
                        reg.Descr,
                        reg.SerialNumber));

                    Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eUpdatedFirearm, reg.Descr);
                }
            }

            // Setting DialogResult to OK before Close lets the caller that opened the dialog see
            // that changes were saved.
            DialogResult = DialogResult.OK;
            Close();
		}

    }
}
