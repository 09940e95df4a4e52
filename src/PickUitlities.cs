/*
 * Two modal WinForms pickers fill ListViews with PKListItem rows built from database rows, so a
 * caller shows the dialog and, after an OK result, reads the chosen primary keys back through the
 * selection properties. PickEmployee queries employees filtered by division, classification, a
 * status ceiling and optionally a three-year modification window, and re-runs that query whenever
 * a filter control changes. Its static fields carry the last classification index and division
 * into the next PickEmployee opened in the process. Each constructor sets the combo boxes while
 * mLoading is true, so the change events they raise do not query early, and then loads the list
 * once. PickSimple lists one display column of a table, optionally only active rows or minus
 * excluded keys, or formats rows from a DataTable the caller supplies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Summary description for PickEmployee.
	/// </summary>
	public class PickEmployee : Form
	{
        /// <summary>
        /// Index into cb_Classification, shared by every PickEmployee. LoadData writes it and each
        /// constructor restores it. The default 1 is the index that ForceClassification uses for
        /// eEmployee.
        /// </summary>
        static private int sLastClassification = 1;
        /// <summary>
        /// Division key from the most recent LoadData. LoadDivisions uses it when no division is
        /// passed in, and falls back to the connection's division when it is also null.
        /// </summary>
        static private PrimaryKey sLastDivision = null;

        /// <summary>
        /// Used for every query here and handed on to EditPerson.
        /// </summary>
        private ConnMgr mConnMgr;
		/// <summary>
		/// True only while a constructor sets the combo boxes. Setting SelectedIndex or
		/// SelectedItem raises SelectedIndexChanged, whose handler calls LoadData, and LoadData
		/// returns at once while this is set.
		/// </summary>
		private bool mLoading;

        private ListView lv_Employees;
        private ColumnHeader ch_LName;
        private ColumnHeader ch_FName;
        private Button b_Select;
        private Button b_Cancel;
        private CheckBox cb_AllEmployees;
        private Label label1;
        private ComboBox cb_Division;
        private ColumnHeader ch_EmployeeID;
        private ComboBox cb_Classification;
        private ColumnHeader ch_Status;
        private Button b_EditPerson;
        private CheckBox c_AllDates;
        private Container components;

        /// <summary>
        /// Wraps the one key to preselect in a list so LoadData can select it; a null key means
        /// nothing is preselected.
        /// </summary>
        public PickEmployee( ConnMgr inConnMgr, bool inSingleSelection, PrimaryKey inSelection )
        {
            InitializeComponent();

            lv_Employees.MultiSelect = !inSingleSelection;
            mConnMgr = inConnMgr;

            ArrayList tmpArray = null;
            if ( inSelection != null )
            {
                tmpArray = new ArrayList();
                tmpArray.Add( inSelection );
            }

            // Filters are set with loading suppressed, then LoadData runs once with the initial
            // selection. The change handlers would pass null and drop that selection.
            mLoading = true;
            cb_Classification.SelectedIndex = sLastClassification;
            LoadDivisions( null );
            mLoading = false;

            LoadData( tmpArray );
        }

        /// <summary>
        /// Same as the first constructor, except inDivision is preferred over the remembered
        /// division when it is not null.
        /// </summary>
        public PickEmployee( ConnMgr inConnMgr, bool inSingleSelection, PrimaryKey inSelection, PrimaryKey inDivision )
        {
            InitializeComponent();

            lv_Employees.MultiSelect = !inSingleSelection;
            mConnMgr = inConnMgr;

            ArrayList tmpArray = null;
            if ( inSelection != null )
            {
                tmpArray = new ArrayList();
                tmpArray.Add( inSelection );
            }

            mLoading = true;
            cb_Classification.SelectedIndex = sLastClassification;
            LoadDivisions( inDivision );
            mLoading = false;

            LoadData( tmpArray );
        }

        /// <summary>
        /// Takes any number of keys to preselect; null preselects nothing.
        /// </summary>
        public PickEmployee( ConnMgr inConnMgr, bool inSingleSelection, ArrayList inSelection )
        {
            InitializeComponent();

            lv_Employees.MultiSelect = !inSingleSelection;
            mConnMgr = inConnMgr;

            mLoading = true;
            cb_Classification.SelectedIndex = sLastClassification;
            LoadDivisions( null );
            mLoading = false;

            LoadData( inSelection );
        }
        /// <summary>
        /// Key of the chosen division, or null when nothing is selected, for example when no active
        /// division matched during loading.
        /// </summary>
        public PrimaryKey Division
        {
            get
            {
                if ( cb_Division.SelectedItem == null )
                {
                    return null;
                }
                PKListItem tmpPKLI = (PKListItem)cb_Division.SelectedItem;
                return tmpPKLI.Key;
            }
        }

        /// <summary>
        /// Key of the first selected row even when multi-select is on; null when nothing is
        /// selected.
        /// </summary>
        public PrimaryKey Selection
        {
            get
            {
                if ( lv_Employees.SelectedItems.Count == 0 )
                {
                    return null;
                }

                PKListItem tmpPKLI = (PKListItem)lv_Employees.SelectedItems[0];
                return tmpPKLI.Key;
            }
        }

        /// <summary>
        /// Subitems 0 and 1 hold last name and first name as LoadData fills them, so the result
        /// reads like "Smith, Anna".
        /// </summary>
        public string SelectionName
        {
            get
            {
                if ( lv_Employees.SelectedItems.Count == 0 )
                {
                    return null;
                }

                PKListItem tmpPKLI = (PKListItem)lv_Employees.SelectedItems[0];
                return tmpPKLI.SubItems[0].Text + ", " + tmpPKLI.SubItems[1].Text;
            }
        }

        /// <summary>
        /// Keys of all selected rows; an empty list, not null, when nothing is selected.
        /// </summary>
        public ArrayList Selections
        {
            get
            {
                ArrayList tmpKeys = new ArrayList( lv_Employees.SelectedItems.Count );

                foreach ( PKListItem tmpPKLI in lv_Employees.SelectedItems )
                {
                    tmpKeys.Add( tmpPKLI.Key );
                }
                return tmpKeys;
            }
        }

        /// <summary>
        /// The same keys as Selections, in a typed list.
        /// </summary>
        public List<PrimaryKey> SelectionList
        {
            get
            {
                List<PrimaryKey> tmpKeys = new List<PrimaryKey>( lv_Employees.SelectedItems.Count );

                foreach ( PKListItem tmpPKLI in lv_Employees.SelectedItems )
                {
                    tmpKeys.Add( tmpPKLI.Key );
                }
                return tmpKeys;
            }
        }
        /// <summary>
        /// Maps the classification to its combo index (applicant 0, employee 1, contractor 2,
        /// badging person 3) and locks the combo. Any other value uses 1. A changed index raises
        /// SelectedIndexChanged, which reloads the list and clears the current selection.
        /// </summary>
        public void ForceClassification( Employee.EClassification inClass )
        {
            int val = 1;

            switch ( inClass )
            {
            case Employee.EClassification.eApplicant:
                val = 0;
                break;
            case Employee.EClassification.eEmployee:
                val = 1;
                break;
            case Employee.EClassification.eContractor:
                val = 2;
                break;
            case Employee.EClassification.eBadgingPerson:
                val = 3;
                break;
            }

            cb_Classification.SelectedIndex = val;
            cb_Classification.Enabled = false;
        }
        /// <summary>
        /// Fills the division combo with active divisions sorted by name and selects the one whose
        /// key equals userdiv. The argument is tried first, then sLastDivision, then
        /// mConnMgr.GetDivision(). If no row matches, nothing is selected.
        /// </summary>
        protected void LoadDivisions( PrimaryKey userdiv )
        {
            if ( userdiv == null )
            {
                userdiv = sLastDivision;
            }

            cb_Division.Items.Clear();

            string cmd_text = "SELECT * FROM divisions WHERE Active=@Active ORDER BY Name";
            Query tmpQuery = new Query( mConnMgr, cmd_text, "divisions", false );
            tmpQuery.AddInputParameter( "@Active", true );
            DataTable tmpDataTable = tmpQuery.Run();
            tmpQuery.Close();

            PKListItem UserDivisionPKLI = null;
            // This fallback runs only after both the argument and the remembered division were
            // null.
            if ( userdiv == null )
            {
                userdiv = mConnMgr.GetDivision();
            }

            foreach ( DataRow tmpRow in tmpDataTable.Rows )
            {
                PKListItem tmpPKLI = new PKListItem( tmpRow, tmpRow["Name"] as string );
                cb_Division.Items.Add( tmpPKLI );

                // If several rows compare equal, the last one wins.
                if ( tmpPKLI.Key == userdiv )
                {
                    UserDivisionPKLI = tmpPKLI;
                }
            }

            // Selecting raises SelectedIndexChanged; during construction mLoading makes that
            // reload return early.
            if ( UserDivisionPKLI != null )
            {
                cb_Division.SelectedItem = UserDivisionPKLI;
            }
        }


        /// <summary>
        /// Clears and rebuilds the employee list from the current filter controls, then selects
        /// rows whose keys appear in inSelection. Does nothing while mLoading is set.
        /// </summary>
        protected void LoadData( ArrayList inSelection )
        {
            if ( mLoading )
            {
                return;
            }

            lv_Employees.Items.Clear();

            PKListItem divisionPKLI = (PKListItem)cb_Division.SelectedItem;
            // Remembers the division for the next dialog; the null-conditional stores null when no
            // division is selected.
            sLastDivision = divisionPKLI?.Key;

            // Unless "all dates" is checked, only employees modified on or after today's date
            // moved back three years are listed.
            string DateClause = c_AllDates.Checked ? "" : " AND employees.PK_Modified>=@DateLimit";

            // The LEFT JOIN yields one row per alternate division, so DISTINCT collapses them. An
            // employee matches if either the primary division or any alternate division equals the
            // selected one.
            string cmd_text = "SELECT DISTINCT employees." + PrimaryKey.KeyFields + ",LastName,FirstName,EmployeeID,Classification,Status " +
                              "FROM employees LEFT JOIN altdivisions ON altdivisions.FK_Employees=employees.PK_Index " +
                              "WHERE Classification=@Classification AND Status<=@Status   " +
                              " AND (employees.FK_Divisions=@FK_Divisions OR altdivisions.FK_Divisions=@FK_Divisions)" + DateClause + 
                              " ORDER By LastName, FirstName";
            Query tmpQuery = new Query( mConnMgr, cmd_text, "employees", false );
            tmpQuery.AddInputParameter( "@FK_Divisions", divisionPKLI.Key );
            if ( !c_AllDates.Checked ) tmpQuery.AddInputParameter( "@DateLimit", DateTime.Today.AddYears( -3 ) );
            // Stores the index for the next dialog, then maps it to stored classification codes: 0
            // to 100, 1 to 200, 2 to 300, 3 to 500. Any other index adds no @Classification
            // parameter.
            sLastClassification = cb_Classification.SelectedIndex;
            switch ( sLastClassification )
            {
            case 0:
                tmpQuery.AddInputParameter( "@Classification", 100);
                break;
            case 1:
                tmpQuery.AddInputParameter( "@Classification", 200);
                break;
            case 2:
                tmpQuery.AddInputParameter( "@Classification", 300);
                break;
            case 3:
                tmpQuery.AddInputParameter( "@Classification", 500);
                break;
            }
            // Status is an upper bound: 300 with "all employees" checked, otherwise 250. So a
            // status of 260 appears only while the box is checked.
            if ( cb_AllEmployees.Checked )
            {
                tmpQuery.AddInputParameter( "@Status", 300);
            }
            else
            {
                tmpQuery.AddInputParameter( "@Status", 250);
            }

            DataTable tmpDataTable = tmpQuery.Run();
            tmpQuery.Close();

            // Suspends redrawing while rows are added and selected; EndUpdate at the end resumes
            // it.
            lv_Employees.BeginUpdate();
            foreach ( DataRow tmpRow in tmpDataTable.Rows )
            {
                string firstName = tmpRow["FirstName"] as string;
                firstName = firstName.Trim();
                string lastName = tmpRow["LastName"] as string;
                lastName = lastName.Trim();
                // Rows whose trimmed first and last names are both empty are left out of the list.
                if ( ( firstName.Length == 0 ) &&
                     ( lastName.Length == 0 ) )
                {
                    continue;
                }

                // The columns arrive boxed as 64-bit integers. They must be unboxed to long before
                // narrowing to int, because unboxing a boxed long straight to int throws
                // InvalidCastException.
                Employee.EClassification eClass = (Employee.EClassification)((int)(long)tmpRow["Classification"]);
                Employee.EStatus eStatus = (Employee.EStatus) ((int)(long)tmpRow["Status"]);
                // The status text depends on both the classification and the status value.
                string statusStr = Employee.Status( eClass, eStatus );
                // The order matches the columns: last name, first name, employee ID, status.
                string[] itemString = { lastName, firstName, tmpRow["EmployeeID"] as string, statusStr };

                PKListItem tmpPKLI = new PKListItem( tmpRow, itemString );
                lv_Employees.Items.Add( tmpPKLI );
            }

            if ( inSelection != null )
            {
                int foundCount = 0;
                foreach ( PKListItem tmpPKLI in lv_Employees.Items )
                {
                    if ( inSelection.Contains( tmpPKLI.Key ) )
                    {
                        ++foundCount;
                        tmpPKLI.Selected = true;
                    }

                    // Note that we don't really know that we're done even after we've
                    // found all of the items. We could have duplicate PrimaryKeys in the
                    // selection array, which is why we are comparing to the array count
                    // instead of the the same number as the list items.
                    if ( foundCount >= inSelection.Count )
                    {
                        break;
                    }
                }
            }

            lv_Employees.EndUpdate();
        }




		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickEmployee));
			this.lv_Employees = new System.Windows.Forms.ListView();
			this.ch_LName = new System.Windows.Forms.ColumnHeader();
			this.ch_FName = new System.Windows.Forms.ColumnHeader();
			this.ch_EmployeeID = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.b_Select = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.cb_AllEmployees = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.cb_Classification = new System.Windows.Forms.ComboBox();
			this.b_EditPerson = new System.Windows.Forms.Button();
			this.c_AllDates = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lv_Employees
			// 
			resources.ApplyResources(this.lv_Employees, "lv_Employees");
			this.lv_Employees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_LName,
            this.ch_FName,
            this.ch_EmployeeID,
            this.ch_Status});
			this.lv_Employees.FullRowSelect = true;
			this.lv_Employees.Name = "lv_Employees";
			this.lv_Employees.UseCompatibleStateImageBehavior = false;
			this.lv_Employees.View = System.Windows.Forms.View.Details;
			this.lv_Employees.DoubleClick += new System.EventHandler(this.lv_Employees_DoubleClick);
			// 
			// ch_LName
			// 
			resources.ApplyResources(this.ch_LName, "ch_LName");
			// 
			// ch_FName
			// 
			resources.ApplyResources(this.ch_FName, "ch_FName");
			// 
			// ch_EmployeeID
			// 
			resources.ApplyResources(this.ch_EmployeeID, "ch_EmployeeID");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// b_Select
			// 
			resources.ApplyResources(this.b_Select, "b_Select");
			this.b_Select.Name = "b_Select";
			this.b_Select.Click += new System.EventHandler(this.b_Select_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// cb_AllEmployees
			// 
			resources.ApplyResources(this.cb_AllEmployees, "cb_AllEmployees");
			this.cb_AllEmployees.Name = "cb_AllEmployees";
			this.cb_AllEmployees.CheckedChanged += new System.EventHandler(this.cb_AllEmployees_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// cb_Classification
			// 
			resources.ApplyResources(this.cb_Classification, "cb_Classification");
			this.cb_Classification.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Classification.Items.AddRange(new object[] {
            resources.GetString("cb_Classification.Items"),
            resources.GetString("cb_Classification.Items1"),
            resources.GetString("cb_Classification.Items2"),
            resources.GetString("cb_Classification.Items3")});
			this.cb_Classification.Name = "cb_Classification";
			this.cb_Classification.SelectedIndexChanged += new System.EventHandler(this.cb_Classification_SelectedIndexChanged);
			// 
			// b_EditPerson
			// 
			resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
			this.b_EditPerson.Name = "b_EditPerson";
			this.b_EditPerson.UseVisualStyleBackColor = true;
			this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
			// 
			// c_AllDates
			// 
			resources.ApplyResources(this.c_AllDates, "c_AllDates");
			this.c_AllDates.Name = "c_AllDates";
			this.c_AllDates.UseVisualStyleBackColor = true;
			this.c_AllDates.CheckedChanged += new System.EventHandler(this.c_AllDates_CheckedChanged);
			// 
			// PickEmployee
			// 
			this.AcceptButton = this.b_Select;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_AllDates);
			this.Controls.Add(this.b_EditPerson);
			this.Controls.Add(this.cb_Classification);
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cb_AllEmployees);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Select);
			this.Controls.Add(this.lv_Employees);
			this.Name = "PickEmployee";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Closes with OK only when a row is selected; otherwise the dialog stays open. As
		/// AcceptButton, Enter also comes here.
		/// </summary>
		private void b_Select_Click( object sender, EventArgs e )
		{
            if ( lv_Employees.SelectedItems.Count == 0 )
            {
                return;
            }

            this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Double-click accepts exactly like the Select button.
		/// </summary>
		private void lv_Employees_DoubleClick( object sender, EventArgs e )
        {
            if ( lv_Employees.SelectedItems.Count == 0 )
            {
                return;
            }

            this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Every filter change reloads with a null selection, so previously selected rows are
		/// deselected.
		/// </summary>
		private void cb_AllEmployees_CheckedChanged( object sender, EventArgs e )
		{
			LoadData( null );
		}

		private void cb_Division_SelectedIndexChanged( object sender, EventArgs e )
		{
			LoadData( null );
		}

		private void cb_Classification_SelectedIndexChanged( object sender, EventArgs e )
		{
			LoadData( null );
		}

        /// <summary>
        /// Opens the person editor for the first selected row. The list is not reloaded after that
        /// dialog closes.
        /// </summary>
        private void b_EditPerson_Click( object sender, EventArgs e )
        {
            if ( lv_Employees.SelectedItems.Count == 0 )
            {
                return;
            }

            PKListItem tmpPKLI = (PKListItem)lv_Employees.SelectedItems[0];
            if ( tmpPKLI == null )
            {
                return;
            }

            EditPerson editEmp = new EditPerson( mConnMgr, tmpPKLI.Key );
            editEmp.ShowDialog( this );
        }

        /// <summary>
        /// Toggles the three-year modification filter and reloads.
        /// </summary>
        private void c_AllDates_CheckedChanged( object sender, EventArgs e )
        {
            LoadData( null );
        }
    }


    /// <summary>
    /// Summary description for PickSimple.
    /// </summary>
    public class PickSimple : Form
    {
        private Label l_Message;
        private ListView lv_Items;
        private ColumnHeader ch_Descr;
        private Button b_Save;
        private Button b_Cancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components;

        /// <summary>
        /// Lists every row of inTable, showing inField and sorted by it. inTable and inField are
        /// concatenated into the command text, so they must be a table name and a column name.
        /// </summary>
        public PickSimple( ConnMgr inConnMgr, string inTitle, string inMessage, string inTable, string inField, string inColumnName, bool inMultiSelect )
        {
            InitializeComponent();

            Text = inTitle;
            l_Message.Text = inMessage;
            ch_Descr.Text = inColumnName;
            lv_Items.MultiSelect = inMultiSelect;

            string cmd_text = "SELECT " + PrimaryKey.KeyFields + "," + inField + " FROM " + inTable + " ORDER BY " + inField;
            Query tmpQuery = new Query( inConnMgr, cmd_text, inTable, false );
            DataTable tmpDataTable = tmpQuery.Run();
            tmpQuery.Close();

            foreach ( DataRow tmpRow in tmpDataTable.Rows )
            {
                PKListItem tmpPKLI = new PKListItem( tmpRow, tmpRow[inField] as string );
                lv_Items.Items.Add( tmpPKLI );
            }
        }

        /// <summary>
        /// A non-null inActiveFieldName adds a condition that this column equals true; with null,
        /// the result matches the first constructor.
        /// </summary>
        public PickSimple( ConnMgr inConnMgr, string inTitle, string inMessage, string inTable, string inField, string inColumnName, string inActiveFieldName, bool inMultiSelect )
        {
            InitializeComponent();

            Text = inTitle;
            l_Message.Text = inMessage;
            ch_Descr.Text = inColumnName;
            lv_Items.MultiSelect = inMultiSelect;

            string cmd_text = "SELECT " + PrimaryKey.KeyFields + "," + inField + " FROM " + inTable;
            if ( inActiveFieldName != null )
            {
                cmd_text = cmd_text + " WHERE " + inActiveFieldName + "=@Active";
            }
            cmd_text = cmd_text + " ORDER BY " + inField;

            Query tmpQuery = new Query( inConnMgr, cmd_text, inTable, false );
            if ( inActiveFieldName != null )
            {
                tmpQuery.AddInputParameter( "@Active", true );
            }
            DataTable tmpDataTable = tmpQuery.Run();
            tmpQuery.Close();

            foreach ( DataRow tmpRow in tmpDataTable.Rows )
            {
                PKListItem tmpPKLI = new PKListItem( tmpRow, tmpRow[inField] as string );
                lv_Items.Items.Add( tmpPKLI );
            }
        }

        /// <summary>
        /// Like the first constructor, but drops rows whose PK_Index equals any key in
        /// inFilterOutKeys. The list must not be null, and each row is checked against every key,
        /// so the cost grows with rows times keys.
        /// </summary>
        public PickSimple( ConnMgr inConnMgr, string inTitle, string inMessage, string inTable, string inField, string inColumnName, bool inMultiSelect, List<PrimaryKey> inFilterOutKeys )
        {
            InitializeComponent();

            Text = inTitle;
            l_Message.Text = inMessage;
            ch_Descr.Text = inColumnName;
            lv_Items.MultiSelect = inMultiSelect;

            string cmd_text = "SELECT " + PrimaryKey.KeyFields + "," + inField + " FROM " + inTable;
            cmd_text = cmd_text + " ORDER BY " + inField;

            Query tmpQuery = new Query( inConnMgr, cmd_text, inTable, false );
            DataTable tmpDataTable = tmpQuery.Run();
            tmpQuery.Close();

            foreach ( DataRow tmpRow in tmpDataTable.Rows )
            {
                PKListItem tmpPKLI;
                bool      snag = false;
                foreach ( PrimaryKey filterKey in inFilterOutKeys )
                {
                    // Unboxing to long requires PK_Index to come back as a 64-bit integer.
                    if ( filterKey == (long)tmpRow["PK_Index"] )
                    {
                        snag = true;
                        break;
                    }
                }

                if ( !snag )
                {
                    tmpPKLI = new PKListItem( tmpRow, tmpRow[inField] as string );
                    lv_Items.Items.Add( tmpPKLI );
                }
            }
        }

        /// <summary>
        /// Combines the active-field condition with the excluded-key filter.
        /// </summary>
        public PickSimple( ConnMgr inConnMgr, string inTitle, string inMessage, string inTable, string inField, string inColumnName, string inActiveFieldName, bool inMultiSelect, List<PrimaryKey> inFilterOutKeys )
        {
            InitializeComponent();

            Text = inTitle;
            l_Message.Text = inMessage;
            ch_Descr.Text = inColumnName;
            lv_Items.MultiSelect = inMultiSelect;

            string cmd_text = "SELECT " + PrimaryKey.KeyFields + "," + inField + " FROM " + inTable;
            if ( inActiveFieldName != null )
            {
                cmd_text = cmd_text + " WHERE " + inActiveFieldName + "=@Active";
            }
            cmd_text = cmd_text + " ORDER BY " + inField;

            Query tmpQuery = new Query( inConnMgr, cmd_text, inTable, false );
            if ( inActiveFieldName != null )
            {
                tmpQuery.AddInputParameter( "@Active", true );
            }

            DataTable tmpDataTable = tmpQuery.Run();
            tmpQuery.Close();

            foreach ( DataRow tmpRow in tmpDataTable.Rows )
            {
                PKListItem tmpPKLI;
                bool      snag = false;
                foreach ( PrimaryKey filterKey in inFilterOutKeys )
                {
                    if ( filterKey == (long)tmpRow["PK_Index"] )
                    {
                        snag = true;
                        break;
                    }
                }

                if ( !snag )
                {
                    tmpPKLI = new PKListItem( tmpRow, tmpRow[inField] as string );
                    lv_Items.Items.Add( tmpPKLI );
                }
            }
        }

        /// <summary>
        /// Uses the caller's DataTable instead of querying. Each row's text is
        /// string.Format(inFormat, values of inFields); for example, fields LastName and FirstName
        /// with format "{0}, {1}" give "Smith, Anna".
        /// </summary>
        public PickSimple( ConnMgr inConnMgr, string inTitle, string inMessage, string inTable, string[] inFields, string inFormat, string inColumnName, bool inMultiSelect, DataTable inDataTable )
        {
            InitializeComponent();

            Text = inTitle;
            l_Message.Text = inMessage;
            ch_Descr.Text = inColumnName;
            lv_Items.MultiSelect = inMultiSelect;

            foreach ( DataRow tmpRow in inDataTable.Rows )
            {
                object[] outVals = new object[inFields.Length];

                for ( int i = 0; i < inFields.Length; ++i )
                {
                    // Non-string values, including DBNull, become null, which string.Format
                    // renders as empty text.
                    outVals[i] = tmpRow[inFields[i]] as string;
                }
                string outStr = string.Format( inFormat, outVals );
                PKListItem tmpPKLI = new PKListItem( tmpRow, outStr );
                lv_Items.Items.Add( tmpPKLI );
            }
        }

        /// <summary>
        /// Key of the first selected row, or null when nothing is selected.
        /// </summary>
        public PrimaryKey Selection
        {
            get
            {
                if ( lv_Items.SelectedItems.Count == 0 )
                {
                    return null;
                }

                PKListItem tmpPKLI = (PKListItem)lv_Items.SelectedItems[0];
                return tmpPKLI.Key;
            }
        }

        /// <summary>
        /// Returns the row's display text exactly as shown in the list.
        /// </summary>
        public string SelectionName
        {
            get
            {
                if ( lv_Items.SelectedItems.Count == 0 )
                {
                    return null;
                }

                PKListItem tmpPKLI = (PKListItem)lv_Items.SelectedItems[0];
                return tmpPKLI.Text;

            }
        }
        /// <summary>
        /// Holds the PrimaryKey of each selected row, not the ListViewItems, in the list's
        /// selection order.
        /// </summary>
        public System.Collections.ArrayList SelectedItems
        {
            get
            {
                ArrayList tmpKeys = new ArrayList( lv_Items.SelectedItems.Count );

                foreach ( PKListItem tmpPKLI in lv_Items.SelectedItems )
                {
                    tmpKeys.Add( tmpPKLI.Key );
                }
                return tmpKeys;
            }
        }
        /// <summary>
        /// Display texts of the selected rows, in the same order as SelectedItems.
        /// </summary>
        public System.Collections.ArrayList SelectedItemsNames
        {
            get
            {
                ArrayList tmpKeys = new ArrayList( lv_Items.SelectedItems.Count );

                foreach ( PKListItem tmpPKLI in lv_Items.SelectedItems )
                {
                    tmpKeys.Add( tmpPKLI.Text );
                }
                return tmpKeys;
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickSimple));
			this.l_Message = new System.Windows.Forms.Label();
			this.lv_Items = new System.Windows.Forms.ListView();
			this.ch_Descr = new System.Windows.Forms.ColumnHeader();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// l_Message
			// 
			resources.ApplyResources(this.l_Message, "l_Message");
			this.l_Message.Name = "l_Message";
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items, "lv_Items");
			this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Descr});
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
			// PickSimple
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.lv_Items);
			this.Controls.Add(this.l_Message);
			this.Name = "PickSimple";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
        #endregion
        /// <summary>
        /// Shared by the Save button (also the AcceptButton) and double-click; it closes with OK
        /// only when at least one row is selected.
        /// </summary>
        protected void DoSave()
        {
            if ( lv_Items.SelectedItems.Count == 0 )
            {
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }
        private void b_Save_Click( object sender, EventArgs e )
        {
            DoSave();
        }

        private void lv_Items_DoubleClick( object sender, EventArgs e )
        {
            DoSave();
        }

    }
}
