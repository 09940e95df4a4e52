/*
 * Shows a dialog where the user ticks employee criteria, can limit the report to one division,
 * picks a date period, and chooses between a list report and per-employee detail reports. The
 * constructor ticks the first criterion and fills the division list. The Show Report button turns
 * the ticked criteria into one SQL statement with matching parameters and runs it through Query.
 * It then hands the rows either to ReportProxy or, one row at a time, to Employee.DetailReport.
 * The period dates, detail-report options and output folder are kept in fields between runs, so
 * later clicks reuse what earlier dialogs set.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.IO;
using HQ.Reports;

namespace HQ
{
	/// <summary>
	/// Form lets the user specify criteria telling which employees to put
	/// into the report.
	/// </summary>
	public class RptEmployeeList : Form
	{
		/// <summary>
		/// mConnMgr must be set before LoadDivisions, which queries through it; row 0 (eIsActive)
		/// starts ticked.
		/// </summary>
		public RptEmployeeList(ConnMgr inConnMgr)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			lv_Criteria.SetItemChecked((int)ECriteria.eIsActive, true);
			LoadDivisions();
		}

		/// <summary>
		/// Relies on the list rows being in the same order as ECriteria, so an enum value is also
		/// the index of its row; for example eHasBadge is 4, the fifth row.
		/// </summary>
		public bool HasCriteria( ECriteria inCriteria )
		{
			return lv_Criteria.CheckedIndices.Contains((int)inCriteria);
		}

		protected void LoadDivisions()
		{
			string sql = "SELECT * FROM divisions WHERE Active=@Active";

			Query query = new Query(mConnMgr,sql,"divisions",false);
			query.AddInputParameter("@Active",true);

			DataTable dt = query.Run();
			query.Close();

			cb_Division.DataSource = dt;
			cb_Division.DisplayMember = "Name";
			cb_Division.ValueMember = "PK_Index";
		}

		protected ConnMgr mConnMgr = null;

		#region Form Elements
		#region Designer-Generated Code

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox lv_Criteria;
		private System.Windows.Forms.Button b_ShowReport;
		private System.Windows.Forms.Button b_Cancel;

		private System.Windows.Forms.CheckBox c_LimitTo;
		private System.Windows.Forms.CheckBox c_IncPhoneNums;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.Windows.Forms.CheckBox c_UseDetailRpts;
		private Button b_DetailRptOptions;
		private Button b_DetailRptPath;
		private Button b_Dates;
		private FolderBrowserDialog folderBrowserDialog1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private RadioButton rb_PDF;
		private RadioButton rb_CSV;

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RptEmployeeList));
			this.label1 = new Label();
			this.lv_Criteria = new CheckedListBox();
			this.b_ShowReport = new Button();
			this.b_Cancel = new Button();
			this.c_LimitTo = new CheckBox();
			this.cb_Division = new ComboBox();
			this.c_IncPhoneNums = new CheckBox();
			this.c_UseDetailRpts = new CheckBox();
			this.b_DetailRptOptions = new Button();
			this.b_DetailRptPath = new Button();
			this.b_Dates = new Button();
			this.folderBrowserDialog1 = new FolderBrowserDialog();
			this.rb_PDF = new RadioButton();
			this.rb_CSV = new RadioButton();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lv_Criteria
			// 
			resources.ApplyResources(this.lv_Criteria, "lv_Criteria");
			this.lv_Criteria.CheckOnClick = true;
			this.lv_Criteria.Items.AddRange(new object[] {
            resources.GetString("lv_Criteria.Items"),
            resources.GetString("lv_Criteria.Items1"),
            resources.GetString("lv_Criteria.Items2"),
            resources.GetString("lv_Criteria.Items3"),
            resources.GetString("lv_Criteria.Items4"),
            resources.GetString("lv_Criteria.Items5"),
            resources.GetString("lv_Criteria.Items6"),
            resources.GetString("lv_Criteria.Items7"),
            resources.GetString("lv_Criteria.Items8"),
            resources.GetString("lv_Criteria.Items9"),
            resources.GetString("lv_Criteria.Items10"),
            resources.GetString("lv_Criteria.Items11"),
            resources.GetString("lv_Criteria.Items12")});
			this.lv_Criteria.Name = "lv_Criteria";
			this.lv_Criteria.ItemCheck += new ItemCheckEventHandler(this.lv_Criteria_SelectedIndexChanged);
			this.lv_Criteria.SelectedIndexChanged += new System.EventHandler(this.lv_Criteria_SelectedIndexChanged);
			// 
			// b_ShowReport
			// 
			resources.ApplyResources(this.b_ShowReport, "b_ShowReport");
			this.b_ShowReport.Name = "b_ShowReport";
			this.b_ShowReport.Click += new System.EventHandler(this.b_ShowReport_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// c_LimitTo
			// 
			resources.ApplyResources(this.c_LimitTo, "c_LimitTo");
			this.c_LimitTo.Name = "c_LimitTo";
			this.c_LimitTo.CheckedChanged += new System.EventHandler(this.c_LimitTo_CheckedChanged);
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_Division.Name = "cb_Division";
			// 
			// c_IncPhoneNums
			// 
			resources.ApplyResources(this.c_IncPhoneNums, "c_IncPhoneNums");
			this.c_IncPhoneNums.Name = "c_IncPhoneNums";
			// 
			// c_UseDetailRpts
			// 
			resources.ApplyResources(this.c_UseDetailRpts, "c_UseDetailRpts");
			this.c_UseDetailRpts.Name = "c_UseDetailRpts";
			this.c_UseDetailRpts.CheckedChanged += new System.EventHandler(this.c_UseDetailRpts_CheckedChanged);
			// 
			// b_DetailRptOptions
			// 
			resources.ApplyResources(this.b_DetailRptOptions, "b_DetailRptOptions");
			this.b_DetailRptOptions.Name = "b_DetailRptOptions";
			this.b_DetailRptOptions.UseVisualStyleBackColor = true;
			this.b_DetailRptOptions.Click += new System.EventHandler(this.b_DetailRptOptions_Click);
			// 
			// b_DetailRptPath
			// 
			resources.ApplyResources(this.b_DetailRptPath, "b_DetailRptPath");
			this.b_DetailRptPath.Name = "b_DetailRptPath";
			this.b_DetailRptPath.UseVisualStyleBackColor = true;
			this.b_DetailRptPath.Click += new System.EventHandler(this.b_DetailRptPath_Click);
			// 
			// b_Dates
			// 
			resources.ApplyResources(this.b_Dates, "b_Dates");
			this.b_Dates.Name = "b_Dates";
			this.b_Dates.UseVisualStyleBackColor = true;
			this.b_Dates.Click += new System.EventHandler(this.b_Dates_Click);
			// 
			// folderBrowserDialog1
			// 
			resources.ApplyResources(this.folderBrowserDialog1, "folderBrowserDialog1");
			// 
			// rb_PDF
			// 
			resources.ApplyResources(this.rb_PDF, "rb_PDF");
			this.rb_PDF.Checked = true;
			this.rb_PDF.Name = "rb_PDF";
			this.rb_PDF.TabStop = true;
			this.rb_PDF.UseVisualStyleBackColor = true;
			// 
			// rb_CSV
			// 
			resources.ApplyResources(this.rb_CSV, "rb_CSV");
			this.rb_CSV.Name = "rb_CSV";
			this.rb_CSV.TabStop = true;
			this.rb_CSV.UseVisualStyleBackColor = true;
			// 
			// RptEmployeeList
			// 
			this.AcceptButton = this.b_ShowReport;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.rb_CSV);
			this.Controls.Add(this.rb_PDF);
			this.Controls.Add(this.b_Dates);
			this.Controls.Add(this.b_DetailRptPath);
			this.Controls.Add(this.b_DetailRptOptions);
			this.Controls.Add(this.c_UseDetailRpts);
			this.Controls.Add(this.c_IncPhoneNums);
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.c_LimitTo);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_ShowReport);
			this.Controls.Add(this.lv_Criteria);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "RptEmployeeList";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion

		/// <summary>
		/// Each value is the index of a row in lv_Criteria. Rows 0 to 9 form opposite pairs, an
		/// even index and the next odd one, which the ItemCheck handler keeps exclusive. The values
		/// from 10 up are the date criteria, and eApplied is a second name for 10.
		/// </summary>
		public enum ECriteria
		{
			eIsActive,
			eIsInactive,
			eHasPhoto,
			eNoPhoto,
			eHasBadge,
			eNoBadge,
			eHasPIN,
			eNoPIN,
			eIsApplicant,
			eIsContractor,
			eUnmatchedCriteria,
			eApplied=eUnmatchedCriteria,
			eHired,
			eTermed,
			eIsWorker
		}

		/// <summary>
		/// Runs on ItemCheck, before the new state is applied. Ticking a row in a pair below 10
		/// unticks its partner: ticking 3 clears 2, and ticking 8 clears 9. The untick raises
		/// ItemCheck again with NewValue Unchecked, which this handler ignores, so it does not
		/// loop.
		/// </summary>
		private void lv_Criteria_SelectedIndexChanged(object sender, ItemCheckEventArgs e)
		{
			// Date criteria are not paired, so any mix of them may be ticked.
			if (e.Index >= (int)ECriteria.eUnmatchedCriteria)
			{
				return;
			}

			if (e.NewValue == CheckState.Checked)
			{
				if ((e.Index & 0x01) == 0x00)
				{
					if (lv_Criteria.CheckedIndices.Contains(e.Index + 1))
					{
						lv_Criteria.SetItemChecked(e.Index + 1, false);
						return;
					}
				}
				else
				{
					if (lv_Criteria.CheckedIndices.Contains(e.Index - 1))
					{
						lv_Criteria.SetItemChecked (e.Index - 1, false);
					}
				}
			}
		}
		private void c_LimitTo_CheckedChanged( object sender, System.EventArgs e )
		{
			cb_Division.Enabled = c_LimitTo.Checked;
		}

		/// <summary>
		/// The SQL text is built only from fixed pieces chosen by the ticked criteria; user values
		/// go in through parameters. Each placeholder appended here needs a matching
		/// AddInputParameter further down under the same condition.
		/// </summary>
		private void b_ShowReport_Click( object sender, System.EventArgs e )
		{
			// Set up the query...
			string sql = "SELECT employees.PK_Index,LastName,FirstName,MiddleName,EmployeeID,AppDate,HireDate,TermDate,DOB";
			if (c_IncPhoneNums.Checked)
			{
				sql += ",phonenums.Descr as PhoneNumDescr,phonenums.Number as PhoneNum";
			}
			sql += " FROM employees";
			if (c_IncPhoneNums.Checked)
			{
				// The inner join yields one row per phone number, and employees with no phonenums
				// row drop out of the result.
				sql += " INNER JOIN phonenums ON phonenums.FK_Employees=employees.PK_Index";
			}

			// Classification
			if (HasCriteria( ECriteria.eIsWorker ))
			{
				// With the worker criterion the test is <=, so every classification numbered at or
				// below the worker value matches; otherwise only the single classification bound
				// below matches.
				sql += " WHERE Classification<=@Classification";
			}
			else
			{
				sql += " WHERE Classification=@Classification";
			}
			if (c_LimitTo.Checked)
			{
				sql += " AND FK_Divisions=@FK_Divisions";
			}
			if (c_IncPhoneNums.Checked)
			{
				sql += " AND phonenums.Valid=@Valid";
			}
			// Always true if we're limiting by worker.
			if (HasCriteria( ECriteria.eIsWorker ) == false)
			{
				// Rows 0 and 1 are a pair, so at most one Status clause is added and @Status is
				// bound at most once. For applicants and contractors both tests use <=; otherwise
				// the inactive test uses equality.
				if (HasCriteria(ECriteria.eIsApplicant)||HasCriteria(ECriteria.eIsContractor))
				{
					if (HasCriteria(ECriteria.eIsActive))
					{
						sql += " AND Status<=@Status";
					}
					if (HasCriteria(ECriteria.eIsInactive))
					{
						sql += " AND Status<=@Status";
					}
				}
				else
				{
					if (HasCriteria(ECriteria.eIsActive))
					{
						sql += " AND Status<=@Status";
					}
					if (HasCriteria(ECriteria.eIsInactive))
					{
						sql += " AND Status=@Status";
					}
				}
			}
			if (HasCriteria(ECriteria.eHasPhoto))
			{
				// The photo, badge and PIN tests are each one AND clause; their paired opposites
				// cannot both be ticked, so contradictory clauses are not combined.
				sql += " AND (employees.PK_Index IN (SELECT FK_Employees FROM empphotos))";
			}
			if (HasCriteria(ECriteria.eNoPhoto))
			{
				sql += " AND (employees.PK_Index NOT IN (SELECT FK_Employees FROM empphotos))";
			}
			if (HasCriteria(ECriteria.eHasBadge))
			{
				// An employee counts as badged if any history row with this event code exists for
				// them.
				sql += " AND (employees.PK_Index IN (SELECT FK_Employees FROM history WHERE Event=351))";
			}
			if (HasCriteria(ECriteria.eNoBadge))
			{
				sql += " AND (employees.PK_Index NOT IN (SELECT FK_Employees FROM history WHERE Event=351))";
			}
			if (HasCriteria(ECriteria.eHasPIN))
			{
				sql += " AND LENGTH(PIN)>0";
			}
			if (HasCriteria(ECriteria.eNoPIN))
			{
				sql += " AND LENGTH(PIN)=0";
			}

			// The count of ticked date criteria decides between joining them with OR or with AND.
			int nCriteria = 0;
			if (HasCriteria(ECriteria.eUnmatchedCriteria))
				nCriteria++;
			if (HasCriteria(ECriteria.eHired))
				nCriteria++;
			if (HasCriteria(ECriteria.eTermed))
				nCriteria++;

			// If multiple date criteria are specified, then we need to put
			// things in parenthesis and use OR to join them.  Otherwise, we
			// use AND.
			if (nCriteria > 1)
			{
				// Example: with applied and termed ticked, nCriteria is 2 and this appends AND
				// ((AppDate...) OR (TermDate...)), so employees who applied or were terminated in
				// the period both match. bFirst keeps the first piece from starting with OR.
				sql += " AND (";
				bool bFirst = true;
				if (HasCriteria(ECriteria.eUnmatchedCriteria))
				{
					sql += (bFirst ? "" : " OR ") + "(AppDate>=@PeriodStart AND AppDate<=@PeriodEnd)";
					bFirst = false;
				}
				if (HasCriteria(ECriteria.eHired))
				{
					sql += (bFirst ? "" : " OR ") + "(HireDate>=@PeriodStart AND HireDate<=@PeriodEnd)";
					bFirst = false;
				}
				if (HasCriteria(ECriteria.eTermed))
				{
					sql += (bFirst ? "" : " OR ") + "(TermDate>=@PeriodStart AND TermDate<=@PeriodEnd)";
					bFirst = false;
				}
				sql += ")";
			}
			else
			{
				// Here at most one of the three is ticked, so this adds zero or one AND clause.
				if (HasCriteria(ECriteria.eUnmatchedCriteria))
				{
					sql += " AND (AppDate>=@PeriodStart AND AppDate<=@PeriodEnd)";
				}
				if (HasCriteria(ECriteria.eHired))
				{
					sql += " AND (HireDate>=@PeriodStart AND HireDate<=@PeriodEnd)";
				}
				if (HasCriteria(ECriteria.eTermed))
				{
					sql += " AND (TermDate>=@PeriodStart AND TermDate<=@PeriodEnd)";
				}
			}
			sql += " ORDER BY LastName";

			// Build a query which returns all matching fields.
			Query query = new Query(mConnMgr,sql,"employees",false);
			// One classification is bound, in priority order worker, applicant, contractor. With
			// none ticked, the worker value is bound, and the '=' test above then selects workers
			// only.
			if (HasCriteria(ECriteria.eIsWorker))
			{
				query.AddInputParameter("@Classification", (int)Employee.EClassification.eWorker);
			}
			else if (HasCriteria(ECriteria.eIsApplicant ))
			{
				query.AddInputParameter("@Classification", (int)Employee.EClassification.eApplicant);
			}
			else if (HasCriteria(ECriteria.eIsContractor))
			{
				query.AddInputParameter("@Classification", (int)Employee.EClassification.eContractor);
			}
			else
			{
				// Default to eWorker
				query.AddInputParameter("@Classification", (int)Employee.EClassification.eWorker);
			}
			// Uses the same conditions as the Status clauses above, so @Status is bound exactly
			// when the text uses it.
			if (HasCriteria(ECriteria.eIsWorker) == false)
			{
				if (HasCriteria(ECriteria.eIsActive))
				{
					query.AddInputParameter("@Status",(int)Employee.EStatus.eActive);
				}
				if (HasCriteria(ECriteria.eIsInactive))
				{
					query.AddInputParameter("@Status",(int)Employee.EStatus.eInactive);
				}
			}
			if (c_LimitTo.Checked)
			{
				query.AddInputParameter("@FK_Divisions",cb_Division.SelectedValue);
			}
			if (c_IncPhoneNums.Checked)
			{
				query.AddInputParameter("@Valid", true);
			}
			if (nCriteria>0)
			{
				// A missing end defaults to today and a missing start to one year before the end,
				// so a run with no period chosen covers the past twelve months. The defaults are
				// written back to the fields, so later runs and b_Dates_Click reuse them.
				if (!mPeriodEnd.HasValue)
				{
					mPeriodEnd = DateTime.Today;
				}
				if (!mPeriodStart.HasValue)
				{
					mPeriodStart = mPeriodEnd.Value.AddYears(-1);
				}
				query.AddInputParameter("@PeriodStart",mPeriodStart.Value);
				query.AddInputParameter("@PeriodEnd",mPeriodEnd.Value);
			}
			DataTable dt = query.Run();
			query.Close();
			// Detail mode replaces the list report: it returns after handling every row and never
			// reaches ReportProxy.
			if (c_UseDetailRpts.Checked)
			{
				if (mDetailReportOptions == null)
				{
					mDetailReportOptions = new EmpDetailRptOptions();
					// The options dialog appears here only while no options object exists;
					// cancelling it stops the run before any folder or file is touched.
					if (mDetailReportOptions.ShowDialog(this) == DialogResult.Cancel)
					{
						return;
					}
				}
				if (mDetailRptPath == null)
				{
					// Without a chosen folder, reports go to a "Detail Reports" folder on the
					// desktop, which is created and remembered for later runs.
					mDetailRptPath = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
					mDetailRptPath = mDetailRptPath.CreateSubdirectory("Detail Reports");
				}
				int count = 0;
				string sMessage = "";
				FloatingMessageBox box = new FloatingMessageBox("Processing Detail Reports", sMessage);
				box.Show(this);
				bool fFirstTime = true;
				// In CSV mode every row goes into one file, Detail Report.csv, in that folder
				// through a single shared writer; in PDF mode no writer exists and null is passed.
				string filePath = rb_CSV.Checked ? mDetailRptPath.FullName + "\\" + "Detail Report.csv" : null;
				StreamWriter sw = rb_CSV.Checked ? new StreamWriter(filePath) : null;
				foreach (DataRow row in dt.Rows)
				{
					++count;
					// The arguments are total then count, but the format puts count first: the
					// third of 20 rows shows "Processing record 3 of 20...".
					sMessage = string.Format("Processing record {1} of {0}...", dt.Rows.Count, count);
					box.SetMessage(sMessage);
					if (rb_PDF.Checked)
					{
						Employee.DetailReport(this.mConnMgr, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), this.mDetailRptPath, this.mDetailReportOptions, null, false);
					}
					else if (rb_CSV.Checked)
					{
						// fFirstTime is true only on the first call and false on every later one.
						Employee.DetailReport(this.mConnMgr, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), this.mDetailRptPath, this.mDetailReportOptions, sw, fFirstTime);
					}
					fFirstTime = false;
				}
				if (sw != null)
				{
					sw.Close();
				}
				box.Close();
				return;
			}
			// The list report type depends on whether the phone columns were selected; both take
			// the same DataTable.
			if (c_IncPhoneNums.Checked == false)
			{
				ReportProxy rpt = new ReportProxy("HQ.Reports.EmployeeList",dt,mConnMgr,true,null, null);
				rpt.DisplayReport("Employee List");
			}
			else
			{
				ReportProxy rpt = new ReportProxy("HQ.Reports.EmployeeList_ph",dt,mConnMgr,true,null, null);
				rpt.DisplayReport("Employee List");
			}
		}

		private void lv_Criteria_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Offers the stored period, or one month back to today when none is set; this one-month
		/// default differs from the one-year default b_ShowReport_Click applies. Cancelling keeps
		/// the stored values.
		/// </summary>
		private void b_Dates_Click( object sender, System.EventArgs e )
		{
			DateTime defStart = mPeriodStart.HasValue ? mPeriodStart.Value : DateTime.Today.AddMonths(-1);
			DateTime defEnd = mPeriodEnd.HasValue ? mPeriodEnd.Value : DateTime.Today;

			GetTwoDates gtd = new GetTwoDates("Select the start and end dates for this reporting period.","Start Date",defStart,"End Date",defEnd,null);
			if (gtd.ShowDialog(this)==DialogResult.Cancel)
			{
				return;
			}
			mPeriodStart = gtd.Date1;
			mPeriodEnd = gtd.Date2;
		}

		/// <summary>
		/// Creates the options object on first use and keeps it whatever the dialog returns, so
		/// b_ShowReport_Click then skips its own options prompt.
		/// </summary>
		private void b_DetailRptOptions_Click(object sender, EventArgs e)
		{
			if (mDetailReportOptions == null)
            {
                mDetailReportOptions = new EmpDetailRptOptions();
            }
			mDetailReportOptions.ShowDialog(this);
		}

		/// <summary>
		/// Cancelling keeps the previous folder, or null, which later falls back to the desktop
		/// folder.
		/// </summary>
		private void b_DetailRptPath_Click(object sender, EventArgs e)
		{
			DialogResult dr = folderBrowserDialog1.ShowDialog(this);
			if (dr == DialogResult.Cancel)
			{
				return;
			}
			mDetailRptPath = new DirectoryInfo(folderBrowserDialog1.SelectedPath);
		}

		/// <summary>
		/// The folder, options and format controls serve only detail mode, and the phone-number
		/// option serves only the list report, so each is enabled only in its own mode.
		/// </summary>
		private void c_UseDetailRpts_CheckedChanged(object sender, EventArgs e)
		{
			b_DetailRptOptions.Enabled = c_UseDetailRpts.Checked;
			b_DetailRptPath.Enabled = c_UseDetailRpts.Checked;
			rb_PDF.Enabled = c_UseDetailRpts.Checked;
			rb_CSV.Enabled = c_UseDetailRpts.Checked;
			c_IncPhoneNums.Enabled = !c_UseDetailRpts.Checked;
		}

		/// <summary>
		/// Null until chosen by the user or defaulted in b_ShowReport_Click, after which it is
		/// reused.
		/// </summary>
		private DirectoryInfo mDetailRptPath;
		private DateTime? mPeriodStart;
		private DateTime? mPeriodEnd;
		private EmpDetailRptOptions mDetailReportOptions;
	}
}
