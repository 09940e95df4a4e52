/*
 * Searches employees and applicants by building a parameterized SQL query from whichever criteria
 * checkboxes are ticked, then lists the matching rows and counts active employees against all
 * others. The constructor fills the lookup combo boxes from the database before it sets the
 * default selections. b_Search_Click validates the input and builds the WHERE text and extra joins
 * in one pass. It then binds parameters in a second pass under the same checkbox conditions, runs
 * the query, and logs the search with its reason. If a criteria filter was chosen through
 * c_Filter, ApplyFilter checks the listed rows against it and removes those that fail. Listed rows
 * can be opened for editing or saved as a new group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using HQ.CriteriaSys;

namespace HQ
{
	/// <summary>
	/// Summary description for PositionSearch.
	/// </summary>
    public class PositionSearch : Form
    {
        /// <summary>
        /// Connection used by every query, insert, permission check and usage-log call in this
        /// form.
        /// </summary>
        private ConnMgr mConnMgr;
        private MainForm mMainForm;
        /// <summary>
        /// Key of the criteria chosen through GetCriteria; null until one is picked, and
        /// ApplyFilter is only reached from a search when it is set and c_Filter is ticked.
        /// </summary>
        private PrimaryKey mCriteriaKey;

        private Label label1;
        private Label label2;
        private Button b_Search;
        private ListView lv_Results;
        private CheckBox c_Gender;
        private TextBox t_Reason;
        private ComboBox cb_Gender;
        private ComboBox cb_License;
        private CheckBox c_License;
        private ComboBox cb_Skill;
        private CheckBox c_Skill;
        private ComboBox cb_Auth;
        private CheckBox c_Auth;
        private CheckBox c_City;
        private CheckBox c_Zipcode;
        private TextBox t_City;
        private TextBox t_Zipcode;
        private CheckBox c_CanRehire;
        private ComboBox cb_Division;
        private CheckBox c_Division;
        private ComboBox cb_Employees;
        private CheckBox c_Employees;
        private ComboBox cb_Applicants;
        private CheckBox c_Applicants;
        private Button b_Edit;
        private ColumnHeader ch_LastName;
        private ColumnHeader ch_FirstName;
        private ColumnHeader ch_EmployeeID;
        private ColumnHeader ch_Classification;
        private ColumnHeader ch_Status;
        private ColumnHeader ch_Division;
        private ColumnHeader ch_CanRehire;
        private ColumnHeader ch_Suffix;
        private TextBox t_Age;
        private CheckBox c_Age;
        private TextBox t_Experience;
        private CheckBox c_Experience;
        private Label label3;
        private Button b_Clear;
        private Button b_Group;
        private Label l_Results;
        private ComboBox cb_Receivable;
        private CheckBox c_Receivable;
        private System.Windows.Forms.CheckBox c_Filter;
        private Button b_SelectCriteria;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		public PositionSearch(ConnMgr inConnMgr, MainForm inMainForm)
		{
			// Required designer support
			InitializeComponent();

            // These must be assigned before the Load*Menu calls below, which all query through
            // mConnMgr.
            mConnMgr = inConnMgr;
            mMainForm = inMainForm;

            // add filters
            new DigitFilter(t_Age);
            // The digit filters on age, experience and zipcode back the int.Parse checks in
            // b_Search_Click, though int.Parse can still fail on overflow.
            new DigitFilter(t_Experience);
            new DigitFilter(t_Zipcode);
             new NameFilter(t_City);

            // Adding the sort mechanism to the list.
            new StringSorter(lv_Results, 0, true);

            // Load select menus from DB
            LoadDivisionMenu();
            // Each loader binds a combo box to a fresh DataTable, so the menus must be filled
            // before any default selection is applied.
            LoadAuthorizationsMenu();
            LoadLicensesMenu();
            LoadSkillsMenu();
            LoadReceivablesMenu();

            // Index 1 of the employees menu adds Status<=@Emp_Status bound to eHolding in
            // b_Search_Click, and index 0 of the applicants menu adds no status condition;
            // b_Clear_Click restores the same employees default.
            cb_Employees.SelectedIndex = 1;
            cb_Applicants.SelectedIndex = 0;
            cb_Gender.SelectedIndex = 0;
		}

        // Call a query to load the Divisions select menu with selections.
        protected void LoadDivisionMenu()
        {
            // Get a list of Divisions for the select menu
            string query = "SELECT * FROM divisions WHERE Active=@Active ORDER BY Name";
            // The Active parameter keeps inactive divisions out of the menu.
            Query division_query = new Query(mConnMgr, query, "divisions");
            division_query.AddInputParameter("@Active", true);
            DataTable division_list = division_query.Run();
            division_query.Close();
            // The DataTable stays bound after the query is closed; ValueMember must be set before
            // SelectedValue below can match the current division's index.
            cb_Division.DataSource = division_list;
            cb_Division.DisplayMember = "Name";
            cb_Division.ValueMember = PrimaryKey.IndexField;

            // Set to current (selected) division
            cb_Division.SelectedValue = mConnMgr.GetDivision().Index;
        }

        protected void LoadAuthorizationsMenu()
        {
            // Get a list of Auths for the select menu
            string query = "SELECT * FROM authtypes WHERE Deprecated=@Deprecated ORDER BY Descr";
            // Only authorization types whose Deprecated flag is false are offered.
            Query auth_query = new Query(mConnMgr, query, "authtypes");
            auth_query.AddInputParameter("@Deprecated", false);
            DataTable auth_list = auth_query.Run();
            auth_query.Close();
            cb_Auth.DataSource = auth_list;
            cb_Auth.DisplayMember = "Descr";
            cb_Auth.ValueMember = PrimaryKey.IndexField;
        }

        /// <summary>
        /// Load the Licensing Select Menu with a query result.
        /// </summary>
        protected void LoadLicensesMenu()
        {
            // Get a list of Licenses for the select menu
            string query = "SELECT * FROM licensetypes ORDER BY Descr";
            // Unlike divisions and authorizations, every license type is listed with no filter;
            // the same holds for skills and receivables below.
            Query license_query = new Query(mConnMgr, query, "licensetypes");
            DataTable license_list = license_query.Run();
            license_query.Close();
            cb_License.DataSource = license_list;
            cb_License.DisplayMember = "Descr";
            cb_License.ValueMember = PrimaryKey.IndexField;
        }

        /// <summary>
        /// Load the Skill Select Menu with a query result.
        /// </summary>
        protected void LoadSkillsMenu()
        {
            // Get a list of Skills for the select menu
            string query = "SELECT * FROM skilltypes ORDER BY Descr";
            Query skill_query = new Query(mConnMgr, query, "skilltypes");
            DataTable skill_list = skill_query.Run();
            skill_query.Close();
            cb_Skill.DataSource = skill_list;
            cb_Skill.DisplayMember = "Descr";
            cb_Skill.ValueMember = PrimaryKey.IndexField;
        }

        protected void LoadReceivablesMenu()
        {
            // Get a list of Receivables for the select menu
            string query = "SELECT * FROM receivables ORDER BY Descr";
            // Same pattern as the other loaders: run, close, bind, show Descr and keep the
            // primary-key column as the value that b_Search_Click passes as @FK_Receivables.
            Query equip_query = new Query(mConnMgr, query, "receivables");
            DataTable equip_list = equip_query.Run();
            equip_query.Close();
            cb_Receivable.DataSource = equip_list;
            cb_Receivable.DisplayMember = "Descr";
            cb_Receivable.ValueMember = PrimaryKey.IndexField;
        }

        /// <summary>
        /// Each checkbox handler below enables its paired input only while the box is ticked, so
        /// disabled inputs mark criteria that are left out of the query.
        /// </summary>
        private void c_Gender_CheckedChanged(object sender,EventArgs e)
        {
            cb_Gender.Enabled = c_Gender.Checked;
        }

        private void c_City_CheckedChanged(object sender, EventArgs e)
        {
            t_City.Enabled = c_City.Checked;
        }

        private void c_Zipcode_CheckedChanged(object sender, EventArgs e)
        {
            t_Zipcode.Enabled = c_Zipcode.Checked;
        }

        private void c_Auth_CheckedChanged(object sender, EventArgs e)
        {
            cb_Auth.Enabled = c_Auth.Checked;
        }

        private void c_License_CheckedChanged(object sender, EventArgs e)
        {
            cb_License.Enabled = c_License.Checked;
        }

        private void c_Skill_CheckedChanged(object sender, EventArgs e)
        {
            cb_Skill.Enabled = c_Skill.Checked;
        }

        private void c_Receivable_CheckedChanged(object sender, EventArgs e)
        {
            cb_Receivable.Enabled = c_Receivable.Checked;
        }

        private void c_Division_CheckedChanged(object sender, EventArgs e)
        {
            cb_Division.Enabled = c_Division.Checked;
        }

        private void c_Employees_CheckedChanged(object sender, EventArgs e)
        {
            cb_Employees.Enabled = c_Employees.Checked;
        }

        private void c_Applicants_CheckedChanged(object sender, EventArgs e)
        {
            cb_Applicants.Enabled = c_Applicants.Checked;
        }

        private void c_CanRehire_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void c_Age_CheckedChanged(object sender, EventArgs e)
        {
            t_Age.Enabled = c_Age.Checked;
        }

        /// <summary>
        /// Typing into the city box ticks c_City, and clearing it unticks it, so an empty city is
        /// never searched; zipcode and age work the same way.
        /// </summary>
        private void t_City_TextChanged(object sender, EventArgs e)
        {
            c_City.Checked = t_City.Text.Length > 0;
        }

        private void t_Zipcode_TextChanged(object sender, EventArgs e)
        {
            c_Zipcode.Checked = t_Zipcode.Text.Length > 0;
        }

        private void t_Age_TextChanged(object sender, EventArgs e)
        {
            c_Age.Checked = t_Age.Text.Length > 0;
        }

        /// <summary>
        /// Experience is kept in step from t_Experience_TextChanged as well; both paths tick the
        /// box only while the experience text is non-empty.
        /// </summary>
        private void c_Experience_CheckedChanged(object sender, EventArgs e)
        {
            c_Experience.Checked = t_Experience.Text.Length > 0;
        }

        //
        // addWhere adds an SQL where clause. It handles wrapping in parenthesis
        // and the inclusion, or not, of the AND operator
        //
        private void AddWhere(StringBuilder inWhere, string inText, ref bool ioFirst)
        {
            // The first clause is appended bare after "WHERE " and later ones get " AND " first,
            // and each is parenthesized so its ORs stay local: Gender then Division gives "WHERE
            // (Gender=@Gender) AND (FK_Divisions=@FK_Divisions)".
            if (ioFirst)
            {
                ioFirst = false;
                inWhere.Append("(" + inText + ")");
            }
            else
                inWhere.Append(" AND (" + inText + ")");
        }

        // Run Search Query
        private void b_Search_Click(object sender, EventArgs e)
        {
            // Validate necessary fields
            if (t_Reason.Text.Length == 0)
            {
                // Validation runs before anything is cleared, so a rejected search leaves the
                // previous results and counts on screen.
                MessageBox.Show(this, "You must specify a reason before conducting a search.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // If neither employees nor applicants is selected we are done
            if (!c_Employees.Checked && !c_Applicants.Checked)
            {
                // This check also guarantees that at least one clause is added to the WHERE
                // builder, so the query never ends with a bare "WHERE ".
                MessageBox.Show(this, "Either Employees or Applicants, or both, must be selected.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // City and zipcode would each append the same INNER JOIN on addresses; allowing only
            // one keeps that table joined once.
            if (c_City.Checked && c_Zipcode.Checked)
            {
                MessageBox.Show(this, "You may select only City or Zipcode but not both.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (c_Age.Checked)
            {
                try
                {
                    // int.Parse throws on text the digit filter lets through but that cannot be an
                    // int, such as an empty box or "99999999999", and the catch turns that into a
                    // message.
                    int.Parse(t_Age.Text);
                }
                catch
                {
                    MessageBox.Show(this, "Please enter a valid age.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            if (c_Experience.Checked)
            {
                try
                {
                    int.Parse(t_Experience.Text);
                }
                catch
                {
                    MessageBox.Show(this, "Please enter a valid number of years of experience.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // Clear previous results
            lv_Results.Items.Clear();
            // Old rows and counts are cleared only after every check has passed.
            l_Results.Text = "";

            // begin constructing our query -- depending on what fields are used the inner
            // join may be modified to include more tables
            //
            // the first path constructs our formatted SQL WHERE clause and determines
            // which secondary tables we need (if any) to include in our search
            bool first = true;
            // first is shared with AddWhere by ref and becomes false after the first clause, so
            // clause order matters only for the text, not for the result.
            StringBuilder where = new StringBuilder("WHERE ");
            // Holds extra joins, each added only when a criterion needs columns from that table.
            StringBuilder tables = new StringBuilder();
            if (c_Gender.Checked)
            {
                AddWhere(where, "Gender=@Gender", ref first);
            }
            if (c_City.Checked)
            {
                AddWhere(where, "City LIKE @City", ref first);

                // Joining addresses can return one row per address; the SELECT DISTINCT in the
                // final query collapses the duplicates.
                tables.Append(" INNER JOIN addresses ON addresses.FK_Employees=employees.PK_Index");
            }
            if (c_Zipcode.Checked)
            {
                AddWhere(where, "Zip=@Zip", ref first);

                tables.Append(" INNER JOIN addresses ON addresses.FK_Employees=employees.PK_Index");
            }
            if (c_Experience.Checked)
            {
                // For Experience=3: a current employee (status below terminated) matches if hired
                // at least 3 years before today; a terminated one matches if TermDate minus 3
                // years is still on or after HireDate, meaning they worked at least 3 years.
                AddWhere(where, "(Status<@Exp_Status AND DATE_SUB(@Today, INTERVAL @Experience YEAR)>=HireDate) OR (Status=@Exp_Status AND DATE_SUB(TermDate, INTERVAL @Experience YEAR)>=HireDate)", ref first);
            }
            if (c_Auth.Checked)
            {
                // Only employees with a row in authorizations of the chosen type survive the inner
                // join and this test; skills, receivables and licenses below follow the same
                // shape.
                AddWhere(where, "authorizations.FK_AuthTypes=@FK_AuthTypes", ref first);

                tables.Append(" INNER JOIN authorizations ON authorizations.FK_Employees=employees.PK_Index");
            }
            if (c_Skill.Checked)
            {
                AddWhere(where, "skills.FK_SkillTypes=@FK_SkillTypes", ref first);

                tables.Append(" INNER JOIN skills ON skills.FK_Employees=employees.PK_Index");
            }
            if (c_Receivable.Checked)
            {
                AddWhere(where, "received.FK_Receivables=@FK_Receivables", ref first);

                tables.Append(" INNER JOIN received ON received.FK_Employees=employees.PK_Index");
            }

            if (c_License.Checked)
            {
                AddWhere(where, "licenses.FK_LicenseTypes=@FK_LicenseTypes", ref first);

                tables.Append(" INNER JOIN licenses ON licenses.FK_Employees=employees.PK_Index");
            }
            if (c_Age.Checked)
            {
                // For Age=21 someone matches if DOB plus 21 years is on or before today, so the
                // test means at least 21 years old.
                AddWhere(where, "DATE_ADD(DOB, INTERVAL @Age YEAR)<=@Age_Today", ref first);
            }
            if (c_Division.Checked)
            {
                AddWhere(where, "FK_Divisions=@FK_Divisions", ref first);
            }

            if (c_CanRehire.Checked)
            {
                // Excludes only rows that are employees with terminated status and not eligible
                // for rehire; every other classification or status passes.
                AddWhere(
                    where, 
                    "Classification!=@CR_Class OR Status!=@CR_Status OR (Classification=@CR_Class AND Status=@CR_Status AND EligibleForRehire=@CanRehire)",
                    ref first);
            }

            // employees and applicants stay null when their box is unticked, which selects the
            // branch that joins them further down.
            string employees = null;
            if (c_Employees.Checked)
            {
                // Handle employee-specific search critera
                employees = "Classification=@Emp_Classification";
                // Index 0 adds no status condition, 1 adds Status<=@Emp_Status, and 2 adds
                // Status=@Emp_Status; the parameter pass later binds eHolding for 1 and
                // eTerminated for 2.
                switch (cb_Employees.SelectedIndex)
                {
                    case (0):
                    break;
                    
                    case (1):
                    employees += " AND Status<=@Emp_Status";
                    break;

                    case (2):
                    employees += " AND Status=@Emp_Status";
                    break;
                }
            }
            // Applicants use the same three menu positions as employees, but with their own
            // parameter names so both can appear in one query.
            string applicants = null;
            if (c_Applicants.Checked)
            {
                // Handle applicant-specific search critera
                applicants = "Classification=@App_Classification";
                switch (cb_Applicants.SelectedIndex)
                {
                    case (0):
                    break;
                    
                    case (1):
                    applicants += " AND Status<=@App_Status";
                    break;

                    case (2):
                    applicants += " AND Status=@App_Status";
                    break;
                }
            }

            // append the formatted employee/applicant where clause to the main WHERE
            // clause.
            if (employees != null && applicants != null)
                AddWhere(where, "(" + employees + ") OR (" + applicants + ")", ref first);
            else if (employees != null)
                AddWhere(where, employees, ref first);
            else if (applicants != null)
                AddWhere(where, applicants, ref first);

            // Get a list of Employees and Applicants for the list view
            string formattedQuery = "SELECT DISTINCT employees.PK_Index, LastName, FirstName, EmployeeID, Suffix, Classification, Status,EligibleForRehire, FK_Divisions, divisions.Name AS Division FROM employees "+
                "INNER JOIN divisions ON employees.FK_Divisions=divisions.PK_Index " + tables.ToString() + " " + where.ToString();
            // Every placeholder added above must receive a parameter below under the same checkbox
            // and menu conditions; changing one pass without the other leaves a placeholder
            // unbound or a parameter unused.
            Query search_query = new Query(mConnMgr, formattedQuery, "employees");

            // Set the input parameters
            if (c_Gender.Checked)
            {
                // Man = 0, Woman = 1
                search_query.AddInputParameter("@Gender", cb_Gender.SelectedIndex == 0 ? "M" : "F");
            }
            // The city text goes to LIKE unchanged, so any wildcard characters the user types take
            // effect.
            if (c_City.Checked)
            {
                search_query.AddInputParameter("@City", t_City.Text);
            }
            if (c_Zipcode.Checked)
            {
                search_query.AddInputParameter("@Zip", t_Zipcode.Text);
            }
            if (c_Experience.Checked)
            {
                // Parsing again is safe here because the same text passed the validation step
                // above.
                search_query.AddInputParameter("@Experience", int.Parse(t_Experience.Text));
                search_query.AddInputParameter("@Today", DateTime.Today);
                // Status values below eTerminated count as still employed in the experience
                // clause.
                search_query.AddInputParameter("@Exp_Status", (int)Employee.EStatus.eTerminated);
            }
            if (c_Auth.Checked)
            {
                search_query.AddInputParameter("@FK_AuthTypes", cb_Auth.SelectedValue);
            }
            if (c_Skill.Checked)
            {
                search_query.AddInputParameter("@FK_SkillTypes", cb_Skill.SelectedValue);
            }
            if (c_Receivable.Checked)
            {
                search_query.AddInputParameter("@FK_Receivables", cb_Receivable.SelectedValue);
            }
            if (c_License.Checked)
            {
                search_query.AddInputParameter("@FK_LicenseTypes", cb_License.SelectedValue);
            }
            // Age and experience each bind their own copy of today's date under separate names.
            if (c_Age.Checked)
            {
                search_query.AddInputParameter("@Age", int.Parse(t_Age.Text));
                search_query.AddInputParameter("@Age_Today", DateTime.Today);
            }
            if (c_Division.Checked)
            {
                search_query.AddInputParameter("@FK_Divisions", cb_Division.SelectedValue);
            }
            if (c_CanRehire.Checked)
            {
                // Class and status pick out terminated employees, and @CanRehire=true keeps only
                // those among them eligible for rehire.
                search_query.AddInputParameter("@CR_Class", (int)Employee.EClassification.eEmployee);
                search_query.AddInputParameter("@CR_Status", (int)Employee.EStatus.eTerminated);
                search_query.AddInputParameter("@CanRehire", true);
            }
            if (c_Employees.Checked)
            {
                // Handle employee-specific search critera
                search_query.AddInputParameter("@Emp_Classification", (int)Employee.EClassification.eEmployee);
                // Must match the switch that built the employees text; index 0 binds no
                // @Emp_Status because its text has none.
                switch (cb_Employees.SelectedIndex)
                {
                    case (0):
                    break;
                    
                    case (1):
                    search_query.AddInputParameter("@Emp_Status", (int)Employee.EStatus.eHolding);
                    break;

                    case (2):
                    search_query.AddInputParameter("@Emp_Status", (int)Employee.EStatus.eTerminated);
                    break;
                }
            }
            if (c_Applicants.Checked)
            {
                // Handle applicant-specific search critera
                search_query.AddInputParameter("@App_Classification", (int)Employee.EClassification.eApplicant);
                switch (cb_Applicants.SelectedIndex)
                {
                    case (0):
                    break;
                    
                    case (1):
                    search_query.AddInputParameter("@App_Status", (int)Employee.EStatus.eHolding);
                    break;

                    case (2):
                    search_query.AddInputParameter("@App_Status", (int)Employee.EStatus.eTerminated);
                    break;
                }
            }

            // The result table is read after Close, as in the menu loaders.
            DataTable result = search_query.Run();
            search_query.Close();

            // The number of active employees found
            int active = 0;
            // The number of inactive employees found (can be both employees and applicants)
            int inactive = 0;

            // Load the resultes into the table.
            foreach (DataRow res in result.Rows)
            {
                // The columns are unboxed as long before the enum casts, so any other column type
                // throws InvalidCastException.
                Employee.EClassification classification = (Employee.EClassification)(long)res["Classification"];
                Employee.EStatus status = (Employee.EStatus)(long)res["Status"];

                // The array order matches the designer's column order: last name, first name,
                // suffix, ID, classification, status, division, rehire.
                string[] data = new string[8] {
                    res["LastName"] as string, 
                    res["FirstName"] as string, 
                    res["Suffix"] as string,
                    res["EmployeeID"] as string, 
                    Employee.Classification( classification ), 
                    Employee.Status( classification, status ),
                    res["Division"] as string,
                    res["EligibleForRehire"] as string
                };

                // The item keeps the row, which lets b_Edit_Click, b_Group_Click and ApplyFilter
                // read its Key.
                PKListItem<bool> item = new PKListItem<bool>(res, data);
                lv_Results.Items.Add(item);

                // Work out the mumber of active employees and applicants and the
                // amount that are inctive (employees + applicants)
                if (classification == Employee.EClassification.eEmployee &&
                    status < Employee.EStatus.eTerminated)
                {
                    // Only employees with status below eTerminated count as active, and the Data
                    // flag is what ApplyFilter later reads to recount.
                    ++active;
                    // add some extra data for listview sorting
                    item.Data = true;
                }
                else
                    ++inactive;
            }

            // Set the message label with the result of the Query
            l_Results.Text = "Active Employees: " + active.ToString() + "  Others: " + inactive.ToString();

            // Logged only after the search has run; ApplyFilter logs a second entry when it trims
            // the list.
            UsageLog.LogSearch(mConnMgr, t_Reason.Text, BuildSearchLogString());

            // filter the results
            if (mCriteriaKey != null && c_Filter.Checked)
            {
                ApplyFilter();
            }
        }

        /// <summary>
        /// Checks the rows already listed against mCriteriaKey rather than querying again, removes
        /// those that fail, and recounts the summary with a Delta of how many were removed.
        /// </summary>
        private void ApplyFilter()
        {
            // create a result list with the same number of results as the main
            // search, because they are matched in the loop below -- even though
            // this looks like an allocation problem we'll be reallocated each
            // time ApplyFilter() is called so we're not wasting any
            var fakeEvals = new List<HQ.CriteriaSys.Criteria.CheckResults>(lv_Results.Items.Count);

            // seed the evaluation result list with the same items from the search
            // result -- populate the fake evaluation array using the search results
            // this way we don't have to re-query all the employees by criteria
            foreach (PKListItem item in lv_Results.Items)
            {
                // One evaluation entry is built for each list item in list order, carrying only
                // the employee key, so index i in the list and index i in the evaluation list
                // refer to the same person.
                var eval = new HQ.CriteriaSys.Criteria.CheckResults( HQ.CriteriaSys.EvalLog.ELogType.eNone );
                eval.EmployeeKey = item.Key;
                fakeEvals.Add(eval);
            }

            // evaluate the search results
            Criteria.Evaluate(mConnMgr, mCriteriaKey, fakeEvals);

            // The number of active employees found
            int active = 0;

            // The number of inactive employees (can be both employees and applicants)
            int inactive = 0;

            // create a list of results that don't satisfy the criteria
            var removeItems = new List<PKListItem>();

            // loop through the fake evaluation results
            for (int evalIdx = 0; evalIdx < lv_Results.Items.Count; ++evalIdx)
            {
                // The cast holds because b_Search_Click adds only PKListItem<bool> items.
                var item = (PKListItem<bool>)lv_Results.Items[evalIdx];

                // Failing items are collected rather than removed here, since removing during the
                // loop would shift indices out of step with the evaluation list.
                if (fakeEvals[evalIdx].Result == false)
                {
                    removeItems.Add(item);
                }

                // Work out the mumber of active employees and applicants and the
                // amount that are inctive (employees + applicants)
                if (item.Data == true)
                {
                    // Counts every listed item first; removed ones are subtracted in the next
                    // loop, so the totals end up covering only what remains.
                    ++active;
                }
                else
                {
                    ++inactive;
                }
            }

            // remove all the items that don't satisfy the criteria
            foreach (PKListItem<bool> item in removeItems)
            {
                // For 10 listed items (6 active) with 3 failing (1 active), this leaves active 5
                // and others 2, and the label shows Delta 3.
                lv_Results.Items.Remove(item);
                if (item.Data == true)
                {
                    --active;
                }
                else
                {
                    --inactive;
                }
            }

            // Set the message label with information
            l_Results.Text = "Active Employees: " + active.ToString() + 
                             "  Others: " + inactive.ToString() +
                             "  Delta: " + removeItems.Count;

            UsageLog.LogSearch(mConnMgr, t_Reason.Text, BuildSearchLogString());
        }

        /// <summary>
        /// Opens the first selected row for editing, returning silently when nothing is selected or
        /// the user lacks the employee edit permission.
        /// </summary>
        private void b_Edit_Click(object sender, EventArgs e)
        {
            if (lv_Results.SelectedItems.Count == 0)
                return;

            if (!mConnMgr.Allows(Permissions.kEmployee_Edit))
                return;

            // GetWindow may return null, so the window is brought forward only when one comes
            // back.
            Form win = EditEmployee.GetWindow(((PKListItem)lv_Results.SelectedItems[0]).Key, mConnMgr, mMainForm);
            if (win != null)
                win.BringToFront();
        }

        /// <summary>
        /// Restores the same defaults as the constructor and designer: division, employees and
        /// rehire ticked, employees menu at index 1, the rest cleared; c_Filter and the chosen
        /// criteria are left as they are.
        /// </summary>
        private void b_Clear_Click(object sender, EventArgs e)
        {
            // Clearing the text boxes also fires their TextChanged handlers, which untick the
            // matching boxes before the explicit assignments below.
            lv_Results.Items.Clear();
            l_Results.Text = "";
            t_Reason.Text = "";
            t_Zipcode.Text = "";
            t_City.Text = "";
            t_Age.Text = "";
            t_Experience.Text = "";
            c_Age.Checked = false;
            c_Applicants.Checked = false;
            cb_Applicants.SelectedIndex = 0;
            c_Auth.Checked = false;
            c_CanRehire.Checked = true;
            c_City.Checked = false;
            c_Division.Checked = true;
            // Reselects the connection's current division, as LoadDivisionMenu does.
            cb_Division.SelectedValue = mConnMgr.GetDivision().Index;
            c_Employees.Checked = true;
            cb_Employees.SelectedIndex = 1;
            c_Experience.Checked = false;
            c_Gender.Checked = false;
            c_License.Checked = false;
            c_Skill.Checked = false;
            c_Receivable.Checked = false;
            c_Zipcode.Checked = false;
        }

        /// <summary>
        /// Saves the current list as a new group: the group row, a permission row for the current
        /// user, then one member row per listed item, and finally opens the group.
        /// </summary>
        private void b_Group_Click(object sender, EventArgs e)
        {
            GetString dlg = new GetString(GetString.EButtonStyle.eOKCancel, "Create Group", "What name would you like to give this group?", "");
            // Cancel or an empty name stops before any insert, so no empty group row is created.
            if (dlg.ShowDialog(this) == DialogResult.Cancel || dlg.String.Length == 0)
            {
                return;
            }

            // Create empgroup
            string insert = "INSERT INTO empgroups SET Name=@Name, Comments=@Comments, DisplayFields=@DisplayFields, Options=@Options";
            NonQuery insert_group = new NonQuery(mConnMgr, insert);
            insert_group.AddInputParameter("@Name", dlg.String);
            insert_group.AddInputParameter("@Comments", "Search Results: " + t_Reason.Text);
            insert_group.AddInputParameter("@DisplayFields", 1);    // Last name first
            insert_group.AddInputParameter("@Options", 0);          // Not public
            // The key returned for the new group row is the foreign key for both the permission
            // and member inserts below.
            PrimaryKey pk = insert_group.Run("empgroups");
            insert_group.Close();

            // Create empgroupperms
            insert = "INSERT INTO empgroupperms SET FK_Users=@FK_Users, FK_Groups=@FK_Groups, PermFlags=@PermFlags";
            insert_group = new NonQuery(mConnMgr, insert);
            insert_group.AddInputParameter("@FK_Users", mConnMgr.UserKey);
            insert_group.AddInputParameter("@FK_Groups", pk);
            // The existing comment marks -1 as full control for the creating user.
            insert_group.AddInputParameter("@PermFlags", -1);     // Full control
            insert_group.Run();
            insert_group.Close();

            // Create empgroupmems
            insert = "INSERT INTO empgroupmems SET FK_Groups=@FK_Groups, FK_Employees=@FK_Employees";
            // An empty result list still creates the group and its permission row, just with no
            // members.
            insert_group = new NonQuery(mConnMgr, insert);
            foreach (PKListItem item in lv_Results.Items)
            {
                // Reset clears the statement before each item so parameters from the previous
                // member are not carried over.
                insert_group.Reset(insert);
                insert_group.AddInputParameter("@FK_Groups", pk);
                insert_group.AddInputParameter("@FK_Employees", item.Key);
                insert_group.Run();
            }
            insert_group.Close();

            // Bring up group
            mMainForm.ShowGroup(pk);

        }

        /// <summary>
        /// Keeps c_Experience in step with the text, ticking it only while the box holds
        /// characters.
        /// </summary>
        private void t_Experience_TextChanged(object sender, EventArgs e)
        {
            c_Experience.Checked = t_Experience.Text.Length > 0;
        }

        /// <summary>
        /// A string describing the search.
        /// </summary>
        /// <returns></returns>
        string BuildSearchLogString()
        {
            // Builds a tab-separated list of the ticked criteria and their shown text, such as
            // "Age=30\tDivision=<name>\tCanRehire", for the usage log; CanRehire adds no value and
            // no tab.
            StringBuilder actions = new StringBuilder();

            if (c_Gender.Checked)
                actions.Append("Gender=" + cb_Gender.Text + "\t");

            if (c_City.Checked)
                actions.Append("City=" + t_City.Text + "\t");

            if (c_Zipcode.Checked)
                actions.Append("Zipcode=" + t_Zipcode.Text + "\t");

            if (c_Age.Checked)
                actions.Append("Age=" + t_Age.Text + "\t");

            if (c_Auth.Checked)
                actions.Append("Auth=" + cb_Auth.Text + "\t");

            if (c_Skill.Checked)
                actions.Append("Skill=" + cb_Skill.Text + "\t");

            if (c_Receivable.Checked)
                actions.Append("Receivable=" + cb_Receivable.Text + "\t");

            if (c_License.Checked)
                actions.Append("License=" + cb_License.Text + "\t");

            if (c_Experience.Checked)
                actions.Append("Experience=" + t_Experience.Text + "\t");

            if (c_Division.Checked)
                actions.Append("Division=" + cb_Division.Text + "\t");

            if (c_Employees.Checked)
                actions.Append("Employees=" + cb_Employees.Text + "\t");

            if (c_Applicants.Checked)
                actions.Append("Applicants=" + cb_Applicants.Text + "\t");

            if (c_CanRehire.Checked)
                actions.Append("CanRehire");

            return actions.ToString();
        }

        // Open a window to select the user-created filter.
        private bool GetCriteria()
        {
            // The dialog is opened with "ADVSEARCH" and true as given; its selection becomes the
            // filter for later searches.
            GlobalCriteria dlg = new GlobalCriteria(mConnMgr, "ADVSEARCH", true);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
            {
                return false;
            }

            // On OK the selection replaces mCriteriaKey even if it is null, and a null key makes
            // this return false; on Cancel the old key is kept.
            mCriteriaKey = dlg.Selection;
            return mCriteriaKey != null;
        }

        private void b_SelectCriteria_Click(object sender, EventArgs e)
        {

        }       

        /// <summary>
        /// Ticking c_Filter asks for criteria and offers to apply them now; unticking, cancelling
        /// or choosing nothing leaves the filter off with b_SelectCriteria disabled.
        /// </summary>
        private void c_Filter_CheckedChanged(object sender, EventArgs e)
        {
            if(c_Filter.Checked)
            {
                // Fetch criteria dlg
                if (GetCriteria())
                {
                    b_SelectCriteria.Enabled = true;

                    // Apply Filter to Current Results?
                    if (lv_Results.Items.Count > 0)
                    {
                        // Yes filters the current list now, No keeps the filter for the next
                        // search only, and Cancel turns the filter off again.
                        DialogResult choice = MessageBox.Show(this, "Would you like to apply the chosen filter to the current results list?", "Apply Filter?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                        if (choice == DialogResult.Cancel)
                        {
                            // Setting Checked here re-enters this handler through its else branch,
                            // which also disables b_SelectCriteria.
                            c_Filter.Checked = false;
                            b_SelectCriteria.Enabled = false;
                            return;
                        }
                        else if (choice == DialogResult.Yes)
                        {
                            // Perform Filter
                            ApplyFilter();                        
                        }
                    }
                }
                else
                {
                    // Cancel
                    c_Filter.Checked = false;
                    b_SelectCriteria.Enabled = false;
                    return;
                }
            }
            else
            {
                b_SelectCriteria.Enabled = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; the connection and main form passed in
            // are not disposed by this form.
            if (disposing && components != null)
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PositionSearch));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.b_Search = new System.Windows.Forms.Button();
            this.lv_Results = new System.Windows.Forms.ListView();
            this.ch_LastName = new System.Windows.Forms.ColumnHeader();
            this.ch_FirstName = new System.Windows.Forms.ColumnHeader();
            this.ch_Suffix = new System.Windows.Forms.ColumnHeader();
            this.ch_EmployeeID = new System.Windows.Forms.ColumnHeader();
            this.ch_Classification = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.ch_Division = new System.Windows.Forms.ColumnHeader();
            this.ch_CanRehire = new System.Windows.Forms.ColumnHeader();
            this.c_Gender = new System.Windows.Forms.CheckBox();
            this.t_Reason = new System.Windows.Forms.TextBox();
            this.cb_Gender = new System.Windows.Forms.ComboBox();
            this.cb_License = new System.Windows.Forms.ComboBox();
            this.c_License = new System.Windows.Forms.CheckBox();
            this.cb_Skill = new System.Windows.Forms.ComboBox();
            this.c_Skill = new System.Windows.Forms.CheckBox();
            this.cb_Auth = new System.Windows.Forms.ComboBox();
            this.c_Auth = new System.Windows.Forms.CheckBox();
            this.c_City = new System.Windows.Forms.CheckBox();
            this.c_Zipcode = new System.Windows.Forms.CheckBox();
            this.t_City = new System.Windows.Forms.TextBox();
            this.t_Zipcode = new System.Windows.Forms.TextBox();
            this.c_CanRehire = new System.Windows.Forms.CheckBox();
            this.cb_Division = new System.Windows.Forms.ComboBox();
            this.c_Division = new System.Windows.Forms.CheckBox();
            this.cb_Employees = new System.Windows.Forms.ComboBox();
            this.c_Employees = new System.Windows.Forms.CheckBox();
            this.cb_Applicants = new System.Windows.Forms.ComboBox();
            this.c_Applicants = new System.Windows.Forms.CheckBox();
            this.b_Edit = new System.Windows.Forms.Button();
            this.t_Age = new System.Windows.Forms.TextBox();
            this.c_Age = new System.Windows.Forms.CheckBox();
            this.t_Experience = new System.Windows.Forms.TextBox();
            this.c_Experience = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.b_Clear = new System.Windows.Forms.Button();
            this.b_Group = new System.Windows.Forms.Button();
            this.l_Results = new System.Windows.Forms.Label();
            this.cb_Receivable = new System.Windows.Forms.ComboBox();
            this.c_Receivable = new System.Windows.Forms.CheckBox();
            this.c_Filter = new System.Windows.Forms.CheckBox();
            this.b_SelectCriteria = new System.Windows.Forms.Button();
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
            // b_Search
            // 
            resources.ApplyResources(this.b_Search, "b_Search");
            this.b_Search.Name = "b_Search";
            this.b_Search.UseVisualStyleBackColor = true;
            this.b_Search.Click += new System.EventHandler(this.b_Search_Click);
            // 
            // lv_Results
            // 
            resources.ApplyResources(this.lv_Results, "lv_Results");
            this.lv_Results.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_LastName,
            this.ch_FirstName,
            this.ch_Suffix,
            this.ch_EmployeeID,
            this.ch_Classification,
            this.ch_Status,
            this.ch_Division,
            this.ch_CanRehire});
            this.lv_Results.FullRowSelect = true;
            this.lv_Results.MultiSelect = false;
            this.lv_Results.Name = "lv_Results";
            this.lv_Results.UseCompatibleStateImageBehavior = false;
            this.lv_Results.View = System.Windows.Forms.View.Details;
            // 
            // ch_LastName
            // 
            resources.ApplyResources(this.ch_LastName, "ch_LastName");
            // 
            // ch_FirstName
            // 
            resources.ApplyResources(this.ch_FirstName, "ch_FirstName");
            // 
            // ch_Suffix
            // 
            resources.ApplyResources(this.ch_Suffix, "ch_Suffix");
            // 
            // ch_EmployeeID
            // 
            resources.ApplyResources(this.ch_EmployeeID, "ch_EmployeeID");
            // 
            // ch_Classification
            // 
            resources.ApplyResources(this.ch_Classification, "ch_Classification");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // ch_Division
            // 
            resources.ApplyResources(this.ch_Division, "ch_Division");
            // 
            // ch_CanRehire
            // 
            resources.ApplyResources(this.ch_CanRehire, "ch_CanRehire");
            // 
            // c_Gender
            // 
            resources.ApplyResources(this.c_Gender, "c_Gender");
            this.c_Gender.Name = "c_Gender";
            this.c_Gender.UseVisualStyleBackColor = true;
            this.c_Gender.CheckedChanged += new System.EventHandler(this.c_Gender_CheckedChanged);
            // 
            // t_Reason
            // 
            resources.ApplyResources(this.t_Reason, "t_Reason");
            this.t_Reason.Name = "t_Reason";
            // 
            // cb_Gender
            // 
            resources.ApplyResources(this.cb_Gender, "cb_Gender");
            this.cb_Gender.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Gender.FormattingEnabled = true;
            this.cb_Gender.Items.AddRange(new object[] {
            resources.GetString("cb_Gender.Items"),
            resources.GetString("cb_Gender.Items1")});
            this.cb_Gender.Name = "cb_Gender";
            // 
            // cb_License
            // 
            resources.ApplyResources(this.cb_License, "cb_License");
            this.cb_License.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_License.FormattingEnabled = true;
            this.cb_License.Name = "cb_License";
            // 
            // c_License
            // 
            resources.ApplyResources(this.c_License, "c_License");
            this.c_License.Name = "c_License";
            this.c_License.UseVisualStyleBackColor = true;
            this.c_License.CheckedChanged += new System.EventHandler(this.c_License_CheckedChanged);
            // 
            // cb_Skill
            // 
            resources.ApplyResources(this.cb_Skill, "cb_Skill");
            this.cb_Skill.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Skill.FormattingEnabled = true;
            this.cb_Skill.Name = "cb_Skill";
            // 
            // c_Skill
            // 
            resources.ApplyResources(this.c_Skill, "c_Skill");
            this.c_Skill.Name = "c_Skill";
            this.c_Skill.UseVisualStyleBackColor = true;
            this.c_Skill.CheckedChanged += new System.EventHandler(this.c_Skill_CheckedChanged);
            // 
            // cb_Auth
            // 
            resources.ApplyResources(this.cb_Auth, "cb_Auth");
            this.cb_Auth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Auth.FormattingEnabled = true;
            this.cb_Auth.Name = "cb_Auth";
            // 
            // c_Auth
            // 
            resources.ApplyResources(this.c_Auth, "c_Auth");
            this.c_Auth.Name = "c_Auth";
            this.c_Auth.UseVisualStyleBackColor = true;
            this.c_Auth.CheckedChanged += new System.EventHandler(this.c_Auth_CheckedChanged);
            // 
            // c_City
            // 
            resources.ApplyResources(this.c_City, "c_City");
            this.c_City.Name = "c_City";
            this.c_City.UseVisualStyleBackColor = true;
            this.c_City.CheckedChanged += new System.EventHandler(this.c_City_CheckedChanged);
            // 
            // c_Zipcode
            // 
            resources.ApplyResources(this.c_Zipcode, "c_Zipcode");
            this.c_Zipcode.Name = "c_Zipcode";
            this.c_Zipcode.UseVisualStyleBackColor = true;
            this.c_Zipcode.CheckedChanged += new System.EventHandler(this.c_Zipcode_CheckedChanged);
            // 
            // t_City
            // 
            resources.ApplyResources(this.t_City, "t_City");
            this.t_City.Name = "t_City";
            this.t_City.TextChanged += new System.EventHandler(this.t_City_TextChanged);
            // 
            // t_Zipcode
            // 
            resources.ApplyResources(this.t_Zipcode, "t_Zipcode");
            this.t_Zipcode.Name = "t_Zipcode";
            this.t_Zipcode.TextChanged += new System.EventHandler(this.t_Zipcode_TextChanged);
            // 
            // c_CanRehire
            // 
            resources.ApplyResources(this.c_CanRehire, "c_CanRehire");
            this.c_CanRehire.Checked = true;
            this.c_CanRehire.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_CanRehire.Name = "c_CanRehire";
            this.c_CanRehire.UseVisualStyleBackColor = true;
            this.c_CanRehire.CheckedChanged += new System.EventHandler(this.c_CanRehire_CheckedChanged);
            // 
            // cb_Division
            // 
            resources.ApplyResources(this.cb_Division, "cb_Division");
            this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Division.FormattingEnabled = true;
            this.cb_Division.Name = "cb_Division";
            // 
            // c_Division
            // 
            resources.ApplyResources(this.c_Division, "c_Division");
            this.c_Division.Checked = true;
            this.c_Division.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Division.Name = "c_Division";
            this.c_Division.UseVisualStyleBackColor = true;
            this.c_Division.CheckedChanged += new System.EventHandler(this.c_Division_CheckedChanged);
            // 
            // cb_Employees
            // 
            resources.ApplyResources(this.cb_Employees, "cb_Employees");
            this.cb_Employees.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Employees.FormattingEnabled = true;
            this.cb_Employees.Items.AddRange(new object[] {
            resources.GetString("cb_Employees.Items"),
            resources.GetString("cb_Employees.Items1"),
            resources.GetString("cb_Employees.Items2")});
            this.cb_Employees.Name = "cb_Employees";
            // 
            // c_Employees
            // 
            resources.ApplyResources(this.c_Employees, "c_Employees");
            this.c_Employees.Checked = true;
            this.c_Employees.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Employees.Name = "c_Employees";
            this.c_Employees.UseVisualStyleBackColor = true;
            this.c_Employees.CheckedChanged += new System.EventHandler(this.c_Employees_CheckedChanged);
            // 
            // cb_Applicants
            // 
            resources.ApplyResources(this.cb_Applicants, "cb_Applicants");
            this.cb_Applicants.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Applicants.FormattingEnabled = true;
            this.cb_Applicants.Items.AddRange(new object[] {
            resources.GetString("cb_Applicants.Items"),
            resources.GetString("cb_Applicants.Items1"),
            resources.GetString("cb_Applicants.Items2")});
            this.cb_Applicants.Name = "cb_Applicants";
            // 
            // c_Applicants
            // 
            resources.ApplyResources(this.c_Applicants, "c_Applicants");
            this.c_Applicants.Name = "c_Applicants";
            this.c_Applicants.UseVisualStyleBackColor = true;
            this.c_Applicants.CheckedChanged += new System.EventHandler(this.c_Applicants_CheckedChanged);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // t_Age
            // 
            resources.ApplyResources(this.t_Age, "t_Age");
            this.t_Age.Name = "t_Age";
            this.t_Age.TextChanged += new System.EventHandler(this.t_Age_TextChanged);
            // 
            // c_Age
            // 
            resources.ApplyResources(this.c_Age, "c_Age");
            this.c_Age.Name = "c_Age";
            this.c_Age.UseVisualStyleBackColor = true;
            this.c_Age.CheckedChanged += new System.EventHandler(this.c_Age_CheckedChanged);
            // 
            // t_Experience
            // 
            resources.ApplyResources(this.t_Experience, "t_Experience");
            this.t_Experience.Name = "t_Experience";
            this.t_Experience.TextChanged += new System.EventHandler(this.t_Experience_TextChanged);
            // 
            // c_Experience
            // 
            resources.ApplyResources(this.c_Experience, "c_Experience");
            this.c_Experience.Name = "c_Experience";
            this.c_Experience.UseVisualStyleBackColor = true;
            this.c_Experience.CheckedChanged += new System.EventHandler(this.c_Experience_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // b_Clear
            // 
            resources.ApplyResources(this.b_Clear, "b_Clear");
            this.b_Clear.Name = "b_Clear";
            this.b_Clear.UseVisualStyleBackColor = true;
            this.b_Clear.Click += new System.EventHandler(this.b_Clear_Click);
            // 
            // b_Group
            // 
            resources.ApplyResources(this.b_Group, "b_Group");
            this.b_Group.Name = "b_Group";
            this.b_Group.UseVisualStyleBackColor = true;
            this.b_Group.Click += new System.EventHandler(this.b_Group_Click);
            // 
            // l_Results
            // 
            resources.ApplyResources(this.l_Results, "l_Results");
            this.l_Results.Name = "l_Results";
            // 
            // cb_Receivable
            // 
            resources.ApplyResources(this.cb_Receivable, "cb_Receivable");
            this.cb_Receivable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Receivable.FormattingEnabled = true;
            this.cb_Receivable.Name = "cb_Receivable";
            // 
            // c_Receivable
            // 
            resources.ApplyResources(this.c_Receivable, "c_Receivable");
            this.c_Receivable.Name = "c_Receivable";
            this.c_Receivable.UseVisualStyleBackColor = true;
            this.c_Receivable.CheckedChanged += new System.EventHandler(this.c_Receivable_CheckedChanged);
            // 
            // c_Filter
            // 
            resources.ApplyResources(this.c_Filter, "c_Filter");
            this.c_Filter.Name = "c_Filter";
            this.c_Filter.UseVisualStyleBackColor = true;
            this.c_Filter.CheckedChanged += new System.EventHandler(this.c_Filter_CheckedChanged);
            // 
            // b_SelectCriteria
            // 
            resources.ApplyResources(this.b_SelectCriteria, "b_SelectCriteria");
            this.b_SelectCriteria.Name = "b_SelectCriteria";
            this.b_SelectCriteria.UseVisualStyleBackColor = true;
            this.b_SelectCriteria.Click += new System.EventHandler(this.b_SelectCriteria_Click);
            // 
            // PositionSearch
            // 
            this.AcceptButton = this.b_Search;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.b_SelectCriteria);
            this.Controls.Add(this.c_Filter);
            this.Controls.Add(this.cb_Receivable);
            this.Controls.Add(this.c_Receivable);
            this.Controls.Add(this.l_Results);
            this.Controls.Add(this.b_Group);
            this.Controls.Add(this.b_Clear);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.t_Experience);
            this.Controls.Add(this.c_Experience);
            this.Controls.Add(this.t_Age);
            this.Controls.Add(this.c_Age);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.cb_Applicants);
            this.Controls.Add(this.c_Applicants);
            this.Controls.Add(this.cb_Employees);
            this.Controls.Add(this.c_Employees);
            this.Controls.Add(this.cb_Division);
            this.Controls.Add(this.c_Division);
            this.Controls.Add(this.c_CanRehire);
            this.Controls.Add(this.t_Zipcode);
            this.Controls.Add(this.t_City);
            this.Controls.Add(this.c_Zipcode);
            this.Controls.Add(this.c_City);
            this.Controls.Add(this.cb_Auth);
            this.Controls.Add(this.c_Auth);
            this.Controls.Add(this.cb_Skill);
            this.Controls.Add(this.c_Skill);
            this.Controls.Add(this.cb_License);
            this.Controls.Add(this.c_License);
            this.Controls.Add(this.cb_Gender);
            this.Controls.Add(this.t_Reason);
            this.Controls.Add(this.c_Gender);
            this.Controls.Add(this.lv_Results);
            this.Controls.Add(this.b_Search);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "PositionSearch";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
