/*
 * Shows the random test definitions in a list and opens dialogs to add or edit them, reloading the
 * list after an edit dialog returns OK. It also builds a pass/fail report over a date range chosen
 * by the user, and passes the export commands on to the shared test-export code. LoadData is the
 * single place that fills the list. It runs at construction, when the show-all box changes and
 * after a confirmed add or edit. The report writes a CSV file and then shows a summary built from
 * the same loop.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Devart.Data.MySql;

namespace HQ
{
	public class RandomTestTypes : System.Windows.Forms.Form
	{
		/// <summary>
		/// Held only so it can be passed on to the DefineRandomTest dialogs.
		/// </summary>
		private MainForm			mMainForm;
		/// <summary>
		/// Shared connection manager used for every query run by this form and handed to each child
		/// dialog and helper.
		/// </summary>
		private ConnMgr				mConnMgr;

		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.ColumnHeader ch_Period;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.ListView lv_Tests;
		private System.Windows.Forms.ColumnHeader ch_TestType;
		private System.Windows.Forms.ColumnHeader ch_Pool;
		private System.Windows.Forms.ColumnHeader ch_NextDate;
		private System.Windows.Forms.CheckBox c_ShowAll;
		private System.Windows.Forms.Button b_Report;
		private System.Windows.Forms.Button b_Export;
		private System.Windows.Forms.Button b_DefExports;
		private System.ComponentModel.IContainer components = null;

		public RandomTestTypes( MainForm inMainForm,
								ConnMgr inConnMgr )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Neither sorter is kept in a field. Each is constructed with the list view, and the
			// DateSorter is given column 2, which is Next Date in LoadData's column order.
			new StringSorter( this.lv_Tests, 0, true );			// Test Type
			new DateSorter( this.lv_Tests, 0, new int [] { 2 } );// Next Date

			mMainForm = inMainForm;
			mConnMgr = inConnMgr;

			// Runs after both fields are set, because LoadData needs mConnMgr.
			LoadData();
		}

		//************************************************************
		private void LoadData()
		{
			// The list is cleared before every load, so each reload replaces the items rather than
			// appending duplicates.
			this.lv_Tests.Items.Clear();

			// Every join is a LEFT JOIN, so a definition with no matching division, client, site
			// or other row is still listed, with nulls in the aliased name columns.
			string query = "SELECT testrandtypes.*," +
								"testtypes.Name AS TestName, " +
								"divisions.Name AS DivName, " +
								"clients.Name AS ClientName," +
								"contracts.Name AS ContractName, " +
								"sites.Name AS SiteName, " +
								"posts.Name AS PostName," +
								"authtypes.Descr AS AuthName, " +
								"licensetypes.Descr AS LicName, " +
								"skilltypes.Descr AS SkillName " +
							"FROM testrandtypes " +
							"LEFT JOIN testtypes ON testrandtypes.FK_TestTypes=testtypes.PK_Index " +
							"LEFT JOIN divisions ON testrandtypes.FK_Divisions=divisions.PK_Index " +
							"LEFT JOIN clients ON testrandtypes.FK_Clients=clients.PK_Index " +
							"LEFT JOIN contracts ON testrandtypes.FK_Contracts=contracts.PK_Index " +
							"LEFT JOIN sites ON testrandtypes.FK_Sites=Sites.PK_Index " +
							"LEFT JOIN posts ON testrandtypes.FK_Posts=posts.PK_Index " +
							"LEFT JOIN authtypes ON testrandtypes.FK_AuthTypes=authtypes.PK_Index " +
							"LEFT JOIN licensetypes ON testrandtypes.FK_LicenseTypes=licensetypes.PK_Index " +
							"LEFT JOIN skilltypes ON testrandtypes.FK_SkillTypes=skilltypes.PK_Index";
			// The WHERE clause must be added before ORDER BY, which is appended after this block.
			if (!this.c_ShowAll.Checked)
			{
				query += " WHERE testrandtypes.Active=@Active";
			}
			query += " ORDER BY TestName";

			Query h = new Query(mConnMgr, query, "testrandtypes");
			// This repeats the test used when building the query text, so @Active is bound only
			// when the WHERE clause that names it is present.
			if (!this.c_ShowAll.Checked)
			{
				h.AddInputParameter("@Active", true);
			}
			DataTable ds = h.Run();
			h.Close();

			foreach (DataRow row in ds.Rows)
			{
				string poolName = RandomTests.ComputePoolName(row);

				string nextDate = ((DateTime)row["NextDate"]).ToShortDateString();

				string period = "";

				// Period is read as a byte and cast to the enum. A value outside the four cases
				// leaves the Period column blank.
				switch ((RandomTests.EPeriod)(System.Byte)row["Period"])
				{
					case RandomTests.EPeriod.eDaily:
						period = "Daily";
						break;
					case RandomTests.EPeriod.eWeekly:
						period = "Weekly";
						break;
					case RandomTests.EPeriod.eMonthly:
						period = "Monthly";
						break;
					case RandomTests.EPeriod.eYearly:
						period = "Yearly";
						break;
				}

				// Order must match the column headers added in InitializeComponent: test type,
				// pool, next date, period.
				string[] cols = {	(row["TestName"] as string),
								poolName,
								nextDate,
								period };

				// The item is built from the whole row, and DoEdit and the report later read its
				// Key to identify the definition.
				PKListItem lvi = new PKListItem(row, cols);
				lv_Tests.Items.Add(lvi);
			}
		}

		//************************************************************
		private void DoEdit()
		{
			// Edit and double-click do nothing without a selection; the list allows only one
			// selected item.
			if(this.lv_Tests.SelectedItems.Count == 0)
				return;

			PKListItem key = (PKListItem)this.lv_Tests.SelectedItems[0];

			DefineRandomTest randForm = new DefineRandomTest( mMainForm, mConnMgr, key.Key );
			if (randForm.ShowDialog( this ) == DialogResult.OK)
			{
				LoadData();
			}
		}

		//************************************************************
		private void b_Add_Click(object sender, System.EventArgs e)
		{
			// Passes null where DoEdit passes the selected item's key.
			DefineRandomTest randForm = new DefineRandomTest( mMainForm, mConnMgr, null );
			if (randForm.ShowDialog( this ) == DialogResult.OK)
			{
				LoadData();
			}
		}

		//************************************************************
		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		//************************************************************
		private void c_ShowAll_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadData();
		}

		//************************************************************
		private void lv_Tests_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		//************************************************************
		private void b_Report_Click(object sender, System.EventArgs e)
		{
			if(this.lv_Tests.SelectedItems.Count == 0)
				return;

			PKListItem key = (PKListItem)this.lv_Tests.SelectedItems[0];

			// Get the date range
			DateTime startDate = DateTime.Today;
			// Default start is January 1 of the current year. For example, 20 days into the year
			// gives a span under 30, so the start moves back to January 1 of the previous year. At
			// 45 days it stays in the current year.
			startDate = new DateTime( startDate.Year, 1, 1 );

			// if less than 30 days into the year, start with the previous year
			TimeSpan span = DateTime.Today.Subtract( startDate );
			if (span.TotalDays < 30.0)
				startDate = startDate.AddYears( -1 );

			GetTwoDates getDateForm = new GetTwoDates(	"Select the start and end dates for the report",
														"Start Date", startDate, "End Date", DateTime.Today, null );
			if (getDateForm.ShowDialog( this ) == DialogResult.Cancel)
				return;

			startDate = getDateForm.Date1;
			// One day is added because the query uses TestDate<@EndDate, so tests on the chosen
			// end date are still included.
			DateTime endDate = getDateForm.Date2.AddDays( 1.0 );

			List<RandomTests.EmpData> dbEmps = new List<RandomTests.EmpData>();
			// Fills dbEmps for this definition and start date; only its Count is used, as the pool
			// size in the summary.
			RandomTests.GetEmployees( mConnMgr, dbEmps, key.Key, startDate );

			// ParentTest IS NULL selects the top-level result of each series. The child results
			// are looked up separately for failed series.
			string query =	"SELECT testseries.PK_Index, testseries.Reason, testresults.Failed, testseries.Locked, " +
								"employees.EmployeeID, employees.FirstName, employees.LastName, " +
								"testresults.TestDate, testresults.Comments, employees.HireDate, employees.TermDate, employees.SSN, " +
								"employees.Status, employees.Classification " +
							"FROM testseries " +
							"LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
							"LEFT JOIN employees ON testseries.FK_Employees=employees.PK_Index " +
							"WHERE testseries.FK_TestRandTypes=@FK_TestRandTypes " +
								"AND testresults.ParentTest IS NULL " +
								"AND (TestDate>=@StartDate AND TestDate<@EndDate)";

			Query h = new Query(mConnMgr, query, "testseries");
			h.AddInputParameter( "@FK_TestRandTypes", key.Key );
			h.AddInputParameter( "@StartDate", startDate );
			h.AddInputParameter( "@EndDate", endDate );
			DataTable ds = h.Run();

			// Indexed by the reason cast to int, so any reason value of 5 or more would be out of
			// range. numTotal counts only tests that are not complete, and it feeds the "open"
			// figures in the summary.
			int [] numTotal = new int [5];
			int [] numPass = new int [5];
			int [] numFail = new int [5];
			System.Text.StringBuilder failedDetails = new StringBuilder();
			System.Text.StringBuilder openDetails = new StringBuilder();

			// The path is relative, so the file is created in the process's current directory,
			// named after the selected item's first column text.
			StreamWriter outFile = new StreamWriter( "Random Test Report - " + key.Text + ".csv" );
			outFile.WriteLine( "Test Date,EmployeeID,SSN,Last Name,First Name,Hire Date,Term Date,Status,Reason,P/F,Comments" );

			foreach (DataRow row in ds.Rows)
			{
				Tests.ELockStatus lockStatus = (Tests.ELockStatus)(Int64)row["Locked"];
				// Cancelled series are skipped from the counts and the CSV. The "Total Tests"
				// figure uses ds.Rows.Count, so it still includes them.
				if (lockStatus == Tests.ELockStatus.eCancelled)
					continue;

				RandomTests.EReasons reason = (RandomTests.EReasons)(System.Byte)row["Reason"];
				bool failed = Query.ExtractBool( row, "Failed", false );

				string pStat = "";

				// Locked is tested as a bit flag: a series without the eComplete bit is treated as
				// open, whatever other bits are set.
				if ((lockStatus & Tests.ELockStatus.eComplete) == 0)
				{
					++numTotal[(int)reason];
					openDetails.AppendLine( string.Format( "{0}  {1} {2}",
													(object)row["EmployeeID"], (object)row["FirstName"], (object)row["LastName"] ) );
				}
				else
				{
					if (!failed)
					{
						pStat = "P";
						++numPass[(int)reason];
					}
					else
					{
						// Get the tests that were failed
						query =	"SELECT testtypes.Name, testtypes.Descr " +
								"FROM testresults " +
								"INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index " +
								"WHERE ParentTest IS NOT NULL " +
									"AND FK_TestSeries=@FK_TestSeries " +
									"AND Failed=@Failed";

						// The same Query object is reset and reused for each failed series, which
						// is why h is closed only after the loop.
						h.Reset( query );
						h.AddInputParameter( "@Failed", true );
						h.AddInputParameter( "@FK_TestSeries", (object)row["PK_Index"] );
						DataTable failedTests = h.Run();

						string names = "";

						// Names of the failed child tests are joined with single spaces. No
						// matching child rows leave pStat as just "F ".
						foreach (DataRow testRow in failedTests.Rows)
						{
							if (names.Length > 0)
								names += " ";
							names += testRow["Name"]?.ToString();
						}

						pStat = "F " + names;

						++numFail[(int)reason];

						failedDetails.AppendLine( string.Format( "{0}  {1} {2} : {3}",
														row["EmployeeID"], row["FirstName"], row["LastName"], names ) );
					}
				}

				Int64 status = (Int64)row["Status"];
				Employee.EClassification classification = (Employee.EClassification)(Int64)row["Classification"];

				string hireDate = "";
				string termDate = "";

				if (!row.IsNull( "HireDate" ))
					hireDate = ((DateTime)row["HireDate"]).ToShortDateString();

				// The term date is shown only when status is 300 or the classification is not
				// eEmployee. Otherwise the column stays empty even if a date is stored.
				if (status == 300 ||
						classification != Employee.EClassification.eEmployee)
				{
					if (!row.IsNull( "TermDate" ))
						termDate = ((DateTime)row["TermDate"]).ToShortDateString();
				}

				outFile.WriteLine( string.Format( "{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
												((DateTime)row["TestDate"]).ToShortDateString(), row["EmployeeID"], SSNFilter.Format( row["SSN"] as string ),
												row["LastName"], row["FirstName"],
												hireDate, termDate,
												Tests.Status( lockStatus ), RandomTests.Reason( reason ), pStat,
												row["Comments"] ) );
			}

			// The displayed range uses the dates as picked, not the end date with the extra day
			// used in the query.
			string result = string.Format(  "The following results were obtained for the period {0} - {1}." +
											"\n\nTotal Tests: {2}" +
											"\nPre-Employment:  {3} passed  {4} failed  {5} open" +
											"\nRandom:  {6} passed  {7} failed  {8} open" +
											"\nSuspicion:  {9} passed  {10} failed  {11} open" +
											"\nPost Accident:  {12} passed  {13} failed  {14} open" +
											"\nUnknown:  {15} passed  {16} failed  {17} open" +
											"\n\n{18} employees in pool" +
											"\n\nFailed tests\n{19}" +
											"\nOpen tests\n{20}" +
											"\n\nReport has been exported.",
											getDateForm.Date1.ToShortDateString(), getDateForm.Date2.ToShortDateString(),
											(object)ds.Rows.Count,
											(object)numPass[(int)RandomTests.EReasons.ePreEmployment],
											(object)numFail[(int)RandomTests.EReasons.ePreEmployment],
											(object)numTotal[(int)RandomTests.EReasons.ePreEmployment],
											(object)numPass[(int)RandomTests.EReasons.eRandom],
											(object)numFail[(int)RandomTests.EReasons.eRandom],
											(object)numTotal[(int)RandomTests.EReasons.eRandom],
											(object)numPass[(int)RandomTests.EReasons.eSuspicion],
											(object)numFail[(int)RandomTests.EReasons.eSuspicion],
											(object)numTotal[(int)RandomTests.EReasons.eSuspicion],
											(object)numPass[(int)RandomTests.EReasons.ePostAccident],
											(object)numFail[(int)RandomTests.EReasons.ePostAccident],
											(object)numTotal[(int)RandomTests.EReasons.ePostAccident],
											(object)numPass[(int)RandomTests.EReasons.eUnknown],
											(object)numFail[(int)RandomTests.EReasons.eUnknown],
											(object)numTotal[(int)RandomTests.EReasons.eUnknown],
											(object)dbEmps.Count,
											(object)failedDetails,
											(object)openDetails );

			// Both the query and the file are closed before the message box, so the CSV is
			// complete while the summary is displayed.
			h.Close();
			outFile.Close();

			MessageBox.Show(this, result, "Test Results" );
		}

		//************************************************************
		private void b_DefExports_Click(object sender, System.EventArgs e)
		{
			// Opens the shared export editor scoped to the random-test-type owner.
			EditTestExports defineExports = new EditTestExports( mConnMgr,
												PrimaryKey.EOwner.eRandomTestType );
			defineExports.ShowDialog( this );
		}

		//************************************************************
		private void b_Export_Click(object sender, System.EventArgs e)
		{
			Tests.RunTestExport( mConnMgr, PrimaryKey.EOwner.eRandomTestType );
		}

	#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The column order set here is the order LoadData fills in its cols array. The click,
		/// double-click and check-changed handlers are all wired here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RandomTestTypes));
			this.b_Edit = new System.Windows.Forms.Button();
			this.ch_Period = new System.Windows.Forms.ColumnHeader();
			this.b_Add = new System.Windows.Forms.Button();
			this.lv_Tests = new System.Windows.Forms.ListView();
			this.ch_TestType = new System.Windows.Forms.ColumnHeader();
			this.ch_Pool = new System.Windows.Forms.ColumnHeader();
			this.ch_NextDate = new System.Windows.Forms.ColumnHeader();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.b_Report = new System.Windows.Forms.Button();
			this.b_Export = new System.Windows.Forms.Button();
			this.b_DefExports = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.UseVisualStyleBackColor = true;
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// ch_Period
			// 
			resources.ApplyResources(this.ch_Period, "ch_Period");
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.UseVisualStyleBackColor = true;
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// lv_Tests
			// 
			resources.ApplyResources(this.lv_Tests, "lv_Tests");
			this.lv_Tests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_TestType,
            this.ch_Pool,
            this.ch_NextDate,
            this.ch_Period});
			this.lv_Tests.FullRowSelect = true;
			this.lv_Tests.MultiSelect = false;
			this.lv_Tests.Name = "lv_Tests";
			this.lv_Tests.UseCompatibleStateImageBehavior = false;
			this.lv_Tests.View = System.Windows.Forms.View.Details;
			this.lv_Tests.DoubleClick += new System.EventHandler(this.lv_Tests_DoubleClick);
			// 
			// ch_TestType
			// 
			resources.ApplyResources(this.ch_TestType, "ch_TestType");
			// 
			// ch_Pool
			// 
			resources.ApplyResources(this.ch_Pool, "ch_Pool");
			// 
			// ch_NextDate
			// 
			resources.ApplyResources(this.ch_NextDate, "ch_NextDate");
			// 
			// c_ShowAll
			// 
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// b_Report
			// 
			resources.ApplyResources(this.b_Report, "b_Report");
			this.b_Report.Name = "b_Report";
			this.b_Report.UseVisualStyleBackColor = true;
			this.b_Report.Click += new System.EventHandler(this.b_Report_Click);
			// 
			// b_Export
			// 
			resources.ApplyResources(this.b_Export, "b_Export");
			this.b_Export.Name = "b_Export";
			this.b_Export.UseVisualStyleBackColor = true;
			this.b_Export.Click += new System.EventHandler(this.b_Export_Click);
			// 
			// b_DefExports
			// 
			resources.ApplyResources(this.b_DefExports, "b_DefExports");
			this.b_DefExports.Name = "b_DefExports";
			this.b_DefExports.UseVisualStyleBackColor = true;
			this.b_DefExports.Click += new System.EventHandler(this.b_DefExports_Click);
			// 
			// RandomTestTypes
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.b_DefExports);
			this.Controls.Add(this.b_Export);
			this.Controls.Add(this.b_Report);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Tests);
			this.Controls.Add(this.c_ShowAll);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RandomTestTypes";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	#endregion
	}
}
