/*
 * Implements a dialog for creating or editing one scheduled shift: its start and end dates, daily
 * start and end times, days of the week, name, uniform and comment, plus its requirements,
 * assignments and holidays. One constructor loads an existing shift by key; the other starts a
 * blank shift tied to a contract, site or post owner. The shift key is the shared state that
 * drives saving: while it is null, SaveGeneral inserts a row and stores the returned key, and the
 * assignment and pay-rate buttons call SaveAll first so the sub-dialogs have a key to attach to.
 * DoSave validates the form before SaveAll writes the shift row, then requirements, assignments
 * and holidays in that order.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using HQ.Scheduling;

namespace HQ
{
	public class EditShift : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Weekdays;
		private System.Windows.Forms.Button b_Weekends;
		private System.Windows.Forms.MonthCalendar mc_Start;
		private System.Windows.Forms.MonthCalendar mc_End;
		private System.Windows.Forms.DateTimePicker dt_Start;
		private System.Windows.Forms.DateTimePicker dt_End;
		private ConnMgr				mConnMgr;
		/// <summary>
		/// Null until the shift has been inserted; SaveGeneral switches from INSERT to UPDATE once
		/// it holds a value.
		/// </summary>
		private PrimaryKey			mShiftKey;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ColumnHeader ch_Assignment;
		private System.Windows.Forms.ColumnHeader ch_AssignSupervisor;
		private System.Windows.Forms.Button b_AssignmentAdd;
		private System.Windows.Forms.Button b_AssignmentRemove;
		private System.Windows.Forms.Button b_AssignmentEdit;
		private System.Windows.Forms.TextBox t_Uniform;
		private System.Windows.Forms.TextBox t_Comment;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.ListView lv_Assignments;
		/// <summary>
		/// Requirement items kept only in memory and never shown in a list view on this form;
		/// b_Reqs_Click replaces the whole list with the one the SiteAuths dialog returns.
		/// </summary>
		private ArrayList				mReqs;
		/// <summary>
		/// Assignment items, including ones the user removed: removal only flags them Deleted, so
		/// each item's Save still sees them.
		/// </summary>
		private ArrayList				mAssignments;
        private ArrayList				mHolidays;
		private System.Windows.Forms.CheckBox c_Saturday;
		private System.Windows.Forms.CheckBox c_Friday;
		private System.Windows.Forms.CheckBox c_Thursday;
		private System.Windows.Forms.CheckBox c_Wednesday;
		private System.Windows.Forms.CheckBox c_Tuesday;
		private System.Windows.Forms.CheckBox c_Monday;
		private System.Windows.Forms.CheckBox c_Sunday;
		private System.Windows.Forms.GroupBox gb_DOWs;
		/// <summary>
		/// Set only by the new-shift constructor; together with mOwnerKey it chooses which
		/// foreign-key column SaveGeneral writes.
		/// </summary>
		private PrimaryKey.EOwner mOwner;
		private PrimaryKey mOwnerKey;
		private System.Windows.Forms.GroupBox gb_Assignments;
		private System.Windows.Forms.CheckBox c_UseEndDate;
		/// <summary>
		/// End date as loaded from the database, so DoSave can accept an old end date that the user
		/// left unchanged.
		/// </summary>
		private DateTime?				mOrigEndDate;
		private System.Windows.Forms.GroupBox gb_Holidays;
		private System.Windows.Forms.Button b_RemoveHoliday;
		private System.Windows.Forms.Button b_AddHoliday;
		private System.Windows.Forms.ColumnHeader ch_Holiday;
		private System.Windows.Forms.ListView lv_Holidays;
		private System.Windows.Forms.Button b_Everyday;
		private System.Windows.Forms.Button b_PayRates;
		/// <summary>
		/// Contract the shift belongs to, resolved through the owner chain; while it stays null the
		/// requirements button does nothing.
		/// </summary>
		private PrimaryKey			mContractKey;
		private Button b_Reqs;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EditShift( ConnMgr inConnMgr, PrimaryKey inShiftKey )
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mShiftKey = inShiftKey;
			mOwnerKey = null;
			mReqs = new ArrayList();
			mAssignments = new ArrayList();
            mHolidays = new ArrayList();
			// Loading fills the list views, so it must run after InitializeComponent has created
			// them.
			LoadData();
		}


		public EditShift( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey )
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mShiftKey = null;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;
			mReqs = new ArrayList();
			mAssignments = new ArrayList();
            mHolidays = new ArrayList();
			// Runs instead of LoadData because no shift row exists yet; mShiftKey stays null until
			// the first save.
			PrepareForNew();
		}


		protected void PrepareForNew()
		{
			c_UseEndDate.Checked = false;

			// Every new shift starts with one default assignment named "General", held both in
			// mAssignments and in the list view.
			LVI_Assignment lvi = new LVI_Assignment();
			lvi.Name = "General";
			mAssignments.Add( lvi );
			lv_Assignments.Items.Add( lvi );

			t_Name.Focus();

			switch (mOwner)
			{
			// A contract owner is already the contract; site and post owners need a query to find
			// their contract.
			case PrimaryKey.EOwner.eContract:
				mContractKey = mOwnerKey;
				break;
			case PrimaryKey.EOwner.eSite:
				{
					string s = "SELECT sites.FK_Contracts FROM sites WHERE sites.PK_Index=@PK_Index";
					Query q = new Query(mConnMgr, s, "sites", false);
					q.AddInputParameter("@PK_Index", mOwnerKey);
					DataTable t = q.Run();
					q.Close();
					// The contract key is set only when exactly one row comes back; with zero rows
					// it stays null.
					if (t.Rows.Count == 1)
					{
						mContractKey = new PrimaryKey(t.Rows[0], "FK_Contracts", PrimaryKey.EOwner.eUnknown);
					}
				}
				break;
			case PrimaryKey.EOwner.ePost:
				{
					// A post reaches its contract through its site, so this joins posts to sites.
					string s = "SELECT sites.FK_Contracts " +
						"FROM posts INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
						"WHERE posts.PK_Index=@PK_Index";
					Query q = new Query(mConnMgr, s, "posts", false);
					q.AddInputParameter("@PK_Index", mOwnerKey);
					DataTable t = q.Run();
					q.Close();
					if (t.Rows.Count == 1)
					{
						mContractKey = new PrimaryKey(t.Rows[0], "FK_Contracts", PrimaryKey.EOwner.eUnknown);
					}
				}
				break;
			}
		}

		public PrimaryKey	Key
		{ get { return mShiftKey; } }

		/// <summary>
		/// Fills every section from the database, then resolves the contract through shift, post
		/// and site. A shift whose row has no matching post and site leaves mContractKey null.
		/// </summary>
		protected void LoadData()
		{
			LoadGeneral();
			LoadRequirements();
			LoadAssignments();
            LoadHolidays();

			string s = "SELECT sites.FK_Contracts " +
				"FROM sch_shifts INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
				"WHERE sch_shifts.PK_Index=@PK_Index";
			Query q = new Query(mConnMgr, s, "sch_shifts", false);
			q.AddInputParameter("@PK_Index", mShiftKey);
			DataTable t = q.Run();
			q.Close();
			if (t.Rows.Count == 1)
			{
				mContractKey = new PrimaryKey( t.Rows[0], "FK_Contracts", PrimaryKey.EOwner.eUnknown );
			}
		}


		protected void LoadGeneral()
        {
			string s = "SELECT * FROM sch_shifts WHERE " + PrimaryKey.WhereClause;
			Query q = new Query( mConnMgr, s, "sch_shifts", false );
			mShiftKey.AddWhereParms( q );
			DataTable t = q.Run();
			q.Close();
			// If the shift row is not found, the controls keep their designer defaults rather than
			// failing.
			if (t.Rows.Count != 1)
				return;
			DataRow r = t.Rows[0];

			mc_Start.SelectionStart = (DateTime)r["StartDate"];
			// The calendars are used as single-date pickers, so the selection is collapsed to one
			// day.
			mc_Start.SelectionEnd = mc_Start.SelectionStart;
			c_UseEndDate.Checked = !r.IsNull("EndDate");
			if (c_UseEndDate.Checked)
			{
				// Enabled explicitly here as well as through the checkbox handler, because setting
				// Checked raises CheckedChanged only when the value actually changes.
				mc_End.Enabled = true;
				mc_End.SelectionStart = (DateTime)r["EndDate"];
				mc_End.SelectionEnd = mc_End.SelectionStart;
				mOrigEndDate = mc_End.SelectionStart;
			}

			// The stored times are durations since midnight, rebuilt on today's date from hours
			// and minutes only. For example, 22:30:15 becomes today at 22:30 and the seconds are
			// dropped. Both pickers end up on the same date, which DoSave's same-day comparison
			// relies on.
			TimeSpan ts = (TimeSpan)r["StartTime"];
			dt_Start.Value = DateTime.Today.AddHours( ts.Hours );
			dt_Start.Value = dt_Start.Value.AddMinutes( ts.Minutes );
			ts = (TimeSpan)r["EndTime"];
			dt_End.Value = DateTime.Today.AddHours( ts.Hours );
			dt_End.Value = dt_End.Value.AddMinutes( ts.Minutes );

			t_Name.Text = r["Name"] as string;
			t_Uniform.Text = r["Uniform"] as string;
			t_Comment.Text = r["Comment"] as string;

			// DOW is a bit mask with one flag per weekday; each checkbox shows whether its flag is
			// set.
			Shift.EDOW dows = (Shift.EDOW)(int)r["DOW"];
			c_Sunday.Checked = (dows & Shift.EDOW.eSunday) != 0;
			c_Monday.Checked = (dows & Shift.EDOW.eMonday) != 0;
			c_Tuesday.Checked = (dows & Shift.EDOW.eTuesday) != 0;
			c_Wednesday.Checked = (dows & Shift.EDOW.eWednesday) != 0;
			c_Thursday.Checked = (dows & Shift.EDOW.eThursday) != 0;
			c_Friday.Checked = (dows & Shift.EDOW.eFriday) != 0;
			c_Saturday.Checked = (dows & Shift.EDOW.eSaturday) != 0;
		}


		protected void LoadRequirements()
		{
            // Left joins keep a requirement even when its authorization, license, skill, group or
            // criteria reference is empty, and pull in the display names for each.
            string s = "SELECT sch_requirements.*, authtypes.Descr AS AuthName, licensetypes.Descr AS LicenseName," +
				"empgroups.Name AS GroupName, skilltypes.Descr AS SkillName, criteria.Name AS CriteriaName " +
				"FROM sch_requirements " +
				"LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index " +
				"LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index " +
				"LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index " +
				"LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index " +
				"LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index " +
				"WHERE FK_Shifts=@FK_Shifts";

			Query q = new Query( mConnMgr, s, "sch_requirements", false );
			q.AddInputParameter( "@FK_Shifts", mShiftKey );
			DataTable t = q.Run();
			q.Close();

			foreach (DataRow r in t.Rows)
			{
                LVI_Requirement lvi = new LVI_Requirement( r );

				mReqs.Add( lvi );
			}
		}


		protected void LoadAssignments()
		{
			string s = "SELECT * FROM sch_assignments WHERE FK_Shifts=@FK_Shifts";

			Query q = new Query( mConnMgr, s, "sch_assignments", false );
			q.AddInputParameter( "@FK_Shifts", mShiftKey );
			DataTable t = q.Run();
			q.Close();

			foreach (DataRow r in t.Rows)
			{
				LVI_Assignment lvi = new LVI_Assignment( r );
				mAssignments.Add( lvi );

				lv_Assignments.Items.Add( lvi );
			}
		}


		protected void LoadHolidays()
		{
			// Replaces the list instead of appending to it, so a reload does not double the items
			// in memory; the list view itself is not cleared here.
			mHolidays = new ArrayList();

			string s = "SELECT sch_holidays.*, holidays.Name " +
				"FROM sch_holidays INNER JOIN holidays ON sch_holidays.FK_Holidays=holidays.PK_Index " +
				"WHERE FK_Shifts=@FK_Shifts ORDER BY holidays.Name";

			Query q = new Query( mConnMgr, s, "sch_holidays", false );
			mShiftKey.AddWhereParms( q, "@FK_Shifts" );
			DataTable t = q.Run();
			q.Close();

			foreach (DataRow r in t.Rows)
			{
				LVI_Holidays lvi = new LVI_Holidays( r );
				mHolidays.Add( lvi );

				lv_Holidays.Items.Add( lvi );
			}
		}

		/// <summary>
		/// Clean up any resources being used.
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditShift));
			this.label1 = new System.Windows.Forms.Label();
			this.mc_Start = new System.Windows.Forms.MonthCalendar();
			this.mc_End = new System.Windows.Forms.MonthCalendar();
			this.dt_Start = new System.Windows.Forms.DateTimePicker();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.dt_End = new System.Windows.Forms.DateTimePicker();
			this.t_Uniform = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.t_Comment = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.gb_DOWs = new System.Windows.Forms.GroupBox();
			this.b_Everyday = new System.Windows.Forms.Button();
			this.b_Weekends = new System.Windows.Forms.Button();
			this.b_Weekdays = new System.Windows.Forms.Button();
			this.c_Sunday = new System.Windows.Forms.CheckBox();
			this.c_Saturday = new System.Windows.Forms.CheckBox();
			this.c_Friday = new System.Windows.Forms.CheckBox();
			this.c_Thursday = new System.Windows.Forms.CheckBox();
			this.c_Wednesday = new System.Windows.Forms.CheckBox();
			this.c_Tuesday = new System.Windows.Forms.CheckBox();
			this.c_Monday = new System.Windows.Forms.CheckBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.gb_Assignments = new System.Windows.Forms.GroupBox();
			this.b_AssignmentRemove = new System.Windows.Forms.Button();
			this.b_AssignmentEdit = new System.Windows.Forms.Button();
			this.b_AssignmentAdd = new System.Windows.Forms.Button();
			this.lv_Assignments = new System.Windows.Forms.ListView();
			this.ch_Assignment = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.ch_AssignSupervisor = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.c_UseEndDate = new System.Windows.Forms.CheckBox();
			this.gb_Holidays = new System.Windows.Forms.GroupBox();
			this.b_RemoveHoliday = new System.Windows.Forms.Button();
			this.b_AddHoliday = new System.Windows.Forms.Button();
			this.lv_Holidays = new System.Windows.Forms.ListView();
			this.ch_Holiday = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.b_PayRates = new System.Windows.Forms.Button();
			this.b_Reqs = new Button();
			this.gb_DOWs.SuspendLayout();
			this.gb_Assignments.SuspendLayout();
			this.gb_Holidays.SuspendLayout();
			this.SuspendLayout();

			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// mc_Start
			// 
			resources.ApplyResources(this.mc_Start, "mc_Start");
			this.mc_Start.Name = "mc_Start";
			this.mc_Start.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.mc_Start_DateSelected);
			// 
			// mc_End
			// 
			resources.ApplyResources(this.mc_End, "mc_End");
			this.mc_End.Name = "mc_End";
			this.mc_End.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.mc_End_DateSelected);
			// 
			// dt_Start
			// 
			resources.ApplyResources(this.dt_Start, "dt_Start");
			this.dt_Start.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dt_Start.Name = "dt_Start";
			this.dt_Start.ShowUpDown = true;
			this.dt_Start.Value = new System.DateTime(2006, 11, 16, 0, 0, 0, 0);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// dt_End
			// 
			resources.ApplyResources(this.dt_End, "dt_End");
			this.dt_End.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dt_End.Name = "dt_End";
			this.dt_End.ShowUpDown = true;
			this.dt_End.Value = new System.DateTime(2006, 11, 16, 8, 0, 0, 0);
			// 
			// t_Uniform
			// 
			resources.ApplyResources(this.t_Uniform, "t_Uniform");
			this.t_Uniform.Name = "t_Uniform";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// t_Comment
			// 
			resources.ApplyResources(this.t_Comment, "t_Comment");
			this.t_Comment.Name = "t_Comment";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
			// 
			// gb_DOWs
			// 
			resources.ApplyResources(this.gb_DOWs, "gb_DOWs");
			this.gb_DOWs.Controls.Add(this.b_Everyday);
			this.gb_DOWs.Controls.Add(this.b_Weekends);
			this.gb_DOWs.Controls.Add(this.b_Weekdays);
			this.gb_DOWs.Controls.Add(this.c_Sunday);
			this.gb_DOWs.Controls.Add(this.c_Saturday);
			this.gb_DOWs.Controls.Add(this.c_Friday);
			this.gb_DOWs.Controls.Add(this.c_Thursday);
			this.gb_DOWs.Controls.Add(this.c_Wednesday);
			this.gb_DOWs.Controls.Add(this.c_Tuesday);
			this.gb_DOWs.Controls.Add(this.c_Monday);
			this.gb_DOWs.Name = "gb_DOWs";
			this.gb_DOWs.TabStop = false;
			// 
			// b_Everyday
			// 
			resources.ApplyResources(this.b_Everyday, "b_Everyday");
			this.b_Everyday.Name = "b_Everyday";
			this.b_Everyday.Click += new System.EventHandler(this.b_Everyday_Click);
			// 
			// b_Weekends
			// 
			resources.ApplyResources(this.b_Weekends, "b_Weekends");
			this.b_Weekends.Name = "b_Weekends";
			this.b_Weekends.Click += new System.EventHandler(this.b_Weekends_Click);
			// 
			// b_Weekdays
			// 
			resources.ApplyResources(this.b_Weekdays, "b_Weekdays");
			this.b_Weekdays.Name = "b_Weekdays";
			this.b_Weekdays.Click += new System.EventHandler(this.b_Weekdays_Click);
			// 
			// c_Sunday
			// 
			resources.ApplyResources(this.c_Sunday, "c_Sunday");
			this.c_Sunday.Name = "c_Sunday";
			// 
			// c_Saturday
			// 
			resources.ApplyResources(this.c_Saturday, "c_Saturday");
			this.c_Saturday.Name = "c_Saturday";
			// 
			// c_Friday
			// 
			resources.ApplyResources(this.c_Friday, "c_Friday");
			this.c_Friday.Name = "c_Friday";
			// 
			// c_Thursday
			// 
			resources.ApplyResources(this.c_Thursday, "c_Thursday");
			this.c_Thursday.Name = "c_Thursday";
			// 
			// c_Wednesday
			// 
			resources.ApplyResources(this.c_Wednesday, "c_Wednesday");
			this.c_Wednesday.Name = "c_Wednesday";
			// 
			// c_Tuesday
			// 
			resources.ApplyResources(this.c_Tuesday, "c_Tuesday");
			this.c_Tuesday.Name = "c_Tuesday";
			// 
			// c_Monday
			// 
			resources.ApplyResources(this.c_Monday, "c_Monday");
			this.c_Monday.Name = "c_Monday";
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
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// gb_Assignments
			// 
			resources.ApplyResources(this.gb_Assignments, "gb_Assignments");
			this.gb_Assignments.Controls.Add(this.b_AssignmentRemove);
			this.gb_Assignments.Controls.Add(this.b_AssignmentEdit);
			this.gb_Assignments.Controls.Add(this.b_AssignmentAdd);
			this.gb_Assignments.Controls.Add(this.lv_Assignments);
			this.gb_Assignments.Name = "gb_Assignments";
			this.gb_Assignments.TabStop = false;
			// 
			// b_AssignmentRemove
			// 
			resources.ApplyResources(this.b_AssignmentRemove, "b_AssignmentRemove");
			this.b_AssignmentRemove.Name = "b_AssignmentRemove";
			this.b_AssignmentRemove.Click += new System.EventHandler(this.b_AssignmentRemove_Click);
			// 
			// b_AssignmentEdit
			// 
			resources.ApplyResources(this.b_AssignmentEdit, "b_AssignmentEdit");
			this.b_AssignmentEdit.Name = "b_AssignmentEdit";
			this.b_AssignmentEdit.Click += new System.EventHandler(this.b_AssignmentEdit_Click);
			// 
			// b_AssignmentAdd
			// 
			resources.ApplyResources(this.b_AssignmentAdd, "b_AssignmentAdd");
			this.b_AssignmentAdd.Name = "b_AssignmentAdd";
			this.b_AssignmentAdd.Click += new System.EventHandler(this.b_AssignmentAdd_Click);
			// 
			// lv_Assignments
			// 
			resources.ApplyResources(this.lv_Assignments, "lv_Assignments");
			this.lv_Assignments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.ch_Assignment,
            this.ch_AssignSupervisor});
			this.lv_Assignments.FullRowSelect = true;
			this.lv_Assignments.Name = "lv_Assignments";
			this.lv_Assignments.UseCompatibleStateImageBehavior = false;
			this.lv_Assignments.View = System.Windows.Forms.View.Details;
			this.lv_Assignments.DoubleClick += new System.EventHandler(this.lv_Assignments_DoubleClick);
			// 
			// ch_Assignment
			// 
			resources.ApplyResources(this.ch_Assignment, "ch_Assignment");
			// 
			// ch_AssignSupervisor
			// 
			resources.ApplyResources(this.ch_AssignSupervisor, "ch_AssignSupervisor");
			// 
			// c_UseEndDate
			// 
			resources.ApplyResources(this.c_UseEndDate, "c_UseEndDate");
			this.c_UseEndDate.Name = "c_UseEndDate";
			this.c_UseEndDate.CheckedChanged += new System.EventHandler(this.c_UseEndDate_CheckedChanged);
			// 
			// gb_Holidays
			// 
			resources.ApplyResources(this.gb_Holidays, "gb_Holidays");
			this.gb_Holidays.Controls.Add(this.b_RemoveHoliday);
			this.gb_Holidays.Controls.Add(this.b_AddHoliday);
			this.gb_Holidays.Controls.Add(this.lv_Holidays);
			this.gb_Holidays.Name = "gb_Holidays";
			this.gb_Holidays.TabStop = false;
			// 
			// b_RemoveHoliday
			// 
			resources.ApplyResources(this.b_RemoveHoliday, "b_RemoveHoliday");
			this.b_RemoveHoliday.Name = "b_RemoveHoliday";
			this.b_RemoveHoliday.Click += new System.EventHandler(this.b_RemoveHoliday_Click);
			// 
			// b_AddHoliday
			// 
			resources.ApplyResources(this.b_AddHoliday, "b_AddHoliday");
			this.b_AddHoliday.Name = "b_AddHoliday";
			this.b_AddHoliday.Click += new System.EventHandler(this.b_AddHoliday_Click);
			// 
			// lv_Holidays
			// 
			resources.ApplyResources(this.lv_Holidays, "lv_Holidays");
			this.lv_Holidays.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Holiday});
			this.lv_Holidays.FullRowSelect = true;
			this.lv_Holidays.Name = "lv_Holidays";
			this.lv_Holidays.UseCompatibleStateImageBehavior = false;
			this.lv_Holidays.View = System.Windows.Forms.View.Details;
			// 
			// ch_Holiday
			// 
			resources.ApplyResources(this.ch_Holiday, "ch_Holiday");
			// 
			// b_PayRates
			// 
			resources.ApplyResources(this.b_PayRates, "b_PayRates");
			this.b_PayRates.Name = "b_PayRates";
			this.b_PayRates.UseVisualStyleBackColor = true;
			this.b_PayRates.Click += new System.EventHandler(this.b_PayRates_Click);
			// 
			// b_Reqs
			// 
			resources.ApplyResources(this.b_Reqs, "b_Reqs");
			this.b_Reqs.Name = "b_Reqs";
			this.b_Reqs.UseVisualStyleBackColor = true;
			this.b_Reqs.Click += new System.EventHandler(this.b_Reqs_Click);
			// 
			// EditShift
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Reqs);
			this.Controls.Add(this.b_PayRates);
			this.Controls.Add(this.gb_Holidays);
			this.Controls.Add(this.c_UseEndDate);
			this.Controls.Add(this.gb_Assignments);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.gb_DOWs);
			this.Controls.Add(this.t_Name);
			this.Controls.Add(this.t_Comment);
			this.Controls.Add(this.t_Uniform);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.dt_End);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.dt_Start);
			this.Controls.Add(this.mc_End);
			this.Controls.Add(this.mc_Start);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "EditShift";
			this.ShowInTaskbar = false;
			this.gb_DOWs.ResumeLayout(false);
			this.gb_Assignments.ResumeLayout(false);
			this.gb_Holidays.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


		/// <summary>
		/// Sets the five weekday boxes from one flag and Saturday and Sunday from the other; the
		/// three preset buttons pass the combinations true/true, false/true and true/false.
		/// </summary>
		protected void SetDOWs( bool inWeekends, bool inWeekdays )
		{
			c_Monday.Checked = inWeekdays;
			c_Tuesday.Checked = inWeekdays;
			c_Wednesday.Checked = inWeekdays;
			c_Thursday.Checked = inWeekdays;
			c_Friday.Checked = inWeekdays;

			c_Sunday.Checked = inWeekends;
			c_Saturday.Checked = inWeekends;
		}


		private void b_Everyday_Click(object sender, System.EventArgs e)
		{
			SetDOWs( true, true );
		}

		private void b_Weekdays_Click(object sender, System.EventArgs e)
		{
			SetDOWs( false, true );
		}

		private void b_Weekends_Click(object sender, System.EventArgs e)
		{
			SetDOWs( true, false );
		}

		private void c_UseEndDate_CheckedChanged(object sender, System.EventArgs e)
		{
			// When unchecked, the end calendar keeps its date but SaveGeneral writes a null
			// EndDate.
			mc_End.Enabled = c_UseEndDate.Checked;
		}

		/// <summary>
		/// Collapses a dragged range to its first day, then pushes the end date forward if it now
		/// falls before the start. This happens even while the end calendar is disabled.
		/// </summary>
		private void mc_Start_DateSelected(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			if (mc_Start.SelectionStart != mc_Start.SelectionEnd)
			{
				mc_Start.SelectionEnd = mc_Start.SelectionStart;
			}
			if (mc_End.SelectionStart < mc_Start.SelectionStart)
			{
				mc_End.SelectionStart = mc_End.SelectionEnd = mc_Start.SelectionStart;
			}
		}

		/// <summary>
		/// Mirror of the start handler: keeps one selected day and pulls the start date back so it
		/// never falls after the end.
		/// </summary>
		private void mc_End_DateSelected(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			if (mc_End.SelectionStart != mc_End.SelectionEnd)
			{
				mc_End.SelectionEnd = mc_End.SelectionStart;
			}
			if (mc_Start.SelectionStart > mc_End.SelectionStart)
			{
				mc_Start.SelectionStart = mc_Start.SelectionEnd = mc_End.SelectionStart;
			}
		}


		/// <summary>
		/// The shift row is saved first because the later saves attach their rows to mShiftKey.
		/// </summary>
		protected void SaveAll()
		{
			SaveGeneral();
			SaveRequirements();
			SaveAssignments();
            SaveHolidays();
		}


		/// <summary>
		/// Builds one statement for both cases: an INSERT ... SET for a new shift or an UPDATE with
		/// the key's WHERE clause for an existing one. The SET list is the same in both.
		/// </summary>
		protected void SaveGeneral()
		{
			string s = mShiftKey == null ? "INSERT INTO " : "UPDATE ";
			s += "sch_shifts SET " +
				"StartDate=@StartDate, EndDate=@EndDate, StartTime=@StartTime, EndTime=@EndTime, DOW=@DOW," +
				"Name=@Name, Uniform=@Uniform, Comment=@Comment";

			// mOwnerKey is set only by the new-shift constructor, so only a freshly created shift
			// writes its owner column.
			if (mOwnerKey != null)
			{
				switch (mOwner)
				{
				case PrimaryKey.EOwner.eContract:
					s += ",FK_Contracts=@Owner";
					break;
				case PrimaryKey.EOwner.eSite:
					s += ",FK_Sites=@Owner";
					break;
				case PrimaryKey.EOwner.ePost:
					s += ",FK_Posts=@Owner";
					break;
				}
			}

			if (mShiftKey != null)
			{
				s += " WHERE " + PrimaryKey.WhereClause;
			}

			NonQuery nq = new NonQuery( mConnMgr, s );
			if (mShiftKey != null)
			{
				mShiftKey.AddWhereParms( nq );
			}

			if (mOwnerKey != null)
			{
				nq.AddInputParameter( "@Owner", mOwnerKey );
			}

			nq.AddInputParameter( "@StartDate", mc_Start.SelectionStart );
			if (c_UseEndDate.Checked)
			{
				nq.AddInputParameter( "@EndDate", mc_End.SelectionStart );
			}
			else
			{
				nq.AddInputParameter( "@EndDate", null );
			}
			nq.AddInputParameter( "@StartTime", dt_Start.Value );
			nq.AddInputParameter( "@EndTime", dt_End.Value );

			nq.AddInputParameter( "@Name", t_Name.Text );
			nq.AddInputParameter( "@Uniform", t_Uniform.Text );
			nq.AddInputParameter( "@Comment", t_Comment.Text );

			// Rebuilds the DOW mask from the checkboxes; for example, ticking only Monday and
			// Wednesday stores eMonday | eWednesday.
			Shift.EDOW dows = Shift.EDOW.eNone;
			if (c_Sunday.Checked)
			{
				dows |= Shift.EDOW.eSunday;
			}
			if (c_Monday.Checked)
			{
				dows |= Shift.EDOW.eMonday;
			}
			if (c_Tuesday.Checked)
			{
				dows |= Shift.EDOW.eTuesday;
			}
			if (c_Wednesday.Checked)
			{
				dows |= Shift.EDOW.eWednesday;
			}
			if (c_Thursday.Checked)
			{
				dows |= Shift.EDOW.eThursday;
			}
			if (c_Friday.Checked)
			{
				dows |= Shift.EDOW.eFriday;
			}
			if (c_Saturday.Checked)
			{
				dows |= Shift.EDOW.eSaturday;
			}
			nq.AddInputParameter( "@DOW", (int)dows );

			if (mShiftKey == null)
			{
				// The insert returns the new row's key. Later saves from this dialog therefore
				// update that row instead of inserting another one.
				mShiftKey = nq.Run( "sch_shifts" );
			}
			else
			{
				nq.Run();
			}
			nq.Close();
		}


		protected void SaveRequirements()
		{
			// After SaveGeneral has run, mShiftKey is normally set, so requirements are saved
			// against the shift; the owner branch covers a key that is still null.
			if (mShiftKey != null)
			{
				foreach (LVI_Requirement lvi in mReqs)
				{
					lvi.Save( mConnMgr, PrimaryKey.EOwner.eShift, mShiftKey );
				}
			}
			else
			{
				foreach (LVI_Requirement lvi in mReqs)
				{
					lvi.Save( mConnMgr, mOwner, mOwnerKey );
				}
			}
		}


		protected void SaveAssignments()
		{
			foreach (LVI_Assignment lvi in mAssignments)
			{
				// Each item decides for itself whether to insert, update or delete, using its
				// Deleted flag.
				lvi.Save( mConnMgr, mShiftKey );
			}
		}


		protected void SaveHolidays()
        {
            foreach (LVI_Holidays lvi in mHolidays)
            {
                lvi.Save( mConnMgr, mShiftKey, true );
            }
        }


		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// A failed validation leaves the dialog open so the user can correct the input.
			if (!DoSave( false ))
				return;

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Checks run in order: at least one weekday, a non-empty name, then the end-date rules.
		/// The first failure stops the save. With inQuiet set, failures return false without
		/// colouring controls or showing a message.
		/// </summary>
		private bool DoSave( bool inQuiet )
		{
			if (!c_Sunday.Checked
			 && !c_Monday.Checked
			 && !c_Tuesday.Checked
			 && !c_Wednesday.Checked
			 && !c_Thursday.Checked
			 && !c_Friday.Checked
			 && !c_Saturday.Checked)
			{
				if (!inQuiet)
				{
					gb_DOWs.BackColor = Color.Salmon;
					MessageBox.Show( this, SchedulingLocalization.s_DOWError, SchedulingLocalization.s_CannotSave );
				}
				return false;
			}

			if (t_Name.TextLength == 0)
			{
				if (!inQuiet)
				{
					t_Name.BackColor = Color.Salmon;
					MessageBox.Show( this, SchedulingLocalization.s_ShitNameReq, SchedulingLocalization.s_CannotSave );
				}
				return false;
			}

			if (c_UseEndDate.Checked)
			{
				string			error = null;
				// On a one-day shift the start time must be earlier than the end time, so, for
				// example, 22:00 to 06:00 with equal dates is rejected.
				if (mc_End.SelectionStart == mc_Start.SelectionStart
					&& dt_Start.Value >= dt_End.Value)
				{
					error = SchedulingLocalization.s_ShiftEndErr;
				}
				else if (mc_End.SelectionStart < mc_Start.SelectionStart)
				{
					error = SchedulingLocalization.s_ShiftEndBeforeStart;
				}
				else if (mc_End.SelectionStart < DateTime.Today)
				{
                    // Walks back to the most recent Sunday, which is today if today is a Sunday.
                    // From a Wednesday it steps back three days. An end date before that Sunday is
                    // rejected unless it equals the end date originally loaded; past end dates
                    // from that Sunday up to yesterday are accepted.
                    DateTime	lastDay = DateTime.Today;
					while (lastDay.DayOfWeek != DayOfWeek.Sunday)
					{
						lastDay = lastDay.AddDays( -1 );
					}

					if (mc_End.SelectionStart < lastDay)
					{
						if (!mOrigEndDate.HasValue
							|| mOrigEndDate.Value != mc_End.SelectionStart)
						{
							error = SchedulingLocalization.s_ShiftEndLimitErr;
						}
					}
				}
				if (error != null)
				{
					if (!inQuiet)
					{
						MessageBox.Show( this, error, SchedulingLocalization.s_CannotSave );
					}
					return false;
				}
			}

			SaveAll();

			return true;
		}


		private void b_AssignmentAdd_Click(object sender, System.EventArgs e)
		{
			// A new shift is saved first so the assignment dialog gets a real shift key. This
			// calls SaveAll directly, so DoSave's validation does not run here.
			if (mShiftKey == null)
			{
				SaveAll();
			}
			EditAssignment	wndAssign = new EditAssignment( mConnMgr, null, mShiftKey );
			if (wndAssign.ShowDialog( this ) == DialogResult.Cancel)
				return;

			mAssignments.Add( wndAssign.LVI );
			lv_Assignments.Items.Add( wndAssign.LVI );
		}

		protected void DoEditAssignment()
		{
			// Only the first selected item is edited; the dialog changes that item in place, so
			// neither list needs updating here.
			if (lv_Assignments.SelectedItems.Count == 0)
				return;

			LVI_Assignment lvi = lv_Assignments.SelectedItems[0] as LVI_Assignment;
			if (mShiftKey == null)
			{
				SaveAll();
			}
			EditAssignment wndAssign = new EditAssignment( mConnMgr, lvi, mShiftKey );
			wndAssign.ShowDialog( this );
		}

		private void b_AssignmentEdit_Click(object sender, System.EventArgs e)
		{
			DoEditAssignment();
		}

		private void lv_Assignments_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditAssignment();
		}

		private void b_AssignmentRemove_Click(object sender, System.EventArgs e)
		{
			if (lv_Assignments.SelectedItems.Count == 0)
				return;

			if (MessageBox.Show( this, SchedulingLocalization.s_RemoveAssignmentConf, SchedulingLocalization.s_RemoveAssignmentTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.No)
				return;

			// Items leave the view but stay in mAssignments with Deleted set, so SaveAssignments
			// can remove them from the database.
			foreach (PKListItem lvi in lv_Assignments.SelectedItems)
			{
				lv_Assignments.Items.Remove( lvi );
				lvi.Deleted = true;
			}
		}

		private void b_AddHoliday_Click(object sender, System.EventArgs e)
		{
			PKListDialog	dlg = new PKListDialog( SchedulingLocalization.s_SelectHolidayTitle, SchedulingLocalization.s_SelectHolidayForPay, true );
			dlg.AddColumn( SchedulingLocalization.s_Name, 400 );

			// Only non-deprecated holidays are offered, and any holiday already attached and not
			// flagged Deleted is filtered out so it cannot be added twice.
			string sel = "SELECT PK_Index, Name FROM holidays WHERE Deprecated=@Deprecated ORDER BY Name";
			Query q = new Query( mConnMgr, sel, "holidays", false );
			q.AddInputParameter( "@Deprecated", false );
			DataTable t = q.Run();
			q.Close();

			foreach (DataRow r in t.Rows)
			{
				PKListItem			item = new PKListItem( r, r["Name"] as string );
				bool				add = true;
				foreach (LVI_Holidays lvi in mHolidays)
				{
					if (lvi.Deleted)
						continue;
					if (item.Key == lvi.HolidayKey)
					{
						add = false;
					}
				}
				if (add)
				{
					dlg.AddRow( item );
				}
			}

			if (dlg.ShowDialog( this ) == DialogResult.Cancel)
				return;

            List<PKListItem> sel2 = dlg.GetSelection();

			foreach (PKListItem item in sel2)
			{
				// New holiday items are built from the chosen key and display text; they reach the
				// database only when SaveHolidays runs.
				LVI_Holidays lvi = new LVI_Holidays( item.Text, item.Key );
				mHolidays.Add( lvi );
				lv_Holidays.Items.Add( lvi );
			}
		}

		private void b_RemoveHoliday_Click(object sender, System.EventArgs e)
		{
			if (lv_Holidays.SelectedItems.Count == 0)
				return;

			DialogResult res = MessageBox.Show( this, SchedulingLocalization.s_RemoveHolidayConf, SchedulingLocalization.s_RemoveHolidayTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question );
			if (res == DialogResult.No)
				return;

			foreach (PKListItem lvi in lv_Holidays.SelectedItems)
			{
				lv_Holidays.Items.Remove( lvi );
				// As with assignments, flagging the item as Deleted rather than dropping it from
				// mHolidays lets SaveHolidays delete the stored row.
				lvi.Deleted = true;
			}
		}

		private void b_PayRates_Click(object sender, System.EventArgs e)
		{
			// Pay rates are stored against the shift key, so a new shift is saved first, again
			// without DoSave's validation.
			if (mShiftKey == null)
			{
				SaveAll();
			}

			PayRates		dlg = new PayRates( mConnMgr, PrimaryKey.EOwner.eShift, mShiftKey );
			dlg.ShowDialog( this );
		}

		private void b_Reqs_Click(object sender, EventArgs e)
		{
			// The requirements dialog needs the contract; if the owner chain could not be
			// resolved, the click is ignored.
			if (mContractKey == null)
			{
				return;
			}

			SiteAuths				dlg = new SiteAuths( mConnMgr, mReqs, mContractKey );
			if (dlg.ShowDialog( this ) == DialogResult.Cancel)
				return;

			// The dialog's list replaces mReqs entirely; cancelling keeps the previous list.
			mReqs = dlg.Requirements;
		}

	}
}
