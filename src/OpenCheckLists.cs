/*
 * Shows a window listing people whose employment checklist is not complete, limited to the
 * divisions returned for the current user. LoadData fills the list from one SQL query, both when
 * the window is built and when Refresh is clicked. Each row is a PKListItem built from its data
 * row, and its Key is passed on. The View Employee button opens EditEmployee for the first
 * selected row. The View Checklist button and a double-click both open EmploymentChecklist for
 * that row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace HQ
{
	public class OpenCheckLists : System.Windows.Forms.Form
	{
        private ConnMgr mConnMgr;
        private MainForm mMainForm;
        private System.Windows.Forms.ColumnHeader ch_LastName;
        private System.Windows.Forms.ColumnHeader ch_FirstName;
        private System.Windows.Forms.ColumnHeader ch_EmployeeID;
        private System.Windows.Forms.ListView lv_Employees;
        private System.Windows.Forms.Button b_ViewEmployee;
        private System.Windows.Forms.Button b_ViewChecklist;
        private System.Windows.Forms.Button b_Refresh;
        private System.Windows.Forms.ColumnHeader ch_Div;
		private System.ComponentModel.Container components;

        /// <summary>
        /// InitializeComponent must run before LoadData, because LoadData fills lv_Employees, which
        /// InitializeComponent creates.
        /// </summary>
        public OpenCheckLists(ConnMgr inConnMgr, MainForm inMainForm)
		{
            InitializeComponent();
            mConnMgr = inConnMgr;
            mMainForm = inMainForm;
            LoadData();
        }
        protected void LoadData()
        {
            // Clearing first means Refresh replaces the rows instead of adding duplicates, and
            // with no divisions the list is left empty.
            lv_Employees.Items.Clear();

            List<PrimaryKey> divisionKeys = mConnMgr.GetAllDivisionsForCurrentUser();
            // Stopping here avoids building "IN ()", which SQL rejects as a syntax error.
            if (divisionKeys.Count == 0)
            {
                return;
            }
            string whereVal = "";

            // Joins the division indexes with commas; for example, keys 3 and 7 give "3, 7". The
            // joined text is placed straight into the query text rather than bound as a parameter.
            bool first = true;
            foreach (PrimaryKey key in divisionKeys)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    whereVal += ", ";
                }
                whereVal += key.Index.ToString();
            }

            // Matches rows whose checklist is not complete, with inclusive bounds. That means
            // Classification 100 with Status from -1 to 200, or Classification 200 with Status
            // from -1 to 250.
            string execute = "SELECT employees.PK_Index, LastName, FirstName, EmployeeID, divisions.Prefix,Classification, " +
                "employees.Status " +
                "FROM employees LEFT JOIN divisions ON employees.FK_Divisions=divisions.PK_Index " +
                "WHERE Chk_Complete=@Chk_Complete " +
                " AND ((Classification=@Applicant AND Status>=@AppStatus1 AND Status<=@AppStatus2)" +
                "\t   OR (Classification=@Employee AND Status>=@EmpStatus1 AND Status<=@EmpStatus2)) " +
                "AND employees.FK_Divisions IN (" + whereVal + ") " +
                "ORDER BY LastName, FirstName, Prefix";
            Query query = new Query(mConnMgr, execute, "employees", false);
            query.AddInputParameter("@Chk_Complete", false);
            query.AddInputParameter("@Applicant", 100);
            query.AddInputParameter("@AppStatus1", -1);
            query.AddInputParameter("@AppStatus2", 200);
            query.AddInputParameter("@Employee", 200);
            query.AddInputParameter("@EmpStatus1", -1);
            query.AddInputParameter("@EmpStatus2", 250);

            DataTable dt = query.Run();
            query.Close();
            foreach (DataRow dr in dt.Rows)
            {
                string[] cols;

                // Using "as string" turns a DBNull column into null instead of throwing.
                cols = new string[] { dr["LastName"] as string, dr["FirstName"] as string,
                    dr["EmployeeID"] as string , dr["Prefix"] as string };

                PKListItem i = new PKListItem(dr, cols);
                // The double cast expects Classification to arrive boxed as a long; any other
                // boxed type throws InvalidCastException. Rows with 200 are shaded pink.
                if ((int)(long)dr["Classification"] == 200)
                {
                    i.BackColor = System.Drawing.Color.LightPink;
                }
                lv_Employees.Items.Add(i);
            }
        }
		/// <summary>
		/// Disposes the designer components container when disposing is true, then lets the base
		/// Form release the rest.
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
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenCheckLists));
            this.lv_Employees = new System.Windows.Forms.ListView();
            this.ch_LastName = new System.Windows.Forms.ColumnHeader();
            this.ch_FirstName = new System.Windows.Forms.ColumnHeader();
            this.ch_EmployeeID = new System.Windows.Forms.ColumnHeader();
            this.ch_Div = new System.Windows.Forms.ColumnHeader();
            this.b_ViewEmployee = new System.Windows.Forms.Button();
            this.b_ViewChecklist = new System.Windows.Forms.Button();
            this.b_Refresh = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_Employees
            // 
            resources.ApplyResources(this.lv_Employees, "lv_Employees");
            this.lv_Employees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_LastName,
            this.ch_FirstName,
            this.ch_EmployeeID,
            this.ch_Div});
            this.lv_Employees.FullRowSelect = true;
            this.lv_Employees.Name = "lv_Employees";
            this.lv_Employees.UseCompatibleStateImageBehavior = false;
            this.lv_Employees.View = System.Windows.Forms.View.Details;
            this.lv_Employees.DoubleClick += new System.EventHandler(this.lv_Employees_DoubleClick);
            // 
            // ch_LastName
            // 
            resources.ApplyResources(this.ch_LastName, "ch_LastName");
            // 
            // ch_FirstName
            // 
            resources.ApplyResources(this.ch_FirstName, "ch_FirstName");
            // 
            // ch_EmployeeID
            // 
            resources.ApplyResources(this.ch_EmployeeID, "ch_EmployeeID");
            // 
            // ch_Div
            // 
            resources.ApplyResources(this.ch_Div, "ch_Div");
            // 
            // b_ViewEmployee
            // 
            resources.ApplyResources(this.b_ViewEmployee, "b_ViewEmployee");
            this.b_ViewEmployee.Name = "b_ViewEmployee";
            this.b_ViewEmployee.Click += new System.EventHandler(this.b_ViewEmployee_Click);
            // 
            // b_ViewChecklist
            // 
            resources.ApplyResources(this.b_ViewChecklist, "b_ViewChecklist");
            this.b_ViewChecklist.Name = "b_ViewChecklist";
            this.b_ViewChecklist.Click += new System.EventHandler(this.b_ViewChecklist_Click);
            // 
            // b_Refresh
            // 
            resources.ApplyResources(this.b_Refresh, "b_Refresh");
            this.b_Refresh.Name = "b_Refresh";
            this.b_Refresh.Click += new System.EventHandler(this.b_Refresh_Click);
            // 
            // OpenCheckLists
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.b_Refresh);
            this.Controls.Add(this.b_ViewChecklist);
            this.Controls.Add(this.b_ViewEmployee);
            this.Controls.Add(this.lv_Employees);
            this.Name = "OpenCheckLists";
            this.Closed += new System.EventHandler(this.OpenCheckLists_Closed);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Does nothing when no row is selected, and uses only the first selected row when several
        /// are selected.
        /// </summary>
        protected void DoShowChecklist()
        {
            if (lv_Employees.SelectedItems.Count == 0)
            {
                return;
            }
            
            EmploymentChecklist w = EmploymentChecklist.Open(mConnMgr, ((PKListItem)(lv_Employees.SelectedItems[0])).Key);
            w.Show();
        }

        private void b_ViewEmployee_Click(object sender, System.EventArgs e)
        {
            if (lv_Employees.SelectedItems.Count == 0)
            {
                return;
            }
            // Passes the selected row's Key along with the shared connection manager and main
            // form.
            EditEmployee.GetWindow(((PKListItem)(lv_Employees.SelectedItems[0])).Key,
                mConnMgr, mMainForm);
        }

        private void b_ViewChecklist_Click(object sender, System.EventArgs e)
        {
            DoShowChecklist();
        }

        private void lv_Employees_DoubleClick(object sender, System.EventArgs e)
        {
            DoShowChecklist();
        }

        private void b_Refresh_Click(object sender, System.EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Handler hooked to Closed; it currently does nothing.
        /// </summary>
        private void OpenCheckLists_Closed(object sender, System.EventArgs e)
        {

        }

    }
}
