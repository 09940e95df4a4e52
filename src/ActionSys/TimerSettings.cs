/*
 * Edits the single timer schedule stored in actions_timers for one trigger, shown as a fixed modal
 * dialog. The constructor builds the controls, groups the weekday, month and day-of-month
 * checkboxes into indexed arrays, and then either loads the trigger's existing row or fills in
 * defaults for a new one. On save, the checkbox arrays are packed into integer bitmasks, and the
 * row is written as an UPDATE when a timer key was loaded or as an INSERT otherwise. The form then
 * closes with OK. The arrays must exist before loading, because the loaded masks are applied
 * through them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace HQ.ActionSys
{
	public class TimerSettings : Form
	{
		/// <summary>
		/// Passed to every Query and NonQuery this form runs.
		/// </summary>
		private ConnMgr mConnMgr;
		private PrimaryKey mTriggerKey;
		/// <summary>
		/// Stays null until LoadData finds an existing row, and that null/non-null state alone
		/// chooses INSERT or UPDATE on save.
		/// </summary>
		private PrimaryKey mTimerKey;
		/// <summary>
		/// Full date and time of the next firing, rebuilt from the two next-fire pickers on save.
		/// </summary>
		private DateTime? mNextFireTime;
		/// <summary>
		/// Index i corresponds to bit i of the DOW mask, with Sunday at index 0, so DOW = 5 means
		/// Sunday and Tuesday.
		/// </summary>
		private System.Windows.Forms.CheckBox[] mDaysOfWeeks;
		private System.Windows.Forms.CheckBox[] mMonths;
		/// <summary>
		/// Index 0 is the last-day-of-month box and indexes 1 to 31 are the day numbers, so each
		/// bit position equals its day number.
		/// </summary>
		private System.Windows.Forms.CheckBox[] mDaysOfMonths;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox c_Sun;
		private System.Windows.Forms.CheckBox c_Sat;
		private System.Windows.Forms.CheckBox c_Fri;
		private System.Windows.Forms.CheckBox c_Thu;
		private System.Windows.Forms.CheckBox c_Wed;
		private System.Windows.Forms.CheckBox c_Tue;
		private System.Windows.Forms.CheckBox c_Mon;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox c_Dec;
		private System.Windows.Forms.CheckBox c_Nov;
		private System.Windows.Forms.CheckBox c_Oct;
		private System.Windows.Forms.CheckBox c_Sep;
		private System.Windows.Forms.CheckBox c_Aug;
		private System.Windows.Forms.CheckBox c_Jul;
		private System.Windows.Forms.CheckBox c_Jun;
		private System.Windows.Forms.CheckBox c_May;
		private System.Windows.Forms.CheckBox c_Apr;
		private System.Windows.Forms.CheckBox c_Mar;
		private System.Windows.Forms.CheckBox c_Feb;
		private System.Windows.Forms.CheckBox c_Jan;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.DateTimePicker dt_EndTime;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_RptDaily;
		private System.Windows.Forms.NumericUpDown n_RptDaily;
		private System.Windows.Forms.DateTimePicker dt_StartTime;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox c_LastDayOfMonth;
		private System.Windows.Forms.CheckBox c_31;
		private System.Windows.Forms.CheckBox c_30;
		private System.Windows.Forms.CheckBox c_29;
		private System.Windows.Forms.CheckBox c_28;
		private System.Windows.Forms.CheckBox c_27;
		private System.Windows.Forms.CheckBox c_26;
		private System.Windows.Forms.CheckBox c_25;
		private System.Windows.Forms.CheckBox c_24;
		private System.Windows.Forms.CheckBox c_23;
		private System.Windows.Forms.CheckBox c_22;
		private System.Windows.Forms.CheckBox c_21;
		private System.Windows.Forms.CheckBox c_20;
		private System.Windows.Forms.CheckBox c_19;
		private System.Windows.Forms.CheckBox c_18;
		private System.Windows.Forms.CheckBox c_17;
		private System.Windows.Forms.CheckBox c_16;
		private System.Windows.Forms.CheckBox c_15;
		private System.Windows.Forms.CheckBox c_14;
		private System.Windows.Forms.CheckBox c_13;
		private System.Windows.Forms.CheckBox c_12;
		private System.Windows.Forms.CheckBox c_11;
		private System.Windows.Forms.CheckBox c_10;
		private System.Windows.Forms.CheckBox c_9;
		private System.Windows.Forms.CheckBox c_8;
		private System.Windows.Forms.CheckBox c_7;
		private System.Windows.Forms.CheckBox c_6;
		private System.Windows.Forms.CheckBox c_5;
		private System.Windows.Forms.CheckBox c_4;
		private System.Windows.Forms.CheckBox c_3;
		private System.Windows.Forms.CheckBox c_2;
		private System.Windows.Forms.CheckBox c_1;
		private System.Windows.Forms.ComboBox cb_RptWeekly;
		private System.Windows.Forms.NumericUpDown n_RptWeekly;
		private System.Windows.Forms.CheckBox c_RptWeekly;
		private System.Windows.Forms.MonthCalendar dt_StartDate;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.CheckBox c_RptDaily;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.DateTimePicker dt_NextFireDate;
		private System.Windows.Forms.DateTimePicker dt_NextFireTime;

		public TimerSettings(
			ConnMgr inConnMgr,
			PrimaryKey inTriggerKey)
		{
			// The controls must exist before SetupUIMaps copies them into the arrays, and the
			// arrays must exist before LoadData sets boxes through them.
			InitializeComponent();
			mConnMgr = inConnMgr;
			mTriggerKey = inTriggerKey;
			SetupUIMaps();
			LoadData();
		}

		private void SetupUIMaps()
		{
			mDaysOfWeeks = new CheckBox[7];
			mDaysOfWeeks[0] = c_Sun;
			mDaysOfWeeks[1] = c_Mon;
			mDaysOfWeeks[2] = c_Tue;
			mDaysOfWeeks[3] = c_Wed;
			mDaysOfWeeks[4] = c_Thu;
			mDaysOfWeeks[5] = c_Fri;
			mDaysOfWeeks[6] = c_Sat;
			mMonths = new CheckBox[12];
			mMonths[0] = c_Jan;
			mMonths[1] = c_Feb;
			mMonths[2] = c_Mar;
			mMonths[3] = c_Apr;
			mMonths[4] = c_May;
			mMonths[5] = c_Jun;
			mMonths[6] = c_Jul;
			mMonths[7] = c_Aug;
			mMonths[8] = c_Sep;
			mMonths[9] = c_Oct;
			mMonths[10] = c_Nov;
			mMonths[11] = c_Dec;
			mDaysOfMonths = new CheckBox[32];
			mDaysOfMonths[0] = c_LastDayOfMonth;
			mDaysOfMonths[1] = c_1;
			mDaysOfMonths[2] = c_2;
			mDaysOfMonths[3] = c_3;
			mDaysOfMonths[4] = c_4;
			mDaysOfMonths[5] = c_5;
			mDaysOfMonths[6] = c_6;
			mDaysOfMonths[7] = c_7;
			mDaysOfMonths[8] = c_8;
			mDaysOfMonths[9] = c_9;
			mDaysOfMonths[10] = c_10;
			mDaysOfMonths[11] = c_11;
			mDaysOfMonths[12] = c_12;
			mDaysOfMonths[13] = c_13;
			mDaysOfMonths[14] = c_14;
			mDaysOfMonths[15] = c_15;
			mDaysOfMonths[16] = c_16;
			mDaysOfMonths[17] = c_17;
			mDaysOfMonths[18] = c_18;
			mDaysOfMonths[19] = c_19;
			mDaysOfMonths[20] = c_20;
			mDaysOfMonths[21] = c_21;
			mDaysOfMonths[22] = c_22;
			mDaysOfMonths[23] = c_23;
			mDaysOfMonths[24] = c_24;
			mDaysOfMonths[25] = c_25;
			mDaysOfMonths[26] = c_26;
			mDaysOfMonths[27] = c_27;
			mDaysOfMonths[28] = c_28;
			mDaysOfMonths[29] = c_29;
			mDaysOfMonths[30] = c_30;
			mDaysOfMonths[31] = c_31;
		}

		/// <summary>
		/// Only the first matching row is used; with no rows the form switches to new-timer
		/// defaults and mTimerKey stays null.
		/// </summary>
		private void LoadData()
		{
			string sql = "SELECT * FROM actions_timers WHERE FK_Triggers=@FK_Triggers";
			Query query = new Query(mConnMgr, sql, "actions_timers", false);
			query.AddInputParameter("@FK_Triggers", mTriggerKey);
			DataTable table = query.Run();
			query.Close();

			if (table.Rows.Count == 0)
			{
				PrepareForNew();
				return;
			}

			DataRow row = table.Rows[0];

			mTimerKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
			dt_StartDate.SelectionStart = (DateTime)row["StartDate"];
			dt_StartDate.SelectionEnd = dt_StartDate.SelectionStart;
			// The stored TimeSpan is added to today's date so the time-only picker gets a full
			// DateTime; save reads back only its TimeOfDay.
			dt_StartTime.Value = DateTime.Today.Add((TimeSpan)row["TOD_Start"]);
			mNextFireTime = (DateTime)row["NextFireTime"];
			dt_NextFireDate.Value = mNextFireTime.Value.Date;
			dt_NextFireTime.Value = mNextFireTime.Value;
			dt_EndTime.Value = DateTime.Today.Add((TimeSpan)row["TOD_End"]);
			c_RptDaily.Checked = Query.ExtractBool(row, "RptDaily", false);
			n_RptDaily.Value = (int)row["RptDailyCount"];
			// The stored byte is used directly as the combo index, so it must be within the
			// combo's item count.
			cb_RptDaily.SelectedIndex = (byte)row["RptDailyOp"];
			c_RptWeekly.Checked = Query.ExtractBool(row, "RptWeekly", false);
			n_RptWeekly.Value = (int)row["RptWeeklyCount"];
			cb_RptWeekly.SelectedIndex = (byte)row["RptWeeklyOp"];
			{
				int DOW = (int)row["DOW"];
				for (int i = 0; i < 7; i++)
				{
					// Boxes are only ever set to checked here, relying on the freshly built form
					// starting with all of them unchecked. For example, DOW = 5 (binary 101)
					// checks c_Sun and c_Tue.
					if ((DOW & (1 << i)) != 0)
					{ mDaysOfWeeks[i].Checked = true; }
				}
			}
			{
				int Months = (int)row["Months"];
				for (int i = 0; i < 12; i++)
				{
					if ((Months & (1 << i)) != 0)
					{ mMonths[i].Checked = true; }
				}
			}
			{
				// Bit 31 (day 31) is the sign bit of int, so a mask that includes day 31 is
				// negative. DOM = 3 checks the last-day box and day 1.
				int DOM = (int)row["DOM"];
				for (int i = 0; i < 32; i++)
				{
					if ((DOM & (1 << i)) != 0)
					{ mDaysOfMonths[i].Checked = true; }
				}
			}
		}

		/// <summary>
		/// A new timer starts tomorrow, and its first firing is tomorrow at the start-time picker's
		/// time of day.
		/// </summary>
		private void PrepareForNew()
		{
			dt_StartDate.SelectionStart = DateTime.Today.AddDays(1);
			cb_RptDaily.SelectedIndex = 0;
			cb_RptWeekly.SelectedIndex = 0;
			dt_NextFireDate.Value = dt_StartDate.SelectionStart.Date;
			// The date picker's value at midnight plus the start time's TimeOfDay gives the full
			// next-fire DateTime.
			dt_NextFireTime.Value = dt_NextFireDate.Value.Add(dt_StartTime.Value.TimeOfDay);
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			TimeSpan StartTime = dt_StartTime.Value.TimeOfDay;
			TimeSpan EndTime = dt_EndTime.Value.TimeOfDay;
			DateTime StartDate = dt_StartDate.SelectionStart.Date;
			// The date comes from one picker and the time from the other, so 14:30 in the time
			// picker fires at 14:30 on the chosen day, whatever date the time picker itself holds.
			mNextFireTime = dt_NextFireDate.Value.Date.Add(dt_NextFireTime.Value.TimeOfDay);
			// This is the inverse of the unpacking in LoadData: each checked box at index i sets
			// bit i.
			int DOW = 0;
			for (int i = 0; i < 7; i++)
			{
				if (mDaysOfWeeks[i].Checked)
				{ DOW |= (1 << i); }
			}
			int Months = 0;
			for (int i = 0; i < 12; i++)
			{
				if (mMonths[i].Checked)
				{ Months |= (1 << i); }
			}
			int DOM = 0;
			for (int i = 0; i < 32; i++)
			{
				if (mDaysOfMonths[i].Checked)
				{ DOM |= (1 << i); }
			}

			// Only the UPDATE path appends the key's WHERE clause and binds its parameters, so an
			// INSERT never references mTimerKey.
			string sql = (mTimerKey != null) ? "UPDATE " : "INSERT ";
			sql += " actions_timers SET FK_Triggers=@FK_Triggers, StartDate=@StartDate, NextFireTime=@NextFireTime,TOD_Start=@TOD_Start, TOD_End=@TOD_End,RptDaily=@RptDaily, RptDailyCount=@RptDailyCount, RptDailyOp=@RptDailyOp,RptWeekly=@RptWeekly, RptWeeklyCount=@RptWeeklyCount, RptWeeklyOp=@RptWeeklyOp,DOW=@DOW, Months=@Months, DOM=@DOM";
			if (mTimerKey != null) { sql += " WHERE " + PrimaryKey.WhereClause; }
			NonQuery query = new NonQuery(mConnMgr, sql);
			if (mTimerKey != null) { mTimerKey.AddWhereParms(query); }
			query.AddInputParameter("@FK_Triggers", mTriggerKey);
			query.AddInputParameter("@StartDate", StartDate);
			query.AddInputParameter("@NextFireTime", mNextFireTime.Value);
			query.AddInputParameter("@TOD_Start", StartTime);
			query.AddInputParameter("@TOD_End", EndTime);
			query.AddInputParameter("@RptDaily", c_RptDaily.Checked);
			// NumericUpDown.Value is a decimal and is passed as-is.
			query.AddInputParameter("@RptDailyCount", n_RptDaily.Value);
			// The selected index is stored as the operation code, mirroring how LoadData restores
			// it.
			query.AddInputParameter("@RptDailyOp", cb_RptDaily.SelectedIndex);
			query.AddInputParameter("@RptWeekly", c_RptWeekly.Checked);
			query.AddInputParameter("@RptWeeklyCount", n_RptWeekly.Value);
			query.AddInputParameter("@RptWeeklyOp", cb_RptWeekly.SelectedIndex);
			query.AddInputParameter("@DOW", DOW);
			query.AddInputParameter("@Months", Months);
			query.AddInputParameter("@DOM", DOM);
			query.Run();
			query.Close();
			// Setting DialogResult to OK lets the caller see that the row was written; the Cancel
			// button returns Cancel without touching the database.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// This handler runs when the calendar selection changes. If the new start date is today or
		/// later, the next-fire pickers are reset to that date and the start time. A date in the
		/// past leaves the next fire unchanged.
		/// </summary>
		private void dt_StartDate_DateChanged(
			object sender,
			DateRangeEventArgs e)
		{
			if (dt_StartDate.SelectionStart >= DateTime.Today)
			{
				dt_NextFireDate.Value = dt_StartDate.SelectionStart;
				// This assigns the start picker's whole DateTime, but only its TimeOfDay is read
				// on save, so its date part has no effect.
				dt_NextFireTime.Value = dt_StartTime.Value;
			}
		}

		/// <summary>
		/// Index 0 caps the daily count at 59 and index 1 caps it at 24; any other index keeps the
		/// current maximum (60 from the designer). This also fires when LoadData or PrepareForNew
		/// set the index in code.
		/// </summary>
		private void cb_RptDaily_SelectedIndexChanged(
			object sender,
			EventArgs e)
		{
			switch (cb_RptDaily.SelectedIndex)
			{
				case 0:
					n_RptDaily.Maximum = 59;
					break;

				case 1:
					n_RptDaily.Maximum = 24;
					break;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// InitializeComponent never assigns components, so it stays null and only the base
			// disposal runs.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimerSettings));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.c_Sun = new System.Windows.Forms.CheckBox();
			this.c_Sat = new System.Windows.Forms.CheckBox();
			this.c_Fri = new System.Windows.Forms.CheckBox();
			this.c_Thu = new System.Windows.Forms.CheckBox();
			this.c_Wed = new System.Windows.Forms.CheckBox();
			this.c_Tue = new System.Windows.Forms.CheckBox();
			this.c_Mon = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.c_Dec = new System.Windows.Forms.CheckBox();
			this.c_Nov = new System.Windows.Forms.CheckBox();
			this.c_Oct = new System.Windows.Forms.CheckBox();
			this.c_Sep = new System.Windows.Forms.CheckBox();
			this.c_Aug = new System.Windows.Forms.CheckBox();
			this.c_Jul = new System.Windows.Forms.CheckBox();
			this.c_Jun = new System.Windows.Forms.CheckBox();
			this.c_May = new System.Windows.Forms.CheckBox();
			this.c_Apr = new System.Windows.Forms.CheckBox();
			this.c_Mar = new System.Windows.Forms.CheckBox();
			this.c_Feb = new System.Windows.Forms.CheckBox();
			this.c_Jan = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cb_RptWeekly = new System.Windows.Forms.ComboBox();
			this.dt_EndTime = new System.Windows.Forms.DateTimePicker();
			this.n_RptWeekly = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_RptDaily = new System.Windows.Forms.ComboBox();
			this.n_RptDaily = new System.Windows.Forms.NumericUpDown();
			this.dt_StartTime = new System.Windows.Forms.DateTimePicker();
			this.c_RptWeekly = new System.Windows.Forms.CheckBox();
			this.c_RptDaily = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.c_LastDayOfMonth = new System.Windows.Forms.CheckBox();
			this.c_31 = new System.Windows.Forms.CheckBox();
			this.c_30 = new System.Windows.Forms.CheckBox();
			this.c_29 = new System.Windows.Forms.CheckBox();
			this.c_28 = new System.Windows.Forms.CheckBox();
			this.c_27 = new System.Windows.Forms.CheckBox();
			this.c_26 = new System.Windows.Forms.CheckBox();
			this.c_25 = new System.Windows.Forms.CheckBox();
			this.c_24 = new System.Windows.Forms.CheckBox();
			this.c_23 = new System.Windows.Forms.CheckBox();
			this.c_22 = new System.Windows.Forms.CheckBox();
			this.c_21 = new System.Windows.Forms.CheckBox();
			this.c_20 = new System.Windows.Forms.CheckBox();
			this.c_19 = new System.Windows.Forms.CheckBox();
			this.c_18 = new System.Windows.Forms.CheckBox();
			this.c_17 = new System.Windows.Forms.CheckBox();
			this.c_16 = new System.Windows.Forms.CheckBox();
			this.c_15 = new System.Windows.Forms.CheckBox();
			this.c_14 = new System.Windows.Forms.CheckBox();
			this.c_13 = new System.Windows.Forms.CheckBox();
			this.c_12 = new System.Windows.Forms.CheckBox();
			this.c_11 = new System.Windows.Forms.CheckBox();
			this.c_10 = new System.Windows.Forms.CheckBox();
			this.c_9 = new System.Windows.Forms.CheckBox();
			this.c_8 = new System.Windows.Forms.CheckBox();
			this.c_7 = new System.Windows.Forms.CheckBox();
			this.c_6 = new System.Windows.Forms.CheckBox();
			this.c_5 = new System.Windows.Forms.CheckBox();
			this.c_4 = new System.Windows.Forms.CheckBox();
			this.c_3 = new System.Windows.Forms.CheckBox();
			this.c_2 = new System.Windows.Forms.CheckBox();
			this.c_1 = new System.Windows.Forms.CheckBox();
			this.dt_StartDate = new System.Windows.Forms.MonthCalendar();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.dt_NextFireDate = new System.Windows.Forms.DateTimePicker();
			this.dt_NextFireTime = new System.Windows.Forms.DateTimePicker();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.n_RptWeekly)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.n_RptDaily)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.c_Sun);
			this.groupBox1.Controls.Add(this.c_Sat);
			this.groupBox1.Controls.Add(this.c_Fri);
			this.groupBox1.Controls.Add(this.c_Thu);
			this.groupBox1.Controls.Add(this.c_Wed);
			this.groupBox1.Controls.Add(this.c_Tue);
			this.groupBox1.Controls.Add(this.c_Mon);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// c_Sun
			// 
			resources.ApplyResources(this.c_Sun, "c_Sun");
			this.c_Sun.Name = "c_Sun";
			this.c_Sun.UseVisualStyleBackColor = true;
			// 
			// c_Sat
			// 
			resources.ApplyResources(this.c_Sat, "c_Sat");
			this.c_Sat.Name = "c_Sat";
			this.c_Sat.UseVisualStyleBackColor = true;
			// 
			// c_Fri
			// 
			resources.ApplyResources(this.c_Fri, "c_Fri");
			this.c_Fri.Name = "c_Fri";
			this.c_Fri.UseVisualStyleBackColor = true;
			// 
			// c_Thu
			// 
			resources.ApplyResources(this.c_Thu, "c_Thu");
			this.c_Thu.Name = "c_Thu";
			this.c_Thu.UseVisualStyleBackColor = true;
			// 
			// c_Wed
			// 
			resources.ApplyResources(this.c_Wed, "c_Wed");
			this.c_Wed.Name = "c_Wed";
			this.c_Wed.UseVisualStyleBackColor = true;
			// 
			// c_Tue
			// 
			resources.ApplyResources(this.c_Tue, "c_Tue");
			this.c_Tue.Name = "c_Tue";
			this.c_Tue.UseVisualStyleBackColor = true;
			// 
			// c_Mon
			// 
			resources.ApplyResources(this.c_Mon, "c_Mon");
			this.c_Mon.Name = "c_Mon";
			this.c_Mon.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.c_Dec);
			this.groupBox2.Controls.Add(this.c_Nov);
			this.groupBox2.Controls.Add(this.c_Oct);
			this.groupBox2.Controls.Add(this.c_Sep);
			this.groupBox2.Controls.Add(this.c_Aug);
			this.groupBox2.Controls.Add(this.c_Jul);
			this.groupBox2.Controls.Add(this.c_Jun);
			this.groupBox2.Controls.Add(this.c_May);
			this.groupBox2.Controls.Add(this.c_Apr);
			this.groupBox2.Controls.Add(this.c_Mar);
			this.groupBox2.Controls.Add(this.c_Feb);
			this.groupBox2.Controls.Add(this.c_Jan);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// c_Dec
			// 
			resources.ApplyResources(this.c_Dec, "c_Dec");
			this.c_Dec.Name = "c_Dec";
			this.c_Dec.UseVisualStyleBackColor = true;
			// 
			// c_Nov
			// 
			resources.ApplyResources(this.c_Nov, "c_Nov");
			this.c_Nov.Name = "c_Nov";
			this.c_Nov.UseVisualStyleBackColor = true;
			// 
			// c_Oct
			// 
			resources.ApplyResources(this.c_Oct, "c_Oct");
			this.c_Oct.Name = "c_Oct";
			this.c_Oct.UseVisualStyleBackColor = true;
			// 
			// c_Sep
			// 
			resources.ApplyResources(this.c_Sep, "c_Sep");
			this.c_Sep.Name = "c_Sep";
			this.c_Sep.UseVisualStyleBackColor = true;
			// 
			// c_Aug
			// 
			resources.ApplyResources(this.c_Aug, "c_Aug");
			this.c_Aug.Name = "c_Aug";
			this.c_Aug.UseVisualStyleBackColor = true;
			// 
			// c_Jul
			// 
			resources.ApplyResources(this.c_Jul, "c_Jul");
			this.c_Jul.Name = "c_Jul";
			this.c_Jul.UseVisualStyleBackColor = true;
			// 
			// c_Jun
			// 
			resources.ApplyResources(this.c_Jun, "c_Jun");
			this.c_Jun.Name = "c_Jun";
			this.c_Jun.UseVisualStyleBackColor = true;
			// 
			// c_May
			// 
			resources.ApplyResources(this.c_May, "c_May");
			this.c_May.Name = "c_May";
			this.c_May.UseVisualStyleBackColor = true;
			// 
			// c_Apr
			// 
			resources.ApplyResources(this.c_Apr, "c_Apr");
			this.c_Apr.Name = "c_Apr";
			this.c_Apr.UseVisualStyleBackColor = true;
			// 
			// c_Mar
			// 
			resources.ApplyResources(this.c_Mar, "c_Mar");
			this.c_Mar.Name = "c_Mar";
			this.c_Mar.UseVisualStyleBackColor = true;
			// 
			// c_Feb
			// 
			resources.ApplyResources(this.c_Feb, "c_Feb");
			this.c_Feb.Name = "c_Feb";
			this.c_Feb.UseVisualStyleBackColor = true;
			// 
			// c_Jan
			// 
			resources.ApplyResources(this.c_Jan, "c_Jan");
			this.c_Jan.Name = "c_Jan";
			this.c_Jan.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.cb_RptWeekly);
			this.groupBox3.Controls.Add(this.dt_EndTime);
			this.groupBox3.Controls.Add(this.n_RptWeekly);
			this.groupBox3.Controls.Add(this.label1);
			this.groupBox3.Controls.Add(this.cb_RptDaily);
			this.groupBox3.Controls.Add(this.n_RptDaily);
			this.groupBox3.Controls.Add(this.dt_StartTime);
			this.groupBox3.Controls.Add(this.c_RptWeekly);
			this.groupBox3.Controls.Add(this.c_RptDaily);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// cb_RptWeekly
			// 
			resources.ApplyResources(this.cb_RptWeekly, "cb_RptWeekly");
			this.cb_RptWeekly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_RptWeekly.FormattingEnabled = true;
			this.cb_RptWeekly.Items.AddRange(new object[] {
            resources.GetString("cb_RptWeekly.Items"),
            resources.GetString("cb_RptWeekly.Items1"),
            resources.GetString("cb_RptWeekly.Items2"),
            resources.GetString("cb_RptWeekly.Items3")});
			this.cb_RptWeekly.Name = "cb_RptWeekly";
			// 
			// dt_EndTime
			// 
			resources.ApplyResources(this.dt_EndTime, "dt_EndTime");
			this.dt_EndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dt_EndTime.Name = "dt_EndTime";
			this.dt_EndTime.ShowUpDown = true;
			this.dt_EndTime.Value = new System.DateTime(2010, 12, 17, 8, 0, 0, 0);
			// 
			// n_RptWeekly
			// 
			resources.ApplyResources(this.n_RptWeekly, "n_RptWeekly");
			this.n_RptWeekly.Maximum = new decimal(new int[] {
            52,
            0,
            0,
            0});
			this.n_RptWeekly.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.n_RptWeekly.Name = "n_RptWeekly";
			this.n_RptWeekly.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_RptDaily
			// 
			resources.ApplyResources(this.cb_RptDaily, "cb_RptDaily");
			this.cb_RptDaily.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_RptDaily.FormattingEnabled = true;
			this.cb_RptDaily.Items.AddRange(new object[] {
            resources.GetString("cb_RptDaily.Items"),
            resources.GetString("cb_RptDaily.Items1")});
			this.cb_RptDaily.Name = "cb_RptDaily";
			this.cb_RptDaily.SelectedIndexChanged += new System.EventHandler(this.cb_RptDaily_SelectedIndexChanged);
			// 
			// n_RptDaily
			// 
			resources.ApplyResources(this.n_RptDaily, "n_RptDaily");
			this.n_RptDaily.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
			this.n_RptDaily.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.n_RptDaily.Name = "n_RptDaily";
			this.n_RptDaily.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// dt_StartTime
			// 
			resources.ApplyResources(this.dt_StartTime, "dt_StartTime");
			this.dt_StartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dt_StartTime.Name = "dt_StartTime";
			this.dt_StartTime.ShowUpDown = true;
			this.dt_StartTime.Value = new System.DateTime(2010, 12, 17, 0, 0, 0, 0);
			// 
			// c_RptWeekly
			// 
			resources.ApplyResources(this.c_RptWeekly, "c_RptWeekly");
			this.c_RptWeekly.Name = "c_RptWeekly";
			this.c_RptWeekly.UseVisualStyleBackColor = true;
			// 
			// c_RptDaily
			// 
			resources.ApplyResources(this.c_RptDaily, "c_RptDaily");
			this.c_RptDaily.Name = "c_RptDaily";
			this.c_RptDaily.UseVisualStyleBackColor = true;
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.c_LastDayOfMonth);
			this.groupBox4.Controls.Add(this.c_31);
			this.groupBox4.Controls.Add(this.c_30);
			this.groupBox4.Controls.Add(this.c_29);
			this.groupBox4.Controls.Add(this.c_28);
			this.groupBox4.Controls.Add(this.c_27);
			this.groupBox4.Controls.Add(this.c_26);
			this.groupBox4.Controls.Add(this.c_25);
			this.groupBox4.Controls.Add(this.c_24);
			this.groupBox4.Controls.Add(this.c_23);
			this.groupBox4.Controls.Add(this.c_22);
			this.groupBox4.Controls.Add(this.c_21);
			this.groupBox4.Controls.Add(this.c_20);
			this.groupBox4.Controls.Add(this.c_19);
			this.groupBox4.Controls.Add(this.c_18);
			this.groupBox4.Controls.Add(this.c_17);
			this.groupBox4.Controls.Add(this.c_16);
			this.groupBox4.Controls.Add(this.c_15);
			this.groupBox4.Controls.Add(this.c_14);
			this.groupBox4.Controls.Add(this.c_13);
			this.groupBox4.Controls.Add(this.c_12);
			this.groupBox4.Controls.Add(this.c_11);
			this.groupBox4.Controls.Add(this.c_10);
			this.groupBox4.Controls.Add(this.c_9);
			this.groupBox4.Controls.Add(this.c_8);
			this.groupBox4.Controls.Add(this.c_7);
			this.groupBox4.Controls.Add(this.c_6);
			this.groupBox4.Controls.Add(this.c_5);
			this.groupBox4.Controls.Add(this.c_4);
			this.groupBox4.Controls.Add(this.c_3);
			this.groupBox4.Controls.Add(this.c_2);
			this.groupBox4.Controls.Add(this.c_1);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// c_LastDayOfMonth
			// 
			resources.ApplyResources(this.c_LastDayOfMonth, "c_LastDayOfMonth");
			this.c_LastDayOfMonth.Name = "c_LastDayOfMonth";
			this.c_LastDayOfMonth.UseVisualStyleBackColor = true;
			// 
			// c_31
			// 
			resources.ApplyResources(this.c_31, "c_31");
			this.c_31.Name = "c_31";
			this.c_31.UseVisualStyleBackColor = true;
			// 
			// c_30
			// 
			resources.ApplyResources(this.c_30, "c_30");
			this.c_30.Name = "c_30";
			this.c_30.UseVisualStyleBackColor = true;
			// 
			// c_29
			// 
			resources.ApplyResources(this.c_29, "c_29");
			this.c_29.Name = "c_29";
			this.c_29.UseVisualStyleBackColor = true;
			// 
			// c_28
			// 
			resources.ApplyResources(this.c_28, "c_28");
			this.c_28.Name = "c_28";
			this.c_28.UseVisualStyleBackColor = true;
			// 
			// c_27
			// 
			resources.ApplyResources(this.c_27, "c_27");
			this.c_27.Name = "c_27";
			this.c_27.UseVisualStyleBackColor = true;
			// 
			// c_26
			// 
			resources.ApplyResources(this.c_26, "c_26");
			this.c_26.Name = "c_26";
			this.c_26.UseVisualStyleBackColor = true;
			// 
			// c_25
			// 
			resources.ApplyResources(this.c_25, "c_25");
			this.c_25.Name = "c_25";
			this.c_25.UseVisualStyleBackColor = true;
			// 
			// c_24
			// 
			resources.ApplyResources(this.c_24, "c_24");
			this.c_24.Name = "c_24";
			this.c_24.UseVisualStyleBackColor = true;
			// 
			// c_23
			// 
			resources.ApplyResources(this.c_23, "c_23");
			this.c_23.Name = "c_23";
			this.c_23.UseVisualStyleBackColor = true;
			// 
			// c_22
			// 
			resources.ApplyResources(this.c_22, "c_22");
			this.c_22.Name = "c_22";
			this.c_22.UseVisualStyleBackColor = true;
			// 
			// c_21
			// 
			resources.ApplyResources(this.c_21, "c_21");
			this.c_21.Name = "c_21";
			this.c_21.UseVisualStyleBackColor = true;
			// 
			// c_20
			// 
			resources.ApplyResources(this.c_20, "c_20");
			this.c_20.Name = "c_20";
			this.c_20.UseVisualStyleBackColor = true;
			// 
			// c_19
			// 
			resources.ApplyResources(this.c_19, "c_19");
			this.c_19.Name = "c_19";
			this.c_19.UseVisualStyleBackColor = true;
			// 
			// c_18
			// 
			resources.ApplyResources(this.c_18, "c_18");
			this.c_18.Name = "c_18";
			this.c_18.UseVisualStyleBackColor = true;
			// 
			// c_17
			// 
			resources.ApplyResources(this.c_17, "c_17");
			this.c_17.Name = "c_17";
			this.c_17.UseVisualStyleBackColor = true;
			// 
			// c_16
			// 
			resources.ApplyResources(this.c_16, "c_16");
			this.c_16.Name = "c_16";
			this.c_16.UseVisualStyleBackColor = true;
			// 
			// c_15
			// 
			resources.ApplyResources(this.c_15, "c_15");
			this.c_15.Name = "c_15";
			this.c_15.UseVisualStyleBackColor = true;
			// 
			// c_14
			// 
			resources.ApplyResources(this.c_14, "c_14");
			this.c_14.Name = "c_14";
			this.c_14.UseVisualStyleBackColor = true;
			// 
			// c_13
			// 
			resources.ApplyResources(this.c_13, "c_13");
			this.c_13.Name = "c_13";
			this.c_13.UseVisualStyleBackColor = true;
			// 
			// c_12
			// 
			resources.ApplyResources(this.c_12, "c_12");
			this.c_12.Name = "c_12";
			this.c_12.UseVisualStyleBackColor = true;
			// 
			// c_11
			// 
			resources.ApplyResources(this.c_11, "c_11");
			this.c_11.Name = "c_11";
			this.c_11.UseVisualStyleBackColor = true;
			// 
			// c_10
			// 
			resources.ApplyResources(this.c_10, "c_10");
			this.c_10.Name = "c_10";
			this.c_10.UseVisualStyleBackColor = true;
			// 
			// c_9
			// 
			resources.ApplyResources(this.c_9, "c_9");
			this.c_9.Name = "c_9";
			this.c_9.UseVisualStyleBackColor = true;
			// 
			// c_8
			// 
			resources.ApplyResources(this.c_8, "c_8");
			this.c_8.Name = "c_8";
			this.c_8.UseVisualStyleBackColor = true;
			// 
			// c_7
			// 
			resources.ApplyResources(this.c_7, "c_7");
			this.c_7.Name = "c_7";
			this.c_7.UseVisualStyleBackColor = true;
			// 
			// c_6
			// 
			resources.ApplyResources(this.c_6, "c_6");
			this.c_6.Name = "c_6";
			this.c_6.UseVisualStyleBackColor = true;
			// 
			// c_5
			// 
			resources.ApplyResources(this.c_5, "c_5");
			this.c_5.Name = "c_5";
			this.c_5.UseVisualStyleBackColor = true;
			// 
			// c_4
			// 
			resources.ApplyResources(this.c_4, "c_4");
			this.c_4.Name = "c_4";
			this.c_4.Tag = "";
			this.c_4.UseVisualStyleBackColor = true;
			// 
			// c_3
			// 
			resources.ApplyResources(this.c_3, "c_3");
			this.c_3.Name = "c_3";
			this.c_3.Tag = "";
			this.c_3.UseVisualStyleBackColor = true;
			// 
			// c_2
			// 
			resources.ApplyResources(this.c_2, "c_2");
			this.c_2.Name = "c_2";
			this.c_2.Tag = "";
			this.c_2.UseVisualStyleBackColor = true;
			// 
			// c_1
			// 
			resources.ApplyResources(this.c_1, "c_1");
			this.c_1.Name = "c_1";
			this.c_1.Tag = "";
			this.c_1.UseVisualStyleBackColor = true;
			// 
			// dt_StartDate
			// 
			resources.ApplyResources(this.dt_StartDate, "dt_StartDate");
			this.dt_StartDate.Name = "dt_StartDate";
			this.dt_StartDate.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dt_StartDate_DateChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// dt_NextFireDate
			// 
			resources.ApplyResources(this.dt_NextFireDate, "dt_NextFireDate");
			this.dt_NextFireDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_NextFireDate.Name = "dt_NextFireDate";
			// 
			// dt_NextFireTime
			// 
			resources.ApplyResources(this.dt_NextFireTime, "dt_NextFireTime");
			this.dt_NextFireTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dt_NextFireTime.Name = "dt_NextFireTime";
			this.dt_NextFireTime.ShowUpDown = true;
			// 
			// TimerSettings
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.dt_NextFireTime);
			this.Controls.Add(this.dt_NextFireDate);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.dt_StartDate);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TimerSettings";
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.n_RptWeekly)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.n_RptDaily)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
