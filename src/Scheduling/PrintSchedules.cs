/*
 * A Windows Forms dialog that gathers a week range, printer, message, export folder and output
 * flags, then hands employee schedules to Employee.PrintSchedule. Each constructor takes one of
 * two paths: a single owner key, labelled by a database lookup, or a list of employee keys
 * reordered by EmployeeID. On Print, a single key is printed on the UI thread and the dialog
 * closes at once. A list is printed on a VALMEMEXThread that steps the progress bar through Invoke
 * and ends in BatchComplete, which re-enables the controls. While that thread runs, the Cancel
 * button only raises its Cancel flag, which the loop checks before each employee.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Threading;

namespace HQ.Scheduling
{
	/// <summary>
	/// <para> Description: Interface for printing the schedules.</para>
	///</summary>
	public class PrintSchedules : Form
	{
		/// <summary>
		/// Batch where all jobs are being printed at one time.
		/// </summary>
		private delegate void BatchCompleteDelegate();

		/// <summary>
		/// Step the progress bar
		/// </summary>
		private delegate void StepProgressDelegate();

		/// <summary>
		/// Key passed to both Printer.LoadPrinter and Printer.CreatePrinter, so a printer chosen
		/// here is the one loaded the next time the dialog opens.
		/// </summary>
		private const string kPrinterID = "EMPLOYEE_SCHEDULE";

		private ConnMgr mConnMgr;
		private PrimaryKey mOwnerKey; // We could refer to the record, but we would have a larger window to get deleted, so we'll get what we need right now.
		/// <summary>
		/// Set only by the list constructor. Being non-null is what sends b_Print_Click down the
		/// batch path.
		/// </summary>
		private List<PrimaryKey> mOwnerKeys;
		private PrimaryKey.EOwner mOwnerType;
		private Printer mPrinter;
		/// <summary>
		/// Null until b_Message_Click accepts a comment; passed unchanged to every PrintSchedule
		/// call.
		/// </summary>
		private string mComment;
		/// <summary>
		/// Null until a folder is chosen; once non-null it also adds eExportSchedules to Options.
		/// </summary>
		private string mExportTo;
		/// <summary>
		/// Set in PrintEmployees and cleared at the end of BatchComplete; b_Cancel_Click treats
		/// non-null as "batch running".
		/// </summary>
		private VALMEMEXThread mBatchThread;		// The thread if we are doing a batch.  Null otherwise

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label l_Who;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.MonthCalendar dt_Period;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button b_Printer;
		private System.Windows.Forms.Label l_CurPrinter;
		private System.Windows.Forms.RadioButton rb_TwoWeeksSeperate;
		private System.Windows.Forms.RadioButton rb_TwoWeeksCombined;
		private System.Windows.Forms.RadioButton rb_OneWeek;
		private System.Windows.Forms.Button b_Print;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Message;
		private System.Windows.Forms.Button b_Export;
		private System.Windows.Forms.FolderBrowserDialog fb_ExportTo;
		private System.Windows.Forms.Label l_Message;
		private System.Windows.Forms.Label l_Path;
		private System.Windows.Forms.CheckBox c_UseDuplexer;
		private System.Windows.Forms.CheckBox c_AlwaysPrint;
		private System.Windows.Forms.CheckBox c_ShowContactInfo;
		private System.Windows.Forms.TextBox t_From;
		private System.Windows.Forms.CheckBox c_SendEmail;
		private System.Windows.Forms.CheckBox c_OnScreen;
		private System.Windows.Forms.ProgressBar pb_Progress;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_Weeks;
		private System.Windows.Forms.RadioButton rb_Other;

		/// <summary>
		/// InitializeComponent must run before SetupDefs, because SetupDefs writes labels and
		/// SetupDateRange reads rb_OneWeek.Checked. Owner types outside the four cases leave l_Who
		/// with its designer text.
		/// </summary>
		public PrintSchedules(ConnMgr inConnMgr, PrimaryKey inKey, PrimaryKey.EOwner inOwner, DateTime inTargetWeek)
		{
			InitializeComponent();

			SetupDefs(inConnMgr, inTargetWeek);

			mOwnerKey = inKey;
			mOwnerType = inOwner;

			switch(mOwnerType)
			{
				case PrimaryKey.EOwner.eEmployee:
					SetupForEmployee();
					break;
				case PrimaryKey.EOwner.eDivision:
					SetupForGroup("divisions");
					break;
				case PrimaryKey.EOwner.eClient:
					SetupForGroup("clients");
					break;
				case PrimaryKey.EOwner.eContract:
					SetupForGroup("contracts");
					break;
			}
		}

		/// <summary>
		/// mOwnerKey stays null on this path. The list object is kept by reference, so the
		/// reordering done in SetupForEmployee also changes the caller's list.
		/// </summary>
		public PrintSchedules(ConnMgr inConnMgr, List<PrimaryKey> inKeys, PrimaryKey.EOwner inOwner, DateTime inTargetWeek)
		{
			InitializeComponent();

			SetupDefs(inConnMgr, inTargetWeek);

			mOwnerKeys = inKeys;
			mOwnerType = inOwner;

			switch(mOwnerType)
			{
				case PrimaryKey.EOwner.eEmployee:
					SetupForEmployee();
					break;
				case PrimaryKey.EOwner.eDivision:
					SetupForGroup("divisions");
					break;
				case PrimaryKey.EOwner.eClient:
					SetupForGroup("clients");
					break;
				case PrimaryKey.EOwner.eContract:
					SetupForGroup("contracts");
					break;
			}
		}

		/// <summary>
		/// The printer label changes only when a saved printer loads. t_From is filled only when
		/// the users row exists and has a non-empty Email.
		/// </summary>
		private void SetupDefs(ConnMgr inConnMgr, DateTime inTargetWeek)
		{
			mConnMgr = inConnMgr;

			SetupDateRange(inTargetWeek);

			mPrinter = Printer.LoadPrinter(kPrinterID);
			if (mPrinter != null)
				l_CurPrinter.Text = mPrinter.Name;

			// Load up the e-mail address for the current user
			if(mConnMgr.UserKey != null)
			{
				// The key value is bound as a parameter through WhereClause and AddWhereParms, not
				// concatenated into the SQL.
				string sql = "SELECT Email FROM users WHERE " + PrimaryKey.WhereClause;
				Query qry = new Query(mConnMgr, sql, "users", false);
				mConnMgr.UserKey.AddWhereParms(qry);
				DataTable dt = qry.Run();
				if((dt.Rows.Count > 0) && !string.IsNullOrEmpty(dt.Rows[0]["Email"] as string))
					t_From.Text = dt.Rows[0]["Email"] as string;
			}
		}

		private void SetupForEmployee()
		{
			if(mOwnerKeys != null && mOwnerKeys.Count > 0)
			{
				// An empty list skips this branch. It also skips the else branch, since mOwnerKey
				// is null here.
				l_Who.Text = String.Format(SchedulingLocalization.s_EmpCount, mOwnerKeys.Count);
				// The order is important, build a query that will maintain the proper order
				string sqlQry = "SELECT PK_Index FROM employees WHERE ";
				// Joins the key conditions with OR. For example, keys 4 and 9 give "PK_Index=4 OR
				// PK_Index=9 ORDER BY EmployeeID".
				bool firstQry = true;
				foreach(PrimaryKey empKey in mOwnerKeys)
				{
					if(firstQry)
					{
						sqlQry += "PK_Index=" + empKey.Index;
						firstQry = false;
					}
					else
						sqlQry += " OR PK_Index=" + empKey.Index;
				}
				sqlQry += " ORDER BY EmployeeID";
				Query q = new Query(mConnMgr, sqlQry, "employees", false);
				DataTable dt = q.Run();
				q.Close();
				// The list is refilled from the result rows. Its order then follows EmployeeID,
				// and keys with no employees row drop out. The progress maximum later uses this
				// count.
				mOwnerKeys.Clear();
				//iterate this way to support non-sequential primary keys
				foreach(DataRow row in dt.Rows)
				{
					mOwnerKeys.Add(new PrimaryKey(row, PrimaryKey.EOwner.eUnknown));
				}
			}
			else if(mOwnerKey != null)
			{
				string sql = "SELECT FirstName, LastName, EmployeeID FROM employees WHERE " + PrimaryKey.WhereClause;
				Query qry = new Query(mConnMgr, sql, "employees", false);
				mOwnerKey.AddWhereParms(qry);
				DataTable tbl = qry.Run();
				qry.Close();

				// The exception leaves the constructor, so the form is never shown.
				if (tbl.Rows.Count != 1)
					throw new Exception("Employee not found");

				DataRow emp = tbl.Rows[0];

				l_Who.Text = String.Format("{0} {1} ({2})", emp["FirstName"], emp["LastName"], emp["EmployeeID"]);
			}
		}

		private void SetupForGroup(string inTable)
		{
			// The table name comes only from the three literals the constructors pass; the key
			// itself is parameterised.
			string sql = "SELECT Name FROM " + inTable + " WHERE " + PrimaryKey.WhereClause;
			Query qry = new Query(mConnMgr, sql, inTable, false);
			mOwnerKey.AddWhereParms(qry);
			DataTable tbl = qry.Run();
			qry.Close();

			if (tbl.Rows.Count != 1)
				throw new Exception(SchedulingLocalization.s_GroupNotFound);

			DataRow group = tbl.Rows[0];

			l_Who.Text = String.Format("{0}", group["Name"]);
		}

		/// <summary>
		/// A null result shows s_NoPrinter, and b_Print_Click then refuses to run unless on-screen
		/// output is checked.
		/// </summary>
		private void b_Printer_Click(object sender, System.EventArgs e)
		{
			mPrinter = Printer.CreatePrinter(kPrinterID, mPrinter);
			if(mPrinter == null)
				l_CurPrinter.Text = SchedulingLocalization.s_NoPrinter;
			else
				l_CurPrinter.Text = mPrinter.Name;
		}

		private void b_Print_Click(object sender, System.EventArgs e)
		{
			// On-screen output is the only mode allowed without a printer.
			if((mPrinter == null) && !c_OnScreen.Checked)
			{
				MessageBox.Show(this, SchedulingLocalization.s_NoPrinterConf,  SchedulingLocalization.s_NoPrinterTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Only eEmployee lists do anything here. The dialog stays open, and BatchComplete
			// closes it later.
			if(mOwnerKeys != null)
			{
				if(mOwnerType == PrimaryKey.EOwner.eEmployee)
					PrintEmployees();
			}
			else if(mOwnerKey != null)
			{
				switch(mOwnerType)
				{
					case PrimaryKey.EOwner.eEmployee:
						PrintEmployee(mOwnerKey);
						break;
					case PrimaryKey.EOwner.eDivision:
						PrintDivision(mOwnerKey);
						break;
					case PrimaryKey.EOwner.eClient:
						PrintClient(mOwnerKey);
						break;
					case PrimaryKey.EOwner.eContract:
						PrintContract(mOwnerKey);
						break;
				}

				// If a print call throws, this line is not reached and the dialog stays open.
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Walks back to the Sunday on or before the target. A Wednesday moves back three days. The
		/// end is that Sunday plus 6 (Saturday) for one week, otherwise plus 13 (the second
		/// Saturday), which fits the 14-day MaxSelectionCount. The Other and two-weeks-separate
		/// modes both get the 13-day span.
		/// </summary>
		private void SetupDateRange(DateTime inTarget)
		{
			DateTime fromDate = inTarget;

			// Move inTarget back to the last Sunday.
			while(fromDate.DayOfWeek != DayOfWeek.Sunday)
				fromDate = fromDate.AddDays(-1);
			DateTime toDate = fromDate.AddDays(rb_OneWeek.Checked  ? 6 : 13);

			dt_Period.MaxSelectionCount = 2 * 7; //two weeks is the maximum
			dt_Period.SelectionStart = fromDate;
			dt_Period.SelectionEnd = toDate;
		}

		/// <summary>
		/// Any clicked day is snapped to its week, so the selection always starts on a Sunday.
		/// </summary>
		private void monthCalendar1_DateSelected(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			SetupDateRange(e.Start);
		}

		/// <summary>
		/// SelectionStart is already a Sunday, so re-running the range keeps the start and only
		/// changes the length.
		/// </summary>
		private void rb_OneWeek_CheckedChanged(object sender, System.EventArgs e)
		{
			SetupDateRange(dt_Period.SelectionStart);
		}

		private void rb_TwoWeeksCombined_CheckedChanged(object sender, System.EventArgs e)
		{
			SetupDateRange(dt_Period.SelectionStart);
		}

		private void rb_TwoWeeksSeperate_CheckedChanged(object sender, System.EventArgs e)
		{
			SetupDateRange(dt_Period.SelectionStart);
		}
		/// <summary>
		/// Read fresh on each call, so each PrintSchedule call gets the checkbox states at that
		/// moment. Contact info is inverted: the suppress flag is set when the box is unchecked.
		/// With designer defaults the result is ePrintAlso | eUseDuplex.
		/// </summary>
		private Employee.EPrintScheduleOptions Options
		{
			get
			{
				Employee.EPrintScheduleOptions eOptions = Employee.EPrintScheduleOptions.eNone;
				if(!c_ShowContactInfo.Checked)
					eOptions |= Employee.EPrintScheduleOptions.eSuppressContactInfo;
				if(c_SendEmail.Checked)
					eOptions |= Employee.EPrintScheduleOptions.eEmailSchedules;
				if(c_AlwaysPrint.Checked)
					eOptions |= Employee.EPrintScheduleOptions.ePrintAlso;
				if(c_UseDuplexer.Checked)
					eOptions |= Employee.EPrintScheduleOptions.eUseDuplex;
				if(mExportTo != null)
					eOptions |= Employee.EPrintScheduleOptions.eExportSchedules;
				if(c_OnScreen.Checked)
					eOptions |= Employee.EPrintScheduleOptions.eShowOnScreen;
				return eOptions;
			}
		}

		/// <summary>
		/// Locks the inputs the worker thread reads, so settings stay fixed for the whole batch;
		/// the Cancel button becomes Stop.
		/// </summary>
		private void PrintEmployees()
		{
			// Disable the GUI
			b_Printer.Enabled = false;
			b_Export.Enabled = false;
			b_Message.Enabled = false;
			b_Print.Enabled = false;
			dt_Period.Enabled = false;
			rb_OneWeek.Enabled = false;
			rb_TwoWeeksCombined.Enabled = false;
			rb_TwoWeeksSeperate.Enabled = false;
			c_AlwaysPrint.Enabled = false;
			c_OnScreen.Enabled = false;
			c_SendEmail.Enabled = false;
			c_ShowContactInfo.Enabled = false;
			c_UseDuplexer.Enabled = false;
			b_Cancel.Text = "Stop";

			//enable the progress bar
			pb_Progress.Minimum = 0;
			// Maximum equals the key count, with step 1, so each finished employee moves the bar
			// one notch.
			pb_Progress.Maximum = mOwnerKeys.Count;
			pb_Progress.Value = 0;
			pb_Progress.Step = 1;
			pb_Progress.Visible = true;

			// DoPrintEmployees runs as this thread's entry point; the UI thread returns right
			// after Start.
			mBatchThread = new VALMEMEXThread(new ThreadStart(DoPrintEmployees), "SchedulePrinter", mConnMgr, this);
			mBatchThread.Start();
		}

		/// <summary>
		/// Steps the progress bar - thread safe on a window form
		/// </summary>
		private void StepProgress()
		{
			// Called from the worker thread, it re-enters itself on the UI thread through Invoke
			// before touching the bar.
			if (InvokeRequired)
			{
				StepProgressDelegate dlg = StepProgress;
				Invoke(dlg);
			}
			else
				pb_Progress.PerformStep();
		}

		/// <summary>
		/// Batch where all jobs are being batched.
		/// Thread safe window method
		/// </summary>
		private void BatchComplete()
		{
			// Reached from the worker thread and marshalled to the UI thread. The Cancel flag is
			// read before mBatchThread is cleared; an uncancelled batch closes with OK, and a
			// stopped one leaves the dialog open.
			if (InvokeRequired)
			{
				BatchCompleteDelegate dlg = BatchComplete;
				Invoke(dlg);
			}
			else
			{
				// Enable the GUI
				pb_Progress.Visible = false;
				b_Printer.Enabled = true;
				b_Export.Enabled = true;
				b_Message.Enabled = true;
				b_Print.Enabled = true;
				dt_Period.Enabled = true;
				rb_OneWeek.Enabled = true;
				rb_TwoWeeksCombined.Enabled = true;
				rb_TwoWeeksSeperate.Enabled = true;
				c_AlwaysPrint.Enabled = true;
				c_OnScreen.Enabled = true;
				c_SendEmail.Enabled = true;
				c_ShowContactInfo.Enabled = true;
				c_UseDuplexer.Enabled = true;
				b_Cancel.Text = "Cancel";

				// Successful if not cancelled
				if (!mBatchThread.Cancel) 
				{
					DialogResult = DialogResult.OK;
					Close();
				}
				mBatchThread = null;
			}
		}

		/// <summary>
		/// Prints the employees in the list
		/// </summary>
		private void DoPrintEmployees()
		{
			// dtTo is an exclusive end: a Sunday–Saturday selection gives the following Sunday.
			// dtMiddle (start + 7) splits two weeks into [start, middle) and [middle, end).
			DateTime dtFrom = dt_Period.SelectionStart;
			DateTime dtTo = dt_Period.SelectionEnd.AddDays(1);
			DateTime dtMiddle = dtFrom.AddDays(7); //only used when printing separately
			StepProgressDelegate dlgStepProgress = new StepProgressDelegate(StepProgress);

			foreach(PrimaryKey empKey in mOwnerKeys)
			{
				//interrupt if cancelled
				if (mBatchThread.Cancel)
					break;

				try
				{
					if(rb_OneWeek.Checked || rb_TwoWeeksCombined.Checked)
						Employee.PrintSchedule(mConnMgr, empKey, dtFrom, dtTo, mComment, mExportTo, mPrinter, Options, t_From.Text);
					else if(rb_TwoWeeksSeperate.Checked)
					{
						Employee.PrintSchedule(mConnMgr, empKey, dtFrom, dtMiddle, mComment, mExportTo, mPrinter, Options, t_From.Text);
						Employee.PrintSchedule(mConnMgr, empKey, dtMiddle, dtTo, mComment, mExportTo, mPrinter, Options, t_From.Text);
					}
					else if(rb_Other.Checked)
					{
						// Other spans t_Weeks whole weeks: 3 gives start + 21 days. Text that is
						// not a number makes int.Parse throw; the catch below reports it for each
						// employee in turn.
						dtTo = dtFrom.AddDays(7 * int.Parse(t_Weeks.Text));
						Employee.PrintSchedule(mConnMgr, empKey, dtFrom, dtTo, mComment, mExportTo, mPrinter, Options, t_From.Text);
					}
				}
				catch(Exception ex)
				{
					// Show the error, don't cancel
					MessageBox.Show(this, SchedulingLocalization.s_SchPrintErr + " " + empKey.Index + ".\r\n\r\n" + ex.Message, SchedulingLocalization.s_Error); 
				}

				// Thread safe method of stepping the progress bar
				Invoke(dlgStepProgress);
			}

			// Runs whether the loop finished or broke on cancel.
			BatchComplete();
		}

		/// <summary>
		/// Same date arithmetic as DoPrintEmployees, but on the UI thread with no catch, so an
		/// error reaches b_Print_Click.
		/// </summary>
		private void PrintEmployee(PrimaryKey inEmployeeKey)
		{
			DateTime dtFrom = dt_Period.SelectionStart;
			DateTime dtTo = dt_Period.SelectionEnd.AddDays(1);

			if(rb_OneWeek.Checked || rb_TwoWeeksCombined.Checked)
				Employee.PrintSchedule(mConnMgr, inEmployeeKey, dtFrom, dtTo, mComment, mExportTo, mPrinter, Options, t_From.Text);
			else if(rb_TwoWeeksSeperate.Checked)
			{
				DateTime dtMiddle = dtFrom.AddDays(7);
				Employee.PrintSchedule(mConnMgr, inEmployeeKey, dtFrom, dtMiddle, mComment, mExportTo, mPrinter, Options, t_From.Text);
				Employee.PrintSchedule(mConnMgr, inEmployeeKey, dtMiddle, dtTo, mComment, mExportTo, mPrinter, Options, t_From.Text);
			}
			else if(rb_Other.Checked)
			{
				dtTo = dtFrom.AddDays(7 * int.Parse(t_Weeks.Text));
				Employee.PrintSchedule(mConnMgr, inEmployeeKey, dtFrom, dtTo, mComment, mExportTo, mPrinter, Options, t_From.Text);
			}
		}

		private void PrintDivision(PrimaryKey inKey)
		{
		}

		private void PrintClient(PrimaryKey inKey)
		{
		}

		private void PrintContract(PrimaryKey inKey)
		{
		}

		/// <summary>
		/// Cancel keeps the previous comment. OK replaces it and shows it in l_Message.
		/// </summary>
		private void b_Message_Click(object sender, System.EventArgs e)
		{
			GetComment comment = new GetComment(GetComment.EButtonStyle.eOKCancel, SchedulingLocalization.s_SchMessageTitle, SchedulingLocalization.s_SchMessage, mComment, null);
			if(comment.ShowDialog(this) == DialogResult.Cancel)
				return;
			mComment = comment.Comment;
			l_Message.Text = mComment;
		}

		/// <summary>
		/// Cancel keeps the earlier path. Nothing here resets mExportTo to null, so export stays on
		/// once chosen.
		/// </summary>
		private void b_Export_Click(object sender, System.EventArgs e)
		{
			if(fb_ExportTo.ShowDialog(this) == DialogResult.Cancel)
				return;
			mExportTo = fb_ExportTo.SelectedPath;
			l_Path.Text = mExportTo;
		}

		/// <summary>
		/// The sender address is editable only while e-mailing is checked.
		/// </summary>
		private void c_SendEmail_CheckedChanged(object sender, System.EventArgs e)
		{
			t_From.Enabled = c_SendEmail.Checked;
		}

		/// <summary>
		/// Calls cancel on an ongoing batch.  Otherwise, it cancels the form.
		/// </summary>
		/// <param name="sender">X.Object.Sender command</param>
		/// <param name="e">X.Event.Command arguments</param>
		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			if (mBatchThread != null) 
			{
				mBatchThread.Cancel = true;
				return;
			}

			DialogResult = DialogResult.Cancel;
			Close();
		}
		/// <summary>
		/// The weeks box is editable only in Other mode, the only mode that parses it.
		/// </summary>
		private void rb_Other_CheckedChanged(object sender, EventArgs e)
		{
			t_Weeks.Enabled = rb_Other.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. Defaults are two weeks combined, with contact info, duplexer and
		/// always-print checked. ControlBox is off, so the Cancel/Stop button is the only way to
		/// close, and Enter triggers Print.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintSchedules));
			this.label1 = new System.Windows.Forms.Label();
			this.l_Who = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.dt_Period = new System.Windows.Forms.MonthCalendar();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.t_Weeks = new System.Windows.Forms.TextBox();
			this.rb_Other = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.c_OnScreen = new System.Windows.Forms.CheckBox();
			this.t_From = new System.Windows.Forms.TextBox();
			this.c_SendEmail = new System.Windows.Forms.CheckBox();
			this.c_ShowContactInfo = new System.Windows.Forms.CheckBox();
			this.c_UseDuplexer = new System.Windows.Forms.CheckBox();
			this.c_AlwaysPrint = new System.Windows.Forms.CheckBox();
			this.rb_TwoWeeksSeperate = new System.Windows.Forms.RadioButton();
			this.rb_TwoWeeksCombined = new System.Windows.Forms.RadioButton();
			this.rb_OneWeek = new System.Windows.Forms.RadioButton();
			this.b_Printer = new System.Windows.Forms.Button();
			this.l_CurPrinter = new System.Windows.Forms.Label();
			this.b_Print = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Message = new System.Windows.Forms.Button();
			this.b_Export = new System.Windows.Forms.Button();
			this.fb_ExportTo = new System.Windows.Forms.FolderBrowserDialog();
			this.l_Message = new System.Windows.Forms.Label();
			this.l_Path = new System.Windows.Forms.Label();
			this.pb_Progress = new System.Windows.Forms.ProgressBar();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// l_Who
			// 
			resources.ApplyResources(this.l_Who, "l_Who");
			this.l_Who.Name = "l_Who";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// dt_Period
			// 
			resources.ApplyResources(this.dt_Period, "dt_Period");
			this.dt_Period.Name = "dt_Period";
			this.dt_Period.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.monthCalendar1_DateSelected);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.t_Weeks);
			this.groupBox1.Controls.Add(this.rb_Other);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.c_OnScreen);
			this.groupBox1.Controls.Add(this.t_From);
			this.groupBox1.Controls.Add(this.c_SendEmail);
			this.groupBox1.Controls.Add(this.c_ShowContactInfo);
			this.groupBox1.Controls.Add(this.c_UseDuplexer);
			this.groupBox1.Controls.Add(this.c_AlwaysPrint);
			this.groupBox1.Controls.Add(this.rb_TwoWeeksSeperate);
			this.groupBox1.Controls.Add(this.rb_TwoWeeksCombined);
			this.groupBox1.Controls.Add(this.rb_OneWeek);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// t_Weeks
			// 
			resources.ApplyResources(this.t_Weeks, "t_Weeks");
			this.t_Weeks.Name = "t_Weeks";
			// 
			// rb_Other
			// 
			resources.ApplyResources(this.rb_Other, "rb_Other");
			this.rb_Other.Name = "rb_Other";
			this.rb_Other.UseVisualStyleBackColor = true;
			this.rb_Other.CheckedChanged += new System.EventHandler(this.rb_Other_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// c_OnScreen
			// 
			resources.ApplyResources(this.c_OnScreen, "c_OnScreen");
			this.c_OnScreen.Name = "c_OnScreen";
			this.c_OnScreen.UseVisualStyleBackColor = true;
			// 
			// t_From
			// 
			resources.ApplyResources(this.t_From, "t_From");
			this.t_From.Name = "t_From";
			// 
			// c_SendEmail
			// 
			resources.ApplyResources(this.c_SendEmail, "c_SendEmail");
			this.c_SendEmail.Name = "c_SendEmail";
			this.c_SendEmail.UseVisualStyleBackColor = true;
			this.c_SendEmail.CheckedChanged += new System.EventHandler(this.c_SendEmail_CheckedChanged);
			// 
			// c_ShowContactInfo
			// 
			resources.ApplyResources(this.c_ShowContactInfo, "c_ShowContactInfo");
			this.c_ShowContactInfo.Checked = true;
			this.c_ShowContactInfo.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_ShowContactInfo.Name = "c_ShowContactInfo";
			this.c_ShowContactInfo.UseVisualStyleBackColor = true;
			// 
			// c_UseDuplexer
			// 
			resources.ApplyResources(this.c_UseDuplexer, "c_UseDuplexer");
			this.c_UseDuplexer.Checked = true;
			this.c_UseDuplexer.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_UseDuplexer.Name = "c_UseDuplexer";
			this.c_UseDuplexer.UseVisualStyleBackColor = true;
			// 
			// c_AlwaysPrint
			// 
			resources.ApplyResources(this.c_AlwaysPrint, "c_AlwaysPrint");
			this.c_AlwaysPrint.Checked = true;
			this.c_AlwaysPrint.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_AlwaysPrint.Name = "c_AlwaysPrint";
			this.c_AlwaysPrint.UseVisualStyleBackColor = true;
			// 
			// rb_TwoWeeksSeperate
			// 
			resources.ApplyResources(this.rb_TwoWeeksSeperate, "rb_TwoWeeksSeperate");
			this.rb_TwoWeeksSeperate.Name = "rb_TwoWeeksSeperate";
			this.rb_TwoWeeksSeperate.UseVisualStyleBackColor = true;
			this.rb_TwoWeeksSeperate.CheckedChanged += new System.EventHandler(this.rb_TwoWeeksSeperate_CheckedChanged);
			// 
			// rb_TwoWeeksCombined
			// 
			resources.ApplyResources(this.rb_TwoWeeksCombined, "rb_TwoWeeksCombined");
			this.rb_TwoWeeksCombined.Checked = true;
			this.rb_TwoWeeksCombined.Name = "rb_TwoWeeksCombined";
			this.rb_TwoWeeksCombined.TabStop = true;
			this.rb_TwoWeeksCombined.UseVisualStyleBackColor = true;
			this.rb_TwoWeeksCombined.CheckedChanged += new System.EventHandler(this.rb_TwoWeeksCombined_CheckedChanged);
			// 
			// rb_OneWeek
			// 
			resources.ApplyResources(this.rb_OneWeek, "rb_OneWeek");
			this.rb_OneWeek.Name = "rb_OneWeek";
			this.rb_OneWeek.UseVisualStyleBackColor = true;
			this.rb_OneWeek.CheckedChanged += new System.EventHandler(this.rb_OneWeek_CheckedChanged);
			// 
			// b_Printer
			// 
			resources.ApplyResources(this.b_Printer, "b_Printer");
			this.b_Printer.Name = "b_Printer";
			this.b_Printer.UseVisualStyleBackColor = true;
			this.b_Printer.Click += new System.EventHandler(this.b_Printer_Click);
			// 
			// l_CurPrinter
			// 
			resources.ApplyResources(this.l_CurPrinter, "l_CurPrinter");
			this.l_CurPrinter.Name = "l_CurPrinter";
			// 
			// b_Print
			// 
			resources.ApplyResources(this.b_Print, "b_Print");
			this.b_Print.Name = "b_Print";
			this.b_Print.UseVisualStyleBackColor = true;
			this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// b_Message
			// 
			resources.ApplyResources(this.b_Message, "b_Message");
			this.b_Message.Name = "b_Message";
			this.b_Message.UseVisualStyleBackColor = true;
			this.b_Message.Click += new System.EventHandler(this.b_Message_Click);
			// 
			// b_Export
			// 
			resources.ApplyResources(this.b_Export, "b_Export");
			this.b_Export.Name = "b_Export";
			this.b_Export.UseVisualStyleBackColor = true;
			this.b_Export.Click += new System.EventHandler(this.b_Export_Click);
			// 
			// fb_ExportTo
			// 
			resources.ApplyResources(this.fb_ExportTo, "fb_ExportTo");
			// 
			// l_Message
			// 
			resources.ApplyResources(this.l_Message, "l_Message");
			this.l_Message.AutoEllipsis = true;
			this.l_Message.Name = "l_Message";
			this.l_Message.UseMnemonic = false;
			// 
			// l_Path
			// 
			resources.ApplyResources(this.l_Path, "l_Path");
			this.l_Path.AutoEllipsis = true;
			this.l_Path.Name = "l_Path";
			this.l_Path.UseMnemonic = false;
			// 
			// pb_Progress
			// 
			resources.ApplyResources(this.pb_Progress, "pb_Progress");
			this.pb_Progress.Name = "pb_Progress";
			this.pb_Progress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			// 
			// PrintSchedules
			// 
			this.AcceptButton = this.b_Print;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.pb_Progress);
			this.Controls.Add(this.l_CurPrinter);
			this.Controls.Add(this.b_Printer);
			this.Controls.Add(this.l_Path);
			this.Controls.Add(this.l_Message);
			this.Controls.Add(this.b_Export);
			this.Controls.Add(this.b_Message);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Print);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.dt_Period);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.l_Who);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "PrintSchedules";
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
