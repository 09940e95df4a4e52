/*
 * Dialog for choosing the options of an authorization report. It fills the authorization list from
 * the authtypes table, sorted by description, and starts the other two lists on their first
 * entries. Save and Cancel close it with OK or Cancel. The caller then reads the choices through
 * the properties, which translate list positions and checkbox states into report options.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using HQ;

namespace HQ
{
	public class RptAuthorizations : System.Windows.Forms.Form
	{
		public RptAuthorizations(ConnMgr inConnMgr)
		{
    		InitializeComponent();
            // Load the authorizations
            string sql = "SELECT * FROM authtypes ORDER BY Descr";
            Query q = new Query(inConnMgr, sql, "authtypes");
            DataTable dt = q.Run();
            
            // Every index-based property reads SelectedIndex, so each list starts on a defined
            // entry.
            cb_Class.SelectedIndex = 0;
            
            // Populate the combo box.
            cb_Auth.DataSource = dt;
            // SelectedValue then holds the row's key column, which Auth casts to long.
            cb_Auth.ValueMember = PrimaryKey.IndexField;
            cb_Auth.DisplayMember = "Descr";
            
            cb_Perm.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds a key from the selected row's id, with the owner left unknown. It expects a row
        /// to be selected.
        /// </summary>
        public PrimaryKey Auth
        {
        	get
        	{
        		return new PrimaryKey((long) cb_Auth.SelectedValue, 
        		                      PrimaryKey.EOwner.eUnknown);
        	}
        }
        
        public string AuthName
        {
        	get
        	{
        		return cb_Auth.Text;
        	}
        }

		/// <summary>
		/// Entry 0 means no permission filter. Entries 1, 2 and 3 select granted, suspended and
		/// denied, so exactly one of the next three properties is true whenever this one is.
		/// </summary>
		public bool  LimitByPermission
		{
			get
			{
				return cb_Perm.SelectedIndex > 0;
			}
		}
		
		public bool LimitToGranted
		{
			get
			{
				return cb_Perm.SelectedIndex == 1;
			}
		}

		public bool LimitToSuspended
		{
			get
			{
				return cb_Perm.SelectedIndex == 2;
			}
		}

		public bool LimitToDenied
		{
			get
			{
				return cb_Perm.SelectedIndex == 3;
			}
		}

		public bool IncludeAddresses
		{
			get
			{
				return c_Addresses.Checked;
			}
		}
				
		public bool IncludeInactive
		{
			get
			{
				return c_Inactive.Checked;
			}
		}
		
		public bool IncludeSSN
		{
			get
			{
				return c_SSNs.Checked;
			}
		}
		
		public bool IncludeDOB
		{
			get
			{
				return c_DOBs.Checked;
			}
		}

		/// <summary>
		/// Entries 0, 1 and 2 map to employee, applicant and contractor. Any other index, including
		/// -1 when nothing is selected, falls back to employee.
		/// </summary>
		public Employee.EClassification Classification
		{
			get
			{
				switch(cb_Class.SelectedIndex)
				{
				default:
				case 0:
					return Employee.EClassification.eEmployee;
				case 1:
					return Employee.EClassification.eApplicant;
				case 2:
					return Employee.EClassification.eContractor;
				}
			}
		}

        /// <summary>
        /// Disposes the designer component container, if there is one, before the form itself.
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
        
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cb_Auth;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cb_Perm;
        private System.Windows.Forms.CheckBox c_Addresses;
        private System.Windows.Forms.CheckBox c_Inactive;
        private System.Windows.Forms.ComboBox cb_Class;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox c_SSNs;
        private System.Windows.Forms.CheckBox c_DOBs;
        
        private System.ComponentModel.Container components = null;
    
		/// <summary>
		/// Texts and layout come from the form's resources. The four permission entries and three
		/// classification entries added here must keep the order the properties above rely on.
		/// </summary>
		private void InitializeComponent() 
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RptAuthorizations));
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_Auth = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_Perm = new System.Windows.Forms.ComboBox();
			this.c_Addresses = new System.Windows.Forms.CheckBox();
			this.c_Inactive = new System.Windows.Forms.CheckBox();
			this.cb_Class = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.c_SSNs = new System.Windows.Forms.CheckBox();
			this.c_DOBs = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.b_Save.Name = "b_Save";
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_Auth
			// 
			resources.ApplyResources(this.cb_Auth, "cb_Auth");
			this.cb_Auth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Auth.Name = "cb_Auth";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_Perm
			// 
			resources.ApplyResources(this.cb_Perm, "cb_Perm");
			this.cb_Perm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Perm.Items.AddRange(new object[] {
			resources.GetString("cb_Perm.Items"),
			resources.GetString("cb_Perm.Items1"),
			resources.GetString("cb_Perm.Items2"),
			resources.GetString("cb_Perm.Items3")});
			this.cb_Perm.Name = "cb_Perm";
			// 
			// c_Addresses
			// 
			resources.ApplyResources(this.c_Addresses, "c_Addresses");
			this.c_Addresses.Name = "c_Addresses";
			// 
			// c_Inactive
			// 
			resources.ApplyResources(this.c_Inactive, "c_Inactive");
			this.c_Inactive.Name = "c_Inactive";
			// 
			// cb_Class
			// 
			resources.ApplyResources(this.cb_Class, "cb_Class");
			this.cb_Class.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Class.Items.AddRange(new object[] {
			resources.GetString("cb_Class.Items"),
			resources.GetString("cb_Class.Items1"),
			resources.GetString("cb_Class.Items2")});
			this.cb_Class.Name = "cb_Class";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// c_SSNs
			// 
			resources.ApplyResources(this.c_SSNs, "c_SSNs");
			this.c_SSNs.Name = "c_SSNs";
			// 
			// c_DOBs
			// 
			resources.ApplyResources(this.c_DOBs, "c_DOBs");
			this.c_DOBs.Name = "c_DOBs";
			// 
			// RptAuthorizations
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_DOBs);
			this.Controls.Add(this.c_SSNs);
			this.Controls.Add(this.cb_Class);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.c_Inactive);
			this.Controls.Add(this.c_Addresses);
			this.Controls.Add(this.cb_Perm);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_Auth);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "RptAuthorizations";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
        #endregion
	}
}
