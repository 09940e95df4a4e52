/*
 * Shows and edits one employee's payroll settings in a four-tab dialog: general pay fields,
 * deductions, payroll history and assignment history. The constructor calls LoadData, which runs
 * one loader per tab; each loader queries the database through mConnMgr and fills its list or
 * controls. Only the general tab is edited in place. On save, SaveGeneral compares the controls
 * with the m-fields captured at load, asks for an explanation if anything differs, writes one
 * UPDATE and logs history entries. Deduction actions run against the selected row's key, which
 * every list row carries as a PKListItem.
 */
namespace HQ
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Data;

	/// <summary>
	/// Modal form with no control box: b_Save closes it with OK only after SaveGeneral succeeds,
	/// and b_Cancel is both CancelButton and a DialogResult.Cancel button.
	/// </summary>
	public class PayrollDetails : Form
	{
		/// <summary>
		/// Passed to every Query, NonQuery, sub-dialog and Employee helper in this form.
		/// </summary>
		private ConnMgr				mConnMgr;
		private PrimaryKey			mEmployeeKey;
		/// <summary>
		/// This field and the m-fields below hold the values LoadGeneral read. SaveGeneral compares
		/// the controls against them to decide whether anything changed.
		/// </summary>
		private Employee.EPayrollType	mPayrollType;
		private int					mEmployeeType;
		private int					mMaxHours;
		private decimal					mSalaryRate;
		private int						mSalaryType;
		/// <summary>
		/// Null means the column was NULL. SaveGeneral also turns a zero entry into null, so 0 and
		/// an empty box are both stored as NULL.
		/// </summary>
		private decimal?				mExamReserve;
		private decimal?				mExamFloor;
		private decimal? 				mExamRate;
		/// <summary>
		/// Not nullable, unlike the other exam values: an empty box is saved as 0.
		/// </summary>
		private int						mExamHold;

		private System.Windows.Forms.TabControl		tabControl1;
		private System.Windows.Forms.TabPage		tp_General;
		private System.Windows.Forms.TabPage		tp_Deductions;
		private System.Windows.Forms.TabPage		tp_PayHistory;
		private System.Windows.Forms.TabPage		tp_Locations;
		private System.Windows.Forms.Label			label1;
		private System.Windows.Forms.Label			label2;
		private System.Windows.Forms.Label			label3;
		private System.Windows.Forms.Label			label4;
		private System.Windows.Forms.Label			label5;
		private System.Windows.Forms.Label			label6;
		private System.Windows.Forms.ComboBox		cb_PayrollType;
		private System.Windows.Forms.ComboBox		cb_EmpType;
		private System.Windows.Forms.Label			label7;
		private System.Windows.Forms.Label			label8;
		private System.Windows.Forms.ColumnHeader   ch_Date;
		private System.Windows.Forms.ColumnHeader   ch_Type;
		private System.Windows.Forms.ColumnHeader   ch_Rate;
		private System.Windows.Forms.ColumnHeader   ch_Balance;
		private System.Windows.Forms.ColumnHeader ch_RateType;
		private System.Windows.Forms.ColumnHeader ch_Status;
		private System.Windows.Forms.ColumnHeader ch_HistDate;
		private System.Windows.Forms.ColumnHeader ch_HistRate;
		private System.Windows.Forms.ColumnHeader ch_HistWages;
		private System.Windows.Forms.ColumnHeader ch_HistOT;
		private System.Windows.Forms.ColumnHeader ch_HistWHours;
		private System.Windows.Forms.ColumnHeader ch_HistOTHours;
		private System.Windows.Forms.ColumnHeader ch_Deductions;
		private System.Windows.Forms.ColumnHeader ch_SickLeave;
		private System.Windows.Forms.ColumnHeader ch_Vacation;
		private System.Windows.Forms.ColumnHeader ch_LocContract;
		private System.Windows.Forms.ColumnHeader ch_LocStart;
		private System.Windows.Forms.ColumnHeader ch_LocLast;
		private System.Windows.Forms.ColumnHeader ch_LocVacation;
		private System.Windows.Forms.ColumnHeader ch_LocSick;
		private System.Windows.Forms.Label l_FirstName;
		private System.Windows.Forms.Label l_LastName;
		private System.Windows.Forms.Label l_HireDate;
		private System.Windows.Forms.Label l_TermDate;
		private System.Windows.Forms.Label l_SSN;
		private System.Windows.Forms.Label l_DOB;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_DedEdit;
		private System.Windows.Forms.Button b_DedAdd;
		private System.Windows.Forms.ListView lv_Deductions;
		private System.Windows.Forms.CheckBox c_ShowAllDed;
		private System.Windows.Forms.ListView lv_PRHistory;
		private System.Windows.Forms.ListView lv_EmployeeHist;
		private System.Windows.Forms.Button b_CancelDed;
		private System.Windows.Forms.ColumnHeader ch_Week;
		private System.Windows.Forms.ColumnHeader ch_Batch;
		private System.Windows.Forms.ColumnHeader ch_Benefits;
		private System.Windows.Forms.ColumnHeader ch_LocSite;
		private System.Windows.Forms.ColumnHeader ch_LocPost;
		private Button b_History;
		private Button b_RecPayment;
		private Button b_Comment;
		private TextBox t_MaxHours;
		private Label label9;
		private ColumnHeader ch_HistDate2;
		private ComboBox cb_Salary;
		private TextBox t_Salary;
		private Label label10;

		/// <summary>
		/// InitializeComponent never assigns this, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

        private TextBox t_ExamHold;
        private Label label13;
        private TextBox t_ExamComp;
        private Label label12;
        private TextBox t_ExamReserve;
        private Label label11;
		private TextBox t_ExamFloor;
		private Label label14;

		/// <summary>
		/// InitializeComponent must run first, because the filters and sorters below are handed
		/// controls it creates, and LoadData then fills those controls.
		/// </summary>
		public PayrollDetails(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			InitializeComponent();

			mConnMgr					= inConnMgr;
			mEmployeeKey				= inEmployeeKey;
			// These objects are not kept in fields; each is created only for what its constructor
			// does with the control it is given.
			new DigitFilter(t_MaxHours);
			new DollarFilter(t_Salary);
			new StringSorter(lv_Deductions, 0, true);
			// Column 0 of lv_Deductions holds the deduction start date, as built in
			// LoadDeductions.
			new DateSorter(lv_Deductions, 0, 0);
			new StringSorter(lv_EmployeeHist, 0, true);
			// Columns 3 and 4 of lv_EmployeeHist are the first and last assignment dates in
			// LoadEmployeeHistory's item order.
			new DateSorter(lv_EmployeeHist, 0, 3, 4);
			new StringSorter(lv_PRHistory, 0, true);
			// Columns 0 and 1 of lv_PRHistory are the pay period start and end dates. Only this
			// sorter is set to Reverse.
			DateSorter	s = new DateSorter(lv_PRHistory, 0, 0, 1);
			s.Reverse = true;

			LoadData();
		}

		/// <summary>
		/// Each loader runs once here. Later, only LoadDeductions is called again, after an add or
		/// edit returns OK and when the show-all box is toggled.
		/// </summary>
		protected void LoadData()
		{
			LoadGeneral();
			LoadDeductions();
			LoadPayrollHistory();
			LoadEmployeeHistory();
		}

		/// <summary>
		/// Reads one employees row by key. If no row matches, it returns early, leaving the
		/// controls at their designer state and the m-fields at their defaults (0 or null).
		/// </summary>
		protected void LoadGeneral()
		{
			string sql = "SELECT FirstName, LastName, SSN, DOB, HireDate, TermDate, EligibleForRehire," +
						 "Salary, SalaryRate, SalaryType, EmployeeType, MaxHours, ExamReserve, ExamRate, ExamHold, ExamFloor " +
						 "FROM employees WHERE " + PrimaryKey.WhereClause;

			Query q = new Query(mConnMgr, sql, "employees", false);
			mEmployeeKey.AddWhereParms(q);

			DataTable t = q.Run();
			q.Close();
			if (t.Rows.Count == 0)
			{
				return;
			}
			DataRow r = t.Rows[0];
			l_FirstName.Text	= r["FirstName"] as string;
			l_LastName.Text		= r["LastName"] as string;
			if (!r.IsNull("HireDate"))
			{
				l_HireDate.Text		= ((DateTime)r["HireDate"]).ToShortDateString();
			}
			// The term date is cleared explicitly, while a NULL hire date or DOB just leaves that
			// label's text as it was.
			if (r.IsNull("TermDate"))
			{
				l_TermDate.Text		= "";
			}
			else
			{
				l_TermDate.Text			= ((DateTime)r["TermDate"]).ToShortDateString();
			}
			l_SSN.Text			= SSNFilter.Format(r["SSN"] as string);
			if (!r.IsNull("DOB"))
			{
				l_DOB.Text			= ((DateTime)r["DOB"]).ToShortDateString();
			}
			bool	bSalaryEnable = false;
			// The Salary column holds the payroll type as a byte, so the value is unboxed as byte
			// before the enum cast; unboxing to any other type throws InvalidCastException. The
			// switch maps eHourly, eHourlyExempt, eSalary and eSalaryNonExempt to indexes 0 to 3,
			// the same table the PayrollType property reads back. A value outside these four cases
			// leaves the combo unchanged and the salary controls disabled.
			mPayrollType		= (Employee.EPayrollType)(byte)r["Salary"];
			switch (mPayrollType)
			{
				case Employee.EPayrollType.eHourly:
					cb_PayrollType.SelectedIndex = 0;
					break;
				case Employee.EPayrollType.eHourlyExempt:
					cb_PayrollType.SelectedIndex = 1;
					break;
				case Employee.EPayrollType.eSalary:
					cb_PayrollType.SelectedIndex = 2;
					bSalaryEnable			= true;
					break;
				case Employee.EPayrollType.eSalaryNonExempt:
					cb_PayrollType.SelectedIndex = 3;
					bSalaryEnable			= true;
					break;
			}
			// Setting SelectedIndex above also fires cb_PayrollType_SelectedIndexChanged, which
			// applies the same enable rule; both paths agree.
			t_Salary.Enabled	= bSalaryEnable;
			if (!r.IsNull("SalaryRate"))
			{
				// SalaryRate is stored as float, so it is unboxed as float and then converted,
				// e.g. 12.5f becomes 12.5m. The text is currency formatted, and SaveGeneral
				// removes only "$" before parsing it back.
				mSalaryRate			= (decimal)(float)r["SalaryRate"];
				t_Salary.Text		= $"{mSalaryRate:C2}";
			}
			// The chained assignment stores the SalaryType byte both in mSalaryType and as the
			// combo index. cb_Salary has two resource items, so the value must be 0 or 1, or
			// SelectedIndex throws ArgumentOutOfRangeException.
			cb_Salary.SelectedIndex = mSalaryType = (byte)r["SalaryType"];
			cb_Salary.Enabled		= bSalaryEnable;
			// Without payroll write permission these controls are hidden, but they are still
			// filled, and SaveGeneral still reads their text.
			if (AccessControl.Deny(mEmployeeKey, PrimaryKey.EOwner.eEmployee, AccessControl.EACLPerms.ePayrollW))
			{
				cb_Salary.Visible			= false;
				t_Salary.Visible			= false;
				t_ExamReserve.Visible		= false;
				t_ExamComp.Visible			= false;
				t_ExamHold.Visible 			= false;
			}
			// EmployeeType indexes the three items of cb_EmpType: 0 to 2.
			mEmployeeType		= (int)r["EmployeeType"];
			cb_EmpType.SelectedIndex = mEmployeeType;
			if (!r.IsNull("MaxHours"))
			{
				// MaxHours comes back as a 64-bit long and is narrowed to int for the field and
				// the text.
				mMaxHours			= (int)(long)r["MaxHours"];
				t_MaxHours.Text		= mMaxHours.ToString();
			}

			if (!r.IsNull("ExamReserve"))
			{
				this.mExamReserve 	= (decimal?) (float) r["ExamReserve"];
				this.t_ExamReserve.Text = $"{this.mExamReserve:C2}";
			}
			
			if (!r.IsNull("ExamFloor"))
			{
				this.mExamFloor 	= (decimal?) (float) r["ExamFloor"];
				this.t_ExamFloor.Text = $"{this.mExamFloor:C2}";
			}

			if (!r.IsNull("ExamRate"))
			{
				this.mExamRate	    = (decimal?) (float) r["ExamRate"];
				// The exam rate is shown without currency formatting, unlike reserve and floor, so
				// SaveGeneral parses it without removing "$".
				this.t_ExamComp.Text = $"{this.mExamRate}";
			}

			// Read without a null check, so this column must hold a value. It is unboxed as short
			// and widened to int.
			this.mExamHold			= (short) r["ExamHold"];
			this.t_ExamHold.Text 	= this.mExamHold.ToString();
			Text				= "Payroll Data for " + l_FirstName.Text + " " + l_LastName.Text;
		}

		protected void LoadDeductions()
		{
			lv_Deductions.Items.Clear();
			string sql = "SELECT empdeductions.*, deductiontypes.Name FROM empdeductions " +
				"INNER JOIN deductiontypes ON empdeductions.FK_DeductionTypes=deductiontypes.PK_Index " +
				"WHERE FK_Employees=@FK_Employees";
			if (!c_ShowAllDed.Checked)
			{
				sql			+= " AND Status=@Status";
			}
			Query q = new Query(mConnMgr, sql, "empdeductions", false);
			q.AddInputParameter("@FK_Employees", mEmployeeKey);
			if (!c_ShowAllDed.Checked)
			{
				q.AddInputParameter("@Status", 0);
			}
			DataTable t = q.Run();
			q.Close();
			foreach(DataRow r in t.Rows)
			{
				DateTime dStart		= (DateTime)r["StartDate"];
				string strDescr		= r["Descr"] as string;
				string strName		= r["Name"] as string;
				// A non-empty Descr is appended to the type name, e.g. Name "Loan" and Descr "Car"
				// give "Loan - Car".
				if (strDescr.Length > 0)
				{
					strName			+= " - " + strDescr;
				}

				string strPmtRate	= string.Format("{0:C2}", r["PaymentRate"]);
				Employee.EDedPaymentType	dpt = (Employee.EDedPaymentType)(int)r["PaymentType"];
				string strPmtType	= Employee.PaymentTypeName(dpt);
				string strBalance	= "";
				// When NoBalance is set, the balance cell stays blank instead of showing the
				// currency value.
				if (!Query.ExtractBool(r, "NoBalance", false))
				{
					strBalance		= string.Format("{0:C2}", r["Balance"]);
				}
				string strStatus;
				// OnHold takes precedence: the row shows "On Hold" whatever its Status value.
				if (Query.ExtractBool(r, "OnHold", false))
				{
					strStatus		= "On Hold";					
				}
				else
				{
					Employee.EDedStatus	ds	= (Employee.EDedStatus)(int)r["Status"];
					strStatus		= Employee.StatusString(ds);
				}
				// The order must match the lv_Deductions columns: date, type, rate, rate type,
				// balance, status.
				string [] items		= new string [6] {
										 dStart.ToShortDateString(),
										 strName,
										 strPmtRate,
										 strPmtType,
										 strBalance,
										 strStatus
									 };
				// Later handlers cast the selected item back to PKListItem and use its Key, so
				// every row must be added this way.
				PKListItem item		= new PKListItem(r, items);				
				lv_Deductions.Items.Add(item);
			}
		}

		/// <summary>
		/// Lists one row per sch_payrolldata record for the employee, joined through its batch to
		/// the payroll period. Rows are ordered newest period first, then by batch name and week.
		/// </summary>
		protected void LoadPayrollHistory()
		{
			string sql			= "SELECT sch_payrolldata.*, acct_payroll.StartDate, acct_payroll.EndDate," +
								"sch_payrolldata.Week, acct_prbatches.Name AS BatchName FROM sch_payrolldata " +
								"INNER JOIN acct_prbatches ON sch_payrolldata.FK_Batch=acct_prbatches.PK_Index " +
								"INNER JOIN acct_payroll ON acct_prbatches.FK_Payroll=acct_payroll.PK_Index " +
								"WHERE FK_Employees=@FK_Employees ORDER BY acct_payroll.StartDate DESC, BatchName, sch_payrolldata.Week"; 
			Query		q			= new Query(mConnMgr, sql, "sch_payrolldata", false);
			q.AddInputParameter("@FK_Employees", mEmployeeKey);
			DataTable	t			= q.Run();
			q.Close();
			foreach(DataRow r in t.Rows)
			{
				DateTime	dStart	= (DateTime)r["StartDate"];
				DateTime	dStop	= (DateTime)r["EndDate"];
				int			nWeek	= (int)r["Week"];
				// The stored week is zero-based and shown one-based: a stored 0 displays as "1".
				++nWeek;
				string		strBatch	= r["BatchName"] as string;
				float		fRate;

				// fRate is reused: it first holds the regular rate here, then the overtime rate
				// below.
				fRate			= (float)r["RegularRate"];
				float		fRHours = (float)r["RegularHours"];
				float		fRWages = (float)r["RegularWages"];
				string		strRRate= string.Format("{0:C2}", fRate);
				string		strRHours= string.Format("{0:F2}", fRHours);
				string		strRWages= string.Format("{0:C2}", fRWages);


				fRate			= (float)r["OTRate"];
				float		fOTHours = (float)r["OTHours"];
				float		fOTWages = (float)r["OTWages"];
				string		strOTRate= string.Format("{0:C2}", fRate);
				string		strOTHours= string.Format("{0:F2}", fOTHours);
				string		strOTWages= string.Format("{0:C2}", fOTWages);

				string		strVacation = string.Format("{0:C2}", r["Vacation"]);
				string		strSickLeave = string.Format("{0:C2}", r["SickLeave"]);
				string		strDeductions = string.Format("{0:C2}", r["Deductions"]);
				string		strBenefits = string.Format("{0:C2}", r["Benefits"]);

				// These 13 strings fill lv_PRHistory's 13 columns in order: start, end, week,
				// rate, hours, wages, OT hours, OT wages, benefits, deductions, sick leave,
				// vacation, batch.
				string [] items		= new string [13] {
										 dStart.ToShortDateString(),
										 dStop.ToShortDateString(),
										 nWeek.ToString(),
										 strRRate,
										 strRHours,
										 strRWages,
										 strOTHours,
										 strOTWages,
										 strBenefits,
										 strDeductions,
										 strSickLeave,
										 strVacation,
										 strBatch
									 };
				PKListItem item		= new PKListItem(r, items);				
				lv_PRHistory.Items.Add(item);
			}
		}

		/// <summary>
		/// Lists assignment spans, newest last assignment first. The inner joins keep only rows
		/// whose contract, site, post and shift all exist; the assignment is left-joined and may be
		/// null.
		/// </summary>
		protected void LoadEmployeeHistory()
		{
			string sql			= "SELECT sch_emphistory.*, contracts.Name AS Contract, sites.Name AS Site, " +
								"posts.Name AS Post,sch_shifts.Name AS Shift, sch_assignments.Name AS Assignment FROM sch_emphistory " +
								"INNER JOIN contracts ON sch_emphistory.FK_Contracts=contracts.PK_Index " +
								"INNER JOIN sites ON sch_emphistory.FK_Sites=sites.PK_Index " +
								"INNER JOIN posts ON sch_emphistory.FK_Posts=posts.PK_Index " +
								"INNER JOIN sch_shifts ON sch_emphistory.FK_Shifts=sch_shifts.PK_Index " +
								"LEFT JOIN sch_assignments ON sch_emphistory.FK_Assignments=sch_assignments.PK_Index " +
								"WHERE FK_Employees=@FK_Employees ORDER BY LastAssignment DESC"; 
			Query		q			= new Query(mConnMgr, sql, "sch_emphistory", false);
			q.AddInputParameter("@FK_Employees", mEmployeeKey);
			DataTable	t			= q.Run();
			q.Close();
			foreach(DataRow r in t.Rows)
			{
				string		strContract	= "";
				string		strSite		= "";
				string		strPost		= "";
				if (!r.IsNull("Contract"))
				{
					strContract		= r["Contract"] as string;
				}
				if (!r.IsNull("Site"))
				{
					strSite			= r["Site"] as string;
				}
				if (!r.IsNull("Post"))
				{
					strPost			= r["Post"] as string;
				}
				// The post cell grows into post/shift/assignment, e.g. "Gate/Night/Patrol", with
				// each part appended only when present.
				if (!r.IsNull("Shift"))
				{
					strPost			+= "/" + r["Shift"]?.ToString();
				}
				if (!r.IsNull("Assignment"))
				{
					strPost			+= "/" + r["Assignment"]?.ToString();
				}

				DateTime	dStart		= (DateTime)r["FirstAssignment"];
				DateTime	dStop		= (DateTime)r["LastAssignment"];
				// Vacation and sick leave are shown as plain two-decimal numbers here, while the
				// payroll history tab formats them as currency.
				string		strVacation = string.Format("{0:F2}", r["Vacation"]);
				string		strSickLeave = string.Format("{0:F2}", r["SickLeave"]);
				// Indexes 3 and 4 hold the dates that the DateSorter set up in the constructor
				// sorts on.
				string [] items		= new string [7] {
										 strContract,
										 strSite,
										 strPost,
										 dStart.ToShortDateString(),
										 dStop.ToShortDateString(),
										 strVacation,
										 strSickLeave
									 };

				PKListItem item		= new PKListItem(r, items);
				lv_EmployeeHist.Items.Add(item);
			}
		}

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
		/// Layout and text come from the form's resources. The combo item lists also come from
		/// there, and their counts (2 for salary, 3 for employee type, 4 for payroll type) bound
		/// the indexes LoadGeneral assigns.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PayrollDetails));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tp_General = new System.Windows.Forms.TabPage();
			this.t_ExamHold = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.t_ExamComp = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.t_ExamReserve = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.cb_Salary = new System.Windows.Forms.ComboBox();
			this.t_Salary = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.t_MaxHours = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.l_DOB = new System.Windows.Forms.Label();
			this.l_SSN = new System.Windows.Forms.Label();
			this.l_TermDate = new System.Windows.Forms.Label();
			this.l_HireDate = new System.Windows.Forms.Label();
			this.l_LastName = new System.Windows.Forms.Label();
			this.l_FirstName = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.cb_EmpType = new System.Windows.Forms.ComboBox();
			this.cb_PayrollType = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tp_Deductions = new System.Windows.Forms.TabPage();
			this.b_Comment = new System.Windows.Forms.Button();
			this.b_History = new System.Windows.Forms.Button();
			this.b_RecPayment = new System.Windows.Forms.Button();
			this.b_CancelDed = new System.Windows.Forms.Button();
			this.c_ShowAllDed = new System.Windows.Forms.CheckBox();
			this.b_DedEdit = new System.Windows.Forms.Button();
			this.b_DedAdd = new System.Windows.Forms.Button();
			this.lv_Deductions = new System.Windows.Forms.ListView();
			this.ch_Date = new System.Windows.Forms.ColumnHeader();
			this.ch_Type = new System.Windows.Forms.ColumnHeader();
			this.ch_Rate = new System.Windows.Forms.ColumnHeader();
			this.ch_RateType = new System.Windows.Forms.ColumnHeader();
			this.ch_Balance = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.tp_PayHistory = new System.Windows.Forms.TabPage();
			this.lv_PRHistory = new System.Windows.Forms.ListView();
			this.ch_HistDate = new System.Windows.Forms.ColumnHeader();
			this.ch_HistDate2 = new System.Windows.Forms.ColumnHeader();
			this.ch_Week = new System.Windows.Forms.ColumnHeader();
			this.ch_HistRate = new System.Windows.Forms.ColumnHeader();
			this.ch_HistWHours = new System.Windows.Forms.ColumnHeader();
			this.ch_HistWages = new System.Windows.Forms.ColumnHeader();
			this.ch_HistOTHours = new System.Windows.Forms.ColumnHeader();
			this.ch_HistOT = new System.Windows.Forms.ColumnHeader();
			this.ch_Benefits = new System.Windows.Forms.ColumnHeader();
			this.ch_Deductions = new System.Windows.Forms.ColumnHeader();
			this.ch_SickLeave = new System.Windows.Forms.ColumnHeader();
			this.ch_Vacation = new System.Windows.Forms.ColumnHeader();
			this.ch_Batch = new System.Windows.Forms.ColumnHeader();
			this.tp_Locations = new System.Windows.Forms.TabPage();
			this.lv_EmployeeHist = new System.Windows.Forms.ListView();
			this.ch_LocContract = new System.Windows.Forms.ColumnHeader();
			this.ch_LocSite = new System.Windows.Forms.ColumnHeader();
			this.ch_LocPost = new System.Windows.Forms.ColumnHeader();
			this.ch_LocStart = new System.Windows.Forms.ColumnHeader();
			this.ch_LocLast = new System.Windows.Forms.ColumnHeader();
			this.ch_LocVacation = new System.Windows.Forms.ColumnHeader();
			this.ch_LocSick = new System.Windows.Forms.ColumnHeader();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.t_ExamFloor = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tp_General.SuspendLayout();
			this.tp_Deductions.SuspendLayout();
			this.tp_PayHistory.SuspendLayout();
			this.tp_Locations.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tp_General);
			this.tabControl1.Controls.Add(this.tp_Deductions);
			this.tabControl1.Controls.Add(this.tp_PayHistory);
			this.tabControl1.Controls.Add(this.tp_Locations);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tp_General
			// 
			this.tp_General.Controls.Add(this.t_ExamFloor);
			this.tp_General.Controls.Add(this.label14);
			this.tp_General.Controls.Add(this.t_ExamHold);
			this.tp_General.Controls.Add(this.label13);
			this.tp_General.Controls.Add(this.t_ExamComp);
			this.tp_General.Controls.Add(this.label12);
			this.tp_General.Controls.Add(this.t_ExamReserve);
			this.tp_General.Controls.Add(this.label11);
			this.tp_General.Controls.Add(this.cb_Salary);
			this.tp_General.Controls.Add(this.t_Salary);
			this.tp_General.Controls.Add(this.label10);
			this.tp_General.Controls.Add(this.t_MaxHours);
			this.tp_General.Controls.Add(this.label9);
			this.tp_General.Controls.Add(this.l_DOB);
			this.tp_General.Controls.Add(this.l_SSN);
			this.tp_General.Controls.Add(this.l_TermDate);
			this.tp_General.Controls.Add(this.l_HireDate);
			this.tp_General.Controls.Add(this.l_LastName);
			this.tp_General.Controls.Add(this.l_FirstName);
			this.tp_General.Controls.Add(this.label8);
			this.tp_General.Controls.Add(this.label7);
			this.tp_General.Controls.Add(this.cb_EmpType);
			this.tp_General.Controls.Add(this.cb_PayrollType);
			this.tp_General.Controls.Add(this.label6);
			this.tp_General.Controls.Add(this.label5);
			this.tp_General.Controls.Add(this.label4);
			this.tp_General.Controls.Add(this.label3);
			this.tp_General.Controls.Add(this.label2);
			this.tp_General.Controls.Add(this.label1);
			resources.ApplyResources(this.tp_General, "tp_General");
			this.tp_General.Name = "tp_General";
			// 
			// t_ExamHold
			// 
			resources.ApplyResources(this.t_ExamHold, "t_ExamHold");
			this.t_ExamHold.Name = "t_ExamHold";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// t_ExamComp
			// 
			resources.ApplyResources(this.t_ExamComp, "t_ExamComp");
			this.t_ExamComp.Name = "t_ExamComp";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// t_ExamReserve
			// 
			resources.ApplyResources(this.t_ExamReserve, "t_ExamReserve");
			this.t_ExamReserve.Name = "t_ExamReserve";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// cb_Salary
			// 
			this.cb_Salary.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cb_Salary, "cb_Salary");
			this.cb_Salary.Items.AddRange(new object[] {
            resources.GetString("cb_Salary.Items"),
            resources.GetString("cb_Salary.Items1")});
			this.cb_Salary.Name = "cb_Salary";
			// 
			// t_Salary
			// 
			resources.ApplyResources(this.t_Salary, "t_Salary");
			this.t_Salary.Name = "t_Salary";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// t_MaxHours
			// 
			resources.ApplyResources(this.t_MaxHours, "t_MaxHours");
			this.t_MaxHours.Name = "t_MaxHours";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// l_DOB
			// 
			resources.ApplyResources(this.l_DOB, "l_DOB");
			this.l_DOB.Name = "l_DOB";
			// 
			// l_SSN
			// 
			resources.ApplyResources(this.l_SSN, "l_SSN");
			this.l_SSN.Name = "l_SSN";
			// 
			// l_TermDate
			// 
			resources.ApplyResources(this.l_TermDate, "l_TermDate");
			this.l_TermDate.Name = "l_TermDate";
			// 
			// l_HireDate
			// 
			resources.ApplyResources(this.l_HireDate, "l_HireDate");
			this.l_HireDate.Name = "l_HireDate";
			// 
			// l_LastName
			// 
			resources.ApplyResources(this.l_LastName, "l_LastName");
			this.l_LastName.Name = "l_LastName";
			// 
			// l_FirstName
			// 
			resources.ApplyResources(this.l_FirstName, "l_FirstName");
			this.l_FirstName.Name = "l_FirstName";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// cb_EmpType
			// 
			this.cb_EmpType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_EmpType.Items.AddRange(new object[] {
            resources.GetString("cb_EmpType.Items"),
            resources.GetString("cb_EmpType.Items1"),
            resources.GetString("cb_EmpType.Items2")});
			resources.ApplyResources(this.cb_EmpType, "cb_EmpType");
			this.cb_EmpType.Name = "cb_EmpType";
			// 
			// cb_PayrollType
			// 
			this.cb_PayrollType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_PayrollType.Items.AddRange(new object[] {
            resources.GetString("cb_PayrollType.Items"),
            resources.GetString("cb_PayrollType.Items1"),
            resources.GetString("cb_PayrollType.Items2"),
            resources.GetString("cb_PayrollType.Items3")});
			resources.ApplyResources(this.cb_PayrollType, "cb_PayrollType");
			this.cb_PayrollType.Name = "cb_PayrollType";
			this.cb_PayrollType.SelectedIndexChanged += new System.EventHandler(this.cb_PayrollType_SelectedIndexChanged);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tp_Deductions
			// 
			this.tp_Deductions.Controls.Add(this.b_Comment);
			this.tp_Deductions.Controls.Add(this.b_History);
			this.tp_Deductions.Controls.Add(this.b_RecPayment);
			this.tp_Deductions.Controls.Add(this.b_CancelDed);
			this.tp_Deductions.Controls.Add(this.c_ShowAllDed);
			this.tp_Deductions.Controls.Add(this.b_DedEdit);
			this.tp_Deductions.Controls.Add(this.b_DedAdd);
			this.tp_Deductions.Controls.Add(this.lv_Deductions);
			resources.ApplyResources(this.tp_Deductions, "tp_Deductions");
			this.tp_Deductions.Name = "tp_Deductions";
			// 
			// b_Comment
			// 
			resources.ApplyResources(this.b_Comment, "b_Comment");
			this.b_Comment.Name = "b_Comment";
			this.b_Comment.Click += new System.EventHandler(this.b_Comment_Click);
			// 
			// b_History
			// 
			resources.ApplyResources(this.b_History, "b_History");
			this.b_History.Name = "b_History";
			this.b_History.Click += new System.EventHandler(this.b_History_Click);
			// 
			// b_RecPayment
			// 
			resources.ApplyResources(this.b_RecPayment, "b_RecPayment");
			this.b_RecPayment.Name = "b_RecPayment";
			this.b_RecPayment.Click += new System.EventHandler(this.b_RecPayment_Click);
			// 
			// b_CancelDed
			// 
			resources.ApplyResources(this.b_CancelDed, "b_CancelDed");
			this.b_CancelDed.Name = "b_CancelDed";
			this.b_CancelDed.Click += new System.EventHandler(this.b_CancelDed_Click);
			// 
			// c_ShowAllDed
			// 
			resources.ApplyResources(this.c_ShowAllDed, "c_ShowAllDed");
			this.c_ShowAllDed.Checked = true;
			this.c_ShowAllDed.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_ShowAllDed.Name = "c_ShowAllDed";
			this.c_ShowAllDed.CheckedChanged += new System.EventHandler(this.c_ShowAllDed_CheckedChanged);
			// 
			// b_DedEdit
			// 
			resources.ApplyResources(this.b_DedEdit, "b_DedEdit");
			this.b_DedEdit.Name = "b_DedEdit";
			this.b_DedEdit.Click += new System.EventHandler(this.b_DedEdit_Click);
			// 
			// b_DedAdd
			// 
			resources.ApplyResources(this.b_DedAdd, "b_DedAdd");
			this.b_DedAdd.Name = "b_DedAdd";
			this.b_DedAdd.Click += new System.EventHandler(this.b_DedAdd_Click);
			// 
			// lv_Deductions
			// 
			resources.ApplyResources(this.lv_Deductions, "lv_Deductions");
			this.lv_Deductions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Date,
            this.ch_Type,
            this.ch_Rate,
            this.ch_RateType,
            this.ch_Balance,
            this.ch_Status});
			this.lv_Deductions.FullRowSelect = true;
			this.lv_Deductions.Name = "lv_Deductions";
			this.lv_Deductions.UseCompatibleStateImageBehavior = false;
			this.lv_Deductions.View = System.Windows.Forms.View.Details;
			this.lv_Deductions.DoubleClick += new System.EventHandler(this.lv_Deductions_DoubleClick);
			// 
			// ch_Date
			// 
			resources.ApplyResources(this.ch_Date, "ch_Date");
			// 
			// ch_Type
			// 
			resources.ApplyResources(this.ch_Type, "ch_Type");
			// 
			// ch_Rate
			// 
			resources.ApplyResources(this.ch_Rate, "ch_Rate");
			// 
			// ch_RateType
			// 
			resources.ApplyResources(this.ch_RateType, "ch_RateType");
			// 
			// ch_Balance
			// 
			resources.ApplyResources(this.ch_Balance, "ch_Balance");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// tp_PayHistory
			// 
			this.tp_PayHistory.Controls.Add(this.lv_PRHistory);
			resources.ApplyResources(this.tp_PayHistory, "tp_PayHistory");
			this.tp_PayHistory.Name = "tp_PayHistory";
			// 
			// lv_PRHistory
			// 
			resources.ApplyResources(this.lv_PRHistory, "lv_PRHistory");
			this.lv_PRHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_HistDate,
            this.ch_HistDate2,
            this.ch_Week,
            this.ch_HistRate,
            this.ch_HistWHours,
            this.ch_HistWages,
            this.ch_HistOTHours,
            this.ch_HistOT,
            this.ch_Benefits,
            this.ch_Deductions,
            this.ch_SickLeave,
            this.ch_Vacation,
            this.ch_Batch});
			this.lv_PRHistory.FullRowSelect = true;
			this.lv_PRHistory.GridLines = true;
			this.lv_PRHistory.MultiSelect = false;
			this.lv_PRHistory.Name = "lv_PRHistory";
			this.lv_PRHistory.UseCompatibleStateImageBehavior = false;
			this.lv_PRHistory.View = System.Windows.Forms.View.Details;
			this.lv_PRHistory.DoubleClick += new System.EventHandler(this.lv_PRHistory_DoubleClick);
			// 
			// ch_HistDate
			// 
			resources.ApplyResources(this.ch_HistDate, "ch_HistDate");
			// 
			// ch_HistDate2
			// 
			resources.ApplyResources(this.ch_HistDate2, "ch_HistDate2");
			// 
			// ch_Week
			// 
			resources.ApplyResources(this.ch_Week, "ch_Week");
			// 
			// ch_HistRate
			// 
			resources.ApplyResources(this.ch_HistRate, "ch_HistRate");
			// 
			// ch_HistWHours
			// 
			resources.ApplyResources(this.ch_HistWHours, "ch_HistWHours");
			// 
			// ch_HistWages
			// 
			resources.ApplyResources(this.ch_HistWages, "ch_HistWages");
			// 
			// ch_HistOTHours
			// 
			resources.ApplyResources(this.ch_HistOTHours, "ch_HistOTHours");
			// 
			// ch_HistOT
			// 
			resources.ApplyResources(this.ch_HistOT, "ch_HistOT");
			// 
			// ch_Benefits
			// 
			resources.ApplyResources(this.ch_Benefits, "ch_Benefits");
			// 
			// ch_Deductions
			// 
			resources.ApplyResources(this.ch_Deductions, "ch_Deductions");
			// 
			// ch_SickLeave
			// 
			resources.ApplyResources(this.ch_SickLeave, "ch_SickLeave");
			// 
			// ch_Vacation
			// 
			resources.ApplyResources(this.ch_Vacation, "ch_Vacation");
			// 
			// ch_Batch
			// 
			resources.ApplyResources(this.ch_Batch, "ch_Batch");
			// 
			// tp_Locations
			// 
			this.tp_Locations.Controls.Add(this.lv_EmployeeHist);
			resources.ApplyResources(this.tp_Locations, "tp_Locations");
			this.tp_Locations.Name = "tp_Locations";
			// 
			// lv_EmployeeHist
			// 
			resources.ApplyResources(this.lv_EmployeeHist, "lv_EmployeeHist");
			this.lv_EmployeeHist.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_LocContract,
            this.ch_LocSite,
            this.ch_LocPost,
            this.ch_LocStart,
            this.ch_LocLast,
            this.ch_LocVacation,
            this.ch_LocSick});
			this.lv_EmployeeHist.Name = "lv_EmployeeHist";
			this.lv_EmployeeHist.UseCompatibleStateImageBehavior = false;
			this.lv_EmployeeHist.View = System.Windows.Forms.View.Details;
			// 
			// ch_LocContract
			// 
			resources.ApplyResources(this.ch_LocContract, "ch_LocContract");
			// 
			// ch_LocSite
			// 
			resources.ApplyResources(this.ch_LocSite, "ch_LocSite");
			// 
			// ch_LocPost
			// 
			resources.ApplyResources(this.ch_LocPost, "ch_LocPost");
			// 
			// ch_LocStart
			// 
			resources.ApplyResources(this.ch_LocStart, "ch_LocStart");
			// 
			// ch_LocLast
			// 
			resources.ApplyResources(this.ch_LocLast, "ch_LocLast");
			// 
			// ch_LocVacation
			// 
			resources.ApplyResources(this.ch_LocVacation, "ch_LocVacation");
			// 
			// ch_LocSick
			// 
			resources.ApplyResources(this.ch_LocSick, "ch_LocSick");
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
			// t_ExamFloor
			// 
			resources.ApplyResources(this.t_ExamFloor, "t_ExamFloor");
			this.t_ExamFloor.Name = "t_ExamFloor";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// PayrollDetails
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.tabControl1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PayrollDetails";
			this.ShowInTaskbar = false;
			this.tabControl1.ResumeLayout(false);
			this.tp_General.ResumeLayout(false);
			this.tp_General.PerformLayout();
			this.tp_Deductions.ResumeLayout(false);
			this.tp_PayHistory.ResumeLayout(false);
			this.tp_Locations.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// An empty box reads as 0; any other text goes through int.Parse, which throws
        /// FormatException on non-digits. A NULL MaxHours column leaves mMaxHours at 0, so clearing
        /// the box then counts as unchanged.
        /// </summary>
        protected int MaxHours
		{
			get
			{
				if (t_MaxHours.Text.Length == 0)
				{
					return 0;
				}
				return  int.Parse(t_MaxHours.Text);
			}
		}

		/// <summary>
		/// The inverse of LoadGeneral's mapping. Index -1, when nothing is selected, falls back to
		/// eHourly.
		/// </summary>
		protected Employee.EPayrollType	PayrollType
		{
			get
			{
				Employee.EPayrollType	pt	= Employee.EPayrollType.eHourly;
				switch (cb_PayrollType.SelectedIndex)
				{
					case 0:					
						pt	= Employee.EPayrollType.eHourly;
						break;
					case 1:
						pt	= Employee.EPayrollType.eHourlyExempt;
						break;
					case 2:
						pt	= Employee.EPayrollType.eSalary;
						break;
					case 3:
						pt	= Employee.EPayrollType.eSalaryNonExempt;
						break;
				}
				return pt;
			}
		}

		/// <summary>
		/// Returns true when nothing changed or after saving, and false only when the explanation
		/// prompt is cancelled. Parse failures on the text boxes propagate as exceptions.
		/// </summary>
		protected bool	SaveGeneral()
		{
            Employee.EPayrollType   pt	    = this.PayrollType;
			bool			bTypeChanged	= mEmployeeType != cb_EmpType.SelectedIndex;
			bool			bPRTypeChanged	= mPayrollType != pt;
			bool			bMaxHours		= mMaxHours != MaxHours;
			// "$1,250.00" loses its "$" and then parses as 1250.00, because decimal.Parse accepts
			// thousands separators by default. An empty box counts as 0 for the comparison.
			decimal				fSalaryRate		= t_Salary.Text.Length == 0 ? 0 : decimal.Parse(t_Salary.Text.Replace("$", ""));
            int					nSalaryType	    = this.cb_Salary.SelectedIndex;
            bool				bSalaryChanged  = (mSalaryRate != fSalaryRate || mSalaryType != nSalaryType);
			decimal?			examReserve	    = String.IsNullOrEmpty(this.t_ExamReserve.Text)
				? null
				: decimal.Parse(this.t_ExamReserve.Text.Replace("$", ""));

			// Zero means no value, so typing 0 when the stored value was NULL is not a change.
			if (examReserve.HasValue && examReserve == 0)
				examReserve         = null;

			bool				examReserveChanged = examReserve != this.mExamReserve;
				
			// The new value replaces the snapshot here, and the UPDATE below binds the m-field
			// rather than the local.
			this.mExamReserve		= examReserve;

			decimal?			examFloor	    = String.IsNullOrEmpty(this.t_ExamFloor.Text)
				? null
				: decimal.Parse(this.t_ExamFloor.Text.Replace("$", ""));

			if (examFloor.HasValue && examFloor == 0)
				examFloor           = null;

			bool				examFloorChanged = examFloor != this.mExamFloor;

			this.mExamFloor		= examFloor;

			// Parsed without removing "$", matching how LoadGeneral displays this value.
			decimal? 			examComp		= String.IsNullOrEmpty(this.t_ExamComp.Text)
				? null
				: decimal.Parse(this.t_ExamComp.Text);

			if (examComp.HasValue && examComp == 0)
				examComp            = null;

			bool				examCompChanged = examComp != this.mExamRate;

			this.mExamRate			= examComp;

			int					examHold		= String.IsNullOrEmpty(this.t_ExamHold.Text)
				? 0
				: int.Parse(this.t_ExamHold.Text);

			bool				examHoldChanged	= examHold != this.mExamHold;

			this.mExamHold			= examHold;

			// Any single difference leads to the prompt and an UPDATE that rewrites every column
			// listed, not only the changed ones.
			if (!bTypeChanged && !bPRTypeChanged && !bMaxHours && !bSalaryChanged
				&& !examReserveChanged && !examFloorChanged && !examCompChanged && !examHoldChanged)
			{
				return true;
			}

			// The explanation typed here is attached to every history entry written below.
			GetComment	gc	= new GetComment(GetComment.EButtonStyle.eOKCancel,
				"Change Employee Details",
				"You are changing the employee's payroll information.  Please provide an explanation for this change.");
			if (gc.ShowDialog(this) == DialogResult.Cancel)
			{
				return false;
			}
			string	sql	= "UPDATE employees SET Salary=@Salary, SalaryRate=@SalaryRate, SalaryType=@SalaryType," +
							  "ExamReserve=@ExamReserve, ExamRate=@ExamRate, ExamHold=@ExamHold, ExamFloor=@ExamFloor," +
						"EmployeeType=@EmployeeType, MaxHours=@MaxHours WHERE " + PrimaryKey.WhereClause;
			NonQuery	nq	= new NonQuery(mConnMgr, sql);
			mEmployeeKey.AddWhereParms(nq);
			nq.AddInputParameter("@Salary", (int)pt);
			// An empty box writes NULL rather than the 0 used in the comparison above.
			if (t_Salary.Text.Length == 0)
			{
				nq.AddInputParameter("@SalaryRate", null);
			}
			else
			{
				nq.AddInputParameter("@SalaryRate", fSalaryRate);
			}
			nq.AddInputParameter("@SalaryType", nSalaryType);
			nq.AddInputParameter("@EmployeeType", cb_EmpType.SelectedIndex);
			if (t_MaxHours.Text.Length == 0)
			{
				nq.AddInputParameter("@MaxHours", null);
			}
			else
			{
				nq.AddInputParameter("@MaxHours", int.Parse(t_MaxHours.Text));
			}
			nq.AddInputParameter("@ExamReserve", this.mExamReserve);
			nq.AddInputParameter("@ExamFloor", this.mExamFloor);
			nq.AddInputParameter("@ExamRate"	, this.mExamRate);
			nq.AddInputParameter("@ExamHold"	, this.mExamHold);
			nq.Run();
			nq.Close();

			// Payroll and employee type changes get both a history entry and a recorded event.
			// Exam changes get only an eComment history entry, and salary or max hours changes get
			// no entry.
			if (bPRTypeChanged)
			{
				string	feedback	= "Payroll type changed to " + Employee.PayrollType(pt);
				Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eChangePayrollType,
					feedback, gc.Comment);
				Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eChangePayrollType,
					feedback);
			}
			if (bTypeChanged)
			{
				string	emp;
				// Same index order as cb_EmpType: 0 Fulltime, 1 Part-time, 2 On-call.
				switch (cb_EmpType.SelectedIndex)
				{
					case 0:
						emp		= "Fulltime";
						break;
					case 1:
						emp		= "Part-time";
						break;
					case 2:
						emp		= "On-call";
						break;
					default:
						emp		= "unknown";
						break;
				}
				string	feedback	= "Employee type changed to " + emp;
				Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eChangeEmployeeType,
					"Employee type changed to " + emp, gc.Comment);
				Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eChangeEmployeeType,
					feedback);
			}
			if (examReserveChanged)
			{
				// A cleared value is null, and a null interpolates as empty, giving "Exam Reserve
				// changed to ".
				string	feedback	= $"Exam Reserve changed to {this.mExamReserve:C2}";
				Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eComment,
					feedback, gc.Comment);
			}
			if (examFloorChanged)
			{
				string	feedback	= $"Exam Floor changed to {this.mExamFloor:C2}";
				Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eComment,
					feedback, gc.Comment);
			}
			if (examCompChanged)
			{
				string	feedback	= $"Exam Rate changed to {this.mExamRate}";
				Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eComment,
					feedback, gc.Comment);
			}
			if (examHoldChanged)
			{
				string	feedback	= $"Exam Hold changed to {this.mExamHold}";
				Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eComment,
					feedback, gc.Comment);
			}
			return true;
		}

		/// <summary>
		/// If SaveGeneral returns false because the prompt was cancelled, the dialog stays open
		/// with the user's edits.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (!SaveGeneral())
			{
				return;
			}
			DialogResult	= DialogResult.OK;
			Close();
		}

		/// <summary>
		/// A null key asks EditDeduction for a new deduction. The list is reloaded only when it
		/// returns OK.
		/// </summary>
		private void b_DedAdd_Click(object sender, System.EventArgs e)
		{
			EditDeduction	ed	= new EditDeduction(mConnMgr, null, mEmployeeKey);
			if (ed.ShowDialog(this) == DialogResult.OK)
			{
				LoadDeductions();
			}
		}

		/// <summary>
		/// Edits the first selected deduction and reloads the list only on OK.
		/// </summary>
		protected void DoDedEdit()
		{
			if (lv_Deductions.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem		item	= (PKListItem)lv_Deductions.SelectedItems[0];
			EditDeduction	ed		= new EditDeduction(mConnMgr, item.Key, mEmployeeKey);
			if (ed.ShowDialog(this) == DialogResult.OK)
			{
				LoadDeductions();
			}
		}

		private void b_DedEdit_Click(object sender, System.EventArgs e)
		{
			DoDedEdit();		
		}

		/// <summary>
		/// A double-click opens the deduction's history, not the editor.
		/// </summary>
		private void lv_Deductions_DoubleClick(object sender, System.EventArgs e)
		{
			ShowDedHistory();		
		}

		private void c_ShowAllDed_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadDeductions();
		}

		/// <summary>
		/// The confirmation defaults to No (Button2). On Yes, the row's Status is set to eCancelled
		/// and a history entry records it.
		/// </summary>
		private void b_CancelDed_Click(object sender, System.EventArgs e)
		{
			if (lv_Deductions.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem		item	= (PKListItem)lv_Deductions.SelectedItems[0];
			DialogResult	dr		= MessageBox.Show(this,
				"Are you sure that you want to cancel this deduction?  This cannot be undone.",
				"Cancel Deduction?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
			if (dr == DialogResult.No)
			{
				return;
			}
			string		sql	= "UPDATE empdeductions SET Status=@Status WHERE " + PrimaryKey.WhereClause;
			NonQuery	nq	= new NonQuery(mConnMgr, sql);
			item.Key.AddWhereParms(nq);
			nq.AddInputParameter("@Status", (int)Employee.EDedStatus.eCancelled);
			nq.Run();
			nq.Close();
		    Employee.RecordDeductionHistory(mConnMgr, item.Key, DateTime.Now, "Deduction Cancelled");
		}

		/// <summary>
		/// Shows the accounting entries behind the selected payroll-data row in a read-only list
		/// dialog.
		/// </summary>
		private void lv_PRHistory_DoubleClick(object sender, System.EventArgs e)
		{
			if (lv_PRHistory.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem			item	= (PKListItem)lv_PRHistory.SelectedItems[0];
			PKListDialog		dlg		= new PKListDialog("Payroll Detail",
				"The following is a detailed breakdown of the selected payroll week", false);
			dlg.AddColumn("Type", 75);
			dlg.AddColumn("Hours", 60);
			dlg.AddColumn("Rate", 60);
			dlg.AddColumn("Date", 75);
			dlg.AddColumn("Times", 75);
			dlg.AddColumn("Shift/Post/Site", 200);
			dlg.AddColumn("Comments",200);
			string sql = "SELECT sch_acctentry.*, sch_shifts.Name AS ShiftName, posts.Name AS PostName,sites.Name AS SiteName," +
				" sch_actualshifts.ScheduledStart FROM sch_acctentry " +
				"LEFT JOIN sch_actualshifts ON sch_acctentry.FK_ActualShifts=sch_actualshifts.PK_Index " +
				"LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
				"LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
				"LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index " +
				"WHERE FK_PayrollData=@FK_PayrollData ORDER BY Type";
			Query	q	= new Query(mConnMgr, sql, "sch_acctentry", false);
			q.AddInputParameter("@FK_PayrollData", item.Key);
			DataTable	t	= q.Run();
			q.Close();
			foreach(DataRow r in t.Rows)
			{
				Payroll.EAcctEntryType	type	= (Payroll.EAcctEntryType)(int)r["Type"];
				string		times	= "";
				// Only payroll and shift-differential entries show times. Each TimeSpan is added
				// to DateTime.MinValue so it can be formatted as HH:mm, e.g. 22:30:00 gives
				// "22:30", and a span of 25:00:00 would show "01:00".
				if (type == Payroll.EAcctEntryType.ePayroll ||
					type == Payroll.EAcctEntryType.eShiftDiff)
				{
					DateTime	tmStart	= new DateTime();
					tmStart	= tmStart.Add((TimeSpan)r["Start"]);
					DateTime	tmStop	= new DateTime();
					tmStop	= tmStop.Add((TimeSpan)r["End"]);
					times	= string.Format("{0} - {1}", tmStart.ToString("HH:mm"), tmStop.ToString("HH:mm"));
				}
				string		refDate	= "";
				string		refPost	= "";
				// All joins are LEFT, so an entry without an actual shift has a null
				// ScheduledStart and leaves the date and location cells blank.
				if (!r.IsNull("ScheduledStart"))
				{
					refDate		= ((DateTime)r["ScheduledStart"]).ToShortDateString();
					refPost		= string.Format("{0}/{1}/{2}", r["ShiftName"], r["PostName"], r["SiteName"]);
				}
				string [] items	= new string [7] {
					Payroll.TypeName(type),
					string.Format("{0:F2}", r["Hours"]),
					string.Format("{0:C2}", r["Rate"]),
					refDate,
					times,
					refPost,
					r["Comment"] as string
				};
				dlg.AddRow(r, items);
			}
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Asks twice. First a Yes/No confirmation, whose typed text becomes the history comment,
		/// then a second prompt for the amount.
		/// </summary>
		private void b_RecPayment_Click(object sender, System.EventArgs e)
		{
			if (lv_Deductions.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem		item	= (PKListItem)lv_Deductions.SelectedItems[0];
			GetComment		gc		= new GetComment(GetComment.EButtonStyle.eYesNo, "Record Payment",
				"Are you sure that you want to record a payment against this deduction?  " +
				"This payment will not be processed by HQ and should only be recorded if the payment has already been made.");
			if (gc.ShowDialog(this) == DialogResult.No)
			{
				return;
			}
			string		sql	= "SELECT Balance FROM empdeductions WHERE " + PrimaryKey.WhereClause;
			Query		q	= new Query(mConnMgr, sql, "empdeductions", false);
			item.Key.AddWhereParms(q);
			DataTable	t	= q.Run();
			q.Close();
			// Nothing happens unless exactly one deduction row matches the key.
			if (t.Rows.Count != 1)
			{
				return;
			}
			DataRow		r	= t.Rows[0];
			GetComment	gc2	= new GetComment(GetComment.EButtonStyle.eOKCancel, "Payment Amount",
				"Please enter the payment amount (no '$' or other characters, please).");
			if (gc2.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			decimal		fPmt	= 0;
			try
			{
				// Text with "$" or other characters fails to parse and shows the error. An amount
				// of 0 returns silently. A negative amount raises the balance, e.g. -20 against
				// 100 leaves 120.
				fPmt		= decimal.Parse(gc2.Comment);
				if (fPmt == 0)
				{
					return;
				}
			}
			catch
			{
				MessageBox.Show(this, "The amount entered was not valid and the payment could not be applied.", "Error");
				return;
			}

			// With a NULL balance, no UPDATE runs, but the payment is still written to the
			// deduction history below.
			if(!r.IsNull("Balance"))
			{
				// The float balance becomes decimal before subtracting, e.g. 150 minus 25.50
				// stores 124.50.
				decimal				fBalance = (decimal) (float) r["Balance"];
				fBalance	-= fPmt;
				sql			= "UPDATE empdeductions SET Balance=@Balance WHERE " + PrimaryKey.WhereClause;
				NonQuery	nq			= new NonQuery(mConnMgr, sql);
				item.Key.AddWhereParms(nq);
				nq.AddInputParameter("@Balance", fBalance);
				nq.Run();
				nq.Close();
			}

		    Employee.RecordDeductionHistory(mConnMgr, item.Key, fPmt, DateTime.Now, gc.Comment);
		}

		private void b_History_Click(object sender, System.EventArgs e)
		{
			ShowDedHistory();
		}

	    /// <summary>
	    /// Lists the selected deduction's history entries, newest first. The users table is
	    /// left-joined, so entries without a matching user still appear.
	    /// </summary>
	    private void ShowDedHistory()
		{
            if (lv_Deductions.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem		item	= (PKListItem)lv_Deductions.SelectedItems[0];
			string			sql	= "SELECT empdedhist.PK_Index, Payment, PayDate, Comment, users.FullName " +
				"FROM empdedhist LEFT JOIN users ON empdedhist.PK_User=users.PK_Index " +
				"WHERE FK_EmpDeductions=@FK_EmpDeductions ORDER BY PayDate DESC";
			Query		q	= new Query(mConnMgr, sql, "empdedhist", false);
			q.AddInputParameter("@FK_EmpDeductions", item.Key);
			DataTable	t	= q.Run();
			q.Close();

			PKListDialog	dlg	= new PKListDialog("Deduction History", "The following transactions have taken place for this deduction.", false);

			dlg.AddColumn("Date", 75);
			dlg.AddColumn("Amount", 75);
			dlg.AddColumn("Comment", 175);
			dlg.AddColumn("User", 75);
			foreach (DataRow r in t.Rows)
			{
				string [] items	= new string [4] {
									 ((DateTime)r["PayDate"]).ToShortDateString(),
									 string.Format("{0:C2}", r["Payment"]),
									 r["Comment"] as string,
									 r["FullName"] as string
								 };
				dlg.AddRow(r, items);
			}
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Records a history entry that carries the comment and the current time, with no payment
		/// amount.
		/// </summary>
		private void b_Comment_Click(object sender, System.EventArgs e)
		{
			if (lv_Deductions.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem		item	= (PKListItem)lv_Deductions.SelectedItems[0];

			GetComment		gc		= new GetComment(GetComment.EButtonStyle.eOKCancel, "Add Deduction Comment",
				"Please add the comment for this deduction.");
			if (gc.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
		    Employee.RecordDeductionHistory(mConnMgr, item.Key, DateTime.Now, gc.Comment);
		}

		/// <summary>
		/// Applies the same rule as LoadGeneral: only the two salary payroll types enable the
		/// salary rate and salary type controls.
		/// </summary>
		private void cb_PayrollType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool			bSalaryEnable	= false;
			Employee.EPayrollType pt			= this.PayrollType;
			switch (pt)
			{
				case Employee.EPayrollType.eSalary:
				case Employee.EPayrollType.eSalaryNonExempt:
					bSalaryEnable			= true;
					break;
			}
			t_Salary.Enabled	= bSalaryEnable;
			cb_Salary.Enabled	= bSalaryEnable;
		}
	}
}
